/*
 * Condition that holds when every building in BuildingsList is fully constructed; an empty list
 * holds.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingsReadyAICondition : CampaignAIConditionBase
{
    public List<Building> BuildingsList = new List<Building>();

    public override bool IsOk()
    {
        foreach (Building building in BuildingsList)
        {
            // IsOk stops at the first unfinished building.
            if (!building.FullyConstructed)
            {
                return false;
            }
        }
        return true;
    }

    public override void GiveTaskToCompleteCondition()
    {
        foreach (Building building in BuildingsList)
        {
            if (!building.FullyConstructed)
            {

            }
        }
    }
}
