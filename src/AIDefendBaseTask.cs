/*
 * Keeps groups of chosen types and counts assigned to guarding an area, and sends them into fights
 * near it. When no subtasks are pending, FireEvent prunes dead groups and claims free groups of
 * wanted types, sending them to random walkable spots around rallyPoint. While counts fall short
 * it also queues a barracks or one more unit through subtasks. Every FireEvent then sends idle
 * claimed groups at the nearest enemy from GetBattles, or walks stray ones back to the rally
 * point. finishedBuildingUnits, allDead and restartTime together decide whether losses are
 * replaced.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AIDefendBaseTask : AITaskBase
{
    /// <summary>
    /// unitTypes and amounts are parallel lists: amounts[i] is the wanted number of groups of
    /// unitTypes[i], so both must have the same length.
    /// </summary>
    public List<UnitGroupTypes> unitTypes;
    public List<int> amounts;

    /// <summary>
    /// Groups claimed by this task; each one's partOfAITask points back here, which keeps other
    /// tasks from claiming it.
    /// </summary>
    public List<UnitGroup> units;
    public GameObject rallyPoint;
    public GameObject aggroPoint;
    /// <summary>
    /// Half-size of the square around rallyPoint where move targets are sampled, and the distance
    /// beyond which an idle group is sent back.
    /// </summary>
    public float range = 1;
    /// <summary>
    /// Enemies farther than this from aggroPoint are ignored by GetBattles.
    /// </summary>
    public float aggroRange;
    public float timerToReDo;
    public float restartTime;
    /// <summary>
    /// When true, losses are not topped up after the full complement was reached; recruiting
    /// resumes only once all claimed groups are gone and timerToReDo has passed.
    /// </summary>
    public bool rebuildUnitsAfterTheyAreAllDead;

    public bool checkForMoreUnits = true;
    public bool finishedBuildingUnits;
    public bool allDead;

    public void Init(CampaignAI AI)
    {
        this.AI = AI;

        // Example: range 1 with aggroRange 0 becomes aggroRange 2, so the aggro area is never
        // smaller than the rally area.
        if (aggroRange < range)
        {
            aggroRange = range * 2;
        }
    }
    public override void StartTask()
    {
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

                    // A finished subtask may have produced a unit, so the flag is raised and the
                    // next pass recounts.
                    checkForMoreUnits = true;
                }
            }
        }
        else
        {

            checkForMoreUnits = false;

            List<int> amountofUnits = new List<int>();
            for (int i = 0; i < unitTypes.Count; i++)
            {
                amountofUnits.Add(0);
            }

            for (int i = 0; i < units.Count; i++)
            {
                // Destroyed or fully dead groups are dropped before counting, so losses show up as
                // shortfalls.
                if (units[i] == null || units[i].CheckAllDied())
                {
                    units.RemoveAt(i);
                    i--;
                    continue;
                }

                int index = unitTypes.FindIndex(m => m == units[i].UnitGroupType);
                if (index != -1)
                {
                    amountofUnits[index]++;
                }
            }

            for (int i=0;i< unitTypes.Count;i++)
            {
                // Any difference between counted and wanted groups marks the counts as unmet, not
                // only a shortage.
                if(amountofUnits[i] != amounts[i])
                {
                    checkForMoreUnits = true;
                }
            }

            // The first pass with no groups left after a full complement starts the timer. A later
            // pass past restartTime clears both flags so recruiting resumes. Example: timerToReDo
            // 30 at time 100 gives restartTime 130.
            if(units.Count == 0 && finishedBuildingUnits)
            {
                if(!allDead)
                {
                    Debug.Log("Restarting");
                    restartTime = Time.fixedTime + timerToReDo;

                    allDead = true;
                }
                else if(Time.fixedTime> restartTime)
                {
                    Debug.Log("Restarted");
                    finishedBuildingUnits = false;
                    allDead = false;
                }
            }

            if (!checkForMoreUnits)
            {

                finishedBuildingUnits = true;
            }

            if (checkForMoreUnits)
            {
                // With rebuildUnitsAfterTheyAreAllDead false this always recruits; with it true,
                // only before the first full complement or after the restart timer has cleared
                // finishedBuildingUnits.
                if(!finishedBuildingUnits || !rebuildUnitsAfterTheyAreAllDead)
                {
                    List<UnitGroup> currentGroups = AI.AIPlayer.GetUnitGroupsInReference();
                    for (int i = 0; i < currentGroups.Count; i++)
                    {
                        // Only groups not claimed by any task are taken, and only while their type
                        // is still below its wanted count.
                        if(currentGroups[i].partOfAITask == null)
                        {
                            int index = unitTypes.FindIndex(m => m == currentGroups[i].UnitGroupType);
                            if(index != -1 && amounts[index] - amountofUnits[index] > 0)
                            {
                                amountofUnits[index]++;

                                currentGroups[i].partOfAITask = this;
                                units.Add(currentGroups[i]);

                                if(rallyPoint != null)
                                {
                                    Vector3 pos = Vector3.zero;
                                    // Picks random points in a square of half-size range around
                                    // rallyPoint until one falls on a walkable node; Vector3.zero
                                    // serves as the not-found-yet marker.
                                    while(pos == Vector3.zero)
                                    {
                                        Vector3 r = rallyPoint.transform.position;
                                        Vector3 randomR = new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1, 1f));
                                        r = r + (randomR * range);
                                        AStarNode node = AStarMapGenerator.Nodes[AStarMapGenerator.GetNodeByVector(r)];
                                        if(node.walkable)
                                        {
                                            pos = node.landPosition;
                                        }
                                    }

                                    currentGroups[i].AddMoveTask(pos);
                                }
                            }
                        }
                    }

                    // Counts are checked again after claiming, so only a remaining gap leads to
                    // building.
                    checkForMoreUnits = false;
                    for (int i = 0; i < unitTypes.Count; i++)
                    {
                        if (amountofUnits[i] != amounts[i])
                        {
                            checkForMoreUnits = true;
                        }
                    }

                    if(checkForMoreUnits)
                    {
                        // No barracks yet: builds one if a worker exists and queues no unit
                        // this pass.
                        if (!AI.AIPlayer.CheckIfBuildingTypeExists(BuildingTypes.Barracks))
                        {
                            if (AI.AIPlayer.GetUnitCountOfType(AI.worker)>0)
                            {
                                subTasks.Add(CreateInstance<AIBuildBuildingTask>());
                                (subTasks[subTasks.Count - 1] as AIBuildBuildingTask).Init(AI, BuildingTypes.Barracks);
                                                       
                            }
                        }
                        else
                        for (int i = 0; i < unitTypes.Count; i++)
                        {
                            if (amountofUnits[i] != amounts[i])
                            {
                                subTasks.Add(CreateInstance<AIBuildUnitTask>());
                                (subTasks[subTasks.Count - 1] as AIBuildUnitTask).Init(AI, unitTypes[i]);
                                break;
                            }
                        }
                    }
                }
            }
        }

        //reaction
        List<UnitGroup> battles = GetBattles();
        if (battles.Count > 0)
        {
            foreach (UnitGroup u in units)
            {
                Vector3 center = u.GetCenterOfGroupUnits();
                if (!u.InBattle)
                {
                    float shortestDistance = float.PositiveInfinity;
                    int index = -1;

                    for (int i = 0; i < battles.Count; i++)
                    {
                        if(battles[i].Life <= 0)
                        {
                            continue;
                        }
                        // Squared distances pick the same nearest group as real distances without
                        // a square root; enemy groups with no life left are skipped.
                        float distance = Vector3.SqrMagnitude(center - battles[i].GetCenterOfGroupUnits());
                        if (shortestDistance > distance)
                        {
                            shortestDistance = distance;
                            index = i;
                        }
                    }

                    if(index != -1)
                    {
                        // The target is the living enemy unit closest to this group's center, not
                        // the enemy group's center.
                        u.AddAttackTask(battles[index].GetAliveUnitClosestTo(center).transform);
                    }
                }
            }
        }
        else if(rallyPoint != null)
        {
            foreach (UnitGroup u in units)
            {
                Vector3 center = u.GetCenterOfGroupUnits();
                // Groups already moving are left alone, so the walk back is not reissued on every
                // call.
                if (!u.InBattle && u.currentGroupTask != GroupTasks.Move && Vector3.Distance(center, rallyPoint.transform.position) > range)
                {
                    Vector3 pos = Vector3.zero;
                    while (pos == Vector3.zero)
                    {
                        Vector3 r = rallyPoint.transform.position;
                        Vector3 randomR = new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1, 1f));
                        r = r + (randomR * range);
                        AStarNode node = AStarMapGenerator.Nodes[AStarMapGenerator.GetNodeByVector(r)];
                        if (node.walkable)
                        {
                            pos = node.landPosition;
                        }
                    }

                    u.AddMoveTask(pos);
                }
            }
        }
    }
    public override AITaskStatusEnum Status()
    {
        // InBattle ignores aggroRange, so any fight involving a claimed group, one of the player's
        // buildings or a worker keeps the task Running.
        if (subTasks.Count > 0 || checkForMoreUnits || InBattle())
        {
            status = AITaskStatusEnum.Running;
        }
        else
        {
            status = AITaskStatusEnum.Done;
        }

        return status;
    }

    /// <summary>
    /// Collects enemies engaging claimed groups, the player's buildings or its workers, keeping
    /// only those within aggroRange of aggroPoint when one is set. The same enemy may appear more
    /// than once, which does not change the nearest-enemy search.
    /// </summary>
    private List<UnitGroup> GetBattles()
    {
        List<UnitGroup> battle = new List<UnitGroup>();
        foreach (UnitGroup u in units)
        {
            if (u.InBattle && u.InBattleWith != null)
            {
                if (aggroPoint == null || (Vector3.Distance(u.InBattleWith.transform.position, aggroPoint.transform.position)) < aggroRange)
                {
                    battle.Add(u.InBattleWith);
                }
            }
        }

        foreach (Building b in AI.AIPlayer.GetBuildingsInReference())
        {
            if (b.InBattle && b.InBattleWith != null)
            {
                if (aggroPoint == null || (Vector3.Distance(b.InBattleWith.transform.position, aggroPoint.transform.position)) < aggroRange)
                {
                    battle.Add(b.InBattleWith);
                }
            }
        }

        foreach (UnitGroup u in AI.AIPlayer.GetUnitGroupsInReference())
        {
            if (u.UnitGroupType == AI.worker && u.InBattle && u.InBattleWith != null)
            {
                if (aggroPoint == null || (Vector3.Distance(u.InBattleWith.transform.position, aggroPoint.transform.position)) < aggroRange)
                {
                    battle.Add(u.InBattleWith);
                }
            }
        }

        return battle;
    }
    private bool InBattle()
    {
        foreach (UnitGroup u in units)
        {
            if (u.InBattle)
            {
                return true;
            }
        }

        foreach (Building b in AI.AIPlayer.GetBuildingsInReference())
        {
            if (b.InBattle)
            {
                return true;
            }
        }

        foreach (UnitGroup u in AI.AIPlayer.GetUnitGroupsInReference())
        {
            if (u.UnitGroupType == AI.worker && u.InBattle)
            {
                return true;
            }
        }
        return false;
    }
}
