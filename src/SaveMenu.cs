/*
 * Turns a running level into a PSave and back, and the rule that joins the two halves is position:
 * every preplaced list is written one entry per slot, in list order, with an empty or default
 * entry where the object is gone, so that slot i of the save answers slot i of the scene. Units
 * and groups, and mission items and resources, each share one saved array, and a separate count
 * marks where the second kind starts. Loading keeps the save in loadedSave and builds the records
 * before the level loads. OnLevelLoad must run after that load, and it reads the same save again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using SaveDataStructures;

/// <summary>
/// The in-level save, kept across scene loads beside PermanentInfo. SaveToFile gathers the
/// player's state and the scene's preplaced objects into a PSave and writes it through
/// WIPSaveGame. LoadFromFile reads one back, keeps its preplaced records in the fields the
/// Preplaced*List components read at Start, and loads the level; GameData then calls OnLevelLoad,
/// which restores resources, buildings, trained groups and the camera. The counters of done
/// objectives and seen cutscenes are kept here while playing.
/// </summary>
public class SaveMenu : MonoBehaviour
{
    /// <summary>
    /// The one live SaveMenu; Awake sets it, and other code reaches the save through it.
    /// </summary>
    public static SaveMenu instance;

    /// <summary>
    /// Copied into the save by SaveToFile and restored from it by LoadFromFile. Nothing in this
    /// class changes it otherwise.
    /// </summary>
    [HideInInspector]
    public int doneObjAmount;
    [HideInInspector]
    public int seenCutscenesAmount;
    [HideInInspector]
    public int seenOtherCutscenesAmount;

    // Records of the loaded save, index for index with the Preplaced*List lists.
    [HideInInspector]
    public SavedPreplacedUnit[] preplacedUnits = new SavedPreplacedUnit[0];
    [HideInInspector]
    public SavedPreplacedUnit[] preplacedUnitGroups = new SavedPreplacedUnit[0];
    [HideInInspector]
    public SavedPreplacedGameObject[] preplacedGameObjects = new SavedPreplacedGameObject[0];
    [HideInInspector]
    public SavedPreplacedItems[] preplacedMissionItems = new SavedPreplacedItems[0];
    [HideInInspector]
    public SavedPreplacedItems[] preplacedResources = new SavedPreplacedItems[0];
    /// <summary>
    /// One entry per timer condition: -1 for a timer not yet started, otherwise the seconds it had
    /// run when saved.
    /// </summary>
    [HideInInspector]
    public float[] preplacedTimePastConditions = new float[0];
    [HideInInspector]
    public SavedPreplacedSpawnWavesEvent[] preplacedSpawnWavesEvents = new SavedPreplacedSpawnWavesEvent[0];
    [HideInInspector]
    public SavedPreplacedWallNetwork[] preplacedWallNetwork = new SavedPreplacedWallNetwork[0];
    /// <summary>
    /// One amount per fish or mineral resource, 0 where the resource object was gone at save time.
    /// </summary>
    [HideInInspector]
    public int[] preplacedFishAndMinerals = new int[0];
    [HideInInspector]
    public SavedPreplacedAIAttackTask[] preplacedAIAttackTasks = new SavedPreplacedAIAttackTask[0];
    /// <summary>
    /// One amount per chest, 0 where the chest was gone at save time.
    /// </summary>
    [HideInInspector]
    public int[] preplacedChests = new int[0];

    /// <summary>
    /// Set by LoadFromFile and read later by OnLevelLoad, after the new level has loaded. Until a
    /// load succeeds it stays null, and OnLevelLoad then logs an error and returns.
    /// </summary>
    private PSave loadedSave;
    /// <summary>
    /// Holds every record component from the last load. Because it is a child of this persistent
    /// object, the records outlive the scene change that LoadFromFile starts.
    /// </summary>
    private GameObject loadedRecords;

    void Awake()
    {
        // A second SaveMenu, for example one that comes in with a reloaded scene, gives way to the
        // first, so the saved counters and records are never split between two copies.
        if (instance != null && instance != this)
        {
            // Destroy(this) removes only this component. The duplicate's GameObject stays in the
            // scene.
            Destroy(this);
            return;
        }

        instance = this;
        // The object has to survive the scene change, because LoadFromFile loads a level and
        // OnLevelLoad is called on this same object after that.
        DontDestroyOnLoad(gameObject);
    }

    #region Saving

    /// <summary>
    /// Saves the running level under name in the Saves folder; a name with "quick" in it is a quick
    /// save.
    /// </summary>
    public void SaveToFile(string level, string name)
    {
        // With no WIPSaveGame there is nothing to write with, so nothing is gathered and nothing
        // is saved.
        if (WIPSaveGame.Instance == null)
        {
            Debug.LogError("SaveMenu: no WIPSaveGame to save with");
            return;
        }

        PSave save = new PSave();
        save.currentLevel = level;
        // The map number is 1 unless PermanentInfo is present to work it out from the level name,
        // and the save version is looked up from that number.
        int mapNumber = 1;
        if (PermanentInfo.instance != null)
        {
            PermanentInfo.LevelNum(level, out mapNumber);
        }
        save.mapNumber = mapNumber;
        save.saveVersion = MapVersion.GetMapVersion(mapNumber);
        // The current time as 17 digits, year first down to milliseconds. Read as a long, a later
        // save gets a larger number. Invariant culture keeps the digits the same whatever the
        // machine locale.
        save.date = long.Parse(DateTime.Now.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture));

        save.doneObjAmount = doneObjAmount;
        save.seenCutscAmount = seenCutscenesAmount;
        save.seenOtherCutscAmount = seenOtherCutscenesAmount;

        if (PermanentInfo.instance != null)
        {
            PermanentInfo permanent = PermanentInfo.instance;
            // SaveUpgrades runs first so that the progress WriteProgress copies into the save
            // includes the latest upgrades.
            permanent.SaveUpgrades();
            permanent.WriteProgress(out save.currentAttackLvl, out save.currentDefenseLvl, out save.unitUpgrades, out save.abilityUpgrades, out save.FirstItem, out save.gameComplete, out save.inventory);
        }
        else
        {
            // Without PermanentInfo the progress fields keep their defaults. The inventory is
            // still set to an empty array, so the save never carries a null inventory.
            save.inventory = new PItemStats[0];
        }

        SavePlayers(save);
        SavePreplaced(save);

        if (Camera.main != null)
        {
            save.cameraPosition = Camera.main.transform.position;
            save.cameraRotation = Camera.main.transform.eulerAngles;
        }

        // Path.GetFileName drops any folder part from the file name. The quick-save check looks at
        // the whole name, ignoring case, so "QuickSave" and "my_quick_1" both count as quick
        // saves.
        WIPSaveGame.Instance.SaveGame(save, Path.GetFileName(name), name.ToLowerInvariant().Contains("quick"));
    }

    /// <summary>
    /// Resources and population per player, the buildings (the level's own for their health) and the
    /// groups made while playing; after those, the level's own groups for their equipment, level and
    /// experience, in the order of their list.
    /// </summary>
    private void SavePlayers(PSave save)
    {
        // One slot per player in each resource array. OnLevelLoad later pairs slot i with player
        // i.
        int count = GameData.players.Count;
        save.foodAmount = new float[count];
        save.mineralAmount = new float[count];
        save.population = new int[count];

        List<PBuildings> buildings = new List<PBuildings>();
        List<PGroupStats> groups = new List<PGroupStats>();
        List<int> groupTypes = new List<int>();

        for (int i = 0; i < count; i++)
        {
            PlayerClass player = GameData.players[i];
            save.foodAmount[i] = player.food;
            save.mineralAmount[i] = player.minerals;
            save.population[i] = player.population;

            foreach (Building building in player.GetBuildings())
            {
                // Buildings that are destroyed, flagged dead or at zero life are not saved, so
                // they do not come back on load.
                if (building != null && !building.dead && building.Life > 0)
                {
                    buildings.Add(GetBuildingStats(building));
                }
            }

            foreach (UnitGroup group in player.GetUnitGroups())
            {
                // Only groups made while playing go here. The level's own groups are added after
                // this loop. Salvage unit groups and groups with no life left are skipped.
                if (group != null && group.createdByScript && group.UnitGroupType != UnitGroupTypes.Salvage_unit && group.Life > 0)
                {
                    groups.Add(GetGroupStats(group));
                    // Each type is added together with its stats, so this list's length equals the
                    // number of made groups. OnLevelLoad uses that length to find where the
                    // level's own groups begin in unitEquips.
                    groupTypes.Add((int)group.UnitGroupType);
                }
            }
        }

        if (PreplacedUnitGroupsList.instance != null)
        {
            foreach (UnitGroup group in PreplacedUnitGroupsList.instance.placedGroups)
            {
                // A missing group still gets an empty record. This keeps the level's own groups at
                // the same offsets as placedGroups, which LoadPlacedGroup indexes by.
                groups.Add(group != null ? GetGroupStats(group) : new PGroupStats());
            }
        }

        if (count > 0)
        {
            // DNA is saved for player 0 only.
            save.dnaAmount = GameData.players[0].dna;
        }
        save.theBuildings = buildings.ToArray();
        save.unitEquips = groups.ToArray();
        save.survivedUnitGroups = groupTypes.ToArray();
    }

    private PBuildings GetBuildingStats(Building building)
    {
        PBuildings stats = new PBuildings();
        stats.buildingType = (int)building.BuildingType;
        stats.position = building.transform.position;
        stats.rotation = building.transform.eulerAngles;
        stats.health = building.Life;
        stats.player = building.Player;
        stats.controlGroup = CopyFlags(building.partOfControlGroup);
        stats.underConstruction = building.UnderConstruction;
        // A building without a rally point saves its spawning point in its place, so the loaded
        // building always has a point to send units to.
        stats.rallyPoint = building.rallyPoint != null ? building.rallyPoint.position : building.GetSpawningPoint();
        stats.origPosition = building.origPos;
        stats.percentDone = building.progressDone;

        List<int> units = new List<int>();
        // Only the type of each queued unit is saved. SpawnBuilding rebuilds the queue from these
        // types.
        foreach (UnitUnderConstruction unit in building.unitsList)
        {
            units.Add((int)unit.UnitType);
        }
        stats.unitsUnderCon = units.ToArray();

        List<int> research = new List<int>();
        foreach (UpgradeUnderResearch upgrade in building.upgradesList)
        {
            research.Add((int)upgrade.upgradeType);
        }
        stats.researchUnderCon = research.ToArray();
        return stats;
    }

    /// <summary>
    /// A group as a save record: type, level, equipment (an empty slot is an empty record) and
    /// the health of its members, living members first.
    /// </summary>
    public static PGroupStats GetGroupStats(UnitGroup group)
    {
        PGroupStats stats = new PGroupStats();
        stats.groupType = (int)group.UnitGroupType;
        stats.level = group.CurrentLevel;
        stats.xp = group.ExpAmount;
        stats.playerNr = group.Player;
        // A group with no units left is placed at its own transform. Its rotation likewise comes
        // from the first unit when there is one.
        stats.position = group.UnitCount > 0 ? group.GetCenterOfGroupUnits() : group.transform.position;
        stats.rotation = group.UnitCount > 0 && group.Units[0] != null ? group.Units[0].Rotation : group.transform.eulerAngles;
        stats.controlGroup = CopyFlags(group.partOfControlGroup);

        // The copy stops at the shorter of the two arrays, so a group with more or fewer slots
        // than the record never indexes out of range.
        for (int i = 0; i < stats.equips.Length && i < group.equips.Length; i++)
        {
            stats.equips[i] = group.equips[i] != null ? (PItemStats)group.equips[i] : new PItemStats();
        }

        List<Unit> living = new List<Unit>();
        foreach (Unit unit in group.Units)
        {
            if (unit != null && unit.Life > 0)
            {
                living.Add(unit);
            }
        }
        // The array holds at least as many entries as the group's capacity. For example, a
        // capacity of 4 with 3 living members gives [h1, h2, h3, 0], with the trailing slot left
        // at zero.
        stats.unitsHps = new float[Mathf.Max(group.groupCapacity, living.Count)];
        stats.unitPos = new PVector3[living.Count];
        stats.unitRot = new PVector3[living.Count];
        for (int i = 0; i < living.Count; i++)
        {
            stats.unitsHps[i] = living[i].Life;
            stats.unitPos[i] = living[i].Position;
            stats.unitRot[i] = living[i].Rotation;
        }
        // The gathering spot is taken from the first living member only.
        stats.resourceGather = living.Count > 0 ? GetResourceGatherSpot(living[0]) : Vector3.zero;
        return stats;
    }

    /// <summary>
    /// A copy of control group flags, ten empty ones when there are none.
    /// </summary>
    private static bool[] CopyFlags(bool[] flags)
    {
        // Clone gives the record its own array, so later toggling of the unit's flags does not
        // change the saved record.
        return flags != null ? (bool[])flags.Clone() : new bool[10];
    }

    /// <summary>
    /// Where the unit is gathering, or zero when it is not.
    /// </summary>
    private static Vector3 GetResourceGatherSpot(Unit unit)
    {
        // The first gathering task that has a resource spot wins, and any later ones are ignored.
        foreach (UnitTask task in unit.GetAllCurrentTasks())
        {
            ResourceGatherTask gather = task as ResourceGatherTask;
            if (gather != null && gather.resourceSpot != null)
            {
                return gather.resourceSpot.position;
            }
        }
        return Vector3.zero;
    }

    /// <summary>
    /// The scene's preplaced objects, in the order of their Preplaced*List lists. Units and groups
    /// share one array with the units first; mission items and resources likewise.
    /// </summary>
    private void SavePreplaced(PSave save)
    {
        List<PPreplacedGroups> preplaced = new List<PPreplacedGroups>();
        if (PreplacedUnitsList.instance != null)
        {
            foreach (Unit unit in PreplacedUnitsList.instance.placedUnits)
            {
                preplaced.Add(GetPreplacedUnit(unit));
            }
        }
        // Everything before this count is a single unit and everything after it is a group.
        // MakePreplacedRecords splits the array again at this count.
        save.preplacedUnitsCount = preplaced.Count;
        if (PreplacedUnitGroupsList.instance != null)
        {
            foreach (UnitGroup group in PreplacedUnitGroupsList.instance.placedGroups)
            {
                preplaced.Add(GetPreplacedGroup(group));
            }
        }
        save.preplaced = preplaced.ToArray();

        List<PPreplacedGameobjects> gameObjects = new List<PPreplacedGameobjects>();
        if (PreplacedGameobjectsList.instance != null)
        {
            foreach (GameObject placed in PreplacedGameobjectsList.instance.placedGameobjects)
            {
                PPreplacedGameobjects record = new PPreplacedGameobjects();
                // Unity's null check is also true for an object that was destroyed, so a removed
                // object is saved as destroyed and inactive.
                record.destroyed = placed == null;
                record.active = placed != null && placed.activeSelf;
                gameObjects.Add(record);
            }
        }
        save.preplacedGameobjects = gameObjects.ToArray();

        List<PPreplacedItems> items = new List<PPreplacedItems>();
        if (PreplacedMissionItemsList.instance != null)
        {
            foreach (ItemBase item in PreplacedMissionItemsList.instance.placedMissionItems)
            {
                PPreplacedItems record = new PPreplacedItems();
                record.inInventory = item != null && item.inInventory;
                record.clicked = item != null && item.clicked;
                items.Add(record);
            }
        }
        // Same split as for units: entries before this count are mission items and the rest are
        // resources.
        save.preplacedMissionItemsCount = items.Count;
        if (PreplacedResourcesList.instance != null)
        {
            foreach (ItemBase item in PreplacedResourcesList.instance.placedResources)
            {
                PPreplacedItems record = new PPreplacedItems();
                // A missing resource is not in the inventory, but it is still marked as clicked.
                record.inInventory = item != null && item.inInventory;
                // A resource that is gone was taken.
                record.clicked = item == null || item.clicked;
                items.Add(record);
            }
        }
        save.preplacedItems = items.ToArray();

        List<float> timers = new List<float>();
        if (PreplacedTimePastConditionsList.instance != null)
        {
            foreach (TimePastCondition condition in PreplacedTimePastConditionsList.instance.placedTimePastConditions)
            {
                // -1 marks a timer that has not started; otherwise the time it has run.
                if (condition == null || condition.timeWhenStartedTimer <= 1)
                {
                    timers.Add(-1f);
                }
                else
                {
                    // Time run so far is the time since the current level loaded, minus the start
                    // time, plus the time already run before an earlier load. For example, a start
                    // at 40, a current time of 100 and a loaded time of 15 give 75.
                    timers.Add(Time.timeSinceLevelLoad - condition.timeWhenStartedTimer + condition.loadedTime);
                }
            }
        }
        save.preplacedTimePastConditions = timers.ToArray();

        List<PPreplacedSpawnEvents> spawnEvents = new List<PPreplacedSpawnEvents>();
        if (PreplacedSpawnWavesEventList.instance != null)
        {
            foreach (SpawnMultipleWavesEvent spawnEvent in PreplacedSpawnWavesEventList.instance.placedSpawnWavesEvents)
            {
                PPreplacedSpawnEvents record = new PPreplacedSpawnEvents();
                List<PPreplacedGroups> spawned = new List<PPreplacedGroups>();
                if (spawnEvent != null)
                {
                    // An event that is gone keeps the record's default trigger value and has no
                    // units.
                    record.triggered = spawnEvent.Triggered;
                    foreach (Unit unit in spawnEvent.units)
                    {
                        if (unit != null && unit.Life > 0)
                        {
                            PPreplacedGroups unitRecord = new PPreplacedGroups();
                            unitRecord.health = unit.Life;
                            unitRecord.position = unit.Position;
                            unitRecord.groupType = (int)unit.UnitType;
                            unitRecord.active = unit.gameObject.activeSelf;
                            // Every unit saved for a spawn event is marked loadable. Dead or
                            // missing spawned units are left out, so the array lists only
                            // survivors.
                            unitRecord.loadable = true;
                            spawned.Add(unitRecord);
                        }
                    }
                }
                record.groups = spawned.ToArray();
                spawnEvents.Add(record);
            }
        }
        save.preplacedSpawnEvents = spawnEvents.ToArray();

        List<PPreplacedWallNetworks> networks = new List<PPreplacedWallNetworks>();
        if (PreplacedWallNetworksList.instance != null)
        {
            foreach (MineWallNetwork network in PreplacedWallNetworksList.instance.placedWallNetworks)
            {
                PPreplacedWallNetworks record = new PPreplacedWallNetworks();
                record.active = network != null && network.gameObject.activeSelf;
                if (network != null)
                {
                    // One flag per wall, true only for a wall that still exists and is switched
                    // on. A missing network leaves the walls array unset in its record.
                    record.walls = new bool[network.walls.Count];
                    for (int i = 0; i < network.walls.Count; i++)
                    {
                        record.walls[i] = network.walls[i] != null && network.walls[i].gameObject.activeSelf;
                    }
                }
                networks.Add(record);
            }
        }
        save.preplacedWallNetworks = networks.ToArray();

        List<int> resources = new List<int>();
        if (PreplacedFishAndMineralResourcesList.instance != null)
        {
            foreach (TargetDetails resource in PreplacedFishAndMineralResourcesList.instance.placedResources)
            {
                resources.Add(resource != null ? resource.resourceAmount : 0);
            }
        }
        save.preplacedFishAndMinerals = resources.ToArray();

        List<PPreplacedAIAttackTask> attackTasks = new List<PPreplacedAIAttackTask>();
        if (PreplacedAIAttackTasksList.instance != null)
        {
            foreach (AITaskMono task in PreplacedAIAttackTasksList.instance.placedAIAttackTasks)
            {
                // A slot whose task is missing or is not an AIAttackTask still gets an empty
                // record, which keeps the slots aligned.
                attackTasks.Add(GetAIAttackTask(task != null ? task.Task as AIAttackTask : null));
            }
        }
        save.preplacedAIAttackTasks = attackTasks.ToArray();

        List<int> chests = new List<int>();
        if (PreplacedChestsList.instance != null)
        {
            foreach (TargetDetails chest in PreplacedChestsList.instance.placedChests)
            {
                chests.Add(chest != null ? chest.resourceAmount : 0);
            }
        }
        save.preplacedChests = chests.ToArray();
    }

    /// <summary>
    /// A living unit that is switched off has not entered the level yet, so it is left as the
    /// scene has it; a unit that is gone or dead is saved as inactive.
    /// </summary>
    private PPreplacedGroups GetPreplacedUnit(Unit unit)
    {
        PPreplacedGroups record = new PPreplacedGroups();
        if (unit == null)
        {
            record.loadable = true;
            record.active = false;
            return record;
        }

        // A Turtle with no life left is not counted as dead. Its record then follows the object's
        // active state, like any living unit.
        bool dead = unit.Life <= 0 && unit.UnitType != UnitTypes.Turtle;
        // Worked cases: a dead unit is loadable and inactive. A living unit that is switched on is
        // loadable and active, unless saveSkipped is set. A living unit that is switched off is
        // not loadable.
        record.loadable = dead || unit.gameObject.activeSelf;
        record.active = !dead && unit.gameObject.activeSelf && !unit.saveSkipped;
        record.health = unit.Life;
        record.position = unit.transform.position;
        record.foodAmount = unit.FoodAmount;
        record.groupType = (int)unit.UnitType;
        record.controlGroup = CopyFlags(unit.partOfControlGroup);
        record.resourceGather = GetResourceGatherSpot(unit);
        return record;
    }

    /// <summary>
    /// As for units; a group that has not started is left as the scene has it. Every member is
    /// loaded with the average health of the living ones.
    /// </summary>
    private PPreplacedGroups GetPreplacedGroup(UnitGroup group)
    {
        PPreplacedGroups record = new PPreplacedGroups();
        if (group == null)
        {
            record.loadable = true;
            record.active = false;
            return record;
        }

        float health = 0;
        int living = 0;
        // The food value comes from the last non-null member, living or dead.
        int food = 0;
        Unit first = null;
        foreach (Unit unit in group.Units)
        {
            if (unit != null && unit.Life > 0)
            {
                health += unit.Life;
                living++;
                // The first living member is kept so that its gathering spot can be read after the
                // loop.
                if (first == null)
                {
                    first = unit;
                }
            }
            if (unit != null)
            {
                food = unit.FoodAmount;
            }
        }

        // A group that never started cannot count as dead, however many of its members are alive.
        // A Turtle group is never counted as dead either.
        bool dead = group.started && living == 0 && group.UnitGroupType != UnitGroupTypes.Turtle;
        // A group that has not started is never loadable. Only a started group that is dead or
        // switched on is.
        record.loadable = dead || (group.started && group.gameObject.activeSelf);
        record.active = !dead && group.gameObject.activeSelf;
        // Average health of the living members. For example, members at 30 and 50 with a third one
        // dead give 40. With none alive the health is 0.
        record.health = living > 0 ? health / living : 0;
        record.position = living > 0 ? group.GetCenterOfGroupUnits() : group.transform.position;
        record.foodAmount = food;
        record.groupType = (int)group.UnitGroupType;
        record.controlGroup = CopyFlags(group.partOfControlGroup);
        record.resourceGather = first != null ? GetResourceGatherSpot(first) : Vector3.zero;
        return record;
    }

    /// <summary>
    /// Times are saved as the time left; the task's groups as counts per group type.
    /// </summary>
    private PPreplacedAIAttackTask GetAIAttackTask(AIAttackTask task)
    {
        PPreplacedAIAttackTask record = new PPreplacedAIAttackTask();
        if (task == null)
        {
            return record;
        }

        record.finishedBuildingUnits = task.finishedBuildingUnits;
        // restartTime is an absolute fixed time, so it is saved as the time left and never goes
        // below zero.
        record.restartTime = Mathf.Max(0f, task.restartTime - Time.fixedTime);
        record.nextRallyPoint = task.nextRallyPoint;
        // This value is not clamped, so a moment that has already passed is saved as a negative
        // number.
        record.timeBeforeNextRallyPoint = task.timeBeforeNextRallyPoint - Time.fixedTime;
        record.continueToWitchHunt = task.continueToWitchHunt;

        List<int> types = new List<int>();
        List<int> amounts = new List<int>();
        if (task.units != null)
        {
            foreach (UnitGroup group in task.units)
            {
                if (group == null || group.Life <= 0)
                {
                    continue;
                }
                // Groups are counted by type. For example, groups of types A, B and A give types
                // [A, B] and amounts [2, 1]. Dead or missing groups are not counted.
                int index = types.IndexOf((int)group.UnitGroupType);
                if (index < 0)
                {
                    types.Add((int)group.UnitGroupType);
                    amounts.Add(1);
                }
                else
                {
                    amounts[index]++;
                }
            }
        }
        record.unitTypes = types.ToArray();
        record.unitAmount = amounts.ToArray();
        return record;
    }

    #endregion

    #region Loading

    /// <summary>
    /// Reads the save called name from the Saves folder, or the newest save when latest is set,
    /// and loads its level through the level's intro scene.
    /// </summary>
    public void LoadFromFile(string name, bool latest)
    {
        if (WIPSaveGame.Instance == null)
        {
            Debug.LogError("SaveMenu: no WIPSaveGame to load with");
            return;
        }

        PSave save;
        bool loaded;
        if (latest)
        {
            loaded = WIPSaveGame.Instance.LoadLatestGame(out save);
        }
        else
        {
            string fileName = Path.GetFileName(name);
            // The check ignores case, so "slot1" becomes "slot1.dat" while "Slot1.DAT" is left as
            // it is.
            if (!fileName.ToLowerInvariant().EndsWith(".dat"))
            {
                fileName += ".dat";
            }
            loaded = WIPSaveGame.Instance.LoadGame(out save, fileName);
        }

        // A failed read leaves every field of this object unchanged and loads no level.
        if (!loaded || save == null)
        {
            Debug.LogError("Could not load save " + name);
            return;
        }

        // All of this state is set before the level is loaded. The Preplaced*List components read
        // the records at Start, and OnLevelLoad reads loadedSave afterwards.
        loadedSave = save;
        doneObjAmount = save.doneObjAmount;
        seenCutscenesAmount = save.seenCutscAmount;
        seenOtherCutscenesAmount = save.seenOtherCutscAmount;
        MakePreplacedRecords(save);

        // Time.timeScale carries over between scenes, so it is reset here. Otherwise the loaded
        // level would keep the speed of the menu it was loaded from, which may be paused.
        Time.timeScale = 1f;

        if (PermanentInfo.instance == null)
        {
            Debug.LogError("PermanentInfo missing, the save's level starts fresh");
            // Without PermanentInfo the level is loaded directly and loadedFromSave is never set.
            // The records and loadedSave are still in place.
            Application.LoadLevel(save.currentLevel);
            return;
        }

        PermanentInfo permanent = PermanentInfo.instance;
        permanent.loadedFromSave = true;
        permanent.levelRestarted = false;
        permanent.ReadProgress(save.currentAttackLvl, save.currentDefenseLvl, save.unitUpgrades, save.abilityUpgrades, save.FirstItem, save.gameComplete, save.inventory);

        // Loading goes through the level's intro scene, named "Intro" plus the level's number
        // string, and not through the level itself.
        Application.LoadLevel("Intro" + PermanentInfo.LevelNumStr(save.currentLevel));
    }

    /// <summary>
    /// Turns the preplaced part of the save into the records the Preplaced*List components read.
    /// They live on one object under this one, made anew for each load.
    /// </summary>
    private void MakePreplacedRecords(PSave save)
    {
        if (loadedRecords != null)
        {
            // The previous load's record components are removed together with their object, so
            // only one set of records exists at any time.
            Destroy(loadedRecords);
        }
        loadedRecords = new GameObject("LoadedSave");
        loadedRecords.transform.parent = transform;

        PPreplacedGroups[] preplaced = save.preplaced ?? new PPreplacedGroups[0];
        // The count is kept within the array's bounds. For example, 5 entries with a unit count of
        // 3 give 3 unit records and 2 group records, and entry 4 becomes preplacedUnitGroups[1].
        int unitCount = Mathf.Clamp(save.preplacedUnitsCount, 0, preplaced.Length);
        preplacedUnits = new SavedPreplacedUnit[unitCount];
        preplacedUnitGroups = new SavedPreplacedUnit[preplaced.Length - unitCount];
        for (int i = 0; i < preplaced.Length; i++)
        {
            SavedPreplacedUnit record = MakeUnitRecord(preplaced[i]);
            if (i < unitCount)
            {
                preplacedUnits[i] = record;
            }
            else
            {
                preplacedUnitGroups[i - unitCount] = record;
            }
        }

        PPreplacedGameobjects[] gameObjects = save.preplacedGameobjects ?? new PPreplacedGameobjects[0];
        preplacedGameObjects = new SavedPreplacedGameObject[gameObjects.Length];
        for (int i = 0; i < gameObjects.Length; i++)
        {
            SavedPreplacedGameObject record = loadedRecords.AddComponent<SavedPreplacedGameObject>();
            // A null entry reads as neither active nor destroyed.
            record.active = gameObjects[i] != null && gameObjects[i].active;
            record.destroyed = gameObjects[i] != null && gameObjects[i].destroyed;
            preplacedGameObjects[i] = record;
        }

        PPreplacedItems[] items = save.preplacedItems ?? new PPreplacedItems[0];
        int missionCount = Mathf.Clamp(save.preplacedMissionItemsCount, 0, items.Length);
        preplacedMissionItems = new SavedPreplacedItems[missionCount];
        preplacedResources = new SavedPreplacedItems[items.Length - missionCount];
        for (int i = 0; i < items.Length; i++)
        {
            SavedPreplacedItems record = loadedRecords.AddComponent<SavedPreplacedItems>();
            record.inInventory = items[i] != null && items[i].inInventory;
            record.clicked = items[i] != null && items[i].clicked;
            if (i < missionCount)
            {
                preplacedMissionItems[i] = record;
            }
            else
            {
                preplacedResources[i - missionCount] = record;
            }
        }

        preplacedTimePastConditions = save.preplacedTimePastConditions ?? new float[0];

        PPreplacedSpawnEvents[] spawnEvents = save.preplacedSpawnEvents ?? new PPreplacedSpawnEvents[0];
        preplacedSpawnWavesEvents = new SavedPreplacedSpawnWavesEvent[spawnEvents.Length];
        for (int i = 0; i < spawnEvents.Length; i++)
        {
            SavedPreplacedSpawnWavesEvent record = loadedRecords.AddComponent<SavedPreplacedSpawnWavesEvent>();
            PPreplacedGroups[] spawned = spawnEvents[i] != null && spawnEvents[i].groups != null ? spawnEvents[i].groups : new PPreplacedGroups[0];
            // A missing event gets trigger value 0 and no units.
            record.triggered = spawnEvents[i] != null ? spawnEvents[i].triggered : 0;
            record.units = new SavedPreplacedSpawnWavesEvent.SavedPreplacedSpawnerUnit[spawned.Length];
            for (int j = 0; j < spawned.Length; j++)
            {
                SavedPreplacedSpawnWavesEvent.SavedPreplacedSpawnerUnit unit = new SavedPreplacedSpawnWavesEvent.SavedPreplacedSpawnerUnit();
                unit.health = spawned[j].health;
                unit.position = spawned[j].position ?? new PVector3();
                unit.type = spawned[j].groupType;
                record.units[j] = unit;
            }
            preplacedSpawnWavesEvents[i] = record;
        }

        PPreplacedWallNetworks[] networks = save.preplacedWallNetworks ?? new PPreplacedWallNetworks[0];
        preplacedWallNetwork = new SavedPreplacedWallNetwork[networks.Length];
        for (int i = 0; i < networks.Length; i++)
        {
            SavedPreplacedWallNetwork record = loadedRecords.AddComponent<SavedPreplacedWallNetwork>();
            record.active = networks[i] != null && networks[i].active;
            // A missing wall list becomes an empty array, so the reading side never sees null.
            record.walls = networks[i] != null && networks[i].walls != null ? networks[i].walls : new bool[0];
            preplacedWallNetwork[i] = record;
        }

        preplacedFishAndMinerals = save.preplacedFishAndMinerals ?? new int[0];

        PPreplacedAIAttackTask[] attackTasks = save.preplacedAIAttackTasks ?? new PPreplacedAIAttackTask[0];
        preplacedAIAttackTasks = new SavedPreplacedAIAttackTask[attackTasks.Length];
        for (int i = 0; i < attackTasks.Length; i++)
        {
            // A null entry becomes a default task, so the slot still gets a record component.
            PPreplacedAIAttackTask task = attackTasks[i] ?? new PPreplacedAIAttackTask();
            SavedPreplacedAIAttackTask record = loadedRecords.AddComponent<SavedPreplacedAIAttackTask>();
            record.finishedBuildingUnits = task.finishedBuildingUnits;
            record.restartTime = task.restartTime;
            record.nextRallyPoint = task.nextRallyPoint;
            record.timeBeforeNextRallyPoint = task.timeBeforeNextRallyPoint;
            record.continueToWitchHunt = task.continueToWitchHunt;
            record.unitAmount = task.unitAmount ?? new int[0];
            record.unitTypes = task.unitTypes ?? new int[0];
            preplacedAIAttackTasks[i] = record;
        }

        preplacedChests = save.preplacedChests ?? new int[0];
    }

    private SavedPreplacedUnit MakeUnitRecord(PPreplacedGroups saved)
    {
        SavedPreplacedUnit record = loadedRecords.AddComponent<SavedPreplacedUnit>();
        if (saved == null)
        {
            // A missing entry still gets a component with default values and ten empty
            // control-group flags, which keeps the slot aligned with its list.
            record.partOfControlGroup = new bool[10];
            return record;
        }
        record.active = saved.active;
        record.health = saved.health;
        record.position = saved.position ?? new PVector3();
        record.foodAmount = saved.foodAmount;
        record.loadable = saved.loadable;
        record.partOfControlGroup = saved.controlGroup ?? new bool[10];
        record.resourceGather = saved.resourceGather ?? new PVector3();
        return record;
    }

    /// <summary>
    /// Applies the loaded save to the level just loaded: resources and population, the buildings
    /// and groups made while playing, and the camera. The preplaced objects restore themselves
    /// from the records at Start.
    /// </summary>
    public void OnLevelLoad()
    {
        if (loadedSave == null)
        {
            Debug.LogError("SaveMenu: no loaded save to apply");
            return;
        }
        PSave save = loadedSave;

        for (int i = 0; i < GameData.players.Count; i++)
        {
            PlayerClass player = GameData.players[i];
            // Each value is restored only when the save has a slot for that player. Players beyond
            // the save's arrays keep their current values.
            if (i < save.foodAmount.Length)
            {
                player.food = save.foodAmount[i];
            }
            if (i < save.mineralAmount.Length)
            {
                player.minerals = save.mineralAmount[i];
            }
            if (i < save.population.Length)
            {
                player.population = save.population[i];
            }
        }
        if (GameData.players.Count > 0)
        {
            GameData.players[0].dna = save.dnaAmount;
        }

        foreach (PBuildings building in save.theBuildings ?? new PBuildings[0])
        {
            if (building != null)
            {
                // SpawnBuilding matches each entry against the scene's own buildings first, so a
                // building placed in the level is not built a second time.
                SpawnBuilding(building);
            }
        }

        // The groups made while playing come first (survivedUnitGroups holds the type of each); the
        // level's own follow.
        PGroupStats[] groups = save.unitEquips ?? new PGroupStats[0];
        // For example, with 2 made groups and 5 records, records 0 and 1 are spawned, and records
        // 2, 3 and 4 go to the level's own groups 0, 1 and 2. A null record is skipped, but the
        // index still moves on, so the offsets stay aligned.
        int made = (save.survivedUnitGroups ?? new int[0]).Length;
        for (int i = 0; i < groups.Length; i++)
        {
            if (groups[i] != null && i < made)
            {
                SpawnGroup(groups[i]);
            }
            else if (groups[i] != null)
            {
                LoadPlacedGroup(groups[i], i - made);
            }
        }

        Vector3 cameraPosition = save.cameraPosition ?? new PVector3();
        Quaternion cameraRotation = Quaternion.Euler(save.cameraRotation ?? new PVector3());
        if (Camera.main != null)
        {
            CameraMovement cameraMovement = Camera.main.GetComponent<CameraMovement>();
            if (cameraMovement != null)
            {
                // The camera controller and the transform are both set, so the view starts where
                // it was saved.
                cameraMovement.SetPosition(cameraPosition, true);
                cameraMovement.SetRotation(cameraRotation);
            }
            Camera.main.transform.position = cameraPosition;
            Camera.main.transform.rotation = cameraRotation;
        }
    }

    /// <summary>
    /// The prefab a player builds a type of building from: the HUD's for the human player, the
    /// AI's buildable list for a computer player.
    /// </summary>
    private Transform GetBuildingPrefab(BuildingTypes type, int player)
    {
        // A player above 0 that has an AI builds from the AI's lists, where a type's index in
        // BuildableBuildingTypes picks the prefab at the same index. Any other player uses the HUD
        // prefabs.
        if (player > 0 && player < GameData.players.Count && GameData.players[player].AI != null)
        {
            CampaignAI ai = GameData.players[player].AI;
            int index = ai.BuildableBuildingTypes.IndexOf(type);
            return index >= 0 && index < ai.BuildableBuildings.Count ? ai.BuildableBuildings[index] : null;
        }

        HUDManager hud = HUDManager.Instance;
        if (hud == null)
        {
            return null;
        }
        switch (type)
        {
            case BuildingTypes.Hive:
                return hud.HiveBuildingPrefab;
            case BuildingTypes.Barracks:
                return hud.BarracksBuildingPrefab;
            case BuildingTypes.Worker_Den:
                return hud.WorkerdenBuildingPrefab;
            case BuildingTypes.Turret:
                return hud.TurretBuildingPrefab;
            case BuildingTypes.Burrow:
                // Burrows have an array of prefabs, and the first one is used.
                return hud.BurrowBuildingPrefab != null && hud.BurrowBuildingPrefab.Length > 0 ? hud.BurrowBuildingPrefab[0] : null;
            case BuildingTypes.Spring:
                return hud.SpringBuildingPrefab;
            case BuildingTypes.Nestling_Mound:
                return hud.NestlingMoundPrefab;
            case BuildingTypes.Conch:
                return hud.ConchBuildingPrefab;
        }
        return null;
    }

    /// <summary>
    /// The prefab of a group type: the training prefabs for the human player, the AI's buildable
    /// list for a computer player.
    /// </summary>
    private Transform GetGroupPrefab(UnitGroupTypes type, int player)
    {
        if (player > 0 && player < GameData.players.Count && GameData.players[player].AI != null)
        {
            CampaignAI ai = GameData.players[player].AI;
            int index = ai.BuildableUnitGroupTypes.IndexOf(type);
            return index >= 0 && index < ai.BuildableUnitGroup.Count ? ai.BuildableUnitGroup[index] : null;
        }

        Transform prefab = null;
        if (UnitConstructionManager.Instance != null)
        {
            // TryGetValue leaves prefab null when the type has no entry, so the caller gets null.
            UnitConstructionManager.Instance.UnitPrefabsByType.TryGetValue(type, out prefab);
        }
        return prefab;
    }

    /// <summary>
    /// Rebuilds a building made while playing. It starts as loaded from a save, so Building.Start
    /// resumes its construction or finishes it, and its queues are put back. One of the level's own
    /// buildings stands where it was saved already, and only takes back its health.
    /// </summary>
    private void SpawnBuilding(PBuildings saved)
    {
        BuildingTypes type = (BuildingTypes)saved.buildingType;
        foreach (Building placed in FindObjectsOfType<Building>())
        {
            // One of the level's own buildings counts as a match when its type is the same and it
            // stands within 0.1 units of the saved position. The first match ends the search.
            if (!placed.createdByScript && placed.BuildingType == type && Vector3.Distance(placed.transform.position, saved.position ?? new PVector3()) < 0.1f)
            {
                placed.Life = placed.loadedLife = saved.health;
                return;
            }
        }
        Transform prefab = GetBuildingPrefab(type, saved.player);
        // The player range is checked here because GetBuildingPrefab falls back to the HUD for a
        // player number out of range.
        if (prefab == null || saved.player < 0 || saved.player >= GameData.players.Count)
        {
            Debug.LogError("Cannot restore building " + type + " of player " + saved.player);
            return;
        }

        Vector3 position = saved.position ?? new PVector3();
        Transform buildingTransform = Instantiate(prefab, position, Quaternion.Euler(saved.rotation ?? new PVector3()));
        Building building = buildingTransform.GetComponent<Building>();
        building.Player = saved.player;
        building.createdByScript = true;
        // These flags make the building take its saved life, rally point and original position,
        // and skip placement.
        building.loadedFromSave = true;
        building.loadedLife = saved.health;
        building.loadedRallyPoint = saved.rallyPoint ?? new PVector3();
        building.loadedOrigPos = saved.origPosition ?? (PVector3)position;
        building.UnderConstruction = saved.underConstruction;
        building.active = true;
        building.initialized = true;
        building.partOfControlGroup = saved.controlGroup ?? new bool[10];

        // The placement highlights are hidden and the body is shown, as for a building that has
        // finished being placed.
        if (building.buildingHighlightRed != null)
        {
            building.buildingHighlightRed.gameObject.SetActive(false);
        }
        if (building.buildingHighlightGreen != null)
        {
            building.buildingHighlightGreen.gameObject.SetActive(false);
        }
        if (building.buildingBody != null)
        {
            building.buildingBody.gameObject.SetActive(true);
        }

        PlayerClass player = GameData.players[saved.player];
        // Registering with the player and with the selection list makes the building count and
        // lets it be selected like one built in play.
        player.AddBuilding(building, BuildingCountIncreaseReason.Created);
        UnitSelection.Buildings.Add(building);

        // Only finished turrets are added to GameData's turret count.
        if (type == BuildingTypes.Turret && !saved.underConstruction && GameData.Instance != null)
        {
            GameData.Instance.turretCount++;
        }

        int[] units = saved.unitsUnderCon ?? new int[0];
        for (int i = 0; i < units.Length; i++)
        {
            UnitGroupTypes unitType = (UnitGroupTypes)units[i];
            Transform unitPrefab = GetGroupPrefab(unitType, saved.player);
            // A type with no prefab gets a construction time of 1.
            float constructionTime = unitPrefab != null ? unitPrefab.GetComponent<UnitGroup>().ConstructionTime : 1f;
            UnitUnderConstruction unit = new UnitUnderConstruction(unitType, building, constructionTime);
            // Only the front of the queue was in progress, so only that unit gets the saved
            // progress. The building's own progress is set to the same value.
            if (i == 0)
            {
                unit.PercentDone = saved.percentDone;
            }
            building.loadedUnitsList.Add(unit);
            // Each queued unit counts again in the player's queue for its type, as it did before
            // the save.
            player.unitQueue[(int)unitType]++;
        }
        if (units.Length > 0)
        {
            building.progressDone = saved.percentDone;
        }

        foreach (int upgrade in saved.researchUnderCon ?? new int[0])
        {
            // Only the upgrade types were saved, so each research is started again through
            // StartResearch and listed as in research on the upgrade buttons.
            building.StartResearch((UpgradeTypes)upgrade);
            if (UpgradeButtons.Instance != null)
            {
                UpgradeButtons.Instance.typesInResearch.Add(upgrade);
            }
        }
    }

    /// <summary>
    /// Rebuilds a group made while playing, with its level, members' health and equipment.
    /// </summary>
    private void SpawnGroup(PGroupStats saved)
    {
        UnitGroupTypes type = (UnitGroupTypes)saved.groupType;
        Transform prefab = GetGroupPrefab(type, saved.playerNr);
        // The player range is checked after the prefab lookup, because GetGroupPrefab falls back
        // to the training prefabs for a player number out of range.
        if (prefab == null || saved.playerNr < 0 || saved.playerNr >= GameData.players.Count)
        {
            Debug.LogError("Cannot restore group " + type + " of player " + saved.playerNr);
            return;
        }

        Transform groupTransform = Instantiate(prefab, (Vector3)(saved.position ?? new PVector3()), Quaternion.Euler(saved.rotation ?? new PVector3()));
        UnitGroup group = groupTransform.GetComponent<UnitGroup>();
        group.Player = saved.playerNr;
        group.createdByScript = true;
        group.loadedFromSave = true;
        // The group reads these values when it makes its members, in the order they were saved,
        // living members first.
        group.loadedHpValues = saved.unitsHps ?? new float[0];
        group.partOfControlGroup = saved.controlGroup ?? new bool[10];
        group.loadedResourceGatherTask = saved.resourceGather ?? new PVector3();
        StartWithStats(group, saved);
    }

    /// <summary>
    /// Gives one of the level's own groups its level, experience and equipment, when its record
    /// has it in the level. PreplacedUnitGroupsList then puts it in its place.
    /// </summary>
    private void LoadPlacedGroup(PGroupStats saved, int index)
    {
        List<UnitGroup> placed = PreplacedUnitGroupsList.instance != null ? PreplacedUnitGroupsList.instance.placedGroups : new List<UnitGroup>();
        // Stats are applied only when the index is within both lists, the group still exists, and
        // its record is both loadable and active. Any other group keeps the scene's own values.
        if (index < placed.Count && placed[index] != null && index < preplacedUnitGroups.Length && preplacedUnitGroups[index].loadable && preplacedUnitGroups[index].active)
        {
            StartWithStats(placed[index], saved);
        }
    }

    /// <summary>
    /// Starts a group with its saved level and experience, so its members are made with the
    /// level-ups, then puts the equipment on them.
    /// </summary>
    private static void StartWithStats(UnitGroup group, PGroupStats saved)
    {
        // Level and experience are set before Start so that the members are made with the
        // level-ups. Start is called here, before the equipment is put on.
        group.CurrentLevel = saved.level;
        group.ExpAmount = saved.xp;
        group.Start();

        foreach (PItemStats record in saved.equips ?? new PItemStats[0])
        {
            // A record that PermanentInfo cannot turn into an item is skipped, and the rest of the
            // equipment is still put on.
            ItemStats item = PermanentInfo.CreateItem(record, null);
            if (item != null)
            {
                group.EquipItem(item);
            }
        }
    }

    #endregion
}
