// Stands in for Unity's UnityEngine.Behaviour (skeleton; the objects area fills it in).
namespace UnityEngine
{
    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }
}
