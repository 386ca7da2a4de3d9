/*
 * Compares gObject's active-in-hierarchy state with ifActiveConditionTrue. The condition holds
 * when the object is active and the flag is set, or when it is inactive and the flag is clear. An
 * unassigned object always gives false.
 */
using UnityEngine;

public class ObjectActiveEventCondition : EventConditionBase
{
    [SerializeField]
    private GameObject gObject;

    [SerializeField]
    private bool ifActiveConditionTrue;

    public override bool IsOk()
    {
        if (this.gObject != null)
        {
            if (!this.gObject.activeInHierarchy)
            {
                if (!this.ifActiveConditionTrue)
                {
                    return true;
                }
                return false;
            }
            else
            {
                if (!this.ifActiveConditionTrue)
                {
                    return false;
                }
                return true;
            }
        }
        return false;
    }
}
