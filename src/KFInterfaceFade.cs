/*
 * Fades a list of interface objects over time seconds, or jumps straight to the end state when
 * fadeInstantly is set. Do starts DoFade as a separate coroutine and waits the same duration,
 * while DoFade sets a start value, ramps the value each frame and finishes with an exact end
 * value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KFInterfaceFade : CutsceneKeyframe
{
    [SerializeField]
    private List<InterfaceObject> interfaceObjects = new List<InterfaceObject>();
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
            FadingEnd(fadeOut);
        }
        else
        {
           StartCoroutine(DoFade(fadeOut, time));
            yield return new WaitForSeconds(time);
        }

        IsPlaying = false;
    }

    private IEnumerator DoFade(bool fadeout, float wholeTime)
    {
        FadingStart(fadeout);
       
        float startTime = Time.time;
        float endTime = startTime + wholeTime;

        while (Time.time < endTime)
        {
            // This is the fraction of time elapsed, from 0 at the start toward 1 at the end; with
            // time 2 and 0.5 s elapsed it is 0.25.
            float alphaValue = (Time.time - startTime) / wholeTime;

            if (fadeout)
            {
                SetAlpha(alphaValue);
            }
            else
            {
                SetAlpha(1.0f - alphaValue);
            }
            yield return null;
        }

        FadingEnd(fadeout);
    }

    private void FadingStart(bool fadeout)
    {
        if (fadeout)
        {
            SetAlpha(0.0f);
        }
        else
        {
            SetAlpha(1.0f);
        }
    }

    private void FadingEnd(bool fadeout)
    {
        if (fadeout)
        {
            SetAlpha(1.0f);
        }
        else
        {
            SetAlpha(0.0f);
        }
    }

    private void SetAlpha(float alphaValue)
    {
        foreach (InterfaceObject io in interfaceObjects)
        {
            // Values are inverted before reaching FadeInOut, so a fade-out at 0.25 passes 0.75 and
            // the final fade-out value of 1 passes 0.
            io.FadeInOut(1.0f - alphaValue, true);
        }
    }

    public override void ApplyEffects()
    {
        FadingEnd(fadeOut);
    }
}
