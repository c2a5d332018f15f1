/*
 * Builds the plain glyph mesh with no extra rings: the front triangulation, a back copy from the
 * same vertices with reversed winding, and optional edge and tangent strips along the input
 * outline. Vertices are stacked as front, back, then strips, and triangles in the same order. The
 * strip block's start goes out as edgeTriangleStartIndex, with subMeshCount 2 and
 * wordArtTriangleStartIndex set to -1.
 */
using System.Collections.Generic;
using UnityEngine;
namespace PriviZo.FlyingText3D
{
    internal sealed class WordArtNoneEffect : WordArtBase
    {
        public override WordMesh CreateEffect(bool haveEdge,float outlineWidth, int contoursCount, int[] outlineContours, Triangulation.Mesh meshFront,
            Vector3[] originalVertices, WordArtGlyphType styleType)
        {
            // The back face copies the front's vertex and index lists into new lists, so reversing
            // and shifting them below leaves meshFront's lists unchanged.
            var meshBack = new Triangulation.Mesh();
            meshBack.Vertices = new List<Triangulation.Vertex>(meshFront.Vertices);
            meshBack.Edges = new List<int>(meshFront.Edges);
            // Reversing the flat index list turns each triple (a, b, c) into (c, b, a), so the
            // back triangles wind opposite to the front.
            meshBack.Edges.Reverse();

            var haveTanEffect = outlineWidth > 0;

            // Strips here are cut from the raw input points, not from a pre-enlarged outline.
            var editVerticesCount = originalVertices.Length - 1;
            var tangentVertices = new List<Vector3>((haveEdge ? (editVerticesCount - contoursCount) * 6 : 0) + (haveTanEffect ? (editVerticesCount - contoursCount) * 6 * 2 : 0));

            if (haveEdge || haveTanEffect)
            {
                var outlineVertices = new Vector3[originalVertices.Length];
                var outlineIdx = 0;
                var outlineIdxLength = outlineContours[outlineIdx];
                if (haveTanEffect)
                {
                    // With the tangent effect, the strip spans from the input points out to this
                    // ring at outlineWidth. Otherwise the edge strip lies on the input points
                    // themselves.
                    outlineVertices = EnlargeOutline.Enlarge(originalVertices, outlineContours, outlineWidth);//计算出外面的坐标
                }
                else
                {
                    outlineVertices = originalVertices;
                }

                outlineIdx = 0;
                outlineIdxLength = outlineContours[outlineIdx];
                for (int i = 0; i < editVerticesCount; i++)
                {
                    // When i hits an entry of outlineContours, the segment i→i+1 is skipped so no
                    // strip crosses between contours. Running out of entries ends the loop.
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
                    if (haveEdge)
                    {
                        tangentVertices.Add(outlineVertices[i]);
                        tangentVertices.Add(outlineVertices[i]);
                        tangentVertices.Add(outlineVertices[i + 1]);

                        tangentVertices.Add(outlineVertices[i]);
                        tangentVertices.Add(outlineVertices[i + 1]);
                        tangentVertices.Add(outlineVertices[i + 1]);
                    }
                    // The first pair covers the quad between input and outer points i and i+1. The
                    // second pair repeats it with the opposite winding, so it faces both ways.
                    if (haveTanEffect)
                    {
                        tangentVertices.Add(outlineVertices[i]);
                        tangentVertices.Add(originalVertices[i]);//原始顶点
                        tangentVertices.Add(originalVertices[i + 1]);

                        tangentVertices.Add(outlineVertices[i]);
                        tangentVertices.Add(originalVertices[i + 1]);
                        tangentVertices.Add(outlineVertices[i + 1]);

                        tangentVertices.Add(originalVertices[i]);
                        tangentVertices.Add(outlineVertices[i]);
                        tangentVertices.Add(outlineVertices[i + 1]);

                        tangentVertices.Add(originalVertices[i]);
                        tangentVertices.Add(outlineVertices[i + 1]);
                        tangentVertices.Add(originalVertices[i + 1]);
                    }
                }
            }

            #region Set GlyphStyle Data
            var vertices1 = new Vector3[meshFront.Vertices.Count + meshBack.Vertices.Count + tangentVertices.Count];

            for (int i = 0; i < meshFront.Vertices.Count; i++)
            {
                vertices1[i] = VertexToVector3(meshFront.Vertices[i]);
                // Both halves are filled in one pass because the back list was copied from the
                // front and has the same count. Back points are built from the same vertices as
                // the front ones.
                vertices1[meshFront.Vertices.Count + i] = VertexToVector3(meshBack.Vertices[i]);  //反面顶点
            }

            tangentVertices.CopyTo(vertices1, meshFront.Vertices.Count + meshBack.Vertices.Count);

            // Going past the 16-bit index range only logs an error, and the mesh is still
            // returned.
            if (!(vertices1.Length < 65536))
            {
                Log.LogError("Set Char Glyph Data: resolution is too high.");
            }

            var overallTangentTriangles = new int[tangentVertices.Count];
            if (haveEdge || haveTanEffect)//发光或者外描边
            {
                var attachAnotherTriangle = meshFront.Vertices.Count + meshBack.Vertices.Count;

                // Each strip vertex is used once and in order, so every triple is its own
                // triangle. With neither flag set, the array is empty.
                for (int i = 0; i < overallTangentTriangles.Length; i += 3)
                {
                    overallTangentTriangles[i] = attachAnotherTriangle + i;
                    overallTangentTriangles[i + 1] = attachAnotherTriangle + i + 1;
                    overallTangentTriangles[i + 2] = attachAnotherTriangle + i + 2;
                }
            }
            var triangles1 = new int[meshFront.Edges.Count + meshBack.Edges.Count + overallTangentTriangles.Length];
            meshFront.Edges.CopyTo(triangles1, 0);

            for (int i = 0; i < meshBack.Edges.Count; i++)
            {
                // Shifts the back indices past the front vertices so they address the back copy.
                // Only meshBack's own list is changed.
                meshBack.Edges[i] += meshFront.Vertices.Count; // 反面三角索引
            }
            meshBack.Edges.CopyTo(triangles1, meshFront.Edges.Count);
            overallTangentTriangles.CopyTo(triangles1, meshFront.Edges.Count + meshBack.Edges.Count);
            #endregion

            // Front and back faces start at index 0 and the strips at edgeTriangleStartIndex,
            // while wordArtTriangleStartIndex is -1 here.
            return new WordMesh()
            {
                vertices = vertices1,
                triangles = triangles1,
                fronVerticeStartIndex = 0,
                backVerticeStartIndex = meshFront.Vertices.Count,
                edgeVerticeStartIndex = meshFront.Vertices.Count + meshBack.Vertices.Count,
                subMeshCount = 2,
                triangleStartIndex = 0,
                wordArtTriangleStartIndex = -1,
                edgeTriangleStartIndex = meshFront.Edges.Count + meshBack.Edges.Count
            };
        }
    }
}
