using UnityEngine;

namespace GPUTools.Hair.Scripts.Runtime.Render
{
    /// <summary>
    /// One vertex of a tessellated hair strand as the renderer draws it.
    /// </summary>
    public struct TessRenderParticle
    {
        public Vector3 Position;

        public Vector3 Tangent;

        public Vector3 Color;

        public float Interpolation;

        public static int Size()
        {
            // Position (3) + Tangent (3) + Color (3) + Interpolation (1) = 10 floats.
            return 10 * sizeof(float);
        }
    }
}
