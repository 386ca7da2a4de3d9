/*
 * Abstract base for unit attack tasks; it adds nothing beyond UnitTask's constructor.
 */
using UnityEngine;

public abstract class AttackTask : UnitTask
{
    public AttackTask(Unit unit) : base(unit)
    {
    }
}
