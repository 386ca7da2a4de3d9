/*
 * Moves subject to a point zoomDistance short of target on the line between them and turns it to
 * face target. Do approaches gradually: each frame a goal position and rotation advance at
 * movingSpeed units and turningSpeed degrees per second, and the subject eases toward them until
 * both the distance and the angle fall under closeEnough. ApplyEffects places it there at once.
 */
using System.Collections;
using UnityEngine;

public class KFLookAt : CutsceneKeyframe {

    [SerializeField]
    private Transform subject;
    [SerializeField]
    private Transform target;
    [SerializeField]
    private float turningSpeed = 10;
    [SerializeField]
    private float movingSpeed = 20;
    [SerializeField]
    private float zoomDistance = 20;
    [SerializeField]
    [Range(0, 0.99f)]
    private float easingAmount = 0.5f;
    [SerializeField]
    private float closeEnough = 0.01f;

    public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
    {
        IsPlaying = true;

        Vector3 dir = target.position - subject.position;
        dir.Normalize();

        Quaternion finalRotation = Quaternion.LookRotation(dir);
        // With target at the origin, subject at z 100 and zoomDistance 20, dir is (0,0,-1) and the
        // final position is (0,0,20), on the subject's side of the target.
        Vector3 finalPosition = target.position - dir * zoomDistance;

        Vector3 targetPosition = subject.position;
        Quaternion targetRotation = subject.rotation;

        float angleDiff;
        float distance;
        do
        {
            yield return null;

            // Move towards final positions
            targetPosition = Vector3.MoveTowards(targetPosition, finalPosition, Time.deltaTime * movingSpeed);
            targetRotation = Quaternion.RotateTowards(targetRotation, finalRotation, Time.deltaTime * turningSpeed);

            // Ease
            subject.position = Vector3.Lerp(subject.position, targetPosition, 1.0f - easingAmount);
            subject.rotation = Quaternion.Slerp(subject.rotation, targetRotation, 1.0f - easingAmount);

            distance = Vector3.Distance(subject.position, finalPosition);
            angleDiff = Quaternion.Angle(subject.rotation, finalRotation);
        } while (distance >= closeEnough || angleDiff >= closeEnough);

        IsPlaying = false;
    }

    public override void ApplyEffects()
    {
        if (target == null || subject == null)
        {
            Debug.Log("Error: KFLookAt t " + target + " s " + subject);
            return;
        }

        Vector3 dir = target.position - subject.position;
        dir.Normalize();

        Quaternion finalRotation = Quaternion.LookRotation(dir);
        Vector3 finalPosition = target.position - dir * zoomDistance;

        subject.position = finalPosition;
        subject.rotation = finalRotation;
    }
}
