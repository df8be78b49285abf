// Stand-in for UnityEngine.Time (the Unity engine is not available here): game time advances a fixed step per frame,
// driven by EngineLoop, so that runs and tests repeat.
namespace UnityEngine
{
    public static class Time
    {
        private static float _deltaTime;
        private static bool _inFixed;

        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        internal static int fixedStepCount { get; private set; }

        public static float deltaTime
        {
            get { return _inFixed ? fixedDeltaTime : _deltaTime; }
        }

        /// <summary>
        /// Unity reports real wall-clock seconds here, but this stub returns unscaledTime, the sum
        /// of the frame steps, so its value moves only when a frame begins.
        /// </summary>
        public static float realtimeSinceStartup
        {
            get { return unscaledTime; }
        }

        internal static void BeginFrame(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTime += step;
            _deltaTime = step * timeScale;
            time += _deltaTime;
        }

        internal static void BeginFixed()
        {
            _inFixed = true;
            fixedTime += fixedDeltaTime;
            fixedStepCount++;
        }

        internal static void EndFixed()
        {
            _inFixed = false;
        }

        internal static void Reset()
        {
            time = unscaledTime = unscaledDeltaTime = fixedTime = _deltaTime = 0f;
            frameCount = fixedStepCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
