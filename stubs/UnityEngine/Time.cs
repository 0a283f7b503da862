// Stands in for Unity (UnityEngine.Time): the engine can't be had here. Game time advances by
// FrameLoop.DeltaTime a frame; realtimeSinceStartup is the machine's clock.
namespace UnityEngine
{
    public static class Time
    {
        private static float sTimeScale = 1f;

        public static int frameCount { get; private set; }
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float realtimeSinceStartup
        {
            get { return (float)FrameLoop.RealSeconds; }
        }

        public static float timeScale
        {
            get { return sTimeScale; }
            set { sTimeScale = value < 0f ? 0f : value; }
        }

        private static float sLevelLoadTime;

        internal static void Advance()
        {
            frameCount++;
            // Each frame takes the full FrameLoop.DeltaTime with no cap, whereas Unity limits
            // deltaTime to Time.maximumDeltaTime.
            unscaledDeltaTime = FrameLoop.DeltaTime;
            unscaledTime += unscaledDeltaTime;
            deltaTime = unscaledDeltaTime * sTimeScale;
            time += deltaTime;
        }

        internal static void LevelLoaded()
        {
            sLevelLoadTime = time;
        }

        internal static void Reset()
        {
            frameCount = 0;
            time = unscaledTime = deltaTime = unscaledDeltaTime = sLevelLoadTime = 0f;
            sTimeScale = 1f;
        }
    }
}
