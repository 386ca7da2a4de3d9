/*
 * Builds the command-button behaviour for selected buildings: it can destroy them, and it fills
 * the unit-building button grid. SetBuildableUnits takes the first fully constructed building from
 * GetSelectedBuildings and makes two passes over HUDManager's grid buttons, using a fixed table
 * that maps each unit type to a button slot. The first pass labels and disables types in the
 * building's BuildableUnits that are absent from UnitConstructionManager's currently buildable
 * set. The second pass labels each currently buildable type and, when no research is running on
 * the building, adds a click handler. Each handler asks UnitConstructionManager to build that type
 * and then calls HUDSkillButtons.SetCorrectButtons to redraw the grid.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Although it derives from MonoBehaviour, every member is static and it holds no fields, so all
/// state comes from shared singletons such as UnitSelection, UnitConstructionManager and
/// HUDManager.
/// </summary>
public class BuildingSkills : MonoBehaviour
{
    /// <summary>
    /// Only fully constructed selected buildings are affected, because the list comes from
    /// GetSelectedBuildings. Buildings still under construction keep their Life and stay selected.
    /// Here destruction means setting Life to 0 and dropping the building from the selection;
    /// nothing else is done to the object.
    /// </summary>
    public static void DestroyBuilding()
    {
        // The loop runs over the separate list returned by GetSelectedBuildings, not over
        // UnitSelection.selectedUnits. That is why removing from selectedUnits inside the loop
        // does not disturb the enumeration.
        foreach (Building b in GetSelectedBuildings())
        {
            b.Life = 0;
            UnitSelection.selectedUnits.Remove(b);
        }
    }

    /// <summary>
    /// Only the first fully constructed selected building is used; any other selected buildings are
    /// ignored. No button changes when no such building exists or when its BuildableUnits is null.
    /// The method never clears buttons or removes listeners; it only writes the slots it handles.
    /// </summary>
    public static void SetBuildableUnits()
    {
        Building building = null;
        List<Building> buildings = GetSelectedBuildings();
        // GetSelectedBuildings always returns a fresh list, never null, so an empty selection
        // gives a Count of 0 and the method ends here.
        if (buildings.Count > 0)
            building = buildings[0];
        else
            return;

        // This set splits the building's types into two groups: types missing from it go to the
        // locked first pass, and the set itself drives the second pass.
        var currentUnits = UnitConstructionManager.Instance.GetCurrentlyBuildableUnits();
        HashSet<UnitGroupTypes> buildableUnits = null;
        if (building != null)
            buildableUnits = building.BuildableUnits;

        // Maps unit types to indexes in HUDManager.Instance.ButtonGridButtons. Slots repeat:
        // Worker, LegionnaireSquad and Medic share 0; HiveQueen, HunterSquad, Avatar and Behemoth
        // share 1; Wasp is 2 and Rhino is 3. When two types on the same slot are both handled, the
        // later SetButtonInfo call replaces the earlier label on that button. The table is rebuilt
        // on every call.
        Dictionary<UnitGroupTypes, int> buttonIndexByType = new Dictionary<UnitGroupTypes, int>() {
                { UnitGroupTypes.Worker, 0},
                { UnitGroupTypes.HiveQueen, 1},
                { UnitGroupTypes.LegionnaireSquad, 0},
                { UnitGroupTypes.HunterSquad, 1},
                { UnitGroupTypes.Medic, 0},
                { UnitGroupTypes.Wasp, 2},
                { UnitGroupTypes.Avatar, 1},
                { UnitGroupTypes.Rhino, 3},
                { UnitGroupTypes.Behemoth, 1}
            };



        // If BuildableUnits is null, the method ends before either pass, so even currently
        // buildable types get no button update.
        if (buildableUnits == null)
            return;

        // First pass. The order follows the HashSet's enumeration, which matters only when two
        // handled types share a slot.
        foreach (var u in buildableUnits)
        {
            // A type that is also in currentUnits is skipped here and left to the second pass.
            if (!currentUnits.Contains(u))
            {
                // A type with no case here, or missing from buttonIndexByType, is skipped without touching any
                // button.
                switch (u)
                {
                    case UnitGroupTypes.Worker:
                        Transform workerGroupPrefab = HUDManager.Instance.WorkerGroupPrefab;
                        // The label is the description, a blank line, then the prefab's food cost
                        // and population amount, each followed by a sprite tag. With CostInFood 50
                        // and PopulationAmount 2 it ends in 50<sprite=1> 2<sprite=0>.
                        // GetComponent<UnitGroup>() is called twice, once for each number.
                        HUDSkillButtons.SetButtonInfo(buttonIndexByType[u], "Worker\n\n<color=red>Unlock</color> from Worker den\nUsed to gather resources,\nbuild buildings and clear debris.\n\n" +
                            workerGroupPrefab.GetComponent<UnitGroup>().CostInFood + "<sprite=1> " + workerGroupPrefab.GetComponent<UnitGroup>().PopulationAmount + "<sprite=0>", "scalesCommandMiner");
                        // With interactable false, the button does not raise onClick, whatever
                        // listeners it already holds; this pass adds none.
                        HUDManager.Instance.ButtonGridButtons[buttonIndexByType[u]].interactable = false;
                        break;
                    case UnitGroupTypes.HunterSquad:
                        Transform hunterGroupPrefab = HUDManager.Instance.HunterGroupPrefab;
                        HUDSkillButtons.SetButtonInfo(buttonIndexByType[u], "Hunter\n\nUnlock from Worker den\nLight ranged unit.\n\n" +
                            hunterGroupPrefab.GetComponent<UnitGroup>().CostInFood + "<sprite=1> " + hunterGroupPrefab.GetComponent<UnitGroup>().PopulationAmount + "<sprite=0>", "scalesCommandHunter");
                        HUDManager.Instance.ButtonGridButtons[buttonIndexByType[u]].interactable = false;
                        break;
                    case UnitGroupTypes.Medic:
                        Transform medicGroupPrefab = HUDManager.Instance.MedicGroupPrefab;
                        HUDSkillButtons.SetButtonInfo(buttonIndexByType[u], "Medic\n\n<color=red>Unlock</color> from Worker den\nUnit healing wounded units.\nDefensive unit.\n\n" +
                            medicGroupPrefab.GetComponent<UnitGroup>().CostInFood + "<sprite=1> " + medicGroupPrefab.GetComponent<UnitGroup>().PopulationAmount + "<sprite=0>", "scalesCommandMedic");
                        HUDManager.Instance.ButtonGridButtons[buttonIndexByType[u]].interactable = false;
                        break;
                    case UnitGroupTypes.LegionnaireSquad:
                        Transform legionaireGroupPrefab = HUDManager.Instance.LegionaireGroupPrefab;
                        HUDSkillButtons.SetButtonInfo(buttonIndexByType[u], "Legionnaire\n\n<color=red>Unlock</color> from Worker den\nLight melee unit.\n\n" +
                            legionaireGroupPrefab.GetComponent<UnitGroup>().CostInFood + "<sprite=1> " + legionaireGroupPrefab.GetComponent<UnitGroup>().PopulationAmount + "<sprite=0>", "scalesCommandLegionnaire");
                        HUDManager.Instance.ButtonGridButtons[buttonIndexByType[u]].interactable = false;
                        break;
                    case UnitGroupTypes.HiveQueen:
                        Transform queenGroupPrefab = HUDManager.Instance.QueenGroupPrefab;
                        // Unlike the other locked labels, this one carries the one-Queen line
                        // instead of an Unlock line, but the button is disabled in the same way.
                        HUDSkillButtons.SetButtonInfo(buttonIndexByType[u], "Hive Queen\n\nYou can only have one Queen\nHeavy support unit.\nUsed to enhance friendly creatures\ndurability and attack damage.\n\n" +
                            queenGroupPrefab.GetComponent<UnitGroup>().CostInFood + "<sprite=1> " + queenGroupPrefab.GetComponent<UnitGroup>().PopulationAmount + "<sprite=0>", "scalesCommandHiveQueen");
                        HUDManager.Instance.ButtonGridButtons[buttonIndexByType[u]].interactable = false;
                        break;
                    case UnitGroupTypes.Rhino:
                        Transform rhinoGroupPrefab = HUDManager.Instance.RhinoGroupPrefab;
                        HUDSkillButtons.SetButtonInfo(buttonIndexByType[u], "Rhino\n\n<color=red>Unlock</color> from Worker den\nDefensive melee unit.\n\n" +
                            rhinoGroupPrefab.GetComponent<UnitGroup>().CostInFood + "<sprite=1> " + rhinoGroupPrefab.GetComponent<UnitGroup>().PopulationAmount + "<sprite=0>", "scalesCommandRhino+");
                        HUDManager.Instance.ButtonGridButtons[buttonIndexByType[u]].interactable = false;
                        break;
                    case UnitGroupTypes.Wasp:
                        Transform waspGroupPrefab = HUDManager.Instance.WaspGroupPrefab;
                        HUDSkillButtons.SetButtonInfo(buttonIndexByType[u], "Wasp\n\n<color=red>Unlock</color> from Worker den\nMedium flying unit.\n\n" +
                            waspGroupPrefab.GetComponent<UnitGroup>().CostInFood + "<sprite=1> " + waspGroupPrefab.GetComponent<UnitGroup>().PopulationAmount + "<sprite=0>", "scalesCommandWasp+");
                        HUDManager.Instance.ButtonGridButtons[buttonIndexByType[u]].interactable = false;
                        break;
                    case UnitGroupTypes.Behemoth:
                        Transform behemothGroupPrefab = HUDManager.Instance.BehemothGroupPrefab;
                        HUDSkillButtons.SetButtonInfo(buttonIndexByType[u], "Behemoth\n\n<color=red>Unlock</color> from Worker den\nHeavy special unit.\nUses Nestlings to attack from afar.\n\n" +
                            behemothGroupPrefab.GetComponent<UnitGroup>().CostInFood + "<sprite=1> " + behemothGroupPrefab.GetComponent<UnitGroup>().PopulationAmount + "<sprite=0>", "scalesCommandBehemoth");
                        HUDManager.Instance.ButtonGridButtons[buttonIndexByType[u]].interactable = false;
                        break;
                }
            }
        }

        // Second pass walks the currently buildable types, which GetCurrentlyBuildableUnits takes
        // from this same building's BuildableUnits; buttonIndexByType decides which get a button.
        foreach (var u in currentUnits)
        {
            if (building == null)
                continue;
            // Types without a button slot are ignored, which also prevents a KeyNotFoundException
            // on buttonIndexByType[u].
            if (!buttonIndexByType.ContainsKey(u))
                continue;
            // Every case chooses between two labels by the count of the building's
            // UpgradesUnderResearch. At zero it writes the plain label and adds a click listener.
            // At any other count it writes a label with the upgrades-versus-units line and
            // disables the button, so this grid never offers unit building while research is under
            // way.
            switch (u)
            {
                case UnitGroupTypes.Worker:
                    Transform workerGroupPrefab = HUDManager.Instance.WorkerGroupPrefab;
                    if (building.UpgradesUnderResearch.Count == 0)
                    {
                        HUDSkillButtons.SetButtonInfo(buttonIndexByType[u], "Worker\n\nBasic worker unit.\nUsed to gather resources,\nbuild buildings and clear debris.\n\n" +
                            workerGroupPrefab.GetComponent<UnitGroup>().CostInFood + "<sprite=1> " + workerGroupPrefab.GetComponent<UnitGroup>().PopulationAmount + "<sprite=0>", "scalesCommandMiner");
                        // AddListener adds to whatever listeners the button already has, and this
                        // method removes none. This branch also leaves interactable as it was
                        // instead of setting it true.
                        HUDManager.Instance.ButtonGridButtons[buttonIndexByType[u]].onClick.AddListener(() =>
                        {
                            BuildWorker();
                        });
                    }
                    else
                    {
                        // The warning line takes the place of the blank line after the name, so
                        // the label has the same number of lines up to the description as the
                        // plain one.
                        HUDSkillButtons.SetButtonInfo(buttonIndexByType[u], "Worker\nUpgrades and units can't be built at the same time\nBasic worker unit.\nUsed to gather resources,\nbuild buildings and clear debris.\n\n" +
                            workerGroupPrefab.GetComponent<UnitGroup>().CostInFood + "<sprite=1> " + workerGroupPrefab.GetComponent<UnitGroup>().PopulationAmount + "<sprite=0>", "scalesCommandMiner");
                        HUDManager.Instance.ButtonGridButtons[buttonIndexByType[u]].interactable = false;
                    }
                    break;
                case UnitGroupTypes.HunterSquad:
                    Transform hunterGroupPrefab = HUDManager.Instance.HunterGroupPrefab;
                    if (building.UpgradesUnderResearch.Count == 0)
                    {
                        HUDSkillButtons.SetButtonInfo(buttonIndexByType[u], "Hunter\n\nLight ranged unit.\n\n" +
                            hunterGroupPrefab.GetComponent<UnitGroup>().CostInFood + "<sprite=1> " + hunterGroupPrefab.GetComponent<UnitGroup>().PopulationAmount + "<sprite=0>", "scalesCommandHunter");
                        HUDManager.Instance.ButtonGridButtons[buttonIndexByType[u]].onClick.AddListener(() =>
                        {
                            BuildHunter();
                        });
                    }
                    else
                    {
                        HUDSkillButtons.SetButtonInfo(buttonIndexByType[u], "Hunter\nUpgrades and units can't be built at the same time\nLight ranged unit.\n\n" +
                            hunterGroupPrefab.GetComponent<UnitGroup>().CostInFood + "<sprite=1> " + hunterGroupPrefab.GetComponent<UnitGroup>().PopulationAmount + "<sprite=0>", "scalesCommandHunter");
                        HUDManager.Instance.ButtonGridButtons[buttonIndexByType[u]].interactable = false;
                    }
                    break;
                case UnitGroupTypes.Medic:
                    Transform medicGroupPrefab = HUDManager.Instance.MedicGroupPrefab;
                    if (building.UpgradesUnderResearch.Count == 0)
                    {
                        HUDSkillButtons.SetButtonInfo(buttonIndexByType[u], "Medic\n\nUnit healing wounded units.\nDefensive unit.\n\n" +
                            medicGroupPrefab.GetComponent<UnitGroup>().CostInFood + "<sprite=1> " + medicGroupPrefab.GetComponent<UnitGroup>().PopulationAmount + "<sprite=0>", "scalesCommandMedic");
                        HUDManager.Instance.ButtonGridButtons[buttonIndexByType[u]].onClick.AddListener(() =>
                        {
                            BuildMedic();
                        });
                    }
                    else
                    {
                        HUDSkillButtons.SetButtonInfo(buttonIndexByType[u], "Medic\nUpgrades and units can't be built at the same time\nUnit healing wounded units.\nDefensive unit.\n\n" +
                            medicGroupPrefab.GetComponent<UnitGroup>().CostInFood + "<sprite=1> " + medicGroupPrefab.GetComponent<UnitGroup>().PopulationAmount + "<sprite=0>", "scalesCommandMedic");
                        HUDManager.Instance.ButtonGridButtons[buttonIndexByType[u]].interactable = false;
                    }
                    break;
                case UnitGroupTypes.LegionnaireSquad:
                    Transform legionaireGroupPrefab = HUDManager.Instance.LegionaireGroupPrefab;

                    if (building.UpgradesUnderResearch.Count == 0)
                    {
                        HUDSkillButtons.SetButtonInfo(buttonIndexByType[u], "Legionnaire\n\nLight melee unit.\n\n" +
                            legionaireGroupPrefab.GetComponent<UnitGroup>().CostInFood + "<sprite=1> " + legionaireGroupPrefab.GetComponent<UnitGroup>().PopulationAmount + "<sprite=0>", "scalesCommandLegionnaire");
                        HUDManager.Instance.ButtonGridButtons[buttonIndexByType[u]].onClick.AddListener(() =>
                        {
                            BuildLegionnaire();
                        });
                    }
                    else
                    {
                        HUDSkillButtons.SetButtonInfo(buttonIndexByType[u], "Legionnaire\nUpgrades and units can't be built at the same time\nLight melee unit.\n\n" +
                            legionaireGroupPrefab.GetComponent<UnitGroup>().CostInFood + "<sprite=1> " + legionaireGroupPrefab.GetComponent<UnitGroup>().PopulationAmount + "<sprite=0>", "scalesCommandLegionnaire");
                        HUDManager.Instance.ButtonGridButtons[buttonIndexByType[u]].interactable = false;
                    }
                    break;
                case UnitGroupTypes.HiveQueen:
                    Transform queenGroupPrefab = HUDManager.Instance.QueenGroupPrefab;
                    if (building.UpgradesUnderResearch.Count == 0)
                    {
                        HUDSkillButtons.SetButtonInfo(buttonIndexByType[u], "Hive Queen\n\nHeavy support unit.\nUsed to enhance friendly creatures\ndurability and attack damage.\n\n" +
                            queenGroupPrefab.GetComponent<UnitGroup>().CostInFood + "<sprite=1> " + queenGroupPrefab.GetComponent<UnitGroup>().PopulationAmount + "<sprite=0>", "scalesCommandHiveQueen");
                        HUDManager.Instance.ButtonGridButtons[buttonIndexByType[u]].onClick.AddListener(() =>
                        {
                            BuildHiveQueen();
                        });
                    }
                    else
                    {
                        HUDSkillButtons.SetButtonInfo(buttonIndexByType[u], "Hive Queen\nUpgrades and units can't be built at the same time\nHeavy support unit.\nUsed to enhance friendly creatures\ndurability and attack damage.\n\n" +
                            queenGroupPrefab.GetComponent<UnitGroup>().CostInFood + "<sprite=1> " + queenGroupPrefab.GetComponent<UnitGroup>().PopulationAmount + "<sprite=0>", "scalesCommandHiveQueen");
                        HUDManager.Instance.ButtonGridButtons[buttonIndexByType[u]].interactable = false;
                    }
                    break;
                case UnitGroupTypes.Rhino:
                    Transform rhinoGroupPrefab = HUDManager.Instance.RhinoGroupPrefab;
                    if (building.UpgradesUnderResearch.Count == 0)
                    {
                        HUDSkillButtons.SetButtonInfo(buttonIndexByType[u], "Rhino\n\nDefensive melee unit.\n\n" +
                            rhinoGroupPrefab.GetComponent<UnitGroup>().CostInFood + "<sprite=1> " + rhinoGroupPrefab.GetComponent<UnitGroup>().PopulationAmount + "<sprite=0>", "scalesCommandRhino+");
                        HUDManager.Instance.ButtonGridButtons[buttonIndexByType[u]].onClick.AddListener(() =>
                        {
                            BuildRhino();
                        });
                    }
                    else
                    {
                        HUDSkillButtons.SetButtonInfo(buttonIndexByType[u], "Rhino\nUpgrades and units can't be built at the same time\nDefensive melee unit.\n\n" +
                            rhinoGroupPrefab.GetComponent<UnitGroup>().CostInFood + "<sprite=1> " + rhinoGroupPrefab.GetComponent<UnitGroup>().PopulationAmount + "<sprite=0>", "scalesCommandRhino+");
                        HUDManager.Instance.ButtonGridButtons[buttonIndexByType[u]].interactable = false;
                    }
                    break;
                case UnitGroupTypes.Wasp:
                    Transform waspGroupPrefab = HUDManager.Instance.WaspGroupPrefab;
                    if (building.UpgradesUnderResearch.Count == 0)
                    {
                        HUDSkillButtons.SetButtonInfo(buttonIndexByType[u], "Wasp\n\nMedium flying unit.\n\n" +
                            waspGroupPrefab.GetComponent<UnitGroup>().CostInFood + "<sprite=1> " + waspGroupPrefab.GetComponent<UnitGroup>().PopulationAmount + "<sprite=0>", "scalesCommandWasp+");
                        HUDManager.Instance.ButtonGridButtons[buttonIndexByType[u]].onClick.AddListener(() =>
                        {
                            BuildWasp();
                        });
                    }
                    else
                    {
                        HUDSkillButtons.SetButtonInfo(buttonIndexByType[u], "Wasp\nUpgrades and units can't be built at the same time\nMedium flying unit.\n\n" +
                            waspGroupPrefab.GetComponent<UnitGroup>().CostInFood + "<sprite=1> " + waspGroupPrefab.GetComponent<UnitGroup>().PopulationAmount + "<sprite=0>", "scalesCommandWasp+");
                        HUDManager.Instance.ButtonGridButtons[buttonIndexByType[u]].interactable = false;
                    }
                    break;
                // Avatar is handled only in this pass; the first pass has no Avatar case, so a
                // locked Avatar leaves its slot untouched.
                case UnitGroupTypes.Avatar:
                    Transform avatarGroupPrefab = HUDManager.Instance.AvatarGroupPrefab;
                    if (building.UpgradesUnderResearch.Count == 0)
                    {
                        HUDSkillButtons.SetButtonInfo(buttonIndexByType[u], "Avatar\n\nHeavy assault unit.\n\n" +
                            avatarGroupPrefab.GetComponent<UnitGroup>().CostInFood + "<sprite=1> " + avatarGroupPrefab.GetComponent<UnitGroup>().PopulationAmount + "<sprite=0>", "scalesAvatar");
                        HUDManager.Instance.ButtonGridButtons[buttonIndexByType[u]].onClick.AddListener(() =>
                        {
                            BuildAvatar();
                        });
                    }
                    else
                    {
                        HUDSkillButtons.SetButtonInfo(buttonIndexByType[u], "Avatar\nUpgrades and units can't be built at the same time\nHeavy assault unit.\n\n" +
                            avatarGroupPrefab.GetComponent<UnitGroup>().CostInFood + "<sprite=1> " + avatarGroupPrefab.GetComponent<UnitGroup>().PopulationAmount + "<sprite=0>", "scalesAvatar");
                        HUDManager.Instance.ButtonGridButtons[buttonIndexByType[u]].interactable = false;
                    }
                    break;
                case UnitGroupTypes.Behemoth:
                    Transform behemothGroupPrefab = HUDManager.Instance.BehemothGroupPrefab;
                    if (building.UpgradesUnderResearch.Count == 0)
                    {
                        HUDSkillButtons.SetButtonInfo(buttonIndexByType[u], "Behemoth\n\nHeavy special unit.\nUses Nestlings to attack from afar.\n\n" +
                            behemothGroupPrefab.GetComponent<UnitGroup>().CostInFood + "<sprite=1> " + behemothGroupPrefab.GetComponent<UnitGroup>().PopulationAmount + "<sprite=0>", "scalesCommandBehemoth");
                        HUDManager.Instance.ButtonGridButtons[buttonIndexByType[u]].onClick.AddListener(() =>
                        {
                            BuildBehemoth();
                        });
                    }
                    else
                    {
                        HUDSkillButtons.SetButtonInfo(buttonIndexByType[u], "Behemoth\nUpgrades and units can't be built at the same time\nHeavy special unit.\nUses Nestlings to attack from afar.\n\n" +
                            behemothGroupPrefab.GetComponent<UnitGroup>().CostInFood + "<sprite=1> " + behemothGroupPrefab.GetComponent<UnitGroup>().PopulationAmount + "<sprite=0>", "scalesCommandBehemoth");
                        HUDManager.Instance.ButtonGridButtons[buttonIndexByType[u]].interactable = false;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Click handler for the Worker slot. It calls BuildUnit first and then SetCorrectButtons, so
    /// the grid is redrawn from whatever state BuildUnit leaves. Each of the eight handlers below
    /// follows the same two steps for its own type.
    /// </summary>
    private static void BuildWorker()
    {
        UnitConstructionManager.Instance.BuildUnit(UnitGroupTypes.Worker);
        HUDSkillButtons.SetCorrectButtons();
    }

    /// <summary>
    /// Added to slot 1 only when the building has no research under way.
    /// </summary>
    private static void BuildHiveQueen()
    {
        UnitConstructionManager.Instance.BuildUnit(UnitGroupTypes.HiveQueen);
        HUDSkillButtons.SetCorrectButtons();
    }

    /// <summary>
    /// Added to slot 0, which LegionnaireSquad shares with Worker and Medic.
    /// </summary>
    private static void BuildLegionnaire()
    {
        UnitConstructionManager.Instance.BuildUnit(UnitGroupTypes.LegionnaireSquad);
        HUDSkillButtons.SetCorrectButtons();
    }

    /// <summary>
    /// Added to slot 1, which HunterSquad shares with HiveQueen, Avatar and Behemoth.
    /// </summary>
    private static void BuildHunter()
    {
        UnitConstructionManager.Instance.BuildUnit(UnitGroupTypes.HunterSquad);
        HUDSkillButtons.SetCorrectButtons();
    }

    /// <summary>
    /// Added to slot 0 only while UpgradesUnderResearch is empty.
    /// </summary>
    private static void BuildMedic()
    {
        UnitConstructionManager.Instance.BuildUnit(UnitGroupTypes.Medic);
        HUDSkillButtons.SetCorrectButtons();
    }

    /// <summary>
    /// Added to slot 2, which no other type in the table uses.
    /// </summary>
    private static void BuildWasp()
    {
        UnitConstructionManager.Instance.BuildUnit(UnitGroupTypes.Wasp);
        HUDSkillButtons.SetCorrectButtons();
    }

    /// <summary>
    /// Added to slot 1; Avatar reaches a button only through the second pass.
    /// </summary>
    private static void BuildAvatar()
    {
        UnitConstructionManager.Instance.BuildUnit(UnitGroupTypes.Avatar);
        HUDSkillButtons.SetCorrectButtons();
    }

    /// <summary>
    /// Added to slot 3, which Rhino holds alone.
    /// </summary>
    private static void BuildRhino()
    {
        UnitConstructionManager.Instance.BuildUnit(UnitGroupTypes.Rhino);
        HUDSkillButtons.SetCorrectButtons();
    }

    /// <summary>
    /// Added to slot 1 only while UpgradesUnderResearch is empty.
    /// </summary>
    private static void BuildBehemoth()
    {
        UnitConstructionManager.Instance.BuildUnit(UnitGroupTypes.Behemoth);
        HUDSkillButtons.SetCorrectButtons();
    }

    /// <summary>
    /// Builds a new list on every call from UnitSelection.selectedUnits. It keeps selection order
    /// and includes only entries that are Buildings with FullyConstructed set. An empty selection,
    /// or one with no finished building, returns an empty list.
    /// </summary>
    public static List<Building> GetSelectedBuildings()
    {
        List<Building> buildings = new List<Building>();
        for (int i = 0; i < UnitSelection.selectedUnits.Count; i++)
        {
            // The is check runs before the as casts, so neither cast can produce null for a
            // non-Building entry.
            if (UnitSelection.selectedUnits[i] is Building)
                if ((UnitSelection.selectedUnits[i] as Building).FullyConstructed)
                    buildings.Add(UnitSelection.selectedUnits[i] as Building);
        }

        return buildings;
    }
}
