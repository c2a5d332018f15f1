/*
 * Turns a triangulated glyph front into a WordMesh through an effect object.
 * WordArtEffect.GetMeshInfo picks WordArtNoneEffect for WordArtGlyphType.None and
 * WordArtStyleCommon for every other type, then calls its CreateEffect. WordArtBase declares that
 * call and gives subclasses in-place helpers for vertex depth and triangle indices.
 */
using PriviZo.FlyingText3D.Triangulation;
using UnityEngine;

namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// 艺术字效果基类
    /// </summary>
    internal abstract class WordArtBase
    {
        /// <summary>
        /// Implementations receive the front mesh, its vertices already converted to Vector3, and
        /// the inclusive contour end indices.
        /// </summary>
        public abstract WordMesh CreateEffect(bool haveEdge, float outlineWidth,
            int contoursCount,
            int[] outlineContours,
            PriviZo.FlyingText3D.Triangulation.Mesh meshFront, Vector3[] originalVertices, WordArtGlyphType styleType);

        protected Vector3 VertexToVector3(PriviZo.FlyingText3D.Triangulation.Vertex vertex)
        {
            return new Vector3((float)vertex.x, (float)vertex.y, (float)vertex.z);
        }

        /// <summary>
        /// 把所有坐标点的z轴改成同一个值
        /// 用于区分基础文字效果（1对多个点）
        /// 优点：简单，效率高
        /// 缺点：不够灵活，无法控制字体部分显示
        /// </summary>
        protected void SetZPosition(Vector3[] vertices, float zOffset)
        {
            for (int i = 0; i < vertices.Length; i++)
            {
                vertices[i].z = zOffset;
            }
        }

        /// <summary>
        /// Shifts every index by offset in place, as needed when these triangles follow offset
        /// vertices from another array. Indices {0,1,2} with offset 8 become {8,9,10}.
        /// </summary>
        protected void Offset(int[] triangles, int offset)
        {
            for (int i = 0; i < triangles.Length; i++)
            {
                triangles[i] += offset;
            }
        }

        /// <summary>
        /// 倒转z轴
        /// </summary>
        protected void ReverseZPosition(Vector3[] vertices)
        {
            // Mirrors depth in place: z 0.5 becomes -0.5, and z 0 stays 0.
            for (int i = 0; i < vertices.Length; i++)
            {
                vertices[i].z = -vertices[i].z;
            }
        }
    }

    internal class WordArtEffect
    {
        /// <summary>
        /// 创建对象，获取数据
        /// </summary>
        /// <param name="contoursCount">一共几个轮廓，有几个闭包</param>
        /// <param name="outlineContours">每个轮廓最后一个顶点在 vertices 中的下标</param>
        public static WordMesh GetMeshInfo(WordArtGlyphType glyphType, bool haveEdge, float outlineWidth, int contoursCount, int[] outlineContours, PriviZo.FlyingText3D.Triangulation.Mesh meshFront, Vector3[] originalVertices)
        {
            WordArtBase wordArtBase = null;
            if (glyphType == WordArtGlyphType.None)
            {
                wordArtBase = new WordArtNoneEffect();
            }
            else
            {
                wordArtBase = new WordArtStyleCommon();
            }
            return wordArtBase.CreateEffect(haveEdge, outlineWidth, contoursCount, outlineContours, meshFront, originalVertices, glyphType);
        }
    }
}
