// Stands in for Unity's UnityEngine.SkinnedMeshRenderer: a mesh deformed by bones and blend shapes. Nothing is drawn;
// BakeMesh computes the deformed mesh for real (blend shape weights, then bone skinning).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// BakeMesh uses only each blend shape's first frame, scaled by the weight over that frame's
    /// weight, where Unity interpolates between a shape's frames.
    /// </summary>
    public class SkinnedMeshRenderer : Renderer
    {
        private Transform[] m_Bones = new Transform[0];
        private Dictionary<int, float> m_BlendShapeWeights = new Dictionary<int, float>();

        public Mesh sharedMesh { get; set; }

        public Transform rootBone { get; set; }

        public Transform[] bones
        {
            get { return (Transform[])m_Bones.Clone(); }
            set { m_Bones = value == null ? new Transform[0] : (Transform[])value.Clone(); }
        }

        internal override Mesh BoundsMesh
        {
            get { return sharedMesh; }
        }

        /// <summary>0 to 100, as in Unity.</summary>
        public float GetBlendShapeWeight(int index)
        {
            float weight;
            return m_BlendShapeWeights.TryGetValue(index, out weight) ? weight : 0f;
        }

        public void SetBlendShapeWeight(int index, float value)
        {
            m_BlendShapeWeights[index] = value;
        }

        /// <summary>The current deformed mesh, relative to this renderer's position and rotation (its scale left out, as Unity's BakeMesh does).</summary>
        public void BakeMesh(Mesh mesh)
        {
            Mesh source = sharedMesh;
            mesh.Clear();
            if (source == null)
            {
                return;
            }
            Vector3[] vertices = source.vertices;
            Vector3[] normals = source.normals;
            Vector3[] deltaVertices = new Vector3[vertices.Length];
            Vector3[] deltaNormals = new Vector3[vertices.Length];
            foreach (KeyValuePair<int, float> weight in m_BlendShapeWeights)
            {
                if (weight.Value == 0f || weight.Key < 0 || weight.Key >= source.blendShapeCount)
                {
                    continue;
                }
                float frameWeight = source.GetBlendShapeFrameWeight(weight.Key, 0);
                float t = frameWeight == 0f ? 0f : weight.Value / frameWeight;
                source.GetBlendShapeFrameVertices(weight.Key, 0, deltaVertices, normals.Length == vertices.Length ? deltaNormals : null, null);
                for (int i = 0; i < vertices.Length; i++)
                {
                    vertices[i] += deltaVertices[i] * t;
                    if (normals.Length == vertices.Length)
                    {
                        normals[i] += deltaNormals[i] * t;
                    }
                }
            }
            Matrix4x4 toBaked = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
            BoneWeight[] weights = source.boneWeights;
            Matrix4x4[] bindposes = source.bindposes;
            bool skinned = weights.Length == vertices.Length && bindposes.Length > 0 && m_Bones.Length > 0;
            Matrix4x4[] boneMatrices = new Matrix4x4[skinned ? m_Bones.Length : 0];
            for (int b = 0; b < boneMatrices.Length; b++)
            {
                boneMatrices[b] = toBaked * (m_Bones[b] == null || b >= bindposes.Length ? localToWorldMatrix : m_Bones[b].localToWorldMatrix * bindposes[b]);
            }
            Matrix4x4 rigid = toBaked * localToWorldMatrix;
            for (int i = 0; i < vertices.Length; i++)
            {
                Matrix4x4 m = skinned ? Blend(boneMatrices, weights[i]) : rigid;
                vertices[i] = m.MultiplyPoint3x4(vertices[i]);
                if (normals.Length == vertices.Length)
                {
                    normals[i] = m.MultiplyVector(normals[i]).normalized;
                }
            }
            mesh.vertices = vertices;
            mesh.normals = normals;
            mesh.uv = source.uv;
            mesh.colors = source.colors;
            mesh.subMeshCount = source.subMeshCount;
            for (int s = 0; s < source.subMeshCount; s++)
            {
                mesh.SetTriangles(source.GetTriangles(s), s);
            }
            mesh.RecalculateBounds();
        }

        private static Matrix4x4 Blend(Matrix4x4[] bones, BoneWeight w)
        {
            Matrix4x4 result = new Matrix4x4();
            Add(ref result, bones, w.boneIndex0, w.weight0);
            Add(ref result, bones, w.boneIndex1, w.weight1);
            Add(ref result, bones, w.boneIndex2, w.weight2);
            Add(ref result, bones, w.boneIndex3, w.weight3);
            return result;
        }

        private static void Add(ref Matrix4x4 sum, Matrix4x4[] bones, int index, float weight)
        {
            if (weight == 0f || index < 0 || index >= bones.Length)
            {
                return;
            }
            for (int i = 0; i < 16; i++)
            {
                sum[i] += bones[index][i] * weight;
            }
        }
    }
}
