/*
 * Drives the main menu canvas: menu buttons switch between the middle difficulty panel, the shared
 * options/load-game panel and a two-page map picker by toggling fixed child indices of the
 * serialized objects. Awake caches those children and collects the map slot objects. The
 * continuePressed flag, set by Continue or New Game, decides whether a later difficulty choice
 * opens the map picker or starts the first level. The map picker reads the saved level from
 * PermanentInfo to lock or unlock each act and to pick the starting page. Every button handler
 * ends by playing a random click sound.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

public class CanvasMainMenuManager : MonoBehaviour
{
    [Header("Reference Fields")]
    [SerializeField] private GameObject difficultyButtons;
    [SerializeField] private GameObject middleScreenBackground;
    [SerializeField] private GameObject mapContainer;
    [SerializeField] private GameObject optionsAndSaveBackground;
    /// <summary>
    /// Child 2 of optionsAndSaveBackground, found in Awake; child 3 is cached as loadGame.
    /// </summary>
    private GameObject options;
    private GameObject loadGame;

    [Header("Sprites")]
    [SerializeField] private Sprite[] mapIcons = new Sprite[1];
    [SerializeField] private Sprite[] mapVineBorders = new Sprite[1];
    [SerializeField] private Sprite[] mapVineLock = new Sprite[1];

    [Header("Menu Sounds")]
    [SerializeField] public AudioSource cameraSource;
    [Tooltip("One of these will be played randomly")] public AudioClip[] clickSounds = new AudioClip[0];
    private GameObject mapTopRow;
    private GameObject mapBottomRow;
    /// <summary>
    /// Slot objects on the current page, top row first and then bottom row, so slot 0 is the first
    /// top-row child.
    /// </summary>
    private List<GameObject> maps;
    /// <summary>
    /// Only 1 or 2 is used; ChangePage moves between them and SetMapsInfo chooses which acts fill
    /// the slots from it.
    /// </summary>
    private int pageNumber = 1;

    private bool continuePressed = false;
    private bool optionsActive = false;

    private void Awake()
    {
        SetMiddleScreenActive(false);
        mapContainer.SetActive(false);
        optionsAndSaveBackground.SetActive(false);

        options = optionsAndSaveBackground.transform.GetChild(2).gameObject;
        loadGame = optionsAndSaveBackground.transform.GetChild(3).gameObject;

        options.SetActive(false);
        loadGame.SetActive(false);

        // Assumes the layout mapContainer → child 1 → child 0 for the top row, with the bottom row
        // as that row's next sibling.
        mapTopRow = mapContainer.transform.GetChild(1).GetChild(0).gameObject;
        mapBottomRow = mapTopRow.transform.parent.GetChild(1).gameObject;

        maps = new List<GameObject>();
        for (int i = 0; i < mapTopRow.transform.childCount; i++)
        {
            maps.Add(mapTopRow.transform.GetChild(i).gameObject);
        }
        for (int i = 0; i < mapBottomRow.transform.childCount; i++)
        {
            maps.Add(mapBottomRow.transform.GetChild(i).gameObject);
        }
        // Harder difficulty setting
        difficultyButtons.transform.GetChild(2).GetComponent<Button>().interactable = PermanentInfo.instance.gameComplete;
        if(PermanentInfo.instance.gameComplete)
        {
            difficultyButtons.transform.GetChild(2).GetComponent<ToolTipMessage>().tooltipMessage = "Enemies have increased damage and health";
        }
    }
    
    // Assign these in editor
    public void ContinueButton()
    {
        // Read later by DifficultyPressed to choose between the map picker and a fresh start.
        continuePressed = true;
        optionsAndSaveBackground.SetActive(false);
        SetMiddleScreenActive(true);
        PlayUIClickSound();
    }

    public void NewGameButton()
    {
        continuePressed = false;
        optionsAndSaveBackground.SetActive(false);
        SetMiddleScreenActive(true);
        PlayUIClickSound();
    }

    public void LoadButton()
    {
        SetMiddleScreenActive(false);
        optionsAndSaveBackground.SetActive(true);
        optionsAndSaveBackground.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = "LOAD GAME";
        options.SetActive(false);
        loadGame.SetActive(true);
        PlayUIClickSound();
    }

    public void OptionsButton()
    {
        SetMiddleScreenActive(false);
        optionsAndSaveBackground.SetActive(true);
        optionsAndSaveBackground.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = "OPTIONS";
        options.SetActive(true);
        // Hides option sub-panels 1 to 3 and then shows panel 1, so Options always opens on the
        // first sub-panel whatever was open before.
        for (int i = 1; i <= 3; i++)
        {
            options.transform.GetChild(i).gameObject.SetActive(false);
        }
        options.transform.GetChild(1).gameObject.SetActive(true);
        loadGame.SetActive(false);
        PlayUIClickSound();
    }

    public void CreditsButton()
    {
        PlayUIClickSound();
        Application.LoadLevel("CanvasCredits");
    }

    public void ExitButton()
    {
        PlayUIClickSound();
        Application.Quit();
    }

    public void DifficultyPressed(int difficulty)
    {
        if(PermanentInfo.instance != null)
        {
            PermanentInfo.instance.ChangeDifficulty(difficulty);
        }

        if(SaveMenu.instance != null)
        {
            // Clears the save menu's progress counters before any level is chosen, on both the
            // continue and the new game path.
            SaveMenu.instance.seenCutscenesAmount = 0;
            SaveMenu.instance.seenOtherCutscenesAmount = 0;
            SaveMenu.instance.doneObjAmount = 0;
        }

        if (continuePressed)
        {
            difficultyButtons.SetActive(false);
            mapContainer.SetActive(true);
            SetMapsInfo();
            if(PermanentInfo.instance != null)
            {
                int levelNum = 1;
                // Example: if the saved level resolves to 7, the check passes and the picker opens
                // on page 2; a value of 5 or less, or a failed lookup, stays on page 1.
                bool success = PermanentInfo.LevelNum(PermanentInfo.instance.savedLevel, out levelNum);
                if(levelNum > 5 && success)
                {
                    // ChangePage(true) moves only from page 1 to 2 and ChangePage(false) only from
                    // 2 to 1, so each call also refreshes the header for the current page.
                    ChangePage(true);
                }
                else
                {
                    ChangePage(false);
                }
            }
        }
        else
        {
            Application.LoadLevelAsync("Intro01");
        }
        PlayUIClickSound();
    }

    public void CloseButton()
    {
        SetMiddleScreenActive(false);
        optionsAndSaveBackground.SetActive(false);
        mapContainer.SetActive(false);
        PlayUIClickSound();
    }

    public void ChangePage(bool next)
    {
        // At either end of the two pages a press that would leave the range changes nothing, but
        // the header is still redrawn and the click still plays.
        if (pageNumber == 1 && next)
        {
            pageNumber += 1;
            SetMapsInfo();
        }
        else if (pageNumber == 2 && !next)
        {
            pageNumber -= 1;
            SetMapsInfo();
        }
    
        if (pageNumber == 1)
        {
            mapContainer.transform.GetChild(0).transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = string.Format("Chapter One", pageNumber);
            // The two children of the header are switched opposite ways on each page, so exactly
            // one of them is visible.
            mapContainer.transform.GetChild(0).transform.GetChild(0).transform.GetChild(1).gameObject.SetActive(true);
            mapContainer.transform.GetChild(0).transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(false);
        }
        else if (pageNumber == 2)
        {
            mapContainer.transform.GetChild(0).transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = string.Format("Chapter Two", pageNumber);
            mapContainer.transform.GetChild(0).transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(true);
            mapContainer.transform.GetChild(0).transform.GetChild(0).transform.GetChild(1).gameObject.SetActive(false);
        }
        PlayUIClickSound();
    }

    public void MapPressed(int index)
    {
        if (pageNumber == 1)
        {
            // Intro01 for index = 1 as that's what the buildindex is
            PermanentInfo.instance.KeepInventoryItems();

            if (index == 1)
            {
                Debug.Log("Intro01");
                Application.LoadLevelAsync("Intro01");
            }
            else
            {
                // Example: index 3 loads "Intro03" and index 10 loads "Intro10"; the zero is added
                // only below 10.
                Debug.Log(index < 10 ? ("Intro0" + index) : ("Intro" + index));
                Application.LoadLevelAsync(index < 10 ? ("Intro0" + index) : ("Intro" + index));
            }
        }
        else if (pageNumber == 2)
        {
            PermanentInfo.instance.KeepInventoryItems();
            Debug.Log(index * 2 < 10 ? ("Intro0" + (index + 5)) : ("Intro" + (index + 5)));
            // Page 2 slots map to level index + 5, so index 2 loads "Intro07" and index 5 loads
            // "Intro10".
            Application.LoadLevelAsync(index + 5 < 10 ? ("Intro0" + (index + 5)) : ("Intro" + (index + 5)));
        }
        PlayUIClickSound();
    }

    private void SetMapsInfo()
    {
        // Stays 1 when PermanentInfo is absent, which leaves every act on page 1 except the first
        // locked.
        int last_unlocked_level = 1;
        
        //check what maps in page 1 we can load (currenlty just checks if we have beaten a map and enables all the next ones)
        if(PermanentInfo.instance != null)
        {
            bool success = PermanentInfo.LevelNum(PermanentInfo.instance.savedLevel, out last_unlocked_level);
            Debug.Log("Last unlocked level: " + PermanentInfo.instance.savedLevel + ", LevelNum success = " + success);
        }

        if (pageNumber == 1)
        {
            string tempName = "Act 1";

            //first act is always unlocked, only enabled for locked ones
            SetIndividualMap(0, tempName, false);
            //checks if 1-4 acts are can be loaded (locked)
            for (int i = 1; i < 5; i++)
            {
                tempName = string.Format("Act {0}", i + 1);
                // An act at index i is locked when the last unlocked level is at most i. Example:
                // a value of 3 unlocks Act 2 and Act 3 (i = 1, 2) and locks Act 4 and Act 5.
                SetIndividualMap(i, tempName, last_unlocked_level <= i);
            }
        }
        else if (pageNumber == 2)
        {
            // Other map act string = placeholder
            string tempName = "Act x";
            //checks if 6-9 acts are can be loaded (locked)
            for (int i = 5; i < 10; i++)
            {
                tempName = string.Format("Act {0}", i + 1);
                // Same rule for acts 6–10: with a last unlocked level of 7, acts 6 and 7 are open
                // and acts 8 to 10 are locked.
                SetIndividualMap(i, tempName, last_unlocked_level <= i);
            }
        }
    }

    private void SetIndividualMap(int mapIndex, string mapName, bool locked)
    {
        //since index starts from 0 and we have 10 maps, i cant say mapIndex > 5, because that would put 10 used maps through
        //this system goes like this: 1-5, then 6-10 etc (there isn't 6 for acts, it's just a visual element that needs a spot somewhere)
        int slotOnPage = mapIndex > 4 ? mapIndex - 5 : mapIndex;
        maps[slotOnPage].GetComponent<Image>().sprite = mapIcons[mapIndex];
        maps[slotOnPage].GetComponent<Button>().interactable = !locked;

        //random sprite for the vines :-)
        maps[slotOnPage].transform.GetChild(0).GetComponent<Image>().sprite = mapVineBorders[Random.Range(0, mapVineBorders.Length)];
        maps[slotOnPage].transform.GetChild(1).GetComponent<Image>().sprite = mapVineLock[Random.Range(0, mapVineLock.Length)];

        //toggle the vine locker to match if the "map" can be loaded or not
        maps[slotOnPage].transform.GetChild(1).GetComponent<Image>().enabled = locked;
        maps[slotOnPage].GetComponentInChildren<TextMeshProUGUI>().text = mapName;
    }

    private void SetMiddleScreenActive(bool wantedState)
    {
        middleScreenBackground.SetActive(wantedState);
        difficultyButtons.SetActive(wantedState);
        // Hides the map picker whichever state is requested, so showing the middle screen always
        // starts from the difficulty buttons.
        mapContainer.SetActive(false);
    }

    private void PlayUIClickSound()
    {
        // Random.Range with integers excludes the upper bound, giving a valid index; clickSounds
        // needs at least one clip for the lookup below to succeed.
        int index = Random.Range(0, clickSounds.Length);
        cameraSource.PlayOneShot(clickSounds[index]);
    }
}
