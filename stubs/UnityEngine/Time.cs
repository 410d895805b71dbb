// Stand-in for UnityEngine.Time: the clock that Host.Step advances; timeScale 0 stops scaled time.
namespace UnityEngine
{
    public static class Time
    {
        static float scaledTime;
        static float frameDelta;
        static float realTime;
        static float smoothDelta;
        internal static float fixedAccumulator;
        internal static bool inFixedStep;

        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;

        public static float time
        {
            get { return scaledTime; }
        }

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : frameDelta; }
        }

        public static float smoothDeltaTime
        {
            get { return smoothDelta; }
        }

        public static float realtimeSinceStartup
        {
            get { return realTime; }
        }

        public static int renderedFrameCount
        {
            get { return Engine.frame; }
        }

        internal static void Advance(float seconds)
        {
            // Real time moves only by the seconds the host passes, not by the wall clock as in
            // Unity.
            realTime += seconds;
            frameDelta = seconds * timeScale;
            scaledTime += frameDelta;
            fixedAccumulator += frameDelta;
            smoothDelta = Engine.frame <= 1 ? frameDelta : smoothDelta + (frameDelta - smoothDelta) * 0.2f;
        }

        internal static void Reset()
        {
            scaledTime = frameDelta = realTime = smoothDelta = fixedAccumulator = 0f;
            inFixedStep = false;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
        }
    }
}
