// Stands in for Unity's UnityEngine.LightmapData: one lightmap's textures.
namespace UnityEngine
{
    public sealed class LightmapData
    {
        public Texture2D lightmapColor { get; set; }
        public Texture2D lightmapDir { get; set; }
    }
}
