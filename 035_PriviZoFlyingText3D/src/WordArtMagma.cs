/*
 * Builds a glyph's word-art mesh from its outline points. Enlarge pushes the points out into a
 * ring at 0.025, and six more rings at smaller Enlarge offsets are stacked after it in one array.
 * Triangle bands join each neighbouring pair of rings, and the front-cap triangulation closes the
 * last ring. The whole stack is then copied with ReverseZPosition for the back, and optional edge
 * and tangent strips are appended. Triangles come out in three blocks: word-art bands, edge bands
 * with the cap, and strips. The start index of each block is passed on in the returned WordMesh.
 */
using SharpFont;
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.FlyingText3D
{
    // 上下平行，然后边上加上半圆。结构如下：
    //
    //      /￣￣￣￣\
    //      |         |
    //      |         |
    //     /          \
    //     |          |
    //     |          |
    //    /            \
    //   /              \
    //   ＼              /
    //    ＼            /
    //     |          |
    //     |          |
    //     \          /
    //      |         |
    //      |         |
    //      \        /
    //       ｜      ｜
    //       ＼      /
    //        ＼￣／
    // 
    //
    internal class WordArtMagma : WordArtBase
    {
        /// <summary>
        /// Vertex layout is [outline, edge1 … edge6], which is 7n points with n =
        /// edge1Vertices.Length. The same 7n points with ReverseZPosition applied follow, then the
        /// strip vertices. outlineContours must hold at least one entry, because GetFirstTriangles
        /// reads its first element even when no strip is requested.
        /// </summary>
        public override WordMesh CreateEffect(bool haveEdge, float outlineWidth, int contoursCount,int[] outlineContours,
            Triangulation.Mesh meshFront,
            Vector3[] originalVertices, WordArtGlyphType styleType)
        {
            float offset = 0.025f;
            var outline = EnlargeOutline.Enlarge(originalVertices, outlineContours, offset);
            // Any positive outlineWidth turns on the tangent strip. Zero or a negative value
            // leaves only the optional edge strip.
            var haveTanEffect = outlineWidth > 0;

            var editVerticesCount = outline.Length - 1;
            // This is only a starting capacity, and Add grows the list if the estimate is short.
            var edgeVertices = new List<Vector3>((haveEdge ? (editVerticesCount - contoursCount) * 6 : 0) + (haveTanEffect ? (editVerticesCount - contoursCount) * 6 * 2 : 0));

            #region Tangent edge
            if (haveEdge || haveTanEffect)
            {
                var fullOutline = new Vector3[outline.Length];
                int outlineIdx = 0;
                int outlineIdxLength = outlineContours[outlineIdx];
                if (haveTanEffect)
                {
                    // With the tangent effect, the outer ring sits outlineWidth beyond the 0.025
                    // outline, and the strips fill the gap between the two. Otherwise the edge
                    // strip runs along the 0.025 outline itself.
                    fullOutline = EnlargeOutline.Enlarge(originalVertices, outlineContours, offset + outlineWidth);
                }
                else
                {
                    fullOutline = outline;
                }

                outlineIdx = 0;
                outlineIdxLength = outlineContours[outlineIdx];
                for (int i = 0; i < editVerticesCount; i++)
                {
                    // Entries of outlineContours are compared with the running index i, so they
                    // act as boundary indices. At a boundary, the segment to the next point is
                    // skipped, so no strip bridges two contours. Example: {4, 9} with 10 points
                    // gives segments 0→1 … 3→4 and 5→6 … 8→9.
                    if (i == outlineIdxLength)
                    {
                        outlineIdx++;
                        if (outlineIdx < outlineContours.Length)
                        {
                            outlineIdxLength = outlineContours[outlineIdx];
                        }
                        else
                        {
                            break;
                        }

                        continue;
                    }
                    // Adds two triangles per segment, each built from the segment's two end points
                    // with one of them repeated.
                    if (haveEdge)
                    {
                        edgeVertices.Add(fullOutline[i]);
                        edgeVertices.Add(fullOutline[i]);
                        edgeVertices.Add(fullOutline[i + 1]);

                        edgeVertices.Add(fullOutline[i]);
                        edgeVertices.Add(fullOutline[i + 1]);
                        edgeVertices.Add(fullOutline[i + 1]);
                    }
                    // Adds four triangles per segment. The first two cover the quad between
                    // outline and fullOutline points i and i+1, and the last two cover the same
                    // quad with the opposite winding, so it faces both ways.
                    if (haveTanEffect)
                    {
                        edgeVertices.Add(fullOutline[i]);
                        edgeVertices.Add(outline[i]);
                        edgeVertices.Add(outline[i + 1]);

                        edgeVertices.Add(fullOutline[i]);
                        edgeVertices.Add(outline[i + 1]);

                        edgeVertices.Add(fullOutline[i + 1]);

                        edgeVertices.Add(outline[i]);
                        edgeVertices.Add(fullOutline[i]);
                        edgeVertices.Add(fullOutline[i + 1]);

                        edgeVertices.Add(outline[i]);
                        edgeVertices.Add(fullOutline[i + 1]);
                        edgeVertices.Add(outline[i + 1]);
                    }

                }
            }
            #endregion

            // Consecutive rings alternately share an Enlarge offset (edge1/edge2, edge3/edge4) or
            // a SetZPosition value (edge2/edge3, edge4/edge5). The profile therefore steps from
            // 0.02 to 0.016 to 0.008 and ends at edge6, an unenlarged copy of the input points.
            float edgeOffset1 = 0.02f;
            float edgeOffset2 = 0.016f;
            float edgeOffset3 = 0.008f;

            var edge1Vertices = EnlargeOutline.Enlarge(originalVertices, outlineContours, edgeOffset1);
            var edge2Vertices = new Vector3[edge1Vertices.Length];
            edge1Vertices.CopyTo(edge2Vertices, 0);

            var edge3Vertices = EnlargeOutline.Enlarge(originalVertices, outlineContours, edgeOffset2);
            var edge4Vertices = new Vector3[edge3Vertices.Length];
            edge3Vertices.CopyTo(edge4Vertices, 0);

            var edge5Vertices = EnlargeOutline.Enlarge(originalVertices, outlineContours, edgeOffset3);
            var edge6Vertices = new Vector3[originalVertices.Length];
            originalVertices.CopyTo(edge6Vertices, 0);


            // This rebinds only the local parameter. From here on it holds the 0.025 outline,
            // which becomes ring 0 of the stacked array.
            originalVertices = outline;

            SetZPosition(edge2Vertices, -0.01f * Text3DSetting.WordArtModelPaddingScale);
            SetZPosition(edge3Vertices, -0.01f * Text3DSetting.WordArtModelPaddingScale);
            SetZPosition(edge4Vertices, -0.07f * Text3DSetting.WordArtModelPaddingScale);
            SetZPosition(edge5Vertices, -0.07f * Text3DSetting.WordArtModelPaddingScale);
            SetZPosition(edge6Vertices, -0.13f * Text3DSetting.WordArtModelPaddingScale);

            int vertexCount = originalVertices.Length;
            // Ring k (k = 0 for the outline, 1–6 for edge1–edge6) starts at k·n. Every later
            // offset uses edge1Vertices.Length as n, so all rings, including the outline and
            // edge6, must have that same length.
            System.Array.Resize(ref originalVertices, originalVertices.Length + edge1Vertices.Length + edge2Vertices.Length + edge3Vertices.Length + edge4Vertices.Length + edge5Vertices.Length + edge6Vertices.Length);

            edge1Vertices.CopyTo(originalVertices, vertexCount);
            vertexCount += edge1Vertices.Length;
            edge2Vertices.CopyTo(originalVertices, vertexCount);
            vertexCount += edge2Vertices.Length;
            edge3Vertices.CopyTo(originalVertices, vertexCount);
            vertexCount += edge3Vertices.Length;
            edge4Vertices.CopyTo(originalVertices, vertexCount);
            vertexCount += edge4Vertices.Length;
            edge5Vertices.CopyTo(originalVertices, vertexCount);
            vertexCount += edge5Vertices.Length;
            edge6Vertices.CopyTo(originalVertices, vertexCount);

            int edgeVerticesCount = edge1Vertices.Length;

            // This is the band between ring 0 and ring 1. Each copy below is shifted by k·n to
            // join ring k to ring k+1. Array.Reverse on the flat index list turns each triple (a,
            // b, c) into (c, b, a), which flips its winding; only edge1Triangles keeps the
            // unreversed winding.
            var edge1Triangles = GetFirstTriangles(originalVertices, edgeVerticesCount, outlineContours);
            var edge2Triangles = new int[edge1Triangles.Length];
            edge1Triangles.CopyTo(edge2Triangles, 0);
            Offset(edge2Triangles, edgeVerticesCount);
            System.Array.Reverse(edge2Triangles);
            var edge3Triangles = new int[edge1Triangles.Length];
            edge1Triangles.CopyTo(edge3Triangles, 0);
            Offset(edge3Triangles, edgeVerticesCount * 2);
            System.Array.Reverse(edge3Triangles);
            var edge4Triangles = new int[edge1Triangles.Length];
            edge1Triangles.CopyTo(edge4Triangles, 0);
            Offset(edge4Triangles, edgeVerticesCount * 3);
            System.Array.Reverse(edge4Triangles);
            var edge5Triangles = new int[edge1Triangles.Length];
            edge1Triangles.CopyTo(edge5Triangles, 0);
            Offset(edge5Triangles, edgeVerticesCount * 4);
            System.Array.Reverse(edge5Triangles);
            var edge6Triangles = new int[edge1Triangles.Length];
            edge1Triangles.CopyTo(edge6Triangles, 0);
            Offset(edge6Triangles, edgeVerticesCount * 5);
            System.Array.Reverse(edge6Triangles);

            // The front cap's triangle indices, shifted by 6n, land on edge6, the copy of the
            // input points. They are reversed so the cap winds opposite to meshFront.
            var overallEdgeTriangles = meshFront.Edges.ToArray();
            Offset(overallEdgeTriangles, edgeVerticesCount * 6);
            System.Array.Reverse(overallEdgeTriangles);

            int threeDLength = edge1Triangles.Length;

            // The word-art block gets bands 0→1, 3→4 and 4→5. The edge block gets bands 1→2, 2→3
            // and 5→6, plus the cap.
            int[] wordArtTri = new int[threeDLength * 3];
            edge1Triangles.CopyTo(wordArtTri, 0);
            edge4Triangles.CopyTo(wordArtTri, threeDLength);
            edge5Triangles.CopyTo(wordArtTri, threeDLength * 2);

            int[] edgeTri = new int[threeDLength * 3 + overallEdgeTriangles.Length];
            edge2Triangles.CopyTo(edgeTri, 0);
            edge3Triangles.CopyTo(edgeTri, threeDLength);
            edge6Triangles.CopyTo(edgeTri, threeDLength * 2);
            overallEdgeTriangles.CopyTo(edgeTri, threeDLength * 3);

            var vertexArray1 = new Vector3[originalVertices.Length];
            originalVertices.CopyTo(vertexArray1, 0);

            // This mirrored copy of all 7n points is the back half. Its triangles are the front
            // ones shifted by 7n and reversed further down.
            ReverseZPosition(vertexArray1);

            var finalVertices = new Vector3[originalVertices.Length + vertexArray1.Length + edgeVertices.Count];

            originalVertices.CopyTo(finalVertices, 0);
            vertexArray1.CopyTo(finalVertices, originalVertices.Length);
            edgeVertices.CopyTo(finalVertices, originalVertices.Length + vertexArray1.Length);

            // The limit is the 16-bit index range (0–65535). Going past it only logs an error, and
            // the mesh is still built and returned.
            if (!(finalVertices.Length < 65536))
            {
                Log.LogError("Set Char Glyph Data: resolution is too high.");
            }

            // Strip vertices are never shared: each triple of them is its own triangle, numbered
            // in order after the two 7n-point halves. With neither flag set, the list is empty and
            // this array has length 0.
            var overallTangentTriangles = new int[edgeVertices.Count];
            if (haveEdge || haveTanEffect)//发光或者外描边
            {
                var attachAnotherTriangle = originalVertices.Length + vertexArray1.Length;
                for (int i = 0; i < overallTangentTriangles.Length; i++)
                {
                    overallTangentTriangles[i] = attachAnotherTriangle + i;
                }
            }

            var vertexArray2 = new int[wordArtTri.Length];
            wordArtTri.CopyTo(vertexArray2, 0);
            Offset(vertexArray2, originalVertices.Length);
            // Reversing flips the winding for the mirrored half, so its faces point the other way
            // from the front ones.
            System.Array.Reverse(vertexArray2);
            var vertexArray3 = new int[edgeTri.Length];
            edgeTri.CopyTo(vertexArray3, 0);
            Offset(vertexArray3, originalVertices.Length);
            System.Array.Reverse(vertexArray3);

            int triangleCount = wordArtTri.Length;

            System.Array.Resize(ref wordArtTri, wordArtTri.Length + vertexArray2.Length);
            vertexArray2.CopyTo(wordArtTri, triangleCount);

            int tangentCount = edgeTri.Length;

            System.Array.Resize(ref edgeTri, edgeTri.Length + vertexArray3.Length);
            vertexArray3.CopyTo(edgeTri, tangentCount);

            // Final order is word-art triangles (front, then mirrored), edge triangles (front,
            // then mirrored), then strip triangles.
            var finalTriangles = new int[wordArtTri.Length + edgeTri.Length + overallTangentTriangles.Length];
            wordArtTri.CopyTo(finalTriangles, 0);
            edgeTri.CopyTo(finalTriangles, wordArtTri.Length);
            overallTangentTriangles.CopyTo(finalTriangles, wordArtTri.Length + edgeTri.Length);

            // Each start index marks where a block begins: triangleStartIndex the word-art block,
            // wordArtTriangleStartIndex the edge block, and edgeTriangleStartIndex the strip
            // block.
            return new WordMesh()
            {
                vertices = finalVertices,
                triangles = finalTriangles,
                fronVerticeStartIndex = 0,
                backVerticeStartIndex = originalVertices.Length,
                edgeVerticeStartIndex = originalVertices.Length + vertexArray1.Length,
                subMeshCount = 3,
                triangleStartIndex = 0,
                wordArtTriangleStartIndex = wordArtTri.Length,
                edgeTriangleStartIndex = wordArtTri.Length + edgeTri.Length
            };
        }

        /// <summary>
        /// 获取前面的网格面，就是将前面的网格当作新网格的面
        /// </summary>
        /// <param name="vertices">新网格顶点</param>
        /// <param name="verticeCount">原始网格顶点数量</param>
        /// <param name="outlineContours">原始网格轮廓分组</param>
        /// <returns></returns>
        public static int[] GetFirstTriangles(Vector3[] vertices, int verticeCount,int[] outlineContours)
        {
            var triangles = new List<int>();

            // Uses the same boundary rule as the strip loop. With {4, 9} and verticeCount 10, it
            // joins points 0–3 and 5–8 and stops at i = 9 when the entries run out. An empty
            // outlineContours throws on the first read.
            var contoursIdx = 0;
            var contoursLength = outlineContours[contoursIdx];
            for (int i = 0; i < verticeCount; i++)
            {
                // Ends the walk once the current boundary lies behind i, as when a later entry is
                // not larger than the one before it.
                if (i > contoursLength)
                {
                    break;
                }
                if (i == contoursLength)
                {
                    contoursIdx++;
                    if (contoursIdx < outlineContours.Length)
                    {
                        contoursLength = outlineContours[contoursIdx];
                    }
                    else
                    {
                        break;
                    }
                    continue;
                }
                AddTriangles(verticeCount, triangles, i);
                
            }

            return triangles.ToArray();
        }

        /// <summary>
        /// Joins points i and i+1 of one ring to the same points of the ring verticeCount further
        /// on. Example: verticeCount 10 and i 2 give triangles (12, 2, 3) and (12, 3, 13).
        /// </summary>
        private static void AddTriangles(int verticeCount, List<int> triangles, int i)
        {
            triangles.Add(i + verticeCount);
            triangles.Add(i);
            triangles.Add(i + 1);
            triangles.Add(i + verticeCount);
            triangles.Add(i + 1);
            triangles.Add(i + verticeCount + 1);
        }
    }
}
