/*
 * Takes the scalp's mesh and local-to-world matrix from the skinned renderer when Type is Skinned,
 * and from the mesh filter otherwise. Dispatch creates a one-matrix GPU buffer on its first call
 * and refills it with the current matrix on every call, so the scalp's latest pose reaches the
 * GPU. Dispose frees that buffer, and the next Dispatch makes a new one. Validate checks only the
 * source that Type selects.
 */
using GPUTools.Common.Scripts.Geometry.Importer.Abstract;
using GPUTools.Common.Scripts.PL.Tools;
using UnityEngine;

namespace GPUTools.Common.Scripts.Geometry.Importer
{
    /// <summary>
    /// The scalp mesh the hair grows from: a static mesh filter or a skinned renderer.
    /// </summary>
    [System.Serializable]
    public class ScalpMeshProvider : IMeshProvider
    {
        public ScalpMeshType Type = ScalpMeshType.Static;
        public MeshFilter Filter;
        public SkinnedMeshRenderer SkinnedRenderer;

        /// <summary>
        /// Reads the selected source with no null check, as Mesh does, so Validate needs to pass
        /// first.
        /// </summary>
        public Matrix4x4 ToWorldMatrix
        {
            get { return Type == ScalpMeshType.Skinned ? SkinnedRenderer.transform.localToWorldMatrix : Filter.transform.localToWorldMatrix; }
        }

        public GpuBuffer<Matrix4x4> ToWorldMatricesBuffer { get; private set; }

        public Mesh Mesh
        {
            get { return Type == ScalpMeshType.Skinned ? SkinnedRenderer.sharedMesh : Filter.sharedMesh; }
        }

        public bool Validate()
        {
            return Type == ScalpMeshType.Skinned ? SkinnedRenderer != null && SkinnedRenderer.sharedMesh != null : Filter != null && Filter.sharedMesh != null;
        }

        public void Dispatch()
        {
            // A stride of 64 bytes, because a Matrix4x4 is 16 floats.
            if (ToWorldMatricesBuffer == null)
                ToWorldMatricesBuffer = new GpuBuffer<Matrix4x4>(1, 16 * sizeof(float));
            ToWorldMatricesBuffer.Data[0] = ToWorldMatrix;
            ToWorldMatricesBuffer.PushData();
        }

        public void Dispose()
        {
            if (ToWorldMatricesBuffer != null)
                ToWorldMatricesBuffer.Dispose();
            ToWorldMatricesBuffer = null;
        }
    }
}
