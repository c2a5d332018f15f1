using UnityEngine;

namespace GPUTools.Hair.Scripts.Geometry.Constrains
{
    /// <summary>
    /// A sphere (at this object's local position) inside which hair particles are held to their roots.
    /// </summary>
    public class HairJointArea : MonoBehaviour
    {
        public float Radius = 0.01f;
    }
}
