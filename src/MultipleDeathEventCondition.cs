/*
 * Holds once every unit in Kuolevat has life at or below zero or has saveSkipped set; an empty
 * list holds at once.
 */
using System.Collections.Generic;

public class MultipleDeathEventCondition : EventConditionBase
{
    public List<Unit> Kuolevat = new List<Unit>();

    public override bool IsOk()
    {
        for (int i = 0; i < this.Kuolevat.Count; i++)
        {
            Unit unit = this.Kuolevat[i];
            if (unit.Life > 0f && !unit.saveSkipped)
            {
                return false;
            }
        }
        return true;
    }
}
