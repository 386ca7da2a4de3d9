/*
 * Runs the in-game pause menu. The Menu button toggles the panel under the first child and freezes
 * time through Time.timeScale. The panel's buttons can open a shared options canvas in save, load
 * or options mode, restart the level, or return to the main menu. The options canvas is created on
 * demand when CanvasOptions.Instance is missing; the next Update then enables its component and
 * hides it. Start caches the panel buttons in child order, and entries 2 and 3 are treated as the
 * save and load buttons, which are greyed out while a cutscene plays.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CanvasPauseMenu : MonoBehaviour
{
    private bool MenuActive = false;

    [SerializeField]
    private GameObject canvasOptionsPrefab;
    /// <summary>
    /// Set by SpawnOptionsMenu and cleared by the next Update once the new options canvas has been
    /// enabled and hidden.
    /// </summary>
    private bool canvasOptionsJustSpawned;

    private Button[] buttons;
    private Image saveButtonImage;
    private Image loadButtonImage;
    [SerializeField]
    private Color disabledSaveColor;
    private Color defaultSaveColor;

    public static CanvasPauseMenu Instance;

    void Awake () {
        if(Instance == null)
        {
            Instance = this;
        }
        else
        {
            // Only the duplicate component is removed; its GameObject stays.
            Destroy(this);
        }
	}

    void Start()
    {
        if (CanvasOptions.Instance == null)
        {
            SpawnOptionsMenu();
        }
        // The options canvas starts hidden until a menu button opens it.
        CanvasOptions.Instance.gameObject.SetActive(false);
        
        // The panel starts hidden, which matches MenuActive starting false.
        transform.GetChild(0).gameObject.SetActive(false);

        buttons = new Button[transform.GetChild(0).GetChild(0).childCount];
        for (int i = 0; i < transform.GetChild(0).GetChild(0).childCount; i++)
        {
            buttons[i] = transform.GetChild(0).GetChild(0).GetChild(i).GetComponent<Button>();
        }

        // These depend on the save and load buttons being the third and fourth children of the
        // button container.
        saveButtonImage = buttons[2].gameObject.GetComponent<Image>();
        loadButtonImage = buttons[3].gameObject.GetComponent<Image>();

        // The original colour is saved here so it can be restored after a cutscene greys the
        // buttons out.
        defaultSaveColor = saveButtonImage.color;
    }

    void Update()
    {
        if (canvasOptionsJustSpawned)
        {
            canvasOptionsJustSpawned = false;
            
            CanvasOptions.Instance.enabled = true;
            CanvasOptions.Instance.gameObject.SetActive(false);
        }

        // Menu presses are ignored while the inventory is open or after the mission is won or
        // lost.
        if (Input.GetButtonDown("Menu") && 
            InventoryUIManager.Instance.inventoryObject.activeInHierarchy == false && 
            MissionCompleted.Instance.WonOrLost == false)
        {
            // If options are open, Menu cancels them and closes the whole pause menu as well.
            if (CanvasOptions.Instance != null && CanvasOptions.Instance.gameObject.activeInHierarchy == true)
            {
                CanvasOptions.Instance.OptionsCancelButton();
                ContinueButton();
            }
            else
            {
                if (MenuActive == true)
                {
                    ContinueButton();
                }
                else
                {
                    MenuActive = true;
                }
                // The cursor is only shown or locked here during a cutscene.
                if(GameData.CutSceneIsPlaying() == true)
                {
                    // Unity 4.6 and earlier
                    Cursor.visible = MenuActive;
                    Screen.lockCursor = !MenuActive;
                }

                ActiveStateChanged();
            }
        }

        if(MenuActive == true)
        {
            // The panel buttons are disabled while the inventory or options sit on top of them.
            if (InventoryUIManager.Instance.inventoryObject.activeInHierarchy == true || CanvasOptions.Instance.gameObject.activeInHierarchy == true)
            {
                ButtonsInteractable(false);
            }
            else
            {
                ButtonsInteractable(true);
            }

            // This runs every frame while paused, so the save and load state follows the cutscene
            // state as it changes.
            if (GameData.CutSceneIsPlaying() == true)
            {
                buttons[2].interactable = false;
                saveButtonImage.color = disabledSaveColor;

                buttons[3].interactable = false;
                loadButtonImage.color = disabledSaveColor;
            }
            else
            {
                buttons[2].interactable = true;
                saveButtonImage.color = defaultSaveColor;

                buttons[3].interactable = true;
                loadButtonImage.color = defaultSaveColor;
            }
            
        }
    }

    public void ActiveStateChanged()
    {
        if(MenuActive == true)
        {
            // A time scale of 0 stops scaled time, which freezes gameplay that depends on
            // Time.deltaTime and on physics.
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }

        transform.GetChild(0).gameObject.SetActive(MenuActive);
    }

    private void SpawnOptionsMenu()
    {
        // A scene object named GenericCanvas has to exist to serve as the parent.
        Instantiate(canvasOptionsPrefab, GameObject.Find("GenericCanvas").transform);
        // Blocks
        TooltipObjectScript.Instance.gameObject.transform.SetAsLastSibling();
        canvasOptionsJustSpawned = true;
    }

    private void ButtonsInteractable(bool state)
    {
        for(int i = 0; i < buttons.Length; i++)
        {
            buttons[i].interactable = state;
        }
    }

    public void ContinueButton()
    {
        MenuActive = false;
        ActiveStateChanged();

        if (GameData.CutSceneIsPlaying() == true)
        {
            // Unity 4.6 and earlier
            Cursor.visible = MenuActive;
            Screen.lockCursor = !MenuActive;
        }

        Controls.scrollOff = false;
    }

    public void RestartLevelButton()
    {
		// Stats are stored first, and only if the stats manager is initialised and has an
		// instance.
		if (SteamManager.Initialized) {
			if( SteamStatsAndAchievements.instance != null ) {
				SteamStatsAndAchievements.instance.StoreStats();
			}
		}

        // The volume falls back to 1 when no Options instance exists.
        AudioListener.volume = (Options.instance != null) ? Options.instance.volume : 1;
        Controls.scrollOff = false;

        if (PermanentInfo.instance != null)
        {
            PermanentInfo.instance.levelRestarted = true;
            PermanentInfo.instance.loadedFromSave = false;
        }

		if (SaveMenu.instance != null) {
				SaveMenu.instance.seenCutscenesAmount = 0;
				SaveMenu.instance.seenOtherCutscenesAmount = 0;
				SaveMenu.instance.doneObjAmount = 0;
		}

        // Time scale is reset before the load so the new scene does not start paused, even after
        // restarting from the pause menu.
        Time.timeScale = 1;
        // The scene to load is the intro scene for the current level, named from "Intro" followed
        // by the level number string.
        string levelName = "Intro" + PermanentInfo.LevelNumStr(Application.loadedLevelName);
		Debug.Log("Switching to "+levelName);
		Application.LoadLevel(levelName);

    }

    public void SaveButton()
    {
        if(CanvasOptions.Instance == null)
        {
            SpawnOptionsMenu();
        }
        // The options canvas is reused through fixed child positions: child 1 holds the title
        // text, child 2 the options content and child 3 the save slot list.
        CanvasOptions.Instance.gameObject.SetActive(true);

        CanvasOptions.Instance.transform.GetChild(1).GetComponent<TMPro.TextMeshProUGUI>().text = "SAVE GAME";
        CanvasOptions.Instance.transform.GetChild(2).gameObject.SetActive(false);

        // harcoded child references
        CanvasOptions.Instance.transform.GetChild(3).gameObject.SetActive(true);


        // saving has to be set before SpawnSaveButtons so the slots are built in the right mode.
        CanvasOptions.Instance.saving = true;
        CanvasOptions.Instance.SpawnSaveButtons();
    }

    public void LoadButton()
    {
        if (CanvasOptions.Instance == null)
        {
            SpawnOptionsMenu();
        }
        CanvasOptions.Instance.gameObject.SetActive(true);

        CanvasOptions.Instance.transform.GetChild(1).GetComponent<TMPro.TextMeshProUGUI>().text = "LOAD GAME";
        CanvasOptions.Instance.transform.GetChild(2).gameObject.SetActive(false);

        // harcoded child references
        CanvasOptions.Instance.transform.GetChild(3).gameObject.SetActive(true);

        CanvasOptions.Instance.saving = false;
        CanvasOptions.Instance.SpawnSaveButtons();
    }

    public void OptionsButton()
    {
        if (CanvasOptions.Instance == null)
        {
            SpawnOptionsMenu();
        }
        CanvasOptions.Instance.gameObject.SetActive(true);

        CanvasOptions.Instance.transform.GetChild(1).GetComponent<TMPro.TextMeshProUGUI>().text = "OPTIONS";
        CanvasOptions.Instance.transform.GetChild(2).gameObject.SetActive(true);

        // harcoded child references
        CanvasOptions.Instance.transform.GetChild(3).gameObject.SetActive(false);

        // Children 1 to 3 of the options content are hidden, then the first is shown again, so
        // options always opens on that first child.
        for (int i = 1; i <= 3; i++)
        {
            CanvasOptions.Instance.transform.GetChild(2).GetChild(i).gameObject.SetActive(false);
        }
        CanvasOptions.Instance.transform.GetChild(2).GetChild(1).gameObject.SetActive(true);
    }

    public void ExitButton()
    {

        // Time scale is restored so the main menu does not open paused.
        Time.timeScale = 1;
        Controls.scrollOff = false;
		if (SteamManager.Initialized) {
			if( SteamStatsAndAchievements.instance != null ) {
				SteamStatsAndAchievements.instance.StoreStats();
			}
		}
        // In the editor, a missing PermanentInfo still lets the main menu load and logs an error
        // instead of setting the flags.
        if (PermanentInfo.instance == null && Application.isEditor)
        {
            Application.LoadLevel("CanvasMainMenu");
			Debug.LogError("PermanentInfo might be missing");
			return;
		}
        PermanentInfo.instance.levelRestarted = true;
        PermanentInfo.instance.loadedFromSave = false;
        Application.LoadLevel("CanvasMainMenu");
    }
}
