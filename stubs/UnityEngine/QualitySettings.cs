// Stands in for Unity's UnityEngine.QualitySettings: the quality level and the settings the scripts change, kept as set
// (nothing is drawn).
namespace UnityEngine
{
    public static class QualitySettings
    {
        private static int s_Level;

        public static int antiAliasing { get; set; }

        public static int masterTextureLimit { get; set; }

        public static ShadowResolution shadowResolution { get; set; }

        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;

        public static int GetQualityLevel()
        {
            return s_Level;
        }

        public static void SetQualityLevel(int index)
        {
            SetQualityLevel(index, true);
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            s_Level = index;
        }
    }
}
