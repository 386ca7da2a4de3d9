/*
 * Plays a list of keyframes in a coroutine. Keyframes run either one after another, waiting for
 * each keyframe and its sub-keyframe to stop, or all at once, waiting at the end until none is
 * playing. With applyEffectsOnly, each keyframe's end state is applied instead of being played.
 * Play starts DoPlay unless skip is set, and DoPlay records the cutscene as seen before honouring
 * the start delay. Update lets the skip key hand off to SkipScript while a main-tree cutscene
 * plays, and CheckAllKeyFramesForSaveSystem then marks nested cutscenes as seen too.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Cutscene plays a number of 'cutscene keyframes'. 
/// 
/// This script would typically be attached to an empty game object.
/// </summary>
public class Cutscene : MonoBehaviour {
    public List<CutsceneKeyframe> keyframes = new List<CutsceneKeyframe>();
    public bool skip;
    public bool isConcurrent;
    public bool applyEffectsOnly; // not cutscene start
    public bool mainCutsceneTree;
    public bool fakeScene;
    public SkipCutscene SkipScript;
    public float wait;
    public bool skipped;
    public bool cutsceneLoadable;

    /// <summary>
    /// Not serialized, so each loaded instance starts with it false and Awake resets PlayedCount
    /// once.
    /// </summary>
    [NonSerialized, HideInInspector]
    public bool initialized;
    [NonSerialized, HideInInspector]
    public bool cutsceneLoaded;

    public bool IsPlaying { get; private set; }
    public int PlayedCount { get; private set; }

    public void Awake ()
    {
        if (!initialized)
        {
            PlayedCount = 0;
            initialized = true;
        }
    }

    /// <summary>
    /// Play the cutscene.
    /// </summary>
    public void Play ()
    {
        if (skip) // skip cutscene
            return;

        StartCoroutine(DoPlay());
    }

    public void IncrementPlayedCount()
    {
        PlayedCount++;
    }

    /// <summary>
    /// Raises the seen counter only when this object's index in the matching ordered list is at or
    /// beyond the current count. For example, with seenCutscenesAmount 3, the cutscene at index 3
    /// raises it to 4, while the one at index 1 leaves it unchanged. An object missing from the
    /// list gives index -1 and changes nothing.
    /// </summary>
    public void SaveSystemUpdate()
    {
		if (SaveMenu.instance != null) {
			if (mainCutsceneTree && CutsceneList.Instance.cutscenesInOrder.FindIndex(
				    (GameObject m) => m == this.gameObject) >= SaveMenu.instance.seenCutscenesAmount) {
				SaveMenu.instance.seenCutscenesAmount++;
			} else if (!mainCutsceneTree && CutsceneList.Instance.otherCutscenesInOrder.FindIndex(
				    (GameObject m) => m == this.gameObject) >= SaveMenu.instance.seenOtherCutscenesAmount) {
				SaveMenu.instance.seenOtherCutscenesAmount++;
			}
		}
    }

    public IEnumerator DoPlay()
    {
        // Prevents a second run from overlapping one that is still in progress.
        if (IsPlaying)
        {
            Debug.LogError("Cutscene was already playing");
            yield break;
        }

        SaveSystemUpdate();

        IsPlaying = true;

        if (wait > 0)
        {
            yield return new WaitForSeconds(wait);
        }

        Debug.Log("Starting cutscene " + name);
        
		for (int currentIndex = 0; currentIndex < keyframes.Count; currentIndex ++)
        {
            if (keyframes[currentIndex] == null)
            {
                Debug.Log("Empty cutscene keyframe, skipping");
                continue;
            }

            if (!keyframes[currentIndex].gameObject.activeInHierarchy)
            {
                Debug.Log("GameObject of cutscene keyframe is not active, skipping");
                continue;
            }

            // Effects-only mode calls ApplyEffects on the keyframe and its sub-keyframe right
            // away, without starting their coroutines.
            if (applyEffectsOnly) // cutscene did not start
            {
                keyframes[currentIndex].ApplyEffects();

                if (keyframes[currentIndex].SubKeyframe != null)
                {
                    keyframes[currentIndex].SubKeyframe.ApplyEffects();
                }
            }
            else
            {
                // Keyframes run as coroutines on this component, and each sub-keyframe receives
                // its parent keyframe.
                StartCoroutine(keyframes[currentIndex].Do(null));

                if (keyframes[currentIndex].SubKeyframe != null)
                {
                    StartCoroutine(keyframes[currentIndex].SubKeyframe.Do(keyframes[currentIndex]));
                }
            }

            if (!isConcurrent)
            {
                // Sequential mode yields frame by frame until both the keyframe and its
                // sub-keyframe report that they are not playing.
                while (keyframes[currentIndex].IsPlaying || (keyframes[currentIndex].SubKeyframe != null && keyframes[currentIndex].SubKeyframe.IsPlaying))
                {
                    yield return 0;
                }
            }
        }

        if (isConcurrent)
        {
            // Concurrent mode polls every frame and ends only once no keyframe or sub-keyframe
            // reports playing.
            while (true)
            {
                bool finished = true;

                foreach (var keyframe in keyframes)
                {
                    if (keyframe != null && (keyframe.IsPlaying || (keyframe.SubKeyframe != null && keyframe.SubKeyframe.IsPlaying)))
                    {
                        finished = false;
                        break;
                    }
                }

                if (finished)
                    break;

                yield return 0;
            }
        }

        Debug.Log("Ending cutscene");

        PlayedCount++;
        IsPlaying = false;





    }

    void Update()
    {
        // Skipping applies only while a main-tree cutscene is playing and time runs at normal
        // speed or faster.
        if (SkipScript != null && Controls.skipKey == true && IsPlaying && mainCutsceneTree && Time.timeScale >= 1)
        {
            SkipScript.SkipIt();
            DialogAudio.instance.GetComponent<AudioSource>().Stop();
            skipped = true;
            // Deactivating this object stops its coroutines and triggers OnDisable, which clears
            // IsPlaying.
            this.gameObject.SetActive(false);
            CheckAllKeyFramesForSaveSystem();
        }
    }

    /// <summary>
    /// Walks KFPlayCutscene keyframes recursively, so nested cutscenes that were skipped also count
    /// as seen.
    /// </summary>
    public void CheckAllKeyFramesForSaveSystem()
    {
        for (int i = 0; i < keyframes.Count; i++)
        {
            var cutsceneKeyframe = keyframes[i];

            if (cutsceneKeyframe != null && cutsceneKeyframe is KFPlayCutscene)
            {
                (cutsceneKeyframe as KFPlayCutscene).getCutscene.SaveSystemUpdate();
                (cutsceneKeyframe as KFPlayCutscene).getCutscene.CheckAllKeyFramesForSaveSystem();
            }
        }
    }

    void OnDisable()
    {
        IsPlaying = false;
    }
}
