/*
 * Runs an in-game options menu built from Interface widgets, with a save and load panel in the
 * same window. Start attaches handlers to the widgets and builds the resolution, display-mode and
 * keybinding rows. ResetAll then copies the current values of Options.instance into every label,
 * toggle and slider. Handlers write each change straight into Options.instance: OK saves and
 * applies the options, Cancel reloads the stored ones, and both reset the widgets and hide the
 * menu. The save panel lists files from WIPSaveGame newest first, asks for confirmation and hands
 * saving and loading to SaveMenu, while scrollbars and sliders share one pointer anchor that is
 * reset whenever a new press starts.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System;

/// <summary>
/// Widgets are assigned in the inspector and get their handlers through pressed, or through
/// pressedWithParameter plus delegateParameter. The object a handler receives is whatever Start,
/// NewSave or a confirm opener stored beside it.
/// </summary>
public class OptionsGUI : MonoBehaviour {

    public GameObject optionsMenu;
    public Interface optionsGUI;

    public InterfaceObject cancelButton;
    public InterfaceObject okButton;
    public InterfaceObject soundButton;
    public InterfaceObject graphicsButton;
    public InterfaceObject gameplayButton;

    public InterfaceObject optionsLabel;

    public InterfaceObject graphicsOptions;

    public InterfaceObject displayButton;
    public InterfaceObject displayLabel;
    public InterfaceObject displayDropDownBG;
    public InterfaceObject displayDropDownOptions;

    public InterfaceObject resolutionButton;
    public InterfaceObject resolutionLabel;
    public InterfaceObject resolutionDropDownBG;
    public InterfaceObject resolutionDropDownOptions;
    public InterfaceObject resolutionDropDownScrollBar;

    public InterfaceObject vsyncToggleButton;
    public InterfaceObject vsyncToggleX;
    public InterfaceObject antialiasingToggleButton;
    public InterfaceObject antialiasingToggleX;
    public InterfaceObject bloomToggleButton;
    public InterfaceObject bloomToggleX;
    public InterfaceObject vignettingToggleButton;
    public InterfaceObject vignettingToggleX;
    public InterfaceObject tiltshiftToggleButton;
    public InterfaceObject tiltshiftToggleX;
    public InterfaceObject ssaoToggleButton;
    public InterfaceObject ssaoToggleX;
    public InterfaceObject shadowsToggleButton;
    public InterfaceObject shadowsToggleX;

    public InterfaceObject masterVolumeSlider;
    public InterfaceObject masterVolumeValue;
    public InterfaceObject musicVolumeSlider;
    public InterfaceObject musicVolumeValue;
    public InterfaceObject advisorVolumeSlider;
    public InterfaceObject advisorVolumeValue;
    public InterfaceObject unitVolumeSlider;
    public InterfaceObject unitVolumeValue;

    public InterfaceObject subtitlesToggleButton;
    public InterfaceObject subtitlesToggleX;

    public InterfaceObject cameraSpeedSlider;
    public InterfaceObject cameraSpeedValue;
    public InterfaceObject rotationSpeedSlider;
    public InterfaceObject rotationSpeedValue;

    public InterfaceObject keybindings;
    public InterfaceObject warningLabel;

    public InterfaceObject resetKeys;
    
    public InterfaceObject soundOptions;
    public InterfaceObject gameplayOptions;

    public InterfaceObject saveMenu;
    public InterfaceObject saves;
    public InterfaceObject savesScrollBar;
    public InterfaceObject savesBorderTop;
    public InterfaceObject savesBorderBottom;

    public InterfaceObject savesConfirmBG;
    public InterfaceObject savesConfirmDesc;
    public InterfaceObject savesConfirmYesButton;
    public InterfaceObject savesConfirmCancelButton;

    /// <summary>
    /// Top world y of the saves scrollbar. It is read in Start and again in ResetAll after the bar
    /// is moved back to its local origin, and it is the upper clamp while dragging.
    /// </summary>
    private float savesScrollBarStart;
    private float savesScrollBarTempPos;

    /// <summary>
    /// Layout of the resolution list, set in Start and ResetAll. Start is row 0's world y at rest
    /// and Distance is the row pitch. End lies Distance times (rows minus four) below Start, so a
    /// full scroll lifts every row by that amount. HiddenStart is four pitches below Start, and
    /// rows under it are hidden.
    /// </summary>
    private float resolutionOptionStart;
    private float resolutionOptionEnd;
    private float resolutionOptionDistance;
    private float resolutionOptionHiddenStart;
    /// <summary>
    /// Top world y of the resolution scrollbar; it is only read when the list has more than four
    /// rows.
    /// </summary>
    private float resolutionScrollBarStart;
    private float resolutionScrollBarTempPos;

    /// <summary>
    /// Drag anchor shared by both scrollbars and all six sliders. It holds the pointer coordinate
    /// from the previous call (y for scrollbars, x for sliders) and the press-start coordinate that
    /// call belonged to. A zero anchor or a changed press start makes the next handler re-anchor
    /// instead of jumping.
    /// </summary>
    private float lastMouseLocation;
    private float lastMouseStartLocation;

    private bool startedDrag = false;
    private bool resetDrag = false;

    /// <summary>
    /// World x of each slider's zero position, taken after the slider is put back at its local
    /// origin. volumeSliderX comes from the master slider and is used for all four volume sliders.
    /// </summary>
    private float volumeSliderX;
    private float cameraSpeedSliderX;
    private float rotationSpeedSliderX;
    /// <summary>
    /// Row pitch as a multiple of a row background's scaled height, which leaves 15% of a row's
    /// height between resolution rows.
    /// </summary>
    private float resolutionOptionScale = 1.15f;

    /// <summary>
    /// Set at the start of Start. ResetAll returns at once while this is false, because the rows
    /// and keybinding groups it reads are only created in Start.
    /// </summary>
    private bool started = false;

    /// <summary>
    /// Key capture state. settingKey is on while a keybinding row shows Press a Key, and key holds
    /// that row's index. OnGUI copies the first key event into eventKey and sets canSetKey.
    /// ResetKeys and the graphics and sound tab switches clear both flags.
    /// </summary>
    private bool settingKey = false;
    private int key = 0;
    private KeyCode eventKey;
    private bool canSetKey = false;

    /// <summary>
    /// Number of saves that loaded in the last LoadSaves. At 50 or more, the new-save row gets no
    /// save button.
    /// </summary>
    private int saveAmount = 0;

    /// <summary>
    /// True while the panel is in save mode. Row 0 is then the new-save row, and ConfirmRemove
    /// reloads the list in the same mode.
    /// </summary>
    private bool saving = false;

    public void Awake()
    {
        // Cleared here so the instance counts as not started until Start runs.
        started = false;
    }

    /// <summary>
    /// Wires every widget and builds the resolution, display and keybinding rows. It then calls
    /// ResetAll, which needs those rows to exist, and last opens the load or save panel if another
    /// script asked for that before Start.
    /// </summary>
    public void Start() {
        started = true;
        okButton.pressed = SaveAndClose;
        cancelButton.pressed = DiscardAndClose;

        soundButton.SetActive(true, true);
        graphicsButton.SetActive(true, true);
        gameplayButton.SetActive(true, true);
        okButton.SetActive(true, true);
        cancelButton.SetActive(true, true);

        graphicsButton.pressed = SetActiveGraphics;
        soundButton.pressed = SetActiveSound;
        gameplayButton.pressed = SetActiveGameplay;

        // Both drop-down buttons share OpenDropDown. The parameter is the background object to
        // toggle, and OpenDropDown tells the two apart by that object's name.
        resolutionButton.pressedWithParameter = OpenDropDown;
        resolutionButton.delegateParameter = resolutionDropDownBG;

        displayButton.pressedWithParameter = OpenDropDown;
        displayButton.delegateParameter = displayDropDownBG;

        // Graphics is the tab shown first.
        SetActiveGraphics();

        InterfaceObject optionObject = null;
        InterfaceObject rowBackground = null;
        // Builds one row per entry of Screen.resolutions. Each row's parameter is its array index,
        // which SelectResolution uses to read Screen.resolutions again, so the rows rely on that
        // array keeping its order and length.
        Resolution[] resolutions = Screen.resolutions;
        for(int i = 0; i < resolutions.Length; i++)
        {
            Resolution resolution = resolutions[i];
            resolutionDropDownOptions.AddANewGroup();
            InterfaceGroup group = resolutionDropDownOptions.groups[resolutionDropDownOptions.groups.Count-1];
            optionObject = group.interfaceObjectsByName["optionLabel"];
            rowBackground = group.interfaceObjectsByName["optionBG"];

            // The row background is the clickable part of an option row; the label only shows the
            // text.
            rowBackground.pressedWithParameter = SelectResolution;
            rowBackground.delegateParameter = i;


            optionObject.Text = resolution.width.ToString() + "x" + resolution.height.ToString();
        }

        // In the editor, six more resolution rows and six save rows are appended, and only the
        // first extra resolution row is labelled here. The extra rows push the resolution count
        // past four, so the scrolling branch below is taken.
        if(Application.isEditor)
        {
            resolutionDropDownOptions.AddANewGroup();
            optionObject = resolutionDropDownOptions.groups[resolutionDropDownOptions.groups.Count-1].interfaceObjectsByName["optionLabel"];
            optionObject.Text = "9999x9999";
            resolutionDropDownOptions.AddANewGroup();
            resolutionDropDownOptions.AddANewGroup();
            resolutionDropDownOptions.AddANewGroup();
            resolutionDropDownOptions.AddANewGroup();
            resolutionDropDownOptions.AddANewGroup();

            saves.AddANewGroup();
            saves.AddANewGroup();
            saves.AddANewGroup();
            saves.AddANewGroup();
            saves.AddANewGroup();
            saves.AddANewGroup();
        }

        // Measures the list from row 0 at its local origin, using its scaled height times
        // resolutionOptionScale as the pitch. Example: 10 rows, row height 20 and top 0 give pitch
        // 23, End -138 and HiddenStart -92.
        rowBackground = resolutionDropDownOptions.groups[0].interfaceObjectsByName["optionBG"];
        rowBackground.transform.localPosition = Vector3.zero;
        resolutionOptionStart = rowBackground.transform.position.y;
        resolutionOptionDistance = rowBackground.ScaledSize.y * resolutionOptionScale;
        resolutionOptionEnd = resolutionOptionStart - (resolutionOptionDistance * (resolutionDropDownOptions.groups.Count - 4));
        resolutionOptionHiddenStart = resolutionOptionStart - (resolutionOptionDistance * 4);

        // With four rows or fewer, every row fits, so the scrollbar gets no handler and its start
        // value is not read.
        if(resolutionDropDownOptions.groups.Count > 4)
        {
            resolutionScrollBarStart = resolutionDropDownScrollBar.transform.position.y;
            resolutionDropDownScrollBar.pressed = ScrollbarPress;
        }
        // The saves scrollbar is wired whatever the number of saves.
        savesScrollBarStart = savesScrollBar.transform.position.y;
        savesScrollBar.pressed = SavesScrollbarPress;

        savesConfirmCancelButton.pressed = CancelConfirm;

        // Two display rows are built here. Each row's boxed bool parameter tells SetDisplayMode
        // which mode was picked: true for fullscreen, false for windowed.
        displayDropDownOptions.AddANewGroup();
        optionObject = displayDropDownOptions.groups[displayDropDownOptions.groups.Count-1].interfaceObjectsByName["optionLabel"];
        rowBackground = displayDropDownOptions.groups[displayDropDownOptions.groups.Count-1].interfaceObjectsByName["optionBG"];
        rowBackground.pressedWithParameter = SetDisplayMode;
        rowBackground.delegateParameter = true;
        optionObject.Text = "FULLSCREEN";
        displayDropDownOptions.AddANewGroup();
        optionObject = displayDropDownOptions.groups[displayDropDownOptions.groups.Count-1].interfaceObjectsByName["optionLabel"];
        rowBackground = displayDropDownOptions.groups[displayDropDownOptions.groups.Count-1].interfaceObjectsByName["optionBG"];
        rowBackground.pressedWithParameter = SetDisplayMode;
        rowBackground.delegateParameter = false;
        optionObject.Text = "WINDOWED";


        // Each toggle passes its X label as the parameter. ToggleFunctions picks the option by
        // that object's name and writes X or blank back into the label.
        vsyncToggleButton.pressedWithParameter = ToggleFunctions;
        vsyncToggleButton.delegateParameter = vsyncToggleX;
        antialiasingToggleButton.pressedWithParameter = ToggleFunctions;
        antialiasingToggleButton.delegateParameter = antialiasingToggleX;
        bloomToggleButton.pressedWithParameter = ToggleFunctions;
        bloomToggleButton.delegateParameter = bloomToggleX;
        vignettingToggleButton.pressedWithParameter = ToggleFunctions;
        vignettingToggleButton.delegateParameter = vignettingToggleX;
        tiltshiftToggleButton.pressedWithParameter = ToggleFunctions;
        tiltshiftToggleButton.delegateParameter = tiltshiftToggleX;
        ssaoToggleButton.pressedWithParameter = ToggleFunctions;
        ssaoToggleButton.delegateParameter = ssaoToggleX;
        shadowsToggleButton.pressedWithParameter = ToggleFunctions;
        shadowsToggleButton.delegateParameter = shadowsToggleX;
        subtitlesToggleButton.pressedWithParameter = ToggleFunctions;
        subtitlesToggleButton.delegateParameter = subtitlesToggleX;

        // Slider handlers read the pointer on each press callback and write the new fraction
        // straight into Options.instance. Nothing is stored until OK calls SaveOptions.
        masterVolumeSlider.pressed = MasterVolumeSlider;
        musicVolumeSlider.pressed = MusicVolumeSlider;
        advisorVolumeSlider.pressed = AdvisorVolumeSlider;
        unitVolumeSlider.pressed = UnitVolumeSlider;

        cameraSpeedSlider.pressed = CameraSpeedSlider;
        rotationSpeedSlider.pressed = RotationSpeedSlider;

        resetKeys.pressed = ResetOptionsKeys;

        // Keybinding rows: each button's parameter is the index of the group just added. ResetKeys
        // fills keyLabel by position, so these 20 rows must keep the same order as the key fields
        // it reads.
        InterfaceGroup keybinding = keybindings.AddANewGroup();
        keybinding.interfaceObjectsByName["label"].Text = "Up";
        keybinding.interfaceObjectsByName["button"].pressedWithParameter = KeyButton;
        keybinding.interfaceObjectsByName["button"].delegateParameter = keybindings.groups.Count-1;
        
        keybinding = keybindings.AddANewGroup();
        keybinding.interfaceObjectsByName["label"].Text = "Down";
        keybinding.interfaceObjectsByName["button"].pressedWithParameter = KeyButton;
        keybinding.interfaceObjectsByName["button"].delegateParameter = keybindings.groups.Count-1;
        
        keybinding = keybindings.AddANewGroup();
        keybinding.interfaceObjectsByName["label"].Text = "Left";
        keybinding.interfaceObjectsByName["button"].pressedWithParameter = KeyButton;
        keybinding.interfaceObjectsByName["button"].delegateParameter = keybindings.groups.Count-1;
        
        keybinding = keybindings.AddANewGroup();
        keybinding.interfaceObjectsByName["label"].Text = "Right";
        keybinding.interfaceObjectsByName["button"].pressedWithParameter = KeyButton;
        keybinding.interfaceObjectsByName["button"].delegateParameter = keybindings.groups.Count-1;

        keybinding = keybindings.AddANewGroup();
        keybinding.interfaceObjectsByName["label"].Text = "Attack";
        // Only this row clears its keyLabel here. ResetAll below overwrites every keyLabel anyway
        // whenever Options.instance exists.
        keybinding.interfaceObjectsByName["keyLabel"].Text = "";
        keybinding.interfaceObjectsByName["button"].pressedWithParameter = KeyButton;
        keybinding.interfaceObjectsByName["button"].delegateParameter = keybindings.groups.Count-1;

        keybinding = keybindings.AddANewGroup();
        keybinding.interfaceObjectsByName["label"].Text = "Hold";
        keybinding.interfaceObjectsByName["button"].pressedWithParameter = KeyButton;
        keybinding.interfaceObjectsByName["button"].delegateParameter = keybindings.groups.Count-1;

        keybinding = keybindings.AddANewGroup();
        keybinding.interfaceObjectsByName["label"].Text = "Stop";
        keybinding.interfaceObjectsByName["button"].pressedWithParameter = KeyButton;
        keybinding.interfaceObjectsByName["button"].delegateParameter = keybindings.groups.Count-1;

        keybinding = keybindings.AddANewGroup();
        keybinding.interfaceObjectsByName["label"].Text = "Idle Worker";
        keybinding.interfaceObjectsByName["button"].pressedWithParameter = KeyButton;
        keybinding.interfaceObjectsByName["button"].delegateParameter = keybindings.groups.Count-1;

        keybinding = keybindings.AddANewGroup();
        keybinding.interfaceObjectsByName["label"].Text = "Return to Hive";
        keybinding.interfaceObjectsByName["button"].pressedWithParameter = KeyButton;
        keybinding.interfaceObjectsByName["button"].delegateParameter = keybindings.groups.Count-1;

        keybinding = keybindings.AddANewGroup();
        keybinding.interfaceObjectsByName["label"].Text = "Inventory";
        keybinding.interfaceObjectsByName["button"].pressedWithParameter = KeyButton;
        keybinding.interfaceObjectsByName["button"].delegateParameter = keybindings.groups.Count-1;

        keybinding = keybindings.AddANewGroup();
        keybinding.interfaceObjectsByName["label"].Text = "Skip Cutscene";
        keybinding.interfaceObjectsByName["button"].pressedWithParameter = KeyButton;
        keybinding.interfaceObjectsByName["button"].delegateParameter = keybindings.groups.Count-1;

        keybinding = keybindings.AddANewGroup();
        keybinding.interfaceObjectsByName["label"].Text = "Build";
        keybinding.interfaceObjectsByName["button"].pressedWithParameter = KeyButton;
        keybinding.interfaceObjectsByName["button"].delegateParameter = keybindings.groups.Count-1;

        keybinding = keybindings.AddANewGroup();
        keybinding.interfaceObjectsByName["label"].Text = "Kill Units";
        keybinding.interfaceObjectsByName["button"].pressedWithParameter = KeyButton;
        keybinding.interfaceObjectsByName["button"].delegateParameter = keybindings.groups.Count-1;

        keybinding = keybindings.AddANewGroup();
        keybinding.interfaceObjectsByName["label"].Text = "Next Unit";
        keybinding.interfaceObjectsByName["button"].pressedWithParameter = KeyButton;
        keybinding.interfaceObjectsByName["button"].delegateParameter = keybindings.groups.Count-1;

        keybinding = keybindings.AddANewGroup();
        keybinding.interfaceObjectsByName["label"].Text = "Skill 1";
        keybinding.interfaceObjectsByName["button"].pressedWithParameter = KeyButton;
        keybinding.interfaceObjectsByName["button"].delegateParameter = keybindings.groups.Count-1;

        keybinding = keybindings.AddANewGroup();
        keybinding.interfaceObjectsByName["label"].Text = "Skill 2";
        keybinding.interfaceObjectsByName["button"].pressedWithParameter = KeyButton;
        keybinding.interfaceObjectsByName["button"].delegateParameter = keybindings.groups.Count-1;

        keybinding = keybindings.AddANewGroup();
        keybinding.interfaceObjectsByName["label"].Text = "Skill 3";
        keybinding.interfaceObjectsByName["button"].pressedWithParameter = KeyButton;
        keybinding.interfaceObjectsByName["button"].delegateParameter = keybindings.groups.Count-1;

        keybinding = keybindings.AddANewGroup();
        keybinding.interfaceObjectsByName["label"].Text = "Camera Left";
        keybinding.interfaceObjectsByName["button"].pressedWithParameter = KeyButton;
        keybinding.interfaceObjectsByName["button"].delegateParameter = keybindings.groups.Count-1;

        keybinding = keybindings.AddANewGroup();
        keybinding.interfaceObjectsByName["label"].Text = "Camera Right";
        keybinding.interfaceObjectsByName["button"].pressedWithParameter = KeyButton;
        keybinding.interfaceObjectsByName["button"].delegateParameter = keybindings.groups.Count-1;

        keybinding = keybindings.AddANewGroup();
        keybinding.interfaceObjectsByName["label"].Text = "Rotate Building";
        keybinding.interfaceObjectsByName["button"].pressedWithParameter = KeyButton;
        keybinding.interfaceObjectsByName["button"].delegateParameter = keybindings.groups.Count-1;

        // Runs after every row exists, because it indexes resolution rows, save rows and all 20
        // keybinding groups.
        ResetAll();

        // The two flags are public and may be set before Start runs. They are honoured once and
        // then cleared, and loading wins if both are set.
        if(startWithLoading)
            SetActiveLoadSave();
        else if(startWithSaving)
            SetActiveSave();

        startWithLoading = false;
        startWithSaving = false;
    }

    /// <summary>
    /// Only the first key event after KeyButton is kept. Once canSetKey is true, later events are
    /// ignored until ResetKeys or a tab switch clears both flags.
    /// </summary>
    public void OnGUI()
    {
        Event current = Event.current;

        if (current.isKey && !canSetKey && settingKey){
            eventKey = current.keyCode;
            canSetKey = true;
        }
    }

    public void Update()
    {
    }

    /// <summary>
    /// Restores the default bindings in Options, then redraws every key label from them; ResetKeys
    /// also ends any pending capture.
    /// </summary>
    public void ResetOptionsKeys()
    {
        if(Options.instance != null)
            Options.instance.ResetKeys();
        ResetKeys();
    }

    /// <summary>
    /// Starts capture for one row. If another row was already waiting, ResetKeys first puts back
    /// its real key name and clears the flags, so only one row shows Press a Key.
    /// </summary>
    public void KeyButton(System.Object i)
    {
        int index = (int)i;
        if(settingKey){
            ResetKeys();
        }
        keybindings.groups[index].interfaceObjectsByName["keyLabel"].Text = "Press a Key";
        settingKey = true;
        key = index;

        warningLabel.Text = "!!! Special characters might not work !!!";
    }

    /// <summary>
    /// Drags the resolution scrollbar by the pointer's y change since the last call and clamps it
    /// between its start and 1.375 handle heights below. Example: start 100 and handle 40 give end
    /// 45. A bar at 72.5 yields perc 1 - 27.5/55 = 0.5, so the rows move half of their scroll
    /// range.
    /// </summary>
    public void ScrollbarPress()
    {
        // A zero anchor or a different press start means a new drag. The anchor is reset to the
        // current pointer, so this first call moves nothing.
        if(lastMouseLocation == 0 || lastMouseStartLocation != Controls.UIMouseLeftStart.y)
        {
            lastMouseLocation = Controls.UIMouse.y;
            lastMouseStartLocation = Controls.UIMouseLeftStart.y;
        }

        resolutionScrollBarTempPos = resolutionDropDownScrollBar.transform.position.y;

        // Positive when the pointer moved down, so subtracting it below moves the bar down with
        // the pointer.
        float move = lastMouseLocation - Controls.UIMouse.y;
        float end = resolutionScrollBarStart - (resolutionDropDownScrollBar.ScaledSize.y * 1.375f);

        Vector3 pos = resolutionDropDownScrollBar.transform.position;
        pos.y = resolutionScrollBarTempPos - move;

        // Clamping keeps the bar on its track even when the pointer leaves it.
        if(pos.y > resolutionScrollBarStart)
        {
            pos.y = resolutionScrollBarStart;
        }
        else if(pos.y < end)
        {
            pos.y = end;
        }

        // 0 with the bar at the top of its track, 1 at the bottom.
        float perc = 1-((pos.y-end)/(resolutionScrollBarStart - end));
        RepositionDropDownItems(perc);

        resolutionDropDownScrollBar.transform.position = pos;
        resolutionDropDownScrollBar.ReDraw();

        // Stored for the next call, so each call applies only the new movement.
        lastMouseLocation = Controls.UIMouse.y;
    }

    /// <summary>
    /// Same drag as ScrollbarPress for the saves list, with a track 7.375 handle heights long, and
    /// it drives the save-row branch of RepositionDropDownItems.
    /// </summary>
    public void SavesScrollbarPress()
    {
        if(lastMouseLocation == 0 || lastMouseStartLocation != Controls.UIMouseLeftStart.y)
        {
            lastMouseLocation = Controls.UIMouse.y;
            lastMouseStartLocation = Controls.UIMouseLeftStart.y;
        }

        savesScrollBarTempPos = savesScrollBar.transform.position.y;

        float move = lastMouseLocation - Controls.UIMouse.y;
        float end = savesScrollBarStart - (savesScrollBar.ScaledSize.y * 7.375f);

        Vector3 pos = savesScrollBar.transform.position;
        pos.y = savesScrollBarTempPos - move;

        if(pos.y > savesScrollBarStart)
        {
            pos.y = savesScrollBarStart;
        }
        else if(pos.y < end)
        {
            pos.y = end;
        }

        float perc = 1-((pos.y-end)/(savesScrollBarStart - end));
        RepositionDropDownItems(perc, true);

        savesScrollBar.transform.position = pos;
        savesScrollBar.ReDraw();

        lastMouseLocation = Controls.UIMouse.y;
    }

    /// <summary>
    /// Each volume handler moves its slider and stores the returned fraction, 0 to 1, directly.
    /// </summary>
    public void MasterVolumeSlider()
    {
        float perc  = VolumeSlider(ref masterVolumeSlider, ref masterVolumeValue);
        if(Options.instance != null)
            Options.instance.volume = perc;
    }

    public void MusicVolumeSlider()
    {
        float perc  = VolumeSlider(ref musicVolumeSlider, ref musicVolumeValue);
        if(Options.instance != null)
            Options.instance.musicVolume = perc;
    }

    public void AdvisorVolumeSlider()
    {
        float perc  = VolumeSlider(ref advisorVolumeSlider, ref advisorVolumeValue);
        if(Options.instance != null)
            Options.instance.advisorVolume = perc;
    }

    public void UnitVolumeSlider()
    {
        float perc = VolumeSlider(ref unitVolumeSlider, ref unitVolumeValue);
        if (Options.instance != null)
            Options.instance.unitVolume = perc;
    }

    /// <summary>
    /// Speed sliders store the fraction times the option's maximum. ResetSpeedSliders divides by
    /// the same maximum to place the handle again.
    /// </summary>
    public void CameraSpeedSlider()
    {
        float perc = SpeedSlider(ref cameraSpeedSlider, ref cameraSpeedValue, cameraSpeedSliderX);
        if(Options.instance != null)
            Options.instance.cameraSpeed = perc * Options.instance.maxCameraSpeed;
    }

    public void RotationSpeedSlider()
    {
        float val = SpeedSlider(ref rotationSpeedSlider, ref rotationSpeedValue, rotationSpeedSliderX);
        if(Options.instance != null)
            Options.instance.rotationSpeed = val * Options.instance.maxRotationSpeed;
    }

    /// <summary>
    /// Moves the handle by the pointer's x change and clamps it between volumeSliderX and nine
    /// handle widths to its right. It returns the handle's position along that track as a fraction.
    /// Example: volumeSliderX 0 and width 10 give end 90, and a handle at 45 gives 1 - (-45 / -90)
    /// = 0.5, shown as 50%.
    /// </summary>
    public float VolumeSlider(ref InterfaceObject slider, ref InterfaceObject label)
    {
        if(lastMouseLocation == 0 || lastMouseStartLocation != Controls.UIMouseLeftStart.x)
        {
            lastMouseLocation = Controls.UIMouse.x;
            lastMouseStartLocation = Controls.UIMouseLeftStart.x;
        }

        float startPos = slider.transform.position.x;

        float move = lastMouseLocation - Controls.UIMouse.x;
        // This nine-width track matches the 9f that ResetVolumeSliders uses to place a stored
        // volume.
        float end = volumeSliderX + slider.ScaledSize.x * 9f;

        Vector3 pos = slider.transform.position;
        pos.x = startPos -  move;

        if(pos.x < volumeSliderX)
        {
            pos.x = volumeSliderX;
        }
        else if(pos.x > end)
        {
            pos.x = end;
        }

        // A handle at volumeSliderX gives 0 and a handle at end gives 1. The label truncates, so
        // 0.999 shows 99%.
        float perc = 1-((pos.x-end)/(volumeSliderX - end));

        label.Text = ((int)(perc * 100)).ToString() + "%";

        slider.transform.position = pos;
        slider.ReDraw();

        lastMouseLocation = Controls.UIMouse.x;
        return perc;
    }

    /// <summary>
    /// Same computation as VolumeSlider, but the zero edge is passed in, so the camera and rotation
    /// sliders each use their own left x.
    /// </summary>
    public float SpeedSlider(ref InterfaceObject slider, ref InterfaceObject label, float speedSliderX)
    {
        if(lastMouseLocation == 0 || lastMouseStartLocation != Controls.UIMouseLeftStart.x)
        {
            lastMouseLocation = Controls.UIMouse.x;
            lastMouseStartLocation = Controls.UIMouseLeftStart.x;
        }

        float startPos = slider.transform.position.x;

        float move = lastMouseLocation - Controls.UIMouse.x;
        float end = speedSliderX + slider.ScaledSize.x * 9f;

        Vector3 pos = slider.transform.position;
        pos.x = startPos -  move;

        if(pos.x < speedSliderX)
        {
            pos.x = speedSliderX;
        }
        else if(pos.x > end)
        {
            pos.x = end;
        }

        float perc = 1-((pos.x-end)/(speedSliderX - end));

        label.Text = ((int)(perc * 100)).ToString() + "%";

        slider.transform.position = pos;
        slider.ReDraw();

        lastMouseLocation = Controls.UIMouse.x;
        return perc;
    }

    /// <summary>
    /// Lays out one of two lists for a scroll fraction perc from 0 to 1. With save false it moves
    /// the resolution rows, with save true the save rows, and each row is shown or hidden by where
    /// it lands.
    /// </summary>
    public void RepositionDropDownItems(float perc, bool save = false)
    {
        if(!save)
        {
            for(int i = 0; i < resolutionDropDownOptions.groups.Count; i++)
            {
                InterfaceObject rowBackground = resolutionDropDownOptions.groups[i].interfaceObjectsByName["optionBG"];
                Vector3 pos = rowBackground.transform.position;
                // Row i goes to Start minus i pitches, raised by perc times the scroll range.
                // Example: pitch 23, 10 rows, top 0 and perc 1 give a range of 138, so row 6 lands
                // at 0 and row 9 at -69.
                pos.y = resolutionOptionStart - (resolutionOptionDistance * i) + ((resolutionOptionStart - resolutionOptionEnd) * perc);
                rowBackground.transform.position = pos;

                // With those numbers, row 5 at 23 is exactly one pitch above the top and stays
                // visible, while row 4 at 46 is hidden.
                if(pos.y > resolutionOptionStart + resolutionOptionDistance)
                    rowBackground.group.SetActive(false, true);
                else if(pos.y < resolutionOptionHiddenStart)
                    rowBackground.group.SetActive(false, true);
                else
                    rowBackground.group.SetActive(true, true);

                rowBackground.ReDraw(true);
            }
        }
        else
        {
            // The saves container's own y is the top from which rows are stacked.
            float startPos = saves.transform.position.y;

            for(int i = 0; i < saves.groups.Count; i++)
            {
                InterfaceGroup group = saves.groups[i];

                InterfaceObject rowBackground = group.interfaceObjectsByName["saveBG"];


                Vector3 pos = rowBackground.transform.position;

                // Pitch is a row's scaled height plus 2.5%.
                float distance = rowBackground.ScaledSize.y * 1.025f;

                // Only rows beyond the room between the top and the bottom border, less half a
                // row, can be scrolled. Example: pitch 10 and 8 rows give 80, and top 100 with the
                // border at 40 gives 100 - 40 - 5 = 55 of room. That leaves 25 units, so perc 1
                // lifts every row by 25.
                float distanceY = distance * saves.groups.Count;
                float bottomBorder = startPos - savesBorderBottom.transform.position.y - distance * 0.5f;

                distanceY = distanceY > bottomBorder ? distanceY - bottomBorder : 0;

                pos.y = startPos - (distance * i) + (distanceY * perc);
                rowBackground.transform.position = pos;



                // Rows are hidden while the save panel is closed, when more than a pitch above the
                // top, or when below the bottom border.
                if(!saveMenu.Active)
                {
                    rowBackground.group.SetActive(false, true);
                }
                else if(pos.y > startPos + distance)
                    rowBackground.group.SetActive(false, true);
                else if(pos.y < savesBorderBottom.transform.position.y)
                    rowBackground.group.SetActive(false, true);
                else if(saving == true && i == 0)
                {
                    // In save mode row 0 is the new-save row, so it never shows the delete button,
                    // its text or the map icon. Its save button appears only below the 50-save
                    // limit, matching what NewSave set.
                    rowBackground.group.SetActive(true, true);
                    group.interfaceObjectsByName["saveRemoveButton"].SetActive(false, true);
                    group.interfaceObjectsByName["saveRemoveText"].SetActive(false, true);
                    group.interfaceObjectsByName["saveIcon"].SetActive(false, true);
                    if(saveAmount < 50)
                    {
                        group.interfaceObjectsByName["saveSaveButton"].SetActive(true,false);
                        group.interfaceObjectsByName["saveSaveText"].SetActive(true,false);
                    }
                    else
                    {
                        group.interfaceObjectsByName["saveSaveButton"].SetActive(false,false);
                        group.interfaceObjectsByName["saveSaveText"].SetActive(false,false);
                    }
                }
                else
                    rowBackground.group.SetActive(true, true);
            }

            // Redraws the whole container once, after every row has moved.
            saves.ReDraw(true);
        }
    }

    /// <summary>
    /// Brings the whole menu back in line with Options.instance. It re-measures and rewinds both
    /// lists, rewrites labels and toggles, places sliders and key labels, and closes the resolution
    /// drop-down. It also locks save removal until DelayedRemove runs again.
    /// </summary>
    public void ResetAll()
    {
        if(!started){
            return;
        }
        canRemoveSaves = false;

        // The owning interface runs Initialize in the editor and LateUpdate otherwise, before
        // anything below is measured.
        if (Application.isEditor)
        {
            resolutionDropDownOptions.mInterface.Initialize();
        }
        else
        {
            resolutionDropDownOptions.mInterface.LateUpdate();
        }
        // Same measurement as in Start. Rows and the scrollbar are moved back to their local
        // origins first, so the stored tops are rest positions.
        InterfaceObject rowBackground = resolutionDropDownOptions.groups[0].interfaceObjectsByName["optionBG"];
        rowBackground.transform.localPosition = Vector3.zero;
        resolutionOptionStart = rowBackground.transform.position.y;
        resolutionOptionDistance = rowBackground.ScaledSize.y * resolutionOptionScale;
        resolutionOptionEnd = resolutionOptionStart - (resolutionOptionDistance * (resolutionDropDownOptions.groups.Count - 4));
        resolutionOptionHiddenStart = resolutionOptionStart - (resolutionOptionDistance * 4);

        if(resolutionDropDownOptions.groups.Count > 4)
        {
            resolutionDropDownScrollBar.transform.localPosition = Vector3.zero;
            resolutionScrollBarStart = resolutionDropDownScrollBar.transform.position.y;
        }

        // Both lists start scrolled to the top.
        RepositionDropDownItems(0);

        savesScrollBar.transform.localPosition = Vector3.zero;
        savesScrollBarStart = savesScrollBar.transform.position.y;

        RepositionDropDownItems(0, true);

        if (Options.instance != null)
        {
            if(Options.instance.fullScreen)
                displayLabel.Text = "FULLSCREEN";
            else
                displayLabel.Text = "WINDOWED";

            resolutionLabel.Text = Options.instance.resolutionX.ToString() + "x" + Options.instance.resolutionY.ToString();

            // Checkboxes are text labels, showing X when on and empty when off. The tilt-shift box
            // shows colorGrading, the same field ToggleFunctions flips for it.
            vsyncToggleX.Text = Options.instance.vsync ? "X" : "";
            antialiasingToggleX.Text = Options.instance.antialiasing ? "X" : "";
            bloomToggleX.Text = Options.instance.bloom ? "X" : "";
            vignettingToggleX.Text = Options.instance.vignetting ? "X" : "";
            tiltshiftToggleX.Text = Options.instance.colorGrading ? "X" : "";
            ssaoToggleX.Text = Options.instance.ssao ? "X" : "";
            shadowsToggleX.Text = Options.instance.shadows ? "X" : "";

            subtitlesToggleX.Text = Options.instance.subtitles ? "X" : "";
        }

        optionsLabel.Text = "OPTIONS";
        
        ResetVolumeSliders();
        ResetSpeedSliders();
        ResetKeys();
        resolutionDropDownBG.SetActive(false, true);
    }

    /// <summary>
    /// Places each volume handle at the zero edge plus nine handle widths times its stored 0-to-1
    /// value, the inverse of VolumeSlider. Example: width 10 and volume 0.3 put the handle 27 units
    /// to the right of the zero edge.
    /// </summary>
    public void ResetVolumeSliders()
    {
        masterVolumeSlider.transform.localPosition = Vector3.zero;
        musicVolumeSlider.transform.localPosition = Vector3.zero;
        advisorVolumeSlider.transform.localPosition = Vector3.zero;
        unitVolumeSlider.transform.localPosition = Vector3.zero;
        // All four handles are placed from the master slider's x and width, so the four sliders
        // share its column and size.
        volumeSliderX = masterVolumeSlider.transform.position.x;

        Vector3 startPos = masterVolumeSlider.transform.position;
        
        if(Options.instance != null)
        {
            Vector3 pos = masterVolumeSlider.transform.position;
            pos.x = startPos.x + masterVolumeSlider.ScaledSize.x * (9f * Options.instance.volume);
            masterVolumeSlider.transform.position = pos;

            pos = musicVolumeSlider.transform.position;
            pos.x = startPos.x + masterVolumeSlider.ScaledSize.x * (9f * Options.instance.musicVolume);
            musicVolumeSlider.transform.position = pos;

            pos = advisorVolumeSlider.transform.position;
            pos.x = startPos.x + masterVolumeSlider.ScaledSize.x * (9f * Options.instance.advisorVolume);
            advisorVolumeSlider.transform.position = pos;

            pos = unitVolumeSlider.transform.position;
            pos.x = startPos.x + masterVolumeSlider.ScaledSize.x * (9f * Options.instance.unitVolume);
            unitVolumeSlider.transform.position = pos;

            masterVolumeValue.Text = ((int)(Options.instance.volume * 100)).ToString() + "%";
            musicVolumeValue.Text = ((int)(Options.instance.musicVolume * 100)).ToString() + "%";
            advisorVolumeValue.Text = ((int)(Options.instance.advisorVolume * 100)).ToString() + "%";
            unitVolumeValue.Text = ((int)(Options.instance.unitVolume * 100)).ToString() + "%";
        }

        masterVolumeSlider.ReDraw();
        musicVolumeSlider.ReDraw();
        advisorVolumeSlider.ReDraw();
        unitVolumeSlider.ReDraw();
    }

    /// <summary>
    /// Same placement for the speed sliders, using the stored speed divided by its maximum as the
    /// fraction. Each slider keeps its own zero edge.
    /// </summary>
    public void ResetSpeedSliders()
    {
        cameraSpeedSlider.transform.localPosition = Vector3.zero;
        rotationSpeedSlider.transform.localPosition = Vector3.zero;
        cameraSpeedSliderX = cameraSpeedSlider.transform.position.x;
        rotationSpeedSliderX = rotationSpeedSlider.transform.position.x;

        
        if(Options.instance != null)
        {
            Vector3 startPos = cameraSpeedSlider.transform.position;

            Vector3 pos = cameraSpeedSlider.transform.position;
            pos.x = startPos.x + cameraSpeedSlider.ScaledSize.x * (9f * (Options.instance.cameraSpeed / Options.instance.maxCameraSpeed));
            cameraSpeedSlider.transform.position = pos;

            startPos = rotationSpeedSlider.transform.position;

            pos = rotationSpeedSlider.transform.position;
            pos.x = startPos.x + rotationSpeedSlider.ScaledSize.x * (9f * (Options.instance.rotationSpeed / Options.instance.maxRotationSpeed));
            rotationSpeedSlider.transform.position = pos;

            cameraSpeedValue.Text = ((int)((Options.instance.cameraSpeed / Options.instance.maxCameraSpeed) * 100)).ToString() + "%";
            rotationSpeedValue.Text = ((int)((Options.instance.rotationSpeed / Options.instance.maxRotationSpeed) * 100)).ToString() + "%";
        }

        cameraSpeedSlider.ReDraw();
        rotationSpeedSlider.ReDraw();
    }

    /// <summary>
    /// Writes each binding's key name into its row in a fixed order, then ends any pending capture.
    /// The order must match the rows built in Start, or keys would show against the wrong labels.
    /// </summary>
    public void ResetKeys()
    {
        if(Options.instance != null)
        {
            int j = 0;
            InterfaceGroup group = keybindings.groups[j++];
            group.interfaceObjectsByName["keyLabel"].Text = GetKeycodeString((KeyCode)Options.instance.upKey);
            // Both the action label and the key label of each row are flagged with
            // forceTextCalculation before the single ReDraw below.
            group.interfaceObjectsByName["label"].forceTextCalculation = group.interfaceObjectsByName["keyLabel"].forceTextCalculation =true;

            group = keybindings.groups[j++];
            group.interfaceObjectsByName["keyLabel"].Text = GetKeycodeString((KeyCode)Options.instance.downKey);
            group.interfaceObjectsByName["label"].forceTextCalculation = group.interfaceObjectsByName["keyLabel"].forceTextCalculation =true;

            group = keybindings.groups[j++];
            group.interfaceObjectsByName["keyLabel"].Text = GetKeycodeString((KeyCode)Options.instance.leftKey);
            group.interfaceObjectsByName["label"].forceTextCalculation = group.interfaceObjectsByName["keyLabel"].forceTextCalculation =true;

            group = keybindings.groups[j++];
            group.interfaceObjectsByName["keyLabel"].Text = GetKeycodeString((KeyCode)Options.instance.rightKey);
            group.interfaceObjectsByName["label"].forceTextCalculation = group.interfaceObjectsByName["keyLabel"].forceTextCalculation =true;

            group = keybindings.groups[j++];
            group.interfaceObjectsByName["keyLabel"].Text = GetKeycodeString((KeyCode)Options.instance.attackMoveKey);
            group.interfaceObjectsByName["label"].forceTextCalculation = group.interfaceObjectsByName["keyLabel"].forceTextCalculation =true;

            group = keybindings.groups[j++];
            group.interfaceObjectsByName["keyLabel"].Text = GetKeycodeString((KeyCode)Options.instance.holdKey);
            group.interfaceObjectsByName["label"].forceTextCalculation = group.interfaceObjectsByName["keyLabel"].forceTextCalculation =true;

            group = keybindings.groups[j++];
            group.interfaceObjectsByName["keyLabel"].Text = GetKeycodeString((KeyCode)Options.instance.stopKey);
            group.interfaceObjectsByName["label"].forceTextCalculation = group.interfaceObjectsByName["keyLabel"].forceTextCalculation =true;

            group = keybindings.groups[j++];
            group.interfaceObjectsByName["keyLabel"].Text = GetKeycodeString((KeyCode)Options.instance.findIdleKey);
            group.interfaceObjectsByName["label"].forceTextCalculation = group.interfaceObjectsByName["keyLabel"].forceTextCalculation =true;

            group = keybindings.groups[j++];
            group.interfaceObjectsByName["keyLabel"].Text = GetKeycodeString((KeyCode)Options.instance.retreatKey);
            group.interfaceObjectsByName["label"].forceTextCalculation = group.interfaceObjectsByName["keyLabel"].forceTextCalculation =true;

            group = keybindings.groups[j++];
            group.interfaceObjectsByName["keyLabel"].Text = GetKeycodeString((KeyCode)Options.instance.inventoryKey);
            group.interfaceObjectsByName["label"].forceTextCalculation = group.interfaceObjectsByName["keyLabel"].forceTextCalculation =true;

            group = keybindings.groups[j++];
            group.interfaceObjectsByName["keyLabel"].Text = GetKeycodeString((KeyCode)Options.instance.skipCutsceneKey);
            group.interfaceObjectsByName["label"].forceTextCalculation = group.interfaceObjectsByName["keyLabel"].forceTextCalculation =true;

            group = keybindings.groups[j++];
            group.interfaceObjectsByName["keyLabel"].Text = GetKeycodeString((KeyCode)Options.instance.buildKey);
            group.interfaceObjectsByName["label"].forceTextCalculation = group.interfaceObjectsByName["keyLabel"].forceTextCalculation =true;

            group = keybindings.groups[j++];
            group.interfaceObjectsByName["keyLabel"].Text = GetKeycodeString((KeyCode)Options.instance.deleteUnitsKey);
            group.interfaceObjectsByName["label"].forceTextCalculation = group.interfaceObjectsByName["keyLabel"].forceTextCalculation =true;

            group = keybindings.groups[j++];
            group.interfaceObjectsByName["keyLabel"].Text = GetKeycodeString((KeyCode)Options.instance.nextSelectedUnitKey);
            group.interfaceObjectsByName["label"].forceTextCalculation = group.interfaceObjectsByName["keyLabel"].forceTextCalculation =true;

            group = keybindings.groups[j++];
            group.interfaceObjectsByName["keyLabel"].Text = GetKeycodeString((KeyCode)Options.instance.skill1Key);
            group.interfaceObjectsByName["label"].forceTextCalculation = group.interfaceObjectsByName["keyLabel"].forceTextCalculation =true;

            group = keybindings.groups[j++];
            group.interfaceObjectsByName["keyLabel"].Text = GetKeycodeString((KeyCode)Options.instance.skill2Key);
            group.interfaceObjectsByName["label"].forceTextCalculation = group.interfaceObjectsByName["keyLabel"].forceTextCalculation =true;

            group = keybindings.groups[j++];
            group.interfaceObjectsByName["keyLabel"].Text = GetKeycodeString((KeyCode)Options.instance.skill3Key);
            group.interfaceObjectsByName["label"].forceTextCalculation = group.interfaceObjectsByName["keyLabel"].forceTextCalculation =true;

            group = keybindings.groups[j++];
            group.interfaceObjectsByName["keyLabel"].Text = GetKeycodeString((KeyCode)Options.instance.cameraLeftKey);
            group.interfaceObjectsByName["label"].forceTextCalculation = group.interfaceObjectsByName["keyLabel"].forceTextCalculation =true;

            group = keybindings.groups[j++];
            group.interfaceObjectsByName["keyLabel"].Text = GetKeycodeString((KeyCode)Options.instance.cameraRightKey);
            group.interfaceObjectsByName["label"].forceTextCalculation = group.interfaceObjectsByName["keyLabel"].forceTextCalculation =true;

            group = keybindings.groups[j++];
            group.interfaceObjectsByName["keyLabel"].Text = GetKeycodeString((KeyCode)Options.instance.rotateBuildingKey);
            group.interfaceObjectsByName["label"].forceTextCalculation = group.interfaceObjectsByName["keyLabel"].forceTextCalculation =true;
        }

        keybindings.ReDraw(true);

        settingKey = false;
        canSetKey = false;

        warningLabel.Text = "";
    }

    /// <summary>
    /// Rebuilds the save list. In save mode an extra first row is the new-save row and every loaded
    /// save sits one row lower. In load mode rows start at 0 and carry LOAD buttons.
    /// </summary>
    public void LoadSaves(bool saveGame = false)
    {
        // Real-time mark 0.1 seconds ahead; closing the menu sets it to infinity instead.
        waitForSeconds = Time.realtimeSinceStartup + 0.1f;

        string[] saveFiles = WIPSaveGame.Instance.LoadSaves();
        // With no list at all, the panel shows only the new-save row in save mode and nothing in
        // load mode.
        if(saveFiles == null){
            saveAmount = 0;
            this.saves.SetGroups(saveGame ? 1 : 0);
            if(saveGame)
            {
                NewSave(this.saves.groups[0],0,"NEW SAVE GAME","","",false,true, false);
            }
            return;
        }
        List<string> saves = new List<string>(saveFiles);
        
        List<string> sortedSaves = new List<string>();

        // This is a selection sort: each pass finds the save with the largest date and moves it to
        // sortedSaves, so the list ends up newest first. Files that fail to load are dropped
        // during the scan. The first save that loads in a pass is always taken as a candidate, so
        // each pass removes at least one entry.
        while(saves.Count > 0)
        {
            int newestIndex = -1;
            long newestDate = 0;

            for(int i = 0; i < saves.Count; i++)
            {
                SaveDataStructures.PSave loadedSave = null;
                if(WIPSaveGame.Instance.LoadGame(out loadedSave, Path.GetFileName(saves[i])) == true)
                {
                    if(newestIndex == -1 || loadedSave.date > newestDate)
                    {
                        newestDate = loadedSave.date;
                        newestIndex = i;
                    }
                }
                else
                {
                    // An entry is removed while the list is being scanned, so the index steps back
                    // to avoid skipping the entry that slid into its place.
                    saves.RemoveAt(i);
                    i--;
                }    
            }
            // Ends a pass by moving the newest save to sortedSaves. If every remaining file failed
            // to load, the list is now empty and the loop exits.
            if(newestIndex != -1)
            {
                SaveDataStructures.PSave loadedSave = null;
                WIPSaveGame.Instance.LoadGame(out loadedSave, Path.GetFileName(saves[newestIndex]));
                sortedSaves.Add(saves[newestIndex]);
                saves.RemoveAt(newestIndex);
            }
        }
        
        // Counted after unloadable files were dropped, so the 50-save limit applies to saves that
        // load.
        saveAmount = sortedSaves.Count;

        this.saves.SetGroups(sortedSaves.Count + (saveGame ? 1 : 0));
        if(saveGame)
        {
            // Below the limit row 0 offers a new save. At 50 it becomes a TOO MANY SAVES notice
            // with no save button.
            if(saveAmount < 50)
            {
                NewSave(this.saves.groups[0],0,"NEW SAVE GAME","","",false,true, false);
            }
            else
            {
                NewSave(this.saves.groups[0],0,"TOO MANY SAVES","50 Save limit reached.","",false, true, true);
            }
        }
        // i indexes rows, and i minus the save-mode offset indexes sortedSaves. A save that fails
        // to load at this point keeps whatever its row already held.
        for(int i = saveGame? 1 : 0; i < sortedSaves.Count + (saveGame ? 1 : 0); i++)
        {
            SaveDataStructures.PSave loadedSave = null;
            if(WIPSaveGame.Instance.LoadGame(out loadedSave, Path.GetFileName(sortedSaves[i- (saveGame ? 1 : 0)])) == true)
            {
                DateTime dateTime;
                // The stored date is a long whose digits run from year down to milliseconds. If
                // parsing fails, TryParseExact leaves DateTime.MinValue, and that value is still
                // shown.
                DateTime.TryParseExact(loadedSave.date.ToString(), "yyyyMMddHHmmssfff", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime);

                this.NewSave(this.saves.groups[i],loadedSave.mapNumber,MapName(loadedSave.mapNumber), dateTime.ToString("dd/MM/yyyy HH:mm:ss"), sortedSaves[i- (saveGame ? 1 : 0)],!saveGame);
            }
        }
    }

    /// <summary>
    /// Fills one save row. New-save rows hide delete and icon and get NewSaveGame, or no action
    /// when tooManySaves. Existing rows show delete, a map icon and a button that overwrites the
    /// file when loading is false or loads it when true.
    /// </summary>
    public void NewSave(InterfaceGroup saveGroup, int map, string saveName, string saveDesc, string savePath, bool loading, bool newSave = false, bool tooManySaves = false)
    {
        InterfaceObject saveTitle = saveGroup.interfaceObjectsByName["saveTitle"];
        InterfaceObject desc = saveGroup.interfaceObjectsByName["saveDesc"];

        InterfaceObject saveSaveButton = saveGroup.interfaceObjectsByName["saveSaveButton"];
        InterfaceObject saveSaveText = saveGroup.interfaceObjectsByName["saveSaveText"];

        InterfaceObject saveRemoveButton = saveGroup.interfaceObjectsByName["saveRemoveButton"];
        InterfaceObject saveIcon = saveGroup.interfaceObjectsByName["saveIcon"];
        InterfaceObject saveRemoveText = saveGroup.interfaceObjectsByName["saveRemoveText"];

        // File names containing quick are titled as quick saves. For the new-save row savePath is
        // empty, so this is false.
        bool quicksave = Path.GetFileName(savePath).Contains("quick");

        saveTitle.Text = quicksave ? "QuickSave: " + saveName : saveName; 
        desc.Text = saveDesc;
        

        // Visibility is set first; the button's action and text are chosen below from loading.
        if(newSave == true)
        {
            saveRemoveButton.SetActive(false, false);
            saveIcon.SetActive(false, false);
            saveRemoveText.SetActive(false, false);
            if(!tooManySaves)
            {
                saveSaveButton.SetActive(true, false);
                saveSaveText.SetActive(true, false);
            }
            else
            {
                saveSaveButton.SetActive(false, false);
                saveSaveText.SetActive(false, false);
            }
        }
        else
        {
            saveRemoveButton.SetActive(true, false);
            saveRemoveText.SetActive(true, false);
            saveRemoveButton.pressedWithParameter = RemoveSave;
            saveRemoveButton.delegateParameter = Path.GetFileName(savePath);
            // The icon sprite name is map followed by the map number.
            saveIcon.SpriteName = "map" + map;
            saveIcon.SetActive(true, false);
            saveSaveButton.SetActive(true, false);
            saveSaveText.SetActive(true, false);
        }

        // In save mode the button says SAVE: a new row creates a save, and an existing row asks to
        // overwrite the file named by savePath.
        if(loading == false)
        {
            saveSaveText.Text = "SAVE";
            if(newSave)
            {
                if(!tooManySaves)
                {
                    saveSaveButton.pressed = NewSaveGame;
                }
                else
                {
                    saveSaveButton.pressed = null;
                }

            }
            else
            {
                saveSaveButton.pressedWithParameter = SaveGame;
                saveSaveButton.delegateParameter = Path.GetFileName(savePath);
            }
        }
        else
        {
            saveSaveText.Text = "LOAD";
            saveSaveButton.pressed = null;
            saveSaveButton.pressedWithParameter = LoadGame;
            saveSaveButton.delegateParameter = Path.GetFileName(savePath);
        }
    }

    /// <summary>
    /// Maps a save's map number to its display title. Numbers without a case, 1 included, get the
    /// default title.
    /// </summary>
    public string MapName(int map)
    {
        switch (map) 
        {
        default:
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
        }
    }

    /// <summary>
    /// LoadGame, SaveGame and RemoveSave only open the confirm dialog and store the file name on
    /// its yes button. The work happens in the matching Confirm method.
    /// </summary>
    public void LoadGame(object name)
    {
        savesConfirmDesc.Text = "Are you sure you want to load the game?";
        savesConfirmBG.SetActive(true, true);
        savesConfirmYesButton.pressedWithParameter = ConfirmLoad;
        savesConfirmYesButton.delegateParameter = name;
    }

    public void SaveGame(object name)
    {
        savesConfirmDesc.Text = "Are you sure you want to overwrite this save?";
        savesConfirmBG.SetActive(true, true);
        savesConfirmYesButton.pressedWithParameter = ConfirmOverwrite;
        savesConfirmYesButton.delegateParameter = name;
    }

    /// <summary>
    /// Saves the current level under the next free name from SaveName, then rebuilds the list in
    /// save mode with the rows at the top.
    /// </summary>
    public void NewSaveGame()
    {
        Debug.Log("New Save");
        SaveMenu.instance.SaveToFile(Application.loadedLevelName, this.SaveName());
        LoadSaves(true);
        RepositionDropDownItems(0, true);
    }

    /// <summary>
    /// Ignored until DelayedRemove has set canRemoveSaves; ResetAll and both close paths clear it
    /// again.
    /// </summary>
    public void RemoveSave(object name)
    {
        if(!canRemoveSaves)
            return;
        savesConfirmDesc.Text = "Are you sure you want to remove this save?";
        savesConfirmBG.SetActive(true, true);
        savesConfirmYesButton.pressedWithParameter = ConfirmRemove;
        savesConfirmYesButton.delegateParameter = name;
    }

    public void CancelConfirm()
    {
        savesConfirmBG.SetActive(false, true);
    }

    /// <summary>
    /// Each confirm hides the dialog, acts on the stored file name, reloads the list and puts the
    /// rows back at the top. Overwrite reloads in save mode, and load reloads in load mode.
    /// </summary>
    public void ConfirmOverwrite(object name)
    {
        savesConfirmBG.SetActive(false, true);
        Debug.Log("Saved " + (string)name);
        SaveMenu.instance.SaveToFile(Application.loadedLevelName, (string)name);
        LoadSaves(true);
        RepositionDropDownItems(0, true);
    }

    public void ConfirmLoad(object name)
    {
        savesConfirmBG.SetActive(false, true);
        Debug.Log("Load " + (string)name);
        SaveMenu.instance.LoadFromFile((string)name, false);
        LoadSaves(false);
        RepositionDropDownItems(0, true);
    }

    public void ConfirmRemove(object name)
    {
        savesConfirmBG.SetActive(false, true);
        Debug.Log("Save " + (string)name + " removed");
        WIPSaveGame.Instance.RemoveSave((string)name);
        // Reloads in whichever mode the panel is in.
        LoadSaves(saving);
        RepositionDropDownItems(0, true);
    }

    /// <summary>
    /// Not serialized, so these start from their field initializers rather than from values stored
    /// with the scene.
    /// </summary>
    [System.NonSerialized]
    public bool canRemoveSaves = false;
    [System.NonSerialized]
    public float waitForSeconds = 0;
    [System.NonSerialized]
    public bool startWithLoading = false;
    [System.NonSerialized]
    public bool startWithSaving = false;

    /// <summary>
    /// Unlocks save removal only when Options exists and its options menu is active in the
    /// hierarchy.
    /// </summary>
    public void DelayedRemove()
    {
        if(Options.instance == null)
            return;
        if(Options.instance.optionsGUI.optionsMenu.activeInHierarchy)
            canRemoveSaves = true;
    }

    /// <summary>
    /// Returns save plus the smallest positive number not yet used. A name counts when it contains
    /// save but not quick, and its number is its first run of digits. Example: save1, save2, save4
    /// and quicksave3 give save3.
    /// </summary>
    public string SaveName()
    {
        string[] names = WIPSaveGame.Instance.LoadSaves();
        
        if(names == null)
            return "save1";

        int i = 1;
        while(true)
        {
            bool exists = false;
            for (int j = 0; j < names.Length; j++)
            {
                string n = names[j].ToLowerInvariant();
                if (n.Contains("save") && !n.Contains("quick"))
                {
                    string nb = System.Text.RegularExpressions.Regex.Match(n, @"\d+").Value;
                    if (nb.Length > 0 && int.Parse(nb) == i)
                    {
                        exists = true;
                        break;
                    }
                }
            }
            if (!exists)
            {
                break;
            }
            i++;
        }
        return "save" + i;
    }
    
    /// <summary>
    /// Number-row keys show as a bare digit. Any other key shows its enum name, so Keypad5 stays
    /// Keypad5.
    /// </summary>
    public string GetKeycodeString(KeyCode keyCode)
    {
        if(keyCode == KeyCode.Alpha0)
            return "0";
        if(keyCode == KeyCode.Alpha1)
            return "1";
        if(keyCode == KeyCode.Alpha2)
            return "2";
        if(keyCode == KeyCode.Alpha3)
            return "3";
        if(keyCode == KeyCode.Alpha4)
            return "4";
        if(keyCode == KeyCode.Alpha5)
            return "5";
        if(keyCode == KeyCode.Alpha6)
            return "6";
        if(keyCode == KeyCode.Alpha7)
            return "7";
        if(keyCode == KeyCode.Alpha8)
            return "8";
        if(keyCode == KeyCode.Alpha9)
            return "9";

        return keyCode.ToString();
    }

    /// <summary>
    /// The parameter is the X label object, and the switch uses that object's name. If the name
    /// matches none of these strings, or Options.instance is missing, the press changes nothing.
    /// </summary>
    public void ToggleFunctions(System.Object toggle)
    {
        InterfaceObject inter = toggle as InterfaceObject;
        if(Options.instance != null)
        {
            switch (inter.name)
			{
			case "vsyncToggleX":
				Options.instance.vsync = !Options.instance.vsync;
                inter.Text = Options.instance.vsync ? "X" : "";
				break;
			case "antialiasingToggleX":
				Options.instance.antialiasing = !Options.instance.antialiasing;
                inter.Text = Options.instance.antialiasing ? "X" : "";
				break;
			case "bloomToggleX":
				Options.instance.bloom = !Options.instance.bloom;
                inter.Text = Options.instance.bloom ? "X" : "";
				break;
			case "vignettingToggleX":
				Options.instance.vignetting = !Options.instance.vignetting;
                inter.Text = Options.instance.vignetting ? "X" : "";
				break;
			case "tiltshiftToggleX":
				Options.instance.colorGrading = !Options.instance.colorGrading;
                inter.Text = Options.instance.colorGrading ? "X" : "";
				break;
			case "ssaoToggleX":
				Options.instance.ssao = !Options.instance.ssao;
                inter.Text = Options.instance.ssao ? "X" : "";
				break;
			case "shadowsToggleX":
                Options.instance.shadows = !Options.instance.shadows;
                inter.Text = Options.instance.shadows ? "X" : "";
				break;
            case "subtitlesToggleX":
                Options.instance.subtitles = !Options.instance.subtitles;
                inter.Text = Options.instance.subtitles ? "X" : "";
                break;
			default:
				break;
			}
        }
    }

    /// <summary>
    /// The parameter is the index stored when the row was built, and it is read back from
    /// Screen.resolutions. The label updates even without Options, and the drop-down closes.
    /// </summary>
    public void SelectResolution(object resolution)
    {
        Resolution[] resolutions = Screen.resolutions;
        int index = (int)resolution;
        Resolution res = resolutions[index];
        if(Options.instance != null)
        {
            Options.instance.resolutionX = res.width;
            Options.instance.resolutionY = res.height;
        }

        resolutionLabel.Text = res.width.ToString() + "x" + res.height.ToString();

        resolutionDropDownBG.SetActive(false, true);
    }

    /// <summary>
    /// The parameter is the boxed bool stored on the display rows: true for fullscreen, false for
    /// windowed.
    /// </summary>
    public void SetDisplayMode(object fullscreen)
    {
        if(Options.instance != null)
        {
            Options.instance.fullScreen = (bool)fullscreen;
        }

        if((bool)fullscreen)
            displayLabel.Text = "FULLSCREEN";
        else
            displayLabel.Text = "WINDOWED";

        displayDropDownBG.SetActive(false, true);
    }

    /// <summary>
    /// Toggles the given drop-down and closes the other one. For the resolution list, four rows or
    /// fewer hide the scrollbar. Opening a longer list moves the bar to its top and lays the rows
    /// out at perc 0.
    /// </summary>
    public void OpenDropDown(object dropDown)
    {
        InterfaceObject dd = (InterfaceObject)dropDown;
        dd.SetActive(!dd.Active, true);
        // The drop-down that was passed is told apart by the object's name.
        if(dd.name == "resolutionDropDownBG")
        {
            displayDropDownBG.SetActive(false, true);
            if(resolutionDropDownOptions.groups.Count < 5)
            {
                resolutionDropDownScrollBar.SetActive(false, true);
                return;
            }
            if(dd.Active)
            {
                Vector3 newPos = resolutionDropDownScrollBar.transform.position;
                newPos.y = resolutionScrollBarStart;
                resolutionDropDownScrollBar.transform.position = newPos;
                RepositionDropDownItems(0);
            }
        }
        else
        {
            resolutionDropDownBG.SetActive(false, true);
        }
    }

    /// <summary>
    /// OK saves and applies the options, then refreshes the menu from them, but only when Options
    /// exists.
    /// </summary>
    public void SaveAndClose()
    {
        if(Options.instance != null)
        {
            Options.instance.SaveOptions( false );
            Options.instance.SetOptions();
            ResetAll();
        }
        // Both close paths push waitForSeconds to infinity, lock save removal and hide the menu
        // object.
        waitForSeconds = float.PositiveInfinity;
        canRemoveSaves = false;
        optionsMenu.SetActive( false );
    }

    /// <summary>
    /// Cancel reloads the stored options, which undoes the live edits made by the handlers, and
    /// then resets every widget to those values.
    /// </summary>
    public void DiscardAndClose()
    {
        if(Options.instance != null)
        {
            Options.instance.LoadOptions();
        }
        ResetAll();
        waitForSeconds = float.PositiveInfinity;
        canRemoveSaves = false;
        optionsMenu.SetActive( false );
    }

    /// <summary>
    /// Tab switches show one panel, hide the other two and the save panel, and bring back the tab
    /// and OK/Cancel buttons.
    /// </summary>
    public void SetActiveGraphics()
    {
        graphicsOptions.SetActive(true, true);
        soundOptions.SetActive(false, true);
        gameplayOptions.SetActive(false, true);
        saveMenu.SetActive(false, true);

        optionsLabel.Text = "OPTIONS";

        soundButton.SetActive(true, true);
        graphicsButton.SetActive(true, true);
        gameplayButton.SetActive(true, true);
        okButton.SetActive(true, true);
        cancelButton.SetActive(true, true);

        resolutionDropDownBG.SetActive(false, true);
        displayDropDownBG.SetActive(false, true);

        // Leaving a tab drops any pending key capture.
        settingKey = false;
        canSetKey = false;

        warningLabel.Text = "";
    }

    public void SetActiveSound()
    {
        graphicsOptions.SetActive(false, true);
        soundOptions.SetActive(true, true);
        gameplayOptions.SetActive(false, true);
        saveMenu.SetActive(false, true);
        
        optionsLabel.Text = "OPTIONS";

        soundButton.SetActive(true, true);
        graphicsButton.SetActive(true, true);
        gameplayButton.SetActive(true, true);
        okButton.SetActive(true, true);
        cancelButton.SetActive(true, true);

        // Handles are placed again from the current values each time this tab opens.
        ResetVolumeSliders();
        settingKey = false;
        canSetKey = false;

        warningLabel.Text = "";
    }

    public void SetActiveGameplay()
    {
        graphicsOptions.SetActive(false, true);
        soundOptions.SetActive(false, true);
        gameplayOptions.SetActive(true, true);
        saveMenu.SetActive(false, true);

        optionsLabel.Text = "OPTIONS";
        
        soundButton.SetActive(true, true);
        graphicsButton.SetActive(true, true);
        gameplayButton.SetActive(true, true);
        okButton.SetActive(true, true);
        cancelButton.SetActive(true, true);

        // ResetKeys also clears the capture flags.
        ResetSpeedSliders();
        ResetKeys();
    }

    /// <summary>
    /// Save mode hides the tabs and OK/Cancel and closes any open confirm dialog. saving is set
    /// before LoadSaves so that row 0 becomes the new-save row, and then the rows are scrolled to
    /// the top.
    /// </summary>
    public void SetActiveSave()
    {
        graphicsOptions.SetActive(false, true);
        soundOptions.SetActive(false, true);
        gameplayOptions.SetActive(false, true);
        saveMenu.SetActive(true, true);

        optionsLabel.Text = "SAVE GAME";

        soundButton.SetActive(false, true);
        graphicsButton.SetActive(false, true);
        gameplayButton.SetActive(false, true);
        okButton.SetActive(false, true);
        cancelButton.SetActive(false, true);

        savesConfirmBG.SetActive(false, true);
        saving = true;
        LoadSaves(saving);

        RepositionDropDownItems(0, true);
    }

    /// <summary>
    /// Same as SetActiveSave with saving false, so every row is an existing save with a LOAD
    /// button.
    /// </summary>
    public void SetActiveLoadSave()
    {
        graphicsOptions.SetActive(false, true);
        soundOptions.SetActive(false, true);
        gameplayOptions.SetActive(false, true);
        saveMenu.SetActive(true, true);

        optionsLabel.Text = "LOAD GAME";

        soundButton.SetActive(false, true);
        graphicsButton.SetActive(false, true);
        gameplayButton.SetActive(false, true);
        okButton.SetActive(false, true);
        cancelButton.SetActive(false, true);

        savesConfirmBG.SetActive(false, true);
        saving = false;
        LoadSaves(saving);

        RepositionDropDownItems(0, true);
    }
}
