// Stands in for Unity's UnityEngine.Time; EngineHost.Step advances it by a fixed delta per frame.
namespace UnityEngine
{
    public static class Time
    {
        static float s_TimeScale = 1f;
        static double s_LevelLoadTime;
        static double s_FixedTime;

        // Kept in double so that many small deltas add up without drift.
        internal static double s_Time;
        internal static double s_Realtime;

        public static float deltaTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float time
        {
            get { return (float)s_Time; }
        }

        /// <summary>
        /// Advances only with the stepped frame delta, not with wall-clock time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup
        {
            get { return (float)s_Realtime; }
        }

        public static float timeSinceLevelLoad
        {
            get { return (float)(s_Time - s_LevelLoadTime); }
        }

        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value; }
        }

        public static float fixedDeltaTime { get; set; }

        public static float fixedUnscaledTime { get; private set; }

        public static float maximumDeltaTime { get; set; }

        public static float maximumParticleDeltaTime { get; set; }

        internal static void Reset()
        {
            s_TimeScale = 1f;
            s_LevelLoadTime = 0d;
            s_FixedTime = 0d;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            s_Time = 0d;
            s_Realtime = 0d;
            frameCount = 0;
            fixedDeltaTime = 0.02f;
            fixedUnscaledTime = 0f;
            maximumDeltaTime = 1f / 3f;
            maximumParticleDeltaTime = 0.03f;
        }

        static Time()
        {
            Reset();
        }

        internal static void Advance(float delta)
        {
            frameCount++;
            unscaledDeltaTime = delta;
            s_Realtime += delta;
            deltaTime = Mathf.Min(delta, maximumDeltaTime) * s_TimeScale;
            s_Time += deltaTime;
        }

        // One fixed step due by now (FixedUpdate time); false when the fixed clock has caught up.
        internal static bool FixedStep()
        {
            if (fixedDeltaTime <= 0f || s_FixedTime + fixedDeltaTime > s_Time + 1e-6)
                return false;
            s_FixedTime += fixedDeltaTime;
            fixedUnscaledTime = realtimeSinceStartup;
            return true;
        }

        internal static void LevelLoaded()
        {
            s_LevelLoadTime = s_Time;
        }
    }
}
