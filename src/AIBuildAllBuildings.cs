/*
 * Campaign AI task that places a building on each empty BuildingLocation, one at a time. It spawns
 * the prefab with its highlights and body hidden and assigns a worker group to it. FireEvent
 * drives child tasks first. Otherwise it either waits for the current building to be fully
 * constructed or scans the locations for the next one, and queues a worker build when no free
 * worker is found. Status reports Done once a scan finds no empty location whose timer has passed.
 */
using UnityEngine;

[System.Serializable]
public class AIBuildAllBuildings : AITaskBase
{
    /// <summary>
    /// Worker group cached between passes; cleared when it is missing or busy.
    /// </summary>
    public UnitGroup worker;
    /// <summary>
    /// The building currently under construction. While it is set, no location is scanned.
    /// </summary>
    public Building building;

    /// <summary>
    /// Becomes true on a scan that finds no qualifying location; Status then writes Done.
    /// </summary>
    public bool allChecked = false;

    public void Init(CampaignAI AI)
    {
        this.AI = AI;
        status = AITaskStatusEnum.WaitingToStart;
    }

    public override void StartTask()
    {
        status = AITaskStatusEnum.Running;
    }

    public override void FireEvent()
    {
        // Child worker builds run alone, and done ones are destroyed and removed before scanning
        // resumes.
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
            bool unbuildOn = false;
            if (building == null)
            {
                foreach (BuildingLocation location in AI.BuildingLocations)
                {
                    // A location qualifies when it is empty and its cooldown has passed. Each
                    // placement pushes that cooldown 10 seconds ahead.
                    if (location.building == null && Time.fixedTime >= location.timer)
                    {
                        unbuildOn = true;
                        if (worker == null)
                        {
                            worker = AI.AIPlayer.GetClosestUnitGroup(AI.worker, location.transform.position, true);
                        }
                        // No free worker: drop the cache, queue one worker group and stop this
                        // pass. Scanning restarts after that child is done.
                        if (worker == null || worker.HasTasks())
                        {
                            worker = null;
                            status = AITaskStatusEnum.Running;
                            subTasks.Add(CreateInstance<AIBuildUnitTask>());
                            (subTasks[subTasks.Count - 1] as AIBuildUnitTask).Init(AI, AI.worker, 1);
                            Debug.Log("hmm");
                            return;
                        }
                        // If the grid does not fit on the A* map, the loop moves on to the next
                        // location; unbuildOn is already true, so the task is not done yet.
                        if (BuildingPlacement.CheckBuildingGridOnAStar(location.buildingGrid, location.rotation))
                        {
                            Transform newBuilding = Instantiate(AI.BuildableBuildings[location.buildingInList], location.transform.position, location.transform.rotation);
                            building = newBuilding.GetComponent<Building>();
                            building.createdByScript = true;
                            building.Player = AI.AIPlayer.index;
                            building.buildingHighlightRed.gameObject.SetActive(false);
                            building.buildingHighlightGreen.gameObject.SetActive(false);
                            building.buildingBody.gameObject.SetActive(false);
                            building.workerGroup = worker;
                            building.Initialize();
                            location.timer = Time.fixedTime + 10f;
                            location.building = building;
                            UnitSelection.Buildings.Add(building);

                            // Marks the building's cells non-walkable on the A* map.
                            BuildingPlacement.SetBuildingGridOnAStarToNonWalkable(building, location.rotation);
                            Debug.Log("hmm 1");
                            // At most one building is placed per pass.
                            break;
                        }
                    }
                }
            }
            else
            {
                unbuildOn = true;
                // While a building exists the task only waits. It clears the building once fully
                // constructed, so the next pass scans again.
                if (building.FullyConstructed)
                {
                    building = null;
                }
                Debug.Log("hmm 2");
                return;
            }

            // allChecked turns true only on a pass that saw no qualifying location.
            if (building == null || building.FullyConstructed)
            {
                allChecked = !unbuildOn;
            }
        }
    }

    /// <summary>
    /// Status also finalizes: once allChecked is set, it writes Done into status.
    /// </summary>
    public override AITaskStatusEnum Status()
    {
        if (allChecked)
        {
            status = AITaskStatusEnum.Done;
        }
        return status;
    }
}
