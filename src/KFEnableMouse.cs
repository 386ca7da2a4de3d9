/*
 * Unlocks and shows the mouse cursor, whether played in sequence or applied directly; Do completes
 * in a single frame.
 */
using System.Collections;
using UnityEngine;

public class KFEnableMouse : CutsceneKeyframe
{
    public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
    {
        IsPlaying = true;

        Screen.lockCursor = false;
        Cursor.visible = true;

        IsPlaying = false;
        yield return null;
    }

    public override void ApplyEffects()
    {
        Screen.lockCursor = false;
        Cursor.visible = true;
    }
}
