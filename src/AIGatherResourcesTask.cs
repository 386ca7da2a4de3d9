/*
 * Keeps the AI's workers gathering minerals and food. StartTask fills resourceSpots and foodSpots
 * from the map's spots, restricted to those near a ResourceLocator when any exist. With no
 * subtasks pending, FireEvent ensures a Hive exists and enough workers to match the spot count.
 * Then, while a Hive exists, it sends each idle worker to the nearest spot with room and resources
 * left. Status keeps the task running while any collected spot can still take a gatherer.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class AIGatherResourcesTask : AITaskBase
{
    /// <summary>
    /// NonSerialized, so these lists are filled by StartTask at run time and are not saved with the
    /// asset.
    /// </summary>
    [System.NonSerialized]
    [HideInInspector]
    public List<UnitCountLimiter> resourceSpots = new List<UnitCountLimiter>();
    [System.NonSerialized]
    [HideInInspector]
    public List<UnitCountLimiter> foodSpots = new List<UnitCountLimiter>();
    /// <summary>
    /// Flips after each idle worker is handled, so successive workers alternate between
    /// mineral-only and food-first picks.
    /// </summary>
    [System.NonSerialized]
    [HideInInspector]
    public bool gatherMeat;

    public void Init(CampaignAI AI)
    {
        this.AI = AI;
    }

    public override void StartTask()
    {
        foreach (Transform p in GameData.Instance.mineralSpots)
        {
            if (p == null)
            {
                continue;
            }
            UnitCountLimiter u = p.GetComponent<UnitCountLimiter>();
            // With locators present, a spot is kept only within some locator's distance, and
            // continue skips the unconditional add below. Example: a spot 15 units from a locator
            // with distance 20 is kept.
            if (AI.ResourceLocators.Count > 0)
            {
                foreach (ResourceLocator r in AI.ResourceLocators)
                {
                    if (Vector3.Distance(r.transform.position, p.position) < r.distance)
                    {
                        resourceSpots.Add(u);
                        break;
                    }
                }

                continue;
            }
            resourceSpots.Add(u);
        }

        foreach (Transform p in GameData.Instance.foodSpots)
        {
            if (p == null)
            {
                continue;
            }
            UnitCountLimiter u = p.GetComponent<UnitCountLimiter>();

            if (AI.ResourceLocators.Count > 0)
            {
                foreach (ResourceLocator r in AI.ResourceLocators)
                {
                    if (Vector3.Distance(r.transform.position, p.position) < r.distance)
                    {
                        foodSpots.Add(u);
                        break;
                    }
                }

                continue;
            }

            foodSpots.Add(u);
        }

        status = AITaskStatusEnum.Running;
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
            // Without a Hive, a forced AIBuildBuildingTask is queued if any worker exists, and
            // return skips worker assignment for this call.
            if (!AI.AIPlayer.CheckIfBuildingTypeExists(BuildingTypes.Hive))
            {
                if (AI.AIPlayer.GetUnitCountOfType(AI.worker) > 0)
                {
                    subTasks.Add(CreateInstance<AIBuildBuildingTask>());
                    (subTasks[subTasks.Count - 1] as AIBuildBuildingTask).Init(AI, BuildingTypes.Hive, true);
                }

                return;
            }

            int amountWorkers = AI.AIPlayer.GetUnitCountOfType(AI.worker);
            // Example: 5 mineral and 3 food spots with 6 workers queue a unit task with amount 2.
            if (resourceSpots.Count + foodSpots.Count > amountWorkers)
            {
                subTasks.Add(CreateInstance<AIBuildUnitTask>());
                (subTasks[subTasks.Count - 1] as AIBuildUnitTask).Init(AI, AI.worker, resourceSpots.Count + foodSpots.Count - amountWorkers);
            }
        }

        if (AI.AIPlayer.CheckIfBuildingTypeExists(BuildingTypes.Hive))
        {
            List<UnitGroup> groups = AI.AIPlayer.GetUnitGroups(AI.worker);
            for (int i = 0; i < groups.Count; i++)
            {
                // Only the first unit of each worker group is checked and given a task.
                Unit u = groups[i].Units[0];
                if (!u.HasTasks())
                {
                    bool foundKey = false;
                    // When gatherMeat is false only minerals are tried; when true, food is tried
                    // first and minerals are the fallback.
                    if (!gatherMeat)
                    {
                        UnitCountLimiter closest = GetClosestResourceSpot(ref resourceSpots, u.transform.position);
                        if (closest != null)
                        {
                            u.AddTask(new ResourceGatherTask(u, closest.transform, UnitSelection.Instance.pileOfMinerals), true);
                            foundKey = true;
                        }
                    }

                    if (!foundKey && gatherMeat)
                    {
                        UnitCountLimiter closest = GetClosestResourceSpot(ref foodSpots, u.transform.position);
                        if (closest != null)
                        {
                            // Spots flagged for fishing use the fish pile; other food spots use
                            // the meat pile.
                            if ((closest.details.task & UnitTasks.Fishing) == UnitTasks.Fishing)
                            {
                                u.AddTask(new ResourceGatherTask(u, closest.transform, UnitSelection.Instance.pileOfFish), true);
                            }
                            else
                            {
                                u.AddTask(new ResourceGatherTask(u, closest.transform, UnitSelection.Instance.pileOfMeat, true), true);
                            }
                            foundKey = true;
                        }
                    }

                    if (!foundKey && gatherMeat)
                    {
                        UnitCountLimiter closest = GetClosestResourceSpot(ref resourceSpots, u.transform.position);
                        if (closest != null)
                        {
                            u.AddTask(new ResourceGatherTask(u, closest.transform, UnitSelection.Instance.pileOfMinerals), true);
                            foundKey = true;
                        }
                    }

                    gatherMeat = !gatherMeat;
                }
                continue;
            }
        }
    }

    /// <summary>
    /// Skips spots that are full or depleted and returns the nearest remaining one by squared
    /// distance, or null when none qualify or the list is empty.
    /// </summary>
    private UnitCountLimiter GetClosestResourceSpot(ref List<UnitCountLimiter> list, Vector3 position)
    {
        int index = -1;
        float distance = float.PositiveInfinity;
        for (int i = 0; i < list.Count; i++)
        {
            if (!list[i].StillSpaceLeft() || !list[i].StillFoodOrMineralsLeft())
            {
                continue;
            }
            float d;
            d = Vector3.SqrMagnitude(list[i].transform.position - position);

            if (d < distance)
            {
                distance = d;
                index = i;
            }
        }

        if(index != -1)
        {
            return list[index];
        }
        return null;
    }

    public override AITaskStatusEnum Status()
    {
        // WaitingToStart is returned unchanged. After start, the status moves between Running and
        // Done depending on whether any collected spot has room and resources, so Done can turn
        // back into Running.
        if (status == AITaskStatusEnum.Running || status == AITaskStatusEnum.Done)
        {
            for (int i = 0; i < resourceSpots.Count; i++)
            {
                if (resourceSpots[i].StillSpaceLeft() && resourceSpots[i].StillFoodOrMineralsLeft())
                {
                    status = AITaskStatusEnum.Running;
                    return status;
                }
            }

            for (int i = 0; i < foodSpots.Count; i++)
            {
                if (foodSpots[i].StillSpaceLeft() && foodSpots[i].StillFoodOrMineralsLeft())
                {
                    status = AITaskStatusEnum.Running;
                    return status;
                }
            }

            status = AITaskStatusEnum.Done;
        }

        return status;
    }
}
