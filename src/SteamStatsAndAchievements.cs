/*
 * Connects gameplay events to Steam user stats and achievements. Public methods called by game
 * code raise in-memory counters, some of them only once. Update first asks Steam for the current
 * stats. After OnUserStatsReceived loads Steam's values and sets m_bStatsValid, each frame Update
 * checks every unachieved entry against its threshold, unlocks any it reaches, and writes a fixed
 * set of counters back when a store is pending. A store is requested by an unlock, by a public
 * StoreStats call, or by the 60-second timer. It is retried every frame until
 * SteamUserStats.StoreStats returns true. The static instance gives other code a handle to the
 * most recently enabled component.
 */
using UnityEngine;
using Steamworks;

//
// Purpose: Handles the storing and callbacks of the stats and achievement system
//

class SteamStatsAndAchievements : MonoBehaviour
{
    /// <summary>
    /// Assigned in OnEnable only when SteamManager is initialized; otherwise it is never set and
    /// stays null unless an earlier enable set it.
    /// </summary>
    public static SteamStatsAndAchievements instance;

	//
	// Steam API call back objects
	//
	protected Callback<UserStatsReceived_t> m_UserStatsReceived;
	protected Callback<UserStatsStored_t> m_UserStatsStored;
	protected Callback<UserAchievementStored_t> m_UserAchievementStored;

	//
	// Class to hold all of the information about each achievement
	//
	private class Achievement_t
	{
		/// <summary>
		/// The enum name of this ID, passed through ToString, is the achievement API name sent to
		/// Steam, for example "A_KILLS".
		/// </summary>
		public Achievement m_eAchievementID;
		public string m_strName;
		public string m_strDescription;
		/// <summary>
		/// Starts false. OnUserStatsReceived overwrites it with Steam's value and UnlockAchievement
		/// sets it true. Update skips entries where it is true, so each achievement is unlocked at
		/// most once per load.
		/// </summary>
		public bool m_bAchieved;

		// Creates an achievement and sets its values
		public Achievement_t(Achievement achievementID, string name, string desc)
		{
			m_eAchievementID = achievementID;
			m_strName = name;
			m_strDescription = desc;
			m_bAchieved = false;
		}
	}

	// Game ID
	private CGameID m_GameID;

	// Did we get the stats from Steam?
	private bool m_bRequestedStats;
	/// <summary>
	/// m_bStatsValid stays false until OnUserStatsReceived gets an OK result for this game;
	/// m_bRequestedStats above turns true once RequestCurrentStats succeeds. Until stats are valid,
	/// Update does nothing beyond the request, so nothing is unlocked or stored before Steam's
	/// values are in.
	/// </summary>
	private bool m_bStatsValid;

	// Should we store stats this frame?
	private bool m_bStoreStats;

	//
	// Game state
	//
	private float m_flGameFeetTraveled;
	private float m_ulTickCountGameStart;
	private double m_flGameDurationSeconds;

	//
	// Persisted Stat details
	//
	private int stat_TotalKills;
	/// <summary>
	/// Counters compared against thresholds in Update. Only those named in the store block and in
	/// OnUserStatsReceived go to and from Steam. The rest, such as stat_legendary or
	/// stat_InsaneComplete, start at zero in each session.
	/// </summary>
	public int stat_NormalComplete;
	public int stat_HardComplete;
	public int stat_InsaneComplete;
	private int stat_legendary;
	private int stat_itemDrops;
	private int stat_chests;
	private int stat_goldPiles;
	private int stat_medicHealed;
	private int stat_medicRessed;
	private int stat_workerDone;
	private int stat_queenDone;
	private int stat_legionOnly;
	private int stat_population;
	private int stat_Chainbolt;
	private int stat_waspDone;
    private int stat_hiveRess;
	private int stat_allUpgrades;
	private int stat_turret;
	private int stat_level;
	private int stat_wraith;
	private int stat_hunt;
	private int stat_skipAdvisor;
	private int stat_noFishing;
	private int stat_scorpion;
	private int stat_david;
	private int stat_turtlesKilled;
	private int stat_fishingDone;
	private int stat_dnaDone;
	private int stat_minerals;
	private int stat_food;
	private int stat_Orb;
	private int stat_Artifact;
	private int stat_Sunken;
	private int stat_Avatar;
	private int stat_Ship;
	private int stat_Sun;

	//chests
	private int chest1;
	/// <summary>
	/// 0/1 flags, one per chest ID, set by AddChestOpenedCount. They are saved as the Steam stats
	/// chest1 to chest10 and loaded back, so a chest counted in an earlier session is not counted
	/// again once stats load.
	/// </summary>
	private int chest2;
	private int chest3;
	private int chest4;
	private int chest5;
	private int chest6;
	private int chest7;
	private int chest8;
	private int chest9;
	private int chest10;

	/// <summary>
	/// 0/1 flags, one per beast tag, set by MonsterHuntDone. They are saved and loaded as beast1 to
	/// beast5 so each tag adds to stat_hunt only once across sessions.
	/// </summary>
	private int beastTag1;
	private int beastTag2;
	private int beastTag3;
	private int beastTag4;
	private int beastTag5;

	//
	// Global stat details
	//
	private int m_nTotalGamesPlayed;
	private int m_nTotalNumWins;
	private int m_nTotalNumLosses;
	private float m_flTotalFeetTraveled;
	private float m_flMaxFeetTraveled;
	private float m_flAverageSpeed;

	//
	// Achievement Definitions
	//
	private enum Achievement : int
	{
		/// <summary>
		/// Renaming a member changes the string passed to SetAchievement and GetAchievement, and so
		/// which Steam achievement it refers to.
		/// </summary>
		A_KILLS,
		A_KILLS_2,
		A_ORB,
		A_ARTIFACT,
		A_SUNKEN,
		A_AVATAR,
		A_SHIP,
		A_SUN,
		A_LEGENDARY,
		A_MINERALS,
		A_MEAT,
		A_FISHED,
		A_NOFISH,
		A_DNA,
		A_COMP_NORMAL,
		A_COMP_HARD,
		A_COMP_INSANE,
		A_SCORPION,
		A_ITEM_DROPS,
		A_CHESTS,
		A_CHESTS_2,
		A_GOLD_PILES,
		A_MEDIC_HEAL,
		A_WORKER,
		A_QUEEN,
		A_LEGIONNAIRES,
		A_POPULATION,
		A_HIVE_RESS,
		A_ALL_UPGRADES,
		A_WRAITH,
		A_HUNT,
		A_HUNT_2,
		A_SKIP_ADVISOR,
		A_TURTLES,
		A_RESS,
		A_CHAINBOLT,
		A_WASP,
		A_DAVID,
		A_TURRET,
		A_LEVEL
	};

	/// <summary>
	/// The names given here are placeholders: OnUserStatsReceived replaces name and description
	/// with Steam's display attributes when GetAchievement succeeds. The array order is the order
	/// Update checks and unlocks them in.
	/// </summary>
	private Achievement_t[] m_Achievements = new Achievement_t[] {
		new Achievement_t(Achievement.A_KILLS, "Slaughter", ""),
		new Achievement_t(Achievement.A_KILLS_2, "Massacre", ""),
		new Achievement_t(Achievement.A_ORB, "Orb of Wisdom", ""),
		new Achievement_t(Achievement.A_ARTIFACT, "The Artifact", ""),
		new Achievement_t(Achievement.A_SUNKEN, "The Sunken City", ""),
		new Achievement_t(Achievement.A_AVATAR, "The Avatar", ""),
		new Achievement_t(Achievement.A_SHIP, "What's This?", ""),
		new Achievement_t(Achievement.A_SUN, "The Age of Discovery", ""),
		new Achievement_t(Achievement.A_LEGENDARY, "Loot of Legends", ""),
		new Achievement_t(Achievement.A_MINERALS, "Miner", ""),
		new Achievement_t(Achievement.A_MEAT, "Fresh Meat!", ""),
		new Achievement_t(Achievement.A_NOFISH, "Fish Lover", ""),
		new Achievement_t(Achievement.A_DNA, "Evolution", ""),
		new Achievement_t(Achievement.A_COMP_NORMAL, "Vanguard", ""),
		new Achievement_t(Achievement.A_COMP_HARD, "Hive Guardian", ""),
		new Achievement_t(Achievement.A_COMP_INSANE, "Insane", ""),
		new Achievement_t(Achievement.A_SCORPION, "Acidodger", ""),
		new Achievement_t(Achievement.A_CHESTS, "Treasure Finder", ""),
		new Achievement_t(Achievement.A_CHESTS_2, "Treasure Hunter", ""),
		new Achievement_t(Achievement.A_ITEM_DROPS, "Scavenger", ""),
		new Achievement_t(Achievement.A_GOLD_PILES, "Scrooge", ""),
		new Achievement_t(Achievement.A_MEDIC_HEAL, "Always Blame the Healer", ""),
		new Achievement_t(Achievement.A_WORKER, "All-Star Worker", ""),
		new Achievement_t(Achievement.A_QUEEN, "Mother of Insectoids", ""),
		new Achievement_t(Achievement.A_LEGIONNAIRES, "We Are All You Need", ""),
		new Achievement_t(Achievement.A_POPULATION, "Full Hive", ""),
		new Achievement_t(Achievement.A_HIVE_RESS, "Hivespital", ""),
		new Achievement_t(Achievement.A_ALL_UPGRADES, "Researcher", ""),
		new Achievement_t(Achievement.A_WRAITH, "So Bright It Burns", ""),
		new Achievement_t(Achievement.A_HUNT, "Big Game Hunter", ""),
		new Achievement_t(Achievement.A_SKIP_ADVISOR, "Silencer", ""),
		new Achievement_t(Achievement.A_TURTLES, "Turtle Beach", ""),
		new Achievement_t(Achievement.A_HUNT_2, "Bigger Game Hunter", ""),
		new Achievement_t(Achievement.A_RESS, "Play of the Game", ""),
		new Achievement_t(Achievement.A_CHAINBOLT, "Killing Spree", ""),
		new Achievement_t(Achievement.A_WASP, "Splat", ""),
		new Achievement_t(Achievement.A_DAVID, "David(s) vs Goliath", ""),
		new Achievement_t(Achievement.A_TURRET, "All About That Base", ""),
		new Achievement_t(Achievement.A_LEVEL, "Ding!", ""),
	};
    /// <summary>
    /// statTimer is the Time.time deadline for the next periodic store. statRefresh is the interval
    /// in seconds.
    /// </summary>
    private float statTimer;
    private float statRefresh = 60f;

	/// <summary>
	/// Runs on each enable, so re-enabling registers fresh callbacks and restarts the stats
	/// request.
	/// </summary>
	private void OnEnable()
	{
		// Returning here leaves instance, callbacks and flags unset, so the component stays inert;
		// Update and OnUserStatsReceived repeat this check.
		if (!SteamManager.Initialized)
			return;

        instance = this;

        // The first periodic store falls due one interval after enable. For example, enabling at
        // t=5 makes the first store happen on the first frame after t=65.
        statTimer = Time.time + statRefresh;
        // Cache the GameID for use in the Callbacks
        m_GameID = new CGameID(SteamUtils.GetAppID());

		// The returned Callback objects are kept in fields so the registrations stay referenced
		// while the component lives. Each handler compares the callback's game ID with m_GameID
		// cached above.
		m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
		m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
		m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);

		// Clearing both flags makes Update send a new RequestCurrentStats and suspends evaluation
		// and storing until Steam answers.
		m_bRequestedStats = false;
		m_bStatsValid = false;
	}

	/// <summary>
	/// The order inside matters: request stats, wait for validity, run the timer, unlock, then
	/// store. Unlocks found this frame are written to Steam in the same frame.
	/// </summary>
	private void Update()
	{
		if (!SteamManager.Initialized)
			return;

        // Get info from Steam
        if (!m_bRequestedStats)
        {
            // Is Steam Loaded? if no, can't get stats, done
            if (!SteamManager.Initialized)
            {
                m_bRequestedStats = true;
                return;
            }

            // If yes, request our stats
            bool bSuccess = SteamUserStats.RequestCurrentStats();

            // This function should only return false if we weren't logged in, and we already checked that.
            // But handle it being false again anyway, just ask again later.
            m_bRequestedStats = bSuccess;
        
		}

		// Counters raised before stats are valid are not evaluated here. OnUserStatsReceived later
		// overwrites those that are loaded from Steam.
		if (!m_bStatsValid)
			return;

        // Evaluate achievements
        if (Time.time > statTimer)
        {
            // This only raises m_bStoreStats; the actual write is the store block at the end of
            // this Update. The next deadline is measured from now. For example, a store at t=65.02
            // sets the next one for t=125.02.
            StoreStats();
            statTimer = Time.time + statRefresh;
        }
		foreach (Achievement_t achievement in m_Achievements)
		{
			if (achievement.m_bAchieved)
				continue;

			// Some thresholds share a counter: stat_TotalKills at 100 and 1000, stat_chests at 5
			// and 10, stat_hunt at 1 and 5. Crossing the higher value with neither unlocked
			// unlocks both in this same pass.
			switch (achievement.m_eAchievementID)
			{
                case Achievement.A_KILLS:
                    if (stat_TotalKills >= 100) UnlockAchievement(achievement);
                    break;
                case Achievement.A_KILLS_2:
                    if (stat_TotalKills >= 1000) UnlockAchievement(achievement);
                    break;
                case Achievement.A_ORB:
                    if (stat_Orb >= 1) UnlockAchievement(achievement);
                    break;
                case Achievement.A_ARTIFACT:
                    if (stat_Artifact >= 1) UnlockAchievement(achievement);
                    break;
                case Achievement.A_SUNKEN:
                    if (stat_Sunken >= 1) UnlockAchievement(achievement);
                    break;
                case Achievement.A_AVATAR:
                    if (stat_Avatar >= 1) UnlockAchievement(achievement);
                    break;
                case Achievement.A_SHIP:
                    if (stat_Ship >= 1) UnlockAchievement(achievement);
                    break;
                case Achievement.A_SUN:
                    if (stat_Sun >= 1) UnlockAchievement(achievement);
                    break;
                case Achievement.A_LEGENDARY:
                    if (stat_legendary >= 1) UnlockAchievement(achievement);
                    break;
                case Achievement.A_MINERALS:
                    // Large totals such as minerals 2500, meat 10000 and DNA 2000 are persisted,
                    // so progress builds up across sessions.
                    if (stat_minerals >= 2500) UnlockAchievement(achievement);
                    break;
                case Achievement.A_MEAT:
                    if (stat_food >= 10000) UnlockAchievement(achievement);
                    break;
                case Achievement.A_NOFISH:
                    if (stat_noFishing >= 1) UnlockAchievement(achievement);
                    break;
                case Achievement.A_DNA:
                    if (stat_dnaDone >= 2000) UnlockAchievement(achievement);
                    break;
                case Achievement.A_COMP_NORMAL:
                    if (stat_NormalComplete >= 1) UnlockAchievement(achievement);
                    break;
                case Achievement.A_COMP_HARD:
                    if (stat_HardComplete >= 1) UnlockAchievement(achievement);
                    break;
                case Achievement.A_COMP_INSANE:
                    if (stat_InsaneComplete >= 1) UnlockAchievement(achievement);
                    break;
                case Achievement.A_SCORPION:
                    if (stat_scorpion >= 1) UnlockAchievement(achievement);
                    break;
                case Achievement.A_CHESTS:
                    if (stat_chests >= 5) UnlockAchievement(achievement);
                    break;
                case Achievement.A_CHESTS_2:
                    // stat_chests rises only once per distinct chest ID from 1 to 10, so reaching
                    // 10 means every chest ID has been reported.
                    if (stat_chests >= 10) UnlockAchievement(achievement);
                    break;
                case Achievement.A_ITEM_DROPS:
                    if (stat_itemDrops >= 50) UnlockAchievement(achievement);
                    break;
                case Achievement.A_GOLD_PILES:
                    // Gold piles are counted on every AddGoldPileCount call, unlike chests, so one
                    // pile reported ten times reaches this threshold.
                    if (stat_goldPiles >= 10) UnlockAchievement(achievement);
                    break;
                case Achievement.A_MEDIC_HEAL:
                    if (stat_medicHealed >= 1) UnlockAchievement(achievement);
                    break;
                case Achievement.A_WORKER:
                    if (stat_workerDone >= 1) UnlockAchievement(achievement);
                    break;
                case Achievement.A_QUEEN:
                    if (stat_queenDone >= 1) UnlockAchievement(achievement);
                    break;
                case Achievement.A_LEGIONNAIRES:
                    if (stat_legionOnly >= 1) UnlockAchievement(achievement);
                    break;
                case Achievement.A_POPULATION:
                    if (stat_population >= 1) UnlockAchievement(achievement);
                    break;
                case Achievement.A_HIVE_RESS:
                    // stat_hiveRess is persisted as "hiveRes" and gains one per AddHiveRess call.
                    if (stat_hiveRess >= 100) UnlockAchievement(achievement);
                    break;
                case Achievement.A_ALL_UPGRADES:
                    if (stat_allUpgrades >= 1) UnlockAchievement(achievement);
                    break;
                case Achievement.A_WRAITH:
                    if (stat_wraith >= 1) UnlockAchievement(achievement);
                    break;
                case Achievement.A_HUNT:
                    if (stat_hunt >= 1) UnlockAchievement(achievement);
                    break;
                case Achievement.A_SKIP_ADVISOR:
                    // AddSkipAdCount caps stat_skipAdvisor at exactly this threshold of 5.
                    if (stat_skipAdvisor >= 5) UnlockAchievement(achievement);
                    break;
                case Achievement.A_TURTLES:
                    if (stat_turtlesKilled >= 1) UnlockAchievement(achievement);
                    break;
                case Achievement.A_HUNT_2:
                    // stat_hunt gains one per distinct beast tag from 1 to 5, so 5 means all five
                    // tags were reported.
                    if (stat_hunt >= 5) UnlockAchievement(achievement);
                    break;
                case Achievement.A_RESS:
                    if (stat_medicRessed >= 1) UnlockAchievement(achievement);
                    break;
                case Achievement.A_CHAINBOLT:
                    if (stat_Chainbolt >= 1) UnlockAchievement(achievement);
                    break;
                case Achievement.A_WASP:
                    if (stat_waspDone >= 1) UnlockAchievement(achievement);
                    break;
                case Achievement.A_DAVID:
                    if (stat_david >= 1) UnlockAchievement(achievement);
                    break;
                case Achievement.A_TURRET:
                    if (stat_turret >= 1) UnlockAchievement(achievement);
                    break;
                case Achievement.A_LEVEL:
                    if (stat_level >= 1) UnlockAchievement(achievement);
                    break;
            }
		}

		//
		// Store stats in the Steam database
		//
		if (m_bStoreStats)
		{
			// set stats
            SteamUserStats.SetStat("kills_1", stat_TotalKills);
			// SetStat only updates Steam's local copy; nothing reaches the server until StoreStats
			// below. The stat names must match those read in OnUserStatsReceived or the values
			// will not load back.
			SteamUserStats.SetStat("minerals", stat_minerals);
			SteamUserStats.SetStat("meat", stat_food);
			SteamUserStats.SetStat("dna", stat_dnaDone);

			SteamUserStats.SetStat("normal", stat_NormalComplete);
			SteamUserStats.SetStat("hard", stat_HardComplete);

			SteamUserStats.SetStat("itemDrops", stat_itemDrops);
			SteamUserStats.SetStat("chests", stat_chests);

			SteamUserStats.SetStat("hiveRes", stat_hiveRess);
			SteamUserStats.SetStat("hunt", stat_hunt);
			SteamUserStats.SetStat("advisor", stat_skipAdvisor);
			SteamUserStats.SetStat("goldpiles", stat_goldPiles);

			// Writing the per-chest and per-beast flags keeps the "count once" guards in
			// AddChestOpenedCount and MonsterHuntDone true across sessions.
			SteamUserStats.SetStat("chest1", chest1);
			SteamUserStats.SetStat("chest2", chest2);
			SteamUserStats.SetStat("chest3", chest3);
			SteamUserStats.SetStat("chest4", chest4);
			SteamUserStats.SetStat("chest5", chest5);
			SteamUserStats.SetStat("chest6", chest6);
			SteamUserStats.SetStat("chest7", chest7);
			SteamUserStats.SetStat("chest8", chest8);
			SteamUserStats.SetStat("chest9", chest9);
			SteamUserStats.SetStat("chest10", chest10);

			SteamUserStats.SetStat("beast1", beastTag1);
			SteamUserStats.SetStat("beast2", beastTag2);
			SteamUserStats.SetStat("beast3", beastTag3);
			SteamUserStats.SetStat("beast4", beastTag4);
			SteamUserStats.SetStat("beast5", beastTag5);


			// A false result leaves m_bStoreStats true, so this whole block runs again next frame.
			// A true result only means the request was sent; the server's verdict arrives later in
			// OnUserStatsStored.
			bool bSuccess = SteamUserStats.StoreStats();
			// If this failed, we never sent anything to the server, try
			// again later.
			m_bStoreStats = !bSuccess;
		}
	}

	//-----------------------------------------------------------------------------
	// Purpose: Accumulate distance traveled
	//-----------------------------------------------------------------------------
	public void AddDistanceTraveled(float flDistance)
	{
		m_flGameFeetTraveled += flDistance;
	}

	// add +1 to the kill counter
	public void AddKillCount()
	{
		stat_TotalKills++;
	}

	public void AddFoodCount()
	{
        stat_food++;
	}

	public void AddMineralCount()
	{
        stat_minerals++;
	}

	public void AddDnaCount(int amount)
	{
        // Adds the given amount with no check or cap. For example, 1990 plus 15 gives 2005, which
        // unlocks A_DNA on the next Update once stats are valid.
        stat_dnaDone += amount;
	}

	public void AddHiveRess()
    {
        stat_hiveRess++;
    }

	public void AllUpgradesGet()
	{
		// This guard keeps the value at 1 however often the method is called. The methods below
		// that test for zero follow the same one-shot pattern.
		if (stat_allUpgrades == 0)
		{
            stat_allUpgrades++;
        }


	}

    public void AddItemDropCount()
    {
        stat_itemDrops++;
	}

	public void AddChestOpenedCount(int chestID)
	{
		// IDs outside 1 to 10 match no case and change nothing. Each ID adds to stat_chests once.
		// For example, chest 3 twice and then chest 7 raises stat_chests by 2.
		switch (chestID)
		{
			case 1:
				if (chest1 == 0)
				{
					chest1++;
					stat_chests++;
				}
				break;

			case 2:
				if (chest2 == 0)
				{
					chest2++;
					stat_chests++;
				}
				break;

			case 3:
				if (chest3 == 0)
				{
					chest3++;
					stat_chests++;
				}
				break;

			case 4:
				if (chest4 == 0)
				{
					chest4++;
					stat_chests++;
				}
				break;

			case 5:
				if (chest5 == 0)
				{
					chest5++;
					stat_chests++;
				}
				break;

			case 6:
				if (chest6 == 0)
				{
					chest6++;
					stat_chests++;
				}
				break;

			case 7:
				if (chest7 == 0)
				{
					chest7++;
					stat_chests++;
				}
				break;

			case 8:
				if (chest8 == 0)
				{
					chest8++;
					stat_chests++;
				}
				break;

			case 9:
				if (chest9 == 0)
				{
					chest9++;
					stat_chests++;
				}
				break;

			case 10:
				if (chest10 == 0)
				{
					chest10++;
					stat_chests++;
				}
				break;
		}


	}

	public void AddGoldPileCount()
	{
        stat_goldPiles++;

	}

	public void MedicHealDone()
	{
		if (stat_medicHealed == 0)
		{
            stat_medicHealed++;
        }

	}

	public void MedicRessDone()
	{
		if (stat_medicRessed == 0)
		{
            stat_medicRessed++;
        }
	}

	public void AvatarChainDone()
	{
		if (stat_Chainbolt == 0)
		{
            stat_Chainbolt++;
        }
	}

	public void WaspDone()
	{
		if (stat_waspDone == 0)
		{
            stat_waspDone++;
        }
	}

	public void WorkerDone()
	{
		if (stat_workerDone == 0)
		{
            stat_workerDone++;
        }
	}


	public void QueenDone()
	{
		if (stat_queenDone == 0)
		{
            stat_queenDone++;
        }
		
	}

	public void LegionnaireDone()
	{
        if (stat_legionOnly==0)
        {
            stat_legionOnly++;
        }
		
	}

	public void LegendaryGet()
	{
		if (stat_legendary == 0)
		{
            stat_legendary++;
        }
		
	}

	/// <summary>
	/// Sets the flag that both A_POPULATION and GetPopulationMax read.
	/// </summary>
	public void PopulationMax()
	{
		if (stat_population == 0)
		{
            stat_population++;
        }

	}
	
	public void WraithDone()
	{
		if (stat_wraith == 0)
		{
            stat_wraith++;
        }

	}

	public void DavidDone()
	{
		if (stat_david == 0)
		{
            stat_david++;
        }
	}

	public void TurretDone()
	{
		if (stat_turret == 0)
		{
            stat_turret++;
        }

	}

	public void LevelDone()
	{
		if (stat_level == 0)
		{
            stat_level++;
        }
	}

	public void MonsterHuntDone(int tag)
	{
		// Tags outside 1 to 5 are ignored. A repeated tag does not raise stat_hunt again, because
		// its beastTag flag is already 1.
		switch (tag)
		{
			case 1:
				if (beastTag1 == 0)
				{
					beastTag1++;
					stat_hunt++;
				}
                break;

			case 2:
				if (beastTag2 == 0)
				{
					beastTag2++;
					stat_hunt++;
				}
				break;

			case 3:
				if (beastTag3 == 0)
				{
					beastTag3++;
					stat_hunt++;
				}
				break;

			case 4:
				if (beastTag4 == 0)
				{
					beastTag4++;
					stat_hunt++;
				}
				break;

			case 5:
				if (beastTag5 == 0)
				{
					beastTag5++;
					stat_hunt++;
				}
				break;
		}
	}

	public void AddSkipAdCount()
	{
		// Calls past the fifth have no effect, so the value stays within 0 to 5.
		if (stat_skipAdvisor < 5)
		{
			stat_skipAdvisor++;
        }
	}

	public void NoFishingDone()
	{
		if (stat_noFishing == 0)
		{
            stat_noFishing++;
        }
	}

	public void ScorpionDone()
	{
		if (stat_scorpion == 0)
		{
            stat_scorpion++;
        }
	}

	public void TurtlesDone()
	{
		if (stat_turtlesKilled == 0)
		{
            stat_turtlesKilled++;
        }
	}

	public void FishingDone()
	{
		if (stat_fishingDone == 0)
		{
            stat_fishingDone++;
        }
	}

	public void DifficultyNormalDone()
	{
		if (stat_NormalComplete == 0)
		{
            stat_NormalComplete++;
        }
	}

	public void DifficultyHardDone()
	{
		if (stat_HardComplete == 0)
		{
            stat_HardComplete++;
        }

	}

	public void DifficultyInsaneDone()
	{
		if (stat_InsaneComplete == 0)
		{
            stat_InsaneComplete++;
        }

	}

	/// <summary>
	/// Each listed AchiToUnlock value maps to one story counter that unlocks its achievement at 1.
	/// A value with no case here changes nothing.
	/// </summary>
	public void StoryAchi(AchiToUnlock achi)
	{
		switch (achi)
		{
			case AchiToUnlock.Orb:
				if (stat_Orb == 0)
				{
                    stat_Orb++;
                }
                break;

			case AchiToUnlock.Artifact:
				if (stat_Artifact == 0)
				{
                    stat_Artifact++;
                }
				break;

			case AchiToUnlock.SunkenCity:
				if (stat_Sunken == 0)
				{
                    stat_Sunken++;
                }
				break;

			case AchiToUnlock.Avatar:
				if (stat_Avatar == 0)
				{
                    stat_Avatar++;
                }
				break;

			case AchiToUnlock.Ship:
				if (stat_Ship == 0)
				{
                    stat_Ship++;
                }
				break;

			case AchiToUnlock.Sun:
				if (stat_Sun == 0)
				{
                    stat_Sun++;
                }
				break;
		}

	}

	/// <summary>
	/// stat_population changes only in PopulationMax and is not loaded from Steam, so this returns
	/// 1 after PopulationMax has been called this session and 0 otherwise.
	/// </summary>
	public int GetPopulationMax()
	{
		return stat_population;
	}

	//-----------------------------------------------------------------------------
	// Purpose: Unlock this achievement
	//-----------------------------------------------------------------------------
	private void UnlockAchievement(Achievement_t achievement)
	{
		// The flag is set locally first so Update's loop skips this entry from now on, even before
		// Steam confirms.
		achievement.m_bAchieved = true;
		SteamUserStats.SetAchievement(achievement.m_eAchievementID.ToString());
		// Raising the store flag makes the store block at the end of the current Update send the
		// unlock along with the stats.
		m_bStoreStats = true;
	}

	public void StoreStats()
	{
		// Public entry for forcing a write. It takes effect at the end of the next Update that
		// runs with valid stats, and the flag stays set until a StoreStats call succeeds.
		m_bStoreStats = true;
	}
	//-----------------------------------------------------------------------------
	// Purpose: We have stats data from Steam. It is authoritative, so update
	//			our data with those results now.
	//-----------------------------------------------------------------------------
	private void OnUserStatsReceived(UserStatsReceived_t pCallback)
	{
		// Also guards the synthetic call made from OnUserStatsStored.
		if (!SteamManager.Initialized)
			return;

		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_GameID == pCallback.m_nGameID)
		{
			// Only an OK result loads values. Any other result leaves m_bStatsValid as it was, so
			// Update keeps skipping evaluation and storing if no load has succeeded yet.
			if (EResult.k_EResultOK == pCallback.m_eResult)
			{
				Debug.Log("Received stats and achievements from Steam\n");

				m_bStatsValid = true;

				// load achievements
				foreach (Achievement_t ach in m_Achievements)
				{
					// GetAchievement writes the achieved flag straight into the entry through out.
					// The foreach variable cannot be reassigned, but its fields can be written
					// because Achievement_t is a class.
					if (SteamUserStats.GetAchievement(ach.m_eAchievementID.ToString(), out ach.m_bAchieved))
					{
						ach.m_strName = SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "name");
						ach.m_strDescription = SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "desc");
					}
					else
					{
						// On failure the placeholder name from m_Achievements is kept, and only a
						// warning is logged.
						Debug.LogWarning("SteamUserStats.GetAchievement failed for Achievement " + ach.m_eAchievementID + "\nIs it registered in the Steam Partner site?");
					}
				}



                // load stats
                SteamUserStats.GetStat("kills_1", out stat_TotalKills);
				// Each GetStat overwrites the in-memory counter with Steam's value. Increments
				// recorded locally before this callback are replaced by the loaded values.
				SteamUserStats.GetStat("minerals", out stat_minerals);
				SteamUserStats.GetStat("meat", out stat_food);
				SteamUserStats.GetStat("dna", out stat_dnaDone);

				SteamUserStats.GetStat("normal", out stat_NormalComplete);
				SteamUserStats.GetStat("hard", out stat_HardComplete);

				SteamUserStats.GetStat("itemDrops", out stat_itemDrops);
				SteamUserStats.GetStat("chests", out stat_chests);

				SteamUserStats.GetStat("hiveRes", out stat_hiveRess);
				SteamUserStats.GetStat("hunt", out stat_hunt);
				SteamUserStats.GetStat("advisor", out stat_skipAdvisor);
				SteamUserStats.GetStat("goldpiles", out stat_goldPiles);

				SteamUserStats.GetStat("chest1", out chest1);
				SteamUserStats.GetStat("chest2", out chest2);
				SteamUserStats.GetStat("chest3", out chest3);
				SteamUserStats.GetStat("chest4", out chest4);
				SteamUserStats.GetStat("chest5", out chest5);
				SteamUserStats.GetStat("chest6", out chest6);
				SteamUserStats.GetStat("chest7", out chest7);
				SteamUserStats.GetStat("chest8", out chest8);
				SteamUserStats.GetStat("chest9", out chest9);
				SteamUserStats.GetStat("chest10", out chest10);

				SteamUserStats.GetStat("beast1", out beastTag1);
				SteamUserStats.GetStat("beast2", out beastTag2);
				SteamUserStats.GetStat("beast3", out beastTag3);
				SteamUserStats.GetStat("beast4", out beastTag4);
				SteamUserStats.GetStat("beast5", out beastTag5);
			}
			else
			{
				// m_bStatsValid is not set here, so evaluation and storing stay suspended.
				Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
			}
		}
	}

	//-----------------------------------------------------------------------------
	// Purpose: Our stats data was stored!
	//-----------------------------------------------------------------------------
	private void OnUserStatsStored(UserStatsStored_t pCallback)
	{
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_GameID == pCallback.m_nGameID)
		{
			// OK means the server accepted every value that was set and the achievements flagged
			// before the store.
			if (EResult.k_EResultOK == pCallback.m_eResult)
			{
				Debug.Log("StoreStats - success");
			}
			else if (EResult.k_EResultInvalidParam == pCallback.m_eResult)
			{
				// One or more stats we set broke a constraint. They've been reverted,
				// and we should re-iterate the values now to keep in sync.
				Debug.Log("StoreStats - some failed to validate");
				// Fake up a callback here so that we re-load the values.
				UserStatsReceived_t callback = new UserStatsReceived_t();
				// The synthetic callback carries an OK result and this game's ID, so it passes
				// both checks in OnUserStatsReceived. All flags and counters are then reloaded
				// from Steam's reverted values.
				callback.m_eResult = EResult.k_EResultOK;
				callback.m_nGameID = (ulong)m_GameID;
				OnUserStatsReceived(callback);
			}
			else
			{
				Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
			}
		}
	}

	//-----------------------------------------------------------------------------
	// Purpose: An achievement was stored
	//-----------------------------------------------------------------------------
	private void OnAchievementStored(UserAchievementStored_t pCallback)
	{
		// We may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_GameID == pCallback.m_nGameID)
		{
			// A zero m_nMaxProgress marks a full unlock. A nonzero value is a progress
			// notification that reports current and maximum progress.
			if (0 == pCallback.m_nMaxProgress)
			{
				Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
			}
			else
			{
				Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
			}
		}
	}

    /// <summary>
    /// Unity creates MonoBehaviour instances itself; all setup happens in OnEnable, not here.
    /// </summary>
    public SteamStatsAndAchievements()
    {
    }
}
