/*
 * Hides the cursor and locks it as a cutscene step, finishing in the frame it starts. ApplyEffects
 * does the same.
 */
using System.Collections;
using UnityEngine;

public class KFDisableMouse : CutsceneKeyframe
{
    public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
    {
        IsPlaying = true;

        Screen.lockCursor = true;
        Cursor.visible = false;

        IsPlaying = false;

        yield return 0;
    }

    public override void ApplyEffects()
    {
        Screen.lockCursor = true;
        Cursor.visible = false;
    }
}
