// Stands in for Unity's UnityEngine.Object (skeleton; the objects area fills it in).
namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }
}
