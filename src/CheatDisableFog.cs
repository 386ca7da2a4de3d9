/*
 * Flips the fog generator's manual-disable flag and copies the new value to both fog-disabled and
 * show-all-units, so all three stay in step.
 */
using UnityEngine;

/// <summary>
/// Toggle fog.
/// </summary>
public class CheatDisableFog : EventBase
{
    public override void FireEvent()
    {
        FogOfWarGenerator.Instance.manualDisable = !FogOfWarGenerator.Instance.manualDisable;
        FogOfWarGenerator.Instance.fogOfWarDisabled = FogOfWarGenerator.Instance.manualDisable;
        FogOfWarGenerator.Instance.showAllUnits = FogOfWarGenerator.Instance.manualDisable;
    }
}
