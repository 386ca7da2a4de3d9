/*
 * Binds one AudioSource to a named entry in AudioDatabase and plays it on request or at Start.
 * Awake resolves audioName into baseListType, subType and type: it starts from the indexes set in
 * the inspector and rewrites them to wherever the name is found. If the name is not found, the
 * source is missing or AudioDatabase.Instance is still null, fail is set and PlayAudio does
 * nothing. Because Awake reads the database, AudioDatabase must awaken first.
 */
using UnityEngine;
using System;

/// <summary>
/// PlayAudio
/// Called to cause the AudioDatabase to attempt to play one of the given type of audio clips
/// </summary>
public class AudioPlayer : MonoBehaviour
{
	public string audioName = "";

	/// <summary>
	/// -1 means unset; Awake fills these in from the name search.
	/// </summary>
	public int subType = -1;
	public int type = -1;

	public ADAudioPlayType playType;

	public float volume;
	public ADBaseListType baseListType;

	/// <summary>
	/// Set by Awake when resolution fails, and blocks every later PlayAudio call.
	/// </summary>
	public bool fail = false;

	public bool playAtStart = false;

	public bool secondList = false;

	public AudioSource audioPlayer;

	/// <summary>
	/// Passes the resolved indexes with the default specificAudio and force, so a source that is
	/// still playing is not interrupted.
	/// </summary>
	public void PlayAudio()
	{
		if (!fail && AudioDatabase.Instance != null)
		{
			AudioDatabase.Instance.PlayAudio(ref audioPlayer, baseListType, subType, type, volume, playType);
		}
	}

	/// <summary>
	/// Start runs after every Awake, so resolution is finished before the first play.
	/// </summary>
	public void Start()
	{
		if (playAtStart)
		{
			PlayAudio();
		}
	}

	public void Awake()
	{
		if (audioPlayer == null)
		{
			audioPlayer = transform.GetComponent<AudioSource>();
		}

		if (audioName == "" || audioName == null || AudioDatabase.Instance == null || audioPlayer == null)
		{
			fail = true;
			return;
		}

		fail = false;

		// An out-of-range base list falls back to Unit before the search starts.
		baseListType = (int)baseListType < AudioDatabase.Instance.baseLists.Length ? baseListType : ADBaseListType.Unit;
		bool searchSecond = false;

		// The first pass runs from the chosen base list up to index 2 and narrows the search with
		// whatever subType and type were given. If nothing matches, a = -1 restarts the loop at 0
		// with searchSecond set, which sends every list through the full name scan in the last
		// branch.
		for (int a = (int)baseListType; a < 3; ++a)
		{
			ADBaseList abl = AudioDatabase.Instance.baseLists[a];

			// With a valid subType, only that sub-type's type list is searched, and a type that
			// already has the right Name is kept as it is.
			if (!searchSecond && subType >= 0 && subType < abl.subTypeList.Length)
			{
				if (type != -1)
				{
					if (type >= 0 && type < abl.subTypeList[subType].typeList.Length)
					{
						if (abl.subTypeList[subType].typeList[type].Name != audioName)
						{
							foreach (ADTypeList t in abl.subTypeList[subType].typeList)
							{
								if (t.Name == audioName)
								{
									baseListType = (ADBaseListType)a;
									type = Array.IndexOf(abl.subTypeList[subType].typeList, t);
									return;
								}
							}
						}
						else
						{
							return;
						}
					}
					else
					{
						foreach (ADTypeList t in abl.subTypeList[subType].typeList)
						{
							if (t.Name == audioName)
							{
								baseListType = (ADBaseListType)a;
								type = Array.IndexOf(abl.subTypeList[subType].typeList, t);
								return;
							}
						}
					}
				}
				else
				{
					foreach (ADTypeList t in abl.subTypeList[subType].typeList)
					{
						if (t.Name == audioName)
						{
							baseListType = (ADBaseListType)a;
							type = Array.IndexOf(abl.subTypeList[subType].typeList, t);
							return;
						}
					}
				}
			}
			else if (!searchSecond && subType == -1 && type != -1)
			{
				// When only a type index is given, the name is looked for at that index in each
				// sub-type list, then in the direct list.
				if (abl.audioType == 0 || abl.audioType == 2)
				{
					for (int b = 0; b < abl.subTypeList.Length; ++b)
					{
						ADTypeList[] tl = abl.subTypeList[b].typeList;
						if (type < tl.Length && tl[type].Name == audioName)
						{
							baseListType = (ADBaseListType)a;
							subType = b;
							return;
						}
					}
				}
				if ((abl.audioType == 1 || abl.audioType == 2) && type < abl.typeList.Length && abl.typeList[type].Name == audioName)
				{
					baseListType = (ADBaseListType)a;
					subType = -1;
					return;
				}
			}
			else
			{
				// When nothing usable was given, or during the second pass, every sub-type's types
				// are scanned and then the direct list, and the first name match wins.
				if (abl.audioType == 0 || abl.audioType == 2)
				{
					for (int b = 0; b < abl.subTypeList.Length; ++b)
					{
						ADTypeList[] tl = abl.subTypeList[b].typeList;
						for (int c = 0; c < tl.Length; c++)
						{
							if (tl[c].Name == audioName)
							{
								baseListType = (ADBaseListType)a;
								subType = b;
								type = c;
								return;
							}
						}
					}
				}
				if (abl.audioType == 1 || abl.audioType == 2)
				{
					for (int b = 0; b < abl.typeList.Length; ++b)
					{
						if (abl.typeList[b].Name == audioName)
						{
							baseListType = (ADBaseListType)a;
							subType = -1;
							type = b;
							return;
						}
					}
				}
			}
			if (!searchSecond)
			{
				searchSecond = true;
				a = -1;
			}
		}
		// Reached only after both passes found no match.
		fail = true;
	}
}
