/*
 * Build reads the provider's local vertices, segment count and root map, then creates every buffer
 * and stores it on settings.RuntimeData, so RuntimeData must be set first. Dispatch and
 * UpdateSettings do nothing. Reset and Dispose touch the same five buffers and leave
 * DistanceJoints alone, which is an empty group here.
 */
using GPUTools.Common.Scripts.PL.Tools;
using GPUTools.Common.Scripts.Tools.Commands;
using GPUTools.Hair.Scripts.Runtime.Data;
using GPUTools.Hair.Scripts.Runtime.Render;
using GPUTools.Physics.Scripts.Types.Dynamic;
using GPUTools.Physics.Scripts.Types.Joints;
using UnityEngine;

namespace GPUTools.Hair.Scripts.Runtime.Commands
{
    /// <summary>
    /// Builds a hair's runtime buffers from its strands: one particle a strand vertex (in world
    /// space), each held to its root by a point joint; Reset sends the buffers' data to the GPU
    /// again after they were replaced.
    /// </summary>
    public class BuildHair : IBuildCommand
    {
        private readonly HairSettings settings;

        public BuildHair(HairSettings settings)
        {
            this.settings = settings;
        }

        public void Build()
        {
            var data = settings.RuntimeData;
            var provider = settings.StandsSettings.Provider;
            var vertices = provider.GetVertices();
            // The provider's own transform places the local vertices in world space for the
            // particles, while the joints keep the local positions.
            var toWorld = provider.transform.localToWorldMatrix;
            var segments = provider.GetSegmentsNum();
            var roots = provider.GetHairRootToScalpMap();

            var particles = new GPParticle[vertices.Count];
            var joints = new GPPointJoint[vertices.Count];
            for (var i = 0; i < vertices.Count; i++)
            {
                particles[i] = new GPParticle(toWorld.MultiplyPoint(vertices[i]), settings.PhysicsSettings.StandRadius);
                // Vertex i belongs to strand i / segments and takes that strand's scalp index; the
                // last argument is 1 only at a strand's first vertex. With segments 5, vertex 7 is
                // in strand 1 and gets 0, and vertex 10 starts strand 2 and gets 1. The root map
                // needs an entry for every strand this reaches.
                joints[i] = new GPPointJoint(i, roots[i / segments], vertices[i], i % segments == 0 ? 1f : 0f);
            }
            data.Particles = new GpuBuffer<GPParticle>(particles, GPParticle.Size());
            data.PointJoints = new GpuBuffer<GPPointJoint>(joints, GPPointJoint.Size());
            data.DistanceJoints = new GroupedData<GPDistanceJoint>();
            // One shared weight of a third on each corner, with a stride of 12 bytes.
            data.Barycentrics = new GpuBuffer<Vector3>(new[] { new Vector3(1f / 3, 1f / 3, 1f / 3) }, 3 * sizeof(float));
            data.RenderParticles = new GpuBuffer<RenderParticle>(new RenderParticle[vertices.Count], RenderParticle.Size());
            // 64 tess entries per strand, so 10 strands give 640.
            data.TessRenderParticles = new GpuBuffer<TessRenderParticle>(provider.GetStandsNum() * 64, TessRenderParticle.Size());
        }

        public void Dispatch()
        {
        }

        public void UpdateSettings()
        {
        }

        public void Reset()
        {
            var data = settings.RuntimeData;
            data.Particles.PushData();
            data.PointJoints.PushData();
            data.Barycentrics.PushData();
            data.RenderParticles.PushData();
            data.TessRenderParticles.PushData();
        }

        public void Dispose()
        {
            var data = settings.RuntimeData;
            data.Particles.Dispose();
            data.PointJoints.Dispose();
            data.Barycentrics.Dispose();
            data.RenderParticles.Dispose();
            data.TessRenderParticles.Dispose();
        }
    }
}
