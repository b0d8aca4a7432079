// Stand-in for Unity's engine part: Time (a fixed 60 frames per unscaled second).
namespace UnityEngine
{
    public static class Time
    {
        internal const float unscaledDeltaTime = 1f / 60f;
        internal static int frameCount;

        public static float timeScale { get; set; } = 1f;
        public static float deltaTime => unscaledDeltaTime * timeScale;
        public static float time { get; internal set; }

        // Whether scaled time has come to `at` (a small tolerance for the summed frame times).
        internal static bool Reached(float at) => time >= at - 1e-5f;

        internal static void Advance()
        {
            frameCount++;
            time += deltaTime;
        }

        internal static void Reset()
        {
            frameCount = 0;
            time = 0f;
            timeScale = 1f;
        }
    }
}
