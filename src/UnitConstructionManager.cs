/*
 * Maps each unit group type to its prefab and answers build questions for the current selection.
 * Two methods sort a selected building's unit types into buildable and unbuildable sets, using
 * unit caps, tech level and upgrade flags. BuildUnit sends a build order to the selected buildings
 * of one type. The two sets use different rules, so a type can be in neither; for example, a Wasp
 * without its upgrade. Other code reaches the manager through Instance, which is set in Awake.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class UnitConstructionManager : MonoBehaviour {
    public Transform hunterUnit;
    public Transform workerUnit;
    public Transform legionnaireUnit;
    public Transform hiveQueenUnit;
    public Transform medicUnit;
    public Transform waspUnit;
    public Transform avatarUnit;
    public Transform rhinoUnit;
    public Transform dimetrodon;
    public Transform chalatoi_Armored;
    public Transform chalatoi_Worker;
    public Transform Chalatoi_Axe;
    public Transform Chalatoi_Spear;
    public Transform Chalatoi_Sword;
    public Transform shadow_Hunter;
    public Transform shadow_Legionnaire;
    public Transform shadow_Medic;
    public Transform shadow_Queen;
    public Transform shadow_Wasp;
    public Transform shadow_Worker;
    public Transform chalatoi_Bow;
    public Transform chalatoi_Spear_Small;
    public Transform behemothUnit;

    public Dictionary<UnitGroupTypes, Transform> UnitPrefabsByType { get; private set; }
    public static UnitConstructionManager Instance;

    int techLevel;

    void Awake() {
        // Tech level is read once here. unBuildableUnits compares against this copy, while
        // GetCurrentlyBuildableUnits reads GameData each time.
        techLevel = GameData.Instance.techLevel;
        // Map UnitTypes to prefabs
        UnitPrefabsByType = new Dictionary<UnitGroupTypes, Transform>();
        UnitPrefabsByType.Add(UnitGroupTypes.HunterSquad, hunterUnit);
        UnitPrefabsByType.Add(UnitGroupTypes.Worker, workerUnit);
        UnitPrefabsByType.Add(UnitGroupTypes.LegionnaireSquad, legionnaireUnit);
        UnitPrefabsByType.Add(UnitGroupTypes.HiveQueen, hiveQueenUnit);
        UnitPrefabsByType.Add(UnitGroupTypes.Medic, medicUnit);
        UnitPrefabsByType.Add(UnitGroupTypes.Wasp, waspUnit);
        UnitPrefabsByType.Add(UnitGroupTypes.Avatar, avatarUnit);
        UnitPrefabsByType.Add(UnitGroupTypes.Rhino, rhinoUnit);
        UnitPrefabsByType.Add(UnitGroupTypes.Dimetrodon, dimetrodon);
        UnitPrefabsByType.Add(UnitGroupTypes.Chalatoi_Armored, chalatoi_Armored);
        UnitPrefabsByType.Add(UnitGroupTypes.Chalatoi_Worker, chalatoi_Worker);
        UnitPrefabsByType.Add(UnitGroupTypes.Chalatoi_Axe, Chalatoi_Axe);
        UnitPrefabsByType.Add(UnitGroupTypes.Chalatoi_Spear, Chalatoi_Spear);
        UnitPrefabsByType.Add(UnitGroupTypes.Chalatoi_Sword, Chalatoi_Sword);
        // The generic Chalatoi type uses the same prefab as Chalatoi_Armored.
        UnitPrefabsByType.Add(UnitGroupTypes.Chalatoi, chalatoi_Armored);
        UnitPrefabsByType.Add(UnitGroupTypes.Shadow_Hunter, shadow_Hunter);
        UnitPrefabsByType.Add(UnitGroupTypes.Shadow_Legionnaire, shadow_Legionnaire);
        UnitPrefabsByType.Add(UnitGroupTypes.Shadow_Medic, shadow_Medic);
        UnitPrefabsByType.Add(UnitGroupTypes.Shadow_HiveQueen, shadow_Queen);
        UnitPrefabsByType.Add(UnitGroupTypes.Shadow_Wasp, shadow_Wasp);
        UnitPrefabsByType.Add(UnitGroupTypes.Shadow_Worker, shadow_Worker);
        UnitPrefabsByType.Add(UnitGroupTypes.Chalatoi_Bow, chalatoi_Bow);
        UnitPrefabsByType.Add(UnitGroupTypes.Chalatoi_Spear_Small, chalatoi_Spear_Small);
        UnitPrefabsByType.Add(UnitGroupTypes.Behemoth, behemothUnit);

        // Instance is assigned after the map is filled.
        Instance = this;
    }

    public HashSet<UnitGroupTypes> GetCurrentlyBuildableUnits() {
        HashSet<UnitGroupTypes> buildableUnits = new HashSet<UnitGroupTypes>();

        var objectsSelected = UnitSelection.selectedUnits;

        // Only the first selected object is checked. It must be a finished building owned by
        // player 0.
        if (objectsSelected.Count > 0 && objectsSelected[0] is Building) {
            Building building = objectsSelected[0] as Building;
            if (building != null && building.FullyConstructed && building.Player == 0) {
                foreach (UnitGroupTypes unitType in building.BuildableUnits) {
                    if (UnitPrefabsByType[UnitGroupTypes.Behemoth] == null) {
                        Debug.Log("PREFAB TYPE NULL");
                    }
                    // Check that unit can be built, i.e. unitMax is not reached etc.
                    if (UnitPrefabsByType[unitType] != null && GameData.players[building.Player].GetUnitGroups(unitType).Count + GameData.players[building.Player].unitQueue[(int)unitType] < GameData.Instance.unitMaxAmounts[unitType]) {

                        switch (unitType) {
                            case UnitGroupTypes.Avatar:
                                if (GameData.Instance.techLevel < UnitPrefabsByType[unitType].GetComponent<UnitGroup>().buildOnLevel) {
                                    // Inside a switch, continue goes on to the next unit type of
                                    // the foreach, so this type is not added.
                                    continue;
                                }

                                buildableUnits.Add(unitType);
                                break;

                            case UnitGroupTypes.Wasp:
                                // Wasp, Medic and Rhino are offered only once the matching
                                // UpgradeButtons flag is set.
                                if (!UpgradeButtons.Instance.waspGot) {
                                    continue;
                                }

                                buildableUnits.Add(unitType);
                                break;

                            case UnitGroupTypes.Medic:
                                if (!UpgradeButtons.Instance.medicGot) {
                                    continue;
                                }

                                buildableUnits.Add(unitType);
                                break;

                            case UnitGroupTypes.Rhino:
                                if (!UpgradeButtons.Instance.rhinoGot) {
                                    continue;
                                }

                                buildableUnits.Add(unitType);
                                break;

                            default:
                                buildableUnits.Add(unitType);
                                break;
                        }
                    }
                }
            }
        }

        return buildableUnits;
    }

    public HashSet<UnitGroupTypes> unBuildableUnits() {
        HashSet<UnitGroupTypes> unbuildableUnits = new HashSet<UnitGroupTypes>();

        var objectsSelected = UnitSelection.selectedUnits;

        // Unlike the buildable check, the building's owner is not checked here, and counts are
        // always taken from player 0.
        if (objectsSelected.Count > 0 && objectsSelected[0] is Building) {
            Building building = objectsSelected[0] as Building;
            if (building != null && building.FullyConstructed) {
                foreach (var unitType in building.BuildableUnits) {
                    // Check that unit can be built, i.e. unitMax is not reached etc.
                    if (GameData.players[0].GetUnitGroups(unitType).Count + GameData.players[0].unitQueue[(int)unitType] >= GameData.Instance.unitMaxAmounts[unitType]
                        || UnitPrefabsByType[unitType].GetComponent<UnitGroup>().buildOnLevel > techLevel) {

                        unbuildableUnits.Add(unitType);
                    }
                }
            }
        }

        return unbuildableUnits;
    }

    /// <summary>
    /// Returns the selected building only when exactly one object is selected, that object is a
    /// finished building, and it offers the type. In every other case it returns null.
    /// </summary>
    Building GetBestBuildingToBuildUnit(UnitGroupTypes unitType) {
        var objectsSelected = UnitSelection.selectedUnits;

        if (objectsSelected.Count == 1 && objectsSelected[0] is Building) {
            Building building = objectsSelected[0] as Building;
            if (building != null && building.FullyConstructed && building.BuildableUnits.Contains(unitType)) {
                return building;
            }
        }

        return null;
    }

    public void BuildUnit(UnitGroupTypes unitType) {
        List<Building> selectedBuildings = BuildingSkills.GetSelectedBuildings();

        List<BuildingTypes> examplesSelected = new List<BuildingTypes>();
        List<Building> sameBuildingTypes = new List<Building>();

        // Building types are collected in the order the buildings are first met, without repeats.
        foreach (Building building in selectedBuildings) {
            if (!examplesSelected.Contains(building.BuildingType)) {
                examplesSelected.Add(building.BuildingType);
            }
        }

        // When the selection mixes building types, only the buildings of the first type met get
        // the order. For example, a selection of A1, B1, A2 sends orders to A1 and A2.
        if (examplesSelected.Count > 1) {
            foreach (Building building in selectedBuildings) {
                if (building.BuildingType == examplesSelected[0]) {
                    sameBuildingTypes.Add(building);
                }
            }
        } else {
            // With a single building type, the selection list itself is used and every selected
            // building gets the order.
            sameBuildingTypes = selectedBuildings;
        }


        foreach (Building similarBuildings in sameBuildingTypes) {
            similarBuildings.BuildUnit(unitType);
        }
    }

    public void CancelUnit(Building building) {
    }
}
