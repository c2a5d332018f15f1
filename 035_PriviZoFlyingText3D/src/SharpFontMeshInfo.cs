/*
 * Holds one glyph's metrics and its 3D mesh data. vertices is the working copy that gets drawn,
 * while baseVertices, triangles and the section start indices all read through wordMesh. SetDepth
 * writes only z: it offsets front and back vertices by half the depth in opposite directions and
 * sets the side vertices group by group. ScaleVertices writes only x and y from the base, so the
 * two can be applied in either order. The instance versions remember the last depth and factor and
 * skip repeat calls.
 */
using UnityEngine;

namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// 字形信息
    /// </summary>
    public struct SharpFontMeshInfo
    {
        /// <summary>
        /// 字体索引
        /// </summary>
        public uint glyphIndex;

        /// <summary>
        /// 字体分辨率
        /// </summary>
        public int resolution;

        /// <summary>
        /// 字体边框X的最小值（/unitsPerEM）
        /// </summary>
        public float horiXMin;

        [System.ObsoleteAttribute("Please use horiXMin replace.")]
        public float xMin { get { return horiXMin; } }

        /// <summary>
        /// 字体边框X的最大值（/unitsPerEM）
        /// </summary>
        public float horiXMax;

        [System.ObsoleteAttribute("Please use horiXMax replace.")]
        public float xMax { get { return horiXMax; } }

        /// <summary>
        /// 字体边框Y的最小值（/unitsPerEM）
        /// </summary>
        public float horiYMin;

        [System.ObsoleteAttribute("Please use horiYMin replace.")]
        public float yMin { get { return horiYMin; } }

        /// <summary>
        /// 字体边框Y的最大值（/unitsPerEM）
        /// </summary>
        public float horiYMax;

        [System.ObsoleteAttribute("Please use horiYMax replace.")]
        public float yMax { get { return horiYMax; } }

        /// <summary>
        /// 字体边框X的最小值（/unitsPerEM）
        /// </summary>
        public float vertXMin;

        /// <summary>
        /// 字体边框X的最大值（/unitsPerEM）
        /// </summary>
        public float vertXMax;

        /// <summary>
        /// 字体边框Y的最小值（/unitsPerEM）
        /// </summary>
        public float vertYMin;

        /// <summary>
        /// 字体边框Y的最大值（/unitsPerEM）
        /// </summary>
        public float vertYMax;

        /// <summary>
        /// 下个文字的x轴起始坐标
        /// </summary>
        public float advanceX;

        /// <summary>
        /// 下个文字的y轴起始坐标
        /// </summary>
        public float advanceY;

        /// <summary>
        /// 横向排列文字（横版文字）水平起始坐标
        /// </summary>
        public float horiBearingX;

        /// <summary>
        /// 横向排列文字（横版文字）垂直起始坐标
        /// </summary>
        public float horiBearingY;

        /// <summary>
        /// 竖向排列文字（竖版文字）水平起始坐标
        /// </summary>
        public float vertBearingX;

        /// <summary>
        /// 竖向排列文字（竖版文字）垂直起始坐标
        /// </summary>
        public float vertBearingY;

        /// <summary>
        /// 文字的宽度（/unitsPerEM）
        /// </summary>
        public float width;

        /// <summary>
        /// 文字的高度（/unitsPerEM）
        /// </summary>
        public float height;

        /// <summary>
        /// The last factor applied by ScaleVertices. SharpFontGlyph.SetMeshInfo sets it to -1 so
        /// the next call always rescales.
        /// </summary>
        public float scaleFactor;

        /// <summary>
        /// 文字厚度
        /// </summary>
        public float depth;

        /// <summary>
        /// 字体的文字
        /// </summary>
        public string familyName;

        /// <summary>
        /// 用于显示的顶点数组（前、后、边）
        /// </summary>
        public Vector3[] vertices;

        /// <summary>
        /// Reads and writes wordMesh.vertices, the untransformed source that SetDepth and
        /// ScaleVertices start from.
        /// </summary>
        public Vector3[] baseVertices { get { return wordMesh.vertices; } set { wordMesh.vertices = value; } }
        /// <summary>
        /// SharpFontGlyph.SetMeshInfo sets this to vertices.Length.
        /// </summary>
        public int verticeCount;

        public int[] triangles { get { return wordMesh.triangles; } set { wordMesh.triangles = value; } } 
        public WordMesh wordMesh;

        /// <summary>
        /// SharpFontGlyph.SetMeshInfo sets this to the length of wordMesh.triangles, so it counts
        /// array entries.
        /// </summary>
        public int triangleCount;

        /// <summary>
        /// 是否有边框
        /// </summary>
        public bool haveEdge;

        /// <summary>
        /// 轮廓大小
        /// </summary>
        public float outlineWidth;

        /// <summary>
        /// 加粗
        /// </summary>
        public bool isBold;

        /// <summary>
        /// Please don't use this.
        /// </summary>
        [System.ObsoleteAttribute("Please don't use this.")]
        public WordArtType wordArtType;

        /// <summary>
        /// 艺术字使用的类型
        /// </summary>
        public WordArtGlyphType wordArtGlyphType;

        public bool isText2D;
        public float size;
        public int fronVerticeStartIndex { get { return wordMesh.fronVerticeStartIndex; } }
        public int backVerticeStartIndex { get { return wordMesh.backVerticeStartIndex; } }
        public int edgeVerticeStartIndex { get { return wordMesh.edgeVerticeStartIndex; } }
        public int subMeshCount { get { return  wordMesh.subMeshCount; } }
        /// <summary>
        /// 用于显示的三角形数组（前、后、边）
        /// </summary>
        public int triangleStartIndex { get { return wordMesh.triangleStartIndex; } }

        public int wordArtTriangleStartIndex { get { return wordMesh.wordArtTriangleStartIndex; } }
        public int edgeTriangleStartIndex { get { return wordMesh.edgeTriangleStartIndex; } }

        /// <summary>
        /// SetDepth treats the edge section as also holding outline vertex groups when this is
        /// true.
        /// </summary>
        public bool embold { get { return outlineWidth > 0; } }

        /// <summary>
        /// Clamps negative depth to 0. Depth starts at 0 in a new struct, so SetDepth(0) right
        /// after SetMeshInfo returns early and the z values stay as copied from the base.
        /// </summary>
        public void SetDepth(float depth)
        {
            if (depth < 0)
            {
                depth = 0;
            }
            if (this.depth == depth) return;
            this.depth = depth;
            SetDepth(depth, vertices, this.baseVertices, this.wordMesh, this.haveEdge, this.embold);
        }

        /// <summary>
        /// Skips the work when the factor equals the last one applied.
        /// </summary>
        public void ScaleVertices(float scaleFactor)
        {
            if (this.scaleFactor == scaleFactor)
                return;
            this.scaleFactor = scaleFactor;
            ScaleVertices(scaleFactor, this.vertices, this.baseVertices);
        }
        /// <summary>
        /// 设置厚度，设置顶点的z值
        /// </summary>
        /// <param name="depth"></param>
        /// <param name="vertices"></param>
        /// <param name="baseVertices"></param>
        /// <param name="wordMesh"></param>
        /// <param name="haveEdge"></param>
        /// <param name="embold"></param>
        public static void SetDepth(float depth, Vector3[] vertices, Vector3[] baseVertices, WordMesh wordMesh, bool haveEdge, bool embold)
        {
            if (depth < 0)
            {
                depth = 0;
            }
            // With depth 2, depthhalf is -1 and depthFront is +1, so front vertices get base z - 1
            // and back vertices get base z + 1.
            float depthhalf = -depth*0.5f;
            float depthFront = -depthhalf;
            float depthUnderline = depthhalf;
            float depthBackUndering = depthFront;
            int movedCount = 0;
            
            for (int i = 0; i < vertices.Length;)
            {
                // Vertices are laid out as front from 0 to backVerticeStartIndex, back up to
                // edgeVerticeStartIndex, then edge groups to the end.
                if (i < wordMesh.backVerticeStartIndex) // 前
                {
                    vertices[i].z = baseVertices[i].z + depthhalf;
                    ++i;
                }
                else if (i < wordMesh.edgeVerticeStartIndex)
                {
                    vertices[i].z = baseVertices[i].z + depthFront;
                    ++i;
                }
                else // 横轮廓
                {
                    // Each edge group holds 6 vertices when haveEdge is set, plus 12 more when
                    // embold is set. All of them are offset from the z of the group's first base
                    // vertex, and the edge section must hold whole groups or the indices run past
                    // the array.
                    movedCount = 0;
                    {
                        // In the side quad, offsets 0, 2 and 5 go to the front plane and offsets
                        // 1, 3 and 4 go to the back plane.
                        if (haveEdge)
                        {
                            vertices[i].z = baseVertices[i].z + depthhalf;
                            vertices[i + 1].z = baseVertices[i].z + depthFront;
                            vertices[i + 2].z = baseVertices[i].z + depthhalf;
                            vertices[i + 3].z = baseVertices[i].z + depthFront;
                            vertices[i + 4].z = baseVertices[i].z + depthFront;
                            vertices[i + 5].z = baseVertices[i].z + depthhalf;
                            movedCount += 6;
                        }
                        if (embold)
                        {
                            // Outline vertices follow the side ones: the first six sit at the back
                            // plane (+depth/2), the next six at the front plane (-depth/2).
                            int outlineStart = i + movedCount;
                            vertices[outlineStart].z = baseVertices[i].z + depthBackUndering;
                            vertices[outlineStart + 1].z = baseVertices[i].z + depthBackUndering;
                            vertices[outlineStart + 2].z = baseVertices[i].z + depthBackUndering;
                            vertices[outlineStart + 3].z = baseVertices[i].z + depthBackUndering;
                            vertices[outlineStart + 4].z = baseVertices[i].z + depthBackUndering;
                            vertices[outlineStart + 5].z = baseVertices[i].z + depthBackUndering;
                            vertices[outlineStart + 6].z = baseVertices[i].z + depthUnderline;
                            vertices[outlineStart + 7].z = baseVertices[i].z + depthUnderline;
                            vertices[outlineStart + 8].z = baseVertices[i].z + depthUnderline;
                            vertices[outlineStart + 9].z = baseVertices[i].z + depthUnderline;
                            vertices[outlineStart + 10].z = baseVertices[i].z + depthUnderline;
                            vertices[outlineStart + 11].z = baseVertices[i].z + depthUnderline;
                            movedCount +=12;
                        }
                    } 
                    i += movedCount;
                }
            }
        }
        /// <summary>
        /// 设置大小，大小顶点的X和Y
        /// </summary>
        /// <param name="scaleFactor"></param>
        /// <param name="vertices"></param>
        /// <param name="baseVertices"></param>
        public static void ScaleVertices(float scaleFactor, Vector3[] vertices, Vector3[] baseVertices)
        {
            // Loops over baseVertices, so vertices must be at least that long. z is left as it is
            // for SetDepth.
            for (int i = 0; i < baseVertices.Length; ++i)
            {
                vertices[i].x = baseVertices[i].x * scaleFactor;
                vertices[i].y = baseVertices[i].y * scaleFactor;
            }
        }
    }
}
