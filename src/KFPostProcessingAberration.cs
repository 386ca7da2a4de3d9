/*
 * A cutscene keyframe that animates chromatic aberration on a post-process volume. After waitTime
 * seconds it enables the effect and sets its intensity from aberrationCurve each frame for time
 * seconds, then disables it again. If no volume is assigned it searches the scene for one. Without
 * a volume, or without aberration settings in the profile, it ends and changes nothing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class KFPostProcessingAberration : CutsceneKeyframe
{
    [SerializeField]
    private float time = 1f;
    
    [SerializeField]
    private float waitTime;
    [SerializeField]
    private AnimationCurve aberrationCurve;
    [SerializeField, Tooltip("The Main Camera with the postprosessing stuff goes here")]
    private PostProcessVolume ppVolume;
    
    
    private float passedTime;
    public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
    {
        if (ppVolume == null)
        {
            ppVolume = FindObjectOfType<PostProcessVolume>();
            if (ppVolume == null)
            {
                yield break;
            }
        }
        yield return new WaitForSeconds(waitTime);
        IsPlaying = true;
        ChromaticAberration aberration = null;
        if (!ppVolume.profile.TryGetSettings<ChromaticAberration>(out aberration))
        {
            // IsPlaying was already raised after the wait, so it is lowered here before giving up.
            IsPlaying = false;
            yield break;
        }
        aberration.enabled.Override(true);
        // Starting at zero means the first visible intensity is the curve's value for the first
        // frame.
        aberration.intensity.value = 0f;
        
        while (passedTime <= time)
        {
            // The same settings instance is taken out of the profile and added back around each
            // intensity change.
            ppVolume.profile.RemoveSettings<ChromaticAberration>();
            
            passedTime += Time.deltaTime;
            // The curve is sampled at passedTime over time. For example, with time 2 and 0.5
            // seconds elapsed, it reads the curve at 0.25; the final sample can pass 1, because
            // the loop test runs before the increment.
            aberration.intensity.value = aberrationCurve.Evaluate(passedTime / time);
            
            ppVolume.profile.AddSettings(aberration);
            yield return null;

        }
        
        // Teardown leaves the aberration settings in the profile, but disabled and at zero
        // intensity.
        ppVolume.profile.RemoveSettings<ChromaticAberration>();
        
        aberration.enabled.Override(false);
        aberration.intensity.value = 0f;
        ppVolume.profile.AddSettings(aberration);
        
        IsPlaying = false;
    }
}
