// Stand-in for the Unity engine (UnityEngine): Time, advanced by StandIn.Frame.
namespace UnityEngine
{
    public static class Time
    {
        static float sTimeScale = 1f;
        internal static float sTime, sDelta, sSmooth;
        internal static int sFrame;
        internal static readonly System.Diagnostics.Stopwatch sClock = System.Diagnostics.Stopwatch.StartNew();

        public static float time { get { return sTime; } }
        public static float deltaTime { get { return sDelta; } }
        public static float smoothDeltaTime { get { return sSmooth; } }
        public static float realtimeSinceStartup { get { return (float)sClock.Elapsed.TotalSeconds; } }
        public static float timeScale { get { return sTimeScale; } set { sTimeScale = value < 0f ? 0f : value; } }
        /// <summary>
        /// This value is fixed at 0.02 with no setter, whereas Unity lets scripts change it.
        /// </summary>
        public static float fixedDeltaTime { get { return 0.02f; } }
        public static int frameCount { get { return sFrame; } }

        internal static void Advance(float dt)
        {
            sDelta = dt * sTimeScale;
            sTime += sDelta;
            sSmooth = sFrame == 0 ? sDelta : sSmooth + (sDelta - sSmooth) * 0.2f;
            sFrame++;
        }
        internal static void Reset()
        {
            sTime = sDelta = sSmooth = 0f;
            sFrame = 0;
            sTimeScale = 1f;
        }
    }
}
