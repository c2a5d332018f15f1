using GPUTools.Common.Scripts.PL.Tools;
using GPUTools.Hair.Scripts.Runtime.Render;
using GPUTools.Physics.Scripts.Types.Dynamic;
using GPUTools.Physics.Scripts.Types.Joints;
using GPUTools.Physics.Scripts.Types.Shapes;
using UnityEngine;

namespace GPUTools.Hair.Scripts.Runtime.Data
{
    /// <summary>
    /// The GPU buffers of a running hair: particles, their joints, render data and the static colliders.
    /// </summary>
    public class HairRuntimeData
    {
        public GpuBuffer<GPParticle> Particles;
        public GroupedData<GPDistanceJoint> DistanceJoints;
        public GpuBuffer<GPPointJoint> PointJoints;
        public GpuBuffer<Vector3> Barycentrics;
        public GpuBuffer<RenderParticle> RenderParticles;
        public GpuBuffer<TessRenderParticle> TessRenderParticles;
        public GpuBuffer<GPSphere> StaticSpheres;
        public GpuBuffer<GPLineSphere> StaticLineSpheres;
    }
}
