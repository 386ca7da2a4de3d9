/*
 * Gets one unit of a given type queued at a finished production building of the AI player, and
 * follows it until that building's queue empties. When the population cap would be reached,
 * StartTask first has a worker build a population building through an AIBuildBuildingTask subtask.
 * FireEvent runs subtasks and, when none remain, calls StartTask again. It keeps retrying this way
 * until BuildUnit actually grows the queue.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AIBuildUnitTask : AITaskBase
{
    public UnitGroupTypes unitType;
    public Building building;
    public int amount;
    /// <summary>
    /// Set once a unit has been queued; after that StartTask only rechecks the building, and Status
    /// waits for the queue to empty.
    /// </summary>
    public bool buildingUnit;

    public void Init(CampaignAI AI, UnitGroupTypes type, int amount = 1)
    {
        this.AI = AI;
        status = AITaskStatusEnum.WaitingToStart;
        this.unitType = type;
        this.amount = amount;
    }

    public override void StartTask()
    {
        if (building == null)
        {
            // There is no break, so with several matching finished buildings the last one listed
            // is used.
            foreach (Building b in AI.AIPlayer.GetBuildings())
            {
                if (b.BuildableUnits.Contains(unitType) && b.FullyConstructed)
                {
                    building = b;
                }
            }
        }

        if (building == null)
        {
            // Staying WaitingToStart makes the parent's subtask loop call StartTask again on its
            // next pass.
            status = AITaskStatusEnum.WaitingToStart;
            return;
        }

        if (!buildingUnit)
        {
            int neededPopSpace = UnitConstructionManager.Instance.UnitPrefabsByType[unitType].GetComponent<UnitGroup>().PopulationAmount;
            // Example: population 18, a unit needing 2 and a cap of 20 give 20 >= 20, so room is
            // made before queuing.
            if (AI.AIPlayer.population+ neededPopSpace >= AI.AIPlayer.populationCap)
            {
                List<Building> popCapBuildings = AI.AIPlayer.GetBuildings(AI.popCapBuilding);
                if (popCapBuildings.Count > 0)
                {
                    for (int i = 0; i < popCapBuildings.Count; i++)
                    {
                        // A population building already under construction means room is coming,
                        // so the task returns and waits.
                        if (!popCapBuildings[i].FullyConstructed)
                        {
                            return;
                        }
                    }
                }

                List<UnitGroup> groups = AI.AIPlayer.GetUnitGroups(AI.worker);

                // An idle worker is preferred; failing that, any worker not already building is
                // forced to drop its work. If every worker is building or none exists, the code
                // falls through and tries to queue the unit anyway.
                for (int i = 0; i < groups.Count; i++)
                {
                    UnitGroup u = groups[i];
                    if (!u.HasTasks())
                    {
                        subTasks.Add(CreateInstance<AIBuildBuildingTask>());
                        (subTasks[subTasks.Count - 1] as AIBuildBuildingTask).Init(AI, AI.popCapBuilding, u, true);
                        status = AITaskStatusEnum.Running;
                        return;
                    }
                }                    

                for (int i = 0; i < groups.Count; i++)
                {
                    UnitGroup u = groups[i];
                    if (u.currentGroupTask != GroupTasks.Build)
                    {
                        subTasks.Add(CreateInstance<AIBuildBuildingTask>());
                        (subTasks[subTasks.Count - 1] as AIBuildBuildingTask).Init(AI, AI.popCapBuilding, u, true);
                        status = AITaskStatusEnum.Running;
                        return;
                    }
                }
            }

            // If the building could not queue the unit, UnitsUnderConstruction does not grow and the
            // task retries later.
            int queuedBefore = building.UnitsUnderConstruction.Count;
            building.BuildUnit(unitType);

            if (building.UnitsUnderConstruction.Count <= queuedBefore)
            {
                status = AITaskStatusEnum.WaitingToStart;
                return;
            }

            buildingUnit = true;
            status = AITaskStatusEnum.Running;
        }
    }
    public override void FireEvent()
    {
        if (subTasks.Count > 0)
        {
            for (int i = 0; i < subTasks.Count; i++)
            {
                AITaskBase task = subTasks[i];

                if (task.Status() == AITaskStatusEnum.WaitingToStart)
                {
                    task.StartTask();
                }

                if (task.Status() == AITaskStatusEnum.Running)
                {
                    task.FireEvent();
                }
                else if (task.Status() == AITaskStatusEnum.Done)
                {
                    Destroy(subTasks[i]);
                    subTasks.RemoveAt(i);
                    i--;
                }                
            }
        }
        else
        {
            // With no subtasks left, StartTask is run again to retry finding a building or queuing
            // the unit.
            StartTask();
        }
    }
    public override AITaskStatusEnum Status()
    {
        // A null building with any status other than WaitingToStart ends the task; this also
        // covers a building destroyed after it was selected, since destroyed Unity objects compare
        // equal to null.
        if(building == null && status != AITaskStatusEnum.WaitingToStart)
        {
            status = AITaskStatusEnum.Done;
        }
        else if(building != null && building.UnitsUnderConstruction.Count > 0)
        {
            status = AITaskStatusEnum.Running;
        }
        else if(status == AITaskStatusEnum.Running && buildingUnit)
        {
            status = AITaskStatusEnum.Done;
        }

        return status;
    }
}
