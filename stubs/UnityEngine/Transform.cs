// Stands in for Unity's UnityEngine.Transform (skeleton; the objects area fills it in).
namespace UnityEngine
{
    public class Transform : Component
    {
    }
}
