/*
 * Attack task for the campaign AI. It gathers a set number of unit groups of each type, has child
 * tasks build any that are missing, and marches the groups through a chain of rally points. After
 * the last rally point it sends them at the nearest units, or failing that the nearest buildings,
 * of GameData.players[0]. FireEvent is called on every tick after Init and StartTask. It first
 * replays saved state once through LoadAndInitAttackTask, then either drives child tasks, tops up
 * its groups, or moves them. A group is claimed by setting its partOfAITask to this task, and
 * finishedBuildingUnits, nextRallyPoint and continueToWitchHunt track the phase.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AIAttackTask : AITaskBase
{
    /// <summary>
    /// Rally points are visited in list order. rallyPointRanges and timers are read with the same
    /// nextRallyPoint index, so each point needs a range. timers[k] is the wait in seconds before
    /// groups head for point k.
    /// </summary>
    public List<GameObject> rallyPoints = new List<GameObject>();
    public List<float> rallyPointRanges = new List<float>();
    public List<float> timers = new List<float>();

    //neccery cost
    public List<UnitGroupTypes> unitTypes;
    public List<int> amounts;
    /// <summary>
    /// Groups claimed by this task. Null or dead entries are pruned while counting, and the list is
    /// cleared on a restart.
    /// </summary>
    public List<UnitGroup> units;

    /// <summary>
    /// Recomputed on every counting pass, and set true when a child task finishes.
    /// </summary>
    public bool checkForMoreUnits = true;
    /// <summary>
    /// Once true, counting stops and the movement phase runs on every tick. A restart sets it false
    /// again.
    /// </summary>
    public bool finishedBuildingUnits = false;
    public bool continueToNextTaskAfterUnitsBuilt = false;
    /// <summary>
    /// When true, losing every group makes the task gather again after timerToReDo seconds instead
    /// of finishing.
    /// </summary>
    public bool reDoThisTaskAfterUnitsDead = false;
    /// <summary>
    /// While true, rally orders go even to groups that already have tasks. It is cleared after the
    /// first rally pass and set again on restart.
    /// </summary>
    public bool forceMovement = true;
    public float timerToReDo = 0;
    /// <summary>
    /// Absolute Time.fixedTime before which FireEvent does nothing beyond the load step.
    /// </summary>
    public float restartTime = 0;

    /// <summary>
    /// -1 means no rally point has been chosen yet; the first pre-increment on timers makes it 0.
    /// </summary>
    public int nextRallyPoint = -1;
    /// <summary>
    /// Absolute fixed time at which moving toward rallyPoints[nextRallyPoint] begins. It is
    /// Mathf.Infinity when timers is empty, so the rally phase then never starts.
    /// </summary>
    public float timeBeforeNextRallyPoint = 0f;
    public GameObject spawningPoint;
    /// <summary>
    /// Half-width of the square around spawningPoint in which newly claimed groups get a random
    /// walkable destination.
    /// </summary>
    public float range = 1;

    /// <summary>
    /// Set once the last rally point is reached with every living group in place. From then on idle
    /// groups seek targets instead of rallying.
    /// </summary>
    public bool continueToWitchHunt = false;
    /// <summary>
    /// Read only by LoadAndInitAttackTask, to pick which rally point the reclaimed groups are
    /// measured against.
    /// </summary>
    public bool witchHunt = true;

    /// <summary>
    /// Set true to make the next FireEvent reclaim groups from loadedUnitAmount and
    /// loadedUnitTypes; it is cleared after that one run.
    /// </summary>
    public bool loaded;
    /// <summary>
    /// Parallel arrays: reclaim loadedUnitAmount[i] groups whose type, cast to int, equals
    /// loadedUnitTypes[i].
    /// </summary>
    public int[] loadedUnitAmount;
    public int[] loadedUnitTypes;

    /// <summary>
    /// Must run before the task is driven, because FireEvent reads AI.AIPlayer.
    /// </summary>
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
        // Runs first, so reloaded groups are reclaimed even while the restart delay below is still
        // pending.
        LoadAndInitAttackTask();
        // Restart cooldown: after every group died with reDoThisTaskAfterUnitsDead set, nothing
        // more happens until restartTime.
        if (Time.fixedTime < restartTime)
        {
            return;
        }
        // While child build tasks exist, only they are driven. Gathering resumes on the first pass
        // after all of them are done and removed.
        if (subTasks.Count > 0)
        {
            for (int i = 0; i < subTasks.Count; i++)
            {
                AITaskBase task = subTasks[i];
                // A waiting child is started and, if it then reports Running, fired in the same
                // pass.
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
                    // Done children are destroyed and removed, and i-- keeps the following child
                    // from being skipped.
                    Destroy(subTasks[i]);
                    subTasks.RemoveAt(i);
                    i--;
                    checkForMoreUnits = true;
                }
            }
        }
        else if (!finishedBuildingUnits)
        {
            checkForMoreUnits = false;

            // Living claimed groups counted per type, index-aligned with unitTypes.
            List<int> AmountOfUnitsWeHave = new List<int>();
            for (int i = 0; i < unitTypes.Count; i++)
            {
                AmountOfUnitsWeHave.Add(0);
            }
            for (int i = 0; i < units.Count; i++)
            {
                // Null or fully dead groups are dropped, and i-- compensates for the removal.
                if (units[i] == null || units[i].CheckAllDied())
                {
                    units.RemoveAt(i);
                    i--;
                }
                else
                {
                    // Groups whose type is not in unitTypes stay claimed but are not counted.
                    int index = unitTypes.FindIndex(m => m == units[i].UnitGroupType);
                    if (index != -1)
                    {
                        AmountOfUnitsWeHave[index]++;
                    }
                }
            }

            for (int i = 0; i < unitTypes.Count; i++)
            {
                // Any difference, not only a shortfall, triggers the claiming step.
                if (AmountOfUnitsWeHave[i] != amounts[i])
                {
                    checkForMoreUnits = true;
                }
            }
            if (checkForMoreUnits)
            {
                // Free groups of the AI player (partOfAITask null) with a needed type are claimed
                // until amounts[index] is reached. Example: amounts [3] with 1 counted claims at
                // most 2 more groups of that type.
                List<UnitGroup> currentGroups = AI.AIPlayer.GetUnitGroupsInReference();
                for (int i = 0; i < currentGroups.Count; i++)
                {
                    if (currentGroups[i].partOfAITask == null)
                    {
                        int index = unitTypes.FindIndex(m => m == currentGroups[i].UnitGroupType);
                        if (index != -1)
                        {
                            if (amounts[index] - AmountOfUnitsWeHave[index] > 0)
                            {
                                AmountOfUnitsWeHave[index]++;
                                currentGroups[i].partOfAITask = this;
                                units.Add(currentGroups[i]);
                                if (spawningPoint != null)
                                {
                                    Vector3 goTO = Vector3.zero;
                                    // Vector3.zero doubles as "not found yet", so the loop ends
                                    // only when a walkable node with a non-zero landPosition turns
                                    // up.
                                    while (goTO == Vector3.zero)
                                    {
                                        Vector3 temp = spawningPoint.transform.position;
                                        // The offset is uniform in a square on the XZ plane. With
                                        // range 5, random (0.4, 0, -1) shifts the point by (+2, 0,
                                        // -5).
                                        Vector3 random = new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f));
                                        temp += random * range;
                                        // GetNodeByVector's result is used as an index into
                                        // AStarMapGenerator.Nodes.
                                        AStarNode node = AStarMapGenerator.Nodes[AStarMapGenerator.GetNodeByVector(temp)];
                                        if (node.walkable)
                                        {
                                            goTO = node.landPosition;
                                        }
                                    }
                                    currentGroups[i].AddMoveTask(goTO, false, false);
                                }
                            }
                        }
                    }
                }
                // Recount after claiming to choose between ordering more units and finishing.
                checkForMoreUnits = false;
                for (int i = 0; i < unitTypes.Count; i++)
                {
                    if (AmountOfUnitsWeHave[i] != amounts[i])
                    {
                        checkForMoreUnits = true;
                    }
                }
                if (checkForMoreUnits)
                {
                    // Without a barracks, one barracks build is queued, but only if a worker-type
                    // group exists; otherwise nothing is queued and the check repeats on the next
                    // pass.
                    if (!AI.AIPlayer.CheckIfBuildingTypeExists(BuildingTypes.Barracks))
                    {
                        if (AI.AIPlayer.GetUnitCountOfType(AI.worker) > 0)
                        {
                            subTasks.Add(CreateInstance<AIBuildBuildingTask>());
                            (subTasks[subTasks.Count - 1] as AIBuildBuildingTask).Init(AI, BuildingTypes.Barracks, false);
                        }
                    }
                    else
                    {
                        // With a barracks, exactly one group of the first differing type is
                        // ordered. Later types wait for later passes, since every finished child
                        // leads to a new count.
                        for (int i = 0; i < unitTypes.Count; i++)
                        {
                            if (AmountOfUnitsWeHave[i] != amounts[i])
                            {
                                subTasks.Add(CreateInstance<AIBuildUnitTask>());
                                (subTasks[subTasks.Count - 1] as AIBuildUnitTask).Init(AI, unitTypes[i], 1);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Finishing optionally lets the AI move on to later objectives, and schedules
                    // the first rally point. Example: timers[0] = 10 at fixed time 50 gives 60.
                    if (!finishedBuildingUnits)
                    {
                        if (continueToNextTaskAfterUnitsBuilt)
                        {
                            continueToNextTask = true;
                        }
                        if (timers.Count > 0)
                        {
                            timeBeforeNextRallyPoint = Time.fixedTime + timers[++nextRallyPoint];
                        }
                        else
                        {
                            timeBeforeNextRallyPoint = Mathf.Infinity;
                        }
                    }
                    finishedBuildingUnits = true;
                }
            }
            else
            {
                // Same finishing step for when the counts already matched before any claiming.
                if (!finishedBuildingUnits)
                {
                    if (continueToNextTaskAfterUnitsBuilt)
                    {
                        continueToNextTask = true;
                    }
                    if (timers.Count > 0)
                    {
                        timeBeforeNextRallyPoint = Time.fixedTime + timers[++nextRallyPoint];
                    }
                    else
                    {
                        timeBeforeNextRallyPoint = Mathf.Infinity;
                    }
                }
                finishedBuildingUnits = true;
            }
        }

        if (finishedBuildingUnits)
        {
            // The block below runs only when every group is dead. An empty list also counts as all dead.
            bool anyGroupAlive = false;
            foreach (UnitGroup group in units)
            {
                if (!group.CheckAllDied())
                {
                    anyGroupAlive = true;
                    break;
                }
            }
            if(!anyGroupAlive)
            {
                Debug.Log("Restart");
                // Without redo the task ends. With redo the movement state is reset and counting
                // resumes after timerToReDo seconds, e.g. 30 at fixed time 100 sets restartTime to
                // 130.
                if (!reDoThisTaskAfterUnitsDead)
                {
                    status = AITaskStatusEnum.Done;
                }
                else
                {
                    forceMovement = true;
                    finishedBuildingUnits = false;
                    continueToWitchHunt = false;
                    nextRallyPoint = -1;
                    units.Clear();
                    restartTime = Time.fixedTime + timerToReDo;
                }
                // Returning skips the movement code for this tick.
                return;
            }

            // Rally phase: runs once the scheduled time for the current point has passed and the
            // hunt has not started.
            if (timeBeforeNextRallyPoint <= Time.fixedTime && !continueToWitchHunt)
            {
                Vector3 rallyPos = rallyPoints[nextRallyPoint].transform.position;
                float radius = rallyPointRanges[nextRallyPoint];
                // A group counts as arrived within 1.5 times the point's range. With range 4 that
                // is 6, compared as a squared distance against 36.
                float rangeToGo = radius * 1.5f;

                foreach (UnitGroup group in units)
                {
                    Vector3 groupPos = group.GetCenterOfGroupUnits();
                    // Copying each group's height into rallyPos makes the distance check
                    // horizontal only.
                    rallyPos.y = groupPos.y;
                    
                    if (!group.CheckAllDied())
                    {
                        // Idle groups are re-ordered on every pass; busy ones only on the first
                        // rally pass after a start or restart.
                        if (!group.HasTasks() || forceMovement)
                        {
                            if (Vector3.SqrMagnitude(groupPos - rallyPos) > rangeToGo * rangeToGo)
                            {
                                Vector3 goTO = Vector3.zero;
                                while(goTO == Vector3.zero)
                                {
                                    Vector3 temp = rallyPoints[nextRallyPoint].transform.position;
                                    Vector3 random = new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f));
                                    // The destination is random within the square of half-width
                                    // radius around the point, retried until walkable as at spawn.
                                    temp += random * radius;
                                    AStarNode node = AStarMapGenerator.Nodes[AStarMapGenerator.GetNodeByVector(temp)];
                                    if (node.walkable)
                                    {
                                        goTO = node.landPosition;
                                    }
                                }
                                group.AddMoveTask(goTO, false, true);
                            }
                        }
                    }
                }
                // Cleared here, so later passes and later rally points only command idle groups.
                forceMovement = false;
                {
                    bool allInPlace = true;
                    foreach (UnitGroup group in units)
                    {
                        if (!group.CheckAllDied())
                        {
                            Vector3 groupPos = group.GetCenterOfGroupUnits();
                            rallyPos.y = groupPos.y;
                            if (Vector3.SqrMagnitude(groupPos - rallyPos) > rangeToGo * rangeToGo)
                            {
                                allInPlace = false;
                                break;
                            }
                        }
                    }
                    // Advance when every living group is in range and a further point exists. For
                    // 3 points, indices 0 and 1 advance; at 2 the hunt begins. This reads timers
                    // at the new index, so timers needs an entry per rally point.
                    if (allInPlace && nextRallyPoint <= rallyPoints.Count - 2)
                    {
                        timeBeforeNextRallyPoint = Time.fixedTime + timers[++nextRallyPoint];
                    }
                    else if (nextRallyPoint == rallyPoints.Count - 1 && allInPlace)
                    {
                        continueToWitchHunt = true;
                    }
                }
            }
            else if (continueToWitchHunt)
            {
                #region Search for other player

                // This local list shadows the field, so this.units below means the task's own
                // groups. Targets belong to GameData.players[0].
                List<Unit> units = GameData.players[0].GetUnitsInReference();

                Vector2 temp = Vector2.zero;

                Vector3 pos3d;
                float sqrDist = Mathf.Infinity;
                int index = -1;

                // Enemy units take priority; buildings are targeted only when that player has no
                // units left.
                if (units.Count > 0)
                {
                    foreach (UnitGroup group in this.units)
                    {
                        // Only living idle groups get a new target, so a group keeps its order
                        // until it has no tasks.
                        if (!group.CheckAllDied() && !group.HasTasks())
                        {
                            #region find closest building / Unit
                            pos3d = group.GetCenterOfGroupUnits();
                            index = -1;
                            sqrDist = Mathf.Infinity;
                            for (int i = 0; i < units.Count; i++)
                            {
                                // Distance is measured on the XZ plane only. A tie keeps the
                                // earlier target because the comparison is strict.
                                temp.x = units[i].Position.x - pos3d.x;
                                temp.y = units[i].Position.z - pos3d.z;
                                float tempDist = temp.sqrMagnitude;
                                if (sqrDist > tempDist)
                                {
                                    sqrDist = tempDist;
                                    index = i;
                                }
                            }
                            if (index >= 0)
                            {
                                group.AddMoveTask(units[index].Position, false, true);
                            }
                            #endregion
                        }
                    }
                }
                else
                {
                    List<Building> buildings = GameData.players[0].GetBuildingsInReference();
                    if (buildings.Count > 0)
                    {

                        foreach (UnitGroup group in this.units)
                        {
                            if (!group.CheckAllDied() && !group.HasTasks())
                            {
                                #region find closest building / Unit
                                pos3d = group.GetCenterOfGroupUnits();
                                index = -1;
                                sqrDist = Mathf.Infinity;
                                for (int i = 0; i < buildings.Count; i++)
                                {
                                    temp.x = buildings[i].buildingBody.position.x - pos3d.x;
                                    temp.y = buildings[i].buildingBody.position.z - pos3d.z;
                                    float tempDist = temp.sqrMagnitude;
                                    if (sqrDist > tempDist)
                                    {
                                        sqrDist = tempDist;
                                        index = i;
                                    }
                                }
                                if (index >= 0)
                                {
                                    Building tempBuilding = buildings[index];
                                    sqrDist = Mathf.Infinity;
                                    Vector3 result = Vector3.zero;
                                    // Within the nearest building, the group heads for the closest
                                    // grid cell marked WALKABLEIMPORTANT.
                                    for (int i = 0; i < tempBuilding.buildingGrid.walkable.Count; i++)
                                    {
                                        if (tempBuilding.buildingGrid.walkable[i] == BuildingGridTypes.WALKABLEIMPORTANT)
                                        {
                                            Vector3 walkablePos = tempBuilding.buildingGrid.GetWalkablePosition(i);
                                            temp.x = walkablePos.x - pos3d.x;
                                            temp.y = walkablePos.z - pos3d.z;
                                            float tempDist = temp.sqrMagnitude;
                                            if (sqrDist > tempDist)
                                            {
                                                sqrDist = tempDist;
                                                result = walkablePos;
                                            }
                                        }
                                    }
                                    // If the building has no such cell, result stays zero and the
                                    // group gets no order.
                                    if (result != Vector3.zero)
                                    {
                                        group.AddMoveTask(result, false, true);
                                    }
                                }
                                #endregion
                            }
                        }
                    }
                }
                #endregion
            }
        }
    }

    /// <summary>
    /// Restores claimed groups after loading. It acts only while loaded is true and clears that
    /// flag at the end, so it runs once per load. With finishedBuildingUnits false, it only clears
    /// the flag.
    /// </summary>
    private void LoadAndInitAttackTask()
    {
        if (loaded)
        {
            if (finishedBuildingUnits)
            {
                Vector3 rallyPoint = Vector3.zero;
                // witchHunt measures against the current rally point, otherwise against the
                // previous one, which needs nextRallyPoint to be at least 1.
                if (witchHunt)
                {
                    rallyPoint = rallyPoints[nextRallyPoint].transform.position;
                }
                else
                {
                    rallyPoint = rallyPoints[nextRallyPoint - 1].transform.position;
                }
                List<UnitGroup> currentGroups = AI.AIPlayer.GetUnitGroupsInReference();
                for (int i = 0; i < loadedUnitAmount.Length; i++)
                {
                    // Each of the loadedUnitAmount[i] slots claims the free group of that type
                    // closest to the rally point. A slot is skipped when none remains.
                    for (int j = 0; j < loadedUnitAmount[i]; j++)
                    {
                        float bestValue = Mathf.Infinity;
                        int bestPos = -1;
                        for (int k = 0; k < currentGroups.Count; k++)
                        {
                            if ((int)currentGroups[k].UnitGroupType == loadedUnitTypes[i])
                            {
                                if (currentGroups[k].partOfAITask == null)
                                {
                                    if (!units.Contains(currentGroups[k]))
                                    {
                                        Vector3 UnitPos = currentGroups[k].GetCenterOfGroupUnits();
                                        rallyPoint.y = UnitPos.y;
                                        float Dist = Vector3.SqrMagnitude(UnitPos - rallyPoint);
                                        if (Dist < bestValue)
                                        {
                                            bestValue = Dist;
                                            bestPos = k;
                                        }
                                    }
                                }
                            }
                        }
                        if (bestPos >= 0)
                        {
                            currentGroups[bestPos].partOfAITask = this;
                            units.Add(currentGroups[bestPos]);
                        }
                    }
                }

                // Unless hunting, groups outside 1.5 times the current point's range are sent to a
                // random walkable spot inside it, as in FireEvent.
                if (!continueToWitchHunt)
                {
                    float radius = rallyPointRanges[nextRallyPoint];
                    float rangeToGo = radius * 1.5f;

                    foreach (UnitGroup group in units)
                    {
                        Vector3 groupPos = group.GetCenterOfGroupUnits();
                        rallyPoint.y = groupPos.y;

                        if (Vector3.SqrMagnitude(groupPos - rallyPoint) > rangeToGo * rangeToGo)
                        {
                            Vector3 goTO = Vector3.zero;
                            while (goTO == Vector3.zero)
                            {
                                Vector3 temp = rallyPoints[nextRallyPoint].transform.position;
                                Vector3 random = new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f));
                                temp += random * radius;
                                AStarNode node = AStarMapGenerator.Nodes[AStarMapGenerator.GetNodeByVector(temp)];
                                if (node.walkable)
                                {
                                    goTO = node.landPosition;
                                }
                            }
                            group.AddMoveTask(goTO, false, true);
                        }
                    }
                }
            }
            loaded = false;
        }
    }

    public override AITaskStatusEnum Status()
    {
        return status;
    }
}
