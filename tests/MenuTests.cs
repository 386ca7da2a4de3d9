using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Tests.GameRun;

namespace Tests
{
    // The menu jobs started from the host as the program runs them: a scene, an input script, the frame loop.
    public class MenuTests
    {
        /// <summary>Starts the game at a scene with a script and records the scenes it loads.</summary>
        static List<string> Start(string scene, params string[] script)
        {
            var loaded = new List<string>();
            UnityAction<Scene, LoadSceneMode> record = (s, m) => loaded.Add(s.name);
            SceneManager.sceneLoaded += record;
            try { Host.Program.Start(scene, NewDataDir("menutests-"), script, 2000); }
            finally { SceneManager.sceneLoaded -= record; }
            return loaded;
        }

        [Fact]
        public void J1_MainMenuButtonsOpenTheirPages()
        {
            Start("CanvasMainMenu", "wait 5", "click Canvas/MainButtons/OptionsButton", "wait 2");
            Assert.True(Menu("OptionsAndSaveBackground/Options").activeInHierarchy);
            Assert.False(Menu("OptionsAndSaveBackground/LoadGame").activeSelf);
            Assert.Equal("OPTIONS", Menu("OptionsAndSaveBackground/Title").GetComponent<TextMeshProUGUI>().text);

            Start("CanvasMainMenu", "wait 5", "click Canvas/MainButtons/LoadGameButton", "wait 2");
            Assert.True(Menu("OptionsAndSaveBackground/LoadGame").activeInHierarchy);
            Assert.Equal("LOAD GAME", Menu("OptionsAndSaveBackground/Title").GetComponent<TextMeshProUGUI>().text);

            Start("CanvasMainMenu", "wait 5", "click Canvas/MainButtons/NewGameButton", "wait 2");
            Assert.True(Menu("DifficultyButtons").activeSelf);
            Assert.True(Menu("MiddleScreenBackground").activeSelf);
            Assert.False(Menu("DifficultyButtons/Insane").GetComponent<Button>().interactable); // game not complete

            // Continue and a difficulty open the act selection: with no progress only act 1 is open.
            Start("CanvasMainMenu", "wait 5", "click Canvas/MainButtons/ContinueButton", "wait 2",
                "click Canvas/DifficultyButtons/Normal", "wait 2");
            Assert.True(Menu("MapContainer").activeSelf);
            Assert.False(Menu("DifficultyButtons").activeSelf);
            Assert.Equal("Chapter One", Menu("MapContainer/Header/ChapterTitle").GetComponent<TextMeshProUGUI>().text);
            Assert.True(Menu("MapContainer/Maps/TopRow/Map1").GetComponent<Button>().interactable);
            Assert.False(Menu("MapContainer/Maps/TopRow/Map2").GetComponent<Button>().interactable);
            Assert.True(Menu("MapContainer/Maps/TopRow/Map2/VineLock").GetComponent<Image>().enabled);
            Assert.Equal("Act 2", Menu("MapContainer/Maps/TopRow/Map2/Name").GetComponent<TextMeshProUGUI>().text);
        }

        [Fact]
        public void J2_NewGameGoesThroughTheIntroToTheLevel()
        {
            List<string> scenes = Start("CanvasMainMenu", "wait 5", "click Canvas/MainButtons/NewGameButton", "wait 2",
                "click Canvas/DifficultyButtons/Hard", "wait 150", "press Return", "wait 10");

            Assert.Equal(new[] { "CanvasMainMenu", "Intro01", "map01" }, scenes);
            Assert.Equal("map01", Application.loadedLevelName);
            Assert.Equal(1, PermanentInfo.instance.difficulty);
            Assert.Equal("PermanentObject", PermanentInfo.instance.name);
            Assert.True(GameData.players.Count >= 2); // the human and the neutral side, then the level's own
            Assert.False(GameData.players[0].npc);
            PlayerClass neutral = GameData.players[GameData.players.Count - 1]; // the level's AI goes in before it
            Assert.True(neutral.neutral && neutral.npc);
        }

        [Fact]
        public void J4_CreditsShowTheTextFileAndReturnToTheMenu()
        {
            Start("CanvasMainMenu", "wait 5", "click Canvas/MainButtons/CreditsButton", "wait 60");
            Assert.Equal("CanvasCredits", Application.loadedLevelName);
            Assert.True(GameObject.Find("ScrollThis").transform.position.y > 0); // it scrolls up

            // Holding Space for three seconds skips back to the menu.
            Input.LoadScript(new[] { "down Space", "wait 200", "up Space", "wait 5" });
            EngineLoop.Run(2000, () => Input.ScriptFinished);
            Assert.Equal("CanvasMainMenu", Application.loadedLevelName);
        }

        [Fact]
        public void J5_ExitEndsTheProgram()
        {
            Start("CanvasMainMenu", "wait 5", "click Canvas/MainButtons/ExitButton", "wait 5");
            Assert.True(EngineLoop.QuitRequested);

            // The old menu's Exit is an object clicked in the world.
            Start("MainMenu", "wait 5", "mouse 960 400", "wait 2", "press Mouse0", "wait 5");
            Assert.True(EngineLoop.QuitRequested);
        }
    }
}
