// The scene and prefab builders that stand in for the game's scene files: the order gives the build index.
namespace Host
{
    public static class Scenes
    {
        public static void RegisterAll()
        {
            MenuScenes.Register();
            LevelScene.Register();
            LevelScene.RegisterNextLevel();
        }
    }
}
