/*
 * Turns user interaction with unit selection on or off through the UnitSelection singleton and
 * finishes in the frame it starts. ApplyEffects sets the same value.
 */
using System.Collections;
using UnityEngine;

public class KFActivateUnitControl : CutsceneKeyframe
{
    [SerializeField]
    private bool deactivate;

    public override IEnumerator Do(CutsceneKeyframe parentKeyframe)
    {
        IsPlaying = true;

        UnitSelection.Instance.allowUserInteraction = !deactivate;

        IsPlaying = false;

        yield return 0;
    }

    public override void ApplyEffects()
    {
        UnitSelection.Instance.allowUserInteraction = !deactivate;
    }
}
