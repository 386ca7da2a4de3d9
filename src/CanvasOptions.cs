/*
 * Drives an options and save/load menu canvas that exists once per scene. Awake builds the keybind
 * buttons and the save list, and Start finds the UI controls by fixed child indices and fills them
 * from the shared Options object. The OK handler copies control values into Options, saves them
 * and applies them; Cancel reloads the stored values and resets the controls. The save list is
 * rebuilt newest first from the save handler's files. Each row button opens a confirmation box
 * that records a pending action and row index, and AreYouSureOk carries that action out. When
 * saving is true, an extra new-save row sits at index 0 and pushes every save row down by one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.Audio;
using System.Globalization;
using System;
using System.IO;
using System.Linq;

public class CanvasOptions : MonoBehaviour
{
    //Variables
    public static CanvasOptions Instance;
    /// <summary>
    /// Start replaces these with the main menu manager's clips when one exists, and
    /// PlayUIClickSound picks among them.
    /// </summary>
    [SerializeField] [Tooltip("One of these will be played randomly")] private AudioClip[] clickSounds = new AudioClip[0];
    [Header("OptionsOptions")]
    [SerializeField] private AudioSource cameraSource;
    /// <summary>
    /// Filled once in Awake with one entry per keybind name after the first enum value. The OK,
    /// Cancel and reset handlers read it.
    /// </summary>
    public List<OptionsKeybindSetter> KeybindButtons { get; private set; }
    private GameObject options;
    /// <summary>
    /// Index order matters: 0 to 6 are the graphics toggles under the toggle container, and 7 is
    /// the subtitle toggle appended after them. SetCorrectTicks and SetTicksToOptions use this same
    /// mapping.
    /// </summary>
    private List<Toggle> graphicToggles;
    private TMP_Dropdown resolutionDropdown;
    private TMP_Dropdown displaymodeDropdown;
    /// <summary>
    /// Index 0 is master, 1 music, 2 advisor and 3 unit volume; every slider runs from 0 to 100.
    /// </summary>
    private List<Slider> soundSliders;
    /// <summary>
    /// Index 0 is rotation speed and 1 is camera speed, each shown as a percentage of its
    /// configured maximum.
    /// </summary>
    private List<Slider> cameraControlSliders;
    private AudioSource mainMenuMusicSource;
    [SerializeField] private AudioMixer masterMixer;
    [SerializeField] [Tooltip("Keybind Container/content/thing/lol")] private GameObject KBcontent;
    private CanvasMainMenuManager mainMenuManager;
    private bool mainMenuManagerFound;
    /// <summary>
    /// Text of the chosen resolution in the WIDTHxHEIGHT form the dropdown caption shows.
    /// SetScreenResolution parses it when OK is pressed.
    /// </summary>
    private string resolution;
    private bool fullscreen = true;
    /// <summary>
    /// Cleared on each enable, so Update rewrites the resolution caption once after the dropdown
    /// becomes active again.
    /// </summary>
    private bool resSetThisEnable;

    //Loading saves
    private enum SaveAction
    {
        /// <summary>
        /// Held when no confirmation is pending; AreYouSureOk only logs and rebuilds the list for
        /// it.
        /// </summary>
        NoAction = -1,
        load,
        saving,
        overwrite,
        remove
    }
    /// <summary>
    /// Switches the save list between two modes. Save mode adds a new-save row at index 0 and gives
    /// existing rows overwrite buttons; load mode gives them load buttons.
    /// </summary>
    public bool saving;
    private GameObject areYouSureBox;
    private TextMeshProUGUI areYouSureSureText;
    private string areYouSureDefaultText;
    private TextMeshProUGUI areYouSureSelectedText;
    private GameObject loadGame;
    private List<GameObject> loadedSavesObjects;
    /// <summary>
    /// The row buttons set this pending action and interactingSaveIndex, and AreYouSureOk consumes
    /// them. Cancel and close put the index back to -1.
    /// </summary>
    private SaveAction actionToDo = SaveAction.NoAction;
    private int interactingSaveIndex;
    /// <summary>
    /// Save paths sorted newest first. Only the file name part, taken with Path.GetFileName, is
    /// passed to the save handlers.
    /// </summary>
    private List<string> loadedSaveNames;
    [SerializeField] private GameObject buttonToSpawn;
    [Header("LoadOptions")]
    [SerializeField] private Sprite[] mapIcons = new Sprite[0];
    /// <summary>
    /// Wrapped as a TextMeshPro rich-text color tag around the verb in the confirmation text.
    /// </summary>
    [SerializeField] [Tooltip("You can also use color hexes in form #f7ff00")] private string loadColor = "yellow";
    [SerializeField] [Tooltip("You can also use color hexes in form #ff0000")] private string deleteColor = "red";

    /// <summary>
    /// Keeps the first instance as the singleton. A later instance destroys its whole GameObject
    /// and returns before creating any lists, so only the surviving instance spawns buttons.
    /// </summary>
    private void Awake()
    {
        //Singleton
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Debug.Log("Multiple option screens in scene.");
            Destroy(gameObject);
            return;
        }

        //Initialize stuff
        KeybindButtons = new List<OptionsKeybindSetter>();
        graphicToggles = new List<Toggle>();
        soundSliders = new List<Slider>();
        cameraControlSliders = new List<Slider>();
        loadedSavesObjects = new List<GameObject>();
        // Child 2 of this canvas is the options panel and child 3 is the load-game panel. Start
        // and SpawnSaveButtons navigate further from these by fixed indices.
        options = transform.GetChild(2).gameObject; //Yes, magic numbers. Too bad!
        loadGame = transform.GetChild(3).gameObject; //Yep, magic but too bad.

        // Keybind buttons are created here, before Start, so KeybindButtons is complete whenever
        // Start or a button handler reads it.
        SpawnKeybindButtons();
        SpawnSaveButtons();
    }

    private void OnEnable()
    {
        resSetThisEnable = false;
    }

    /// <summary>
    /// Only the registered instance clears the static field, so a destroyed duplicate leaves the
    /// live singleton in place.
    /// </summary>
    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Does the same refresh as Update: it shows the stored resolution as the caption text and
    /// selects index 0 for fullscreen or 1 for windowed.
    /// </summary>
    private void EnableDelayed()
    {
        if (resolutionDropdown != null)
        {
            //This overrides the value in the dropdown, because the options are not in order
            resolutionDropdown.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = Options.instance.resolutionX + "x" + Options.instance.resolutionY;
            displaymodeDropdown.value = fullscreen ? 0 : 1;
        }
    }

    private void Start()
    {
        // When a main menu manager is present, the click clips and camera source come from it, and
        // the music source is the AudioSource on the camera source's parent. Otherwise the camera
        // source comes from the MainCamera-tagged object.
        mainMenuManager = FindObjectOfType<CanvasMainMenuManager>();
        mainMenuManagerFound = mainMenuManager != null;
        if (mainMenuManagerFound)
        {
            clickSounds = mainMenuManager.clickSounds;
            cameraSource = mainMenuManager.cameraSource;
            mainMenuMusicSource = cameraSource.transform.parent.GetComponent<AudioSource>();
        }
        else
        {
            cameraSource = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<AudioSource>();
            if (cameraSource == null)
            {
                Debug.Log("No audiosource in camera. or Find Failed");
            }
        }

        //Finding references
        resolutionDropdown = options.transform.GetChild(1).GetChild(3).GetComponent<TMP_Dropdown>();
        displaymodeDropdown = resolutionDropdown.transform.parent.GetChild(1).GetComponent<TMP_Dropdown>();

        //toggles
        GameObject toggleCanvas = options.transform.GetChild(1).GetChild(4).gameObject;
        // Every child of the toggle container is taken in hierarchy order. The container must hold
        // exactly seven toggles so that the subtitle toggle added below lands at index 7.
        for (int i = 0; i < toggleCanvas.transform.childCount; i++)
        {
            graphicToggles.Add(toggleCanvas.transform.GetChild(i).GetComponent<Toggle>());
        }

        //sliders
        GameObject slidersCanvas = options.transform.GetChild(2).GetChild(0).gameObject;
        for (int i = 0; i < slidersCanvas.transform.childCount; i++)
        {
            // Each slider row keeps its Slider as child 1, so the order of the rows sets the index
            // that the volume methods use.
            soundSliders.Add(slidersCanvas.transform.GetChild(i).GetChild(1).GetComponent<Slider>());
        }
        //camera control sliders
        cameraControlSliders.Add(options.transform.GetChild(3).GetChild(2).GetChild(1).GetComponent<Slider>());
        cameraControlSliders.Add(options.transform.GetChild(3).GetChild(3).GetChild(1).GetComponent<Slider>());

        //Add subtitle toggle
        graphicToggles.Add(slidersCanvas.transform.parent.GetChild(1).GetComponent<Toggle>());

        //Resolution dropdown
        resolutionDropdown.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = Options.instance.resolutionX + "x" + Options.instance.resolutionY;
        // The caption is set from Options first and then read back, so resolution starts as the
        // stored size. For example, 1920 and 1080 give "1920x1080", whatever index the dropdown
        // has selected.
        resolution = resolutionDropdown.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text;

        //Fullscreen
        fullscreen = Options.instance.fullScreen;

        //Graphic settings
        SetVolumeToSliders();
        SetCorrectTicks();
        GetScreenResolutions();

        //Loadgame menu
        areYouSureBox = loadGame.transform.GetChild(1).gameObject;
        areYouSureSureText = areYouSureBox.transform.GetChild(2).GetComponent<TextMeshProUGUI>();
        // The default confirmation text is kept so that each row handler can restore it before
        // swapping the placeholder X for its colored verb.
        areYouSureDefaultText = areYouSureSureText.text;
        areYouSureSelectedText = areYouSureBox.transform.GetChild(3).GetComponent<TextMeshProUGUI>();
    }

    private void Update()
    {
        // Waits until the dropdown is active in the hierarchy, then refreshes once per enable. The
        // flag stops the caption from being rewritten every frame, which would override the
        // player's pick.
        if (resolutionDropdown != null && resolutionDropdown.gameObject.activeInHierarchy && !resSetThisEnable)
        {
            //This overrides the value in the dropdown, because the options are not in order
            resolutionDropdown.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = Options.instance.resolutionX + "x" + Options.instance.resolutionY;
            displaymodeDropdown.value = fullscreen ? 0 : 1;
            resSetThisEnable = true;
        }
    }

    #region OptionEvents
    /// <summary> Player presses ok in the options menu </summary>
    public void OptionsOkButton()
    {
        // Order matters here. Control values are copied into Options, saved and applied, and only
        // then are the controls refreshed from Options so they show what was applied. Without an
        // Options instance the menu just closes.
        if (Options.instance != null)
        {
            SetTicksToOptions();
            SetVolumeFromSliders();
            SetScreenResolution();
            // Keybinds are copied last, and only if every button has a key assigned.
            SetKeybindstoOptions();

            Options.instance.SaveOptions(false);
            Options.instance.SetOptions();

            SetVolumeToSliders();
            SetCorrectTicks();
            resolutionDropdown.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = Options.instance.resolutionX + "x" + Options.instance.resolutionY;

            Debug.Log("Settings applied");
        }
        CloseOptionsMenu();
    }

    /// <summary> Player presses cancel in the options menu </summary>
    public void OptionsCancelButton()
    {
        if (Options.instance != null)
        {
            // Reloads the stored settings and reapplies them. This undoes live previews, such as a
            // master volume already pushed to AudioListener by MasterVolumeChanged. Every control,
            // the pending resolution and the display mode are then reset to the stored values.
            Options.instance.LoadOptions();
            Options.instance.SetOptions();
            ResetKeybindsToSaved();
            SetVolumeToSliders();
            SetCorrectTicks();
            resolutionDropdown.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = Options.instance.resolutionX + "x" + Options.instance.resolutionY;
            resolution = Options.instance.resolutionX + "x" + Options.instance.resolutionY;
            displaymodeDropdown.value = Options.instance.fullScreen ? 0 : 1;

            Debug.Log("Settings discarded");
        }
        CloseOptionsMenu();
    }

    public void OptionsTickBox()
    {
        PlayUIClickSound();
    }

    /// <summary> Player presses a button on top of opions menu</summary>
    public void OptionsTopButton(int numberFromLeft)
    {
        //I had to make this, i hate it but will do it.
        for (int i = 1; i <= 3; i++)
        {
            // Hides the three tab panels at children 1 to 3 of the options panel. numberFromLeft
            // picks the one to show, so it must be 1, 2 or 3 for exactly one tab to stay visible.
            // Child 0 is never touched.
            options.transform.GetChild(i).gameObject.SetActive(false);
        }
        options.transform.GetChild(numberFromLeft).gameObject.SetActive(true);

        PlayUIClickSound();
    }

    /// <summary> Player presses the reset keybinds button </summary>
    public void ResetKeysButton()
    {
        // Options restores its default keys first, then every keybind button re-reads the saved
        // bindings so the labels match.
        Options.instance.ResetKeys();
        ResetKeybindsToSaved();

        PlayUIClickSound();
    }

    /// <summary>Get selected resolution from dropdown</summary>
    public void ResolutionDropdown()
    {
        // Reads the caption text rather than an option index, because the rest of the class keeps
        // resolution in WIDTHxHEIGHT form. Nothing is applied until OK.
        resolution = resolutionDropdown.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text;
        Debug.Log("Selected " + resolution + " resolution");
        PlayUIClickSound();
    }

    /// <summary> Fullscreen or windowed </summary>
    public void DisplaymodeDropdown()
    {
        // Dropdown index 0 means fullscreen and any other index means windowed, matching the
        // refresh in Update.
        fullscreen = displaymodeDropdown.value == 0 ? true : false;
        PlayUIClickSound();
    }

    /// <summary>Apply master volume changes from the slider</summary>
    public void MasterVolumeChanged()
    {
        // Applies immediately as a preview: the 0 to 100 slider maps to a listener volume of 0 to
        // 1, so 75 gives 0.75. Cancel restores the stored value.
        AudioListener.volume = soundSliders[0].value / 100;
    }

    /// <summary>Apply music volume changes from the slider</summary>
    public void MusicVolumeChanged()
    {
        if (masterMixer != null)
        {
            // Zero is sent as -80 dB to silence the music. Other values map linearly from -25 dB
            // near 0 to 0 dB at 100; for example, 50 gives -(25 - 0.5 * 25) = -12.5 dB. The mixer
            // must expose a parameter named MusicVolume.
            if (soundSliders[1].value == 0)
            {
                masterMixer.SetFloat("MusicVolume", -80f);
            }
            else
            {
                masterMixer.SetFloat("MusicVolume", -(25 - ((soundSliders[1].value / 100) * 25)));
            }
        }
    }
    #endregion
    #region SaveEvents
    /// <summary> Save button is pressed </summary>
    public void SaveSaveButton(int index)
    {
        // Ignored while a confirmation is already open, so a second click cannot replace the
        // pending action.
        if (areYouSureBox.activeInHierarchy) return;

        areYouSureBox.SetActive(true);
        actionToDo = SaveAction.saving;
        interactingSaveIndex = index;
        string coloredVerb = string.Format("<color={0}>save</color>?", loadColor); 
        // The default text is restored before the X placeholder is replaced; otherwise a second
        // request would find no X left to swap.
        areYouSureSureText.text = areYouSureDefaultText;
        areYouSureSureText.text = areYouSureSureText.text.Replace("X", coloredVerb);
        // The new-save row has no level or date to show, so the selection line is blanked.
        areYouSureSelectedText.text = " ";
    }

    /// <summary> Load button is pressed </summary>
    public void LoadSaveButton(int index)
    {
        if (areYouSureBox.activeInHierarchy) return;

        areYouSureBox.SetActive(true);
        actionToDo = SaveAction.load;
        interactingSaveIndex = index;
        string coloredVerb = string.Format("<color={0}>load</color>?", loadColor);
        areYouSureSureText.text = areYouSureDefaultText;
        areYouSureSureText.text = areYouSureSureText.text.Replace("X", coloredVerb);
        // Child 1 of a save row is the level text and child 2 is the date text, as filled by
        // SetCorrectDataToButton. index is the row's position in loadedSavesObjects.
        TextMeshProUGUI leveltext = loadedSavesObjects[index].transform.GetChild(1).GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI datetext = loadedSavesObjects[index].transform.GetChild(2).GetComponent<TextMeshProUGUI>();
        areYouSureSelectedText.text = leveltext.text + "  " + datetext.text;
    }

    /// <summary> Remove button is pressed </summary>
    public void RemoveSaveButton(int index)
    {
        if (areYouSureBox.activeInHierarchy) return;

        areYouSureBox.SetActive(true);
        actionToDo = SaveAction.remove;
        interactingSaveIndex = index;
        string coloredVerb = string.Format("<color={0}>delete</color>?", deleteColor);
        areYouSureSureText.text = areYouSureDefaultText;
        areYouSureSureText.text = areYouSureSureText.text.Replace("X", coloredVerb);
        TextMeshProUGUI leveltext = loadedSavesObjects[index].transform.GetChild(1).GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI datetext = loadedSavesObjects[index].transform.GetChild(2).GetComponent<TextMeshProUGUI>();
        areYouSureSelectedText.text = leveltext.text + "  " + datetext.text;
    }

    /// <summary> Overwrite button is pressed </summary>
    public void OverwriteSaveButton(int index)
    {
        if (areYouSureBox.activeInHierarchy) return;

        areYouSureBox.SetActive(true);
        actionToDo = SaveAction.overwrite;
        interactingSaveIndex = index;
        // Overwrite uses the delete color, since it replaces an existing file.
        string coloredVerb = string.Format("<color={0}>overwrite</color>?", deleteColor);
        areYouSureSureText.text = areYouSureDefaultText;
        areYouSureSureText.text = areYouSureSureText.text.Replace("X", coloredVerb);
        TextMeshProUGUI leveltext = loadedSavesObjects[index].transform.GetChild(1).GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI datetext = loadedSavesObjects[index].transform.GetChild(2).GetComponent<TextMeshProUGUI>();
        areYouSureSelectedText.text = leveltext.text + "  " + datetext.text;
    }
    /// <summary> Ok is pressed </summary>
    public void AreYouSureOk()
    {
        // Carries out the action stored by the last row button, then closes the box through
        // AreYouSureCancel, which also clears the index.
        switch (actionToDo)
        {
            case SaveAction.NoAction:
                Debug.LogError("Cool. No action.");
                SpawnSaveButtons();
                break;
            case SaveAction.load:
                Debug.Log("Load " + loadedSaveNames[interactingSaveIndex]);
                // Restores normal time speed before loading, whatever it was while the menu was
                // open.
                Time.timeScale = 1;
                SaveMenu.instance.LoadFromFile(Path.GetFileName(loadedSaveNames[interactingSaveIndex]), false);
                break;
            case SaveAction.saving:
                Debug.Log("New Save");
                // A new save gets the first free number from NewSaveFileName and the current
                // level's name. The list is then rebuilt so the new file shows up.
                SaveMenu.instance.SaveToFile(Application.loadedLevelName, NewSaveFileName());
                SpawnSaveButtons();
                break;
            case SaveAction.overwrite:
                // In save mode row 0 is the new-save row, so row i holds loadedSaveNames[i - 1].
                // For example, the second row, index 1, overwrites the newest save at index 0.
                interactingSaveIndex--;
                Debug.Log("Overwrited " + Path.GetFileName(loadedSaveNames[interactingSaveIndex]));
                SaveMenu.instance.SaveToFile(Application.loadedLevelName, Path.GetFileName(loadedSaveNames[interactingSaveIndex]));
                SpawnSaveButtons();
                break;
            case SaveAction.remove:
                // Delete applies the same one-row shift only in save mode; in load mode row
                // indices match name indices directly.
                if (saving) interactingSaveIndex--;
                Debug.Log("Remove " + loadedSaveNames[interactingSaveIndex]);
                WIPSaveGame.Instance.RemoveSave(Path.GetFileName(loadedSaveNames[interactingSaveIndex]));
                SpawnSaveButtons();
                break;
            default:
                Debug.LogError("Cool. Something broke.");
                SpawnSaveButtons();
                break;
        }
        AreYouSureCancel();
    }
    /// <summary> Cancel is pressed </summary>
    public void AreYouSureCancel()
    {
        areYouSureBox.SetActive(false);
        PlayUIClickSound();
        // -1 marks that no row is selected.
        interactingSaveIndex = -1;
    }
    #endregion

    private void PlayUIClickSound()
    {
        // Random.Range with integers excludes the upper bound, so any clip index from 0 to Length
        // - 1 can be picked.
        int rand = UnityEngine.Random.Range(0, clickSounds.Length);
        if (cameraSource != null)
        {
            cameraSource.PlayOneShot(clickSounds[rand]);
        }
        else
        {
            Debug.Log("Missing lol");
        }
    }

    /// <summary> Spawns keybind buttons </summary>
    private void SpawnKeybindButtons()
    {
        // Child 0 of the content is a template: it is cloned once for each keybind name and then
        // destroyed.
        GameObject buttonmold = KBcontent.transform.GetChild(0).gameObject;

        // Starts at 1, so the enum value 0 gets no button. With five names this makes four
        // buttons, for values 1 to 4.
        for (int i = 1; i < System.Enum.GetNames(typeof(OptionsKeybindSetter.KeyBindNames)).Length; i++)
        {
            GameObject newbutton = Instantiate(buttonmold, KBcontent.transform);
            OptionsKeybindSetter setter = newbutton.GetComponent<OptionsKeybindSetter>();
            setter.keyBindName = (OptionsKeybindSetter.KeyBindNames)i;
            // Each clone is named after the template plus its enum value; a clone of a template
            // named Bind becomes Bind3 for value 3.
            newbutton.name = newbutton.name.Replace("(Clone)", "" + i);
            // Clones are set to Untagged so they do not carry whatever tag the template has.
            newbutton.tag = "Untagged";
            KeybindButtons.Add(setter);
        }
        //here we destroy the og button
        Destroy(buttonmold);
    }

    /// <summary> Sets correct ticks to current options </summary>
    private void SetCorrectTicks()
    {
        // Index 7 is the subtitle toggle added in Start; the others follow the toggle container's
        // child order. SetTicksToOptions uses the same mapping in reverse.
        graphicToggles[0].isOn = Options.instance.vsync;
        graphicToggles[1].isOn = Options.instance.antialiasing;
        graphicToggles[2].isOn = Options.instance.bloom;
        graphicToggles[3].isOn = Options.instance.vignetting;
        graphicToggles[4].isOn = Options.instance.ssao;
        graphicToggles[5].isOn = Options.instance.shadows;
        graphicToggles[6].isOn = Options.instance.colorGrading;
        graphicToggles[7].isOn = Options.instance.subtitles;
    }

    /// <summary> Gets tick values and sets options object accordingly </summary>
    private void SetTicksToOptions()
    {
        Options.instance.vsync = graphicToggles[0].isOn;
        Options.instance.antialiasing = graphicToggles[1].isOn;
        Options.instance.bloom = graphicToggles[2].isOn;
        Options.instance.vignetting = graphicToggles[3].isOn;
        Options.instance.ssao = graphicToggles[4].isOn;
        Options.instance.shadows = graphicToggles[5].isOn;
        Options.instance.colorGrading = graphicToggles[6].isOn;
        Options.instance.subtitles = graphicToggles[7].isOn;
    }

    /// <summary>Sets volume data to sliders from options</summary>
    private void SetVolumeToSliders()
    {
        // Options stores volumes as 0 to 1 and speeds as absolute values, while the sliders show 0
        // to 100. Speeds are shown as a share of their maximum, so a rotation speed of 3 with a
        // maximum of 6 gives 50.
        soundSliders[0].value = Options.instance.volume * 100;
        soundSliders[1].value = Options.instance.musicVolume * 100;
        soundSliders[2].value = Options.instance.advisorVolume * 100;
        soundSliders[3].value = Options.instance.unitVolume * 100;
        cameraControlSliders[0].value = (Options.instance.rotationSpeed / Options.instance.maxRotationSpeed) * 100;
        cameraControlSliders[1].value = (Options.instance.cameraSpeed / Options.instance.maxCameraSpeed) * 100;
    }

    /// <summary>Gets sound volumes from sliders and sets them in options object</summary>
    private void SetVolumeFromSliders()
    {
        // Inverse of SetVolumeToSliders: 50 on the rotation slider with a maximum of 6 stores 3.
        // Master volume is stored here too, since MasterVolumeChanged only previewed it.
        Options.instance.volume = soundSliders[0].value / 100;
        Options.instance.musicVolume = soundSliders[1].value / 100;
        Options.instance.advisorVolume = soundSliders[2].value / 100;
        Options.instance.unitVolume = soundSliders[3].value / 100;
        Options.instance.rotationSpeed = Options.instance.maxRotationSpeed * (cameraControlSliders[0].value / 100);
        Options.instance.cameraSpeed = Options.instance.maxCameraSpeed * (cameraControlSliders[1].value / 100);
    }

    /// <summary>Closes options menu</summary>
    public void CloseOptionsMenu()
    {
        // Also hides the load panel and the confirmation box and clears the pending index, so
        // reopening starts with no leftover selection.
        loadGame.SetActive(false);
        areYouSureBox.SetActive(false);
        interactingSaveIndex = -1;
        gameObject.SetActive(false);
        PlayUIClickSound();
    }

    /// <summary> Sets Keybind buttons to current keybinds </summary>
    private void ResetKeybindsToSaved()
    {
        foreach (OptionsKeybindSetter obind in KeybindButtons)
        {
            obind.ResetToSaved();
        }
    }

    /// <summary> Gets fullscreen resolutions from the screen </summary>
    private void GetScreenResolutions()
    {
        List<TMP_Dropdown.OptionData> resolutions = new List<TMP_Dropdown.OptionData>();

        //duplicates are taken out so it doesn't bloat with >8bit colour option
        Resolution[] screenres = Screen.resolutions;
        // Screen.resolutions can list the same size more than once, for example at several refresh
        // rates. Only the first entry for each width and height pair is kept, in the original
        // order.
        List<Resolution> foundResolutions = new List<Resolution>();
        for (int i = 0; i < screenres.Length; i++)
        {
            bool unique = true;
            for (int j = 0; j < foundResolutions.Count; j++)
            {
                if (foundResolutions[j].width == screenres[i].width)
                {
                    if (foundResolutions[j].height == screenres[i].height)
                    {
                        unique = false;
                        break;
                    }
                }
            }
            if (unique)
            {
                foundResolutions.Add(screenres[i]);
            }
        }
        for (int i = 0; i < foundResolutions.Count; i++)
        {
            TMP_Dropdown.OptionData newdata = new TMP_Dropdown.OptionData();
            newdata.text = foundResolutions[i].width + "x" + foundResolutions[i].height;
            resolutions.Add(newdata);
        }

        // Assigning the list replaces every earlier dropdown option.
        resolutionDropdown.options = resolutions;
    }

    /// <summary> Sets the resolution and display mode to options object </summary>
    private void SetScreenResolution()
    {
        // Splits the caption text, so "2560x1440" gives 2560 and 1440. A part that fails to parse
        // is logged and falls back to 1920 or 1080.
        string[] set = resolution.Split('x');
        int newx;
        if (!int.TryParse(set[0], out newx))
        {
            Debug.LogError("WIDTH PARSE FAILED");
            newx = 1920;
        }
        int newy;
        if (!int.TryParse(set[1], out newy))
        {
            Debug.LogError("HEIGTH PARSE FAILED");
            newy = 1080;
        }

        Options.instance.resolutionX = newx;
        Options.instance.resolutionY = newy;
        // Only Options is updated here; OptionsOkButton applies the values through SetOptions
        // after saving.
        Options.instance.fullScreen = fullscreen;
    }

    /// <summary> Sets the Keybinds to the options object </summary>
    private void SetKeybindstoOptions()
    {
        // All or nothing: any button whose keybindOnThis is 0, which is KeyCode.None, stops the
        // copy before any binding is written, so a half-set layout is never stored.
        foreach (OptionsKeybindSetter k in KeybindButtons)
        {
            //if any key has no binding, nothing is changed
            if (k.keybindOnThis == 0)
            {
                return;
            }
        }
        foreach (OptionsKeybindSetter k in KeybindButtons)
        {
            // keybindOnThis is held as an integer and cast back to KeyCode for each named binding.
            k.SetKeybind(k.keyBindName, (KeyCode)k.keybindOnThis);
        }
    }

    /// <summary> Spawns in SavegameMenu buttons according to loaded saves </summary>
    public void SpawnSaveButtons()
    {
        if (buttonToSpawn == null)
        {
            Debug.Log("Save Button prefab missing");
            return;
        }

        //where buttons are created in inspector
        Transform spawnTransform = loadGame.transform.GetChild(0).GetChild(0).GetChild(0);

        //here we delete existing button objects from ui
        if (spawnTransform.childCount > 0)
        {
            // Destroy takes effect at the end of the frame, so childCount stays the same during
            // this loop and every old row is removed.
            for (int i = 0; i < spawnTransform.childCount; i++)
            {
                Destroy(spawnTransform.GetChild(i).gameObject);
            }
            // The list is cleared together with the rows, so row indices restart at 0.
            loadedSavesObjects.Clear();
        }

        //saveHandler not loaded lul
        if (WIPSaveGame.Instance == null)
        {
            return;
        }

        //checking what are the save names
        loadedSaveNames = new List<string>(WIPSaveGame.Instance.LoadSaves());

        if (loadedSaveNames == null)
        {
            if(!saving)
            {
                Debug.Log("No saves :(");
                return;
            }
        }

        //this will order the names according to save date
        List<string> newOrder = new List<string>();

        // Each pass picks the newest readable save and moves it to newOrder. Dates are numbers
        // with digits in year-to-millisecond order, so a larger value is a later save. A save that
        // fails to load is dropped, and every pass removes at least one entry, so the loop ends.
        while (loadedSaveNames.Count > 0)
        {
            SaveDataStructures.PSave compareSave;
            int newestsaveindex = -1;
            long newestsavelong = 0;
            for (int i = 0; i < loadedSaveNames.Count; i++)
            {
                //make sure save is laoded fine
                if (WIPSaveGame.Instance.LoadGame(out compareSave, Path.GetFileName(loadedSaveNames[i])))
                {
                    // The -1 test makes the first readable save a candidate even if its date is 0
                    // or less.
                    if (newestsaveindex == -1 || compareSave.date > newestsavelong)
                    {
                        newestsavelong = compareSave.date;
                        newestsaveindex = i;
                    }
                }
                else
                {
                    // Removing shifts later entries left, so i steps back to check the entry that
                    // moved into this slot.
                    loadedSaveNames.RemoveAt(i);
                    i--;
                }
            }
            if (newestsaveindex != -1)
            {
                WIPSaveGame.Instance.LoadGame(out compareSave, Path.GetFileName(loadedSaveNames[newestsaveindex]));
                newOrder.Add(loadedSaveNames[newestsaveindex]);
                loadedSaveNames.RemoveAt(newestsaveindex);
            }
        }

        loadedSaveNames = newOrder;

        //new save on top of the list
        if (saving)
        {
            //button spawns
            GameObject newButton = Instantiate(buttonToSpawn, spawnTransform);
            // The new-save row is created first so it sits at index 0, above the saves.
            newButton.name = newButton.name.Replace("(Clone)", "NEW SAVE");

            //add to list
            loadedSavesObjects.Add(newButton);
        }

        for (int i = 0; i < loadedSaveNames.Count; i++)
        {
            //button spawns
            GameObject newButton = Instantiate(buttonToSpawn, spawnTransform);
            // Rows are named by their position in the sorted list, starting at 0.
            newButton.name = newButton.name.Replace("(Clone)", "" + i);

            //add to list
            loadedSavesObjects.Add(newButton);
        }

        //setting save images and texts
        for (int i = 0; i < loadedSavesObjects.Count; i++)
        {
            // In save mode the new-save row gets no save data, and save row i reads
            // loadedSaveNames[i - 1] because of the one-row shift. In load mode row i reads
            // loadedSaveNames[i].
            if (saving && i == 0)
            {
                SetCorrectDataToButton(null, loadedSavesObjects[i], i);
            }
            if (saving && i > 0)
            {
                SaveDataStructures.PSave ladattuSave;
                if (WIPSaveGame.Instance.LoadGame(out ladattuSave, Path.GetFileName(loadedSaveNames[i - 1])))
                {
                    // A file name containing "quick" is labeled as a quick save.
                    SetCorrectDataToButton(ladattuSave, loadedSavesObjects[i], i, loadedSaveNames[i-1].Contains("quick"));
                }
            }
            else
            {
                // When the new-save row is the only row, there is no save name to read, so the
                // method ends here.
                if (saving && loadedSavesObjects.Count == 1)
                {
                    return;
                }
                SaveDataStructures.PSave ladattuSave;
                if (WIPSaveGame.Instance.LoadGame(out ladattuSave, Path.GetFileName(loadedSaveNames[i])))
                {
                    SetCorrectDataToButton(ladattuSave, loadedSavesObjects[i], i, loadedSaveNames[i].Contains("quick"));
                }
            }
        }
    }

    //Sets all the data from the save to correct button.
    /*
     * Button should be like this:
     * Sprite level
     * Text levelname
     * Text savedate
     * Button delete
     * Button load
    */
    private void SetCorrectDataToButton(SaveDataStructures.PSave save, GameObject button, int number, bool quicksave = false)
    {
        // Relies on the row layout described above: the icon image under child 0, level text at 1,
        // date text at 2, the delete button at 3 and the load button at 4.
        Image newImage = button.transform.GetChild(0).GetChild(0).GetComponent<Image>();
        TextMeshProUGUI levelText = button.transform.GetChild(1).GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI saveDateText = button.transform.GetChild(2).GetComponent<TextMeshProUGUI>();
        Button deleteButton = button.transform.GetChild(3).GetComponent<Button>();
        Button loadButton = button.transform.GetChild(4).GetComponent<Button>();

        if (saving && number != 0)
        {
            System.DateTime date;
            // The save date is stored as a 17-digit number in yyyyMMddHHmmssfff form and is shown
            // as day/month/year with the time.
            DateTime.TryParseExact(save.date.ToString(), "yyyyMMddHHmmssfff", CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out date);
            // mapNumber starts at 1, so icon i - 1 belongs to map i. mapIcons needs an entry for
            // every map number in use.
            newImage.sprite = mapIcons[save.mapNumber - 1];
            levelText.text = MapName(save.mapNumber);
            saveDateText.text = date.ToString("dd/MM/yyyy HH:mm:ss");
        }
        else if (saving && number == 0)
        {
            int number1 = 0;
            // The new-save row takes its map number from the active scene's name after the first
            // three characters; a scene named Map4 gives 4.
            int.TryParse(SceneManager.GetActiveScene().name.Remove(0, 3), out number1);
            newImage.sprite = mapIcons[number1 - 1];
            levelText.text = MapName(number1);
            saveDateText.text = "NEW SAVE";
        }
        else
        {
            System.DateTime date;
            System.DateTime.TryParseExact(save.date.ToString(), "yyyyMMddHHmmssfff", CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out date);
            newImage.sprite = mapIcons[save.mapNumber - 1];
            levelText.text = MapName(save.mapNumber);
            saveDateText.text = date.ToString("dd/MM/yyyy HH:mm:ss");
        }

        //New save button shit
        if (number == 0 && saving)
        {
            // The new-save row cannot be deleted, and its main button asks to save a new file.
            deleteButton.gameObject.SetActive(false);
            // Each delegate captures this call's number, so every row calls back with its own
            // index.
            loadButton.onClick.AddListener(delegate { SaveSaveButton(number); });
            loadButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "Save";
        }
        else if (saving)
        {
            deleteButton.onClick.AddListener(delegate { RemoveSaveButton(number); });
            // In save mode, existing saves get overwrite on the main button instead of load.
            loadButton.onClick.AddListener(delegate { OverwriteSaveButton(number); });
            loadButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "Overwrite";
        }
        else
        {
            deleteButton.onClick.AddListener(delegate { RemoveSaveButton(number); });
            loadButton.onClick.AddListener(delegate { LoadSaveButton(number); });
        }

        if (quicksave)
        {
            // The new-save row never gets the quick save label.
            if (saving && number == 0) return;
            levelText.text += " (Quick Save)";
        }
    }

    /// <summary> Returns level name </summary>
    private string MapName(int map)
    {
        // Map numbers 1 to 11 have names; any other number, including 0, falls back to the first
        // map's name.
        switch (map)
        {
            case 1:
                return "Pools of Reflection";
            case 2:
                return "Tomb of Ara'desh";
            case 3:
                return "The Great Wastelands";
            case 4:
                return "Ancient Waterway";
            case 5:
                return "Gehenna";
            case 6:
                return "The Gatekeeper";
            case 7:
                return "Sunken City";
            case 8:
                return "Derelict Ship";
            case 9:
                return "Lost City";
            case 10:
                return "The Drowned God";
            case 11:
                return "The Age of Discovery";
            default:
                return "Pools of Reflection";
        }
    }

    /// <summary>
    /// Returns the lowest free number for a regular save, ignoring quick saves. Existing numbers 1,
    /// 2 and 4 give save3, and 1, 2 and 3 give save4.
    /// </summary>
    private string NewSaveFileName()
    {
        List<string> saves = new List<string>(WIPSaveGame.Instance.LoadSaves());

        //no saves
        if (saves == null)
        {
            return "save1";
        }

        for (int i = 0; i < saves.Count; i++)
        {
            // Quick saves are left out so they never take a number slot, and i steps back after
            // each removal.
            if (saves[i].Contains("quick"))
            {
                saves.RemoveAt(i);
                i--;
            }
        }

        //if the save which is not in use yet
        int newSaveNumber = saves.Count + 1;

        int[] saveNumbers = new int[saves.Count];
        for (int i = 1; i <= saves.Count; i++)
        {
            int saveNum;
            string saveNameParse = saves[i - 1];
            // The number is cut from the last nine characters. A leading 'a' means the 's' of
            // "save" was cut off, so it is put back, and then four characters are trimmed from
            // each end. For a path ending in save12.xyz, the last nine are ave12.xyz, restored to
            // save12.xyz, trimmed to 12.xyz and then to 12. The parse expects a four-character
            // extension and a one- or two-digit number.
            saveNameParse = saveNameParse.Remove(0, saveNameParse.Length - 9);
            if (saveNameParse[0] == 'a')
            {
                saveNameParse = saveNameParse.Insert(0, "s");
            }
            saveNameParse = saveNameParse.Remove(0, 4);
            saveNameParse = saveNameParse.Remove(saveNameParse.Length - 4, 4);

            if (int.TryParse(saveNameParse, out saveNum))
            {
                saveNumbers[i - 1] = saveNum;
            }
            else
            {
                saveNumbers[i - 1] = -1;
            }
        }
        // After sorting, the first position i whose value is not i + 1 marks the first gap. With
        // no gap, the count plus one set above is kept.
        Array.Sort(saveNumbers);

        for (int i = 0; i < saveNumbers.Length; i++)
        {
            if (saveNumbers[i] != i + 1)
            {
                newSaveNumber = i + 1;
                break;
            }
        }

        return "save" + newSaveNumber;
    }
}
