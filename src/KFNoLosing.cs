/*
 * A cutscene keyframe that calls MissionCompleted.Instance.CanLose and sets winning, then ends at
 * once without waiting.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class KFNoLosing : CutsceneKeyframe
{
	[SerializeField]	bool			winning;
	
	//---------------------------------------------------------------------------
	public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
	{
		IsPlaying	= true;

		MissionCompleted.Instance.CanLose();
		winning=true;

		IsPlaying	= false;

		yield break;
	}
}
