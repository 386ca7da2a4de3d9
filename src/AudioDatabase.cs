/*
 * Holds an inspector-edited tree of audio clips and plays a chosen clip on a given AudioSource.
 * Each base list has optional sub-type lists and a direct type list, and a clip is addressed by
 * base list index, sub-type index and type index. The one AudioDatabase registers itself as
 * Instance in Awake, and callers such as AudioPlayer reach it through that property. Update resets
 * each per-category counter, at most once a second per counter, once the counter reaches
 * maxAudioCount.
 */
using UnityEngine;
using System;

/// <summary>
/// One entry of AudioDatabase.baseLists, indexed by the integer value of ADBaseListType. Its
/// audioType decides whether PlayAudio uses subTypeList, typeList or both.
/// </summary>
[Serializable]
public class ADBaseList
{

	public string Name;
	[SerializeField]
	public ADSubTypeList[] subTypeList;
	[SerializeField]
	public ADTypeList[] typeList;

	[SerializeField]
	public int audioType = 0; // 0 = sub, 1 = direct, 2 = both
}

/// <summary>
/// A group of type lists inside a base list, chosen by the subType index passed to PlayAudio.
/// </summary>
[Serializable]
public class ADSubTypeList
{

	public string Name;
	[SerializeField]
	public ADTypeList[] typeList;
	[SerializeField]
	public double percentage;

	[SerializeField]
	public float volume;
}

/// <summary>
/// The clips one type index resolves to. percentage is the chance a play request is skipped, a
/// volume above 0 replaces the caller's volume, and Name is what AudioPlayer matches audioName
/// against.
/// </summary>
[Serializable]
public class ADTypeList
{
	public string Name;
	[SerializeField]
	public AudioClip[] audioClipList;

	[SerializeField]
	public double percentage;

	[SerializeField]
	public float volume;
}

public class AudioDatabase : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the most recently awakened AudioDatabase wins. It stays null until then,
	/// and AudioPlayer treats a null Instance as failure.
	/// </summary>
	public static AudioDatabase Instance { get; private set; }

	/// <summary>
	/// Multiplies every volume that PlayAudio assigns.
	/// </summary>
	[SerializeField]
	public float masterVolume = 1.0f;

	public bool muteUnitsOnCutscenes = false;
	[SerializeField]
	public ADBaseList[] baseLists;

	/// <summary>
	/// Nothing in this class raises these counters; Update only resets them.
	/// </summary>
	[HideInInspector]
	public int legoAttackCount = 0;
	[HideInInspector]
	public int hunterAttackCount = 0;
	[HideInInspector]
	public int enemyAttackCount = 0;
	[HideInInspector]
	public int takeDamageCount = 0;
	public int maxAudioCount = 3;

	/// <summary>
	/// The Time.time before which a full counter is not reset again.
	/// </summary>
	[HideInInspector]
	public float legoTimer = 0;
	[HideInInspector]
	public float hunterTimer = 0;
	[HideInInspector]
	public float enemyTimer = 0;
	[HideInInspector]
	public float takeDmgTimer = 0;

	System.Random rand;

	/// <summary>
	/// System.Random here drives only the skip roll in PlayAudio; clip choice uses
	/// UnityEngine.Random.
	/// </summary>
	public void Awake()
	{
		Instance = this;
		rand = new System.Random();
	}
	/// <summary>
	/// A counter at or above maxAudioCount is reset to 0 only once its timer has passed, and the
	/// timer then moves one second ahead. Example: a count of 3 with a max of 3, at time 10.2 with
	/// the timer at 9.0, resets the count and sets the timer to 11.2, so that counter is not reset
	/// again before 11.2.
	/// </summary>
	private void Update()
	{
		if (legoAttackCount >= maxAudioCount && legoTimer < Time.time)
		{
			legoTimer = Time.time + 1;
			legoAttackCount = 0;
		}
		if (hunterAttackCount >= maxAudioCount && hunterTimer < Time.time)
		{
			hunterTimer = Time.time + 1;
			hunterAttackCount = 0;
		}
		if (enemyAttackCount >= maxAudioCount && enemyTimer < Time.time)
		{
			enemyTimer = Time.time + 1;
			enemyAttackCount = 0;
		}
		if (takeDamageCount >= maxAudioCount && takeDmgTimer < Time.time)
		{
			takeDmgTimer = Time.time + 1;
			takeDamageCount = 0;
		}
	}

	/// <summary>
	/// Looks up the AudioSource on the transform and forwards to the AudioSource overload. A
	/// missing component gives null, and the call then does nothing.
	/// </summary>
	public void PlayAudio(ref Transform audioPlayer, ADBaseListType baseListType = ADBaseListType.Unit, int subType = -1, int type = -1, float volume = 1, ADAudioPlayType audioPlayType = ADAudioPlayType.Random, int specificAudio = 0, bool force = false)
	{
		AudioSource audio = audioPlayer.GetComponent<AudioSource>();
		PlayAudio(ref audio, baseListType, subType, type, volume, audioPlayType, specificAudio, force);
	}

	/// <summary>
	/// Picks one ADTypeList, may skip it by chance, then assigns a clip and a volume and plays.
	/// Without force, a source that is already playing is left alone; with force, it is restarted
	/// with the new clip.
	/// </summary>
	public void PlayAudio(ref AudioSource audioPlayer, ADBaseListType baseListType = ADBaseListType.Unit, int subType = -1, int type = -1, float volume = 1, ADAudioPlayType audioPlayType = ADAudioPlayType.Random, int specificAudio = 0, bool force = false)
	{
		// The enum value is used directly as the index into baseLists, and an index at or beyond
		// the length plays nothing.
		int baseListIndex = (int)baseListType;
		if (audioPlayer != null && baseListIndex < baseLists.Length) {
			ADBaseList bl = baseLists [baseListIndex];
			if (bl != null) {
				if (((!force && !audioPlayer.isPlaying) || force)) {
					// Sub-type lists are used when audioType is 0 and subType is in range, or when
					// audioType is 2 and any subType of 0 or more is given; otherwise the direct
					// typeList is tried. A negative subType never selects a sub-type list.
					if ((bl.audioType == 0 && subType >= 0 && subType < bl.subTypeList.Length) || (bl.audioType == 2 && subType >= 0)) {
						ADSubTypeList stl = bl.subTypeList [subType];
						if (type >= 0 && type < stl.typeList.Length) {
							ADTypeList tl = stl.typeList [type];
							// Returns without playing when the clip list is empty, or when
							// percentage is above 0 and the roll falls at or under it. Example: a
							// percentage of 0.25 skips about a quarter of requests, and 0 never
							// skips.
							if (tl.audioClipList.Length == 0 || (tl.percentage > 0 && rand.NextDouble () <= tl.percentage)) {
								Debug.Log ("return " + tl.audioClipList.Length + " " + type + " " + tl.Name + "  " + subType + " " + stl.typeList [type].audioClipList.Length);
								return;
							}

							// Random picks any clip, and First and Last pick the ends. Any other
							// play type uses specificAudio; an index past the end leaves the
							// source's current clip in place.
							if (audioPlayType == ADAudioPlayType.Random)
								audioPlayer.clip = tl.audioClipList [UnityEngine.Random.Range (0, tl.audioClipList.Length)];
							else if (audioPlayType == ADAudioPlayType.First)
								audioPlayer.clip = tl.audioClipList [0];
							else if (audioPlayType == ADAudioPlayType.Last)
								audioPlayer.clip = tl.audioClipList [tl.audioClipList.Length - 1];
							else if (specificAudio < tl.audioClipList.Length)
								audioPlayer.clip = tl.audioClipList [specificAudio];

							// A type volume above 0 overrides the volume argument, and
							// masterVolume then scales the result. Example: type volume 0,
							// argument 0.8 and master 0.5 give 0.4.
							if (tl.volume > 0) {
								audioPlayer.volume = tl.volume;
							} else {
								audioPlayer.volume = volume;
							}
							audioPlayer.volume *= masterVolume;

							audioPlayer.Play ();
						}
					} else if (type >= 0 && type < bl.typeList.Length) {
						ADTypeList tl = bl.typeList [type];
						if (tl.audioClipList.Length == 0 || (tl.percentage > 0 && rand.NextDouble () <= tl.percentage)) {
							return;
						}
						if (audioPlayType == ADAudioPlayType.Random)
							audioPlayer.clip = tl.audioClipList [UnityEngine.Random.Range (0, tl.audioClipList.Length)];
						else if (audioPlayType == ADAudioPlayType.First)
							audioPlayer.clip = tl.audioClipList [0];
						else if (audioPlayType == ADAudioPlayType.Last)
							audioPlayer.clip = tl.audioClipList [tl.audioClipList.Length - 1];
						else if (specificAudio < tl.audioClipList.Length)
							audioPlayer.clip = tl.audioClipList [specificAudio];

						if (tl.volume > 0) {
							audioPlayer.volume = tl.volume;
						} else {
							audioPlayer.volume = volume;
						}
						audioPlayer.volume *= masterVolume;
						audioPlayer.Play ();
					}
				}
			}
		}
	}
}
