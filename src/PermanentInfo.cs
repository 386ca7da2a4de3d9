using System.Collections.Generic;
using UnityEngine;
using SaveDataStructures;

/// <summary>
/// The player's progress between levels, kept across scene loads on the PermanentObject that
/// GameData makes from its permanenInfo prefab: difficulty, the last unlocked level, upgrades,
/// the inventory and the flags the menus and levels read. Each difficulty has its own progress,
/// read and written through WIPSaveGame.LoadPermanent and SavePermanent on the same object.
/// </summary>
public class PermanentInfo : MonoBehaviour
{
    public static PermanentInfo instance;

    /// <summary>
    /// 0 normal, 1 hard, 2 insane, 3 the hardest mode (MainMenuSub.Difficulty).
    /// </summary>
    public int difficulty = 0;

    /// <summary>
    /// Scene name of the furthest level reached, such as "map03"; LevelNum reads its number.
    /// </summary>
    public string savedLevel = defaultLevel;

    public int currentAttackLvl = 0;
    public int currentDefenseLvl = 0;
    /// <summary>
    /// Wasp, medic and rhino, in that order, as UpgradeButtons reads them.
    /// </summary>
    public bool[] unitUpgrades = new bool[0];
    /// <summary>
    /// Acid, dive and regeneration, in that order, as UpgradeButtons reads them.
    /// </summary>
    public bool[] abilityUpgrades = new bool[0];

    /// <summary>
    /// The items the player carries; EquipsInventory shares this list.
    /// </summary>
    public List<ItemStats> inventory = new List<ItemStats>();
    /// <summary>
    /// The inventory as the current level began, put back when the level is restarted.
    /// </summary>
    public PItemStats[] levelStartInventory = new PItemStats[0];

    public bool firstItemGet = false;
    public bool gameComplete = false;
    public bool levelRestarted = false;
    public bool loadedFromSave = false;

    private const string defaultLevel = "map01";
    private bool progressLoaded = false;

    void Awake()
    {
        // Only the first object is kept; a copy made by a later menu scene removes itself.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);

        if (WIPSaveGame.Instance != null)
        {
            LoadProgress();
        }
    }

    void Start()
    {
        // WIPSaveGame may wake after this object; the progress is then read here.
        if (!progressLoaded)
        {
            LoadProgress();
        }
    }

    /// <summary>
    /// Switches to the progress saved for the difficulty.
    /// </summary>
    public void ChangeDifficulty(int difficulty)
    {
        this.difficulty = difficulty;
        LoadProgress();
    }

    /// <summary>
    /// Reads the progress of the current difficulty. Without a save, everything starts over at the
    /// first level.
    /// </summary>
    private void LoadProgress()
    {
        savedLevel = defaultLevel;
        currentAttackLvl = 0;
        currentDefenseLvl = 0;
        unitUpgrades = new bool[0];
        abilityUpgrades = new bool[0];
        firstItemGet = false;
        gameComplete = false;

        PPermanentSave save = null;
        if (WIPSaveGame.Instance == null || !WIPSaveGame.Instance.LoadPermanent(out save, difficulty) || save == null)
        {
            LoadInventory(new PItemStats[0]);
            progressLoaded = WIPSaveGame.Instance != null;
            return;
        }

        if (!string.IsNullOrEmpty(save.lastUnlockedLevel))
        {
            savedLevel = save.lastUnlockedLevel;
        }
        ReadProgress(save.currentAttackLvl, save.currentDefenseLvl, save.unitUpgrades, save.abilityUpgrades, save.FirstItem, save.gameComplete, save.inventory);
        progressLoaded = true;
    }

    /// <summary>
    /// Takes the progress kept between levels from a save's fields (the permanent save or a game save).
    /// </summary>
    public void ReadProgress(int attackLvl, int defenseLvl, bool[] units, bool[] abilities, bool firstItem, bool complete, PItemStats[] inventory)
    {
        currentAttackLvl = attackLvl;
        currentDefenseLvl = defenseLvl;
        unitUpgrades = units ?? new bool[0];
        abilityUpgrades = abilities ?? new bool[0];
        firstItemGet = firstItem;
        gameComplete = complete;
        LoadInventory(inventory);
    }

    /// <summary>
    /// Puts the progress kept between levels into a save's fields (the permanent save or a game save).
    /// </summary>
    public void WriteProgress(out int attackLvl, out int defenseLvl, out bool[] units, out bool[] abilities, out bool firstItem, out bool complete, out PItemStats[] inventory)
    {
        attackLvl = currentAttackLvl;
        defenseLvl = currentDefenseLvl;
        units = unitUpgrades;
        abilities = abilityUpgrades;
        firstItem = firstItemGet;
        complete = gameComplete;
        inventory = SaveInventory(WIPSaveGame.PERMANENT_SAVE_VERSION);
    }

    /// <summary>
    /// Writes the progress for the current difficulty with level as the last unlocked level, and
    /// the surviving groups of the level with their equipment. The inventory's items are kept for
    /// the next level.
    /// </summary>
    public void SaveToFile(string level, UnitGroup[] units)
    {
        savedLevel = level;
        SaveUpgrades();
        KeepInventoryItems();

        PPermanentSave save = new PPermanentSave();
        save.lastUnlockedLevel = level;
        WriteProgress(out save.currentAttackLvl, out save.currentDefenseLvl, out save.unitUpgrades, out save.abilityUpgrades, out save.FirstItem, out save.gameComplete, out save.inventory);

        if (GameData.players.Count > 0)
        {
            save.dnaAmount = GameData.players[0].dna;
            save.foodAmount = GameData.players[0].food;
            save.mineralAmount = GameData.players[0].minerals;
        }

        List<int> groupTypes = new List<int>();
        List<PGroupStats> groupStats = new List<PGroupStats>();
        if (units != null)
        {
            foreach (UnitGroup group in units)
            {
                if (group == null)
                {
                    continue;
                }
                groupTypes.Add((int)group.UnitGroupType);
                groupStats.Add(SaveMenu.GetGroupStats(group));
            }
        }
        save.survivedUnitGroups = groupTypes.ToArray();
        save.unitEquips = groupStats.ToArray();

        if (WIPSaveGame.Instance == null)
        {
            Debug.LogError("PermanentInfo: no WIPSaveGame to save with");
            return;
        }
        WIPSaveGame.Instance.SavePermanent(save, difficulty);
    }

    /// <summary>
    /// Copies the finished research from UpgradeButtons, so it lasts into later levels and saves.
    /// </summary>
    public void SaveUpgrades()
    {
        if (UpgradeButtons.Instance == null)
        {
            return;
        }

        UpgradeButtons upgrades = UpgradeButtons.Instance;
        currentAttackLvl = upgrades.currentAttackLvl;
        currentDefenseLvl = upgrades.currentDefenseLvl;
        unitUpgrades = new bool[] { upgrades.waspGot, upgrades.medicGot, upgrades.rhinoGot };
        abilityUpgrades = new bool[] { upgrades.acidGot, upgrades.diveGot, upgrades.ressGot };
    }

    /// <summary>
    /// The inventory as save records. version is the save format asked for; every format since
    /// the old save1.sav stores items the same way.
    /// </summary>
    public PItemStats[] SaveInventory(int version)
    {
        List<PItemStats> items = new List<PItemStats>();
        foreach (ItemStats item in inventory)
        {
            if (item != null)
            {
                items.Add((PItemStats)item);
            }
        }
        return items.ToArray();
    }

    /// <summary>
    /// Replaces the inventory with items made from the records. The list itself is kept, since
    /// EquipsInventory shares it.
    /// </summary>
    public void LoadInventory(PItemStats[] items)
    {
        foreach (ItemStats item in inventory)
        {
            if (item != null)
            {
                Destroy(item.gameObject);
            }
        }
        inventory.Clear();

        if (items == null)
        {
            return;
        }

        foreach (PItemStats record in items)
        {
            ItemStats item = CreateItem(record, transform);
            if (item != null)
            {
                inventory.Add(item);
            }
        }
    }

    /// <summary>
    /// Keeps the inventory's items through the next scene load, under this object.
    /// </summary>
    public void KeepInventoryItems()
    {
        inventory.RemoveAll(item => item == null);
        foreach (ItemStats item in inventory)
        {
            item.transform.parent = transform;
        }
    }

    /// <summary>
    /// The number at the end of a level or scene name: "map03", "map3" and "Intro03" all give 3.
    /// Without a number it gives false and 1, the first level.
    /// </summary>
    public static bool LevelNum(string levelName, out int levelNum)
    {
        levelNum = 1;
        if (string.IsNullOrEmpty(levelName))
        {
            return false;
        }

        int start = levelName.Length;
        while (start > 0 && char.IsDigit(levelName[start - 1]))
        {
            start--;
        }

        int number;
        if (start == levelName.Length || !int.TryParse(levelName.Substring(start), out number))
        {
            return false;
        }

        levelNum = number;
        return true;
    }

    /// <summary>
    /// The level number in two digits, as the intro scenes are named: "map03" gives "03".
    /// </summary>
    public static string LevelNumStr(string levelName)
    {
        int levelNum;
        if (!LevelNum(levelName, out levelNum))
        {
            Debug.LogError("No level number in " + levelName);
        }
        return levelNum.ToString("00");
    }

    /// <summary>
    /// Makes an item from its record: the prefab is loaded from the record's path and given its
    /// stats, then parked out of sight as picked-up items are. An empty record gives null.
    /// </summary>
    public static ItemStats CreateItem(PItemStats record, Transform parent)
    {
        if (record == null || string.IsNullOrEmpty(record.prefabPath))
        {
            return null;
        }

        GameObject prefab = Resources.Load(record.prefabPath) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("Item prefab not found: " + record.prefabPath);
            return null;
        }

        GameObject itemObject = parent != null ? Instantiate(prefab, parent) : Instantiate(prefab);
        itemObject.name = prefab.name;
        ItemStats item = itemObject.GetComponent<ItemStats>();
        if (item == null)
        {
            Destroy(itemObject);
            return null;
        }

        item.itemRarity = (ItemRarity)record.itemRarity;
        item.itemType = (ItemType)record.itemType;
        item.attackplus = record.attackPlus;
        item.defplus = record.defPlus;
        item.hpplus = record.hpPlus;
        item.itemAmount = record.itemAmount;
        item.dnaAmount = record.dnaAmount;
        item.slot = record.slot;

        itemObject.transform.position = new Vector3(0, -100f, 0);
        if (itemObject.transform.childCount > 0)
        {
            itemObject.transform.GetChild(0).gameObject.SetActive(false);
        }
        if (item.GetComponent<Collider>() != null)
        {
            item.GetComponent<Collider>().enabled = false;
        }
        return item;
    }
}
