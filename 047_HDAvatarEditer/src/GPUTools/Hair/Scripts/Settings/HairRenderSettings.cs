/*
 * Plain serializable data, with a ColorProvider that ignores ColorProviderType and returns a new
 * GeometryColorProvider on every read.
 */
using GPUTools.Hair.Scripts.Settings.Colors;
using UnityEngine;

namespace GPUTools.Hair.Scripts.Settings
{
    /// <summary>
    /// How the strands are drawn: specular, lengths, waviness and colour.
    /// </summary>
    [System.Serializable]
    public class HairRenderSettings
    {
        public float PrimarySpecular = 50;
        public float SecondarySpecular = 50;
        public float Length1 = 1;
        public float Length2 = 1;
        public float Length3 = 1;
        /// <summary>
        /// WavinessScale, WavinessFrequency and Volume start at 0.
        /// </summary>
        public float WavinessScale;
        /// <summary>
        /// Both waviness curves start linear from 0 to 1.
        /// </summary>
        public AnimationCurve WavinessScaleCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        public float WavinessFrequency;
        public AnimationCurve WavinessFrequencyCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        public Vector3 WavinessAxis = new Vector3(1, 0, 0);
        /// <summary>
        /// Starts flat at 1 across the range, unlike the waviness curves.
        /// </summary>
        public AnimationCurve InterpolationCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
        public float Volume;
        /// <summary>
        /// Geometry is also the only provider ColorProvider gives.
        /// </summary>
        public ColorProviderType ColorProviderType = ColorProviderType.Geometry;

        public IColorProvider ColorProvider
        {
            get { return new GeometryColorProvider(); }
        }
    }
}
