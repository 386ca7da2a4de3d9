/*
 * Keeps subject turning toward the current targetPos of a KFMoveAlongPath keyframe for as long as
 * the parent keyframe plays, at most turningSpeed degrees per second.
 */
using System.Collections;
using UnityEngine;

public class KFLookAtPathTarget : CutsceneKeyframe {

    [SerializeField]
    private Transform subject;
    [SerializeField]
    private KFMoveAlongPath path;
    [SerializeField]
    private float turningSpeed = 10f;

    public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
    {
        IsPlaying = true;

        while (true)
        {
            // The parent's IsPlaying is the only way out of this loop, so a parent keyframe must
            // be supplied when this runs.
            if (!parentKeyframe.IsPlaying)
            {
                break;
            }

            yield return null;
            Vector3 dir = path.targetPos - subject.position;
            dir.Normalize();

            subject.rotation = Quaternion.RotateTowards(subject.rotation, Quaternion.LookRotation(dir), Time.deltaTime * turningSpeed);
        }

        IsPlaying = false;
    }

    public override void ApplyEffects()
    {
        Vector3 dir = path.targetPos - subject.position;
        dir.Normalize();

        subject.rotation = Quaternion.LookRotation(dir);
    }
}
