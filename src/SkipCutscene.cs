/*
 * Jumps a cutscene to its end state when SkipIt is called. SkipIt records the skip with the Steam
 * stats helper, starts the first kframes1st keyframe and clears the subtitle. It then moves the
 * listed subjects to their targets and disables, enables, destroys and animates the listed
 * objects. Timed Invoke calls run the second kframes1st entry after 0.5 seconds and every
 * kframes2nd keyframe after 1.5 seconds. subjectsToMove, targetPositions and targetRotations share
 * indices, as do toAnimate and animationTypes.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkipCutscene : MonoBehaviour
{
    public SubtitleGUI subtitleGUI;

    public List<Transform> subjectsToMove = new List<Transform>();

    public List<Transform> targetPositions = new List<Transform>();

    public List<Vector3> targetRotations = new List<Vector3>();

    public List<GameObject> toDisable = new List<GameObject>();

    public List<GameObject> toEnable = new List<GameObject>();

    public List<GameObject> toDestroy = new List<GameObject>();

    public List<GameObject> toAnimate = new List<GameObject>();

    public List<string> animationTypes = new List<string>();

    public List<CutsceneKeyframe> kframes1st = new List<CutsceneKeyframe>();

    public List<CutsceneKeyframe> kframes2nd = new List<CutsceneKeyframe>();

    public List<CutsceneKeyframe> doWhenLoaded = new List<CutsceneKeyframe>();

    public void SkipIt()
    {
        if (SteamManager.Initialized && SteamStatsAndAchievements.instance != null)
        {
            SteamStatsAndAchievements.instance.AddSkipAdCount();
        }

        if (this.kframes1st.Count > 0)
        {
            StartCoroutine(this.kframes1st[0].Do(null));
            // CameraMove is scheduled only when kframes1st has at least one entry, and it then
            // needs a second non-null entry to do anything.
            base.Invoke("CameraMove", 0.5f);
        }
        // Passes empty texts to the subtitle display.
        this.subtitleGUI.Subtitle("", "", true);
        // EndIt is scheduled whatever the kframes1st count is; Invoke delays follow scaled time.
        base.Invoke("EndIt", 1.5f);
        // Index into targetPositions and targetRotations; it advances for every subject, so a null
        // entry skips its own target.
        int targetIndex = 0;
        foreach (Transform subject in this.subjectsToMove)
        {
            if (!(subject == null))
            {
                // For a subject carrying SpawnGO, the object returned by GetOrSpawn is moved,
                // turned and stripped of tasks, not the subject itself.
                if (subject.GetComponent<SpawnGO>() != null)
                {
                    GameObject spawned = subject.GetComponent<SpawnGO>().GetOrSpawn();
                    // For example, the third subject uses targetPositions[2] and
                    // targetRotations[2]. Both lists must be at least as long as subjectsToMove,
                    // or the indexing throws.
                    spawned.transform.position = this.targetPositions[targetIndex].position;
                    spawned.transform.eulerAngles = this.targetRotations[targetIndex];
                    if (spawned.gameObject.GetComponent<Unit>() != null)
                    {
                        spawned.gameObject.GetComponent<Unit>().ClearTasks();
                    }
                }
                else
                {
                    // A plain subject gets only a position, not a rotation; if it is a Unit, its
                    // tasks are cleared and Speed is restored from SpeedCopy.
                    subject.position = this.targetPositions[targetIndex].position;
                    if (subject.gameObject.GetComponent<Unit>() != null)
                    {
                        subject.gameObject.GetComponent<Unit>().ClearTasks();
                        subject.gameObject.GetComponent<Unit>().Speed = subject.gameObject.GetComponent<Unit>().SpeedCopy;
                    }
                }
            }
            targetIndex++;
        }
        // Disabling runs before enabling, so an object in both lists ends up active.
        foreach (GameObject obj in this.toDisable)
        {
            if (obj != null)
            {
                obj.SetActive(false);
            }
        }
        foreach (GameObject obj in this.toEnable)
        {
            if (obj != null)
            {
                obj.SetActive(true);
            }
        }
        foreach (GameObject obj in this.toDestroy)
        {
            if (obj != null)
            {
                // Unity carries out Destroy at the end of the current frame, so later code in this
                // call still sees the object.
                UnityEngine.Object.Destroy(obj);
            }
        }
        // Index into animationTypes; unlike targetIndex it advances for null entries too, keeping
        // both lists aligned.
        int animationIndex = 0;
        foreach (GameObject obj in this.toAnimate)
        {
            if (obj != null)
            {
                // Each non-null entry needs an Animation component; the clip name comes from
                // animationTypes at the same index.
                obj.GetComponent<Animation>().Play(this.animationTypes[animationIndex]);
            }
            animationIndex++;
        }
    }

    /// <summary>
    /// Invoked by name from SkipIt half a second after the skip.
    /// </summary>
    private void CameraMove()
    {
        if (this.kframes1st.Count > 1 && this.kframes1st[1] != null)
        {
            StartCoroutine(this.kframes1st[1].Do(null));
        }
    }

    /// <summary>
    /// Invoked by name from SkipIt; each non-null kframes2nd keyframe starts as its own coroutine
    /// on this component, so they all run at the same time.
    /// </summary>
    private void EndIt()
    {
        foreach (CutsceneKeyframe cutsceneKeyframe in this.kframes2nd)
        {
            if (!(cutsceneKeyframe == null))
            {
                StartCoroutine(cutsceneKeyframe.Do(null));
            }
        }
    }


    /// <summary>
    /// Public entry, separate from SkipIt, that starts each non-null doWhenLoaded keyframe as its
    /// own coroutine.
    /// </summary>
    public void DoWhenLoaded()
    {
        foreach (CutsceneKeyframe cutsceneKeyframe in this.doWhenLoaded)
        {
            if (!(cutsceneKeyframe == null))
            {
                StartCoroutine(cutsceneKeyframe.Do(null));
            }
        }
    }
}
