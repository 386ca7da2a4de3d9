/*
 * Adds 5000 experience to every currently selected unit group; with nothing selected it does
 * nothing.
 */
using UnityEngine;

public class CheatLevelUpSelectedEvent : EventBase
{

   

    public override void FireEvent()
    {
        if (UnitSelection.selectedGroups.Count > 0)
        {
            for (int i = 0; i < UnitSelection.selectedGroups.Count; i++)
            {
                UnitSelection.selectedGroups[i].ExpAmount += 5000;

            }
        }

    }
}
