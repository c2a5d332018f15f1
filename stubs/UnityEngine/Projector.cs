// Stands in for Unity's UnityEngine.Projector: projects a material onto the scene; its settings are kept (nothing is drawn).
namespace UnityEngine
{
    public sealed class Projector : Behaviour
    {
        public float orthographicSize { get; set; } = 10f;
    }
}
