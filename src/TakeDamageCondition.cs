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
    /// True while the unit's life differs from its starting value (it has been hurt).
    /// </summary>
    public override bool IsOk()
    {
        if (unit.Life != StartLife){
            return true;
        }
        return false;
    }
}
