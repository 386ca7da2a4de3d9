/*
 * Fills the HUD's button grid with commands for whatever is currently selected. SetCorrectButtons
 * first hides every grid button and strips its listeners through DisableAllButtons. If a unit
 * group is selected, the first unit of the main group sets up the slots by unit type. Otherwise
 * the code falls back to the first selected building, and only if player 0 owns it. SetButtonInfo
 * is the shared step that shows a slot, makes it interactable, sets its tooltip and looks up its
 * icon by name in IconPictureReferenceBank. Click handlers are attached afterwards with
 * AddListener, and passive entries are then switched back to non-interactable so they only
 * display. SetBuildMenu fills the same grid with building choices, reading each cost from a
 * prefab's Building component.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class HUDSkillButtons
{
	/// <summary>
	/// Rebuilds the whole grid from scratch on each call. A selected unit group takes priority: the
	/// building part further down runs only when no group, or an empty group, is selected.
	/// </summary>
	public static void SetCorrectButtons()
	{
		// Clearing first matters because SetButtonInfo and the AddListener calls below only add.
		// Without it, handlers from the previous selection would stay attached, and slots that the
		// new selection does not use would stay visible.
		DisableAllButtons();
		// An empty unit selection leaves the grid fully hidden, even if a building is selected.
		if (UnitSelection.selectedUnits.Count <= 0)
		{
			Debug.Log("No selection.");
			return;
		}
		UnitGroup unitGroup = GetUnitGroup();
		// Only the first selected building is kept. It is used only when the unit branch below
		// does not run.
		List<Building> selectedBuildings = BuildingSkills.GetSelectedBuildings();
		Building building = null;
		if (selectedBuildings.Count > 0)
		{
			building = selectedBuildings[0];
		}
		// Every case of the switch returns, including default, so a selected group always skips
		// the building branch. The first unit of the main group stands in for the whole group.
		if (unitGroup != null && unitGroup.Units.Count > 0)
		{
			Unit unit = unitGroup.Units[0];
			switch (unit.UnitType)
			{
			case UnitTypes.Worker:
				SetDefaultUnitActions(unit);
				// Slot 15 opens the build menu here; SetBuildMenu rewires the same slot to close
				// it.
				SetButtonInfo(15, "Build (" + Options.instance.buildKey + ") \n \nOpens menu with Buildings", "scalesCommandBuild");
				HUDManager.Instance.ButtonGridButtons[15].onClick.AddListener(delegate
				{
					SkillButtons.Build();
				});
				// The passive tooltip is placed only while the build menu is closed. While it is
				// open, the passive slot stays as DisableAllButtons left it.
				if (!SkillButtons.Instance.buildMenuOpen)
				{
					SetButtonInfo(SkillButtons.Instance.passiveIndex, "Primal Intelligence <color=#36c12a>(Passive)</color> \n \nThe Worker is able to open chests", "scalesCommandMiner");
					// Passive entries are shown but not clickable. SetButtonInfo always sets
					// interactable to true, so this override has to come after it.
					HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.passiveIndex].interactable = false;
				}
				return;
			case UnitTypes.Hunter:
				SetDefaultUnitActions(unit);
				SetButtonInfo(SkillButtons.Instance.passiveIndex, "Piercing Shots <color=#36c12a>(Passive)</color> \n \nThe Hunter has +3 Armor Pierce", "scalesCommandHunter");
				HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.passiveIndex].interactable = false;
				return;
			case UnitTypes.Medic:
				SetDefaultUnitActions(unit);
				SetButtonInfo(SkillButtons.Instance.skill1Index, "Healing Circle (" + Options.instance.skill1Key + ") \n \nThe Medic places a healing circle\nat the target location that heals\nfriendly units in the area\n \nCooldown 40s", "scalesHeal");
				// RemoveAllListeners leaves the slot with only this Skill1Pressed handler, even if
				// skill1Index matches a slot that SetDefaultUnitActions wired just before.
				HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.skill1Index].onClick.RemoveAllListeners();
				HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.skill1Index].onClick.AddListener(delegate
				{
					SkillButtons.Skill1Pressed();
				});
				return;
			case UnitTypes.Legionnaire:
				SetDefaultUnitActions(unit);
				SetButtonInfo(SkillButtons.Instance.passiveIndex, "Improved Metabolism <color=#36c12a>(Passive)</color> \n \nThe Legionnaire recovers health when out of combat", "scalesCommandLegionnaire");
				HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.passiveIndex].interactable = false;
				return;
			case UnitTypes.HiveQueen:
				SetDefaultUnitActions(unit);
				// The Queen fills three skill slots and the passive slot; each skill slot is
				// cleared before its handler is attached.
				SetButtonInfo(SkillButtons.Instance.skill1Index, "Call Worker (" + Options.instance.skill1Key + ") \n \nThe Queen calls a worker to emerge \nfrom the target location\n \nCooldown 5 min", "scalesCommandMiner");
				HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.skill1Index].onClick.RemoveAllListeners();
				HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.skill1Index].onClick.AddListener(delegate
				{
					SkillButtons.Skill1Pressed();
				});
				SetButtonInfo(SkillButtons.Instance.skill2Index, "Produce Legionnaires (" + Options.instance.skill2Key + ") Cost: 50 <sprite=1> \n \nThe Queen lays eggs at the target location \nAfter a short period of time they \nwill hatch into a squad of Legionnaires \n\nCooldown 3 min", "scalesCommandLegionnaire");
				// The button is made non-interactable, with no listener, only when squads plus
				// queued squads reach 40 and skill2Ready is true. In every other case the
				// Skill2Pressed listener is attached. Example: 38 squads plus 2 queued gives 40,
				// so with skill2Ready true the button shows but is disabled; with skill2Ready
				// false it stays clickable. Counts are read from players[0].
				if (GameData.players[0].GetUnitGroups(UnitGroupTypes.LegionnaireSquad).Count + GameData.players[0].unitQueue[(int)UnitGroupTypes.LegionnaireSquad] >= 40 && SkillButtons.uSkills.skill2Ready)
				{
					HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.skill2Index].interactable = false;
				}
				else
				{
					HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.skill2Index].onClick.RemoveAllListeners();
					HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.skill2Index].onClick.AddListener(delegate
					{
						SkillButtons.Skill2Pressed();
					});
				}
				SetButtonInfo(SkillButtons.Instance.skill3Index, "Produce Hunters (" + Options.instance.skill3Key + ") Cost: 50 <sprite=1> \n \nThe Queen lays eggs at the target location \nAfter a short period of time they \nwill hatch into a squad of Hunters \n\nCooldown 3 min", "scalesCommandHunter");
				// Same rule for hunters with a limit of 65. For example, 60 squads plus 4 queued
				// is 64, so the listener is still attached whatever skill2Ready says.
				if (GameData.players[0].GetUnitGroups(UnitGroupTypes.HunterSquad).Count + GameData.players[0].unitQueue[(int)UnitGroupTypes.HunterSquad] >= 65 && SkillButtons.uSkills.skill3Ready)
				{
					HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.skill3Index].interactable = false;
				}
				else
				{
					HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.skill3Index].onClick.RemoveAllListeners();
					HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.skill3Index].onClick.AddListener(delegate
					{
						SkillButtons.Skill3Pressed();
					});
				}
				SetButtonInfo(SkillButtons.Instance.passiveIndex, "Presence of the Queen <color=#36c12a>(Passive)</color> \n \nEmpowers nearby allies granting \nthem <color=#36c12a>+1</color> to attack and defense", "scalesCommandHiveQueen");
				HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.passiveIndex].interactable = false;
				return;
			case UnitTypes.Rhino:
				SetDefaultUnitActions(unit);
				SetButtonInfo(SkillButtons.Instance.skill1Index, "Taunt (" + Options.instance.skill1Key + ") \n \nThe Rhino taunts nearby enemies \ncausing them to attack him for 5 seconds\n\nGrants bonus Defense per Taunted enemy \nfor the duration\n \nCooldown 30s", "scalesTaunt");
				HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.skill1Index].onClick.RemoveAllListeners();
				HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.skill1Index].onClick.AddListener(delegate
				{
					SkillButtons.Skill1Pressed();
				});
				return;
			case UnitTypes.Wasp:
				SetDefaultUnitActions(unit);
				// Air Dive appears only once diveGot is set. Without it the skill1 slot stays
				// hidden and unwired from DisableAllButtons.
				if (UpgradeButtons.Instance.diveGot)
				{
					SetButtonInfo(SkillButtons.Instance.skill1Index, "Air Dive (" + Options.instance.skill1Key + ") \n \nThe Wasp takes to the skies \nand lands at the target location\ndealing area damage\n \nCooldown 25s", "scalesDivePressed");
					HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.skill1Index].onClick.RemoveAllListeners();
					HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.skill1Index].onClick.AddListener(delegate
					{
						SkillButtons.Skill1Pressed();
					});
				}
				SetButtonInfo(SkillButtons.Instance.passiveIndex, "Poison Sting <color=#36c12a>(Passive)</color> \n \nEach hit poisons the enemy \ndealing damage over time \nStacks up to 5 times", "scalesCommandWasp+");
				HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.passiveIndex].interactable = false;
				return;
			case UnitTypes.Avatar:
				SetDefaultUnitActions(unit);
				SetButtonInfo(SkillButtons.Instance.skill1Index, "Chain Bolt (" + Options.instance.skill1Key + ") \n \nThe Avatar hurls a bolt at the target enemy \ndealing damage and chaining to other nearby enemies\n\nChains up to 10 times\n \nCooldown 1 min", "scalesAvatarBolt");
				HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.skill1Index].onClick.RemoveAllListeners();
				HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.skill1Index].onClick.AddListener(delegate
				{
					SkillButtons.Skill1Pressed();
				});
				// Without ressGot the skill2 slot ends up hidden and has no listener, so only
				// Chain Bolt and the passive follow the default actions.
				if (UpgradeButtons.Instance.ressGot)
				{
					SetButtonInfo(SkillButtons.Instance.skill2Index, "Regenerate (" + Options.instance.skill2Key + ") \n \nThe Avatar is able to regenerate squads at the \ntarget location to their full capacity\n \nCooldown 6 min", "scalesRess");
					HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.skill2Index].onClick.RemoveAllListeners();
					HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.skill2Index].onClick.AddListener(delegate
					{
						SkillButtons.Skill2Pressed();
					});
				}
				else
				{
					HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.skill2Index].gameObject.SetActive(value: false);
				}
				SetButtonInfo(SkillButtons.Instance.passiveIndex, "Crush <color=#36c12a>(Passive)</color> \n \nThe Avatar has a 33% chance to crush \nenemies with his claw and inflict bonus damage", "scalesAvatarClaw");
				HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.passiveIndex].interactable = false;
				return;
			case UnitTypes.Behemoth:
				SetDefaultUnitActions(unit);
				// The tooltip and icon are the same whichever attack mode is active. The slot just
				// forwards each press to Skill1Pressed.
				SetButtonInfo(SkillButtons.Instance.skill1Index, "Switch to melee mode (" + Options.instance.skill1Key + ") \n Toggle ability \n \nForces the behemoth to use melee attacks instead of it's nestlings.", "scalesDive");
				HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.skill1Index].onClick.RemoveAllListeners();
				HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.skill1Index].onClick.AddListener(delegate
				{
					SkillButtons.Skill1Pressed();
				});
				// Nestling production is always wired. No count or resource check happens here,
				// unlike the Queen's squad limits.
				SetButtonInfo(SkillButtons.Instance.skill2Index, "Produce Nestling (" + Options.instance.skill2Key + ") \n Cost: 10 <sprite=1> \n \nCreates a nestling on the behemoth's back, up to a maximum of 6.", "scalesCommandLegionnaire");
				HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.skill2Index].onClick.RemoveAllListeners();
				HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.skill2Index].onClick.AddListener(delegate
				{
					SkillButtons.Skill2Pressed();
				});
				return;
			case UnitTypes.Infestor:
				SetDefaultUnitActions(unit);
				// The Infestor's three skills each follow the same clear-then-add pattern, so each
				// slot carries a single handler.
				SetButtonInfo(SkillButtons.Instance.skill1Index, "Plague (" + Options.instance.skill1Key + ") \n \nThe Infestor sets a seed into the lowest health enemy in the area \nCausing Damage over time\nIf target dies when effect is active,\nplaque spreads to nearby units\n \nCooldown 30s", "scalesCommandInfectorSpore");
				HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.skill1Index].onClick.RemoveAllListeners();
				HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.skill1Index].onClick.AddListener(delegate
				{
					SkillButtons.Skill1Pressed();
				});
				SetButtonInfo(SkillButtons.Instance.skill2Index, "Undying (" + Options.instance.skill2Key + ") \n \nThe Infestor lays down a circle \nAllied units in the circle can't die\nBut they can still be damaged\n\nCooldown 30s", "scalesCommandInfectorMist");
				HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.skill2Index].onClick.RemoveAllListeners();
				HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.skill2Index].onClick.AddListener(delegate
				{
					SkillButtons.Skill2Pressed();
				});
				SetButtonInfo(SkillButtons.Instance.skill3Index, "Rage (" + Options.instance.skill3Key + ") \n \nThe Infestor lays down a circle \nAllied units in the circle gain rage\nAffected units deal and recieve 50% more damage\n\nCooldown 30s", "scalesCommandInfectorSpray");
				HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.skill3Index].onClick.RemoveAllListeners();
				HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.skill3Index].onClick.AddListener(delegate
				{
					SkillButtons.Skill3Pressed();
				});
				return;
			// A unit type without a case gets a cleared grid with no default actions, and the
			// building branch is still skipped.
			default:
				return;
			}
		}
		// With no building, or a building owned by another player, the grid stays empty.
		if (!(building != null) || building.Player != 0)
		{
			return;
		}
		// Slot 19 holds Destroy Building here and Retreat to Hive for units. The two never
		// collide, because the unit branch always returns first.
		SetButtonInfo(19, "Destroy Building\n\nDestroys selected building", "scalesCommandDestroyBuilding");
		HUDManager.Instance.ButtonGridButtons[19].onClick.AddListener(delegate
		{
			BuildingSkills.DestroyBuilding();
		});
		// Unit production and upgrade buttons are filled by BuildingSkills and UpgradeButtons into
		// the same grid, after the destroy slot is set.
		if (building.CanSpawnUnits())
		{
			BuildingSkills.SetBuildableUnits();
		}
		if (building.hasUpgrades)
		{
			UpgradeButtons.Instance.SetUpgrades(true);
		}
		// Only the Hive adds a display-only passive entry; other building types keep just the
		// slots set above.
		switch (building.BuildingType)
		{
		case BuildingTypes.Hive:
			SetButtonInfo(SkillButtons.Instance.passiveIndex, "Heals and resurrects nearby units.\nResurrecting costs 5 <sprite=1>", "scalesCommandBHive");
			HUDManager.Instance.ButtonGridButtons[SkillButtons.Instance.passiveIndex].interactable = false;
			break;
		}
	}

	/// <summary>
	/// Shows one slot, makes it clickable, and sets its tooltip and icon. It never touches onClick,
	/// so callers attach handlers afterwards. Callers that want a display-only slot must set
	/// interactable to false after this call.
	/// </summary>
	public static void SetButtonInfo(int buttonIndex, string tooltipMessage, string buttonIconName)
	{
		HUDManager.Instance.ButtonGridButtons[buttonIndex].gameObject.SetActive(value: true);
		HUDManager.Instance.ButtonGridButtons[buttonIndex].interactable = true;
		HUDManager.Instance.ButtonGridButtonsTooltips[buttonIndex].tooltipMessage = tooltipMessage;
		HUDManager.Instance.ButtonGridButtonsIcons[buttonIndex].gameObject.SetActive(value: true);
		Sprite image = IconPictureReferenceBank.Instance.GetImage(buttonIconName);
		HUDManager.Instance.ButtonGridButtonsIcons[buttonIndex].sprite = image;
		// An unknown or null icon name yields a null sprite, and alpha 0 stops the Image from
		// drawing a solid block. A found sprite is reset to opaque white, so a transparent color
		// from an earlier use of the slot does not carry over.
		if (image == null)
		{
			HUDManager.Instance.ButtonGridButtonsIcons[buttonIndex].color = new Color(0f, 0f, 0f, 0f);
		}
		else
		{
			HUDManager.Instance.ButtonGridButtonsIcons[buttonIndex].color = new Color(1f, 1f, 1f, 1f);
		}
	}

	/// <summary>
	/// Removes every click listener and hides every button and icon. Tooltips, sprites and
	/// interactable flags are left as they were; SetButtonInfo resets them when a slot is reused.
	/// </summary>
	public static void DisableAllButtons()
	{
		List<Button> buttonGridButtons = HUDManager.Instance.ButtonGridButtons;
		foreach (Button button in buttonGridButtons)
		{
			button.onClick.RemoveAllListeners();
			button.gameObject.SetActive(value: false);
		}
		List<Image> buttonGridButtonsIcons = HUDManager.Instance.ButtonGridButtonsIcons;
		foreach (Image image in buttonGridButtonsIcons)
		{
			image.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Units owned by another player get no common commands, so their grid shows only the
	/// type-specific slots set after this call.
	/// </summary>
	private static void SetDefaultUnitActions(HiveObject unit)
	{
		if (unit.Player != 0)
		{
			return;
		}
		// The common commands always use slots 0, 1, 2 and 19, so unit-specific skills have to
		// avoid these indices or overwrite them.
		SetButtonInfo(0, "Attack Move (" + Options.instance.attackMoveKey + ") \n\nMove to a location while attacking any hostile units on the way", "scalesCommandAMove");
		HUDManager.Instance.ButtonGridButtons[0].onClick.AddListener(delegate
		{
			SkillButtons.AttackMove();
		});
		SetButtonInfo(1, "Stop (" + Options.instance.stopKey + ") \n \nOrders selected units to stop", "scalesCommandStop");
		HUDManager.Instance.ButtonGridButtons[1].onClick.AddListener(delegate
		{
			SkillButtons.Stop();
		});
		SetButtonInfo(2, "Hold (" + Options.instance.holdKey + ") \n\nSelected unit will hold ground and not attack", "scalesCommandHold");
		HUDManager.Instance.ButtonGridButtons[2].onClick.AddListener(delegate
		{
			SkillButtons.Hold();
		});
		SetButtonInfo(19, "Retreat to Hive (" + Options.instance.retreatKey + ") \n\nRetreat to the closest Hive to heal with increased movement speed", "scalesCommandGather");
		HUDManager.Instance.ButtonGridButtons[19].onClick.AddListener(delegate
		{
			SkillButtons.BackToHive();
		});
	}

	/// <summary>
	/// This does not clear the grid itself and relies on slots being cleared beforehand. Otherwise
	/// earlier listeners on slots 0–3, 5, 6 and 15 would stay attached alongside these.
	/// </summary>
	public static void SetBuildMenu()
	{
		Transform hiveBuildingPrefab = HUDManager.Instance.HiveBuildingPrefab;
		// Costs are read from the prefab's Building component at call time, so the tooltip follows
		// any change to CostInMinerals.
		SetButtonInfo(0, "Hive \n\nPrimary Structure \nUsed to spawn Workers and receive gathered resources.\nCan heal friendly units.\n\n" + hiveBuildingPrefab.GetComponent<Building>().CostInMinerals + "<sprite=2>", "scalesCommandBHive");
		HUDManager.Instance.ButtonGridButtons[0].onClick.AddListener(delegate
		{
			BuildButtons.BuildHive();
		});
		Transform barracksBuildingPrefab = HUDManager.Instance.BarracksBuildingPrefab;
		SetButtonInfo(1, "Barracks \n \nUsed to spawn light infantry  \n \n" + barracksBuildingPrefab.GetComponent<Building>().CostInMinerals + "<sprite=2>", "scalesCommandBBarracks");
		HUDManager.Instance.ButtonGridButtons[1].onClick.AddListener(delegate
		{
			BuildButtons.BuildBarracks();
		});
		Transform workerdenBuildingPrefab = HUDManager.Instance.WorkerdenBuildingPrefab;
		SetButtonInfo(2, "Worker Den \n\nCan be used to store resources. \nUsed to upgrade units and buildings.\n\n" + workerdenBuildingPrefab.GetComponent<Building>().CostInMinerals + "<sprite=2>", "scalesCommandBWorkerDen");
		HUDManager.Instance.ButtonGridButtons[2].onClick.AddListener(delegate
		{
			BuildButtons.BuildWorkerden();
		});
		Transform turretBuildingPrefab = HUDManager.Instance.TurretBuildingPrefab;
		SetButtonInfo(3, "Turret \n\nDefensive Structure \nAttacks nearby enemies with a ranged attack \n\n" + turretBuildingPrefab.GetComponent<Building>().CostInMinerals + "<sprite=2>", "scalesCommandCannon");
		HUDManager.Instance.ButtonGridButtons[3].onClick.AddListener(delegate
		{
			BuildButtons.BuildTurret();
		});
		// Only the first entry of BurrowBuildingPrefab supplies the cost shown. Slot 4 is skipped
		// and stays as the caller left it.
		Transform burrowBuildingPrefab = HUDManager.Instance.BurrowBuildingPrefab[0];
		SetButtonInfo(5, "Burrow \n\nHouses 35 insectoids\n\n" + burrowBuildingPrefab.GetComponent<Building>().CostInMinerals + "<sprite=2>", "scalesCommandBuildBurrow");
		HUDManager.Instance.ButtonGridButtons[5].onClick.AddListener(delegate
		{
			BuildButtons.BuildBurrow();
		});
		Transform springBuildingPrefab = HUDManager.Instance.SpringBuildingPrefab;
		SetButtonInfo(6, "Spring \n\nUsed to spawn Medics \n\n" + springBuildingPrefab.GetComponent<Building>().CostInMinerals + "<sprite=2>", "scalesHeal");
		HUDManager.Instance.ButtonGridButtons[6].onClick.AddListener(delegate
		{
			BuildButtons.BuildSpring();
		});
		SetButtonInfo(15, "Close build menu (" + Options.instance.buildKey + ") \n \nCloses menu with buildings", "scalesCommandBuild");
		HUDManager.Instance.ButtonGridButtons[15].onClick.AddListener(delegate
		{
			SkillButtons.CancelBuild();
		});
	}

	/// <summary>
	/// Returns the group at mainSelectionIndex, falling back to index 0 when the index is past the
	/// end. For example, index 3 with 2 groups returns the first group. Returns null when no group
	/// is selected.
	/// </summary>
	private static UnitGroup GetUnitGroup()
	{
		List<UnitGroup> list = UnitSelection.selectedGroups;
		int index = UnitSelection.mainSelectionIndex;
		if (list.Count > 0)
		{
			if (index >= list.Count)
			{
				index = 0;
			}
			return list[index];
		}
		return null;
	}

	/// <summary>
	/// Returns the first entry in UnitSelection.Buildings that is a Building with Selected set, or
	/// null.
	/// </summary>
	private static Building GetBuilding()
	{
		foreach (HiveObject hiveObject in UnitSelection.Buildings)
		{
			Building building = hiveObject as Building;
			if (building != null && building.Selected)
			{
				return building;
			}
		}
		return null;
	}
}
