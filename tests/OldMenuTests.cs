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
    // The old menu's text labels (MainMenu on the old UIManager font) and the loading screen's tip (LoadingScreenTip
    // on the old Interface), started from the host as the program runs them.
    public class OldMenuTests
    {
        /// <summary>Starts the game at a scene with a script; returns the scenes it loads and the log.</summary>
        static (List<string> scenes, string log) Start(string scene, params string[] script)
        {
            var loaded = new List<string>();
            UnityAction<Scene, LoadSceneMode> record = (s, m) => loaded.Add(s.name);
            SceneManager.sceneLoaded += record;
            TextWriter console = Debug.output;
            var log = new StringWriter();
            Debug.output = log;
            try { Host.Program.Start(scene, NewDataDir("oldmenutests-"), script, 2000); }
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
