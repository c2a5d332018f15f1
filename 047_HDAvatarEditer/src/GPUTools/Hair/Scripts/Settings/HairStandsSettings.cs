using GPUTools.Hair.Scripts.Geometry.Abstract;
using UnityEngine;

namespace GPUTools.Hair.Scripts.Settings
{
    /// <summary>
    /// Where the strands come from, and the head's centre and bounds.
    /// </summary>
    [System.Serializable]
    public class HairStandsSettings
    {
        public GeometryProviderBase Provider;
        public Vector3 HeadCenter;
        public Vector3 BoundsSize = Vector3.one;

        public int Segments
        {
            get { return Provider.GetSegmentsNum(); }
        }
    }
}
