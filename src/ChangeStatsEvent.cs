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


    /// <summary>
    /// Numeric stats are added as deltas, so each firing stacks again; the three boolean and burn
    /// fields are overwritten instead.
    /// </summary>
    public override void FireEvent()
    {
        // Acts on the Unit on this same GameObject.
        Unit unitidd = gameObject.GetComponent<Unit>();
        unitidd.Speed += cSpeed;
        unitidd.Life += cLife;
        unitidd.maxLife += cmaxLife;
        unitidd.Damage += cDamage;
        unitidd.AttackSpeed += cAttackSpeed;
        unitidd.AttackDistance += cAttackDistance;
        unitidd.RangedAttackSpeed += cRangedAttackSpeed;
        unitidd.RangedAttackDistance += cRangedAttackDistance;
        unitidd.PerceptionDistance += cPerceptionDistance;
        unitidd.HealAmount += cHealAmount;
        unitidd.HealingSpeed += cHealingSpeed;
        unitidd.HealDistance += cHealDistance;
        unitidd.Invulnerable = cInvulnerable;
        unitidd.BurnDmgPerSec = cBurnDmgPerSec;
        unitidd.BurnCondition = cBurnCondition;
        Debug.Log("StatChangeEventTriggered" + unitidd);
    }

}
