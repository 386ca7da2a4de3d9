/*
 * Fades a screen overlay out or in through the ScreenOverlayFade over time seconds and waits that
 * long, or uses its instant fade when fadeInstantly is set. ApplyEffects always uses the instant
 * fade in the same direction.
 */
using System.Collections;
using UnityEngine;

public class KFOverlayFade : CutsceneKeyframe
{
    [SerializeField]
    private ScreenOverlayFade fader;
    [SerializeField]
    private float time = 1.0f;
    [SerializeField]
    private bool fadeOut = true;
    [SerializeField]
    private bool fadeInstantly = false;

    public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
    {
        IsPlaying = true;

        if (fadeInstantly)
        {
            fader.InstantFade(fadeOut);
        }
        else
        {
            if (fadeOut)
            {
                fader.Fadeout(time);
            }
            else
            {
                fader.Fadein(time);
            }

            yield return new WaitForSeconds(time);
        }

        IsPlaying = false;
    }

    public override void ApplyEffects()
    {
        fader.InstantFade(fadeOut);
    }
}
