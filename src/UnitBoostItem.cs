/*
 * Holds per-item stat values as public floats on an ItemBase subclass; only hpChange has a nonzero
 * default, 50.
 */
using UnityEngine;

public class UnitBoostItem : ItemBase
{
    public float atkSpeed;

    public float atkDmg;

    public float rangedDmg;

    public float movementSpeed;

    public float turnSpeed;

    public float atkRange;

    public float rangedAttackDistance;

    public float attackDistance;

    public float unitSize;

    public float perceptionDistance;

	public float hpChange = 50f;
}
