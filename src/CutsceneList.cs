/*
 * Rebuilds cutscene progress when a level is loaded from a save. In Awake, the first
 * seenCutscenesAmount entries of cutscenesInOrder are walked in order through GoThroughCutscene.
 * That method replays only keyframes whose lasting effects must be restored, and it recurses into
 * nested cutscenes. Earlier cutscenes are then deactivated and the last one seen stays active.
 * Side cutscenes are only marked loaded and turned off. SaveMenu.instance must already exist here,
 * since it is read with no null check.
 */
using System.Collections.Generic;
using UnityEngine;

public class CutsceneList : MonoBehaviour
{
    public static CutsceneList Instance;
    /// <summary>
    /// Main cutscenes in play order; this list must hold at least the saved seen count of entries,
    /// because they are indexed directly.
    /// </summary>
    public List<GameObject> cutscenesInOrder = new List<GameObject>();
    public List<GameObject> otherCutscenesInOrder = new List<GameObject>();
    void Awake()
    {
        Instance = this;

        if (PermanentInfo.instance != null)
        {
            if (PermanentInfo.instance.loadedFromSave)
            {
                Debug.Log("Cutscenes " + SaveMenu.instance.seenCutscenesAmount);
                // Example with a seen count of 3: entries 0 and 1 are replayed as non-final and
                // deactivated, and entry 2 is replayed as the final one and left active.
                for (int i = 0; i < SaveMenu.instance.seenCutscenesAmount; i++)
                {
                    Cutscene cutscene = cutscenesInOrder[i].GetComponent<Cutscene>();
                    Debug.Log("Cutscene " + cutscene.name);
                    GoThroughCutscene(cutscene, (i == SaveMenu.instance.seenCutscenesAmount - 1));
                    // Disable cutscene when done
                    if (i != SaveMenu.instance.seenCutscenesAmount - 1)
                        cutscenesInOrder[i].SetActive(false);
                }

                // Side cutscenes get no keyframe replay; only their loaded flag is set and their
                // object turned off.
                for (int i = 0; i < SaveMenu.instance.seenOtherCutscenesAmount; i++)
                {
                    otherCutscenesInOrder[i].GetComponent<Cutscene>().cutsceneLoaded = true;                  
                    otherCutscenesInOrder[i].SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Only the final seen cutscene is re-initialised through its Awake and has its play count
    /// raised; earlier ones are just flagged as loaded. lastCutscene is passed unchanged into
    /// nested cutscenes, so a nested cutscene inside the final one is re-initialised too.
    /// </summary>
    void GoThroughCutscene(Cutscene cutscene, bool lastCutscene)
    {
        if (lastCutscene)
        {
            cutscene.Awake();
            cutscene.IncrementPlayedCount();
        }
        else
            cutscene.cutsceneLoaded = true;

        for (int i = 0; i < cutscene.keyframes.Count; i++)
        {
            CutsceneKeyframe keyframe = cutscene.keyframes[i];
            if (keyframe != null)
            {
                Debug.Log("keyframe type " + keyframe.GetType());
                // Keyframe types not named here are never replayed on load.
                if (keyframe is KFToggleWalkable || keyframe is KFMoveObject ||
                    keyframe is KFEvent || keyframe is KFActivateObjects || keyframe is KFPlayAnimation ||
                    keyframe is KFPlayAnimation02 || keyframe is KFActivateComponents || keyframe is KFPlayCutscene)
                {
                    // Move keyframes whose subject carries a Unit component are skipped.
                    if (!(keyframe is KFMoveObject) || ((keyframe as KFMoveObject).getSubject.GetComponent<Unit>() == null))
                    {
                        // && binds tighter than ||, so keyframes that are not events pass straight
                        // through. An event must be non-null and of a listed kind. Component and
                        // object activation events pass only when they deactivate or this is the
                        // final cutscene.
                        if (!(keyframe is KFEvent) || ((keyframe as KFEvent).GetEventBase != null) &&
                                ((keyframe as KFEvent).GetEventBase is ChangeStatsEvent || (keyframe as KFEvent).GetEventBase is ChestOpen || (keyframe as KFEvent).GetEventBase is ParticleEmitterEvent 
                                || (keyframe as KFEvent).GetEventBase is TorchOn || (keyframe as KFEvent).GetEventBase is ChangeAgressiveEvent || (keyframe as KFEvent).GetEventBase is ToggleTargetableEvent 
                                || (keyframe as KFEvent).GetEventBase is DoorOpenEvent 
                                || ((keyframe as KFEvent).GetEventBase is ActivateComponentEvent && (((keyframe as KFEvent).GetEventBase as ActivateComponentEvent).Deactivate || lastCutscene)) 
                                || ((keyframe as KFEvent).GetEventBase is ActivateGameObjectEvent && (((keyframe as KFEvent).GetEventBase as ActivateGameObjectEvent).Deactivate || lastCutscene))
                            ))
                        {
                            // Object activations replay in the final cutscene, and elsewhere only
                            // when they deactivate or are forced to load.
                            if (!(keyframe is KFActivateObjects) || lastCutscene ||
                                (keyframe as KFActivateObjects).Deactivate || (keyframe as KFActivateObjects).ForceLoad)
                            {
                                if (!(keyframe is KFActivateComponents) || lastCutscene
                                    || (keyframe as KFActivateComponents).Deactivate)
                                {
                                    // Nested cutscenes are followed only if marked loadable; their
                                    // own keyframes carry the effects, not the play keyframe.
                                    if (!(keyframe is KFPlayCutscene) || (keyframe as KFPlayCutscene).getCutscene.cutsceneLoadable)
                                    {
                                        if (keyframe is KFPlayCutscene)
                                        {
                                            GoThroughCutscene((keyframe as KFPlayCutscene).getCutscene, lastCutscene);
                                        }
                                        else
                                        {
                                            // applyEffectsOnly is read from the cutscene being
                                            // walked, so a nested cutscene uses its own setting.
                                            if (cutscene.applyEffectsOnly)
                                            {
                                                keyframe.ApplyEffects();
                                                if (keyframe.SubKeyframe != null)
                                                    keyframe.SubKeyframe.ApplyEffects();
                                            }
                                            else
                                            {
                                                // The coroutines run on this component; the sub
                                                // keyframe is handed its parent keyframe, while the
                                                // parent receives null.
                                                StartCoroutine(keyframe.Do(null));
                                                if (keyframe.SubKeyframe != null)
                                                    StartCoroutine(keyframe.SubKeyframe.Do(keyframe));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
