// Stands in for Unity's UnityEngine.HumanBone: maps a model bone to a humanoid bone.
namespace UnityEngine
{
    public struct HumanBone
    {
        public HumanLimit limit;

        public string boneName { get; set; }

        public string humanName { get; set; }
    }
}
