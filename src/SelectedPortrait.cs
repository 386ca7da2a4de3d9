/*
 * Each frame, chooses one portrait sprite for the current selection and then shows or hides a
 * single InterfaceObject. It looks first for a unit group, then a selected building, then a
 * selected targetable, and the first one found decides the portrait. For a group, only the type of
 * its first unit matters, and several types share one sprite. A type with no sprite mapped here,
 * or no selection at all, hides the portrait. All three lookups run every frame, even when the
 * group wins.
 */
using System.Collections.Generic;
using UnityEngine;

public class SelectedPortrait : MonoBehaviour {

	public InterfaceObject Portrait;
	Dictionary<UnitGroupTypes, InterfaceObject> PortraitsByType { get; set; }

	/// <summary>
	/// Collects the group of every selected Unit but returns only the first one, so selection order
	/// decides it. Non-Unit objects and units without a group are skipped, and the result is null
	/// when nothing qualifies.
	/// </summary>
	UnitGroup GetUnitGroup() {
		List<UnitGroup> groups = new List<UnitGroup>();
		foreach (HiveObject item in UnitSelection.selectedUnits) {
			Unit unit = item as Unit;
			if (unit != null && unit.Group != null) {
				groups.Add(unit.Group);
			}
		}
		if (groups.Count > 0) {
			return groups[0];
		}
		return null;
	}
	/// <summary>
	/// Scans all buildings, not the selection list, and returns the first one in enumeration order
	/// whose Selected flag is set, or null.
	/// </summary>
	Building GetBuilding() {
		foreach (HiveObject item in UnitSelection.Buildings) {
			Building building = item as Building;
			if (building != null) {
				if (building.Selected) {
					return building;
				}
			}
		}
		return null;
	}
	/// <summary>
	/// Same scan as GetBuilding, over UnitSelection.Targetables, returning the first selected
	/// Targetable or null.
	/// </summary>
	Targetable GetItem() {
		foreach (HiveObject item in UnitSelection.Targetables) {
			Targetable target = item as Targetable;
			if (target != null) {
				if (target.Selected) {
					return target;
				}
			}
		}
		return null;
	}
	void Update() {
		// An explicitly selected group takes precedence over a group derived from the selected
		// units.
		UnitGroup unitGroup = UnitSelection.selectedGroup != null ? UnitSelection.selectedGroup : GetUnitGroup();
		Building building = GetBuilding();
		Targetable target = GetItem();

		// A group with no units falls through, so a selected building or targetable can still
		// supply the portrait.
		if (unitGroup != null && unitGroup.Units.Count > 0) {
			// Mixed groups show the portrait of their first unit: a group of a Worker followed by
			// a Wasp shows the miner portrait.
			Unit unit = unitGroup.Units[0];
			if (unit.UnitType == UnitTypes.HiveQueen) {
				Portrait.SpriteName = "portraitHiveQueen";
			} else if (unit.UnitType == UnitTypes.Worker) {
				Portrait.SpriteName = "portraitMiner";
			} else if (unit.UnitType == UnitTypes.Legionnaire) {
				Portrait.SpriteName = "portraitLegionnaire";
			} else if (unit.UnitType == UnitTypes.Hunter) {
				Portrait.SpriteName = "portraitHunter";
			} else if (unit.UnitType == UnitTypes.Medic) {
				Portrait.SpriteName = "portraitMedic";
			} else if (unit.UnitType == UnitTypes.Wasp) {
				Portrait.SpriteName = "portraitWasp";
			} else if (unit.UnitType == UnitTypes.Necromancer || unit.UnitType == UnitTypes.Necromancer2) {
				Portrait.SpriteName = "portraitNecromancer";
			} else if (unit.UnitType == UnitTypes.Avatar) {
				Portrait.SpriteName = "portraitAvatar";
			} else if (unit.UnitType == UnitTypes.Crab_Boss) {
				Portrait.SpriteName = "portraitCrabBoss";
			} else if (unit.UnitType == UnitTypes.Turtle) {
				Portrait.SpriteName = "portraitTurtle";
			} else if (unit.UnitType == UnitTypes.Lizardman_Axe || unit.UnitType == UnitTypes.Lizardman_bow || unit.UnitType == UnitTypes.Lizardman_Spear || unit.UnitType == UnitTypes.Lizardman_SwordShield) {
				Portrait.SpriteName = "portraitLizardman";
			} else if (unit.UnitType == UnitTypes.Skeleton_Axe || unit.UnitType == UnitTypes.Skeleton_Bow || unit.UnitType == UnitTypes.Skeleton_Spear || unit.UnitType == UnitTypes.Skeleton_SwordShield || unit.UnitType == UnitTypes.Skeleton_King) {
				Portrait.SpriteName = "portraitSkeleton";
			} else if (unit.UnitType == UnitTypes.Wraith) {
				Portrait.SpriteName = "portraitWraith";
			} else if (unit.UnitType == UnitTypes.Chalatoi) {
				Portrait.SpriteName = "portrait_Chalatoi01";
			} else if (unit.UnitType == UnitTypes.Chalatoi_Sword) {
				Portrait.SpriteName = "portrait_Chalatoi01";
			} else if (unit.UnitType == UnitTypes.Chalatoi_Axe) {
				Portrait.SpriteName = "portrait_Chalatoi01";
			} else if (unit.UnitType == UnitTypes.Chalatoi_Armored) {
				Portrait.SpriteName = "portrait_Chalatoi01";
			} else if (unit.UnitType == UnitTypes.Chalatoi_Spear) {
				Portrait.SpriteName = "portrait_Chalatoi01";
			} else if (unit.UnitType == UnitTypes.Chalatoi_Worker) {
				Portrait.SpriteName = "portraitGoblin";
			} else if (unit.UnitType == UnitTypes.Dimetrodon) {
				Portrait.SpriteName = "portrait_dimetrodon01";
			} else if (unit.UnitType == UnitTypes.Rhino) {
				Portrait.SpriteName = "portrait_Swarmer01";
			} else if (unit.UnitType == UnitTypes.Shadow_Legionnaire || unit.UnitType == UnitTypes.Shadow_Hunter || unit.UnitType == UnitTypes.Shadow_Worker || unit.UnitType == UnitTypes.Shadow_Medic || unit.UnitType == UnitTypes.Shadow_Wasp || unit.UnitType == UnitTypes.Shadow_HiveQueen) {
				Portrait.SpriteName = "portraitShadow";
			} else if (unit.UnitType == UnitTypes.Arkanoth) {
				Portrait.SpriteName = "portrait_Chalatoi01";
			} else if (unit.UnitType == UnitTypes.Tentacle) {
                Portrait.SpriteName = "portraitTentacle";
			} else if (unit.UnitType == UnitTypes.Drowned_God) {
				Portrait.SpriteName = "portraitDrownedGod";
			} else if (unit.UnitType == UnitTypes.Behemoth) {
				Portrait.SpriteName = "portraitBehemoth";
			} else if (unit.UnitType == UnitTypes.Nestling) {
				Portrait.SpriteName = "portraitNestling";
			} else {
				Portrait.Active = false;
				return;
			}
			// Activation happens only after a sprite has been assigned, so the portrait never
			// appears with a stale sprite from the branch that hid it.
			Portrait.Active = true;

		} else if (building != null) {
			if (building.BuildingName == BuildingNames.Barracks) {
				Portrait.SpriteName = "portraitBarracks";
			} else if (building.BuildingName == BuildingNames.Hive) {
				Portrait.SpriteName = "portraitHive";
			} else if (building.BuildingName == BuildingNames.Worker_Den) {
				Portrait.SpriteName = "portraitWorkerDen";
			} else if (building.BuildingName == BuildingNames.ChiefHut) {
				Portrait.SpriteName = "portraitChiefHut01";
			} else if (building.BuildingName == BuildingNames.Hut01) {
				Portrait.SpriteName = "portraitHut01";
			} else if (building.BuildingName == BuildingNames.Hut02) {
				Portrait.SpriteName = "portraitHut02";
			} else if (building.BuildingName == BuildingNames.SkullDen) {
				Portrait.SpriteName = "portraitSkullden01";
			} else if (building.BuildingName == BuildingNames.Forge) {
				Portrait.SpriteName = "portraitForge01";
			} else if (building.BuildingName == BuildingNames.Turret) {
				Portrait.SpriteName = "portraitTurret";
			} else if (building.BuildingName == BuildingNames.Shadow_Hive || building.BuildingName == BuildingNames.Shadow_Worker_Den || building.BuildingName == BuildingNames.Shadow_Barracks) {
				Portrait.SpriteName = "portraitShadow";
			} else if (building.BuildingName == BuildingNames.Burrowa) {
				Portrait.SpriteName = "burrow01a_portrait";
			} else if (building.BuildingName == BuildingNames.Burrowb) {
				Portrait.SpriteName = "burrow01b_portrait";
			} else if (building.BuildingName == BuildingNames.Burrowc) {
				Portrait.SpriteName = "burrow01c_portrait";
			} else if (building.BuildingName == BuildingNames.Burrowd) {
				Portrait.SpriteName = "burrow01d_portrait";
			} else {
				Portrait.Active = false;
				return;
			}
			Portrait.Active = true;
		} else if (target != null) {
			if (target.TargetableType == TargetableTypes.Mineral_Vein) {
				Portrait.SpriteName = "portrait_Mineralvein2";
			} else if (target.TargetableType == TargetableTypes.Fishingspot) {
				Portrait.SpriteName = "portrait_Fishpool2";
			} else if (target.TargetableType == TargetableTypes.Dead_turtle) {
				Portrait.SpriteName = "portraitTurtle";
			} else if (target.TargetableType == TargetableTypes.Chest) {
				Portrait.SpriteName = "chest04_portrait";
			} else {
				Portrait.Active = false;
				return;
			}
			Portrait.Active = true;
		} else {
			Portrait.Active = false;
		}
	}
}
