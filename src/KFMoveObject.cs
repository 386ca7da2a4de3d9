/*
 * Puts subject at either targetposition or target's position in a single step, chosen by
 * moveToVector. ApplyEffects first checks the Cutscene on the same object and returns early if it
 * has already played, unless this object's parent is named "_Shared-between-levels" or "_Generic".
 */
using System.Collections;
using UnityEngine;

public class KFMoveObject : CutsceneKeyframe
{
    [SerializeField]
    private Transform subject;
    [SerializeField]
    private Transform target;

    public bool moveToVector;
    public Vector3 targetposition;
    public Transform getSubject
    {
        get { return subject; }
    }

    public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
    {
        IsPlaying = true;

        if (moveToVector)
        {
            subject.transform.position = targetposition;
            yield return null;
        }
        else
        {
            subject.transform.position = target.transform.position;
        }

        IsPlaying = false;
    }

    public override void ApplyEffects()
    {
        // A Cutscene component is required on this same game object, and a PlayedCount above zero
        // marks an earlier run.
        if (GetComponent<Cutscene>().PlayedCount > 0)
        {
            if (transform.parent && (transform.parent.name.Equals("_Shared-between-levels") || transform.parent.name.Equals("_Generic")))
            {
                Debug.LogWarning("Shared cutscene, OK to allow running");
            }
            else
            {
                Debug.LogWarning("Returning to avoid 2x play (" + GetComponent<Cutscene>().name + ")");
                return;
            }
        }


        if (moveToVector)
        {
            subject.transform.position = targetposition;
            return;
        }

        subject.transform.position = target.transform.position;
    }
}
