// Stands in for Unity's UnityEngine.Time: game time advanced by the frame loop (PlayerLoopHost), real time from a stopwatch.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        private static float s_Time;
        private static float s_DeltaTime;
        private static float s_UnscaledTime;
        private static float s_UnscaledDeltaTime;
        private static float s_FixedTime;

        /// <summary>True while the loop runs FixedUpdate: time and deltaTime are then the fixed step's.</summary>
        internal static bool inFixedStep;

        public static float time
        {
            get { return inFixedStep ? s_FixedTime : s_Time; }
        }

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : s_DeltaTime; }
        }

        public static float unscaledTime
        {
            get { return s_UnscaledTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return s_UnscaledDeltaTime; }
        }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float fixedUnscaledDeltaTime
        {
            get { return timeScale > 0f ? fixedDeltaTime / timeScale : fixedDeltaTime; }
        }

        public static float timeScale { get; set; } = 1f;

        /// <summary>When above 0, each frame lasts 1/captureFramerate s of game time whatever the real time (as Unity's).</summary>
        public static int captureFramerate { get; set; }

        public static int frameCount { get; private set; }

        public static float realtimeSinceStartup
        {
            get { return (float)s_Clock.Elapsed.TotalSeconds; }
        }

        /// <summary>Starts a frame that lasted unscaledDelta seconds.</summary>
        internal static void BeginFrame(float unscaledDelta)
        {
            frameCount++;
            s_UnscaledDeltaTime = unscaledDelta;
            s_UnscaledTime += unscaledDelta;
            s_DeltaTime = unscaledDelta * timeScale;
            s_Time += s_DeltaTime;
        }

        /// <summary>Whether a fixed step is due before this frame's time; if so it is taken.</summary>
        internal static bool NextFixedStep()
        {
            if (fixedDeltaTime <= 0f || s_FixedTime + fixedDeltaTime > s_Time)
            {
                return false;
            }
            s_FixedTime += fixedDeltaTime;
            return true;
        }
    }
}
