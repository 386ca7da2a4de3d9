/*
 * Met while the unit's current task is an attack task.
 */
using UnityEngine;

public class UnitAttacks : EventConditionBase
{
    public Unit unit;

    public override bool IsOk()
    {
        if (unit.CurrentTask is AttackTask){
            return true;
        }

        return false;
    }
}
