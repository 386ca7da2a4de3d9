// The old immediate-mode GUI's menus (an Interface and its InterfaceObjects), standing in for the scene and prefab
// files: the old main menu's buttons (MainMenuButtonFunctions) in the MainMenu scene, and the old options screen
// (OptionsGUI) that Options makes from its prefab. The Interface draws nothing and makes no colliders in the game's
// code (its ResetSprite always returns false), so each button holds the collider that MouseRay finds it by on the GUI layer, as
// the scene file holds it. Places are in pixels of the UI camera's screen, from its bottom left.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    public static partial class MenuScenes
    {
        public const string OptionsGuiPrefab = "Prefabs/GUI/OptionsGUI";

        // The UI cameras (orthographic size 5) show 108 pixels a unit.
        const float Pixel = 1f / 108;

        /// <summary>The old menu's buttons: MainMenuButtonFunctions on an Interface seen by the UI camera, pressed through
        /// MouseRay. The UI camera looks where the main camera does (the text labels are laid out with the one and
        /// hit-tested with the other); the buttons lie off the world objects. The main buttons are a column on the right;
        /// the difficulty choice and the act selection (five slots the menu fills with copies of its template, over two
        /// pages) are panels whose buttons show and hide with them. Close, the difficulties and the acts are held buttons
        /// (they fire while the mouse button is down on them); the others fire as it comes up.</summary>
        static void OldMenuButtons()
        {
            Build.UICamera().transform.position = new Vector3(0, 0, -10);
            Build.Root("MouseRay", typeof(MouseRay));

            GameObject guiObject = Build.Root("OldMenu");
            guiObject.layer = LayerMask.NameToLayer("GUI");
            Interface gui = guiObject.AddComponent<Interface>();
            // After the Interface, whose first Initialize (in InterfaceStarter's Awake) clears the copies a group holds:
            // the menu makes its own in Awake.
            var menu = guiObject.AddComponent<MainMenuButtonFunctions>();
            InterfaceObject Field(string field, InterfaceObject o) { Build.Set(menu, field, o); return o; }

            string[] main = { "continueButton", "newGameButton", "loadGameButton", "optionsButton", "creditsButton", "exitButton" };
            for (int i = 0; i < main.Length; i++) Field(main[i], OldButton(gui, main[i], 1740, 950 - 60 * i));

            string[] difficulties = { "difficultyNormal", "difficultyHard", "difficultyInsane", "difficultySurvival" };
            var choice = new List<InterfaceObject>();
            for (int i = 0; i < difficulties.Length; i++) choice.Add(Field(difficulties[i], OldButton(gui, difficulties[i], 1400, 900 - 60 * i, true)));
            choice.Add(Field("difficultySelectionCloseButton", OldButton(gui, "difficultyClose", 1580, 900, true)));
            Field("difficultySelection", OldPanel(gui, "difficultySelection", choice.ToArray()));

            InterfaceObject maps = Field("mapsInterfaceObject", LevelScene.OldGroup(gui, "maps", "mapIconBackground", "mapIcon", "mapIconLock", "mapName", "mapVineBorder"));
            maps.group.transform.localPosition = new Vector3(1400, 500, 0) * Pixel;
            TemplateButton(maps, 0);
            InterfaceObject page = Field("pageOneOfTwoLabel", LevelScene.OldObject(gui, "pageLabel", InterfaceType.Text));
            Field("mapSelectionBackgroundInterfaceObject", OldPanel(gui, "mapSelection", maps, page,
                Field("prevButton", OldButton(gui, "prevButton", 1220, 380)), Field("nextButton", OldButton(gui, "nextButton", 1580, 380)),
                Field("mapSelectionCloseButton", OldButton(gui, "mapClose", 1580, 600, true))));

            // The loading screen the difficulty and act choices load through, and the tooltip a button may show.
            var loading = Build.Root("OldLoadingScreen", typeof(LoadingScreen)).GetComponent<LoadingScreen>();
            foreach (string list in new[] { "ObjectsToActivate", "ObjectsToDeactivate", "PressAnyKeyObjects" }) Build.Set(loading, list, new List<GameObject>());
            Build.Set(menu, "loadingScreen", loading);
            var tooltip = Build.Root("Tooltip", typeof(TooltipGUI)).GetComponent<TooltipGUI>();
            InterfaceObject background = LevelScene.OldObject(gui, "TooltipBackground");
            background.ScaledSize = new Vector3(160, 40, 0) * Pixel;
            Build.Set(tooltip, "TooltipBackground", background);
            Build.Set(tooltip, "TooltipText", LevelScene.OldObject(gui, "TooltipText", InterfaceType.Text));
        }

        /// <summary>Options.optionsPrefab, the old options screen: OptionsGUI and its Interface on the root, which is the
        /// optionsMenu shown and hidden whole; the tabs, OK and Cancel; the pages (graphics, sound, gameplay, saved games)
        /// as panels whose objects show and hide with them; the drop-downs; and the lists OptionsGUI fills with copies of
        /// their template (resolutions, display modes, key bindings, saves). The buttons are two to a row from the top;
        /// toggles, drop-downs, sliders, scroll bars and list rows are held; a slider moves along its track.</summary>
        static GameObject OptionsGuiTemplate()
        {
            GameObject root = new GameObject("OptionsGUI");
            root.layer = LayerMask.NameToLayer("GUI");
            Interface gui = root.AddComponent<Interface>();
            var options = root.AddComponent<OptionsGUI>();
            options.optionsMenu = root;
            options.optionsGUI = gui;
            int cell = 0;
            (float, float) Next() => (1220 + 200 * (cell % 2), 950 - 50 * (cell++ / 2));
            InterfaceObject Field(InterfaceObject o) { Build.Set(options, o.name, o); return o; }
            InterfaceObject Text(string name) => Field(LevelScene.OldObject(gui, name, InterfaceType.Text));
            InterfaceObject Panel(string name, params InterfaceObject[] children) => Field(OldPanel(gui, name, children));
            InterfaceObject Button(string name, bool held = false) { var (x, y) = Next(); return Field(OldButton(gui, name, x, y, held)); }
            InterfaceObject Slider(string name)
            {
                var (x, y) = Next();
                InterfaceObject o = Field(Pressable(LevelScene.OldObject(gui, name, InterfaceType.Button), x, y, true, 20));
                GameObject track = Build.Child(root, name + "Track");
                track.transform.localPosition = o.transform.localPosition;
                o.transform.SetParent(track.transform, false);
                o.transform.localPosition = Vector3.zero;
                return o;
            }
            InterfaceObject Rows(string name, float x, float y, int button, params string[] members)
            {
                InterfaceObject list = Field(LevelScene.OldGroup(gui, name, members));
                list.group.transform.localPosition = new Vector3(x, y, 0) * Pixel;
                if (button >= 0) TemplateButton(list, button);
                return list;
            }

            Button("graphicsButton"); Button("soundButton"); Button("gameplayButton"); Button("resetKeys"); Button("okButton"); Button("cancelButton");
            Text("optionsLabel");
            InterfaceObject display = Button("displayButton", true), resolution = Button("resolutionButton", true);
            var graphics = new List<InterfaceObject> { display, Text("displayLabel"), resolution, Text("resolutionLabel") };
            foreach (string toggle in new[] { "vsync", "antialiasing", "bloom", "vignetting", "tiltshift", "ssao", "shadows" })
                graphics.AddRange(new[] { Button(toggle + "ToggleButton", true), Text(toggle + "ToggleX") });
            Panel("graphicsOptions", graphics.ToArray());
            Panel("displayDropDownBG", Rows("displayDropDownOptions", 1020, 800, 1, "optionLabel", "optionBG"));
            Panel("resolutionDropDownBG", Rows("resolutionDropDownOptions", 1020, 950, 1, "optionLabel", "optionBG"), Slider("resolutionDropDownScrollBar"));

            var sound = new List<InterfaceObject> { Button("subtitlesToggleButton", true), Text("subtitlesToggleX") };
            foreach (string volume in new[] { "master", "music", "advisor", "unit" })
                sound.AddRange(new[] { Slider(volume + "VolumeSlider"), Text(volume + "VolumeValue") });
            Panel("soundOptions", sound.ToArray());
            Panel("gameplayOptions", Slider("cameraSpeedSlider"), Text("cameraSpeedValue"), Slider("rotationSpeedSlider"), Text("rotationSpeedValue"),
                Rows("keybindings", 1020, 760, 1, "label", "button", "keyLabel"), Text("warningLabel"), options.resetKeys);

            Panel("savesConfirmBG", Text("savesConfirmDesc"), Button("savesConfirmYesButton", true), Button("savesConfirmCancelButton"));
            Panel("saveMenu", Rows("saves", 1020, 700, -1, "saveBG", "saveTitle", "saveDesc", "saveSaveButton", "saveSaveText", "saveRemoveButton", "saveIcon", "saveRemoveText"),
                Slider("savesScrollBar"), Text("savesBorderTop"), Text("savesBorderBottom"));
            return root;
        }

        /// <summary>Makes an old GUI object a button at (x, y) with the collider MouseRay finds it by, laid as the
        /// Interface's ResetCollider lays one; a held button fires every frame the mouse button is down on it.</summary>
        static InterfaceObject Pressable(InterfaceObject o, float x, float y, bool held, float width = 160)
        {
            o.transform.localPosition = new Vector3(x, y, 0) * Pixel;
            o.ScaledSize = new Vector3(width, 40, 0) * Pixel;
            o.leftMouseHold = held;
            o.boxCollider = o.gameObject.AddComponent<BoxCollider>();
            o.boxCollider.size = o.ScaledSize;
            o.boxCollider.center = o.ScaledSize / 2;
            return o;
        }

        static InterfaceObject OldButton(Interface gui, string name, float x, float y, bool held = false)
        {
            return Pressable(LevelScene.OldObject(gui, name, InterfaceType.Button), x, y, held);
        }

        /// <summary>The held button of a group's template: its copies are pressed, its own collider is off.</summary>
        static void TemplateButton(InterfaceObject group, int member)
        {
            Pressable(group.group.interfaceObjects[member], 0, 0, true).boxCollider.enabled = false;
        }

        /// <summary>An old GUI object whose children (their places in the Interface's list) show and hide with it.</summary>
        static InterfaceObject OldPanel(Interface gui, string name, params InterfaceObject[] children)
        {
            InterfaceObject panel = LevelScene.OldObject(gui, name);
            foreach (InterfaceObject child in children) panel.childs.Add(gui.interfaceObjects.IndexOf(child));
            return panel;
        }
    }
}
