// The menu scenes and the prefabs they use, standing in for the game's scene files: for each scene, the
// GameObjects, components and inspector references that its scripts look up (names, paths, child indices,
// serialized fields, tags), and the buttons wired to the handlers as the scene file wires them. No art.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Host
{
    public static partial class MenuScenes
    {
        public const string PermanentObjectPrefab = "Prefabs/PermanentObject";
        public const string SaveButtonPrefab = "Prefabs/UI/SaveGameButton";
        public const string InterfaceRendererPrefab = "Prefabs/UI/InterfaceRenderer";
        public const string FirstLevel = "map01";

        /// <summary>Registers the menu scenes in build order (src/MainMenu.cs loads build index 1 after its
        /// "New Game", so index 1 is the first intro), and the prefabs they use.</summary>
        public static void Register()
        {
            EngineLoop.RegisterScene("MainMenu", MainMenu);            // 0
            EngineLoop.RegisterScene("Intro01", Intro01);              // 1
            EngineLoop.RegisterScene("CanvasMainMenu", CanvasMainMenu);
            EngineLoop.RegisterScene("CanvasCredits", CanvasCredits);
            EngineLoop.RegisterScene("Credits", Credits);
            EngineLoop.RegisterScene("ThankYou", ThankYou);

            Resources.RegisterPrefab(PermanentObjectPrefab, PermanentObject);
            Resources.RegisterPrefab("Prefabs/aoeCircle", AoeCircle);
            Resources.RegisterPrefab(SaveButtonPrefab, SaveButton);
            Resources.RegisterPrefab(InterfaceRendererPrefab, InterfaceRendererTemplate);
            Resources.RegisterPrefab(OptionsGuiPrefab, OptionsGuiTemplate);
        }

        // ---- prefabs ---------------------------------------------------------------------------------------

        /// <summary>GameData's `permanenInfo`: the object kept over scene loads (progress, difficulty, inventory,
        /// saves, Steam stats). GameData instantiates it in a menu scene and names it "PermanentObject".</summary>
        static GameObject PermanentObject()
        {
            // SteamStatsAndAchievements is internal to the game's assembly: named by reflection.
            Type steamStats = typeof(PermanentInfo).Assembly.GetType("SteamStatsAndAchievements", true);
            return new GameObject("PermanentObject", typeof(PermanentInfo), typeof(SaveMenu), typeof(WIPSaveGame), steamStats);
        }

        /// <summary>"Prefabs/aoeCircle", which GameData instantiates in every scene that has none: the circle
        /// that follows the mouse on the floor, drawn by a projector (AoeCircle finds it in its children).</summary>
        static GameObject AoeCircle()
        {
            GameObject circle = new GameObject("aoeCircle", typeof(AoeCircle));
            Build.Child(circle, "Projector", typeof(Projector)).GetComponent<Projector>().enabled = false;
            return circle;
        }

        /// <summary>An Interface's interfaceRendererGameObject, the template of the renderer it makes for each atlas:
        /// its atlas is the blank one the engine gives a serialized field until the Interface sets its own.</summary>
        static GameObject InterfaceRendererTemplate()
        {
            GameObject go = new GameObject("InterfaceRenderer", typeof(InterfaceRenderer));
            go.GetComponent<InterfaceRenderer>().atlas = new Atlas { name = "", sprites = new List<AtlasSprite>() };
            return go;
        }

        // ---- CanvasMainMenu: the menu the game starts in --------------------------------------------------------

        static void CanvasMainMenu()
        {
            // GameData first: its Awake makes the PermanentObject whose PermanentInfo the menu manager reads in Awake.
            GameDataObject();

            // The camera's own AudioSource plays the menu music (CanvasOptions reads it as the parent of the
            // click source); its child 4 is the UI sound source (MenuClickAndHoverSound in a "Main" scene).
            GameObject camera = Build.MainCamera();
            for (int i = 0; i < 4; i++) Build.Child(camera, "CameraChild" + i);
            AudioSource uiSounds = Build.Child(camera, "UISounds", typeof(AudioSource)).GetComponent<AudioSource>();

            Build.Root("EventSystem", typeof(EventSystem));

            GameObject canvas = Build.UI(null, "Canvas", typeof(Canvas), typeof(GraphicRaycaster));
            var manager = Build.Root("MainMenuManager", typeof(CanvasMainMenuManager)).GetComponent<CanvasMainMenuManager>();
            manager.cameraSource = uiSounds;
            manager.clickSounds = new[] { Resources.Load<AudioClip>("Audio/UI/MenuClick") };

            // The main buttons.
            GameObject buttons = Build.UI(canvas, "MainButtons");
            Build.Button(buttons, "ContinueButton", "CONTINUE", manager.ContinueButton);
            Build.Button(buttons, "NewGameButton", "NEW GAME", manager.NewGameButton);
            Build.Button(buttons, "LoadGameButton", "LOAD GAME", manager.LoadButton);
            Build.Button(buttons, "OptionsButton", "OPTIONS", manager.OptionsButton);
            Build.Button(buttons, "CreditsButton", "CREDITS", manager.CreditsButton);
            Build.Button(buttons, "ExitButton", "EXIT", manager.ExitButton);

            // The middle screen: its background with the close button, and the difficulty choice; child 2 is the
            // harder setting, unlocked by completing the game, with the tooltip that says so.
            GameObject middle = Build.UI(canvas, "MiddleScreenBackground", typeof(Image));
            Build.Button(middle, "CloseButton", "X", manager.CloseButton);
            GameObject difficulty = Build.UI(canvas, "DifficultyButtons");
            Build.Button(difficulty, "Normal", "NORMAL", () => manager.DifficultyPressed(0));
            Build.Button(difficulty, "Hard", "HARD", () => manager.DifficultyPressed(1));
            GameObject insane = Build.Button(difficulty, "Insane", "INSANE", () => manager.DifficultyPressed(2));
            insane.AddComponent<ToolTipMessage>().tooltipMessage = "Unlocked by completing the game on any difficulty";

            // The act selection: child 0 the header, whose child 0 is the chapter title (its children 0 and 1 are
            // the page two and page one art); child 1 the grid (child 0 the top row of three acts, child 1 the
            // bottom row of two), each act an Image and Button with the vine border (0), the vine lock (1), its name.
            GameObject maps = Build.UI(canvas, "MapContainer");
            GameObject title = Build.UI(Build.UI(maps, "Header"), "ChapterTitle", typeof(TextMeshProUGUI));
            Build.UI(title, "ChapterTwoArt", typeof(Image));
            Build.UI(title, "ChapterOneArt", typeof(Image));
            GameObject grid = Build.UI(maps, "Maps");
            GameObject top = Build.UI(grid, "TopRow"), bottom = Build.UI(grid, "BottomRow");
            for (int i = 1; i <= 5; i++)
            {
                int index = i;
                GameObject map = Build.UI(i <= 3 ? top : bottom, "Map" + i, typeof(Image), typeof(Button));
                map.GetComponent<Button>().onClick.AddListener(() => manager.MapPressed(index));
                Build.UI(map, "VineBorder", typeof(Image));
                Build.UI(map, "VineLock", typeof(Image));
                Build.UI(map, "Name", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>().text = "Act " + i;
            }
            Build.Button(maps, "NextPage", ">", () => manager.ChangePage(true));
            Build.Button(maps, "PreviousPage", "<", () => manager.ChangePage(false));
            Build.Button(maps, "CloseButton", "X", manager.CloseButton);

            // Options and load game share one panel (CanvasOptions): child 1 its title, child 2 the options, child 3
            // the saved games.
            GameObject optionsAndSave = OptionsAndSavePanel(canvas, manager.CloseButton);

            // 10 acts over two pages (SetIndividualMap reads the icon of each act); one vine of each kind.
            Build.Set(manager, "difficultyButtons", difficulty);
            Build.Set(manager, "middleScreenBackground", middle);
            Build.Set(manager, "mapContainer", maps);
            Build.Set(manager, "optionsAndSaveBackground", optionsAndSave);
            Build.Set(manager, "mapIcons", new Sprite[10]);
            Build.Set(manager, "mapVineBorders", new Sprite[1]);
            Build.Set(manager, "mapVineLock", new Sprite[1]);

            // The tooltip panel; it clones itself for a second panel, so it sits under the canvas.
            Build.TooltipPanel(canvas);

            // Where the buttons are: the column of main buttons on the left, the middle screen beside it.
            Build.Place(canvas, ("MainButtons/ContinueButton", 200, 700, 300, 60), ("MainButtons/NewGameButton", 200, 600, 300, 60),
                ("MainButtons/LoadGameButton", 200, 500, 300, 60), ("MainButtons/OptionsButton", 200, 400, 300, 60),
                ("MainButtons/CreditsButton", 200, 300, 300, 60), ("MainButtons/ExitButton", 200, 200, 300, 60),
                ("MiddleScreenBackground", 1100, 540, 1200, 800), ("MiddleScreenBackground/CloseButton", 560, 360, 60, 60),
                ("DifficultyButtons/Normal", 1100, 640, 300, 60), ("DifficultyButtons/Hard", 1100, 540, 300, 60),
                ("DifficultyButtons/Insane", 1100, 440, 300, 60), ("MapContainer/Maps/TopRow/Map1", 800, 700, 260, 200),
                ("MapContainer/Maps/TopRow/Map2", 1100, 700, 260, 200), ("MapContainer/Maps/TopRow/Map3", 1400, 700, 260, 200),
                ("MapContainer/Maps/BottomRow/Map4", 950, 420, 260, 200), ("MapContainer/Maps/BottomRow/Map5", 1250, 420, 260, 200),
                ("MapContainer/NextPage", 1640, 540, 60, 60), ("MapContainer/PreviousPage", 560, 540, 60, 60),
                ("MapContainer/CloseButton", 1660, 900, 60, 60));

            // Hover sounds for the canvas's buttons (the raycaster is on the parent).
            GameObject hover = Build.UI(canvas, "HoverSound", typeof(MenuClickAndHoverSound));
            Build.Set(hover.GetComponent<MenuClickAndHoverSound>(), "hoverSoundWhitelist", new List<string> { "Untagged" });
            Build.Set(hover.GetComponent<MenuClickAndHoverSound>(), "hoverSounds", new[] { Resources.Load<AudioClip>("Audio/UI/MenuHover") });
        }

        /// <summary>The options and saved-games panel of the canvas menus (CanvasOptions on it): child 0 the
        /// background, 1 the title, 2 the options (0 the tab buttons, tabs 1 graphics, 2 sound, 3 controls, then ok
        /// and cancel), 3 the saved games (0 the list's content under its scroll view and viewport, 1 the "are you
        /// sure" box), then the close button. The children are laid out as CanvasOptions looks them up.</summary>
        internal static GameObject OptionsAndSavePanel(GameObject canvas, UnityAction close)
        {
            GameObject panel = Build.UI(canvas, "OptionsAndSaveBackground");
            var co = panel.AddComponent<CanvasOptions>();
            Build.UI(panel, "Background", typeof(Image));
            Build.UI(panel, "Title", typeof(TextMeshProUGUI));

            GameObject options = Build.UI(panel, "Options");
            GameObject tabs = Build.UI(options, "TabButtons");
            Build.Button(tabs, "GraphicsTab", "GRAPHICS", () => co.OptionsTopButton(1));
            Build.Button(tabs, "SoundTab", "SOUND", () => co.OptionsTopButton(2));
            Build.Button(tabs, "ControlsTab", "CONTROLS", () => co.OptionsTopButton(3));

            // Graphics: display mode (1), resolution (3, its caption in child 0) and the seven graphics toggles (4).
            GameObject graphics = Build.UI(options, "Graphics");
            Label(graphics, "DisplayModeLabel", "Display mode");
            var displayMode = Build.UI(graphics, "DisplayMode", typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>();
            displayMode.captionText = Label(displayMode.gameObject, "Label", "Fullscreen");
            displayMode.options = new List<TMP_Dropdown.OptionData> { new TMP_Dropdown.OptionData("Fullscreen"), new TMP_Dropdown.OptionData("Windowed") };
            displayMode.onValueChanged.AddListener(v => co.DisplaymodeDropdown());
            Label(graphics, "ResolutionLabel", "Resolution");
            var resolution = Build.UI(graphics, "Resolution", typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>();
            resolution.captionText = Label(resolution.gameObject, "Label", "");
            resolution.onValueChanged.AddListener(v => co.ResolutionDropdown());
            GameObject toggles = Build.UI(graphics, "Toggles");
            foreach (string name in new[] { "VSync", "Antialiasing", "Bloom", "Vignetting", "SSAO", "Shadows", "ColorGrading" })
                Toggle(toggles, name, co.OptionsTickBox);

            // Sound: the four volume sliders (each a label and its slider) and the subtitles toggle.
            GameObject sound = Build.UI(options, "Sound");
            GameObject sliders = Build.UI(sound, "Sliders");
            Slider(sliders, "MasterVolume", co.MasterVolumeChanged);
            Slider(sliders, "MusicVolume", co.MusicVolumeChanged);
            Slider(sliders, "AdvisorVolume", null);
            Slider(sliders, "UnitVolume", null);
            Toggle(sound, "Subtitles", co.OptionsTickBox);

            // Controls: the key bindings (one button, copied for each binding), reset, camera rotation and speed.
            GameObject controls = Build.UI(options, "Controls");
            GameObject content = Build.UI(Build.UI(controls, "KeybindContainer"), "Content");
            GameObject mold = Build.UI(content, "KeybindButton", typeof(Image), typeof(Button), typeof(OptionsKeybindSetter));
            Label(mold, "Name", "");
            Label(mold, "Key", "");
            var setter = mold.GetComponent<OptionsKeybindSetter>();
            mold.GetComponent<Button>().onClick.AddListener(setter.StartListening);
            Build.Button(controls, "ResetKeys", "RESET", co.ResetKeysButton);
            Slider(controls, "RotationSpeed", null);
            Slider(controls, "CameraSpeed", null);

            Build.Button(options, "OkButton", "OK", co.OptionsOkButton);
            Build.Button(options, "CancelButton", "CANCEL", co.OptionsCancelButton);

            // Saved games: the list's content, and the confirmation (its text 2 holds the X that becomes the verb).
            GameObject loadGame = Build.UI(panel, "LoadGame");
            Build.UI(Build.UI(Build.UI(loadGame, "ScrollView"), "Viewport"), "Content");
            GameObject sure = Build.Off(Build.UI(loadGame, "AreYouSure", typeof(Image)));
            Build.UI(sure, "Frame", typeof(Image));
            Label(sure, "Title", "ARE YOU SURE?");
            Label(sure, "SureText", "Are you sure you want to X");
            Label(sure, "SelectedText", "");
            Build.Button(sure, "OkButton", "OK", co.AreYouSureOk);
            Build.Button(sure, "CancelButton", "CANCEL", co.AreYouSureCancel);

            Build.Button(panel, "CloseButton", "X", close);

            // Where they are: the panel in the middle of the screen, the tabs along its top, the key bindings in a
            // column, one under another, ok and cancel at the bottom; the saved games in a column, the box over them.
            Build.Place(panel, ("Background", 1100, 540, 1300, 950), ("Title", 1100, 985, 600, 50),
                ("Options/TabButtons/GraphicsTab", 850, 900, 220, 60), ("Options/TabButtons/SoundTab", 1100, 900, 220, 60),
                ("Options/TabButtons/ControlsTab", 1350, 900, 220, 60), ("Options/Graphics/DisplayMode", 1200, 780, 300, 50),
                ("Options/Graphics/Resolution", 1200, 680, 300, 50), ("Options/Sound/Subtitles", 1100, 400, 40, 40),
                ("Options/Controls/KeybindContainer/Content", 800, 482, 500, 756), ("Options/Controls/ResetKeys", 1450, 700, 200, 60),
                ("Options/OkButton", 1350, 150, 200, 60), ("Options/CancelButton", 1600, 150, 200, 60),
                ("LoadGame/ScrollView/Viewport/Content", 1100, 600, 800, 600), ("LoadGame/AreYouSure", 1100, 540, 600, 300),
                ("LoadGame/AreYouSure/OkButton", -150, -100, 200, 60), ("LoadGame/AreYouSure/CancelButton", 150, -100, 200, 60),
                ("CloseButton", 1700, 970, 60, 60));
            for (int i = 0; i < toggles.transform.childCount; i++) Build.Place(toggles.transform.GetChild(i).gameObject, 1200, 560 - i * 60, 40, 40);
            // The slider rows: the sound's in a column on its tab, the speeds right of the key bindings.
            for (int i = 0; i < sliders.transform.childCount; i++) Build.Place(sliders.transform.GetChild(i).gameObject, 1100, 760 - i * 90, 600, 40);
            Build.Place(controls, ("RotationSpeed", 1400, 580, 600, 40), ("CameraSpeed", 1400, 480, 600, 40));
            Build.Place(mold, ("Name", -100, 0, 280, 34), ("Key", 150, 0, 180, 34));
            Build.Grid(content, new Vector2(500, 34), new Vector2(0, 2));
            Build.Grid(loadGame.transform.Find("ScrollView/Viewport/Content").gameObject, new Vector2(800, 100), new Vector2(0, 10));

            Build.Set(co, "KBcontent", content);
            Build.Set(co, "buttonToSpawn", Resources.Load<GameObject>(SaveButtonPrefab));
            Build.Set(co, "mapIcons", new Sprite[11]);
            Build.Set(co, "masterMixer", Resources.Load<UnityEngine.Audio.AudioMixer>("Audio/unitEffects/worker/Master"));
            return panel;
        }

        /// <summary>CanvasOptions' buttonToSpawn, one saved game in the list: 0 the map icon's frame (the icon its
        /// child 0), 1 the level name, 2 the date, 3 delete, 4 load (its text in child 0).</summary>
        static GameObject SaveButton()
        {
            GameObject button = new GameObject("SaveButton", typeof(RectTransform), typeof(Image));
            Build.UI(Build.UI(button, "MapIconFrame"), "MapIcon", typeof(Image));
            Label(button, "LevelName", "");
            Label(button, "SaveDate", "");
            Build.Button(button, "DeleteButton", "Delete", null);
            Build.Button(button, "LoadButton", "Load", null);
            Build.Place(button, ("MapIconFrame", -330, 0, 90, 90), ("LevelName", -150, 0, 240, 40), ("SaveDate", 50, 0, 160, 40),
                ("DeleteButton", 200, 0, 120, 60), ("LoadButton", 330, 0, 120, 60));
            return button;
        }

        // ---- Intro01: the video before the first act, then its loading screen ------------------------------------

        static void Intro01()
        {
            IntroScene(FirstLevel, "Act 1");
        }

        /// <summary>An intro: the video (held Space skips it) hands over to the loading screen, which loads the
        /// level and waits for a key. The loading screen is the old one's objects (LoadingScreen toggles them)
        /// mirrored onto a canvas by LoadingScreenMimics. The camera shows it all (and the items carried in the inventory
        /// look through it).</summary>
        internal static void IntroScene(string level, string actName)
        {
            Build.MainCamera();
            Build.Root("IconPictureReferenceBank", typeof(IconPictureReferenceBank))
                .GetComponent<IconPictureReferenceBank>().Icons = new List<Sprite>();

            // The old loading screen, an Interface seen by the UI camera whose texts use the menu font: background,
            // act name, the tip (LoadingScreenTip picks it from its list and changes it), "press any key" and the bar.
            Build.UICamera();
            GameObject old = Build.Root("LoadingScreenInterface");
            Interface gui = old.AddComponent<Interface>();
            gui.atlas.Add(AtlasReader.GetAtlas(MenuFontAtlas));
            gui.interfaceRendererGameObject = Resources.Load<GameObject>(InterfaceRendererPrefab);
            InterfaceObject OldObject(string name, InterfaceType type)
            {
                InterfaceObject o = LevelScene.OldObject(gui, name, type);
                if (type == InterfaceType.Text) o.AtlasName = gui.atlas[0].name;
                return o;
            }
            InterfaceObject background = OldObject("LoadingBackground", InterfaceType.One);
            background.SpriteName = "loadingScreen01";
            InterfaceObject mapName = OldObject("MapName", InterfaceType.Text);
            mapName.Text = actName;
            InterfaceObject tips = OldObject("Tips", InterfaceType.Text);
            tips.gameObject.AddComponent<LoadingScreenTip>().teksti = tips;
            InterfaceObject anyKey = OldObject("AnyKey", InterfaceType.Text);
            anyKey.Text = "Press any key to continue";
            InterfaceObject bar = OldObject("ProgressBar", InterfaceType.One);

            var loading = Build.Root("LoadingScreen", typeof(LoadingScreen)).GetComponent<LoadingScreen>();
            Build.Set(loading, "levelName", level);
            Build.Set(loading, "BarOfProgressBar", bar);
            Build.Set(loading, "ObjectsToActivate", new List<GameObject> { old });
            Build.Set(loading, "ObjectsToDeactivate", new List<GameObject>());
            Build.Set(loading, "PressAnyKeyObjects", new List<GameObject> { anyKey.gameObject });

            // The canvas: the skip fill and the loading screen that mirrors the old one (children in the order
            // LoadingScreenMimics reads them: background, act name, tip, any key, bar with its fill).
            GameObject canvas = Build.UI(null, "Canvas", typeof(Canvas), typeof(GraphicRaycaster));
            Image skip = Build.UI(canvas, "SkipGraphic", typeof(Image)).GetComponent<Image>();
            GameObject mimic = Build.UI(canvas, "LoadingScreenCanvas", typeof(LoadingScreenMimics));
            Build.Off(Build.UI(mimic, "Background", typeof(Image)));
            Build.Off(Build.UI(mimic, "MapName", typeof(TextMeshProUGUI)));
            Build.Off(Build.UI(mimic, "Tips", typeof(TextMeshProUGUI)));
            Build.Off(Build.UI(mimic, "AnyKey", typeof(TextMeshProUGUI))).GetComponent<TextMeshProUGUI>().text = "Press any key to continue";
            GameObject barFrame = Build.Off(Build.UI(mimic, "LoadingBar", typeof(Image)));
            Build.UI(barFrame, "Fill", typeof(Image));
            var mimics = mimic.GetComponent<LoadingScreenMimics>();
            Build.Set(mimics, "oldBackground", background);
            Build.Set(mimics, "oldTips", tips);
            Build.Set(mimics, "oldMapName", mapName);
            Build.Set(mimics, "oldAnyKey", anyKey);
            Build.Set(mimics, "loadingScreen", loading);

            // The video: when it ends (or Space is held) the level is loaded through the loading screen.
            GameObject video = Build.Root("IntroVideo", typeof(VideoPlayer), typeof(VideoSceneChanger));
            video.GetComponent<VideoPlayer>().clip = Resources.Load<VideoClip>("Videos/" + SceneName());
            var changer = video.GetComponent<VideoSceneChanger>();
            changer.NextSceneName = level;
            changer.UseLoadingScreen = true;
            changer.LoadingScreenScript = loading;
            changer.SkipGraphic = skip;
        }

        // ---- credits and end screens ----------------------------------------------------------------------------

        /// <summary>The credits of the canvas menu: the text of Resources/Credits.txt on "ScrollThis", which
        /// CanvasCredits scrolls up until Space is held or the time is up, then back to CanvasMainMenu.</summary>
        static void CanvasCredits()
        {
            GameObject canvas = Build.UI(null, "Canvas", typeof(Canvas), typeof(GraphicRaycaster));
            GameObject scroll = Build.UI(canvas, "ScrollThis", typeof(TextMeshProUGUI));
            TextAsset text = Resources.Load<TextAsset>("Credits");
            scroll.GetComponent<TextMeshProUGUI>().text = text != null ? text.text : "";
            Image skip = Build.UI(canvas, "SkipGraphic", typeof(Image)).GetComponent<Image>();
            Build.Root("Credits", typeof(CanvasCredits)).GetComponent<CanvasCredits>().SkipGraphic = skip;
        }

        /// <summary>The old menu's credits: Credits reads Resources/Credits.txt and draws it rising on the GUI,
        /// back to MainMenu on Escape or after creditsTime.</summary>
        static void Credits()
        {
            var credits = Build.Root("Credits", typeof(Credits)).GetComponent<Credits>();
            credits.creditSpeed = 40f;
            credits.creditsTime = 60f;
            credits.creditSkin = Resources.Load<GUISkin>("GUI/CreditSkin");
            credits.Logo = Resources.Load<Texture>("GUI/Logo");
        }

        /// <summary>The end of the game (MissionCompletedEvent): TYText draws Resources/Endgame01.txt rising, back
        /// to MainMenu on Escape or after 55 seconds.</summary>
        static void ThankYou()
        {
            var text = Build.Root("ThankYou", typeof(TYText)).GetComponent<TYText>();
            text.creditSpeed = 40f;
            text.creditSkin = Resources.Load<GUISkin>("GUI/CreditSkin");
            text.Logo = Resources.Load<Texture>("GUI/Logo");
            // The game is done: its difficulty's and the story's last achievements.
            Build.Root("AwardDifficultyAchi", typeof(AwardDifficultyAchi));
        }

        // ---- MainMenu: the old menu, a column of text labels, objects clicked in the world and the old GUI's buttons

        static void MainMenu()
        {
            GameData gameData = GameDataObject().GetComponent<GameData>();
            GameObject camera = Build.MainCamera();
            camera.transform.position = new Vector3(0, 0, -10);
            // Orthographic: the text menu reads the mouse as a world point (Controls.mouse) against its labels.
            camera.GetComponent<Camera>().orthographic = true;
            Build.Root("Controls", typeof(Controls));

            // The text menu: MainMenu lays its labels out with the font of its own UIManager (GameData's font
            // manager too), hit-tests them with Controls.mouse and fades its music in and out (from silence).
            GameObject textMenu = Build.Root("TextMenu", typeof(MainMenu), typeof(AudioSource));
            UIManager font = FontManager(textMenu.GetComponent<UIManager>());
            gameData.fontManagerInHierarchy = font;
            gameData.uiManagerInHierarchy = font;
            AudioSource music = textMenu.GetComponent<AudioSource>();
            music.clip = Resources.Load<AudioClip>("Audio/Music/MainMenu");
            music.volume = 0f;

            // "Play": shows the loading object and loads its level through itself (a LoadingScreen).
            GameObject loadingObject = Build.Off(Build.Root("Loading"));
            GameObject play = WorldButton("Play", 1.5f);
            var select = play.AddComponent<MainMenuSelect>();
            select.Loading = loadingObject;
            Build.Set(select, "ObjectsToActivate", new List<GameObject>());
            Build.Set(select, "ObjectsToDeactivate", new List<GameObject>());
            Build.Set(select, "PressAnyKeyObjects", new List<GameObject>());

            WorldButton("Credits", 0f).AddComponent<CreditsSelect>();
            WorldButton("Exit", -1.5f).AddComponent<MainmenuExit>();

            // The old menu's buttons, and the old options screen that Options makes from its prefab.
            OldMenuButtons();
            GameObject.Find("Options").GetComponent<Options>().optionsPrefab = Resources.Load<GameObject>(OptionsGuiPrefab);
        }

        /// <summary>An object of the 3D menu: a box the mouse clicks in front of the camera.</summary>
        static GameObject WorldButton(string name, float y)
        {
            GameObject go = Build.Root(name, typeof(BoxCollider));
            go.transform.position = new Vector3(0, y, 0);
            go.GetComponent<BoxCollider>().size = new Vector3(4, 1, 1);
            return go;
        }

        /// <summary>The menu font: the atlas the old GUI's atlas tool wrote (Resources/Atlas/Data/MenuFont.xml), read
        /// back with AtlasReader as the inspector held it; the texture is blank art of the atlas's size.</summary>
        const string MenuFontAtlas = "MenuFont";

        static UIManager FontManager(UIManager font)
        {
            Atlas atlas = AtlasReader.GetAtlas(MenuFontAtlas);
            font.isFontManager = true;
            font.sprites = atlas.sprites;
            font.atlasTexture = new Texture2D((int)atlas.width, (int)atlas.height);
            return font;
        }

        static string SceneName() { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; }

        // ---- shared pieces --------------------------------------------------------------------------------------

        static GameObject GameDataObject()
        {
            GameObject go = Build.Root("GameData", typeof(GameData));
            go.GetComponent<GameData>().permanenInfo = Resources.Load<GameObject>(PermanentObjectPrefab);
            // The settings of this scene (Options sets itself as the instance in Awake and reads options.ini in Start).
            Build.Root("Options", typeof(Options));
            return go;
        }

        static TextMeshProUGUI Label(GameObject parent, string name, string text)
        {
            var label = Build.UI(parent, name, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            label.text = text;
            return label;
        }

        /// <summary>A toggle whose box (an Image) the pointer clicks.</summary>
        static Toggle Toggle(GameObject parent, string name, UnityAction onChange)
        {
            var toggle = Build.UI(parent, name, typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
            toggle.onValueChanged.AddListener(on => onChange());
            return toggle;
        }

        /// <summary>A labelled 0-100 slider: child 0 the label on the left, child 1 the slider on the right (its Image
        /// the track the pointer presses).</summary>
        static Slider Slider(GameObject parent, string name, UnityAction onChange)
        {
            GameObject row = Build.UI(parent, name);
            Label(row, "Label", name);
            var slider = Build.UI(row, "Slider", typeof(Image), typeof(Slider)).GetComponent<Slider>();
            Build.Place(row, ("Label", -180, 0, 240, 40), ("Slider", 150, 0, 360, 30));
            slider.maxValue = 100;
            if (onChange != null) slider.onValueChanged.AddListener(v => onChange());
            return slider;
        }
    }
}
