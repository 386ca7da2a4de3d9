// Stand-in for UnityEngine.SceneManagement: the active scene and LoadScene through EngineLoop's registered
// scene builders, and the sceneLoaded event raised after a scene's objects have woken.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return new Scene { name = EngineLoop.ActiveSceneName, buildIndex = EngineLoop.ActiveSceneIndex }; }
        public static void LoadScene(string sceneName) { EngineLoop.RequestLoad(sceneName); }
        public static void LoadScene(int sceneBuildIndex) { EngineLoop.RequestLoad(EngineLoop.SceneName(sceneBuildIndex)); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { EngineLoop.RequestLoad(sceneName); }

        internal static void RaiseSceneLoaded() { sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single); }
    }
}
