/*
 * Holds once objecti is unassigned or destroyed, using Unity's object truth test.
 */
using UnityEngine;

public class GameObjectDestroyedCondition : EventConditionBase
{
    public override bool IsOk()
    {
        if (!(bool)this.objecti)
        {
            return true;
        }
        return false;
	}

    public GameObject objecti;
}
