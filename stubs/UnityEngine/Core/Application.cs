// Stand-in for UnityEngine.Application: the data folders, the level loading calls of the old API (through
// EngineLoop's registered scenes), Quit (ends the host's loop) and the log event.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string text, string stack, LogType type) { logMessageReceived?.Invoke(text, stack, type); }

        static string persistent;

        /// <summary>The folder that holds Resources/: the program's own folder unless the host sets another.</summary>
        public static string dataPath = AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string persistentDataPath
        {
            get
            {
                if (persistent == null) persistent = Path.Combine(Path.GetTempPath(), "rts-userdata");
                Directory.CreateDirectory(persistent);
                return persistent;
            }
            set { persistent = value; }
        }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate = -1;
        public static bool isLoadingLevel { get { return EngineLoop.Loading; } }
        public static string loadedLevelName { get { return EngineLoop.ActiveSceneName; } }

        public static void LoadLevel(string name) { EngineLoop.RequestLoad(name); }
        public static void LoadLevel(int index) { EngineLoop.RequestLoad(EngineLoop.SceneName(index)); }
        public static AsyncOperation LoadLevelAsync(string name) { return EngineLoop.RequestLoadAsync(name); }
        public static AsyncOperation LoadLevelAsync(int index) { return EngineLoop.RequestLoadAsync(EngineLoop.SceneName(index)); }

        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        public static void Quit() { EngineLoop.QuitRequested = true; }
    }
}
