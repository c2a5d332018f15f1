using UnityEngine;

namespace GPUTools.Hair.Scripts.Runtime.Render
{
    /// <summary>
    /// The render values of one hair particle: its colour and how it is interpolated and waved.
    /// </summary>
    public struct RenderParticle
    {
        public Vector3 Color;

        public float Interpolation;

        public float WavinessScale;

        public float WavinessFrequency;

        public static int Size()
        {
            // Color (3) + Interpolation + WavinessScale + WavinessFrequency = 6 floats.
            return 6 * sizeof(float);
        }
    }
}
