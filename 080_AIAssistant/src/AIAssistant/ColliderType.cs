/*
 * Collider shapes, Box and Capsule, with fixed values 0 and 1.
 */
namespace AIAssistant
{
    public enum ColliderType
    {
        Box = 0,
        Capsule = 1
    }
}
