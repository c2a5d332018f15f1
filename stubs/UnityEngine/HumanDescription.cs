// Stands in for Unity's UnityEngine.HumanDescription: the bone mapping and settings a humanoid avatar is built from.
namespace UnityEngine
{
    public struct HumanDescription
    {
        public HumanBone[] human;
        public SkeletonBone[] skeleton;
        public float upperArmTwist;
        public float lowerArmTwist;
        public float upperLegTwist;
        public float lowerLegTwist;
        public float armStretch;
        public float legStretch;
        public float feetSpacing;
        public bool hasTranslationDoF;
    }
}
