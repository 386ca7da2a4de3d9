/*
 * Applies stat deltas to the Unit on this same GameObject when fired. Numeric fields are added, so
 * firing twice doubles the change, while the invulnerable flag, burn flag and burn damage replace
 * the unit's current values.
 */
using UnityEngine;

public class ChangeStatsEvent : EventBase
{
    public float cSpeed;
    public float cLife;
    public float cmaxLife;
    public float cDamage;
    public float cAttackSpeed;
    public float cAttackDistance;
    public float cRangedAttackSpeed;
    public float cRangedAttackDistance;
    public float cPerceptionDistance;
    public float cHealAmount;
    public float cHealingSpeed;
    public float cHealDistance;
    public bool cInvulnerable;
    public bool cBurnCondition;
    public float cBurnDmgPerSec;


    public override void FireEvent()
    {
        Unit unit = gameObject.GetComponent<Unit>();
        // Example: a cSpeed of -2 on a unit with Speed 5 leaves 3; a zero delta leaves a stat
        // unchanged.
        unit.Speed += cSpeed;
        unit.Life += cLife;
        unit.maxLife += cmaxLife;
        unit.Damage += cDamage;
        unit.AttackSpeed += cAttackSpeed;
        unit.AttackDistance += cAttackDistance;
        unit.RangedAttackSpeed += cRangedAttackSpeed;
        unit.RangedAttackDistance += cRangedAttackDistance;
        unit.PerceptionDistance += cPerceptionDistance;
        unit.HealAmount += cHealAmount;
        unit.HealingSpeed += cHealingSpeed;
        unit.HealDistance += cHealDistance;
        unit.Invulnerable = cInvulnerable;
        unit.BurnDmgPerSec = cBurnDmgPerSec;
        unit.BurnCondition = cBurnCondition;
        Debug.Log("StatChangeEventTriggered" + unit);
    }

}
