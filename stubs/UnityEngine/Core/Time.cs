// Part of the engine stand-in: Time, virtual; EngineHost advances it by a fixed step each frame.
namespace UnityEngine
{
    /// <summary>
    /// Time moves only by the step EngineHost passes to Advance. Unlike Unity's wall clock,
    /// realtimeSinceStartup here is virtual as well.
    /// </summary>
    public static class Time
    {
        internal static double s_Time;
        private static double s_Realtime;
        private static float s_DeltaTime;
        private static float s_UnscaledDeltaTime;
        private static int s_FrameCount;

        public static float time { get { return (float)s_Time; } }
        public static float deltaTime { get { return s_DeltaTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        public static float realtimeSinceStartup { get { return (float)s_Realtime; } }
        public static int frameCount { get { return s_FrameCount; } }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float step)
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = step;
            s_DeltaTime = step * timeScale;
            s_Time += s_DeltaTime;
            s_Realtime += step;
        }

        internal static void ResetTime()
        {
            s_Time = 0;
            s_Realtime = 0;
            s_DeltaTime = 0f;
            s_UnscaledDeltaTime = 0f;
            s_FrameCount = 0;
            timeScale = 1f;
        }
    }
}
