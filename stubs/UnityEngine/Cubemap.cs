// Stands in for Unity's UnityEngine.Cubemap: a six-sided texture, only kept as a reference (nothing is drawn).
namespace UnityEngine
{
    public sealed class Cubemap : Texture
    {
    }
}
