/*
 * Defines the protobuf-net records that hold a game's save state: per-building, per-group,
 * per-item and per-level entries, nested inside two root types, PPermanentSave and PSave, which
 * carry inventory, upgrades, units, buildings and preplaced level state. Runtime objects become
 * records through implicit conversions (Building to PBuilding, ItemStats to PItemStats), and every
 * record uses public fields so the serializer can write them by tag number. On load protobuf-net
 * builds each record with its parameterless constructor first, so the arrays those constructors
 * allocate are the values a field keeps when the save lacks it. The OverwriteList flag on array
 * members makes a loaded array replace that default instead of being appended to it.
 */
using System;
using UnityEngine;


namespace SaveDataStructures {
	/// <summary>
	/// Deriving from ProtoBuf.Extensible lets fields whose tags this class does not declare be kept
	/// when a record is read, so reading and writing it again does not drop them.
	/// </summary>
	[ProtoBuf.ProtoContract]
	public class PBuilding : ProtoBuf.Extensible {



        /// <summary>
        /// Tag numbers, not field names, identify each value in the serialized bytes; renaming a
        /// field is harmless, but changing or reusing a tag makes older saves read into the wrong
        /// field. gameObjectId is the only field that the parameterized constructor and the
        /// Building conversion leave unset, so it stays null until a caller assigns it.
        /// </summary>
        [ProtoBuf.ProtoMember(1)]
		public string gameObjectId;
		[ProtoBuf.ProtoMember(2)]
		public bool dead;
		[ProtoBuf.ProtoMember(3)]
		public bool active;
		[ProtoBuf.ProtoMember(4)]
		public bool initialized;
		[ProtoBuf.ProtoMember(5)]
		public bool underConstruction;
		[ProtoBuf.ProtoMember(6)]
		public bool fullyConstructed;
		//7 was bool isBarracksMember, but this is sent on trigger and should not be included in save files 
		[ProtoBuf.ProtoMember(8)]
		public int maxAmount;
		[ProtoBuf.ProtoMember(9)]
		public int costInFood;
		[ProtoBuf.ProtoMember(10)]
		public int costInMinerals;
		[ProtoBuf.ProtoMember(11)]
		public int populationCapAdd;
		[ProtoBuf.ProtoMember(12)]
		public float life;
		[ProtoBuf.ProtoMember(13)]
		public float maxLife;
		[ProtoBuf.ProtoMember(14)]
		public float healAmount;
		[ProtoBuf.ProtoMember(15)]
		public float healDistance;
		[ProtoBuf.ProtoMember(16)]
		public float constructionReadyTime;
		[ProtoBuf.ProtoMember(17)]
		public float constructionTime;
		[ProtoBuf.ProtoMember(18)]
		public float constructionWaitReadyTime;
		[ProtoBuf.ProtoMember(19)]
		public float constructionWaitTime;
		[ProtoBuf.ProtoMember(20)]
		public float height;
		[ProtoBuf.ProtoMember(21)]
		public float width;
		[ProtoBuf.ProtoMember(22)]
		public float depth;
		/// <summary>
		/// Holds the integer value of the building's type, produced by the cast in the Building
		/// conversion below.
		/// </summary>
		[ProtoBuf.ProtoMember(23)]
		public int buildingType;
		[ProtoBuf.ProtoMember(24)]
		public int playerId;		
		//used when creating new
		public PBuilding () {}

		/// <summary>
		/// Copies each argument into the field of the same name and logs the type and player.
		/// Loading uses the parameterless constructor instead, so reading records writes no log
		/// line, while every Building conversion does.
		/// </summary>
		public PBuilding (bool _dead, bool _active, bool _initialized, bool _underConstruction, bool _fullyConstructed, int _maxAmount, int _costInFood, int _costInMinerals, int _populationCapAdd, float _life, float _maxLife, float _healAmount, float _healDistance, float _constructionReadyTime, float _constructionTime , float _constructionWaitReadyTime, float _constructionWaitTime, float _height, float _width, float _depth, int _buildingType, int _playerId) {
			dead = _dead;
			active = _active;
			initialized = _initialized;
			underConstruction = _underConstruction;
			fullyConstructed = _fullyConstructed;
			maxAmount = _maxAmount;
			costInFood = _costInFood;
			costInMinerals = _costInMinerals;
			populationCapAdd = _populationCapAdd;
			life = _life;
			maxLife = _maxLife;
			healAmount = _healAmount;
			healDistance = _healDistance;
			constructionReadyTime = _constructionReadyTime;
			constructionTime = _constructionTime;
			constructionWaitReadyTime = _constructionWaitReadyTime;
			constructionWaitTime = _constructionWaitTime;
			height = _height;
			width = _width;
			depth = _depth;	
			buildingType = _buildingType;
			playerId = _playerId;		
			Debug.Log("Created new PBuilding, Type: " + buildingType + " Player index: " + playerId);
		}

		//used when casting
		public static implicit operator PBuilding (Building b) {
			// Passes the Building's values by position, so the argument order must match the
			// constructor's parameter list exactly; many neighbouring parameters share a type
			// (bool, int or float), so a swap would still compile and quietly store a value under
			// the wrong field. b.Player becomes playerId.
			return new PBuilding(b.dead, b.active, b.initialized, b.UnderConstruction, b.FullyConstructed, b.maxAmount, b.CostInFood, b.CostInMinerals, b.PopulationCapAdd, b.Life, b.maxLife, b.healAmount, b.healDistance, b.ConstructionReadyTime, b.ConstructionTime, b.ConstructionWaitReadyTime, b.ConstructionWaitTime, b.Height, b.Width, b.Depth, (int) b.BuildingType, b.Player);
		}

		/// <summary>
		/// Writes all 23 fields as one multi-line log entry, one short label per line (cwTime
		/// stands for constructionWaitTime); a null gameObjectId prints as an empty value.
		/// </summary>
		public void DebugLogContents () {
			Debug.Log("** PBuilding **" +
			"\nactive = " + active.ToString() +
			"\ntype = " + buildingType +
			"\ncReadyTime = " + constructionReadyTime +
			"\ncTime = " + constructionTime +
			"\ncwReadyTime = " + constructionWaitReadyTime +
			"\ncwTime = " + constructionWaitTime +
			"\ncostInFood = " + costInFood +
			"\ncostInMinerals = " + costInMinerals +
			"\ndead = " + dead.ToString() +
			"\ndepth = " + depth +
			"\nfullyC = " + fullyConstructed.ToString() +
			"\ngoId = " + gameObjectId +		
			"\nhealAmount = " + healAmount +
			"\nhealDist = " + healDistance +
			"\nheight = " + height +
			"\ninitialized = " + initialized.ToString() +
			"\nlife = " + life +
			"\nmaxAmount = " + maxAmount +
			"\nmaxLife = " + maxLife +
			"\nPLAYER ID = " + playerId +
			"\npopCapAdd = " + populationCapAdd +
			"\nunderC = " + underConstruction.ToString() +
			"\nwidth = " + width +
			"\n*** END");
		} 
	}

	/// <summary>
	/// Records a removed scene object by its path plus position, Euler rotation and scale; with no
	/// constructor logic, all four fields start null.
	/// </summary>
	[ProtoBuf.ProtoContract]
	public class PDestroyed {
        [ProtoBuf.ProtoMember(1)]
        public PVector3 position;
		[ProtoBuf.ProtoMember(2)]
		public PVector3 eulerRot;
		[ProtoBuf.ProtoMember(3)]
		public PVector3 localScale;
		[ProtoBuf.ProtoMember(4)]
		public string path;

		public PDestroyed () {}


		public override string ToString() {
			// String concatenation turns a null path or vector into empty text, so a partly filled
			// record still prints.
			return "PDestroyed path= "+ path + " pos=" + position + " rot=" + eulerRot + " scale=" + localScale;
		}
	}

	/// <summary>
	/// Per-player stock of food and minerals, kept as floats, with population and population cap as
	/// ints, keyed by playerId.
	/// </summary>
	[ProtoBuf.ProtoContract]
	public class PResources {
		[ProtoBuf.ProtoMember(1)]
		public int playerId;
		[ProtoBuf.ProtoMember(2)]
		public float food;
		[ProtoBuf.ProtoMember(3)]
		public float minerals;
		[ProtoBuf.ProtoMember(4)]
		public int population;
		[ProtoBuf.ProtoMember(5)]
		public int populationCap;
		public PResources() { }
	}

	[Serializable()]
	[ProtoBuf.ProtoContract]
	public class PItemStats {
		/// <summary>
		/// Describes one item by its prefab path and integer-coded stats; slot is stored as given
		/// and is not checked against any range here.
		/// </summary>
		[ProtoBuf.ProtoMember(1)]
		public string prefabPath;
		[ProtoBuf.ProtoMember(2)]
		public int itemRarity;
		[ProtoBuf.ProtoMember(3)]
		public int itemType;
		[ProtoBuf.ProtoMember(4)]
		public int attackPlus;
		[ProtoBuf.ProtoMember(5)]
		public int defPlus;
		[ProtoBuf.ProtoMember(6)]
		public int hpPlus;
		[ProtoBuf.ProtoMember(7)]
		public int itemAmount;
		[ProtoBuf.ProtoMember(8)]
		public int dnaAmount;
		[ProtoBuf.ProtoMember(9)]
		public int slot;

		public PItemStats() {}

		public PItemStats(string _prefabPath, int _itemRarity, int _itemType, int _attackPlus, int _defPlus, int _hpPlus, int _itemAmount, int _dnaAmount, int _slot) {
			prefabPath = _prefabPath;
			itemRarity = _itemRarity;
			itemType = _itemType;
			attackPlus = _attackPlus;
			defPlus = _defPlus;
			hpPlus = _hpPlus;
			itemAmount = _itemAmount;
			dnaAmount = _dnaAmount;
			slot = _slot;
		}

		//used when Casting
		public static implicit operator PItemStats (ItemStats it) {
			// get the name without (Clone)
			string cloneLessName = it.name.Replace("(Clone)","");
			// Unity appends "(Clone)" to the names of instantiated objects, so removing it
			// recovers the prefab name: an object named Sword(Clone) yields the path
			// Prefabs/ItemDrops/Sword. Replace removes every occurrence, not only a trailing one,
			// and rarity and type are stored as their integer values.
			return new PItemStats (
				"Prefabs/ItemDrops/" + cloneLessName,
				(int) it.itemRarity,
				(int) it.itemType,
				it.attackplus,
				it.defplus,
				it.hpplus,
				it.itemAmount,
				it.dnaAmount,
				it.slot);
		}
	}

	[Serializable()]
	[ProtoBuf.ProtoContract]
	public class PGroupStats {
		[ProtoBuf.ProtoMember(1)]
		public int groupType;
		/// <summary>
		/// OverwriteList makes a loaded equips array replace the six-slot default from the
		/// constructor; without it protobuf-net would add the loaded items after the six null
		/// entries.
		/// </summary>
		[ProtoBuf.ProtoMember(2, OverwriteList = true)]
		public PItemStats[] equips;
		[ProtoBuf.ProtoMember(3)]
		public int level;
		[ProtoBuf.ProtoMember(4)]
		public int xp;
		[ProtoBuf.ProtoMember(5)]
		public PVector3 position;
		[ProtoBuf.ProtoMember(6)]
		public PVector3 rotation;
		[ProtoBuf.ProtoMember(7)]
		public int playerNr;
		[ProtoBuf.ProtoMember(8, OverwriteList = true)]
		public PVector3[] unitPos;
		[ProtoBuf.ProtoMember(9, OverwriteList = true)]
		public PVector3[] unitRot;
		[ProtoBuf.ProtoMember(10, OverwriteList = true)]
		public float[] unitsHps;
		[ProtoBuf.ProtoMember(11, OverwriteList = true)]
		public bool[] controlGroup;
        [ProtoBuf.ProtoMember(12)]
        public PVector3 resourceGather;

        /// <summary>
        /// Preallocates six equipment slots, five unit health values and ten control-group flags,
        /// so these lengths are what a record has when the save lacks those fields; unitPos and
        /// unitRot get no default and stay null in that case.
        /// </summary>
        public PGroupStats () {
			equips = new PItemStats[6];
			unitsHps = new float[5];
			controlGroup = new bool[10];
            resourceGather = new PVector3(0f,0f,0f);
        }
	}

	[Serializable()]
	[ProtoBuf.ProtoContract]
	public class PPreplacedGroups {
		[ProtoBuf.ProtoMember(1)]
		public float health;
		[ProtoBuf.ProtoMember(2)]
		public bool active;
		[ProtoBuf.ProtoMember(3)]
		public PVector3 position;
		[ProtoBuf.ProtoMember(4)]
		public int foodAmount; // deprecated, kept only for backwards compatibility

		// backwards compatibility : if loadable=true it is a position loadable or is deprecated empty group spawned on intro sequence 
		[ProtoBuf.ProtoMember(5)]
		public bool loadable;

		[ProtoBuf.ProtoMember(6)]
		public int groupType;
		[ProtoBuf.ProtoMember(7, OverwriteList = true)]
		public bool[] controlGroup;
		[ProtoBuf.ProtoMember(8)]
		public PVector3 resourceGather;
		/// <summary>
		/// Uses the same ten-flag control-group default and zero gather point as PGroupStats, so a
		/// save without those fields still yields non-null values.
		/// </summary>
		public PPreplacedGroups() {
			controlGroup = new bool[10];
			resourceGather = new PVector3(0f,0f,0f);
		}
	}

	[Serializable()]
	[ProtoBuf.ProtoContract]
	public class PPreplacedAIAttackTask {
        [ProtoBuf.ProtoMember(1)]
		public bool finishedBuildingUnits;    
		[ProtoBuf.ProtoMember(2)]
		public float restartTime;
        [ProtoBuf.ProtoMember(3)]
		public int nextRallyPoint;
		[ProtoBuf.ProtoMember(4)]
		public float timeBeforeNextRallyPoint;
		[ProtoBuf.ProtoMember(5)]
		public bool continueToWitchHunt;
		[ProtoBuf.ProtoMember(6, OverwriteList = true)]
		public int[] unitAmount;
        [ProtoBuf.ProtoMember(7, OverwriteList = true)]
        public int[] unitTypes;

		/// <summary>
		/// Starts both arrays empty rather than null, so readers can take Length without a null
		/// check; this class does not keep the lengths of unitAmount and unitTypes equal.
		/// </summary>
		public PPreplacedAIAttackTask() {
			unitAmount = new int[0];
			unitTypes = new int[0];
		}
	}


	[Serializable()]
	[ProtoBuf.ProtoContract]
	public class PPreplacedGameobjects {
		[ProtoBuf.ProtoMember(1)]
		public bool active;
		[ProtoBuf.ProtoMember(2)]
		public bool destroyed;
	}

	[Serializable()]
	[ProtoBuf.ProtoContract]
	public class PPreplacedItems {
		[ProtoBuf.ProtoMember(1)]
		public bool inInventory;
		[ProtoBuf.ProtoMember(2)]
		public bool clicked;
	}

	[Serializable()]
	[ProtoBuf.ProtoContract]
	public class PPreplacedSpawnEvents {
		[ProtoBuf.ProtoMember(1)]
		public int triggered;
		[ProtoBuf.ProtoMember(2, OverwriteList = true)]
		public PPreplacedGroups[] groups;

		/// <summary>
		/// With an empty default, a spawn event read without groups has a zero-length array rather
		/// than null.
		/// </summary>
		public PPreplacedSpawnEvents() {
			groups = new PPreplacedGroups[0];
		}
	}

	[Serializable()]
	[ProtoBuf.ProtoContract]
	public class PPreplacedWallNetworks {
		[ProtoBuf.ProtoMember(1)]
		public bool active;
		/// <summary>
		/// One flag per wall in the network; the array starts empty and a loaded one replaces it
		/// whole.
		/// </summary>
		[ProtoBuf.ProtoMember(2, OverwriteList = true)]
		public bool[] walls;

		public PPreplacedWallNetworks() {
			walls = new bool[0];
		}
	}

	[Serializable()]
	[ProtoBuf.ProtoContract]
	public class PBuildings { // Barracks, UnitResearch, AbilityResearch, Building    
		[ProtoBuf.ProtoMember(1)]
		public int buildingType;
		[ProtoBuf.ProtoMember(2)]
		public PVector3 position;
		[ProtoBuf.ProtoMember(3)]
		public float health;
		[ProtoBuf.ProtoMember(4)]
		public PVector3 rotation;
		/// <summary>
		/// unitsUnderCon and researchUnderCon get no constructor default, so they are null when a
		/// save holds no values for them.
		/// </summary>
		[ProtoBuf.ProtoMember(5, OverwriteList = true)]
		public int[] unitsUnderCon;
		[ProtoBuf.ProtoMember(6)]
		public float percentDone;
		[ProtoBuf.ProtoMember(7)]
		public int[] researchUnderCon;	
		[ProtoBuf.ProtoMember(8)]
		public int player;
		[ProtoBuf.ProtoMember(9, OverwriteList = true)]
		public bool[] controlGroup;
		[ProtoBuf.ProtoMember(10)]
		public bool underConstruction;
		[ProtoBuf.ProtoMember(11)]
		public PVector3 rallyPoint;
        [ProtoBuf.ProtoMember(12)]
		public PVector3 origPosition;
		/// <summary>
		/// Only controlGroup gets a default, ten flags; every other reference field starts null.
		/// </summary>
		public PBuildings() {
			controlGroup = new bool[10];
		}
	}

	//old permanent save file
	[ProtoBuf.ProtoContract]
	public class PPermanentSave {
		/// <summary>
		/// Tags 1 to 11 and 14 carry the same types as in PSave, while tags 12 and 13 here hold one
		/// float each where PSave holds float arrays.
		/// </summary>
		[ProtoBuf.ProtoMember(1)]
		public int permanentSaveFileVersion;
		[ProtoBuf.ProtoMember(2)]
		public string lastUnlockedLevel;
		[ProtoBuf.ProtoMember(3)]
		public int dnaAmount;
		[ProtoBuf.ProtoMember(4)]
		public int currentAttackLvl;
		[ProtoBuf.ProtoMember(5)]
		public int currentDefenseLvl;
		[ProtoBuf.ProtoMember(6, OverwriteList = true)]
		public PItemStats[] inventory;
		[ProtoBuf.ProtoMember(7, OverwriteList = true)]
		public bool[] unitUpgrades;
		[ProtoBuf.ProtoMember(8, OverwriteList = true)]
		public bool[] abilityUpgrades;
		[ProtoBuf.ProtoMember(9, OverwriteList = true)]
		public int[] survivedUnitGroups;
		[ProtoBuf.ProtoMember(10, OverwriteList = true)]
		public PGroupStats[] unitEquips;
		[ProtoBuf.ProtoMember(11)]
		public bool FirstItem;
		[ProtoBuf.ProtoMember(12)]
		public float foodAmount;
		[ProtoBuf.ProtoMember(13)]
		public float mineralAmount;
		[ProtoBuf.ProtoMember(14)]
		public bool gameComplete;
		/// <summary>
		/// Reserves 84 inventory slots, all null until filled, and leaves the other arrays empty.
		/// </summary>
		public PPermanentSave () {
			inventory = new PItemStats[84];
			unitUpgrades = new bool[0];
			abilityUpgrades = new bool[0];
			survivedUnitGroups = new int[0];
			unitEquips = new PGroupStats[0];
		}
	}


	//new save file
	[ProtoBuf.ProtoContract] //ProtoBuf C# lib used to serialize efficiently
	public class PSave {
		/// <summary>
		/// Shares tag 1 with PPermanentSave; saveVersion at tag 35 is a separate number.
		/// </summary>
		[ProtoBuf.ProtoMember(1)]
		public int permanentSaveFileVersion;
		[ProtoBuf.ProtoMember(2)]
		public string currentLevel;
		[ProtoBuf.ProtoMember(3)]
		public int dnaAmount;
		[ProtoBuf.ProtoMember(4)]
		public int currentAttackLvl;
		[ProtoBuf.ProtoMember(5)]
		public int currentDefenseLvl;
		[ProtoBuf.ProtoMember(6, OverwriteList = true)]
		public PItemStats[] inventory;
		[ProtoBuf.ProtoMember(7, OverwriteList = true)]
		public bool[] unitUpgrades;
		[ProtoBuf.ProtoMember(8, OverwriteList = true)]
		public bool[] abilityUpgrades;
		[ProtoBuf.ProtoMember(9, OverwriteList = true)]
		public int[] survivedUnitGroups;
		[ProtoBuf.ProtoMember(10, OverwriteList = true)]
		public PGroupStats[] unitEquips;
		[ProtoBuf.ProtoMember(11)]
		public bool FirstItem;
		[ProtoBuf.ProtoMember(12, OverwriteList = true)]
		public float[] foodAmount;
		[ProtoBuf.ProtoMember(13, OverwriteList = true)]
		public float[] mineralAmount;
		[ProtoBuf.ProtoMember(14)]
		public bool gameComplete;
		/// <summary>
		/// Each entry is one placed building with its position, health, production queues, owner
		/// and control-group flags.
		/// </summary>
		[ProtoBuf.ProtoMember(15, OverwriteList = true)]
		public PBuildings[] theBuildings;
		//from old saves
		[ProtoBuf.ProtoMember(16)]
		public int doneObjAmount;
		//from old saves
		[ProtoBuf.ProtoMember(17)]
		public int seenCutscAmount;
		[ProtoBuf.ProtoMember(18, OverwriteList = true)]
		public PPreplacedGroups[] preplaced;
		//actually death row,
		//called preplacedUnitsCount because this value may diverge from preplacesUnits array length.
		//enemies are removed to death row.. to optimize saving speed..
		[ProtoBuf.ProtoMember(19)]
		public int preplacedUnitsCount;
		[ProtoBuf.ProtoMember(20, OverwriteList = true)]
		public PPreplacedGameobjects[] preplacedGameobjects;
		[ProtoBuf.ProtoMember(21)]
		public PVector3 cameraPosition;
		[ProtoBuf.ProtoMember(22)]
		public PVector3 cameraRotation;
		[ProtoBuf.ProtoMember(23, OverwriteList = true)]
		public PPreplacedItems[] preplacedItems;
		[ProtoBuf.ProtoMember(24)]
		public int preplacedMissionItemsCount;
		[ProtoBuf.ProtoMember(25, OverwriteList = true)]
		public int[] population;
		[ProtoBuf.ProtoMember(26, OverwriteList = true)]
		public float[] preplacedTimePastConditions;
		[ProtoBuf.ProtoMember(27, OverwriteList = true)]
		public PPreplacedSpawnEvents[] preplacedSpawnEvents;
		//actully mrTree and mineralstone prefabs, weirdly organized so that many GetComponents wouldn't be
		//called on save/load operation
		[ProtoBuf.ProtoMember(28, OverwriteList = true)]
		public PPreplacedWallNetworks[] preplacedWallNetworks;
		[ProtoBuf.ProtoMember(29, OverwriteList = true)]
		public int[] preplacedFishAndMinerals;
		[ProtoBuf.ProtoMember(30)]
		public int seenOtherCutscAmount;
		[ProtoBuf.ProtoMember(31, OverwriteList = true)]
		public PPreplacedAIAttackTask[] preplacedAIAttackTasks;
		[ProtoBuf.ProtoMember(32)]
		public int mapNumber;
		/// <summary>
		/// Stored as a raw 64-bit integer, with no conversion in this class.
		/// </summary>
		[ProtoBuf.ProtoMember(33)]
		public long date; 
		[ProtoBuf.ProtoMember(34, OverwriteList = true)]
		public int[] preplacedChests;
		[ProtoBuf.ProtoMember(35)]
		public int saveVersion;

		/// <summary>
		/// Every array starts empty except inventory, which has 84 null slots as in PPermanentSave,
		/// so a new or partly loaded save has no null arrays. The camera starts at the origin with
		/// zero rotation, converted from Vector3.zero through PVector3's explicit cast.
		/// </summary>
		public PSave () {
			inventory = new PItemStats[84];
			unitUpgrades = new bool[0];
			abilityUpgrades = new bool[0];
			survivedUnitGroups = new int[0];
			unitEquips = new PGroupStats[0];
			foodAmount = new float[0];
			mineralAmount = new float[0];
			theBuildings = new PBuildings[0];
			preplaced = new PPreplacedGroups[0];
			preplacedGameobjects = new PPreplacedGameobjects[0];
			preplacedItems = new PPreplacedItems[0];
			cameraPosition = (PVector3)Vector3.zero;
			cameraRotation = (PVector3)Vector3.zero;
			population = new int[0];
			preplacedTimePastConditions = new float[0];
			preplacedSpawnEvents = new PPreplacedSpawnEvents[0];
			preplacedWallNetworks = new PPreplacedWallNetworks[0];
			preplacedFishAndMinerals = new int[0];
			preplacedAIAttackTasks = new PPreplacedAIAttackTask[0];
			preplacedChests = new int[0];
		}
	}
}
