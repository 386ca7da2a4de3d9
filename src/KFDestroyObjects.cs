/*
 * Destroys a list of game objects as a cutscene step. Unity carries out the destruction at the end
 * of the frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KFDestroyObjects : CutsceneKeyframe {
    [SerializeField] private List<GameObject> objects;

    public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
    {
        IsPlaying = true;

        foreach (var obj in objects)
        {
            // Entries that were already destroyed compare equal to null and are skipped.
            if (obj == null)
                continue;

            Destroy(obj);
        }

        IsPlaying = false;

        yield break;
    }

    public override void ApplyEffects()
    {
        foreach (var obj in objects)
        {
            Destroy(obj);
        }
    }
}
