// Stands in for Unity's UnityEngine.FlareLayer: the camera component that lets lens flares show (nothing is drawn).
namespace UnityEngine
{
    public sealed class FlareLayer : Behaviour
    {
    }
}
