/*
 * A cutscene keyframe that freezes the game by setting Time.timeScale to zero and shows the mouse
 * cursor, whether it is played or applied; stopped records that this happened.
 */
using System.Collections;
using UnityEngine;

public class KFStopTime : CutsceneKeyframe
{
	public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
	{
		this.IsPlaying = true;
		this.stopped = true;
		Time.timeScale = 0f;
		Cursor.visible = true;
		this.IsPlaying = false;
		yield return null;
		yield break;
	}

	public override void ApplyEffects()
	{
		this.stopped = true;
		Time.timeScale = 0f;
		Cursor.visible = true;
	}

	[SerializeField]
	private bool stopped;

	public GameObject MainCamera;
}
