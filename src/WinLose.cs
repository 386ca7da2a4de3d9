/*
 * Shows a shared end-of-mission panel in place of the older win and lose screens. Update waits
 * until MissionCompleted reports an outcome, checks which older screen is showing, and calls
 * Victory or Defeat. Those toggle the matching child, show the button border, rebind its three
 * buttons and reveal the map through FogOfWarGenerator. The button handlers reset time scale,
 * volume and save-menu counters, then load the scene for a replay, the next mission, a restart or
 * the main menu.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class WinLose : MonoBehaviour
{
    /// <summary>
    /// Third child of this object; its children are, in order, the exit or play-again button, the
    /// load-game button and the continue or restart button.
    /// </summary>
    private GameObject border;
    [SerializeField] private GameObject oldWinScreen;
    [SerializeField] private GameObject oldLoseScreen;
    private Button exitPlayAgainButton;
    private Button loadGameButton;
    private Button continueRestartButton;
    private TextMeshProUGUI exitText;
    private TextMeshProUGUI continueText;
    private bool reminderActive = false;
    void Awake()
    {
        border = transform.GetChild(2).gameObject;
        reminderActive = oldWinScreen == null || oldLoseScreen == null;
    }

    void Start()
    {
        exitPlayAgainButton = border.transform.GetChild(0).GetComponent<Button>();
        loadGameButton = border.transform.GetChild(1).GetComponent<Button>();
        continueRestartButton = border.transform.GetChild(2).GetComponent<Button>();
        exitText = exitPlayAgainButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
        continueText = continueRestartButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
    }

    void Update()
    {
        // Once the border is active this check stops, so each outcome is handled only once while
        // the panel stays shown.
        if (MissionCompleted.Instance.WonOrLost && !border.activeInHierarchy)
        {
            // Exactly one of the two older screens must be active; if both or neither are active,
            // the code only logs.
            if (oldWinScreen.activeInHierarchy && !oldLoseScreen.activeInHierarchy)
                Victory();
            else if (oldLoseScreen.activeInHierarchy && !oldWinScreen.activeInHierarchy)
                Defeat();
            else
                Debug.Log("Ok.",this);
        }
    }

    void Victory()
    {
        // Child 0 is the victory panel and child 1 the defeat panel; Defeat toggles them the other
        // way.
        transform.GetChild(0).gameObject.SetActive(true);
        transform.GetChild(1).gameObject.SetActive(false);

        border.SetActive(true);
        // Listeners are cleared before adding, so each button runs a single handler even if the
        // panel is set up again.
        exitPlayAgainButton.onClick.RemoveAllListeners();
        exitPlayAgainButton.onClick.AddListener(() => PlayAgainButton());
        exitText.text = "Play Again";
        // The load-game button is hidden after a win.
        loadGameButton.gameObject.SetActive(false);
        continueRestartButton.onClick.RemoveAllListeners();
        continueRestartButton.onClick.AddListener(() => ContinueButton());
        continueText.text = "Continue";
        FogOfWarGenerator.Instance.manualDisable = true;
        FogOfWarGenerator.Instance.fogOfWarDisabled = true;
        FogOfWarGenerator.Instance.showAllUnits = true;
        // Award difficulty and story achievements after the last level
        if (NextLevelName() == "Intro11")
        {
            Debug.Log("Awarding Achievements");
            // Requires Steam and PermanentInfo; without them no achievement is given. A difficulty
            // below 0 counts as Normal and one above 2 earns no difficulty achievement, but the
            // story achievement is given for any value.
            if (SteamManager.Initialized && SteamStatsAndAchievements.instance != null && PermanentInfo.instance != null)
            {
                if (PermanentInfo.instance.difficulty <= 0)          //0 == Normal
                {
                    SteamStatsAndAchievements.instance.DifficultyNormalDone();
                }
                if (PermanentInfo.instance.difficulty == 1)          //1 == Hard
                {
                    SteamStatsAndAchievements.instance.DifficultyHardDone();
                }
                if (PermanentInfo.instance.difficulty == 2)          //2 == Insane
                {
                    SteamStatsAndAchievements.instance.DifficultyInsaneDone();
                }
                SteamStatsAndAchievements.instance.StoryAchi(AchiToUnlock.Sun);
            }
        }
    }


    public void PlayAgainButton()
    {
        if (SteamManager.Initialized && SteamStatsAndAchievements.instance != null)
        {
            SteamStatsAndAchievements.instance.StoreStats();
        }
        // Restores the volume from Options, or full volume when Options is missing.
        AudioListener.volume = Options.instance != null ? Options.instance.volume : 1f;
        Controls.scrollOff = false;
        if (PermanentInfo.instance != null)
        {
            PermanentInfo.instance.loadedFromSave = false;
        }
        if (SaveMenu.instance != null)
        {
            SaveMenu.instance.seenCutscenesAmount = 0;
            SaveMenu.instance.seenOtherCutscenesAmount = 0;
            SaveMenu.instance.doneObjAmount = 0;
        }
        Time.timeScale = 1f;
        // Rebuilds the current scene name from its level number so the same mission starts again.
        string levelToLoad = "Intro" + PermanentInfo.LevelNumStr(Application.loadedLevelName);
        Debug.Log("Switching to " + levelToLoad);
        Application.LoadLevel(levelToLoad);
    }

    /// <summary>
    /// Loads the following mission; unlike PlayAgainButton, it neither stores stats nor clears
    /// scrollOff.
    /// </summary>
    public void ContinueButton()
    {
        AudioListener.volume = Options.instance != null ? Options.instance.volume : 1f;
        if (PermanentInfo.instance != null)
        {
            PermanentInfo.instance.loadedFromSave = false;
        }
        if (SaveMenu.instance != null)
        {
            SaveMenu.instance.seenCutscenesAmount = 0;
            SaveMenu.instance.seenOtherCutscenesAmount = 0;
            SaveMenu.instance.doneObjAmount = 0;
        }
        Time.timeScale = 1f;
        Application.LoadLevel(NextLevelName());
    }

    /// <summary>
    /// Drops the first three characters of the scene name and parses the rest as the level number.
    /// For example, 4 gives Intro05, 9 gives Intro10, and 10 or more gives Intro11; a failed parse
    /// returns the main menu scene.
    /// </summary>
    string NextLevelName()
    {
        int levelNumber;
        if (!Int32.TryParse(Application.loadedLevelName.Remove(0, 3), out levelNumber))
        {
            Debug.LogError("ParseFailed on levelname");
            return "CanvasMainMenu";
        }
        if (levelNumber < 9)
        {
            return "Intro0" + (levelNumber + 1);
        }
        if (levelNumber == 9)
        {
            return "Intro10";
        }

        return "Intro11";
    }

    void Defeat()
    {
        transform.GetChild(0).gameObject.SetActive(false);
        transform.GetChild(1).gameObject.SetActive(true);

        border.SetActive(true);
        exitPlayAgainButton.onClick.RemoveAllListeners();
        exitPlayAgainButton.onClick.AddListener(() => ExitButton());
        exitText.text = "Exit";
        loadGameButton.onClick.RemoveAllListeners();
        loadGameButton.onClick.AddListener(() => LoadGameButton());
        continueRestartButton.onClick.RemoveAllListeners();
        continueRestartButton.onClick.AddListener(() => RestartButton());
        continueText.text = "Restart";
        FogOfWarGenerator.Instance.manualDisable = true;
        // After a loss the fog is forced on, whereas a win disables it; all units are shown in
        // both cases.
        FogOfWarGenerator.Instance.forceEnabled = true;
        FogOfWarGenerator.Instance.showAllUnits = true;
    }

    public void ExitButton()
    {
        Time.timeScale = 1f;
        Controls.scrollOff = false;
        if (SteamManager.Initialized && SteamStatsAndAchievements.instance != null)
        {
            SteamStatsAndAchievements.instance.StoreStats();
        }
        // In the editor, a missing PermanentInfo just returns to the menu and logs an error.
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

    /// <summary>
    /// Hands off to the pause menu's load handling.
    /// </summary>
    public void LoadGameButton()
    {
        CanvasPauseMenu.Instance.LoadButton();
    }

    public void RestartButton()
    {
        if (SteamManager.Initialized && SteamStatsAndAchievements.instance != null)
        {
            SteamStatsAndAchievements.instance.StoreStats();
        }
        AudioListener.volume = Options.instance != null ? Options.instance.volume : 1f;
        Controls.scrollOff = false;
        if (PermanentInfo.instance != null)
        {
            // Unlike PlayAgainButton, this also sets levelRestarted.
            PermanentInfo.instance.levelRestarted = true;
            PermanentInfo.instance.loadedFromSave = false;
        }
        if (SaveMenu.instance != null)
        {
            SaveMenu.instance.seenCutscenesAmount = 0;
            SaveMenu.instance.seenOtherCutscenesAmount = 0;
            SaveMenu.instance.doneObjAmount = 0;
        }
        string levelToLoad = "Intro" + PermanentInfo.LevelNumStr(Application.loadedLevelName);
        if (levelToLoad == "Intro02")       // This scene is named in lower case
        {
            levelToLoad = "intro02";
        }
        Debug.Log("Switching to " + levelToLoad);
        Time.timeScale = 1f;
        Application.LoadLevel(levelToLoad);
    }
}
