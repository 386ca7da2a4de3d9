/*
 * Optionally plays this object's AudioSource, then plays one animation on subject and stays
 * playing until End runs, which the animation handler receives as its callback. With no subject,
 * End runs at once, so Do finishes without waiting.
 */
using System.Collections;
using UnityEngine;

public class KFPlayAnimation : CutsceneKeyframe
{
    [SerializeField]
    private AnimationHandler subject;
    [SerializeField]
    private AnimationTypes animation = AnimationTypes.Idle;

    public bool playAudioSource;

    public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
    {
        IsPlaying = true;

        if (playAudioSource)
        {
            gameObject.GetComponent<AudioSource>().Play();
        }

        if (subject != null)
        {
            // Play animation
            subject.PlayAnimation(animation, AnimationStates.Once, End, null);
        }
        else
        {
            End();
        }

        // Wait until End clears IsPlaying.
        while (IsPlaying)
        {
            yield return null;
        }
    }

    public void End()
    {
        IsPlaying = false;
    }
}
