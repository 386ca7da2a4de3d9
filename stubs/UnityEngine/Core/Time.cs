// Stand-in for UnityEngine.Time: a clock driven by EngineLoop with a fixed step per frame (not the wall clock),
// scaled by timeScale, so that runs repeat.
namespace UnityEngine
{
    public static class Time
    {
        /// <summary>Seconds of game time per frame before timeScale; the host may change it.</summary>
        public static float frameStep = 1f / 60f;
        static float delta;
        internal static bool inFixedStep;
        internal static float levelLoadTime;

        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float fixedTime { get; internal set; }
        public static int frameCount { get; private set; }
        public static int captureFramerate;
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : delta; } }
        public static float smoothDeltaTime { get { return delta; } }
        public static float unscaledDeltaTime { get { return frameStep; } }
        public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }

        internal static void BeginFrame()
        {
            delta = frameStep * timeScale;
            time += delta;
            unscaledTime += frameStep;
            realtimeSinceStartup += frameStep;
        }
        internal static void EndFrame() { frameCount++; }
        internal static void Reset()
        {
            time = unscaledTime = realtimeSinceStartup = fixedTime = delta = levelLoadTime = 0;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
