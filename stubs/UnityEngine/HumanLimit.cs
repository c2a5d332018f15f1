// Stands in for Unity's UnityEngine.HumanLimit: a human bone's muscle limits.
namespace UnityEngine
{
    public struct HumanLimit
    {
        public bool useDefaultValues { get; set; }
    }
}
