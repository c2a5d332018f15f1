// Stands in for Unity's UnityEngine.ScriptableObject: the base of data assets (loaded, not attached to objects).
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }
}
