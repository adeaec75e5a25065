// Stand-in for UnityEngine's Random: a fixed-seed generator so runs repeat.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random generator = new System.Random(12345);

        public static int Range(int min, int max)
        {
            return max > min ? generator.Next(min, max) : min;
        }

        public static float Range(float min, float max)
        {
            return min + (float)generator.NextDouble() * (max - min);
        }
    }
}
