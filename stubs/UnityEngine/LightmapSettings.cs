// Stands in for Unity's UnityEngine.LightmapSettings: the scene's lightmaps, kept as set (nothing is drawn).
namespace UnityEngine
{
    public static class LightmapSettings
    {
        private static LightmapData[] s_Lightmaps = new LightmapData[0];

        /// <summary>A copy of the array, as in Unity, so a change needs the array set back.</summary>
        public static LightmapData[] lightmaps
        {
            get { return (LightmapData[])s_Lightmaps.Clone(); }
            set { s_Lightmaps = value == null ? new LightmapData[0] : (LightmapData[])value.Clone(); }
        }
    }
}
