// Stand-in for UnityEngine's QualitySettings: keeps the chosen quality level.
namespace UnityEngine
{
    public static class QualitySettings
    {
        private static int quality_level = 2;

        public static int GetQualityLevel()
        {
            return quality_level;
        }

        public static void SetQualityLevel(int index)
        {
            quality_level = index;
        }
    }
}
