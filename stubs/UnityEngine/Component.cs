// Stands in for Unity's UnityEngine.Component (skeleton; the objects area fills it in).
namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject == null ? null : gameObject.transform; } }
    }
}
