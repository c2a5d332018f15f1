// The 3D text engine's own shared word-art builder (its missing file, written from its callers): the plain glyph with
// one enlarged face added for each word-art layer the style config gives its glyph type.
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.FlyingText3D
{
    internal class WordArtStyleCommon : WordArtBase
    {
        public override WordMesh CreateEffect(bool haveEdge, float outlineWidth, int contoursCount, int[] outlineContours,
            Triangulation.Mesh meshFront, Vector3[] originalVertices, WordArtGlyphType styleType)
        {
            // The plain glyph is built first. It is returned unchanged when the style adds no
            // layer.
            WordMesh plain = new WordArtNoneEffect().CreateEffect(haveEdge, outlineWidth, contoursCount, outlineContours, meshFront, originalVertices, styleType);
            // With no style config, or no entry for this glyph type, no layers are added.
            WordArtGlyph glyph = Text3DSetting.WordArtStyleJson == null ? null : Text3DSetting.WordArtStyleJson.Get(styleType);
            var layerVertices = new List<Vector3>();
            var layerTriangles = new List<int>();
            if (glyph != null)
            {
                foreach (WordArtGlyphInfo info in glyph.wordArtInfo)
                {
                    // Only entries flagged isWordArtMesh add a face.
                    if (!info.isWordArtMesh)
                    {
                        continue;
                    }
                    // An enlarge value of 0 uses a copy of the points. Vector3 is a struct, so
                    // SetZPosition then moves the copy and never the caller's originalVertices.
                    Vector3[] face = info.enlargeValue == 0 ? (Vector3[])originalVertices.Clone() : EnlargeOutline.Enlarge(originalVertices, outlineContours, info.enlargeValue);
                    SetZPosition(face, info.zOffset);
                    // Each layer reuses the front face's triangle indices, shifted past the
                    // vertices already collected. If the first layer has 40 points, the second
                    // layer's indices start at 40.
                    int[] triangles = meshFront.Edges.ToArray();
                    Offset(triangles, layerVertices.Count);
                    layerVertices.AddRange(face);
                    layerTriangles.AddRange(triangles);
                }
            }
            // The style gave no layer with triangles, so there is nothing to combine.
            if (layerTriangles.Count == 0)
            {
                return plain;
            }

            // The layers first, then the plain glyph: layers, faces and edges are the three submeshes.
            int shift = layerVertices.Count;
            var vertices = new Vector3[shift + plain.vertices.Length];
            layerVertices.CopyTo(vertices, 0);
            plain.vertices.CopyTo(vertices, shift);
            // The copy keeps plain.triangles unchanged when the indices are shifted.
            int[] plainTriangles = (int[])plain.triangles.Clone();
            Offset(plainTriangles, shift);
            var allTriangles = new int[layerTriangles.Count + plainTriangles.Length];
            layerTriangles.CopyTo(allTriangles, 0);
            plainTriangles.CopyTo(allTriangles, layerTriangles.Count);
            // Every start index from the plain glyph is moved by shift, because its vertices now
            // follow the layers. Layer triangles start at 0, and the plain triangles follow from
            // layerTriangles.Count.
            return new WordMesh()
            {
                vertices = vertices,
                triangles = allTriangles,
                fronVerticeStartIndex = shift + plain.fronVerticeStartIndex,
                backVerticeStartIndex = shift + plain.backVerticeStartIndex,
                edgeVerticeStartIndex = shift + plain.edgeVerticeStartIndex,
                subMeshCount = 3,
                triangleStartIndex = 0,
                wordArtTriangleStartIndex = layerTriangles.Count,
                edgeTriangleStartIndex = layerTriangles.Count + plain.edgeTriangleStartIndex
            };
        }
    }
}
