// Stands in for Unity's UnityEngine.Light: a light's settings, kept as set (nothing is lit or drawn).
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        public int cullingMask { get; set; } = -1;
    }
}
