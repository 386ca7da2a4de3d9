/*
 * Holds the player's video, audio, gameplay and key-binding settings, stores them as key=value
 * lines in options.ini in the persistent data folder, and applies them to the screen, quality
 * settings, audio mixer and camera post-processing. Awake resets every field to its default,
 * publishes the static instance and spawns an inactive options GUI. Start then loads the file,
 * first writing one from the current screen size if none exists, falls back to a mixer from
 * Resources when none is assigned, and applies everything. SaveOptions writes the same format
 * LoadOptions parses, so the two must stay in step when a setting is added.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering.PostProcessing;

public class Options : MonoBehaviour
{

    /// <summary>
    /// Set in Awake; if several instances exist, the last one to wake is the one kept.
    /// </summary>
    public static Options instance;

    /// <summary>
    /// Ends in a directory separator so that file names such as options.ini can be appended
    /// directly.
    /// </summary>
    public static string savePath
    {
        get
        {
            return Application.persistentDataPath + Path.DirectorySeparatorChar;
        }
    }

    //Default options
    //Video
    [HideInInspector]
    public bool fullScreen = true;
    [HideInInspector]
    public int resolutionX = 1920;
    [HideInInspector]
    public int resolutionY = 1080;
    [HideInInspector]
    public bool vsync = true;
    [HideInInspector]
    public bool ssao = true;
    [HideInInspector]
    public bool shadows = true;
    [HideInInspector]
    public bool antialiasing = true;
    [HideInInspector]
    public bool bloom = true;
    [HideInInspector]
    public bool vignetting = true;
    [HideInInspector]
    public bool colorGrading = true;

    //Audio
    [HideInInspector]
    public float volume = 1f;
    [HideInInspector]
    public float musicVolume = 1f;
    [HideInInspector]
    public float unitVolume = 1f;
    [HideInInspector]
    public float advisorVolume = 1f;

    //Game Settings
    [HideInInspector]
    public bool fps = false;
    /// <summary>
    /// These initializers are replaced in Awake, where cameraSpeed becomes 1.5 and rotationSpeed
    /// 10, so Awake holds the effective defaults.
    /// </summary>
    [HideInInspector]
    public float cameraSpeed = 3f;
    [HideInInspector]
    public float rotationSpeed = 20f;
    [HideInInspector]
    public bool subtitles = true;

    //Keybinds
    public int attackMoveKey;
    /// <summary>
    /// Every binding holds a KeyCode cast to int, which is also how options.ini stores it, so
    /// editing the file by hand needs the number, not the key name.
    /// </summary>
    public int holdKey;
    public int stopKey;
    public int findIdleKey;
    public int retreatKey;
    public int inventoryKey;
    public int skipCutsceneKey;
    public int buildKey;
    public int deleteUnitsKey;
    public int nextSelectedUnitKey;
    public int skill1Key;
    public int skill2Key;
    public int skill3Key;
    public int upKey;
    public int downKey;
    public int leftKey;
    public int rightKey;
    public int cameraLeftKey;
    public int cameraRightKey;
    public int rotateBuildingKey;
    public int hideUIKey;

    /// <summary>
    /// Upper limits for the speed settings; Awake sets them to 3 and 30.
    /// </summary>
    [HideInInspector]
    public float maxCameraSpeed = 1.5f;
    [HideInInspector]
    public float maxRotationSpeed = 10f;

    [System.NonSerialized]
    private float defaultMusicVolume = -1f;
    [System.NonSerialized]
    private float defaultAdvisorVolume = -1f;

    /// <summary>
    /// Instantiated in CreateOptionsGUI; when this is empty no GUI is made and optionsGUI keeps its
    /// serialized value.
    /// </summary>
    public GameObject optionsPrefab;
    public OptionsGUI optionsGUI;

    /// <summary>
    /// SetOptions drives its MusicVolume and VoiceLineVolume parameters; Start loads one from
    /// Resources if this is empty.
    /// </summary>
    public AudioMixer masterMixer;
    // Use this for initialization
    void Awake()
    {


        //Video
        fullScreen = true;
        resolutionX = 1920;
        resolutionY = 1080;
        vsync = true;
        ssao = true;
        shadows = true;
        antialiasing = true;
        bloom = true;
        vignetting = true;
        colorGrading = true;

        //Audio
        fps = false;
        volume = 1f;
        musicVolume = 1f;
        unitVolume = 1f;
        advisorVolume = 1f;

        //Game Settings
        cameraSpeed = 1.5f;
        rotationSpeed = 10f;
        subtitles = true;
        // Overwrites any bindings set in the inspector, so scene values for the key fields never
        // take effect.
        ResetKeys();

        maxCameraSpeed = 3f;
        maxRotationSpeed = 30f;

        defaultMusicVolume = -1;
        defaultAdvisorVolume = -1;

        // The instance is published after defaults are set, so scripts reading it before Start see
        // defaults, not the saved file.
        instance = this;
        CreateOptionsGUI();
    }

    /// <summary>
    /// Only changes the fields; the new bindings reach disk when SaveOptions runs.
    /// </summary>
    public void ResetKeys()
    {
        attackMoveKey = (int)KeyCode.T;
        holdKey = (int)KeyCode.H;
        stopKey = (int)KeyCode.G;
        findIdleKey = (int)KeyCode.F1;
        retreatKey = (int)KeyCode.X;
        inventoryKey = (int)KeyCode.I;
        skipCutsceneKey = (int)KeyCode.Space;
        buildKey = (int)KeyCode.B;
        deleteUnitsKey = (int)KeyCode.Delete;
        nextSelectedUnitKey = (int)KeyCode.Tab;
        skill1Key = (int)KeyCode.F;
        skill2Key = (int)KeyCode.V;
        skill3Key = (int)KeyCode.C;
        upKey = (int)KeyCode.W;
        downKey = (int)KeyCode.S;
        leftKey = (int)KeyCode.A;
        rightKey = (int)KeyCode.D;
        cameraLeftKey = (int)KeyCode.Q;
        cameraRightKey = (int)KeyCode.E;
        rotateBuildingKey = (int)KeyCode.R;
        hideUIKey = (int)KeyCode.L;
    }

    void Start()
    {
        // Loads before SetOptions so that the saved values, not the Awake defaults, are applied.
        LoadOptions();

        // Filled first because SetOptions uses the mixer directly.
        if(masterMixer == null)
        {
            masterMixer = Resources.Load<AudioMixer>("Audio/unitEffects/worker/Master");
        }

        SetOptions();
    }
    /// <summary>
    /// Calling this again makes another copy and points optionsGUI at the new one.
    /// </summary>
    public void CreateOptionsGUI()
    {
        if (optionsPrefab != null)
        {
            // The copy sits 11 units further along z than the prefab's own position and is
            // switched off at once.
            GameObject options = GameObject.Instantiate(optionsPrefab,
            optionsPrefab.transform.position + new Vector3(0, 0, 11), Quaternion.identity);

            optionsGUI = options.GetComponent<OptionsGUI>();

            options.SetActive(false);
        }
    }

    /// <summary>
    /// Applies the current fields without saving them; SaveOptions has to be called separately to
    /// persist changes.
    /// </summary>
    public void SetOptions()
    {
        // Only calls SetResolution when size or mode differ from the current screen, so applying
        // unchanged options leaves the display alone.
        if (resolutionX != Screen.width || resolutionY != Screen.height || fullScreen != Screen.fullScreen)
        {//if the values changed
            Screen.SetResolution(resolutionX, resolutionY, fullScreen);
        }

        // A vSyncCount of 1 waits for every vertical blank; 0 turns vsync off.
        QualitySettings.vSyncCount = (vsync) ? 1 : 0;

        // Needs a camera tagged MainCamera; its PostProcessVolume and PostProcessLayer are looked
        // up on it below.
        GameObject camera = Camera.main.gameObject;

        AudioListener.volume = volume;

        var audioDatabase = AudioDatabase.Instance;
        // Unit volume reaches the audio database only when one exists; otherwise it is just kept
        // in the field.
        if (audioDatabase != null)
        {
            audioDatabase.masterVolume = unitVolume;
        }


        // Maps 0..1 linearly to -25..0 dB: 1 gives 0, 0.5 gives -12.5, 0 gives -25.
        masterMixer.SetFloat("MusicVolume", -(25f - (musicVolume * 25f)));
        masterMixer.SetFloat("VoiceLineVolume", -(25f - (advisorVolume * 25f)));

        // Post-processing
        PostProcessVolume volumes = camera.GetComponent<PostProcessVolume>();
        if (volumes != null)
        {
            Bloom bloom = null;
            Vignette vignette = null;
            AmbientOcclusion ambientOcclusion = null;
            ColorGrading colorGrading = null;

            // The four effects are used below without checks, so the profile is expected to
            // contain all of them.
            volumes.profile.TryGetSettings(out bloom);
            volumes.profile.TryGetSettings(out vignette);
            volumes.profile.TryGetSettings(out ambientOcclusion);
            volumes.profile.TryGetSettings(out colorGrading);

            // Override sets both the value and its override flag, so each effect follows the
            // matching option.
            bloom.enabled.Override(this.bloom);
            vignette.enabled.Override(vignetting);
            ambientOcclusion.enabled.Override(ssao);
            colorGrading.enabled.Override(this.colorGrading);

            volumes.profile.RemoveSettings<Bloom>();
            volumes.profile.RemoveSettings<Vignette>();
            volumes.profile.RemoveSettings<AmbientOcclusion>();
            volumes.profile.RemoveSettings<ColorGrading>();

            volumes.profile.AddSettings(bloom);
            volumes.profile.AddSettings(vignette);
            volumes.profile.AddSettings(ambientOcclusion);
            volumes.profile.AddSettings(colorGrading);
        }

        PostProcessLayer layer = camera.GetComponent<PostProcessLayer>();
        if (layer != null)
        {
            // SMAA when antialiasing is on, none otherwise.
            layer.antialiasingMode = (antialiasing) ? PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing : PostProcessLayer.Antialiasing.None;
        }
        if (volumes != null)
        {
            // With all four effects off, the volume and the layer are both disabled, and a
            // disabled layer runs no antialiasing whatever that option says. Without a volume, the
            // layer's enabled state is left as it was.
            if (!this.bloom && !vignetting && !ssao && !this.colorGrading)
            {
                volumes.enabled = false;

                if (layer != null)
                {
                    layer.enabled = false;
                }
            }
            else
            {
                volumes.enabled = true;

                if (layer != null)
                {
                    layer.enabled = true;
                }
            }
        }

        // Looks up an object named FPS and toggles it only when its active state differs from the
        // fps option.
        GameObject fpsDisplay = GameObject.Find("FPS");
        if (fpsDisplay != null)
        {
            if (fps && !fpsDisplay.activeInHierarchy)
            {
                fpsDisplay.SetActive(true);
            }
            else if (!fps && fpsDisplay.activeInHierarchy)
            {
                fpsDisplay.SetActive(false);
            }
        }

        //Shadows
        if (shadows)
        {
            // Shadows map to quality level 0 when on and 1 when off; what those levels contain is
            // set in the project's quality settings.
            QualitySettings.SetQualityLevel(0);
        }
        else
        {
            QualitySettings.SetQualityLevel(1);
        }
    }

    public void LoadOptions()
    {
        // On first run, the current screen size and mode are taken and written to a new file, with
        // the Awake defaults for everything else.
        if (!File.Exists(savePath + "options.ini"))
        {
            fullScreen = Screen.fullScreen;
            resolutionX = Screen.width;
            resolutionY = Screen.height;

            SaveOptions(true);
            // If the file still cannot be found, the in-memory values are kept.
            if (!File.Exists(savePath + "options.ini"))
                return;
        }

        StreamReader reader = File.OpenText(savePath + "options.ini");
        string contents = reader.ReadToEnd();
        reader.Close();

        // Splits on CRLF or LF and drops blank lines, so files edited on any platform read the
        // same.
        List<string> linedList = new List<string>(contents.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries));
        for (int i = 0; i < linedList.Count; i++)
        {
            // Lines starting with // are comments, like the headers SaveOptions writes.
            if (linedList[i].StartsWith("//"))
                continue;

            // Key and value are split on = with no trimming, so "vsync = true" gives the key VSYNC
            // with a trailing space, which matches no case and is ignored. A line with nothing
            // after = has no value element, and reading that element throws.
            List<string> optionString = new List<string>(linedList[i].Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries));
            // Keys compare in upper case, so attackMoveKey in the file matches ATTACKMOVEKEY;
            // unknown keys fall through the switch and are skipped.
            switch (optionString[0].ToUpperInvariant())
            {
                case "FULLSCREEN":
                    // Any casing of true gives true and every other value gives false;
                    // bool.ToString writes True, which matches.
                    fullScreen = (optionString[1].ToUpperInvariant() == "TRUE") ? true : false;
                    break;
                case "RESOLUTION":
                    // Splits on x or X, e.g. 1920x1080 gives width 1920 and height 1080.
                    List<string> resolution = new List<string>(optionString[1].Split(new string[] { "x", "X" }, StringSplitOptions.RemoveEmptyEntries));
                    resolutionX = int.Parse(resolution[0], CultureInfo.InvariantCulture);
                    resolutionY = int.Parse(resolution[1], CultureInfo.InvariantCulture);
                    break;
                case "VSYNC":
                    vsync = (optionString[1].ToUpperInvariant() == "TRUE") ? true : false;
                    break;
                case "SSAO":
                    ssao = (optionString[1].ToUpperInvariant() == "TRUE") ? true : false;
                    break;
                case "SHADOWS":
                    shadows = (optionString[1].ToUpperInvariant() == "TRUE") ? true : false;
                    break;
                case "ANTIALIASING":
                    antialiasing = (optionString[1].ToUpperInvariant() == "TRUE") ? true : false;
                    break;
                case "BLOOM":
                    bloom = (optionString[1].ToUpperInvariant() == "TRUE") ? true : false;
                    break;
                case "VIGNETTING":
                    vignetting = (optionString[1].ToUpperInvariant() == "TRUE") ? true : false;
                    break;
                case "COLORGRADING":
                    colorGrading = (optionString[1].ToUpperInvariant() == "TRUE") ? true : false;
                    break;
                case "VOLUME":
                    // Parsed with the invariant culture, so 0.5 reads the same on any system
                    // locale; values are not clamped to 0..1.
                    volume = float.Parse(optionString[1], CultureInfo.InvariantCulture);
                    break;
                case "MUSICVOLUME":
                    musicVolume = float.Parse(optionString[1], CultureInfo.InvariantCulture);
                    break;
                case "UNITVOLUME":
                    unitVolume = float.Parse(optionString[1], CultureInfo.InvariantCulture);
                    break;
                case "ADVISORVOLUME":
                    advisorVolume = float.Parse(optionString[1], CultureInfo.InvariantCulture);
                    break;
                case "FPS":
                    fps = (optionString[1].ToUpperInvariant() == "TRUE") ? true : false;
                    break;
                case "CAMERASPEED":
                    cameraSpeed = float.Parse(optionString[1], CultureInfo.InvariantCulture);
                    break;
                case "ROTATIONSPEED":
                    rotationSpeed = float.Parse(optionString[1], CultureInfo.InvariantCulture);
                    break;
                case "SUBTITLES":
                    subtitles = (optionString[1].ToUpperInvariant() == "TRUE") ? true : false;
                    break;
                case "ATTACKMOVEKEY": attackMoveKey = int.Parse(optionString[1], CultureInfo.InvariantCulture); break;
                case "HOLDKEY": holdKey = int.Parse(optionString[1], CultureInfo.InvariantCulture); break;
                case "STOPKEY": stopKey = int.Parse(optionString[1], CultureInfo.InvariantCulture); break;
                case "FINDIDLEKEY": findIdleKey = int.Parse(optionString[1], CultureInfo.InvariantCulture); break;
                case "RETREATKEY": retreatKey = int.Parse(optionString[1], CultureInfo.InvariantCulture); break;
                case "INVENTORYKEY": inventoryKey = int.Parse(optionString[1], CultureInfo.InvariantCulture); break;
                case "SKIPCUTSCENEKEY": skipCutsceneKey = int.Parse(optionString[1], CultureInfo.InvariantCulture); break;
                case "BUILDKEY": buildKey = int.Parse(optionString[1], CultureInfo.InvariantCulture); break;
                case "DELETEUNITSKEY": deleteUnitsKey = int.Parse(optionString[1], CultureInfo.InvariantCulture); break;
                case "NEXTSELECTEDUNITKEY": nextSelectedUnitKey = int.Parse(optionString[1], CultureInfo.InvariantCulture); break;
                case "SKILL1KEY": skill1Key = int.Parse(optionString[1], CultureInfo.InvariantCulture); break;
                case "SKILL2KEY": skill2Key = int.Parse(optionString[1], CultureInfo.InvariantCulture); break;
                case "SKILL3KEY": skill3Key = int.Parse(optionString[1], CultureInfo.InvariantCulture); break;
                case "UPKEY": upKey = int.Parse(optionString[1], CultureInfo.InvariantCulture); break;
                case "DOWNKEY": downKey = int.Parse(optionString[1], CultureInfo.InvariantCulture); break;
                case "LEFTKEY": leftKey = int.Parse(optionString[1], CultureInfo.InvariantCulture); break;
                case "RIGHTKEY": rightKey = int.Parse(optionString[1], CultureInfo.InvariantCulture); break;
                case "CAMERALEFTKEY": cameraLeftKey = int.Parse(optionString[1], CultureInfo.InvariantCulture); break;
                case "CAMERARIGHTKEY": cameraRightKey = int.Parse(optionString[1], CultureInfo.InvariantCulture); break;
                case "ROTATEBUILDINGKEY": rotateBuildingKey = int.Parse(optionString[1], CultureInfo.InvariantCulture); break;
                case "HIDEUIKEY": hideUIKey = int.Parse(optionString[1], CultureInfo.InvariantCulture); break;
            }
        }
    }

    /// <summary>
    /// With dontOverride set, an existing file is left untouched and only a missing one is written.
    /// </summary>
    public void SaveOptions(bool dontOverride = false)
    {
        // Creates the persistent data folder if needed, so CreateText below has somewhere to
        // write.
        if (!Directory.Exists(savePath))
        {
            Directory.CreateDirectory(savePath);
        }

        string contents = "";
        contents += "//Don't leave spaces between variables and values.\r\n";
        contents += "//If you want default settings delete this file.\r\n";
        // Booleans are written by ToString as True or False, which LoadOptions compares
        // case-insensitively.
        contents += "fullscreen=" + fullScreen.ToString() + "\r\n";
        // Written as WIDTHxHEIGHT, e.g. 1920x1080, the form LoadOptions splits on x.
        contents += "resolution=" + resolutionX.ToString() + "x" + resolutionY.ToString() + "\r\n";
        contents += "vsync=" + vsync.ToString() + "\r\n";
        contents += "ssao=" + ssao.ToString() + "\r\n";
        contents += "shadows=" + shadows.ToString() + "\r\n";
        contents += "antialiasing=" + antialiasing.ToString() + "\r\n";
        contents += "bloom=" + bloom.ToString() + "\r\n";
        contents += "vignetting=" + vignetting.ToString() + "\r\n";
        contents += "colorgrading=" + colorGrading.ToString() + "\r\n";
        contents += "//1 is max volume.\r\n";
        // Floats use the invariant culture so that the decimal point matches the invariant parse
        // in LoadOptions.
        contents += "volume=" + volume.ToString(CultureInfo.InvariantCulture) + "\r\n";
        contents += "musicvolume=" + musicVolume.ToString(CultureInfo.InvariantCulture) + "\r\n";
        contents += "unitvolume=" + unitVolume.ToString(CultureInfo.InvariantCulture) + "\r\n";
        contents += "advisorvolume=" + advisorVolume.ToString(CultureInfo.InvariantCulture) + "\r\n";
        contents += "fps=" + fps.ToString() + "\r\n";
        contents += "cameraspeed=" + cameraSpeed.ToString(CultureInfo.InvariantCulture) + "\r\n";
        contents += "rotationspeed=" + rotationSpeed.ToString(CultureInfo.InvariantCulture) + "\r\n";
        contents += "subtitles=" + subtitles.ToString() + "\r\n";
        contents += "//\r\n";
        contents += "//Keybindings ---- Keys are only usable as numbers, refer to unity if you wan't to change them manually\r\n";
        contents += "//\r\n";
        // Key names here are camel case while LoadOptions matches upper case; its case-insensitive
        // compare lets them line up.
        contents += "attackMoveKey=" + attackMoveKey.ToString(CultureInfo.InvariantCulture) + "\r\n";
        contents += "holdKey=" + holdKey.ToString(CultureInfo.InvariantCulture) + "\r\n";
        contents += "stopKey=" + stopKey.ToString(CultureInfo.InvariantCulture) + "\r\n";
        contents += "findIdleKey=" + findIdleKey.ToString(CultureInfo.InvariantCulture) + "\r\n";
        contents += "retreatKey=" + retreatKey.ToString(CultureInfo.InvariantCulture) + "\r\n";
        contents += "inventoryKey=" + inventoryKey.ToString(CultureInfo.InvariantCulture) + "\r\n";
        contents += "skipCutsceneKey=" + skipCutsceneKey.ToString(CultureInfo.InvariantCulture) + "\r\n";
        contents += "buildKey=" + buildKey.ToString(CultureInfo.InvariantCulture) + "\r\n";
        contents += "deleteUnitsKey=" + deleteUnitsKey.ToString(CultureInfo.InvariantCulture) + "\r\n";
        contents += "nextSelectedUnitKey=" + nextSelectedUnitKey.ToString(CultureInfo.InvariantCulture) + "\r\n";
        contents += "skill1Key=" + skill1Key.ToString(CultureInfo.InvariantCulture) + "\r\n";
        contents += "skill2Key=" + skill2Key.ToString(CultureInfo.InvariantCulture) + "\r\n";
        contents += "skill3Key=" + skill3Key.ToString(CultureInfo.InvariantCulture) + "\r\n";
        contents += "upKey=" + upKey.ToString(CultureInfo.InvariantCulture) + "\r\n";
        contents += "downKey=" + downKey.ToString(CultureInfo.InvariantCulture) + "\r\n";
        contents += "leftKey=" + leftKey.ToString(CultureInfo.InvariantCulture) + "\r\n";
        contents += "rightKey=" + rightKey.ToString(CultureInfo.InvariantCulture) + "\r\n";
        contents += "cameraLeftKey=" + cameraLeftKey.ToString(CultureInfo.InvariantCulture) + "\r\n";
        contents += "cameraRightKey=" + cameraRightKey.ToString(CultureInfo.InvariantCulture) + "\r\n";
        contents += "rotateBuildingKey=" + rotateBuildingKey.ToString(CultureInfo.InvariantCulture) + "\r\n";
        contents += "hideUIKey=" + hideUIKey.ToString(CultureInfo.InvariantCulture) + "\r\n";

        FileInfo optionsFile = new FileInfo(savePath + "options.ini");
        if (!optionsFile.Exists)
        {
            StreamWriter writer = optionsFile.CreateText();
            writer.Write(contents);
            writer.Close();
        }
        else if (!dontOverride)
        {
            // An existing file is deleted and recreated, replacing all its contents, including any
            // lines the user added.
            optionsFile.Delete();

            StreamWriter writer = optionsFile.CreateText();
            writer.Write(contents);
            writer.Close();
        }
    }
}
