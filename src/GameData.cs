/*
 * Holds scene-wide game state, mostly as statics that one instance sets up in Awake: the player
 * list, UI references, the cutscene list, a shared game time and a count of units currently
 * playing audio. Awake rebuilds the player list with a default player and a neutral NPC player,
 * sets per-group unit caps, and either restores or snapshots the persistent inventory. Start then
 * gathers cutscenes and either hands off to save loading or schedules the start cutscene. Update
 * refreshes the time and fires two one-shot Steam achievements.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GameData : MonoBehaviour
{
	public static UIManager fontManager;
	public UIManager fontManagerInHierarchy;
	public static UIManager uiManager;
	public UIManager uiManagerInHierarchy;
	public Interface interfaceInHierarchy;
	public Cutscene hideAllCutsceneInHierarchy;
	public Cutscene startCutsceneInHierarchy;
	public Cutscene startFromLoad;
    public static Interface gui;
    public static List<Cutscene> cutscenes;
    public bool levelInitialized;
    public bool levelLoadedFromSave;

    public static GameData Instance;
    public DebugSettings debugSettings { get; private set; }

    public List<Transform> mineralSpots = new List<Transform>();
	public List<Transform> foodSpots = new List<Transform>();
    public List<SaveDataStructures.PDestroyed> destroyedUnits = new List<SaveDataStructures.PDestroyed>();
	
	//Public list for holding available players
	public static List<PlayerClass> players =  new List<PlayerClass>();
	
	//Our game time
	public static float time = 0;
	
	public static int MaxUnitSounds = 7;
	public static int UnitSounds = 0;
	public static bool debugging = false;
    public int techLevel = 0;
    public GameObject permanenInfo;

    public Dictionary<UnitGroupTypes, float> unitMaxAmounts;

    void Awake()
	{
        // The last GameData to run Awake becomes the static Instance; an earlier one is
        // overwritten, not destroyed.
        Instance = this;

        // In a menu scene the persistent object is created only if none named "PermanentObject"
        // exists, so returning to the menu does not duplicate it; the rename matters because Find
        // matches that exact name rather than the clone name.
        if (Application.loadedLevelName == "MainMenu" || Application.loadedLevelName == "CanvasMainMenu")
        {
            if (GameObject.Find("PermanentObject") == null)
            {
                GameObject temp = Instantiate(permanenInfo);
                temp.name = "PermanentObject";
            }
        }

        if (PermanentInfo.instance)
        {
            // A restart reloads the inventory captured when the level first began, then clears the
            // flag so the next normal start takes a fresh snapshot.
            if (PermanentInfo.instance.levelRestarted)
            {
                Debug.Log("Restoring inventory.." + PermanentInfo.instance.levelStartInventory.Length);

                PermanentInfo.instance.LoadInventory(PermanentInfo.instance.levelStartInventory);
                PermanentInfo.instance.levelRestarted = false;
            }
            else
            if (!(Application.loadedLevelName.StartsWith("MainMenu") || Application.loadedLevelName.StartsWith("CanvasMainMenu")))
            {
                Debug.Log("Saving level start inventory.. ver " + 5);
                PermanentInfo.instance.levelStartInventory = PermanentInfo.instance.SaveInventory(WIPSaveGame.PERMANENT_SAVE_VERSION);
            }
        }
  

        if(GameObject.Find("aoeCircle") == null)
        {
            Instantiate(Resources.Load("Prefabs/aoeCircle"));
        }

        // Statics survive scene changes, so without this the list would keep the previous level's
        // players.
        if (players != null) players.Clear();

        // Uses a DebugSettings found anywhere in the scene, else adds one here, so debugSettings
        // is not null when Start reads it.
        debugSettings = FindObjectOfType(typeof(DebugSettings)) as DebugSettings;
        if (debugSettings == null)
        {
            debugSettings = gameObject.AddComponent<DebugSettings>();
        }

		StartCoroutine(UnitsPlayingSound());
        
		time = Time.time;
		fontManager = fontManagerInHierarchy;
		uiManager = uiManagerInHierarchy;
        gui = interfaceInHierarchy;
		//Creating two players by default
		players.Add(new PlayerClass());
		// Each player's index matches its list position, so this first player gets 0 and the
		// neutral NPC below gets 1.
		players[players.Count - 1].index = (players.Count - 1);
		
		players.Add(new PlayerClass());
		players[players.Count - 1].neutral = true;
		players[players.Count - 1].npc = true;
        players[players.Count - 1].index = players.Count - 1;

        // Avatar and HiveQueen are capped at 1 and the other groups at 200; Dictionary.Add throws
        // on a repeated key, so each group may appear only once.
        unitMaxAmounts = new Dictionary<UnitGroupTypes, float>();
        unitMaxAmounts.Add(UnitGroupTypes.Avatar, 1);
        unitMaxAmounts.Add(UnitGroupTypes.HiveQueen, 1);
        unitMaxAmounts.Add(UnitGroupTypes.HunterSquad, 200);
        unitMaxAmounts.Add(UnitGroupTypes.LegionnaireSquad, 200);
        unitMaxAmounts.Add(UnitGroupTypes.Medic, 200);
        unitMaxAmounts.Add(UnitGroupTypes.Rhino, 200);
        unitMaxAmounts.Add(UnitGroupTypes.Wasp, 200);
        unitMaxAmounts.Add(UnitGroupTypes.Worker, 200);
        unitMaxAmounts.Add(UnitGroupTypes.Behemoth, 200);
    }

	void Start()
	{
        // Rebuilt on every Start, so it holds only the cutscenes present in the current scene.
        cutscenes = new List<Cutscene>();
        foreach (Cutscene cut in FindObjectsOfType(typeof(Cutscene)))
            cutscenes.Add(cut);

        // When loading from a save, SaveMenu takes over and neither intro cutscene is scheduled.
        if (PermanentInfo.instance != null && PermanentInfo.instance.loadedFromSave)
        {
            SaveMenu.instance.OnLevelLoad();
            return;
        }


        if (!debugSettings.SkipStartCutscene && !levelLoadedFromSave)
        {
            if (hideAllCutsceneInHierarchy != null)
            {
				hideAllCutsceneInHierarchy.Play();
            }
            // The start cutscene is delayed one second, after the hide-all cutscene has been
            // started.
            Invoke("PlayStartCutscene", 1f);
        }
    }

    private void PlayStartCutscene()
    {
        // Plays the start cutscene only if it has never played and the level is not a loaded one;
        // otherwise a loaded level plays startFromLoad, and in any other case nothing plays.
        if (startCutsceneInHierarchy != null && startCutsceneInHierarchy.PlayedCount == 0 && !levelLoadedFromSave)
        {
            startCutsceneInHierarchy.Play();
            return;
        }

        if (levelLoadedFromSave)
        {
            startFromLoad.Play();
        }
    }

	private void FixedUpdate()
	{
	}
	
    public float turretCount = 0;
    public float turretDmg = 0;
    bool turretChecked = false;

	void Update()
	{
		time = Time.time;
        if (SteamManager.Initialized && SteamStatsAndAchievements.instance != null)
        {
            // Player 0 is checked; the flag makes the achievement call happen at most once per
            // GameData instance.
            if (players[0].population >= 200 && !populationChecked)
            {
                SteamStatsAndAchievements.instance.PopulationMax();
                populationChecked = true;
            }


            // Requires at least 5 turrets and 2500 total turret damage (25 * 100), again reported
            // only once.
            if (turretCount >= 5 && turretDmg >= 25 * 100 && !turretChecked)
            {
                SteamStatsAndAchievements.instance.TurretDone();
                turretChecked = true;
            }
        }
	}

    bool populationChecked = false;
    
    public bool legoAchiFailed = false;
    public bool noFishAchiFailed = false;

    /// <summary>
    /// Cutscenes flagged fakeScene are ignored, so only a real playing cutscene returns true.
    /// </summary>
    public static bool CutSceneIsPlaying()
    {
		for (int i = 0; i < cutscenes.Count; i++)
        {
            Cutscene cutscene = cutscenes[i];
            if (cutscene.IsPlaying && !cutscene.fakeScene)
                return true;
        }
        return false;
    }
	
	/// <summary>
	/// Every half second UnitSounds is reset and recounted from every player's units, skipping null
	/// units and units without a playing AudioSource.
	/// </summary>
	IEnumerator UnitsPlayingSound()
	{
		while(true)
		{
			yield return new WaitForSeconds(0.5f);
			UnitSounds = 0;
			foreach(PlayerClass p in players)
			{
				foreach(Unit u in p.GetUnits())
				{
					if(u != null && u.GetComponent<AudioSource>() != null && u.GetComponent<AudioSource>().isPlaying)
					{
						UnitSounds++;
					}
				}
			}
		}
	}

	/// <summary>
	/// After players are removed or reordered, each index is reset to its list position and any AI
	/// controller updates its units and buildings to match.
	/// </summary>
	public static void UpdatePlayerIndexes()
	{
		for(int i=0; i<players.Count; i++)
		{
			players[i].index = i;
			if(players[i].AI != null)
			{
				players[i].AI.UpdateUnitAndBuildinPlayerIndex();
			}
		}
	}
}
