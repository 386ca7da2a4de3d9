// The start: does the engine's part. Registers the scene and prefab builders, loads the first scene and runs the
// stand-in's frame loop, feeding it the input script, until Application.Quit, the end of the script or N frames.
using System;
using System.IO;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        static bool sceneLogged;

        public static int Main(string[] args)
        {
            string scene = "CanvasMainMenu", input = null, data = null;
            int frames = int.MaxValue;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--scene": scene = args[i + 1]; break;
                    case "--input": input = args[i + 1]; break;
                    case "--frames": frames = int.Parse(args[i + 1]); break;
                    case "--data": data = args[i + 1]; break;
                    default: Console.Error.WriteLine("usage: Host [--scene NAME] [--input FILE] [--frames N] [--data DIR]"); return 2;
                }
            }
            if (input == null && frames == int.MaxValue) frames = 600;
            int ran = Start(scene, data, input == null ? null : File.ReadAllLines(input), frames);
            Console.WriteLine("[" + Time.frameCount + "] host: stopped after " + ran + " frames" + (EngineLoop.QuitRequested ? " (Application.Quit)" : ""));
            return 0;
        }

        /// <summary>Sets up a fresh engine, loads the first scene and runs the loop; tests call this too.</summary>
        public static int Start(string scene, string dataDir, string[] script, int frames)
        {
            EngineLoop.Reset();
            if (dataDir != null) Application.persistentDataPath = Path.GetFullPath(dataDir);
            Scenes.RegisterAll();
            if (!sceneLogged) UnityEngine.SceneManagement.SceneManager.sceneLoaded += (loaded, mode) => Debug.output?.WriteLine("[" + Time.frameCount + "] host: scene " + loaded.name);
            sceneLogged = true;
            Input.LoadScript(script ?? new string[0]);
            EngineLoop.LoadSceneNow(scene);
            return EngineLoop.Run(frames, () => script != null && Input.ScriptFinished);
        }
    }
}
