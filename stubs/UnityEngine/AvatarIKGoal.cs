// Stands in for Unity's UnityEngine.AvatarIKGoal: the hands and feet an animator's IK can place.
namespace UnityEngine
{
    public enum AvatarIKGoal
    {
        LeftFoot = 0,
        RightFoot = 1,
        LeftHand = 2,
        RightHand = 3,
    }
}
