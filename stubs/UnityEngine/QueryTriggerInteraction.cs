// Stands in for Unity's UnityEngine.QueryTriggerInteraction: whether a physics query sees trigger colliders.
namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2,
    }
}
