// Stands in for Unity's UnityEngine.SkeletonBone: a model bone's name and rest pose.
namespace UnityEngine
{
    public struct SkeletonBone
    {
        public string name;
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 scale;
    }
}
