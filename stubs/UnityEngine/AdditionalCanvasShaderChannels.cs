// Stands in for Unity's UnityEngine.AdditionalCanvasShaderChannels: extra vertex channels a Canvas hands its shaders (kept, not drawn).
namespace UnityEngine
{
    [System.Flags]
    public enum AdditionalCanvasShaderChannels
    {
        None = 0,
        Normal = 8
    }
}
