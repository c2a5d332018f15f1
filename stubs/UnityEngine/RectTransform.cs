// Stands in for Unity's UnityEngine.RectTransform (skeleton; the objects area fills it in).
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
    }
}
