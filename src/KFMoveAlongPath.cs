/*
 * Moves subject along the sample points of a CurvedPath, read once in Start, and exposes the point
 * it is currently heading for as targetPos. Each frame it skips ahead past every sample within
 * skipToNextDistance of the subject, then moves an intermediate point toward the current sample at
 * speed units per second and eases the subject toward that point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KFMoveAlongPath : CutsceneKeyframe {

    [SerializeField]
    private Transform subject;
    [SerializeField]
    private CurvedPath path;
    [SerializeField]
    [Range(0.1f,20f)]
    private float skipToNextDistance = 2.0f;
    [SerializeField]
    private float speed = 30;
    [SerializeField]
    [Range(0, 0.99f)]
    private float easingAmount = 0.5f;

    private List<Vector3> samples = new List<Vector3>();

    public Vector3 targetPos { get; private set; }

    private void Start()
    {
        samples = path.GetSamples();
    }

    public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
    {
        IsPlaying = true;
        subject.transform.position = samples[0];

        Vector3 localTargetPos = subject.transform.position;
        int index = 0;

        while (index < samples.Count - 1)
        {
            // With samples 1 unit apart and skipToNextDistance 2, a subject sitting on sample 3
            // skips past samples 3 and 4 and heads for sample 5, the first one at least 2 units
            // away.
            while (Vector3.Distance(subject.transform.position, targetPos) < skipToNextDistance)
            {
                index++;
                if (index > samples.Count - 1)
                {
                    break;
                }
                targetPos = samples[index];
            }

            if (index > samples.Count - 1)
            {
                break;
            }

            targetPos = samples[index];
            localTargetPos = Vector3.MoveTowards(localTargetPos, targetPos, speed * Time.deltaTime);
            subject.position = Vector3.Lerp(subject.position, localTargetPos, 1.0f - easingAmount);

            yield return null;
        }

        IsPlaying = false;
    }

    public override void ApplyEffects()
    {
        // Places the subject at the end of the path, so samples must not be empty.
        subject.position = samples[samples.Count - 1];
    }
}
