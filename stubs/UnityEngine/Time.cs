// Stand-in for UnityEngine's Time: reads the engine host's simulated clock (1/30 s a frame).
namespace UnityEngine
{
    public static class Time
    {
        public static float time
        {
            get { return Engine.clock; }
        }

        public static float deltaTime
        {
            get { return Engine.FrameTime; }
        }

        public static float realtimeSinceStartup
        {
            get { return Engine.clock; }
        }
    }
}
