/*
 * Manages a squad of Unit instances created from the template list GroupUnits and acts as the
 * single handle through which the rest of the game orders, selects and inspects them. Start spawns
 * the templates in a formation, registers the group with its player and sets up equipment upgrades
 * and a health bar. Each frame, Update keeps the group's transform on its units and tears the
 * group down once every unit has died. It also issues waypoint patrols after idling, raises the
 * off-screen battle alert, toggles the health bar and restores a saved gather order. Order methods
 * fan out a task to each suitable non-frozen unit, while equipment and upgrades act only on the
 * first unit.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UnitGroup : HiveObject
{
	/// <summary>
	/// Templates passed to Instantiate in Start; their count sets the formation, groupCapacity and
	/// the slot count MaxLife pads to.
	/// </summary>
	[SerializeField]
	private List<Unit> GroupUnits = new List<Unit>();
	/// <summary>
	/// Live spawned instances. Entries can be null once a unit object is destroyed, which is why
	/// several readers below skip null entries.
	/// </summary>
	private List<Unit> _units = new List<Unit>();
	public int maxAmount = 5;
	public float ConstructionTime = 3;
	public int CostInMinerals;
	public int CostInFood = 5;
	public int PopulationAmount = 1;
	public UnitGroupTypes UnitGroupType;
	/// <summary>
	/// Six slots fixed by item type, as EquipItem maps them: 0 shield, 1 armor, 2 accessory, 3
	/// weapon, 4 helmet, 5 amulet.
	/// </summary>
	public ItemStats[] equips = new ItemStats[6];
	public int CurrentLevel = 1;
	public int LevelExpRequirement = 500;
	public int ExpAmount;
	public float LvmaxLife = 5f;
	public float LvDamage = 0.5f;
	public Waypoints waypoints;
	private AdvisorAudio advisor;
	/// <summary>
	/// Zero means no idle timer is running; otherwise it is the Time.time after which
	/// DoWaypointsWhenNothingToDo issues a waypoint task.
	/// </summary>
	private float allUnitsFreeEndTime;
	/// <summary>
	/// Set at the end of Start; blocks a second Start and makes Update do nothing until setup has
	/// finished.
	/// </summary>
	[System.NonSerialized, HideInInspector]
	public bool started = false;
	public GroupTasks currentGroupTask;
	public HealthBarGUI healthBar;
	public bool neutral = false;
	public int buildOnLevel = 0;
	public bool isPreloadedGroup = false;
	public bool activateInHard = false;
	[HideInInspector]
	public List<TaskPathfindingDetails> taskPathfindingDetails = new List<TaskPathfindingDetails>();

	private Vector3 lastPosition;

	public bool dontDecreasePopulation = false;
	public bool hideUnitOnSpawn = false;
	/// <summary>
	/// Saved HP per template index; a missing, zero or negative entry makes InstantiateUnit skip
	/// that unit as dead.
	/// </summary>
	public float[] loadedHpValues;
	[NonSerialized, HideInInspector]
	public Vector3 loadedResourceGatherTask = Vector3.zero;

	public List<Unit> Units
	{
		get { return this._units; }
	}

	public int UnitCount
	{
		get { return this._units.Count; }
	}

	public int groupCapacity
	{
		get
		{
			return this.GroupUnits.Count;
		}
	}

	/// <summary>
	/// Reads the first live unit, so it needs at least one entry in _units or the list indexer
	/// throws.
	/// </summary>
	public int MaxLevel
	{
		get { return LevelupManager.Instance.GetMaxLevel(_units[0]); }
	}

	public bool InBattle
	{
		get
		{
			for (int i = 0; i < _units.Count; i++)
			{
				if (_units[i].InBattle)
				{
					return true;
				}
			}

			return false;
		}
	}

	public bool onScreen
	{
		get
		{
			for (int i = 0; i < _units.Count; i++)
			{
				if (_units[i].onScreen)
				{
					return true;
				}
			}

			return false;
		}
	}

	private bool lastInBattle = false;

	/// <summary>
	/// Returns the opponent of the first unit that is in battle and knows its opponent, or null.
	/// </summary>
	public UnitGroup InBattleWith
	{
		get
		{
			for (int i = 0; i < _units.Count; i++)
			{
				Unit unit = _units[i];
				if (unit.InBattle && unit.InBattleWith != null)
				{
					return unit.InBattleWith;
				}
			}

			return null;
		}
	}

	/// <summary>
	/// Sums maxLife of non-null live units, then counts each remaining template slot at template
	/// 0's maxLife. Example: 5 templates, 3 live units with maxLife 10 and template maxLife 10
	/// gives 30 + 2 × 10 = 50. If _units outgrows the templates, left goes negative and no padding
	/// is added.
	/// </summary>
	public float MaxLife
	{
		get
		{
			float result = 0;

			int left = GroupUnits.Count;
			for (int i = 0; i < _units.Count; i++)
			{
				Unit unit = _units[i];
				if (unit != null)
				{
					result += unit.maxLife;
					left--;
				}
			}

			if (GroupUnits.Count > 0)
			{
				Unit unit = GroupUnits[0];
				if (unit != null)
				{
					for (int i = 0; i < left; i++)
					{
						result += unit.maxLife;
					}
				}
			}

			return result;
		}
	}

	/// <summary>
	/// Missing or destroyed units add nothing, so Life / MaxLife falls as units are lost.
	/// </summary>
	public float Life
	{
		get
		{
			float result = 0;
			for (int i = 0; i < _units.Count; i++)
			{
				Unit unit = _units[i];
				if (unit != null)
				{
					result += unit.Life;
				}
			}

			return result;
		}
	}

	public int Food
	{
		get
		{
			int result = 0;
			for (int i = 0; i < _units.Count; i++)
			{
				Unit unit = _units[i];
				if (unit != null)
				{
					result += unit.FoodAmount;
				}
			}

			return result;
		}
	}


	/// <summary>
	/// Runs setup once: formation offsets, player registration, unit spawning, upgrade catch-up,
	/// then the health bar.
	/// </summary>
	public override void Start()
	{
		if (started)
		{
			return;
		}

		// With stored difficulty 0 and activateInHard set, the object is deactivated before any
		// setup, so it never registers with a player or spawns units.
		if (PermanentInfo.instance != null && PermanentInfo.instance.difficulty == 0 && activateInHard)
		{
			this.gameObject.SetActive(false);

			Debug.LogError("To be found out...");

			return;
		}

		base.Start();
		allUnitsFreeEndTime = 0;
		// Offsets are in unit-size steps and are scaled per unit when spawning; sizes 1 to 6 use
		// fixed layouts, larger groups use the grid below.
		List<Vector3> positions = new List<Vector3>();
		if (GroupUnits.Count == 1)
		{
			positions.Add(new Vector3(0, 0, 0));
		}
		else if (GroupUnits.Count == 2)
		{
			positions = GetPositionsFor2();
		}
		else if (GroupUnits.Count == 3)
		{
			positions = GetPositionsFor3();
		}
		else if (GroupUnits.Count == 4)
		{
			positions = GetPositionsFor4();
		}
		else if (GroupUnits.Count == 5)
		{
			positions = GetPositionsFor5();
		}
		else if (GroupUnits.Count == 6)
		{
			positions = GetPositionsFor6();
		}
		else
		{
			// Grid in columns of three along z, with odd rows shifted half a step in x to stagger.
			// Example, 7 units: yOffset = 7/3 ≈ 2.33; index 4 gives x = 1, y = 1, so pos = (1 −
			// 1.17 + 0.75 − 0.5, 0, 1 − 1.5 + 0.5) ≈ (0.08, 0, 0).
			int xGroup = 3;

			float yOffset = (float) GroupUnits.Count / (float) xGroup;


			for (int yIndex = 0; yIndex < GroupUnits.Count; yIndex++)
			{
				int x = yIndex / xGroup;
				int y = yIndex - (x * xGroup);
				
				Vector3 pos = new Vector3(x - (yOffset / 2f) + 0.75f - (y % 2 * 0.5f), 0, y - (xGroup / 2f) + 0.5f);
				positions.Add(pos);
			}
		}

		// A negative Player is mapped to the last entry of GameData.players.
		if (Player < 0)
		{
			Player = GameData.players.Count - 1;
		}

		// Groups flagged dontDecreasePopulation are not registered with their player here.
		if (Player >= 0 && !dontDecreasePopulation)
		{
			GameData.players[Player].AddUnitGroup(this, UnitCountIncreaseReason.Created);
		}

		var advisorObject = GameObject.Find("Advisor");

		if (advisorObject != null)
		{
			advisor = advisorObject.GetComponent<AdvisorAudio>();

		}

		for(int i = 0; i < GroupUnits.Count; i++)
		{
			// Each offset is multiplied by that template's UnitSize and 1.2, so larger units
			// spread further apart.
			InstantiateUnit(i, transform.position + positions[i] * GroupUnits[i].UnitSize * 1.2f);
		}

		// Cleared after spawning so that later InstantiateUnit calls ignore the saved HP values.
		loadedFromSave = false;

		Selected = false;
		started = true;
		
		// Insectoid groups receive the current attack and defense upgrade levels once, through
		// upgradeCatchUp.
		if (faction == Faction.Insectoid)
		{
			upgradeCatchUp(UpgradeButtons.Instance.currentAttackLvl, UpgradeButtons.Instance.currentDefenseLvl);
		}

		// A health bar is only created when the HealthBars singleton exists; Update and OnDestroy
		// both check for a null healthBar.
		if (HealthBars.Instance != null)
		{
			healthBar = gameObject.AddComponent<HealthBarGUI>();
			healthBar.Initialize(this);
		}
	}

	/// <summary>
	/// Spawns template index at position and attaches it to this group. While loading, it returns
	/// null for units saved as dead, so callers must accept null. AddUnit runs before level-ups so
	/// the unit already knows its group and player.
	/// </summary>
	public Unit InstantiateUnit(int index, Vector3 position)
	{
		if (loadedFromSave)
		{
			if (loadedHpValues.Length <= index || Mathf.Approximately(loadedHpValues[index], 0) || loadedHpValues[index] < 0)
			{
				//dead one
				return null;
			}
		}

		var unit = Instantiate<Unit>(GroupUnits[index], position, Quaternion.identity);
		unit.transform.position = position;
		unit.createdByScript = true;
		
		AddUnit(unit);
		if (CurrentLevel > 1)
		{
			// Levels the new unit up one step at a time to the group level, granting each level's
			// gains in turn.
			while (unit.CurrentLevel < CurrentLevel)
			{
				unit.CurrentLevel++;
				LevelupManager.Instance.GrantLevelUp(unit);
			}

			// Saved HP is applied after the level-ups so their stat changes cannot overwrite it.
			if (loadedFromSave)
			{
				unit.Life = loadedHpValues[index];
			}
		}
		else if (loadedFromSave)
		{
			unit.Life = loadedHpValues[index];
		}

		if (hideUnitOnSpawn)
		{
			unit.gameObject.SetActive(false);

		}

		if (loadedFromSave)
		{
			unit.partOfControlGroup = partOfControlGroup;
		}

		return unit;

	}

	/// <summary>
	/// Waits 0.5 s and then moves only if the group has no tasks by then, so orders given meanwhile
	/// take precedence.
	/// </summary>
	public void MoveToPositionAfterInit(Vector3 pos)
	{
		StartCoroutine(DoMoveToPositionAfterInit(pos));
	}

	IEnumerator DoMoveToPositionAfterInit(Vector3 pos)
	{
		yield return new WaitForSeconds(0.5f);
		if(!HasTasks())
		{
			AddMoveTask(pos, false);
		}
	}

	/// <summary>
	/// Offsets are half-unit steps on the x/z plane; Start scales them by unit size.
	/// </summary>
	static List<Vector3> GetPositionsFor2()
	{
		var result = new List<Vector3>();

		result.Add(Vector3.right * 0.5f);
		result.Add(Vector3.left * 0.5f);

		return result;
	}

	static List<Vector3> GetPositionsFor3()
	{
		var result = new List<Vector3>();

		result.Add(Vector3.back * 0.5f + Vector3.right * 0.5f);
		result.Add(Vector3.back * 0.5f + Vector3.left * 0.5f);
		result.Add(Vector3.forward * 0.5f);

		return result;
	}

	static List<Vector3> GetPositionsFor4()
	{
		var result = new List<Vector3>();

		result.Add(Vector3.back * 0.5f + Vector3.right * 0.5f);
		result.Add(Vector3.back * 0.5f + Vector3.left * 0.5f);
		result.Add(Vector3.forward * 0.5f + Vector3.right * 0.5f);
		result.Add(Vector3.forward * 0.5f + Vector3.left * 0.5f);

		return result;
	}
	static List<Vector3> GetPositionsFor5()
	{
		var result = new List<Vector3>();

		result.Add(Vector3.back * 0.5f + Vector3.right * 0.5f);
		result.Add(Vector3.back * 0.5f + Vector3.left * 0.5f);
		result.Add(Vector3.forward * 0.5f + Vector3.right * 0.5f);
		result.Add(Vector3.forward * 0.5f + Vector3.left * 0.5f);
		result.Add(Vector3.forward * 1f);

		return result;
	}
	static List<Vector3> GetPositionsFor6()
	{
		var result = new List<Vector3>();

		result.Add(Vector3.back * 1f);
		result.Add(Vector3.back * 0.5f + Vector3.right * 0.5f);
		result.Add(Vector3.back * 0.5f + Vector3.left * 0.5f);
		result.Add(Vector3.forward * 0.5f + Vector3.right * 0.5f);
		result.Add(Vector3.forward * 0.5f + Vector3.left * 0.5f);
		result.Add(Vector3.forward * 1f);

		return result;
	}

	/// <summary>
	/// Puts item in its type's slot and returns the item it replaced, or null. Unknown types change
	/// no slot, but stats are still recomputed.
	/// </summary>
	public ItemStats EquipItem(ItemStats item)
	{
		ItemStats toReturn = null;

		switch (item.itemType)
		{
			case ItemType.Shield:

				toReturn = equips[0];
				equips[0] = item;
				break;

			case ItemType.Armor:

				toReturn = equips[1];
				equips[1] = item;

				break;

			case ItemType.Accessory:

				toReturn = equips[2];
				equips[2] = item;

				break;

			case ItemType.Weapon:

				toReturn = equips[3];
				equips[3] = item;

				break;
			case ItemType.Helmet:
				toReturn = equips[4];
				equips[4] = item;

				break;

			case ItemType.Amulet:
				toReturn = equips[5];
				equips[5] = item;

				break;
			default:
				break;
		}

		EquipmentChange(equips);
		return toReturn;
	}

	/// <summary>
	/// slot must be 0–5; stats are recomputed straight away.
	/// </summary>
	public void UnequipItem(int slot)
	{
		equips[slot] = null;
		EquipmentChange(equips);
	}

	/// <summary>
	/// Clears the slot for the item's type without calling EquipmentChange, so unit stats are left
	/// as they were.
	/// </summary>
	public void UnequipItemByType(ItemStats item)
	{
		switch (item.itemType)
		{
			case ItemType.Shield:

				equips[0] = null;
				break;

			case ItemType.Armor:

				equips[1] = null;
				break;

			case ItemType.Accessory:

				equips[2] = null;
				break;

			case ItemType.Weapon:

				equips[3] = null;
				break;
			case ItemType.Helmet:
				equips[4] = null;
				break;

			case ItemType.Amulet:
				equips[5] = null;
				break;
			default:
				break;
		}

	}

	
	/// <summary>
	/// Rebuilds the first unit's stats from its defaults plus the sum of every non-null item, so
	/// repeated calls never stack. Upgrade levels are re-added from UpgradeButtons. Example:
	/// defaultDamage 4, weapon attackplus 3 and attack level 2 give Damage 9. Damage and defense
	/// are clamped at 0, and Life is capped to the new maxLife.
	/// </summary>
	public void EquipmentChange(ItemStats[] items)
	{
		float additionalHP = 0;
		float additionalDmg = 0;
		float additionalDef = 0;

		int dodgeChance = 0;
		int blockAmount = 0;
		int critChance = 0;
		int poisonChance = 0;
		int maimChance = 0;
		int lifeLeech = 0;
		
		int armorPierce = 0;
		int thornsAmount = 0;


		foreach (ItemStats item in items)
		{
			if (item != null)
			{
				additionalHP += item.hpplus;
				additionalDmg += item.attackplus;
				additionalDef += item.defplus;
				dodgeChance += item.dodgeChance;
				blockAmount += item.blockAmount;
				critChance += item.critChance;
				poisonChance += item.poisonChance;
				maimChance += item.maimChance;
				lifeLeech += item.lifeLeech;
				armorPierce += item.armorPierce;
				thornsAmount += item.thornsAmount;
			}
		}
		
		_units[0].maxLife = _units[0].defaultLife + additionalHP;
		_units[0].Damage = _units[0].defaultDamage + additionalDmg + UpgradeButtons.Instance.currentAttackLvl;
		if (_units[0].Damage < 0)
		{
			_units[0].Damage = 0;
		}
		_units[0].defense = _units[0].defaultDefense + additionalDef + UpgradeButtons.Instance.currentDefenseLvl;
		if (_units[0].defense < 0)
		{
			_units[0].defense = 0;
		}
		if (_units[0].Life > _units[0].maxLife)
		{
			_units[0].Life = _units[0].maxLife;
		}

		// These chance stats come from the items alone, while armorPierce also keeps the unit's
		// defaultPierce.
		_units[0].dodgeChance = dodgeChance;
		_units[0].blockAmount = blockAmount;
		_units[0].critChance = critChance;
		_units[0].poisonChance = poisonChance;
		_units[0].maimChance = maimChance;
		_units[0].lifeLeech = lifeLeech;
		_units[0].armorPierce = _units[0].defaultPierce + armorPierce;
		_units[0].thornsAmount = thornsAmount;
		HUDManager.Instance.UpdateItems();
	}
	//Stats
	public void upgradeUnit(string stat)
	{
		switch(stat)
		{
			case "attack":
				_units[0].Damage++;
				return;
			case "defense":
				_units[0].defense++;
				return;
		}
	}

	public void upgradeCatchUp(int atk, int def)
	{
		// The caughtUp flag on the unit ensures the upgrade levels are added at most once per
		// unit.
		if (!_units[0].caughtUp)
		{
			Debug.Log(_units[0].defense);
			_units[0].Damage += atk;
			_units[0].defense += def;
			_units[0].caughtUp = true;
		}
	}

	/// <summary>
	/// Issues a waypoint task only after the whole group has stayed free for more than 5 seconds
	/// without a break. Example: free at t = 10 sets the end time to 15; at t = 15.1 the task is
	/// issued and the timer resets. Any frozen or busy unit resets the timer to 0.
	/// </summary>
	private void DoWaypointsWhenNothingToDo()
	{
		bool isEmpty = true;
		for (int i = 0; i < _units.Count; i++)
		{
			Unit unit = _units[i];
			if (unit.Frozen || unit.HasTasks())
			{
				isEmpty = false;
				break;
			}
		}

		if (isEmpty)
		{
			currentGroupTask = GroupTasks.Null;
			if (allUnitsFreeEndTime != 0f && Time.time > allUnitsFreeEndTime)
			{
				allUnitsFreeEndTime = 0;
				AddWaypointTask();
			}
			else if (allUnitsFreeEndTime == 0f)
			{
				allUnitsFreeEndTime = Time.time + 5f;
			}
		}
		else
		{
			allUnitsFreeEndTime = 0;
		}
	}

	/// <summary>
	/// Acts on the group passed in, which need not be this one. The achievement call fires at level
	/// 5 and above, and the effect object is destroyed after 5 s.
	/// </summary>
	public void LevelUp(UnitGroup group, bool showEffect)
	{
		group.CurrentLevel += 1;
		if (SteamManager.Initialized && SteamStatsAndAchievements.instance != null && group.CurrentLevel >= 5)
		{
			SteamStatsAndAchievements.instance.LevelDone();
		}
		if (showEffect)
		{
			Destroy(Instantiate(UnitSelection.Instance.levelUpEffect, group.Units[0].transform.position, UnitSelection.Instance.levelUpEffect.rotation).gameObject, 5f);
		}

		foreach (var unit in group.Units)
		{
			unit.CurrentLevel++;
			Debug.Log("here");
			LevelupManager.Instance.GrantLevelUp(unit);
		}
	}

	/// <summary>
	/// True when at least one non-null unit has fogOfWardisabled false.
	/// </summary>
	public bool CheckIfAnyIsVisible()
	{
		for (int i = 0; i < _units.Count; i++)
		{
			Unit unit = _units[i];

			if (unit != null && unit.fogOfWardisabled == false)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Null entries are ignored and Tentacle units always count as alive, so a group with a
	/// Tentacle never reports all dead. An empty list reports true.
	/// </summary>
	public bool CheckAllDied()
	{
		for (int i = 0; i < _units.Count; i++)
		{
			Unit unit = _units[i];

			if (unit != null)
			{
				if (unit.Life > 0 || unit.UnitType == UnitTypes.Tentacle)
				{
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// True when every entry is null or the list is empty.
	/// </summary>
	public bool CheckAllDestroyed()
	{
		for (int i = 0; i < _units.Count; i++)
		{
			Unit unit = _units[i];
			if (unit != null)
			{
				return false;
			}
		}

		return true;
	}

	public bool CheckIfSaveable()
	{
		for (int i = 0; i < _units.Count; i++)
		{
			Unit unit = _units[i];

			if (unit != null && unit.saveable == false)
			{
				return false;
			}
		}

		return true;
	}

	public bool CheckIfActive()
	{
		for (int i = 0; i < _units.Count; i++)
		{
			Unit unit = _units[i];

			if (unit != null && unit.gameObject.activeInHierarchy)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Counts only units with Life above 0. When none has tasks it also resets currentGroupTask to
	/// Null as a side effect.
	/// </summary>
	public bool HasTasks()
	{

		for (int i = 0; i < _units.Count; i++)
		{
			Unit unit = _units[i];
			if (unit.Life > 0 && unit.HasTasks())
			{
				return true;
			}
		}

		currentGroupTask = GroupTasks.Null;

		return false;
	}

	/// <summary>
	/// Per frame, in this order: follow the units, handle death, idle waypoints, battle alert,
	/// health bar, saved gather restore.
	/// </summary>
	void Update()
	{
		if (!started)
		{
			return;
		}

		// A single unit is followed directly; otherwise the group sits at the average position of
		// its live units.
		if (_units.Count == 1 && _units[0] != null)
		{
			transform.position = _units[0].Position;
		}
		else
		{
			transform.position = GetCenterOfGroupUnits();
		}

		// Death cleanup returns equipment, refunds population unless the group is a salvage unit
		// or flagged dontDecreasePopulation, and unregisters the group.
		if (CheckAllDied())
		{
			DropItems();
			Debug.Log("DESTROYING unit group because it has no units " + Player);
			if (Player >= 0)
			{
				if (!dontDecreasePopulation)
				{
					if (UnitGroupType != UnitGroupTypes.Salvage_unit)
					{
						GameData.players[Player].population -= PopulationAmount;
					}
				}
				GameData.players[Player].RemoveUnitGroup(this, UnitCountDecreaseReason.Destroyed);
			}

			// A Turtle group whose unit objects still exist moves them to its own parent and
			// deactivates itself instead of being destroyed, so those objects outlive the group.
			if (UnitGroupType != UnitGroupTypes.Turtle || CheckAllDestroyed())
			{
				Destroy(gameObject);
			}
			else
			{
				foreach (Unit u in _units)
				{
					if (u != null)
					{
						u.transform.parent = transform.parent;
					}
				}

				this.gameObject.SetActive(false);
			}
		}

		if (waypoints != null)
		{
			DoWaypointsWhenNothingToDo();
		}

		bool isCurrentlyInBattle = InBattle;

		// The alert fires only on the frame the group enters battle while off screen, and only for
		// player 0 outside cutscenes.
		if (lastInBattle == false && isCurrentlyInBattle == true && onScreen == false)
		{
			if (Player == 0)
			{
				if (Minimap.Instance != null && !GameData.CutSceneIsPlaying())
				{
					CanvasMinimap.Instance.AddEventMarker(MinimapEventMarkerType.Battle, this.transform.position);

					if (advisor != null)
					{
						advisor.PlayYourForcesAreUnderAttack();
					}
				}
			}
		}

		lastInBattle = isCurrentlyInBattle;

		// The bar is shown while any unit is damaged but alive in battle, selected, or set to
		// always show. During a cutscene the early return also skips the gather restore below.
		if (healthBar != null)
		{
			bool movedBarsActive = false;
			if (GameData.CutSceneIsPlaying())
			{
				healthBar.SetActive(false);
				return;
			}

			foreach (Unit unit2 in _units)
			{
				if (unit2 != null)
				{
					if ((unit2.Life < unit2.maxLife && unit2.Life > 0 && unit2.InBattle) || unit2.Selected || unit2.alwaysShowBars)
					{
						movedBarsActive = true;
						break;
					}
				}
			}


			healthBar.SetActive(movedBarsActive);
			
			if (movedBarsActive)
			{
				healthBar.UpdateHealth();
			}
		}

		// Restores a saved gather order to the nearest spot within 5 units of the saved position
		// that still holds resources. Food spots are checked after minerals against the same
		// closestDist, so food wins only when strictly closer and unoccupied. The saved position
		// is cleared whether or not a spot was found.
		if (!CheckAllDied() && !HasTasks() && loadedResourceGatherTask != Vector3.zero)
		{
			bool isMineral = true;
			int gatherSpot = -1;
			float closestDist = Mathf.Infinity;
			float dist = 0;
			for (int i = 0; i < GameData.Instance.mineralSpots.Count; i++)
			{
				var spot = GameData.Instance.mineralSpots[i];
				if (spot != null)
				{
					dist = Vector3.Distance(spot.position, loadedResourceGatherTask);
				}
				else
				{
					dist = Mathf.Infinity;
				}

				if (dist < closestDist && dist < 5)
				{
					var targetDetails = spot.GetComponent<TargetDetails>();

					if (targetDetails != null)
					{
						if (targetDetails.resourceAmount > 0)
						{
							isMineral = true;
							gatherSpot = i;
							closestDist = dist;
						}
					}
				}
			}

			for (int i = 0; i < GameData.Instance.foodSpots.Count; i++)
			{
				var spot = GameData.Instance.foodSpots[i];

				dist = Vector3.Distance(spot.position, loadedResourceGatherTask);
				if (dist < closestDist && dist < 5)
				{
					var targetDetails = spot.GetComponent<TargetDetails>();
					if (targetDetails != null)
					{
						if (targetDetails.resourceAmount > 0)
						{
							if (targetDetails.unit == null || targetDetails.unit.Life <= 0)
							{
								isMineral = false;
								gatherSpot = i;
								closestDist = dist;
							}
						}
					}
				}
			}

			if (gatherSpot > -1)
			{
				if (isMineral)
				{
					AddGatherMinerals(GameData.Instance.mineralSpots[gatherSpot], UnitSelection.Instance.pileOfMinerals);
				}
				else
				{
					var spot = GameData.Instance.foodSpots[gatherSpot];
					var task = spot.GetComponent<TargetDetails>().task;
					if (task == UnitTasks.GatherMeat)
					{
						AddGatherMeatTask(spot, UnitSelection.Instance.pileOfMeat);
					}
					else
					{
						AddFishTask(spot, UnitSelection.Instance.pileOfFish);
					}
				}
			}

			loadedResourceGatherTask = Vector3.zero;
		}
	}

	/// <summary>
	/// Averages the positions of non-null units with Life above 0 and returns Vector3.zero when
	/// none is alive. lastPosition keeps the last live unit visited.
	/// </summary>
	public Vector3 GetCenterOfGroupUnits()
	{
		Vector3 result = Vector3.zero;
		float unitsAlive = 0;

		for (int i = 0; i < _units.Count; i++)
		{
			Unit unit = _units[i];
			if (unit == null || unit.Life <= 0)
			{
				continue;
			}

			result += unit.Position;
			unitsAlive++;

			lastPosition = unit.Position;
		}

		if (unitsAlive == 0)
		{
			return Vector3.zero;//nulls could happen due to UnitCountDecrease, as control groups would still be using it
		}

		return result / unitsAlive;
	}

	/// <summary>
	/// Returns each equipped item to EquipsInventory and clears its slot, without recomputing
	/// stats.
	/// </summary>
	public void DropItems()
	{
		foreach (ItemStats item in equips)
		{
			if (item != null)
			{
				EquipsInventory.instance.AddItem(item);
				UnequipItemByType(item);
			}
		}
	}

	public Unit GetAliveUnit()
	{
		foreach (Unit unit in _units)
		{
			if (unit.Life > 0)
			{
				return unit;
			}
		}

		return null;
	}

	/// <summary>
	/// Compares squared distances, which keeps the same order as real distances without a square
	/// root; returns null when no unit is alive.
	/// </summary>
	public Unit GetAliveUnitClosestTo(Vector3 position)
	{
		float minSqDist = Mathf.Infinity;
		Unit winningUnit = null;

		foreach (Unit unit in _units)
		{
			if (unit.Life > 0)
			{
				float sqDist = (position - unit.Position).sqrMagnitude;
				if (sqDist < minSqDist)
				{
					minSqDist = sqDist;
					winningUnit = unit;
				}
			}
		}

		return winningUnit;
	}

	/// <summary>
	/// Links the unit back to this group and gives it the group's player.
	/// </summary>
	public void AddUnit(Unit unit)
	{
		this._units.Add(unit);
		unit.Group = this;
		unit.Player = Player;
	}

	public void RemoveUnit(Unit unit)
	{
		this._units.Remove(unit);
		unit.Group = null;
	}

	/// <summary>
	/// Deselects first, while the units are still listed, so they get deselected too.
	/// </summary>
	public void RemoveAll()
	{
		Deselect();
		foreach (Unit unit in _units)
		{
			unit.Group = null;
		}
		_units.Clear();
	}

	public override void Deselect()
	{
		if (Selected)
		{
			Selected = false;
			foreach (Unit unit in _units)
			{
				unit.Deselect();
			}
		}
	}

	/// <summary>
	/// Frozen units are not selected. The Distinct pass keeps the global selection free of
	/// duplicates, even when the group was already selected.
	/// </summary>
	public override void Select()
	{
		if (!Selected)
		{
			Selected = true;
			foreach (Unit unit in _units)
			{
				if (!unit.Frozen)
				{
					UnitSelection.selectedUnits.Add(unit);
					unit.Select();
				}
			}
		}
		UnitSelection.selectedUnits = UnitSelection.selectedUnits.Distinct().ToList();
	}

	public void ClearAllTasks()
	{
		foreach(Unit unit in _units)
		{
			unit.ClearTasks();
		}
	}

	/// <summary>
	/// Picks one task per non-frozen unit: a building attack when building is set, otherwise
	/// ranged, then melee (stationary for Tentacles). Units that can do neither get no task.
	/// </summary>
	public void AddAttackTask(Transform enemy, bool getBack = false, bool building = false)
	{
		currentGroupTask = GroupTasks.Attack;

		foreach (Unit unit in _units)
		{
			if (unit.Frozen)
			{
				continue;
			}

			if (building)
			{
				unit.AddTask(new BuildingAttackTask(unit, enemy));
			}
			else if (unit.CanDoTask(UnitTasks.RangedAttack))
			{
				unit.AddTask(new RangedAttackTask(unit, enemy, getBack));
			}
			else if (unit.CanDoTask(UnitTasks.Attack))
			{
				if (unit.UnitType == UnitTypes.Tentacle)
				{
					unit.AddTask(new StationaryAttackTask(unit, enemy));

				}
				else
				{
					unit.AddTask(new MeleeAttackTask(unit, enemy, getBack));
				}

			}
		}
	}
	public void AddAttackTaskIfPossible(UnitGroup enemy)
	{
		currentGroupTask = GroupTasks.Attack;

		foreach (Unit unit in _units)
		{
			unit.AddAttackTaskIfIdleOrChecking(enemy);
		}
	}

	public void AddWaypointTask()
	{
		if (waypoints == null)
		{
			return;
		}
		foreach (Unit unit in _units)
		{
			if (unit.Frozen)
			{
				continue;
			}

			unit.AddTask(new WaypointTask(unit));
		}
	}

	public void AddMineTask(MineWall wall)
	{
		currentGroupTask = GroupTasks.Mine;

		var dest = wall.transform.position;
		UnitSelection.Instance.CreateClickIndicator(dest);

		foreach (Unit unit in _units)
		{
			if (unit.CanDoTask(UnitTasks.Mine) && unit.Frozen == false)
			{
				unit.AddTask(new MiningTask(unit, dest, wall));
			}
		}

	}

	public void AddFishTask(Transform target, Transform pileOfFish)
	{
		currentGroupTask = GroupTasks.Fishing;

		var dest = target.transform.position;
		UnitSelection.Instance.CreateClickIndicator(dest);

		foreach (Unit unit in _units)
		{
			if (unit.CanDoTask(UnitTasks.Fishing) && unit.Frozen == false)
			{
				unit.AddTask(new ResourceGatherTask(unit, target, pileOfFish, false));
			}
		}
	}

	public void AddGatherMeatTask(Transform target, Transform pileOfMeat)
	{
		currentGroupTask = GroupTasks.GatherMeat;

		var dest = target.transform.position;
		UnitSelection.Instance.CreateClickIndicator(dest);

		foreach (Unit unit in _units)
		{
			if (unit.CanDoTask(UnitTasks.GatherMeat) && unit.Frozen == false)
			{
				unit.AddTask(new ResourceGatherTask(unit, target, pileOfMeat, true));
			}
		}
	}

	public void AddResourcePickUpTask(Transform target)
	{
		var dest = target.transform.position;
		UnitSelection.Instance.CreateClickIndicator(dest);

		foreach (Unit unit in _units)
		{
			if (unit.CanDoTask(UnitTasks.PickUpResources) && unit.Frozen == false)
			{
				unit.AddTask(new ResourcePickUpTask(unit, target));
			}
		}
	}

	/// <summary>
	/// Only the first capable, non-frozen unit gets the build task; the result tells the caller
	/// whether any unit took it.
	/// </summary>
	public bool AddBuildTask(Vector3 position, Building building)
	{
		currentGroupTask = GroupTasks.Build;

		UnitSelection.Instance.CreateClickIndicator(position);
		foreach (Unit unit in _units)
		{
			if (unit.CanDoTask(UnitTasks.Build) && unit.Frozen == false)
			{
				unit.AddTask(new BuildTask(unit, position, building));
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Like AddBuildTask, only the first capable, non-frozen unit gets the task.
	/// </summary>
	public bool AddObstacleClearTask(Transform target)
	{
		UnitSelection.Instance.CreateClickIndicator(target.position);
		foreach (Unit unit in _units)
		{
			if (unit.CanDoTask(UnitTasks.ObstacleClear) && unit.Frozen == false)
			{
				unit.AddTask(new ObstacleClearingTask(unit, target));
				return true;
			}
		}
		return false;
	}

	public void AddHealTask(Transform friend, bool getBack = false)
	{
		currentGroupTask = GroupTasks.Heal;

		foreach (Unit unit in _units)
		{
			if (unit.Frozen == true)
			{
				continue;
			}

			if (unit.CanDoTask(UnitTasks.Heal) && friend != this)
			{
				unit.AddTask(new HealTask(unit, friend, getBack));
			}
		}
	}

	//Move to position
	public void AddMoveTask(Vector3 clickPosition, bool targetCircleOn = false, bool checkForTargets = false)
	{
		if (Controls.shiftkey == false || Player != 0)
		{
			foreach (TaskPathfindingDetails td in taskPathfindingDetails)
			{
				td.stop = true;
			}
			taskPathfindingDetails.Clear();
		}

		currentGroupTask = GroupTasks.Move;
		if (_units.Count == 1)
		{
			Unit unit = _units[0];
			
			if (targetCircleOn)
			{
				UnitSelection.Instance.CreateClickIndicator(clickPosition);
			}

			if (unit.retreating)
			{
				unit.retreating = false;
				unit.Speed = unit.SpeedCopy;
			}

			if (clickPosition != unit.movePos)
			{
				unit.AddTask(new MoveTask(unit, clickPosition, checkForTargets));
			}
		}
		else if (_units.Count > 1)
		{
			if (targetCircleOn)
			{ 
				UnitSelection.Instance.CreateClickIndicator(clickPosition);
			}

			taskPathfindingDetails.Add(new TaskPathfindingDetails());
			TaskPathfindingDetails pathToFind = taskPathfindingDetails[taskPathfindingDetails.Count - 1];

			foreach (Unit unit in _units)
			{
				unit.ResetTask();
				if (unit.retreating)
				{
					unit.retreating = false;
					unit.Speed = unit.SpeedCopy;
				}

				unit.AddTask(new MoveTask(unit, clickPosition, checkForTargets, pathToFind));
			}
		}
	}

	/// <summary>
	/// ORs the task flags of the live units, or of the templates before any unit exists, and
	/// returns true only when every bit of task is present.
	/// </summary>
	public bool CanDoTask(UnitTasks task)
	{
		var totalGroupTask = UnitTasks.Null;
		if (_units.Count > 0)
		{
			foreach (Unit unit in _units)
			{
				totalGroupTask |= unit.GetAllTasks();
			}
		}
		else
		{
			foreach (Unit unit in GroupUnits)
			{
				totalGroupTask |= unit.GetAllTasks();
			}
		}

		return (totalGroupTask & task) == task;
	}

	/// <summary>
	/// Returns the index of the nearest position; ties keep the earlier index and an empty list
	/// gives 0.
	/// </summary>
	private int GetClosestPosition(Vector3 pos, List<Vector3> positions)
	{
		var count = 0;
		int finalIndex = 0;

		float bestDist = float.PositiveInfinity;

		foreach (var position in positions)
		{
			float dist = Vector3.Distance(pos, position);
			if (dist < bestDist)
			{
				finalIndex = count;
				bestDist = dist;
			}
			count++;
		}
		return finalIndex;
	}

	/// <summary>
	/// Orders units by x/z distance from position, farthest first; the &gt;= test sends ties to the
	/// later unit. Example: distances [2, 5, 5] give the order unit 2, unit 1, unit 0.
	/// </summary>
	private List<Unit> SortTheUnitList(Vector3 position)
	{
		var returnValue = new List<Unit>();
		var remainingUnits = new List<Unit>(_units);

		var distList = new List<float>();
		for(int i = 0; i < _units.Count; i++)
		{
			var sortedUnit = _units[i];
			var position1 = sortedUnit.transform.position;
			var dx1 = position1.x - position.x;
			var dy1 = position1.z - position.z;
			distList.Add(Mathf.Sqrt(dx1 * dx1 + dy1 * dy1));
		}

		while (remainingUnits.Count > 0)
		{
			float highestDist = float.NegativeInfinity;
			int highestIndex = 0;

			for (int j = 0; j < remainingUnits.Count; j++)
			{
				if (distList[j] >= highestDist)
				{
					highestDist = distList[j];
					highestIndex = j;
				}
			}

			returnValue.Add(remainingUnits[highestIndex]);
			remainingUnits.RemoveAt(highestIndex);
			distList.RemoveAt(highestIndex);
		}

		return returnValue;
	}

	public void AddGatherMinerals(Transform target, Transform pileOfMinerals)
	{
		currentGroupTask = GroupTasks.GatherMinerals;

		var dest = target.transform.position;
		UnitSelection.Instance.CreateClickIndicator(dest);

		foreach (Unit unit in _units)
		{
			if (unit.CanDoTask(UnitTasks.GatherMinerals) && unit.Frozen == false)
			{
				unit.AddTask(new ResourceGatherTask(unit, target, pileOfMinerals, false));
			}
		}
	}

	/// <summary>
	/// Hides the health bar and removes it from the HealthBars registry so it is no longer kept
	/// there after the group is gone.
	/// </summary>
	public void OnDestroy()
	{
		if (healthBar != null)
		{
			healthBar.SetActive(false);
			HealthBars.Instance.healthBars.Remove(healthBar);
			healthBar = null;
		}
	}
}
