// The Dynamic Bone asset the avatar editer vendors: the sphere/capsule collider settings, kept as set.
using UnityEngine;

public class DynamicBoneCollider : MonoBehaviour
{
    public enum Direction
    {
        X, Y, Z
    }
    public enum Bound
    {
        Outside,
        Inside
    }
    public Vector3 m_Center = Vector3.zero;
    public float m_Radius = 0.5f;
    public float m_Height = 0;
    public Direction m_Direction = Direction.X;
    public Bound m_Bound = Bound.Outside;
}
