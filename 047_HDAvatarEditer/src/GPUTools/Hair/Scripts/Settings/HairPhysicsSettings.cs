/*
 * Plain serializable data; of these fields, BuildHair reads only StandRadius, as the radius of
 * every particle.
 */
using System.Collections.Generic;
using GPUTools.Hair.Scripts.Geometry.Constrains;
using UnityEngine;

namespace GPUTools.Hair.Scripts.Settings
{
    /// <summary>
    /// The strands' simulation settings and the colliders they meet.
    /// </summary>
    [System.Serializable]
    public class HairPhysicsSettings
    {
        public int Iterations = 2;
        /// <summary>
        /// Points down with length 1.
        /// </summary>
        public Vector3 Gravity = new Vector3(0, -1, 0);
        public float Drag;
        public float StandRadius = 0.1f;
        /// <summary>
        /// Linear from 0 at 0 to 1 at 1 by default.
        /// </summary>
        public AnimationCurve ElasticityCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        public List<HairJointArea> JointAreas = new List<HairJointArea>();
        public List<GameObject> ColliderProviders = new List<GameObject>();
    }
}
