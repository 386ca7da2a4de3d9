/*
 * Fades the camera out or in through the referenced CameraFade, either over time seconds or
 * instantly. The step stays playing until the fade reports that it is done.
 */
using System.Collections;
using UnityEngine;

public class KFCameraFade : CutsceneKeyframe
{
    [SerializeField] private CameraFade cameraFade;
    [SerializeField] private float time = 1;
    [SerializeField] private bool fadeOut = true;
    [SerializeField] private bool fadeInstantly;

    public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
    {
        IsPlaying = true;

        if (fadeInstantly)
        {
            cameraFade.InstantFade(fadeOut);
        }
        else
        {
            if (fadeOut)
            {
                cameraFade.Fadeout(time);
            }
            else
            {
                cameraFade.Fadein(time);
            }

            // Polling every frame keeps IsPlaying set, so a sequential cutscene waits for the
            // whole fade.
            while (cameraFade.IsFading)
            {
                yield return 0;
            }
        }


        IsPlaying = false;
    }

    /// <summary>
    /// Jumps straight to the fade's end state in either direction.
    /// </summary>
    public override void ApplyEffects()
    {
        cameraFade.InstantFade(fadeOut);
    }
}
