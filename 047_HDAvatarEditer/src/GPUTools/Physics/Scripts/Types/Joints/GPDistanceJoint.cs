using UnityEngine;

namespace GPUTools.Physics.Scripts.Types.Joints
{
    /// <summary>
    /// Keeps two particles (by index) at Distance apart, pulled back with Elasticity.
    /// </summary>
    public struct GPDistanceJoint
    {
        public GPDistanceJoint(int body1Id, int body2Id, float distance, float elasticity)
        {
            Body1Id = body1Id;
            Body2Id = body2Id;
            Distance = distance;
            Elasticity = elasticity;
        }

        public static int Size()
        {
            // Body1Id + Body2Id + Distance + Elasticity: four 4-byte words.
            return 4 * sizeof(float);
        }

        public int Body1Id;

        public int Body2Id;

        public float Distance;

        public float Elasticity;
    }
}
