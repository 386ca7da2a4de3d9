/*
 * Scene component that sets up one computer-controlled player and runs its objectives. Awake
 * creates a PlayerClass, inserts it into GameData.players by index and seeds its resources. It
 * also derives the buildable types from the prefab lists, links the objectives to this AI and
 * hands the prebuilt units, groups and buildings to the player. Each FixedUpdate walks
 * PrimaryObjectives, then SecondaryObjectives, in list order, and a running task that does not
 * allow continuing halts the walk. OnDrawGizmos draws the spawn, rally and aggro areas of attack
 * and defend tasks.
 */
using System.Collections.Generic;
using UnityEngine;

public class CampaignAI : MonoBehaviour
{
    [SerializeField]
    private int Population;
    [SerializeField]
    private int PopulationCap;
    [SerializeField]
    private int minerals;
    [SerializeField]
    private int food;
    [SerializeField]
    private Faction faction;
    [SerializeField]
    public PlayerClass AIPlayer;
    [SerializeField]
    public int index;

    //AI init data    
    [HideInInspector]
    public List<UnitGroupTypes> BuildableUnitGroupTypes;
    [HideInInspector]
    public List<BuildingTypes> BuildableBuildingTypes;
    [SerializeField]
    public List<Transform> BuildableUnitGroup;
    [SerializeField]
    public List<Transform> BuildableBuildings;
    [SerializeField]
    private List<Unit> PreBuiltUnits;
    [SerializeField]
    private List<UnitGroup> PreBuiltUnitGroups;
    [SerializeField]
    private List<Building> PreBuiltBuildings;
    [SerializeField]
    public List<ResourceLocator> ResourceLocators;
    [SerializeField]
    public List<BuildingLocation> BuildingLocations;

    //AI Data
    [HideInInspector]
    [SerializeField]
    public List<AITaskMono> PrimaryObjectives = new List<AITaskMono>();
    [HideInInspector]
    [SerializeField]
    public List<AITaskMono> SecondaryObjectives = new List<AITaskMono>();

    /// <summary>
    /// Set in Awake to the type of the last buildable group that can build; tasks use it to count
    /// and order workers.
    /// </summary>
    public UnitGroupTypes worker;
    /// <summary>
    /// Set in Awake to the type of the last buildable building that adds population cap.
    /// </summary>
    public BuildingTypes popCapBuilding;

    [SerializeField]
    public bool disableAfterAwake = false;

    private void Awake()
    {
        AIPlayer = new PlayerClass();
        AIPlayer.AI = this;
        AIPlayer.faction = faction;
        // Example: with 3 players and index 2, Count 3 exceeds 2, so the new player takes list
        // position 2.
        if (index > 0)
        {
            if (GameData.players.Count > index)
            {
                GameData.players.Insert(index, AIPlayer);
            }
            else
            {
                // Otherwise it goes in front of the AI with the smallest index above its own. For
                // example, with registered AIs 2 and 5 and this index 3, it is inserted at the
                // list position currently held by AI 5.
                int min = -1;
                int minPos = -1;
                for (int i = 0; i < GameData.players.Count; i++)
                {
                    PlayerClass tempPlayer = GameData.players[i];
                    if (tempPlayer.AI != null)
                    {
                        if (tempPlayer.AI.index > index)
                        {
                            if (tempPlayer.AI.index < min || min == -1)
                            {
                                min = tempPlayer.AI.index;
                                minPos = i;
                            }
                        }
                    }
                }
                if (min < 0)
                {
                    // With no AI of a higher index, the player goes just before the current last
                    // entry, as it also does at index 0 or below.
                    GameData.players.Insert(GameData.players.Count - 1, AIPlayer);
                }
                else
                {
                    GameData.players.Insert(minPos, AIPlayer);
                }
            }
        }
        else
        {
            GameData.players.Insert(GameData.players.Count - 1, AIPlayer);
        }
        // Runs after the insertion and before UpdateUnitAndBuildinPlayerIndex, which copies
        // AIPlayer.index onto the prebuilt objects.
        GameData.UpdatePlayerIndexes();
        AIPlayer.SetStartValues(minerals, food, Population, PopulationCap);

        //setup buildable stuff
        foreach (Transform unitGroup in BuildableUnitGroup)
        {
            UnitGroup unitGroupS = unitGroup.GetComponent<UnitGroup>();
            BuildableUnitGroupTypes.Add(unitGroupS.UnitGroupType);
            // If several prefabs can build, the last one in the list decides worker.
            if (unitGroupS.CanDoTask(UnitTasks.Build))
            {
                worker = unitGroupS.UnitGroupType;
            }
        }
        foreach (Transform building in BuildableBuildings)
        {
            Building buildingS = building.GetComponent<Building>();
            BuildableBuildingTypes.Add(buildingS.BuildingType);
            if (buildingS.PopulationCapAdd > 0)
            {
                popCapBuilding = buildingS.BuildingType;
            }
        }
        // Objectives need AI set before their first StartTask in FixedUpdate.
        foreach (AITaskMono task in PrimaryObjectives)
        {
            task.AI = this;
        }
        foreach (AITaskMono task in SecondaryObjectives)
        {
            task.AI = this;
        }
        UpdateUnitAndBuildinPlayerIndex();
        // An inactive GameObject gets no FixedUpdate, so the objectives stay idle until it is
        // re-activated; registration and setup are already done by then.
        if (disableAfterAwake)
        {
            this.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Gives prebuilt units, groups and buildings this player's index; units and buildings also get
    /// its faction. Buildings are finished at once.
    /// </summary>
    public void UpdateUnitAndBuildinPlayerIndex()
    {
        foreach (Unit unit in PreBuiltUnits)
        {
            unit.Player = AIPlayer.index;
            unit.faction = AIPlayer.faction;
            unit.CreatedByPlayer = false;
        }
        foreach (UnitGroup unitGroup in PreBuiltUnitGroups)
        {
            unitGroup.Player = AIPlayer.index;
            unitGroup.CreatedByPlayer = false;
        }
        foreach (Building building in PreBuiltBuildings)
        {
            building.Player = AIPlayer.index;
            building.faction = AIPlayer.faction;
            building.FinishBuilding();
        }
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    private void FixedUpdate()
    {
        CheckPrimaryObjectives();
    }

    private bool die = false;
    /// <summary>
    /// Done tasks are skipped. A running task whose ContinueToNextTask is false ends the walk, so
    /// with primaries A (blocking) and B, only A fires each step and no secondary runs.
    /// </summary>
    void CheckPrimaryObjectives()
    {
        foreach (AITaskMono task in PrimaryObjectives)
        {
            if (task.Status() == AITaskStatusEnum.WaitingToStart)
            {
                task.StartTask();
            }
            if (task.Status() == AITaskStatusEnum.Running)
            {
                task.FireEvent();
                if (!task.ContinueToNextTask)
                {
                    return;
                }
            }
        }
        // Reached only when no running primary blocked the walk.
        CheckSecondaryObjectives();
    }

    /// <summary>
    /// Same rule for secondaries: the first blocking running task stops the rest.
    /// </summary>
    void CheckSecondaryObjectives()
    {
        foreach (AITaskMono task in SecondaryObjectives)
        {
            if (task.Status() == AITaskStatusEnum.WaitingToStart)
            {
                task.StartTask();
            }
            if (task.Status() == AITaskStatusEnum.Running)
            {
                task.FireEvent();
                if (!task.ContinueToNextTask)
                {
                    return;
                }
            }
        }
    }

    private void OnDrawGizmos()
    {
        foreach (AITaskMono task in PrimaryObjectives)
        {
            if (task != null)
            {
                if(task.Task != null)
                {
                    GizmoFunction(task);
                }
            }
        }
        foreach (AITaskMono task in SecondaryObjectives)
        {
            if (task != null)
            {
                if (task.Task != null)
                {
                    GizmoFunction(task);
                }
            }
        }
    }

    /// <summary>
    /// Attack tasks draw a yellow sphere of range at spawningPoint and red spheres of each rally
    /// point's range. Red lines chain the points and join spawningPoint to the first one, so
    /// rallyPointRanges needs an entry per rally point.
    /// </summary>
    public void GizmoFunction(AITaskMono Task)
    {
        switch (Task.type)
        {
            case AITaskTypes.AttackTask:
                {
                    AIAttackTask task = Task.Task as AIAttackTask;
                    if (task != null)
                    {
                        if (task.rallyPoints != null)
                        {
                            Gizmos.color = Color.yellow;
                            if (task.spawningPoint != null)
                            {
                                Gizmos.DrawWireSphere(task.spawningPoint.transform.position, task.range);
                            }
                            for (int i = 0; i < task.rallyPoints.Count; i++)
                            {
                                Gizmos.color = Color.red;
                                Gizmos.DrawWireSphere(task.rallyPoints[i].transform.position, task.rallyPointRanges[i]);
                                Gizmos.color = Color.red;
                                if (i != task.rallyPoints.Count - 1)
                                {
                                    Gizmos.DrawLine(task.rallyPoints[i].transform.position, task.rallyPoints[i + 1].transform.position);
                                }
                                if (i == 0 && task.spawningPoint != null)
                                {
                                    Gizmos.DrawLine(task.spawningPoint.transform.position, task.rallyPoints[i].transform.position);
                                }
                            }
                        }
                    }
                }
                break;
            // Any other task type is tried as a defend task; nothing is drawn if that cast fails.
            default:
                {
                    AIDefendBaseTask defendTask = Task.Task as AIDefendBaseTask;
                    if (defendTask != null)
                    {
                        if (defendTask.rallyPoint != null)
                        {
                            Gizmos.color = Color.yellow;
                            Gizmos.DrawWireSphere(defendTask.rallyPoint.transform.position, defendTask.range);
                        }
                        if (defendTask.aggroPoint != null)
                        {
                            Gizmos.color = Color.cyan;
                            Gizmos.DrawWireSphere(defendTask.aggroPoint.transform.position, defendTask.aggroRange);
                        }
                    }
                }
                break;
        }
    }

    void KillSwitch(bool engage)
    {
        die = engage;
        Debug.Log("Are you dead yet?");
        if(die)
        {
            Debug.Log("No.");
        }
        else
        {
            Debug.Log("No.");
        }
    }
}
