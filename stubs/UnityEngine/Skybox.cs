// Stands in for Unity's UnityEngine.Skybox: a camera's own sky material, kept (nothing is drawn).
namespace UnityEngine
{
    public sealed class Skybox : Behaviour
    {
        public Material material { get; set; }
    }
}
