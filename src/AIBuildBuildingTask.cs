/*
 * Places one building of a requested type for the AI player at a free predefined location, then
 * follows it until construction ends. StartTask and FireEvent run the same placement routine. That
 * routine checks the cost, takes the first free location of that type whose timer has passed, gets
 * a worker group, checks the grid, and spawns and registers the building. When no usable worker
 * exists, an AIBuildUnitTask subtask is queued and driven by FireEvent, and placement is retried
 * once it is gone. Status reports Done when the building is fully constructed or no matching free
 * location remains.
 */
using UnityEngine;
using System;

[Serializable]
public class AIBuildBuildingTask : AITaskBase
{
    public BuildingTypes buildingType;
    /// <summary>
    /// Starts true so Status does not report Done before any search has run; each search resets it
    /// and sets it again if a free location of this type exists, even one still waiting on its
    /// timer.
    /// </summary>
    public bool foundABuildingToBuild = true;
    /// <summary>
    /// Comes from Init or is picked at the chosen location, and is reset to null when it cannot be
    /// used, so the next pass asks for a fresh one.
    /// </summary>
    public UnitGroup worker;
    public Building building;
    /// <summary>
    /// When true, a worker that already has tasks is still used, and its tasks are cleared before
    /// it is handed the building.
    /// </summary>
    public bool forceWorker;

    public void Init(CampaignAI AI, BuildingTypes type, bool forceWorkerToBuild=false)
    {
        this.AI = AI;
        this.buildingType = type;
        this.forceWorker = forceWorkerToBuild;
    }
    public void Init(CampaignAI AI, BuildingTypes type, UnitGroup worker, bool forceWorkerToBuild=false)
    {
        this.AI = AI;
        this.worker = worker;
        this.buildingType = type;
        this.forceWorker = forceWorkerToBuild;
    }    
    public override void StartTask()
    {
        // BuildableBuildingTypes and BuildableBuildings are read as parallel lists: the position
        // of buildingType in the first selects the prefab in the second, so the type must be
        // present there.
        Building b = AI.BuildableBuildings[AI.BuildableBuildingTypes.FindIndex(m => m == buildingType)].GetComponent<Building>();
        // Without enough food or minerals the method returns with status and foundABuildingToBuild
        // unchanged, so nothing is placed and a later call tries again.
        if (!AI.AIPlayer.HasFood(b.CostInFood) || !AI.AIPlayer.HasMinerals(b.CostInMinerals))
        {
            Debug.Log("Fail");
            return;
        }

        foundABuildingToBuild = false;
        foreach (BuildingLocation bl in AI.BuildingLocations)
        {
            // Only the first location that is empty, of this type and past its timer is acted on,
            // because every path out of this block returns or breaks.
            if(bl.building == null && bl.buildingType == buildingType && Time.fixedTime >= bl.timer)
            {
                //if we have not assigned a worker via parameter, then lets ask AI for one
                if (worker == null)
                {
                    worker = AI.AIPlayer.GetClosestUnitGroup(AI.worker, bl.transform.position, !forceWorker);
                }

                foundABuildingToBuild = true;
                //if the worker is null or has task, then let build more units
                if (worker == null || worker.HasTasks() && !forceWorker)
                {
                    worker = null;
                    status = AITaskStatusEnum.Running;    
                    subTasks.Add(CreateInstance<AIBuildUnitTask>());
                    (subTasks[subTasks.Count - 1] as AIBuildUnitTask).Init(AI, AI.worker,1);
                    return;
                }

                //if we cannot build this spot, stop, we'll find another spot next time this is called
                if (!BuildingPlacement.CheckBuildingGridOnAStar(bl.buildingGrid, bl.rotation))
                {
                    // foundABuildingToBuild is already true here, so Status keeps the task alive
                    // and FireEvent retries the placement.
                    break;
                }

                if(forceWorker)
                {
                    worker.ClearAllTasks();
                }

                //here, we instantiate the building
                Transform buildingTransform = Instantiate(AI.BuildableBuildings[bl.buildingInList], bl.transform.position, bl.transform.rotation);
                building = buildingTransform.GetComponent<Building>();
                building.createdByScript = true;
                building.Player = AI.AIPlayer.index;
                building.buildingHighlightRed.gameObject.SetActive(false);
                building.buildingHighlightGreen.gameObject.SetActive(false);
                building.buildingBody.gameObject.SetActive(false);
                // The owner and worker group are set, and the highlight and body objects hidden,
                // before Initialize runs.
                building.workerGroup = worker;
                building.Initialize();

                // Location and building point at each other; the non-null bl.building excludes
                // this location from every later search.
                building.buildingLocation = bl;
                bl.building = building;

                UnitSelection.Buildings.Add(building);

                BuildingPlacement.SetBuildingGridOnAStarToNonWalkable(building, bl.rotation);
                break;
            }

            // A free location of this type that is still on its timer counts as found, so the task
            // stays alive instead of finishing.
            if (bl.building == null && bl.buildingType == buildingType)
            {
                foundABuildingToBuild = true;
            }
        }
        Debug.Log("AIBuildBuildingTask Starting");

        // Set even when nothing was placed; Status then turns it into Done if
        // foundABuildingToBuild stayed false.
        status = AITaskStatusEnum.Running;
    }
    public override void FireEvent() 
    {
        // Each subtask is started while waiting, advanced while running, and destroyed and removed
        // once done. Stepping i back keeps the next entry from being skipped.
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
            // Placement repeats only until a building exists; after that this method does nothing
            // and Status watches construction.
            if (building == null)
            {
                Building b = AI.BuildableBuildings[AI.BuildableBuildingTypes.FindIndex(m => m == buildingType)].GetComponent<Building>();
                if (!AI.AIPlayer.HasFood(b.CostInFood) || !AI.AIPlayer.HasMinerals(b.CostInMinerals))
                {
                    Debug.Log("Fail");
                    return;
                }

                foundABuildingToBuild = false;

                foreach (BuildingLocation bl in AI.BuildingLocations)
                {
                    if (bl.building == null && bl.buildingType == buildingType && Time.fixedTime >= bl.timer)
                    {
                        //if we have not assigned a worker via parameter, then lets ask AI for one
                        if (worker == null)
                        {
                            worker = AI.AIPlayer.GetClosestUnitGroup(AI.worker, bl.transform.position, !forceWorker);
                        }

                        foundABuildingToBuild = true;
                        //if the worker is null or has task, then let build more units
                        if (worker == null || worker.HasTasks() && !forceWorker)
                        {
                            worker = null;
                            status = AITaskStatusEnum.Running;
                            subTasks.Add(CreateInstance<AIBuildUnitTask>());
                            (subTasks[subTasks.Count - 1] as AIBuildUnitTask).Init(AI, AI.worker, 1);
                            return;
                        }

                        //if we cannot build this spot, return, we'll find another spot next time this is called
                        if (!BuildingPlacement.CheckBuildingGridOnAStar(bl.buildingGrid, bl.rotation))
                        {
                            // Returns instead of breaking, which likewise ends the search for this
                            // call and leaves retrying to the next FireEvent.
                            return;
                        }

                        if (forceWorker)
                        {
                            worker.ClearAllTasks();
                        }

                        //here, we instantiate the building
                        Transform buildingTransform = Instantiate(AI.BuildableBuildings[bl.buildingInList], bl.transform.position, bl.transform.rotation);
                        building = buildingTransform.GetComponent<Building>();
                        building.createdByScript = true;
                        building.Player = AI.AIPlayer.index;
                        building.buildingHighlightRed.gameObject.SetActive(false);
                        building.buildingHighlightGreen.gameObject.SetActive(false);
                        building.buildingBody.gameObject.SetActive(false);
                        building.workerGroup = worker;
                        building.Initialize();

                        building.buildingLocation = bl;
                        bl.building = building;

                        UnitSelection.Buildings.Add(building);

                        BuildingPlacement.SetBuildingGridOnAStarToNonWalkable(building, bl.rotation);
                        return;
                    }

                    if (bl.building == null && bl.buildingType == buildingType)
                    {
                        foundABuildingToBuild = true;
                    }
                }
            }
        }
    }
    public override AITaskStatusEnum Status() 
    {
        // Status stores what it computes. Example: a placed building with FullyConstructed true,
        // or a search that left foundABuildingToBuild false, both yield Done.
        if ((building != null && building.FullyConstructed) || !foundABuildingToBuild)
        {
            status = AITaskStatusEnum.Done;
        }

        return status;
    }
}
