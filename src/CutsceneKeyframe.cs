/*
 * Base for one cutscene step. Do runs the step as a coroutine, ApplyEffects applies its result at
 * once, and IsPlaying tells the owning Cutscene when the step is done.
 */
using System.Collections;
using UnityEngine;

public abstract class CutsceneKeyframe : MonoBehaviour
{
    public CutsceneKeyframe SubKeyframe;

    public abstract IEnumerator Do(CutsceneKeyframe parentKeyframe);

    public virtual void ApplyEffects()
    {
        Debug.Log("Default ApplyEffects called");
    }

    public bool IsPlaying { get; protected set; }
}
