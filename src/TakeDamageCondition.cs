using UnityEngine;

public class TakeDamageCondition : EventConditionBase
{
    //tähän unittyyppi
    public Unit unit;
    public float StartLife;

    /// <summary>
    /// The life at Awake is the baseline that IsOk compares against.
    /// </summary>
    public void Awake(){
       StartLife = unit.Life;
    }
	

    /// <summary>
    /// True while the unit's life equals its starting value, so it stops holding once the life
    /// changes.
    /// </summary>
    public override bool IsOk()
    {
        if (unit.Life == StartLife){
            return true;
        }
        return false;
    }
}
