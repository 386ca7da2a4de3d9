/*
 * Turns subject to face a fixed world direction, gradually in Do and instantly in ApplyEffects.
 */
using System.Collections;
using UnityEngine;

public class KFLookAtDir : CutsceneKeyframe {

    [SerializeField]
    private Transform subject;
    [SerializeField]
    private Vector3 direction;
    [SerializeField]
    private float turningSpeed = 10;
    [SerializeField]
    [Range(0, 0.99f)]
    private float easingAmount = 0.5f;
    [SerializeField]
    private float closeEnough = 0.01f;

    public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
    {
        IsPlaying = true;

        Quaternion finalRotation = Quaternion.LookRotation(direction.normalized);
        Quaternion targetRotation = subject.rotation;

        float angleError;
        // Each frame a goal rotation advances turningSpeed degrees per second toward the final
        // facing, and the subject slerps toward it by 1 - easingAmount; the loop ends once the
        // subject is within closeEnough degrees of the final facing.
        do
        {
            // Yielding first means at least one frame passes even when the subject is already
            // aligned.
            yield return null;

            // Move towards final position
            targetRotation = Quaternion.RotateTowards(targetRotation, finalRotation, Time.deltaTime * turningSpeed);

            // Ease
            subject.rotation = Quaternion.Slerp(subject.rotation, targetRotation, 1.0f - easingAmount);
            angleError = Quaternion.Angle(subject.rotation, finalRotation);
        } while (angleError >= closeEnough);

        IsPlaying = false;
    }

    public override void ApplyEffects()
    {
        Quaternion finalRotation = Quaternion.LookRotation(direction.normalized);
        subject.rotation = finalRotation;
    }
}
