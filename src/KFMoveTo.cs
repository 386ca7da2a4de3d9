/*
 * Moves and rotates subject onto target's transform over length seconds with easing, or instantly
 * when moveInstantly is set. An object tagged MainCamera is driven through its CameraMovement
 * component instead of its transform. ApplyEffects leaves such a camera untouched and places any
 * other subject directly on target.
 */
using System.Collections;
using UnityEngine;

public class KFMoveTo : CutsceneKeyframe
{
    [SerializeField]
    private Transform subject;
    [SerializeField]
    private Transform target;
    [SerializeField]
    private float length = 2.0f;
    [SerializeField]
    [Range(0, 0.99f)]
    private float easingAmount = 0.5f;
    [SerializeField]
    private float closeEnough = 0.01f;
    [SerializeField]
    private bool moveInstantly = false;
    [SerializeField]
    private bool moveInstantlyHack = false;

    private Vector3 startPos;
    private Quaternion startRot;

    public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
    {
        IsPlaying = true;

        startPos = subject.position;
        startRot = subject.rotation;

        float currentTimeValue = Time.time;
        CameraMovement usedCam = null;
        bool isMainCamera = subject.tag.Equals("MainCamera");

        if (isMainCamera)
        {
            usedCam = subject.GetComponent<CameraMovement>();
        }

        if (!moveInstantly)
        {
            // The loop checks only the distance to target.position, so it can run past length
            // seconds until the eased position comes within closeEnough, and reaching target's
            // rotation is not required.
            do
            {
                yield return null;
                // Progress is elapsed time over length, capped at 1; with length 2 and 0.5 s gone,
                // the goal pose is a quarter of the way from the start pose captured when Do
                // began.
                float lerp = (Time.time - currentTimeValue) / length;

                if (lerp > 1)
                {
                    lerp = 1;
                }

                Vector3 tarPos = Vector3.Lerp(startPos, target.position, lerp);
                Quaternion tarRot = Quaternion.Slerp(startRot, target.rotation, lerp);

                // The subject then moves a 1 - easingAmount share of the way toward that goal each
                // frame, so at 0.5 it trails behind the timed path.
                if (!isMainCamera)
                {
                    // Move towards target
                    subject.position = Vector3.Lerp(subject.position, tarPos, 1.0f - easingAmount);
                    subject.rotation = Quaternion.Slerp(subject.rotation, tarRot, 1.0f - easingAmount);
                }
                else
                {
                    // Move towards target
                    usedCam.SetPosition(Vector3.Lerp(subject.position,
                        tarPos, 1.0f - easingAmount), true);

                    usedCam.SetRotation(Quaternion.Slerp(subject.rotation, tarRot, 1.0f - easingAmount));
                }

            } while (Vector3.Distance(subject.position, target.position) >= closeEnough);
        }
        else // Or go directly to target
        {
            // This branch uses usedCam, which is assigned only when subject is tagged MainCamera.
            if (moveInstantly && moveInstantlyHack)
            {
                usedCam.SetPosition(target.position, true);
                usedCam.SetRotation(target.rotation);
            }
            else
            {
                subject.position = target.position;
                subject.rotation = target.rotation;
            }
        }

        IsPlaying = false;
    }

    public override void ApplyEffects()
    {
        if (subject.tag.Equals("MainCamera"))
        {
            Debug.Log("KFMoveTo AE: MainCamera, not moving");
            return;
        }

        subject.transform.position = target.position;
        subject.transform.rotation = target.rotation;

        Debug.Log("KFMoveTo: Moved to " + subject.transform.position + " rot " + subject.transform.rotation);
    }
}
