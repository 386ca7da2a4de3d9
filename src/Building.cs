using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Building : HiveObject
{
    public float Life = 5f;
    public float maxLife = 5f;

    public int maxAmount = 2;

    //Healing
    public float healAmount = 1f;
    public float healDistance = 30f;

    public BuildingGrid buildingGrid;

    public float ConstructionTime = 12f;
    public float ConstructionWaitTime = 2f;

    //Building type and name
    public BuildingTypes BuildingType;
    public BuildingNames BuildingName;

    public int CostInFood = 15;
    public int PopulationCapAdd = 10;

    //Units that can be built in the building
    [SerializeField]
    private List<UnitGroupTypes> buildableUnits;

    //Does the building has upgradables?
    public bool hasUpgrades;
    public List<UpgradeTypes> upgradeableUpgrades;

    //3D parts of the building
    public AnimationHandler animationHandler;
    public Transform buildingHighlightRed;
    public Transform buildingHighlightGreen;
    public Transform rangeCircle;
    public Transform buildingBody;
    public Transform spawningPoint;
    public Transform rallyPoint;
    public Transform RangedHitPosition;

    public List<AudioClip> attackAudio = new List<AudioClip>();

    public GameObject RallyPointIndicator;
    //Original and not starting position of the building
    private Vector3 originalPosition;
    private Vector3 undergroundPosition;

    public Vector3 origPos = Vector3.zero;

    //HealthBar
    public HealthBarGUI healthBar;

    //Build status
    public bool active = false;
    public bool initialized = false;
    private bool fullyConstructed = false;

    //Number of workers constructing this building
    public UnitGroup workerGroup;

    //Timing
    private float constructionStartTime = 0f;

    public int CostInMinerals = 0;

    public bool dead = false;

    private bool lastInBattle = false;
    public bool onScreen = false;

    public GameObject fire1;
    public GameObject fire2;
    public GameObject fire3;
    public GameObject fire4;
    public GameObject fire5;

    public AudioClip burning;

    public delegate void FullyConstructedEventHandler(Building building);

    public AudioClip selectedAudioClip;

    public GameObject debris = null;
    public ParticleSystem explosion = null;

    public float loadedLife = 0f;
    public Vector3 loadedRallyPoint = Vector3.zero;
    public Vector3 loadedOrigPos = Vector3.zero;

    public ConstructionBarGUI consBar;
    public float barOffset = 0f;

    //Damage
    public float Damage = 0.5f;

    //Attack distance
    public float AttackDistance = 0f;
    public float RangedAttackDistance = 0f;

    //Attack speed
    public float AttackSpeed = 0.0f;
    public float RangedAttackSpeed = 0.0f;    

    public float BuidlingSize = 0f;
    public float Angle = 0f;

    public float MaxAngleSpeed = 360;

    public float progressDone = 0f;

    private List<BuildingTask> taskList = new List<BuildingTask>();

    //Size of the building in mesh coordinates
    public float Height = 21.27156f;
    public float Width = 12.82123f;
    public float Depth = 8.989738f;

    public Transform rotatingPart;

    //Projectile
    public GameObject goProjectile;
    public Transform ProjectileDefaultPosition;

    public Dictionary<int, AStarNode> oldNodes = new Dictionary<int, AStarNode>();

    public List<UnitUnderConstruction> unitsList = new List<UnitUnderConstruction>();
    public List<UnitUnderConstruction> loadedUnitsList = new List<UnitUnderConstruction>();
    private Queue<UnitUnderConstruction> unitsUnderConstruction =
        new Queue<UnitUnderConstruction>();

    public List<UpgradeUnderResearch> upgradesList = new List<UpgradeUnderResearch>();
    private Queue<UpgradeUnderResearch> upgradesUnderResearch =
        new Queue<UpgradeUnderResearch>();

    [SerializeField]
    [EnumFlags]
    private BuildingTasks tasks;

    public BuildingLocation buildingLocation;

    private AdvisorAudio Advisor;

    private int floorLayer;
    private int unitLayer;
    public float percentDone;

    public HashSet<UnitGroupTypes> BuildableUnits
    {
        get
        {
            // Returns a new set on every call, so callers cannot change the serialized list
            // through it.
            return new HashSet<UnitGroupTypes>(buildableUnits);
        }
    }

    //Are we actively constructing?
    public bool UnderConstruction
    {
        get;
        set;
    }

    //Has the building completed construction?
    public bool FullyConstructed
    {
        get
        {
            return fullyConstructed;
        }
        private set
        {
            fullyConstructed = value;
            //If this is the selected building then set the right buttons
            if (value && Selected)
            {
                HUDSkillButtons.SetCorrectButtons();
            }
        }
    }

    //How much of the construction is finished?
    public float ConstructionReadyTime
    {
        get;
        private set;
    }

    public float ConstructionWaitReadyTime
    {
        get;
        private set;
    }

    public float ConstructionPerc
    {
        get;
        private set;
    }

    public float PercentDone
    {
        get
        {
            if (FullyConstructed)
            {
                return 1f;
            }
            // Fraction of the construction window elapsed, measured from the start time, so it
            // includes the wait phase. Example: started at t=0 with wait 2 and construction 12, so
            // at t=7 it is 7/14 = 0.5. It can go above 1 for a frame, until Update flips
            // FullyConstructed.
            return (Time.time - constructionStartTime) / (ConstructionReadyTime - constructionStartTime);
        }
    }

    //Event that is invoked when this building is constructed
    public event FullyConstructedEventHandler FullyConstructedHandler;

    /// <summary>
    /// Getter for this building's queue of units
    /// Empty list if building doesn't construct units
    /// </summary>
    public Queue<UnitUnderConstruction> UnitsUnderConstruction
    {
        get
        {
            // Returns a copy; enqueueing or dequeueing the result does not touch the building's
            // queue.
            return new Queue<UnitUnderConstruction>(unitsUnderConstruction);
        }
    }

    public Queue<UpgradeUnderResearch> UpgradesUnderResearch
    {
        get
        {
            return new Queue<UpgradeUnderResearch>(upgradesUnderResearch);
        }
    }

    /// <summary>
    /// Determines whether this instance is in battle by
    /// checking if life is populated and is less than time
    /// since startup
    /// </summary>
    public bool InBattle
    {
        get
        {
            return Life > 0 && Time.fixedTime < InBattleEndTime;
        }
    }

    private UnitGroup InBattleWithUnitGroup = null;
    public float InBattleEndTime = 0;
    public UnitGroup InBattleWith
    {
        get
        {
            return InBattleWithUnitGroup;
        }
        set
        {
            InBattleWithUnitGroup = value;
        }
    }

    // Use this for initialization
    public override void Start()
    {
        floorLayer = LayerMask.NameToLayer("Floor");
        unitLayer = LayerMask.NameToLayer("Unit");

        if (animationHandler == null)
        {
            animationHandler = GetComponent<AnimationHandler>();
        }

        Advisor = GameObject.Find("Advisor").GetComponent<AdvisorAudio>();

        base.Start();

        if (active && !initialized)
        {
            Initialize();
        }

        if (HealthBars.Instance != null)
        {
            healthBar = gameObject.AddComponent<HealthBarGUI>();
            healthBar.InitializeB(this);
        }

        if (Player != 0)
        {
            StartCoroutine(CheckForFogOfWar());
        }

        if (loadedFromSave)
        {
            //Rebuild the building grid
            BuildingPlacement.SetBuildingGridOnAStarToNonWalkable(this, (int)transform.eulerAngles.y / 90);
            Life = loadedLife;

            if (UnderConstruction)
            {
                FullyConstructed = false;
                originalPosition = loadedOrigPos;
                origPos = originalPosition;

                constructionStartTime = Time.time;

                // Resume from saved life: the remaining build time is scaled by the missing life
                // fraction. Example: Life 2 of 5 with 12+2 seconds gives 14 * 0.6 = 8.4 seconds
                // left. The wait phase is counted in that total, but the wait itself is not
                // replayed, because ConstructionWaitReadyTime is set to now.
                float ConstructionTimeRemainingInterval = (ConstructionTime + ConstructionWaitTime) * (1 - (Life / maxLife));

                ConstructionWaitReadyTime = Time.time;
                ConstructionReadyTime = ConstructionWaitReadyTime + ConstructionTimeRemainingInterval;

                undergroundPosition = origPos - Vector3.up * Height / 2f;

                // Seeds ConstructionPerc so the first Update adds only the life gained since now,
                // not all of it again. It is negative while more than ConstructionTime remains.
                ConstructionPerc = 1 - ((ConstructionReadyTime - Time.time) / ConstructionTime);
            }
            else
            {
                FullyConstructed = true;

                if (Player == 0)
                {
                    StartCoroutine(Regenerate());
                }

                if (RallyPointIndicator != null)
                {
                    GameObject pointIndicator = Instantiate(RallyPointIndicator);
                    rallyPoint = pointIndicator.transform;
                    rallyPoint.position = loadedRallyPoint;
                }

                if (Player == 0)
                {
                    // Same population cap and worker limit rules as on completion in Update,
                    // reapplied because a saved building never passes through that path.
                    if (BuildingType != BuildingTypes.Burrow && GameData.players[0].GetBuildings(BuildingType).Count == 1)
                    {
                        GameData.players[Player].populationCap += PopulationCapAdd;
                    }
                    else if (BuildingType == BuildingTypes.Burrow && GameData.players[0].GetBuildings(BuildingType).Count <= 5)
                    {
                        GameData.players[Player].populationCap += PopulationCapAdd;
                    }

                    if (GameData.players[0].GetBuildings(BuildingType).Count == 1 && BuildingType == BuildingTypes.Worker_Den)
                    {
                        GameData.Instance.unitMaxAmounts[UnitGroupTypes.Worker] += 2;
                    }
                }
                else
                {
                    GameData.players[Player].populationCap += PopulationCapAdd;
                }

                if (FullyConstructedHandler != null)
                {
                    FullyConstructedHandler(this);
                }

                if (CanDoTask(BuildingTasks.Attack) || CanDoTask(BuildingTasks.RangedAttack))
                {
                    StartCoroutine(CheckForTarget());
                }

                // Loaded units are appended to both the queue and the list so they stay
                // index-aligned for CancelUnit.
                foreach (var constructedUnit in loadedUnitsList)
                {
                    unitsUnderConstruction.Enqueue(constructedUnit);
                    unitsList.Add(constructedUnit);
                }
            }
        }
    }

    // Sets the position values of the collider and trigger collider
    public void Initialize()
    {
        //We need to store it, in case we need it for later
        originalPosition = transform.position;
        origPos = originalPosition;

        initialized = true;

        Debug.Log(this.name);

        //Remove costs from resources
        if (GameData.players[Player].HasFood(CostInFood) && GameData.players[Player].HasMinerals(CostInMinerals) && !loadedFromSave)
        {
            GameData.players[Player].RemoveFood(CostInFood);
            GameData.players[Player].RemoveMinerals(CostInMinerals);
        }
        else if (!loadedFromSave)
        {
            initialized = false;
            Destroy(gameObject);
            return;
        }

        //If the Player is the default value (-1) it should be set to 0
        if (Player == -1)
        {
            Player = 0;
        }

        GameData.players[Player].AddBuilding(this, BuildingCountIncreaseReason.Created);

        active = true;

        // Construction starts from 1 life and grows toward maxLife as Update advances the
        // percentage.
        Life = 1f;
        ConstructionPerc = 0f;

        if (ConstructionBars.Instance != null && Player == 0)
        {
            consBar = gameObject.AddComponent<ConstructionBarGUI>();
            consBar.Initialize(this);
        }

        if (workerGroup != null)
        {
            workerGroup.AddBuildTask(transform.position, this);
        }
    }

    /// <summary>
    /// Adds a task to be executed
    /// </summary>
    /// <param name="task"></param>
    /// <param name="removeOldTasks"></param>
    public void AddTask(BuildingTask task, bool removeOldTasks = true)
    {
        // Holding shift queues the new task behind the current ones instead of ending them.
        if (removeOldTasks && !Controls.shiftkey)
        {
            for (int i = 0; i < taskList.Count; i++)
            {
                taskList[i].End();
            }

            taskList.Clear();
        }

        taskList.Add(task);
    }

    /// <summary>
    /// Clears the task queue
    /// </summary>
    public void ClearTasks()
    {
        for (int i = 0; i < taskList.Count; i++)
        {
            taskList[i].End();
        }

        taskList.Clear();
    }

    /// <summary>
    /// Getter for the current task
    /// Returns null if no task is active
    /// </summary>
    public BuildingTask CurrentTask
    {
        get
        {
            if (taskList.Count > 0)
            {
                return taskList[0];
            }

            return null;
        }
    }

    /// <summary>
    /// Returns whether this building has a specific flag
    /// </summary>
    /// <param name="task">Flag to check for</param>
    /// <returns></returns>
    public bool CanDoTask(BuildingTasks task)
    {
        return ((tasks & task) == task);
    }

    /// <summary>
    /// Does this building have any tasks?
    /// </summary>
    /// <returns></returns>
    public bool HasTasks()
    {
        return taskList.Count > 0;
    }

    /// <summary>
    /// Gets all tasks this building can do
    /// </summary>
    /// <returns></returns>
    public BuildingTasks GetAllTasks()
    {
        return tasks;
    }

    /// <summary>
    /// Gets all current tasks waiting to be done or being done
    /// </summary>
    /// <returns></returns>
    public List<BuildingTask> GetAllCurrentTasks()
    {
        return taskList;
    }

    /// <summary>
    /// Finish the construction of the building without calling update
    /// </summary>
    public void FinishBuilding()
    {
        UnderConstruction = false;
        FullyConstructed = true;
    }

    /// <summary>
    /// Returns whether this building can spawn units
    /// </summary>
    /// <returns></returns>
    public bool CanSpawnUnits()
    {
        return FullyConstructed;
    }

    /// <summary>
    /// Gets the spawning point for spawned units
    /// Defaults to the position of the building
    /// </summary>
    /// <returns>Empty vector3 if no spawning point was set, 
    /// otherwise the setted position</returns>
    public Vector3 GetSpawningPoint()
    {
        if (spawningPoint != null)
        {
            //Ray start position
            Vector3 position = spawningPoint.position + new Vector3(0f, 10f, 0f);

            RaycastHit hit;
            //Shoot a ray down; start at 10 since there could be units in between
            if (Physics.Raycast(position, -Vector3.up, out hit, 300.0f,
                1 << LayerMask.NameToLayer("Floor")))
            {
                return hit.point;
            }

            //Fallback if the ray didn't hit the floor (should be impossible)
            return spawningPoint.position;
        }

        //If there is no spawning point set it to the building position
        return transform.position;
    }

    /// <summary>
    /// Deselects the building
    /// </summary>
    public override void Deselect()
    {
        if (Selected)
        {
            OnDeselected();
        }
    }

    /// <summary>
    /// Selects the building
    /// </summary>
    public override void Select()
    {
        if (!Selected)
        {
            OnSelected();
        }
    }

    /// <summary>
    /// Start the consruction animation
    /// </summary>
    public void StartConstruction()
    {
        // Set origPos position and originalPosition to the actual position value.
        originalPosition = transform.position;
        origPos = originalPosition;

        UnderConstruction = true;
        constructionStartTime = Time.time;

        ConstructionWaitReadyTime = Time.time + ConstructionWaitTime;
        ConstructionReadyTime = ConstructionWaitReadyTime + ConstructionTime;

        // The building starts sunk by half its height and is lerped back up during construction.
        transform.position -= Vector3.up * Height / 2;
        undergroundPosition = transform.position;

        buildingBody.gameObject.SetActive(true);

        //Get list of buildings
        List<Building> buildings = GameData.players[Player].GetBuildings();

        //Use the resources to start building
        for (int i = 0; i < CostInMinerals / 10; i++)
        {
            foreach (Building b in buildings)
            {
                if (b.BuildingType == BuildingTypes.Worker_Den || b.BuildingType == BuildingTypes.Eggpod)
                {
                    if (b.GetComponent<WorkerBuildingStacks>() != null && 
                        b.GetComponent<WorkerBuildingStacks>().resourceStackMinerals.ResourceCount > 0)
                    {
                        b.GetComponent<WorkerBuildingStacks>().resourceStackMinerals.GetResource();
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds a unit in the building
    /// </summary>
    /// <param name="unitType">Unit to build</param>
    public void BuildUnit(UnitGroupTypes unitType)
    {
        if (!BuildableUnits.Contains(unitType))
        {
            Debug.LogError("Building cannot build type: " + unitType);
            return;
        }

        UnitGroup unitToBuild = UnitConstructionManager.Instance.UnitPrefabsByType[unitType].GetComponent<UnitGroup>();
        // Population check includes the new unit; the cap must be at least the total after adding
        // it.
        int populationWithNewUnit = GameData.players[Player].population + unitToBuild.PopulationAmount;
        if (GameData.players[Player].HasFood(unitToBuild.CostInFood) && GameData.players[Player].HasMinerals(unitToBuild.CostInMinerals) 
            && GameData.players[Player].populationCap >= populationWithNewUnit)
        {
            if (Player == 0)
            {
                UIButtonSounds.Instance.PlaySound(UIButtonSounds.SoundType.BuildUnit);
            }

            //Remove resources
            GameData.players[Player].RemoveFood(unitToBuild.CostInFood);
            GameData.players[Player].RemoveMinerals(unitToBuild.CostInMinerals);
            GameData.players[Player].population += unitToBuild.PopulationAmount;
            GameData.players[Player].unitQueue[(int)unitType]++;

            //Get list of buildings
            List<Building> buildings = GameData.players[Player].GetBuildings();

            //Use the resources to build
            for (int i = 0; i < unitToBuild.CostInFood / 10; i++)
            {
                foreach (Building b in buildings)
                {
                    if (b.BuildingType == BuildingTypes.Worker_Den || b.BuildingType == BuildingTypes.Eggpod)
                    {
                        if (b.GetComponent<WorkerBuildingStacks>() != null && 
                            b.GetComponent<WorkerBuildingStacks>().resourceStackFood.ResourceCount > 0)
                        {
                            b.GetComponent<WorkerBuildingStacks>().resourceStackFood.GetResource();
                            break;
                        }
                    }
                }
            }
            // Insert the unit in the queue
            UnitUnderConstruction newUnit = new UnitUnderConstruction(unitType, this, unitToBuild.ConstructionTime);
            unitsUnderConstruction.Enqueue(newUnit);
            unitsList.Add(newUnit);
        }
        else if (Player == 0 && !GameData.players[Player].HasMinerals(unitToBuild.CostInMinerals) && !GameData.players[Player].HasFood(unitToBuild.CostInFood))
        {
            Advisor.PlayNotEnoughMaterials();
        }
        else if (Player == 0 && !GameData.players[Player].HasFood(unitToBuild.CostInFood))
        {
            Advisor.PlayNotEnoughFood();
        }
        else if (Player == 0 && GameData.players[Player].populationCap < populationWithNewUnit)
        {
            Advisor.PlayPopulationCapReached();
        }
    }
    
    public void CancelUnit(int i)
    {
        // Refunds the unit's full cost no matter how far it had progressed.
        UnitUnderConstruction currentUnit = unitsList[i];
        // Cancel the current created unit and give back the costs.
        UnitGroup unitToBuild = UnitConstructionManager.Instance.UnitPrefabsByType[currentUnit.UnitType].GetComponent<UnitGroup>();
            GameData.players[Player].AddFood(unitToBuild.CostInFood, UnitTypes.None);
            GameData.players[Player].AddMinerals(unitToBuild.CostInMinerals);
            GameData.players[Player].RemoveUnitGroup(unitToBuild, UnitCountDecreaseReason.Destroyed);
            GameData.players[Player].unitQueue[(int)unitToBuild.UnitGroupType]--;
            GameData.players[Player].population -= unitToBuild.PopulationAmount;

            // Dequeue always removes the head of the queue, while RemoveAt removes index i, so the
            // queue and the list only stay matched when i is 0.
            unitsUnderConstruction.Dequeue();
            unitsList.RemoveAt(i);
            // Only the head entry drives the progress bar, so its progress is reset when the head
            // is cancelled.
            if (i == 0) { progressDone = 0; }
            Debug.Log("Canceled " + unitToBuild);
    }

    public void CancelUpgrade(int i)
    {
        UpgradeUnderResearch _upgrade = upgradesList[i];
        switch (_upgrade.upgradeType)
        {
            case UpgradeTypes.WaspGet:
            case UpgradeTypes.MedicGet:
            case UpgradeTypes.RhinoGet:
                GameData.players[Player].AddDna(400);
                break;

            case UpgradeTypes.DiveGet:
            case UpgradeTypes.RessGet:
                GameData.players[Player].AddDna(300);
                break;

            case UpgradeTypes.AttackUp:
                // The refund is priced at the next level, because the level counters are only
                // raised when research completes.
                GameData.players[Player].AddDna(UpgradeButtons.Instance.dnaCost*(UpgradeButtons.Instance.currentAttackLvl+1));
                break;

            case UpgradeTypes.DefenseUp:
                GameData.players[Player].AddDna(UpgradeButtons.Instance.dnaCost * (UpgradeButtons.Instance.currentDefenseLvl + 1));
                break;
        }

        UpgradeButtons.Instance.typesInResearch.Remove((int)_upgrade.upgradeType);
        // As in CancelUnit, Dequeue takes the head of the queue while upgradesList loses index i.
        upgradesUnderResearch.Dequeue();
        upgradesList.RemoveAt(i);
        if (i == 0) { progressDone = 0; }
       
    }


    // FixedUpdate is called when the physics engine requests it
    public void FixedUpdate()
    {
        if (!CheckStatus())
        {
            return;
        }

        BuildingTask currentTask = null;
        // Runs only the head task. An ended task is removed this step, and the next task starts on
        // the following physics step.
        if (taskList != null && taskList.Count > 0)
        {
            currentTask = taskList[0];
            if (!currentTask.ended)
            {
                currentTask.Run();
                return;
            }
            else if (currentTask.ended)
            {
                taskList.RemoveAt(0);
            }
        }
    }


    // Update is called once per frame
    public override void Update()
    {
        if (!CheckStatus())
        {
            return;
        }

        //Burning sound
        if (burning != null)
        {
            if (GetComponent<AudioSource>() != null && fire2 != null && fire2.activeSelf &&
                !GetComponent<AudioSource>().isPlaying && FullyConstructed)
            {
                GetComponent<AudioSource>().clip = burning;
                GetComponent<AudioSource>().Play();
            }
            else if (GetComponent<AudioSource>() != null && fire2 != null && !fire2.activeSelf &&
                GetComponent<AudioSource>().isPlaying && FullyConstructed)
            {
                GetComponent<AudioSource>().clip = burning;
                GetComponent<AudioSource>().Stop();
            }
        }

        //Are we on screen? this function effects if there will be tweens to this position
        Vector3 viewportpt;
        if (Player == 0)
        {
            viewportpt = Camera.main.WorldToViewportPoint(transform.position);
            // Viewport coordinates in the open range (0,1), with z > 0 meaning in front of the
            // camera. Only player 0 updates this, so other players keep the inspector value.
            onScreen = (viewportpt.z > 0 && viewportpt.x > 0 && viewportpt.x < 1 && viewportpt.y > 0 && viewportpt.y < 1);
        }

        bool inBattle = InBattle;

        // Fires only on the transition into battle, and only when the building is off screen, so a
        // visible fight does not add a marker.
        if (!lastInBattle && inBattle && !onScreen && Player == 0 && Minimap.Instance != null
            && !GameData.CutSceneIsPlaying() // This is to ensure the player can see the scene at any time
            )
        {
            CanvasMinimap.Instance.AddEventMarker(MinimapEventMarkerType.Battle, transform.position);
            Advisor.PlayYourForcesAreUnderAttack();
        }
        

        lastInBattle = inBattle;

        // A placed building whose assigned workers all died before construction began is removed;
        // Life 0 makes CheckStatus destroy it next frame.
        if (workerGroup != null && workerGroup.CheckAllDied() && !FullyConstructed && !UnderConstruction)
        {
            Life = 0;
        }

        // If building is not selected deactivate rallypoint.
        if (!Selected && RallyPointIndicator != null)
        {
            RallyPointIndicator.SetActive(false);
        }

        if (rangeCircle != null)
        {
            if (Selected && BuildingType == BuildingTypes.Eggpod)
            {
                rangeCircle.gameObject.SetActive(true);
            }
            else if (BuildingType == BuildingTypes.Turret && (Selected || !initialized))
            {
                rangeCircle.gameObject.SetActive(true);
            }
            else
            {
                rangeCircle.gameObject.SetActive(false);
            }
        }

        if (active)
        {
            //Update the construction percentage
            if (UnderConstruction)
            {
                //We use the time to calculate the current perc
                //Interval back to normal, based on construction time
                float perc = 1 - ((ConstructionReadyTime - Time.time) / ConstructionTime);
                if (perc > 0)
                {
                    // Adds only the increase since last frame, so total life tracks maxLife * perc
                    // without counting frames twice. Damage taken while rising stays subtracted.
                    // The clamp below stops overshoot when the starting Life of 1 is added on top.
                    Life += maxLife * (perc - ConstructionPerc);
                    if (Life > maxLife)
                    {
                        Life = maxLife;
                    }
                    ConstructionPerc = perc;
                }
                
                if (ConstructionReadyTime <= Time.time)
                {
                    //Go back to the last position
                    transform.position = originalPosition;
                    UnderConstruction = false;
                    FullyConstructed = true;

                    if (Player == 0)
                    {
                        StartCoroutine(Regenerate());
                    }

                    if (RallyPointIndicator != null)
                    {
                        GameObject pointIndicator = Instantiate(RallyPointIndicator);
                        rallyPoint = pointIndicator.transform;
                        rallyPoint.position = GetSpawningPoint() + transform.forward * 2f;
                    }

                    if (Player == 0)
                    {
                        // For player 0 the cap is only raised by the first building of a type, and
                        // Burrows raise it for up to five of them. GetBuildings already includes
                        // this building, which AddBuilding registered in Initialize, so a count of
                        // 1 means this is the first.
                        if (GameData.players[0].GetBuildings(BuildingType).Count == 1 && BuildingType != BuildingTypes.Burrow)
                        {
                            GameData.players[Player].populationCap += PopulationCapAdd;
                        }
                        else if (BuildingType == BuildingTypes.Burrow && GameData.players[0].GetBuildings(BuildingType).Count <= 5)
                        {
                            GameData.players[Player].populationCap += PopulationCapAdd;
                        }

                        if (GameData.players[0].GetBuildings(BuildingType).Count == 1 && BuildingType == BuildingTypes.Worker_Den)
                        {
                            GameData.Instance.unitMaxAmounts[UnitGroupTypes.Worker] += 2;
                        }
                    }
                    else
                    {
                        GameData.players[Player].populationCap += PopulationCapAdd;
                    }

                    if (FullyConstructedHandler != null)
                    {
                        FullyConstructedHandler(this);
                    }

                    if (CanDoTask(BuildingTasks.Attack) || CanDoTask(BuildingTasks.RangedAttack))
                    {
                        StartCoroutine(CheckForTarget());
                    }
                }
                else
                {
                    //If wait time has ended
                    if (ConstructionWaitReadyTime <= Time.time)
                    {
                        //Rise from the underground position to the original position
                        transform.position = Vector3.Lerp(undergroundPosition, originalPosition, perc);
                    }
                }
            }
            else
            {
                // Research has priority over unit training; the unit queue waits until the
                // research queue is empty.
                if(upgradesUnderResearch.Count > 0)
                {
                    ResearchUpgrade();
                }
                else if (unitsList.Count > 0)
                {
                    ConstructUnits();
                }
            }
        }

        //Activate the building rallypoint
        if (Player == 0 && Selected && RallyPointIndicator != null && rallyPoint != null && !rallyPoint.gameObject.activeInHierarchy && FullyConstructed)
        {
            rallyPoint.gameObject.SetActive(true);
        }
        else if (RallyPointIndicator != null && rallyPoint != null &&
            (Player != 0 || (!Selected && rallyPoint.gameObject.activeInHierarchy && FullyConstructed)))
        {
            rallyPoint.gameObject.SetActive(false);
        }

        if (RallyPointIndicator != null && Player == 0 && FullyConstructed && Selected)
        {
            // Right-click moves the rally point and can also retarget a ranged building in the
            // same frame, since both checks read the same mouse-up.
            if (Input.GetMouseButtonUp(1))
            {
                RaycastHit hit;
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 300.0f,
                        1 << floorLayer))
                {
                    rallyPoint.position = hit.point;
                }
            }
        }

        //Ranged attacks can be switched
        if (CanDoTask(BuildingTasks.RangedAttack) && Player == 0 && FullyConstructed && Selected)
        {
            if (Input.GetMouseButtonUp(1))
            {
                RaycastHit hit;
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 300.0f,
                        1 << unitLayer))
                {
                    AddTask(new BuildingsAttackTask(this, hit.transform));
                }
            }
        }
        
        //Update the focused unit construction bar
        if (consBar != null)
        {
            bool active = false;
            // The bar is hidden at 0 and at exactly 1, so it only appears while an item is partway
            // done.
            if (progressDone != 0 && progressDone != 1)
            {
                active = true;
            }
            consBar.SetActive(active);
            if (active)
            {
                consBar.UpdateHealth();
            }

            if (GameData.CutSceneIsPlaying())
            {
                consBar.SetActive(false);
            }
        }

        //Update health bar
        if (healthBar != null)
        {
            bool active = false;

            if (GameData.CutSceneIsPlaying())
            {
                healthBar.SetActive(false);
                // Returns from Update, so nothing after this runs during cutscenes.
                return;
            }

            if ((Life < maxLife && Life > 0 && InBattle) || Selected)
            {
                active = true;
            }

            healthBar.SetActive(active);

            if (active)
            {
                healthBar.UpdateHealth();
            }
        }
    }
    //Construct units with the queue
    private void ConstructUnits()
    {
        if (unitsList.Count > 0)
        {
            //Get the first unit in the queue
            UnitUnderConstruction unitToConstruct = unitsList[0];

            //If it is not under construction yet and not fully constructed yet
            //then set it to under construction
            if (!unitToConstruct.UnderConstruction && !unitToConstruct.FullyConstructed)
            {
                unitToConstruct.StartConstruction();
            }
            //If it is done with the construction
            else if (unitToConstruct.FullyConstructed)
            {
                //First unit fully constructed
                //Spawn in the unit "on" the spawning point
                Component unit = (Component)Instantiate(
                      UnitConstructionManager.Instance.UnitPrefabsByType[unitToConstruct.UnitType], unitToConstruct.Creator.GetSpawningPoint(), Quaternion.identity);
                // The unit is ordered to the rally point, so a building with a RallyPointIndicator
                // set must already have rallyPoint created.
                unit.GetComponent<UnitGroup>().MoveToPositionAfterInit(rallyPoint.position);
                unit.GetComponent<UnitGroup>().createdByScript = true;
                unit.GetComponent<UnitGroup>().Player = Player;
                
                //The unit has been build, get rid of it in the queue
                unitsUnderConstruction.Dequeue();
                unitsList.Remove(unitToConstruct);

                // Any non-worker, non-legionnaire unit produced for player 0 marks the achievement
                // as failed.
                if(unit.GetComponent<UnitGroup>().Player == 0 && unitToConstruct.UnitType != UnitGroupTypes.Worker && unitToConstruct.UnitType != UnitGroupTypes.LegionnaireSquad)
                {
                    GameData.Instance.legoAchiFailed = true;
                }
            }
            //The unit is still being constructed
            else
            {
                //Update the construction of the unit and get the percentage
                unitToConstruct.Update();
                progressDone = unitToConstruct.PercentDone;
            }
        }
    }

    public void StartResearch(UpgradeTypes type)
    {
        //Start the research of the upgrade
        UpgradeUnderResearch newUpgrade = new UpgradeUnderResearch(type, this, 60);

        upgradesUnderResearch.Enqueue(newUpgrade);
        upgradesList.Add(newUpgrade);
    }

    private void ResearchUpgrade()
    {
        if (upgradesUnderResearch.Count > 0)
        {
            //Get the first upgrade in the queue
            UpgradeUnderResearch upgradeToResearch = upgradesList[0];
            if (!upgradeToResearch.UnderConstruction && !upgradeToResearch.FullyConstructed)
            {
                upgradeToResearch.StartConstruction();
            }
            else if (upgradeToResearch.FullyConstructed)
            {
                //Upgrade all current units of the player
                List<Unit> units = GameData.players[0].GetUnits();
                List<UnitGroup> unitGroups = GameData.players[0].GetUnitGroups();

                switch (upgradeToResearch.upgradeType)
                {
                    case UpgradeTypes.AttackUp:
                        foreach (Unit unit in units)
                        {
                            // Medics, Legionnaires and Hunters are upgraded through their groups
                            // or not at all; for Hunter and Legionnaire squads this is done in the
                            // loop below.
                            if (unit.UnitType != UnitTypes.Medic && unit.UnitType != UnitTypes.Legionnaire && unit.UnitType != UnitTypes.Hunter)
                            {
                                unit.upgradeUnit("attack");
                            }
                        }

                        foreach (UnitGroup uGroup in unitGroups)
                        {
                            if (uGroup.UnitGroupType == UnitGroupTypes.HunterSquad || uGroup.UnitGroupType == UnitGroupTypes.LegionnaireSquad)
                            {
                                uGroup.upgradeUnit("attack");
                            }
                        }

                        UpgradeButtons.Instance.currentAttackLvl++;
                        break;
                    case UpgradeTypes.DefenseUp:
                        foreach (Unit unit in units)
                        {
                            if (unit.UnitType != UnitTypes.Medic && unit.UnitType != UnitTypes.Legionnaire && unit.UnitType != UnitTypes.Hunter)
                            {
                                unit.upgradeUnit("defense");
                            }
                        }

                        foreach (UnitGroup uGroup in unitGroups)
                        {
                            if (uGroup.UnitGroupType == UnitGroupTypes.HunterSquad || uGroup.UnitGroupType == UnitGroupTypes.LegionnaireSquad)
                            {
                                uGroup.upgradeUnit("defense");
                            }
                        }

                        UpgradeButtons.Instance.currentDefenseLvl++;
                        break;
                    case UpgradeTypes.WaspGet:
                        UpgradeButtons.Instance.waspGot = true;
                        break;
                    case UpgradeTypes.MedicGet:
                        UpgradeButtons.Instance.medicGot = true;
                        break;
                    case UpgradeTypes.RhinoGet:
                        UpgradeButtons.Instance.rhinoGot = true;
                        break;
                    case UpgradeTypes.AcidGet:
                        UpgradeButtons.Instance.acidGot = true;
                        break;
                    case UpgradeTypes.DiveGet:
                        UpgradeButtons.Instance.diveGot = true;
                        break;
                    case UpgradeTypes.RessGet:
                        UpgradeButtons.Instance.ressGot = true;
                        break;
                }


                UpgradeButtons.Instance.typesInResearch.Remove((int)upgradeToResearch.upgradeType);
                // Remove it
                upgradesUnderResearch.Dequeue();
                upgradesList.Remove(upgradeToResearch);

                // Saved right after the queue change, so upgrades that finished remain after a
                // reload.
                PermanentInfo.instance.SaveUpgrades();

                HUDSkillButtons.SetCorrectButtons();
            }
            //The upgrade is still being researched
            else
            {
                //Update the research of the upgrade and get the percentage
                upgradeToResearch.Update();
                progressDone = upgradeToResearch.PercentDone;
            }
        }
    }

    //Called when the building gets destroyed
    //(by the mapeditor or just when the building gets destroyed)
    void OnDestroy()
    {
        //Get rid of the turret count
        if (BuildingType == BuildingTypes.Turret)
        {
            GameData.Instance.turretCount--;
        }
         
        //Update the building location
        if (buildingLocation != null && buildingLocation.timer < Time.fixedTime)
        {
            // Only pushes the timer forward if it has already expired, so a timer that is still
            // running is not extended.
            buildingLocation.timer = Time.fixedTime + 10;
        }

        //Update the buildingCount
        GameData.players[Player].RemoveBuilding(this, BuildingCountDecreaseReason.Destroyed);

        UnitSelection.Buildings.Remove(this);

        // Restores the pathfinding walkability saved in oldNodes when the footprint was marked
        // non-walkable.
        foreach (var node in oldNodes)
        {
            AStarMapGenerator.Nodes[node.Key].walkableImportant = node.Value.walkableImportant;
            AStarMapGenerator.Nodes[node.Key].walkable = node.Value.walkable;
        }

        if (FullyConstructed)
        {
            //Remove population cap if it was a player building
            //We don't want to handle population for the other players
            if (Player == 0)
            {
                // Mirrors the increase on completion: a Burrow removes cap while fewer than five
                // remain after removal, and other types only when none of that type is left. This
                // assumes RemoveBuilding above has already dropped this building from the count.
                if (BuildingType == BuildingTypes.Burrow && GameData.players[0].GetBuildings(BuildingType).Count < 5)
                {
                    GameData.players[Player].populationCap -= PopulationCapAdd;
                }
                else if (GameData.players[0].GetBuildings(BuildingType).Count == 0)
                {
                    GameData.players[Player].populationCap -= PopulationCapAdd;
                }

                if (GameData.players[0].GetBuildings(BuildingType).Count == 0 && BuildingType == BuildingTypes.Worker_Den)
                {
                    GameData.Instance.unitMaxAmounts[UnitGroupTypes.Worker] -= 2;
                }
            }
            else
            {
                GameData.players[Player].populationCap -= PopulationCapAdd;
            }


            if (rallyPoint != null)
            {
                Destroy(rallyPoint.gameObject);
            }
        }

        //Give resources back
        if (UnderConstruction || (!FullyConstructed && initialized))
        {
            GameData.players[Player].AddFood(CostInFood, UnitTypes.None);
            GameData.players[Player].AddMinerals(CostInMinerals);
        }

        if (healthBar != null)
        {
            healthBar.SetActive(false);
            HealthBars.Instance.healthBars.Remove(healthBar);
            healthBar = null;
        }
    }

    /// <summary>
    /// This function will be called repeatedly to see if I'm in the fog of war or not.
    /// If I'm out, all of my children game objects will be disabled.
    /// If I'm in the disabled components will be enabled.
    /// </summary>
    public IEnumerator CheckForFogOfWar()
    {
        // Polls every 0.5 seconds for the life of the building. It is started only for non-zero
        // players, so player 0's own buildings are never hidden.
        while (true)
        {
            //Do we need to check? dont check if it's disabled.
            if (FogOfWarGenerator.Instance == null || FogOfWarGenerator.Instance.showAllUnits)
            {
                // When fog is off, anything the fog had hidden is restored once, and the flag is
                // then cleared.
                if (fogOfWardisabled)
                {
                    //Usually this wont happen, since buildings are mostly full constructed when they are initialized
                    //also it doesnt really look well if it gets activated
                    if (!UnderConstruction && !FullyConstructed && buildingHighlightGreen != null)
                    {
                        buildingHighlightGreen.gameObject.SetActive(true);
                    }
                    else
                    {
                        foreach (GameObject tran in fogOfWarComponentsToDisable)
                        {
                            tran.SetActive(true);
                        }
                    }

                    //Re-enable audio source
                    if ((GetComponent<AudioSource>()) != null)
                    {
                        GetComponent<AudioSource>().volume = 1;
                     }

                     //Reset animator state to last and start animation from there.
                    if (animationHandler != null)
                    {
                        // Turning the animation off and back on a moment later lets
                        // SetAnimationEnabled replay the current clip from its stored state.
                        animationHandler.animation.enabled = false;
                        Invoke("SetAnimationEnabled", 0.01f);
                    }
                }

                fogOfWardisabled = false;
                yield return new WaitForSeconds(0.5f);
            }
            else
            {
                Vector3 buildingPosition = transform.position;

                bool hasComponentsActivated = false;
                List<Unit> allUnits = GameData.players[0].GetUnitsInReference();
                //Check if my location is within any of these game objects. Since shifting fog of war levels objects,
                //I need to check that the object is active in the hierarchy, since deactivated objects don't exist physically.
                for (int i = 0; i < allUnits.Count; i++)
                {
                    Unit u = allUnits[i];
                    //Skip salvage units, they dont count for the fog of war
                    if (u.UnitType == UnitTypes.Salvage_unit) { continue; }
                    float actorX = u.Position.x - buildingPosition.x;
                    float actorZ = u.Position.z - buildingPosition.z;
                    // Compares squared distances on the XZ plane, so no square root is needed.
                    // Height is ignored.
                    float actorDistance = actorX * actorX + actorZ * actorZ;

                    float sightReach = u.fogOfWarSize * u.fogOfWarSize;  // Allow a little more distance for sight.
                    // The sight radius squared is scaled by 1.1, which is about a 5% longer
                    // radius. Example: a size of 10 reaches a distance of about 10.49.
                    sightReach *= 1.1f;

                    if (actorDistance <= sightReach)
                    {
                        hasComponentsActivated = true;
                        break;
                    }
                }

                if (!hasComponentsActivated)
                {
                    //Check if it's in range of one of the constructed buildings
                    List<Building> allBuildings = GameData.players[0].GetBuildingsInReference();
                    for (int i = 0; i < allBuildings.Count; i++)
                    {
                        Building b = allBuildings[i];
                        // Buildings that are still under construction give no sight.
                        if (!b.FullyConstructed) { continue; }
                        float actorX = b.transform.position.x - buildingPosition.x;
                        float actorZ = b.transform.position.z - buildingPosition.z;
                        float actorDistance = actorX * actorX + actorZ * actorZ;

                        float sightReach = b.fogOfWarSize * b.fogOfWarSize;  // Allow a little more distance for sight.
                        sightReach *= 1.1f;

                        if (actorDistance <= sightReach)
                        {
                            hasComponentsActivated = true;
                            break;
                        }
                    }
                }

                if (!hasComponentsActivated)
                {
                    List<FogOfWarLight> allLights = FogOfWarGenerator.Instance.lights;
                    for (int i = 0; i < allLights.Count; i++)
                    {
                        FogOfWarLight fogLight = allLights[i];
                        if (!fogLight.gameObject.activeInHierarchy) { continue; }
                        float actorX = fogLight.body.position.x - buildingPosition.x;
                        float actorZ = fogLight.body.position.z - buildingPosition.z;
                        float actorDistance = actorX * actorX + actorZ * actorZ;

                        float sightReach = fogLight.fogOfWarSize * fogLight.fogOfWarSize;  // Allow a little more distance for sight.
                        sightReach *= 1.1f;

                        if (actorDistance <= sightReach)
                        {
                            hasComponentsActivated = true;
                            break;
                        }
                    }
                }

                // Quickly enable all, or disable all.
                if (hasComponentsActivated)
                {
                    // A placed building that has not started construction shows only its green
                    // highlight, not its model.
                    if (!UnderConstruction && !FullyConstructed && buildingHighlightGreen != null)
                    {
                        buildingHighlightGreen.gameObject.SetActive(true);
                    }
                    else
                    {
                        foreach (GameObject tran in fogOfWarComponentsToDisable)
                        {
                            tran.SetActive(true);
                        }
                    }

                    if (fogOfWardisabled && animationHandler != null)
                    {
                        animationHandler.animation.enabled = false;
                        Invoke("SetAnimationEnabled", 0.01f);
                    }

                    //Re-enable audio
                    if ((GetComponent<AudioSource>()) != null)
                    {
                        GetComponent<AudioSource>().volume = 1;
                    }

                    fogOfWardisabled = false;

                } else
                {
                    if (!UnderConstruction && !FullyConstructed && buildingHighlightGreen != null)
                    {
                        buildingHighlightGreen.gameObject.SetActive(false);
                    }
                    else
                    {
                        foreach (GameObject tran in fogOfWarComponentsToDisable)
                        {
                            tran.SetActive(false);
                        }
                    }

                    //Disable audio
                    if (GetComponent<AudioSource>() != null)
                    {
                        GetComponent<AudioSource>().volume = 0;
                    }
                    fogOfWardisabled = true;
                }

                yield return new WaitForSeconds(0.5f);
            }
        }
    }

    /// <summary>
    /// Turn our animation off and on again and have it begin at a certain point of it's animation cycle.
    /// </summary>
    public void SetAnimationEnabled()
    {
        animationHandler.animation.enabled = true;
        animationHandler.forceNextAnimation = true;
        animationHandler.PlayAnimation(animationHandler.CurrentlyPlayingType, AnimationStates.Once, 
            animationHandler.end, animationHandler.call, false);
    }

    /// <summary>
    /// Checks if our life meter has reached zero.  When it does, we destroy ourselves and replace it with debris
    /// </summary>
    public bool CheckStatus()
    {
        // Life at or below zero is final: the destroy work runs once, guarded by dead, and every
        // later call returns false, which stops Update and FixedUpdate early.
        if (Life <= 0)
        {
            if (!dead)
            {
                if (GetComponent<Collider>() != null)
                {
                    Destroy(GetComponent<Collider>());
                }
                if (GetComponent<Rigidbody>() != null)
                {
                    Destroy(GetComponent<Rigidbody>());
                }
                if (targetCircle)
                {
                    Destroy(targetCircle);
                }

                UnitSelection.selectedUnits.Remove(this);
                UnitSelection.Targetables.Add(this);

                if (debris != null)
                {
                    GameObject obj = Instantiate(debris, transform.position, Quaternion.identity);
                    // Debris and explosion prefabs are rotated -90 degrees on X to stand upright.
                    obj.transform.rotation = Quaternion.Euler(270, 0, 0);
                    obj.GetComponent<DestroyDebris>().playerIndex = Player;
                    if (explosion != null)
                    {
                        GameObject obj2 = Instantiate(explosion.gameObject, transform.position, Quaternion.identity);
                        obj2.transform.rotation = Quaternion.Euler(270, 0, 0);
                    }
                }

                Destroy(gameObject);
            }

            //If it's life is less or equal zero, always remove battle info
            InBattleWith = null;
            InBattleEndTime = 0;
            Selectable = false;
            dead = true;
            return false;
        }
        return true;
    }

    /// <summary>
    /// Checks for a viable target that the building can attack
    /// </summary>
    /// <returns></returns>
    public IEnumerator CheckForTarget()
    {
        while (true)
        {
            //Only check for a target if we are alive and don't have anything better to do 
            //(if we would attack something low priority we would first unset it by adding
            //  our task to the stack, overwriting the low priority task)
            if (Life > 0 && taskList.Count == 0)
            {
               
                // Ranged distance takes precedence; melee distance is used only when the ranged
                // value is zero.
                Unit closestTarget = GetViableTarget(RangedAttackDistance == 0 ? AttackDistance : RangedAttackDistance);
                if (closestTarget != null)
                {
                    //If there is a target in range, attack it
                    if (CanDoTask(BuildingTasks.RangedAttack))
                    {
                        AddTask(new BuildingsAttackTask(this, closestTarget.transform));
                    }
                    else if (CanDoTask(BuildingTasks.Attack))
                    {
                        AddTask(new BuildingsAttackTask(this, closestTarget.transform));
                    }
                }
            }

            yield return new WaitForSeconds(0.35f);
        }
    }

    /// <summary>
    /// Gets a viable target that the building can attack
    /// </summary>
    /// <returns>Returns null if no viable target was found
    /// or a Unit if one was found</returns>
    private Unit GetViableTarget(float maxDistance)
    {
        float minDistance = float.MaxValue;
        Unit result = null;
        foreach (var player in GameData.players)
        {
            //Skip our own player
            if (player.index == Player)
            {
                continue;
            }

            //Only attack if we are the enemy or they are the enemy
            if (Player == 0 || player.index == 0)
            {
                //Check for all HiveObjects if they can be attacked
                foreach (Unit h in GameData.players[player.index].GetUnits())
                {
                    if (h != null)
                    {
                        // Distance is measured from the body, not the root transform, because the
                        // root may be offset from the visible model.
                        float distance = Vector3.Distance(h.transform.position, buildingBody.position);
                        //Can we attack it and is there no better target?
                        //If the unit is alive and attackable then try it...
                        if (h.Life > 0 && !h.neutral && h.killable)
                        {
                            //... Is it in our maxDistance?
                            if (distance < maxDistance && distance < minDistance)
                            {
                                minDistance = distance;
                                result = h;
                            }
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Decreases the health of the building by the damage amount
    /// </summary>
    /// <param name="originalAmout">Damage to decrease the life with</param>
    public void TakeDamage(float originalAmount, HiveObject from, bool unit = true)
    {
        //Nothing to do if there is no more life to get rid of
        if (Life <= 0)
        {
            return;
        }

        InBattleEndTime = Time.time + 5;
        Life -= originalAmount;

        if (unit)
        {
            // When unit is true, from must be a Unit; anything else makes the cast return null and
            // the .Group access throw.
            InBattleWithUnitGroup = (from as Unit).Group;
        }

        // The battle window is tracked in fixed time because InBattle compares against
        // Time.fixedTime.
        InBattleEndTime = Time.fixedTime + 5;


        // Each fire effect switches on below its life fraction: 80, 60, 40, 20 and 10 percent.
        // Regeneration does not call this, so fires stay lit until the next hit.
        float percentLeft = (Life / maxLife);

        if (percentLeft < 0.8f && fire1 != null)
        {
            fire1.SetActive(true);
        }
        else if (fire1 != null && fire1.activeSelf)
        {
            fire1.SetActive(false);
        }

        if (percentLeft < 0.6f && fire2 != null)
        {
            fire2.SetActive(true);
        }
        else if (fire2 != null && fire2.activeSelf)
        {
            fire2.SetActive(false);
        }

        if (percentLeft < 0.4f && fire3 != null)
        {
            fire3.SetActive(true);
        }
        else if (fire3 != null && fire3.activeSelf)
        {
            fire3.SetActive(false);
        }

        if (percentLeft < 0.2f && fire4 != null)
        {
            fire4.SetActive(true);
        }
        else if (fire4 != null && fire4.activeSelf)
        {
            fire4.SetActive(false);
        }

        if (percentLeft < 0.1f && fire5 != null)
        {
           fire5.SetActive(true);
        }
        else if (fire5 != null && fire5.activeSelf)
        {
            fire5.SetActive(false);
        }
    }

    /// <summary>
    /// Random chance out of 100.
    /// </summary>
    /// <param name="x">the 'x' out of 100 the target has to beat to have chance passes as true</param>
    public bool GetRandomChance(int x)
    {
        System.Random rnd = new System.Random();
        // Next(1, 100) returns a value from 1 to 99, so any x of 99 or more always passes and any
        // x of 0 or less never does.
        int chance = rnd.Next(1, 100);

        if (x >= chance)
        {
            return true;
        } else
        {
            return false;
        }
    }


    /// <summary>
    /// Regenerates health every 2 seconds
    /// </summary>
    public IEnumerator Regenerate()
    {
        while (true)
        {
            // Keeps ticking after death, but Life++ would revive nothing because the object is
            // already destroyed.
            if (Life < maxLife)
            {
                // Restores 1 life every 2 seconds, clamped to maxLife. It runs only for player 0
                // and is started once construction completes or on load.
                Life++;
            }

            if (Life >= maxLife)
            {
                Life = maxLife;
            }

            yield return new WaitForSeconds(2f);
        }

    }

    public void RearrangeList()
    {
    }
}
