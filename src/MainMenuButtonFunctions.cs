/*
 * Drives the main menu built from InterfaceObject buttons: difficulty choice, a paged map picker,
 * the options and load screens, credits and exit. OnEnable subscribes each button to its handler
 * and OnDisable removes them, while Awake creates five reusable map slots and hides both panels.
 * Continue and New Game first run CheckUnlocks and open the difficulty panel, and isNewGame
 * records which of the two was pressed. DifficultyPressed then stores the difficulty and either
 * loads Intro01 or opens the map picker on the page of the last saved level. SetMaps fills the
 * slots for the current page through SetMap, which binds LoadMap to each unlocked slot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


public class MainMenuButtonFunctions : MonoBehaviour
{
    [SerializeField]
    private InterfaceObject continueButton;

    [SerializeField]
    private InterfaceObject newGameButton;

    [SerializeField]
    private InterfaceObject optionsButton;

    [SerializeField]
    private InterfaceObject creditsButton;

    [SerializeField]
    private InterfaceObject exitButton;

    [SerializeField]
    private InterfaceObject nextButton;

    [SerializeField]
    private InterfaceObject prevButton;

    [SerializeField]
    private InterfaceObject pageOneOfTwoLabel;

    [SerializeField]
    private InterfaceObject difficultySelection;

    [SerializeField]
    private InterfaceObject difficultyNormal;

    [SerializeField]
    private InterfaceObject difficultyHard;

    [SerializeField]
    private InterfaceObject difficultyInsane;

    [SerializeField]
    private InterfaceObject difficultySurvival;

    [SerializeField]
    private LoadingScreen loadingScreen;

    [SerializeField]
    private InterfaceObject mapSelectionBackgroundInterfaceObject;

    [SerializeField]
    private InterfaceObject mapsInterfaceObject;

    /// <summary>
    /// Page count for the map picker; Next stops at pages - 1.
    /// </summary>
    [SerializeField]
    private int pages = 2;

    /// <summary>
    /// Highest 1-based map number that can be opened. With 6, the slot for index 5 (map 6) follows
    /// the save data and every later one is locked.
    /// </summary>
    [SerializeField]
    private int limitToMap = 6;

    [SerializeField]
    private InterfaceObject mapSelectionCloseButton;

    [SerializeField]
    private InterfaceObject difficultySelectionCloseButton;

    [SerializeField]
    private InterfaceObject loadGameButton;

    /// <summary>
    /// Five slot groups created once in Awake and reused on every page; SetMaps rewrites their
    /// content.
    /// </summary>
    private List<InterfaceGroup> maps = new List<InterfaceGroup>();

    private int currentPage;

    /// <summary>
    /// Set by Continue (false) and New Game (true). DifficultyPressed reads it to choose between
    /// starting Intro01 and opening the map picker.
    /// </summary>
    private bool isNewGame;
    
    #region Events

    private void OnEnable()
    {
        this.continueButton.pressed += this.ContinuePressed;
        this.newGameButton.pressed += this.NewGamePressed;
        this.optionsButton.pressed += this.OptionsPressed;
        this.creditsButton.pressed += this.CreditsPressed;
        this.exitButton.pressed += this.ExitPressed;
        this.prevButton.pressed += this.Previous;
        this.nextButton.pressed += this.Next;
        this.loadGameButton.pressed += this.LoadGamePressed;

        // Close receives delegateParameter as its argument, so each close button is told which
        // panel to hide.
        this.mapSelectionCloseButton.pressedWithParameter += this.Close;
        this.mapSelectionCloseButton.delegateParameter = this.mapSelectionBackgroundInterfaceObject;

        this.difficultySelectionCloseButton.pressedWithParameter += this.Close;
        this.difficultySelectionCloseButton.delegateParameter = this.difficultySelection;
        
        // The parameter is the difficulty index passed to PermanentInfo.ChangeDifficulty: 0
        // normal, 1 hard, 3 survival. Insane gets 2 in CheckUnlocks, and only while it is
        // unlocked.
        this.difficultyNormal.pressedWithParameter += this.DifficultyPressed;
        this.difficultyNormal.delegateParameter = 0;

        this.difficultySurvival.pressedWithParameter += this.DifficultyPressed;
        this.difficultySurvival.delegateParameter = 3;

        this.difficultyHard.pressedWithParameter += this.DifficultyPressed;
        this.difficultyHard.delegateParameter = 1;
    }

    /// <summary>
    /// Removes the pressed and pressedWithParameter handlers subscribed in OnEnable.
    /// </summary>
    private void OnDisable()
    {
        this.continueButton.pressed -= this.ContinuePressed;
        this.newGameButton.pressed -= this.NewGamePressed;
        this.optionsButton.pressed -= this.OptionsPressed;
        this.creditsButton.pressed -= this.CreditsPressed;
        this.exitButton.pressed -= this.ExitPressed;
        this.prevButton.pressed -= this.Previous;
        this.nextButton.pressed -= this.Next;
        this.loadGameButton.pressed -= this.LoadGamePressed;

        this.mapSelectionCloseButton.pressedWithParameter -= this.Close;
        this.difficultySelectionCloseButton.pressedWithParameter -= this.Close;
        this.difficultyNormal.pressedWithParameter -= this.DifficultyPressed;
        this.difficultySurvival.pressedWithParameter -= this.DifficultyPressed;
        this.difficultyHard.pressedWithParameter -= this.DifficultyPressed;
    }

    public void Awake()
    {
        if (this.mapsInterfaceObject != null)
        {
            // The list is filled only when empty, so groups are not added twice.
            if (this.maps == null || this.maps.Count == 0)
            {
                this.maps = new List<InterfaceGroup>();
                this.maps.Add(this.mapsInterfaceObject.AddANewGroup());
                this.maps.Add(this.mapsInterfaceObject.AddANewGroup());
                this.maps.Add(this.mapsInterfaceObject.AddANewGroup());
                this.maps.Add(this.mapsInterfaceObject.AddANewGroup());
                this.maps.Add(this.mapsInterfaceObject.AddANewGroup());
            }

            // Both panels start hidden. The difficulty panel opens from Continue or New Game, and
            // the map panel opens from DifficultyPressed.
            this.mapSelectionBackgroundInterfaceObject.SetActive(false, true);
        }

        if (this.difficultySelection != null)
        {
            this.difficultySelection.SetActive(false, true);
        }
    }

    #endregion
    
    #region Methods

    private void ContinuePressed()
    {
        CheckUnlocks();

        if (this.mapSelectionBackgroundInterfaceObject == null)
        {
            Debug.LogError("There is no mapSelectionBackgroundInterfaceObject!");
            return;
        }

        if (Options.instance.optionsGUI != null && Options.instance.optionsGUI.optionsMenu.activeInHierarchy)
        {
            Options.instance.optionsGUI.DiscardAndClose();
        }

        if (this.difficultySelection == null)
        {
            Debug.LogError("There is no DifficultySelection");
            return;
        }


        this.isNewGame = false;

        // Pressing Continue again while the panel is open closes it. Survival is hidden each time
        // the panel is toggled from Continue or New Game.
        this.difficultySelection.SetActive(!this.difficultySelection.Active, true);
        this.mapSelectionBackgroundInterfaceObject.SetActive(false, true);
        difficultySurvival.SetActive(false, true);
    }

    private void Close(object panelObject)
    {
        // The parameter must be an InterfaceObject. Any other type becomes null through as, and
        // the next line then throws NullReferenceException.
        InterfaceObject panel = panelObject as InterfaceObject;

        panel.SetActive(false, true);
    }

    private void DifficultyPressed(object difficulty)
    {
        if (PermanentInfo.instance != null) {
            // The unbox cast needs a boxed int, which is what OnEnable and CheckUnlocks store in
            // delegateParameter.
            PermanentInfo.instance.ChangeDifficulty((int)difficulty);
        }

        // Choosing a difficulty resets the SaveMenu cutscene and objective counters, for a new
        // game and a continued one alike.
        if (SaveMenu.instance != null) {
            SaveMenu.instance.seenCutscenesAmount = 0;
            SaveMenu.instance.seenOtherCutscenesAmount = 0;
            SaveMenu.instance.doneObjAmount = 0;
        }

        if (this.mapSelectionBackgroundInterfaceObject == null)
        {
            Debug.LogError("There is no mapSelectionBackgroundInterfaceObject!");
            return;
        }

        if (this.isNewGame)
        {
            this.mapSelectionBackgroundInterfaceObject.SetActive(false, true);
            this.difficultySelection.SetActive(false, true);

            this.loadingScreen.LoadLevelAsync("Intro01");
        }
        else
        {
            this.difficultySelection.SetActive(false, true);
            this.mapSelectionBackgroundInterfaceObject.SetActive(!this.mapSelectionBackgroundInterfaceObject.Active, true);
            // Passing true jumps the picker to the page that holds the last saved level.
            SetMaps(true);
        }
    }

    /// <summary>
    /// Insane unlocks when the game has been completed, or when Steam stats record a normal or hard
    /// completion. Each call removes the handler and adds it back only when unlocked, so it is
    /// attached at most once.
    /// </summary>
    private void CheckUnlocks() {
        if (SteamStatsAndAchievements.instance != null) {
            if (SteamStatsAndAchievements.instance.stat_HardComplete == 0 && SteamStatsAndAchievements.instance.stat_NormalComplete == 0 && !PermanentInfo.instance.gameComplete) {
                // Removing a delegate that is not in the invocation list leaves it unchanged, so
                // this branch can run on every call.
                difficultyInsane.pressedWithParameter -= DifficultyPressed;
                difficultyInsane.SpriteName = "DifficultyInsanityNoGlowNeutral";
                difficultyInsane.HoverSpriteName = "DifficultyInsanityNoGlowNeutral";
                difficultyInsane.DownSpriteName = "DifficultyInsanityNoGlowNeutral";
                difficultyInsane.tooltip = "Unlocked by completing the game on any difficulty";
            } 
            else {
                difficultyInsane.pressedWithParameter -= DifficultyPressed;
                difficultyInsane.pressedWithParameter += DifficultyPressed;
                difficultyInsane.delegateParameter = 2;
                difficultyInsane.SpriteName = "DifficultyInsanityNoGlowBluetint";
                difficultyInsane.HoverSpriteName = "DifficultyInsanityBlue";
                difficultyInsane.DownSpriteName = "DifficultyInsanityNoGlowBluetint";
                difficultyInsane.tooltip = "Enemies have greatly increased health and damage";
            }
        }
        else {
            // Without the Steam stats object, only PermanentInfo.gameComplete decides.
            if (!PermanentInfo.instance.gameComplete) {
                difficultyInsane.pressedWithParameter -= DifficultyPressed;
                difficultyInsane.SpriteName = "DifficultyInsanityNoGlowNeutral";
                difficultyInsane.HoverSpriteName = "DifficultyInsanityNoGlowNeutral";
                difficultyInsane.DownSpriteName = "DifficultyInsanityNoGlowNeutral";
                difficultyInsane.tooltip = "Unlocked by completing the game on any difficulty";
            }
            else if (PermanentInfo.instance.gameComplete) {
                difficultyInsane.pressedWithParameter -= DifficultyPressed;
                difficultyInsane.pressedWithParameter += DifficultyPressed;
                difficultyInsane.delegateParameter = 2;
                difficultyInsane.SpriteName = "DifficultyInsanityNoGlowBluetint";
                difficultyInsane.HoverSpriteName = "DifficultyInsanityBlue";
                difficultyInsane.DownSpriteName = "DifficultyInsanityNoGlowBluetint";
                difficultyInsane.tooltip = "Enemies have greatly increased health and damage";
            }
        }
    }

    private void SetMaps(bool setCurrentPageToLast = false)
    {
        int levelNum = 1;

        if (PermanentInfo.instance != null) 
        {
            // levelNum stays 1 when there is no PermanentInfo. Otherwise LevelNum converts the
            // saved level, and its success flag is only logged.
            bool success = PermanentInfo.LevelNum(PermanentInfo.instance.savedLevel, out levelNum);
            Debug.Log("Last unlocked level: " + PermanentInfo.instance.savedLevel + ", LevelNum success = " + success);
        }



        if (setCurrentPageToLast)
        {
            // Five maps per page: levelNum 1 to 5 gives page 0, and 6 to 10 gives page 1.
            this.currentPage = (levelNum - 1) / 5;
        }

        // Slots are refreshed only while the map panel is open. Previous and Next pressed while it
        // is hidden change currentPage without redrawing.
        if (this.mapSelectionBackgroundInterfaceObject.Active)
        {
            if (this.currentPage == 0)
            {
                // A slot is locked when levelNum is at or below its zero-based index, so map N
                // opens once levelNum reaches N. Map 1 is never locked by save data.
                this.SetMap(this.maps[0], "map1", false, "Act 1", 0);
                this.SetMap(this.maps[1], "map2", levelNum <= 1, "Act 2", 1);
                this.SetMap(this.maps[2], "map3", levelNum <= 2, "Act 3", 2);
                this.SetMap(this.maps[3], "map4", levelNum <= 3, "Act 4", 3);
                this.SetMap(this.maps[4], "map5", levelNum <= 4, "Act 5", 4);
            } 
            else
            {
                // On page 1 mapNum is 4, so the slots show maps 6 to 10 with indices 5 to 9.
                int mapNum = this.currentPage * (this.currentPage == 1 ? 4 : 5);
                this.SetMap(this.maps[0], "map" + (mapNum + 2), levelNum <= (mapNum + 1), "Act " + (mapNum + 2), mapNum + 1);
                this.SetMap(this.maps[1], "map" + (mapNum + 3), levelNum <= (mapNum + 2), "Act " + (mapNum + 3), mapNum + 2);
                this.SetMap(this.maps[2], "map" + (mapNum + 4), levelNum <= (mapNum + 3), "Act " + (mapNum + 4), mapNum + 3);
                this.SetMap(this.maps[3], "map" + (mapNum + 5), levelNum <= (mapNum + 4), "Act " + (mapNum + 5), mapNum + 4);
                this.SetMap(this.maps[4], "map" + (mapNum + 6), levelNum <= (mapNum + 5), "Act " + (mapNum + 6), mapNum + 5);
            }

            // Previous and Next are greyed out at the first and last page.
            if (this.currentPage == 0)
            {
                prevButton.Color = new Color(0.3f, 0.3f, 0.3f);
            }
            else
            {
                prevButton.Color = Color.white;
            }

            if (this.currentPage >= this.pages - 1)
            {
                nextButton.Color = new Color(0.3f, 0.3f, 0.3f);
            }
            else
            {
                nextButton.Color = Color.white;
            }

            this.pageOneOfTwoLabel.Text = "Page " + (this.currentPage + 1) + " of " + this.pages;
        }
    }

    private void Previous()
    {
        if (this.currentPage > 0)
        {
            this.currentPage--;
            this.SetMaps();
        }
    }

    private void Next()
    {
        if (this.currentPage < this.pages - 1)
        {
            this.currentPage++;
            this.SetMaps();
        }
    }

    private void SetMap(InterfaceGroup iGroup, string name, bool locked, string mapLabel, int index)
    {
        // Each slot group must contain these five named objects.
        InterfaceObject border = iGroup.interfaceObjectsByName["mapIconBackground"];
        InterfaceObject item = iGroup.interfaceObjectsByName["mapIcon"];
        InterfaceObject lockIcon = iGroup.interfaceObjectsByName["mapIconLock"];
        InterfaceObject mapTitle = iGroup.interfaceObjectsByName["mapName"];
        InterfaceObject vines = iGroup.interfaceObjectsByName["mapVineBorder"];

        // Maps past limitToMap are always locked. With limitToMap 6, index 5 keeps its save-based
        // state and index 6 is locked.
        locked = index + 1 <= this.limitToMap ? locked : true;

        // Random.Range with ints excludes the maximum, so the vine variant is 1, 2 or 3. The open
        // and closed sprites share both the variant and the flip, so they match.
        int vineTexture = UnityEngine.Random.Range(1, 4);
        bool vineFlip = UnityEngine.Random.Range(0, 2) == 0;

        mapTitle.Text = mapLabel;
        item.SpriteName = name;
        vines.SpriteName = string.Format("mapIconVines_{0}_open", vineTexture);
        lockIcon.SpriteName = string.Format("mapIconVines_{0}_closed", vineTexture);

        vines.angle = vineFlip ? Mathf.PI : 0f;
        lockIcon.angle = vineFlip ? Mathf.PI : 0f;

        // Dividing Color.white by 3 also divides alpha, so alpha is restored to 1 below, leaving a
        // dimmed but opaque icon.
        item.Color = locked ? Color.white / 3f : Color.white;
        Color tempColor = item.Color;
        tempColor.a = 1f;
        item.Color = tempColor;
        lockIcon.SetActive(locked);

        // The position is reset before offsetting, so repeated calls do not add up. Slots 0, 1 and
        // 2 form a top row at left, centre and right; slots 3 and 4 sit half a step in and 1.45
        // heights lower.
        border.transform.localPosition = Vector3.zero;

        if (index % 5 == 0)
        {
            border.transform.localPosition -= new Vector3(border.ScaledSize.x * 1.125f, 0f, 0f);
        }
        else if (index % 5 == 2)
        {
            border.transform.localPosition += new Vector3(border.ScaledSize.x * 1.125f, 0f, 0f);
        }
        else if (index % 5 == 3)
        {
            border.transform.localPosition -= new Vector3(border.ScaledSize.x * 1.125f / 2f, border.ScaledSize.y * 1.45f, 0f);
        }
        else if (index % 5 == 4)
        {
            border.transform.localPosition += new Vector3(border.ScaledSize.x * 1.125f / 2f, -(border.ScaledSize.y * 1.45f), 0f);
        }

        Vector3 tempVector3 = border.transform.localPosition;
        tempVector3.z = -1;
        border.transform.localPosition = tempVector3;

        // Plain assignment replaces whatever handler a previous page left on this reused slot, so
        // a press loads only the map now shown.
        if (!locked)
        {
            border.pressedWithParameter = this.LoadMap;
            // The level number is 1-based: slot index 5 loads level 6.
            border.delegateParameter = index + 1;
        }
        else
        {
            border.pressedWithParameter = null;
        }

        border.ReDraw(true);
    }

    private void LoadMap(object delegateObject)
    {
        int levelNum = (int)delegateObject;

        mapSelectionBackgroundInterfaceObject.SetActive(false, true);

        PermanentInfo.instance.KeepInventoryItems();


        // Level 1 goes through the loading screen. Other levels load Intro plus a two-digit number
        // directly, so 7 gives Intro07 and 12 gives Intro12.
        if (levelNum == 1) {
            loadingScreen.LoadLevelAsync("Intro01");
        }
        else if (levelNum < 10) {
            Application.LoadLevelAsync("Intro0" + levelNum);
        }
        else {
            Application.LoadLevelAsync("Intro" + levelNum);
        }
    }

    private void NewGamePressed()
    {

        if (this.difficultySelection == null)
        {
            Debug.LogError("There is no DifficultySelection");
            return;
        }

        CheckUnlocks();

        this.isNewGame = true;

        this.difficultySelection.SetActive(!this.difficultySelection.Active, true);
        this.mapSelectionBackgroundInterfaceObject.SetActive(false, true);
        difficultySurvival.SetActive(false, true);
    }

    private void LoadGamePressed()
    {
        if (Options.instance != null)
        {
            this.difficultySelection.SetActive(false, true);
            this.mapSelectionBackgroundInterfaceObject.SetActive(false, true);

            if (Options.instance.optionsGUI == null)
            {
                Options.instance.CreateOptionsGUI();
            }

            if (Options.instance.optionsGUI != null)
            {
                // Pressing Load Game while the load/save page is open closes the options menu.
                // Otherwise the menu opens on that page with startWithLoading set.
                if (Options.instance.optionsGUI.optionsMenu.activeInHierarchy && Options.instance.optionsGUI.saveMenu.Active)
                {
                    Options.instance.optionsGUI.DiscardAndClose();
                }
                else
                {
                    Options.instance.optionsGUI.optionsMenu.SetActive(true);
                    Options.instance.optionsGUI.SetActiveLoadSave();
                    Options.instance.optionsGUI.startWithLoading = true;
                }
            }
        }
    }

    private void OptionsPressed()
    {
        if (Options.instance != null)
        {
            this.difficultySelection.SetActive(false, true);
            this.mapSelectionBackgroundInterfaceObject.SetActive(false, true);

            if (Options.instance.optionsGUI == null)
            {
                Options.instance.CreateOptionsGUI();
            }

            if (Options.instance.optionsGUI != null)
            {
                // Options toggles the same way, but closes only when the open menu is not on the
                // save page; from the load page it switches to graphics.
                if (Options.instance.optionsGUI.optionsMenu.activeInHierarchy && !Options.instance.optionsGUI.saveMenu.Active)
                {
                    Options.instance.optionsGUI.DiscardAndClose();
                }
                else
                {
                    Options.instance.optionsGUI.optionsMenu.SetActive(true);
                    Options.instance.optionsGUI.SetActiveGraphics();
                }
            }
        }
    }

    private void CreditsPressed()
    {
        mapSelectionBackgroundInterfaceObject.SetActive(false, true);
        // Application.LoadLevel loads the Credits scene by name, synchronously.
        Application.LoadLevel("Credits");
    }

    private void ExitPressed()
    {
        mapSelectionBackgroundInterfaceObject.SetActive(false, true);
        Application.Quit();
    }

    #endregion
}
