/*
 * Holds once the assigned cutscene has played at least once while its object is active.
 */
using UnityEngine;

public class CutscenePlayedEventCondition : EventConditionBase
{
	public Cutscene getCutscene
	{
		get
		{
			return this.cutscene;
		}
	}

	public override bool IsOk()
	{
		if (this.cutscene.gameObject.activeSelf)
		{
			return this.cutscene.PlayedCount >= 1;
		}
		// While the object is inactive, a skipped cutscene counts, and so does a loaded one when
		// setCutsceneAsPlayedIfLoaded is set.
		return (this.setCutsceneAsPlayedIfLoaded && this.cutscene.cutsceneLoaded) || this.cutscene.skipped;
	}

	[SerializeField]
	private Cutscene cutscene;

	[SerializeField]
	private bool setCutsceneAsPlayedIfLoaded;
}
