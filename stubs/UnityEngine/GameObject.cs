// Stands in for Unity's UnityEngine.GameObject (skeleton; the objects area fills it in).
namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        public Transform transform { get; internal set; }
    }
}
