using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>A test class that starts map01 from the host and plays it on through its input, collecting every
    /// error and exception logged meanwhile with its stack trace.</summary>
    public abstract class Map01Run
    {
        protected readonly List<string> errors = new List<string>();

        protected void Start(int frames, params string[] script) { GameRun.Start(errors, "map01", GameRun.NewDataDir("map01-tests-"), script, frames, stack: true); }

        protected void Play(params string[] script) { GameRun.Play(errors, script, 100000, stack: true); }

        protected void Frames(int n) { GameRun.Collect(errors, () => EngineLoop.Run(n), stack: true); }

        protected bool RunUntil(Func<bool> done, int max) { return GameRun.RunUntil(errors, done, max, stack: true); }
    }

    /// <summary>What the tests share that start the game from the host as the program runs it (a scene, a data
    /// directory, an input script, the frame loop) and play on through its input, collecting every error and
    /// exception logged meanwhile.</summary>
    public static class GameRun
    {
        /// <summary>The script that skips map01's start cutscene with the skip key.</summary>
        public static readonly string[] SkipStartCutscene = { "mouse 960 540", "wait 70", "press Space", "wait 10" };

        /// <summary>The path of the HUD's button grid's slots (the slot's number follows).</summary>
        public const string Grid = "_Tech/HUD/HUDManager/ButtonGrid/Slot";

        /// <summary>A new, empty data directory under the temp directory.</summary>
        public static string NewDataDir(string prefix)
        {
            string dir = Path.Combine(Path.GetTempPath(), prefix + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Runs the action, adding every error and exception logged meanwhile to errors (with its stack
        /// trace if asked).</summary>
        public static void Collect(List<string> errors, Action run, bool stack = false)
        {
            Application.LogCallback collect = (text, trace, type) =>
            {
                if (type == LogType.Error || type == LogType.Exception) errors.Add(type + ": " + text + (stack ? "\n" + trace : ""));
            };
            Application.logMessageReceived += collect;
            try { run(); }
            finally { Application.logMessageReceived -= collect; }
        }

        /// <summary>Starts the game at the scene with the data directory and the script for at most the frames.</summary>
        public static void Start(List<string> errors, string scene, string data, string[] script, int frames, bool stack = false)
        {
            Collect(errors, () => Host.Program.Start(scene, data, script, frames), stack);
        }

        /// <summary>A new game on Normal from the main menu (host/scripts/newgame.txt) into map01, with the data directory;
        /// its start cutscene skipped unless asked not to.</summary>
        public static void NewGame(List<string> errors, string data, bool skipIntro = true)
        {
            Start(errors, "CanvasMainMenu", data, File.ReadAllLines(Path.Combine(Repo(), "host/scripts/newgame.txt")), 20000);
            Assert.Equal("map01", Application.loadedLevelName);
            if (skipIntro) Play(errors, SkipStartCutscene);
        }

        /// <summary>Goes on playing the started game with more input, until the script is done (at most the frames).</summary>
        public static void Play(List<string> errors, string[] script, int frames = 20000, bool stack = false)
        {
            Collect(errors, () => { Input.LoadScript(script); EngineLoop.Run(frames, () => Input.ScriptFinished); }, stack);
        }

        /// <summary>Runs frames until the condition holds (at most max), returning whether it did.</summary>
        public static bool RunUntil(List<string> errors, Func<bool> done, int max, bool stack = false)
        {
            Collect(errors, () => { for (int i = 0; i < max && !done(); i++) EngineLoop.Step(); }, stack);
            return done();
        }

        /// <summary>Fails with the errors collected, if any.</summary>
        public static void NoErrors(List<string> errors) { Assert.True(errors.Count == 0, string.Join("\n", errors)); }

        /// <summary>The script line that puts the pointer over a world point.</summary>
        public static string MouseAt(Vector3 world)
        {
            Vector3 p = Camera.main.WorldToScreenPoint(world);
            return "mouse " + (int)p.x + " " + (int)p.y;
        }

        /// <summary>A left click on the object at the world point.</summary>
        public static string[] Click(Vector3 world) { return new[] { MouseAt(world), "wait", "press Mouse0", "wait 3" }; }

        /// <summary>Selects the legionnaire squad with a click and sends it to the spot with a right click.</summary>
        public static void SendLegionnairesTo(List<string> errors, Vector3 spot, int frames)
        {
            Unit legionnaire = GameData.players[0].GetUnits().First(u => u.UnitType == UnitTypes.Legionnaire);
            Play(errors, new[] { MouseAt(legionnaire.transform.position + Vector3.up), "wait", "press Mouse0", "wait 3" });
            Assert.Contains(legionnaire, UnitSelection.selectedUnits);
            Play(errors, new[] { MouseAt(spot), "wait", "press Mouse1", "wait " + frames });
        }

        /// <summary>The distance of two points seen from above.</summary>
        public static float Flat(Vector3 a, Vector3 b) { a.y = b.y = 0; return Vector3.Distance(a, b); }

        /// <summary>An object of the canvas menu.</summary>
        public static GameObject Menu(string path) { return GameObject.Find("Canvas").transform.Find(path).gameObject; }

        /// <summary>The repository's root (the directory above tests/).</summary>
        public static string Repo([CallerFilePath] string file = "") { return Path.GetDirectoryName(Path.GetDirectoryName(file)); }
    }
}
