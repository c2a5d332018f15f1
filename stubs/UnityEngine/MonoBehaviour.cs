// Stands in for Unity's UnityEngine.MonoBehaviour (skeleton; the objects area fills it in).
namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
    }
}
