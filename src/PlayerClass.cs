using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One side of the game: its resources, population, queues, inventory, and the units, groups and
/// buildings it owns. GameData makes the human player (index 0) and the neutral side, and each
/// CampaignAI adds its own. The Get...InReference methods hand out the lists themselves; the other
/// getters return copies that are safe to keep while the lists change.
/// </summary>
[System.Serializable]
public class PlayerClass
{
    public delegate void UnitCreatedEventHandler(Unit unit, UnitCountIncreaseReason reason);
    public delegate void UnitDestroyedEventHandler(Unit unit, UnitCountDecreaseReason reason);
    public delegate void UnitGroupCreatedEventHandler(UnitGroup unitGroup, UnitCountIncreaseReason reason);
    public delegate void BuildingCreatedEventHandler(Building building, BuildingCountIncreaseReason reason);
    public delegate void BuildingDestroyedEventHandler(Building building, BuildingCountDecreaseReason reason);
    public delegate void FoodGotEventHandler(int amount, UnitTypes unitType);
    public delegate void FoodUsedEventHandler(int amount);

    public event UnitCreatedEventHandler UnitCreated;
    public event UnitDestroyedEventHandler UnitDestroyed;
    public event UnitGroupCreatedEventHandler UnitGroupCreated;
    public event BuildingCreatedEventHandler BuildingCreated;
    public event BuildingDestroyedEventHandler BuildingDestroyed;
    public event FoodGotEventHandler OnFoodGot;
    public event FoodUsedEventHandler OnFoodUsed;

    /// <summary>
    /// Position in GameData.players; GameData.UpdatePlayerIndexes keeps it in step.
    /// </summary>
    public int index;
    public bool neutral = false;
    public bool npc = false;
    public Faction faction;
    /// <summary>
    /// The computer player that owns this side, or null for the human and neutral sides.
    /// </summary>
    [System.NonSerialized]
    public CampaignAI AI;

    public float food;
    public float minerals;
    public int dna;
    public int population;
    public int populationCap;

    /// <summary>
    /// Groups in training, indexed by UnitGroupTypes.
    /// </summary>
    public int[] unitQueue = new int[(int)UnitGroupTypes.Amount];
    /// <summary>
    /// Upgrades in research, indexed by UpgradeTypes.
    /// </summary>
    public int[] upgradeQueue = new int[(int)UpgradeTypes.Amount];

    [System.NonSerialized]
    public Inventory inventory = new Inventory();

    [System.NonSerialized]
    private List<Unit> units = new List<Unit>();
    [System.NonSerialized]
    private List<UnitGroup> unitGroups = new List<UnitGroup>();
    [System.NonSerialized]
    private List<Building> buildings = new List<Building>();

    public void SetStartValues(int minerals, int food, int population, int populationCap)
    {
        this.minerals = minerals;
        this.food = food;
        this.population = population;
        this.populationCap = populationCap;
    }

    #region Resources

    public bool HasFood(int amount)
    {
        return food >= amount;
    }

    /// <summary>
    /// unitType tells where the food came from, UnitTypes.None when it came from no unit.
    /// </summary>
    public void AddFood(int amount, UnitTypes unitType)
    {
        food += amount;

        if (OnFoodGot != null)
        {
            OnFoodGot(amount, unitType);
        }
    }

    public void RemoveFood(int amount)
    {
        food -= amount;

        if (OnFoodUsed != null)
        {
            OnFoodUsed(amount);
        }
    }

    public bool HasMinerals(int amount)
    {
        return minerals >= amount;
    }

    public void AddMinerals(int amount)
    {
        minerals += amount;
    }

    public void RemoveMinerals(int amount)
    {
        minerals -= amount;
    }

    public void AddDna(int amount)
    {
        dna += amount;
    }

    public void RemoveDna(int amount)
    {
        dna -= amount;
    }

    #endregion

    #region Units

    /// <summary>
    /// A unit already listed is not added or announced again.
    /// </summary>
    public void AddUnit(Unit unit, UnitCountIncreaseReason reason)
    {
        if (unit == null || units.Contains(unit))
        {
            return;
        }

        units.Add(unit);

        if (UnitCreated != null)
        {
            UnitCreated(unit, reason);
        }
    }

    /// <summary>
    /// Units are removed both when they die and when they are disabled, so only the first removal
    /// is announced.
    /// </summary>
    public void RemoveUnit(Unit unit, UnitCountDecreaseReason reason)
    {
        if (!units.Remove(unit))
        {
            return;
        }

        if (UnitDestroyed != null)
        {
            UnitDestroyed(unit, reason);
        }
    }

    public List<Unit> GetUnits()
    {
        return new List<Unit>(units);
    }

    public List<Unit> GetUnitsInReference()
    {
        return units;
    }

    #endregion

    #region Unit groups

    public void AddUnitGroup(UnitGroup unitGroup, UnitCountIncreaseReason reason)
    {
        if (unitGroup == null || unitGroups.Contains(unitGroup))
        {
            return;
        }

        unitGroups.Add(unitGroup);

        if (UnitGroupCreated != null)
        {
            UnitGroupCreated(unitGroup, reason);
        }
    }

    public void RemoveUnitGroup(UnitGroup unitGroup, UnitCountDecreaseReason reason)
    {
        unitGroups.Remove(unitGroup);
    }

    public List<UnitGroup> GetUnitGroups()
    {
        return new List<UnitGroup>(unitGroups);
    }

    public List<UnitGroup> GetUnitGroups(UnitGroupTypes type)
    {
        List<UnitGroup> result = new List<UnitGroup>();
        foreach (UnitGroup unitGroup in unitGroups)
        {
            if (unitGroup != null && unitGroup.UnitGroupType == type)
            {
                result.Add(unitGroup);
            }
        }
        return result;
    }

    public List<UnitGroup> GetUnitGroupsInReference()
    {
        return unitGroups;
    }

    /// <summary>
    /// Counts the groups of the type that still have units.
    /// </summary>
    public int GetUnitCountOfType(UnitGroupTypes type)
    {
        int count = 0;
        foreach (UnitGroup unitGroup in unitGroups)
        {
            if (unitGroup != null && unitGroup.UnitGroupType == type && unitGroup.UnitCount > 0)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// The nearest group of the type that still has living units, or null. With onlyIdle, groups
    /// that have tasks are passed over.
    /// </summary>
    public UnitGroup GetClosestUnitGroup(UnitGroupTypes type, Vector3 position, bool onlyIdle)
    {
        UnitGroup closest = null;
        float closestDistance = float.MaxValue;

        foreach (UnitGroup unitGroup in unitGroups)
        {
            if (unitGroup == null || unitGroup.UnitGroupType != type || unitGroup.UnitCount == 0 || unitGroup.Life <= 0)
            {
                continue;
            }
            if (onlyIdle && unitGroup.HasTasks())
            {
                continue;
            }

            float distance = Vector3.Distance(unitGroup.GetCenterOfGroupUnits(), position);
            if (distance < closestDistance)
            {
                closestDistance = distance;
                closest = unitGroup;
            }
        }
        return closest;
    }

    #endregion

    #region Buildings

    public void AddBuilding(Building building, BuildingCountIncreaseReason reason)
    {
        if (building == null || buildings.Contains(building))
        {
            return;
        }

        buildings.Add(building);

        if (BuildingCreated != null)
        {
            BuildingCreated(building, reason);
        }
    }

    public void RemoveBuilding(Building building, BuildingCountDecreaseReason reason)
    {
        if (!buildings.Remove(building))
        {
            return;
        }

        if (BuildingDestroyed != null)
        {
            BuildingDestroyed(building, reason);
        }
    }

    public List<Building> GetBuildings()
    {
        return new List<Building>(buildings);
    }

    public List<Building> GetBuildings(BuildingTypes type)
    {
        List<Building> result = new List<Building>();
        foreach (Building building in buildings)
        {
            if (building != null && building.BuildingType == type)
            {
                result.Add(building);
            }
        }
        return result;
    }

    public List<Building> GetBuildingsInReference()
    {
        return buildings;
    }

    /// <summary>
    /// True while a living building of the type stands, finished or not.
    /// </summary>
    public bool CheckIfBuildingTypeExists(BuildingTypes type)
    {
        foreach (Building building in buildings)
        {
            if (building != null && building.BuildingType == type && !building.dead)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The nearest living building of the type, measured from its centre or from its spawning
    /// point; with onlyConstructed, buildings still under construction are passed over.
    /// </summary>
    public Building GetClosestBuilding(BuildingTypes type, Vector3 position, BuildingLocationMarker marker, bool onlyConstructed = false)
    {
        Building closest = null;
        float closestDistance = float.MaxValue;

        foreach (Building building in buildings)
        {
            if (building == null || building.BuildingType != type || building.dead)
            {
                continue;
            }
            if (onlyConstructed && !building.FullyConstructed)
            {
                continue;
            }

            Vector3 point = marker == BuildingLocationMarker.SpawningPoint ? building.GetSpawningPoint() : building.transform.position;
            float distance = Vector3.Distance(point, position);
            if (distance < closestDistance)
            {
                closestDistance = distance;
                closest = building;
            }
        }
        return closest;
    }

    #endregion
}
