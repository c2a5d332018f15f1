/*
 * Does linear blend skinning of vertex positions on the CPU, with bones given either as Transforms
 * or as matrices. Each result is the weighted sum of the vertex as mapped by each of up to four
 * bones, and weights at or below float.Epsilon are skipped. Neither overload normalizes weights or
 * touches normals.
 */
using UnityEngine;

namespace HDAvatarEditer
{
    public static class VertexProcessHelper
    {

        /// <summary>
        /// Each vertex is treated as local to every bone it uses: TransformPoint maps it to world
        /// space with no bind pose applied. Vertices, BoneWeights and SkinnedVertices are indexed
        /// together, so the last two need at least Vertices.Length entries.
        /// </summary>
        public static void SkinVertex(Vector3[] Vertices, BoneWeight[] BoneWeights, Transform[] Bones, ref Vector3[] SkinnedVertices)
        {
            for (int i = 0; i < Vertices.Length; i++)
            {
                Vector3 vert = Vertices[i];
                BoneWeight bw = BoneWeights[i];

                Vector3 totalskinnedpos = Vector3.zero;
                if (bw.weight0 > float.Epsilon)
                {
                    totalskinnedpos += Bones[bw.boneIndex0].TransformPoint(vert) * bw.weight0;
                }
                if (bw.weight1 > float.Epsilon)
                {
                    totalskinnedpos += Bones[bw.boneIndex1].TransformPoint(vert) * bw.weight1;
                }
                if (bw.weight2 > float.Epsilon)
                {
                    totalskinnedpos += Bones[bw.boneIndex2].TransformPoint(vert) * bw.weight2;
                }
                if (bw.weight3 > float.Epsilon)
                {
                    totalskinnedpos += Bones[bw.boneIndex3].TransformPoint(vert) * bw.weight3;
                }
                // Weights are summed as given: a vertex with a single bone at weight 0.5 lands
                // halfway between the origin and that bone's mapped point.
                SkinnedVertices[i] = totalskinnedpos;
            }
        }


        /// <summary>
        /// Same blend, but each matrix is applied as is through MultiplyPoint, so a caller that
        /// wants bind-pose skinning passes bone-times-bindpose products.
        /// </summary>
        public static void SkinVertex(Vector3[] Vertices, BoneWeight[] BoneWeights, Matrix4x4[] Bones, ref Vector3[] SkinnedVertices)
        {
            for (int i = 0; i < Vertices.Length; i++)
            {
                Vector3 vert = Vertices[i];
                BoneWeight bw = BoneWeights[i];

                Vector3 totalskinnedpos = Vector3.zero;
                if (bw.weight0 > float.Epsilon)
                {
                    totalskinnedpos += Bones[bw.boneIndex0].MultiplyPoint(vert) * bw.weight0;
                }
                if (bw.weight1 > float.Epsilon)
                {
                    totalskinnedpos += Bones[bw.boneIndex1].MultiplyPoint(vert) * bw.weight1;
                }
                if (bw.weight2 > float.Epsilon)
                {
                    totalskinnedpos += Bones[bw.boneIndex2].MultiplyPoint(vert) * bw.weight2;
                }
                if (bw.weight3 > float.Epsilon)
                {
                    totalskinnedpos += Bones[bw.boneIndex3].MultiplyPoint(vert) * bw.weight3;
                }
                SkinnedVertices[i] = totalskinnedpos;
            }
        }
    }
}
