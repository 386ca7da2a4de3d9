/*
 * Keeps subject at the offset from target it had when Do began, for up to time seconds, stepping
 * after each physics update.
 */
using System.Collections;
using UnityEngine;

public class KFFollowObject : CutsceneKeyframe {

    [SerializeField]
    private Transform subject = null;
    [SerializeField]
    private Transform target = null;
    [SerializeField]
    private float time = 10;

    public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
    {
        IsPlaying = true;

        Vector3 difference = subject.position - target.position;

        // Calculate end time
        float startTime = Time.time;
        float endTime = startTime + time;

        while (Time.time < endTime)
        {
            // Each step closes half the remaining gap to target's position plus that offset, so
            // the subject trails a moving target instead of snapping to it.
            subject.position = Vector3.Lerp(subject.position, target.position + difference, 0.5f);

            // A null parent leaves only the time limit; otherwise the follow also ends when the
            // parent stops playing.
            if (parentKeyframe != null)
            {
                if (!parentKeyframe.IsPlaying)
                {
                    break;
                }
            }
            yield return new WaitForFixedUpdate();
        }

        IsPlaying = false;
    }

    public override void ApplyEffects()
    {
        subject.position = target.position + (subject.position - target.position);
    }

}
