using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Jumps a cutscene to its end state: moves subjects, toggles, destroys and animates objects, then
/// runs follow-up keyframes.
/// </summary>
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

        // The first keyframe starts at once, the second 0.5 s later, and kframes2nd all start 1.5
        // s after skipping.
        if (this.kframes1st.Count > 0)
        {
            StartCoroutine(this.kframes1st[0].Do(null));
            base.Invoke("CameraMove", 0.5f);
        }
        // Empty subtitle clears any line still shown.
        this.subtitleGUI.Subtitle("", "", true);
        base.Invoke("EndIt", 1.5f);
        // Index into targetPositions and targetRotations; it advances only for non-null subjects,
        // so null entries shift later subjects onto earlier targets.
        int num = 0;
        foreach (Transform transform in this.subjectsToMove)
        {
            if (!(transform == null))
            {
                // Subjects with a SpawnGO are resolved to the spawned object, which also gets the
                // target rotation.
                if (transform.GetComponent<SpawnGO>() != null)
                {
                    GameObject orSpawn = transform.GetComponent<SpawnGO>().GetOrSpawn();
                    orSpawn.transform.position = this.targetPositions[num].position;
                    orSpawn.transform.eulerAngles = this.targetRotations[num];
                    if (orSpawn.gameObject.GetComponent<Unit>() != null)
                    {
                        orSpawn.gameObject.GetComponent<Unit>().ClearTasks();
                    }
                }
                else
                {
                    // Plain subjects are moved but not rotated, and their unit speed is restored
                    // from SpeedCopy.
                    transform.position = this.targetPositions[num].position;
                    if (transform.gameObject.GetComponent<Unit>() != null)
                    {
                        transform.gameObject.GetComponent<Unit>().ClearTasks();
                        transform.gameObject.GetComponent<Unit>().Speed = transform.gameObject.GetComponent<Unit>().SpeedCopy;
                    }
                }
                num++;
            }
        }
        foreach (GameObject gameObject in this.toDisable)
        {
            if (gameObject != null)
            {
                gameObject.SetActive(false);
            }
        }
        foreach (GameObject gameObject2 in this.toEnable)
        {
            if (gameObject2 != null)
            {
                gameObject2.SetActive(true);
            }
        }
        foreach (GameObject gameObject3 in this.toDestroy)
        {
            if (gameObject3 != null)
            {
                UnityEngine.Object.Destroy(gameObject3);
            }
        }
        // Index into animationTypes; unlike num it advances for null entries too, keeping both
        // lists aligned.
        int num2 = 0;
        foreach (GameObject gameObject4 in this.toAnimate)
        {
            if (gameObject4 != null)
            {
                // Each animated object must carry an Animation component.
                gameObject4.GetComponent<Animation>().Play(this.animationTypes[num2]);
            }
            num2++;
        }
    }

    private void CameraMove()
    {
        if (this.kframes1st.Count > 1 && this.kframes1st[1] != null)
        {
            StartCoroutine(this.kframes1st[1].Do(null));
        }
    }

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
    /// Runs the keyframes meant to restore state when a level is loaded.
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
