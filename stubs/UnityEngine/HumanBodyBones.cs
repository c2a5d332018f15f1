// Stands in for Unity's UnityEngine.HumanBodyBones: the humanoid bones (the scripts only use the type, as a dictionary key).
namespace UnityEngine
{
    public enum HumanBodyBones
    {
    }
}
