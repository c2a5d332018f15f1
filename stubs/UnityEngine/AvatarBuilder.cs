// Stands in for Unity's UnityEngine.AvatarBuilder: builds an avatar from a description (a plain object: no retargeting is computed).
namespace UnityEngine
{
    public static class AvatarBuilder
    {
        public static Avatar BuildHumanAvatar(GameObject go, HumanDescription humanDescription)
        {
            return new Avatar();
        }
    }
}
