// Stands in for Unity's UnityEngine.DeviceType: the kind of device the player runs on (the scripts only use the type, for a field).
namespace UnityEngine
{
    public enum DeviceType
    {
    }
}
