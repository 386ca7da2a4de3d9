/*
 * Plays a random gather clip on this object's AudioSource and fades it out on Stop. Every instance
 * adds itself to a static list in Awake and removes itself in OnDestroy. Play refuses to start
 * when SoundMaximum sources of the same type are already playing.
 */
using UnityEngine;
using System.Collections;

public class GatherSound : MonoBehaviour
{
	[SerializeField]
	private AudioClip[] gatherSounds;

	public GatherSoundTypes type;
	[HideInInspector]
	public AudioSource source;
	private Coroutine stopFade;
	/// <summary>
	/// The volume read from the AudioSource in Awake, restored after every fade or restart.
	/// </summary>
	private float origVolume = 1;
	private float fadeTime = 0.5f;

	public static int SoundMaximum = 3;
	static public System.Collections.Generic.List<GatherSound> GatherSoundSources = null;

	private void Awake()
	{
		if (GatherSoundSources == null)
		{
			GatherSoundSources = new System.Collections.Generic.List<GatherSound>();
		}
		GatherSoundSources.Add(this);
		source = GetComponent<AudioSource>();
		origVolume = source.volume;
	}

	/// <summary>
	/// The count includes this source if it is playing, so a source already at the limit is not
	/// restarted either.
	/// </summary>
	public void Play()
	{
		if (GetPlayingCount() >= SoundMaximum)
		{
			return;
		}

		// A fade from an earlier Stop is cancelled so it cannot keep lowering the new sound.
		if (stopFade != null)
		{
			StopCoroutine(stopFade);
		}

		source.Stop();
		source.volume = origVolume;

		if (gatherSounds.Length != 0)
		{
			int clip = UnityEngine.Random.Range(0, gatherSounds.Length);
			source.clip = gatherSounds[clip];
			source.Play();
		}
	}
	public void Stop()
	{
		stopFade = StartCoroutine(FadeSound());
	}

	/// <summary>
	/// Lowers the volume by 1/fadeTime per second, so a fade from 1 takes 0.5 s and a fade from 0.5
	/// takes 0.25 s. It then stops the source and restores the original volume for the next Play.
	/// </summary>
	private IEnumerator FadeSound()
	{
		while (source.volume > 0)
		{
			float amount = Time.deltaTime / fadeTime;
			source.volume -= amount;
			yield return null;
		}

		source.Stop();
		source.volume = origVolume;
	}

	int GetPlayingCount()
	{
		int count = 0;
		foreach (var GS in GatherSoundSources)
		{
			if (GS.source.isPlaying && GS.type == type)
			{
				count++;
			}
		}
		return count;
	}

	private void OnDestroy()
	{
		GatherSoundSources.Remove(this);
	}


}
