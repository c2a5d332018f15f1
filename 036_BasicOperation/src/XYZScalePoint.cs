using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// One 3D scale point: its object, the bounds slot it sits at and the direction it scales along.
    /// </summary>
    public class XYZScalePoint
    {
        public int id;
        public Transform ScalePoint;
        public int Index;
        public Vector3 ScaleDir;
    }
}
