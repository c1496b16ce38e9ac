// Stand-in for UnityEngine.Time: simulated frame clock advanced by Engine.Frame.
namespace UnityEngine
{
    public static class Time
    {
        internal static float s_delta, s_levelLoad;
        internal static bool s_inFixed;

        public static float timeScale { get; set; } = 1f;
        public static float deltaTime => s_inFixed ? fixedDeltaTime : s_delta;
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        /// <summary>
        /// Unity reads a real clock that advances within a frame; here it is only the frame's
        /// unscaledTime.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float fixedDeltaTime { get; set; } = 1f / 60f;
        public static int frameCount { get; internal set; }
        public static float timeSinceLevelLoad => time - s_levelLoad;

        internal static void Reset()
        {
            s_delta = s_levelLoad = unscaledDeltaTime = time = unscaledTime = 0f;
            timeScale = 1f;
            fixedDeltaTime = 1f / 60f;
            frameCount = 0;
        }
    }
}
