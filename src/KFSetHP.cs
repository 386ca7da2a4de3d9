using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cutscene step that sets the life of every listed unit to one value.
/// </summary>
public class KFSetHP : CutsceneKeyframe
{
	public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
	{
		this.IsPlaying = true;
		foreach (Unit unit in this.units)
		{
			// Destroyed or empty entries in the list are skipped.
			if (!(unit == null))
			{
				unit.Life = this.setHpTo;
			}
		}
		this.IsPlaying = false;
		yield break;
	}

	/// <summary>
	/// Applying effects sets the life of every listed unit, as playing does.
	/// </summary>
	public override void ApplyEffects()
	{
		foreach (Unit unit in this.units)
		{
			if (!(unit == null))
			{
				unit.Life = this.setHpTo;
			}
		}
	}

	[SerializeField]
	private List<Unit> units;

	[SerializeField]
	private float setHpTo;
}
