using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;
using static Tests.GameRun;

namespace Tests
{
    // The old menu's text labels (MainMenu on the old UIManager font), the loading screen's tip (LoadingScreenTip on the
    // old Interface) and the old GUI's buttons, started from the host as the program runs them.
    public class OldMenuTests
    {
        /// <summary>Starts the game at a scene with a script; returns the scenes it loads and the log.</summary>
        static (List<string> scenes, string log) Start(string scene, params string[] script)
        {
            return Record(() => Host.Program.Start(scene, NewDataDir("oldmenutests-"), script, 2000));
        }

        /// <summary>Runs the game; returns the scenes it loads and the log.</summary>
        static (List<string> scenes, string log) Record(Action run)
        {
            var loaded = new List<string>();
            UnityAction<Scene, LoadSceneMode> record = (s, m) => loaded.Add(s.name);
            SceneManager.sceneLoaded += record;
            TextWriter console = Debug.output;
            var log = new StringWriter();
            Debug.output = log;
            try { run(); }
            finally
            {
                SceneManager.sceneLoaded -= record;
                Debug.output = console;
            }
            return (loaded, log.ToString());
        }

        // The labels, one font row (17 pixels) apart from "Continue" down to "Exit Game", start 96 pixels in.
        const string NewGameLabel = "mouse 150 881", ExitLabel = "mouse 150 796";

        [Fact]
        public void J1_OldMainMenuLabelsStartANewGameAndExit()
        {
            // "New Game" (the second label) fades the music out for ten seconds, then loads the first intro.
            var (scenes, log) = Start("MainMenu", "wait 5", NewGameLabel, "wait 2", "press Mouse0", "wait 640");
            Assert.Contains("New Game", log);
            Assert.DoesNotContain("Continue", log);
            Assert.Equal(new[] { "MainMenu", "Intro01" }, scenes);

            (scenes, log) = Start("MainMenu", "wait 5", ExitLabel, "wait 2", "press Mouse0", "wait 5");
            Assert.Contains("Exit Game", log);
            Assert.True(EngineLoop.QuitRequested);
        }

        [Fact]
        public void J1_J3_J23_TheOldGuiButtonsRunTheirHandlersWhenPressedWithTheMouse()
        {
            // host/scripts/oldgui.txt, watched as it plays: each step's result shows before the next step.
            var errors = new List<string>();
            string data = NewDataDir("oldgui-");
            bool Seen(Func<bool> shown) => RunUntil(errors, shown, 1000);
            InterfaceObject Old(string name) => GameObject.Find("OldMenu/" + name).GetComponent<InterfaceObject>();
            var (scenes, _) = Record(() =>
            {
                GameRun.Start(errors, "MainMenu", data, File.ReadAllLines(Path.Combine(Repo(), "host/scripts/oldgui.txt")), 1);
                OptionsGUI options = Options.instance.optionsGUI;
                Assert.True(Seen(() => options.optionsMenu.activeSelf && options.graphicsOptions.Active && !options.saveMenu.Active)); // Options
                Assert.True(Seen(() => !Options.instance.vsync)); // the VSync toggle
                Assert.True(Seen(() => options.keybindings.groups[0].interfaceObjectsByName["keyLabel"].Text == "Press a Key"));
                Assert.True(Seen(() => (bool)Host.Build.Get(options, "canSetKey"))); // the key that follows is caught
                Assert.Equal(KeyCode.K, Host.Build.Get(options, "eventKey"));
                Assert.True(Seen(() => !options.optionsMenu.activeSelf)); // OK
                Assert.Contains("vsync=False", File.ReadAllText(Path.Combine(data, "options.ini")));
                Assert.True(Seen(() => options.optionsMenu.activeSelf && options.optionsLabel.Text == "LOAD GAME")); // Load Game
                Assert.True(Seen(() => !options.optionsMenu.activeSelf)); // and again
                Assert.True(Seen(() => Application.loadedLevelName == "Credits") && Seen(() => Application.loadedLevelName == "MainMenu"));
                Assert.True(Seen(() => Old("difficultySelection").Active)); // Continue
                Assert.True(Seen(() => Old("pageLabel").Text == "Page 1 of 2" && Old("mapSelection").Active)); // Normal
                Assert.True(Seen(() => Old("pageLabel").Text == "Page 2 of 2") && Seen(() => Old("pageLabel").Text == "Page 1 of 2")); // Next, Previous
                Assert.True(Seen(() => !Old("mapSelection").Active)); // Close
                Assert.True(Seen(() => Old("difficultySelection").Active) && Seen(() => !Old("difficultySelection").Active)); // Continue, Close
                // Continue, Normal and act 1 load the level, whose old options button opens the options screen and closes it.
                Assert.True(Seen(() => Application.loadedLevelName == "map01"));
                Assert.True(Seen(() => Options.instance.optionsGUI.optionsMenu.activeSelf) && Seen(() => !Options.instance.optionsGUI.optionsMenu.activeSelf));
                // Victory's old Exit, New Game and Normal, the level, victory's Exit again, and the menu's Exit.
                Assert.True(Seen(() => EngineLoop.QuitRequested));
            });
            Assert.Equal(new[] { "MainMenu", "Credits", "MainMenu", "Intro01", "map01", "MainMenu", "Intro01", "map01", "MainMenu" }, scenes);

            // After a defeat the old restart button plays the level again from its intro.
            (scenes, _) = Record(() =>
            {
                NewGame(errors, NewDataDir("oldgui-"), skipIntro: false);
                Building hive = GameData.players[0].GetClosestBuilding(BuildingTypes.Hive, Vector3.zero, BuildingLocationMarker.Center, true);
                hive.TakeDamage(hive.maxLife, GameData.players[1].GetUnits()[0]);
                Play(errors, new[] { "wait 10", "mouse 860 300", "wait", "press Mouse0", "wait 150", "press Return", "wait 5" });
            });
            Assert.Equal(new[] { "CanvasMainMenu", "Intro01", "map01", "Intro01", "map01" }, scenes);
            Assert.False(MissionCompleted.Instance.WonOrLost);
            NoErrors(errors);
        }

        [Fact]
        public void J1_AnOldGuiButtonClickedBetweenMouseRaysLooksStillFires()
        {
            // MouseRay looks under the mouse on the frame after the move and then every five frames; the quick click on
            // Options comes up two frames after that look, before the next one, and still opens the options screen.
            var errors = new List<string>();
            GameRun.Start(errors, "MainMenu", NewDataDir("oldgui-"), new[] { "wait 3", "mouse 1820 790", "wait 2", "press Mouse0", "wait 10" }, 100);
            Assert.True(Options.instance.optionsGUI.optionsMenu.activeSelf, "the options screen did not open on the click");
            NoErrors(errors);
        }

        [Fact]
        public void J2_LoadingScreenShowsRandomTipsThroughTheOldInterface()
        {
            Start("Intro01", "wait 150");
            var tip = GameObject.Find("LoadingScreenInterface/Tips").GetComponent<InterfaceObject>();
            TextMeshProUGUI shown = GameObject.Find("Canvas/LoadingScreenCanvas/Tips").GetComponent<TextMeshProUGUI>();
            string[] tips = tip.GetComponent<LoadingScreenTip>().theTips;
            string first = shown.text;
            Assert.Contains(first, tips);
            Assert.Equal(first, tip.Text);
            Assert.Equal(first.Count(c => c > ' '), tip.letters.Count); // laid out in the menu font

            // Five seconds on, the next tip.
            Input.LoadScript(new[] { "wait 300" });
            EngineLoop.Run(400, () => Input.ScriptFinished);
            Assert.NotEqual(first, shown.text);
            Assert.Contains(shown.text, tips);
        }
    }
}
