/*
 * A cutscene keyframe that stops every AudioSource found in the scene, either when played or when
 * its effects are applied.
 */
using System.Collections;
using UnityEngine;

public class KFStopAllAudio : CutsceneKeyframe
{
	public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
	{
		this.IsPlaying = true;
		this.sounds = (FindObjectsOfType(typeof(AudioSource)) as AudioSource[]);
		foreach (AudioSource audioSource in this.sounds)
		{
			audioSource.Stop();
		}
		// The stopped sources and the start time are stored for the volume fade in Update.
		this.startTime = Time.time;
		this.IsPlaying = false;
		yield return null;
		yield break;
	}

	public override void ApplyEffects()
	{
		foreach (AudioSource audioSource in FindObjectsOfType(typeof(AudioSource)) as AudioSource[])
		{
			audioSource.Stop();
		}
	}

	private void Update()
	{
		// Fades only while Time.time is below targetTime, lowering each audible stored source by
		// how far time has moved from startTime toward targetTime.
		if (Time.time < this.targetTime)
		{
			Debug.Log("vääräpaikka");
			foreach (AudioSource audioSource in this.sounds)
			{
				if (!(audioSource == null) && audioSource.volume > 0f)
				{
					audioSource.volume -= Mathf.InverseLerp(this.startTime, this.targetTime, Time.time);
				}
			}
		}
	}

	private AudioSource[] sounds;

	private float startTime;

	private float targetTime;
}
