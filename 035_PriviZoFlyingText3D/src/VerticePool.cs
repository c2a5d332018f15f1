/*
 * Caches copies of generated glyph vertex arrays in one static dictionary keyed by character. Each
 * character can hold several variants, told apart by font, depth, scale, edge, outline width,
 * word-art glyph type and bold setting. Add stores a cloned array only when no matching variant
 * exists yet, and Get returns the first variant whose settings match. Every caller shares the
 * dictionary, and it has no locking.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.FlyingText3D
{
    internal class VerticePool
    {
        private static Dictionary<char, List<VerticeInfo>> _verticePool = new Dictionary<char, List<VerticeInfo>>();

        public struct VerticeInfo
        {
            public Vector3[] vertices;
            public string fontName;
            public float depth;
            public float scaleFactor;
            public bool haveEdge;
            public float outlineWidth;
            public WordArtGlyphType wordArtGlyphType;
            public bool isBold;

            /// <summary>
            /// Depth, scaleFactor and isBold come from the arguments, while font, edge, outline
            /// width and word-art type come from info. Floats are compared exactly, so scales of 1
            /// and 1.0001 are separate variants.
            /// </summary>
            public bool IsSame(float depth, float scaleFactor, bool isBold, SharpFontMeshInfo info)
            {
                return fontName == info.familyName && this.depth == depth && this.scaleFactor == scaleFactor
                    && haveEdge == info.haveEdge && outlineWidth == info.outlineWidth
                    && wordArtGlyphType == info.wordArtGlyphType && this.isBold == isBold;
            }
        }

        public static void Add(char c, SharpFontMeshInfo info)
        {
            List<VerticeInfo> list;
            if (!_verticePool.TryGetValue(c, out list))
            {
                list = new List<VerticeInfo>();
                _verticePool[c] = list;
            }
            bool isExist = false;
            for (int i = 0; i < list.Count; i++)
            {
                // Duplicates are detected with the same match rule that Get uses, so each
                // combination of settings is stored at most once per character.
                if (list[i].IsSame(info.depth, info.scaleFactor, info.isBold, info))
                {
                    isExist = true;
                    break;
                }
            }
            if (!isExist)
            {
                // Once any single character holds 15 variants, adding another one empties the
                // whole pool for every character.
                if (list.Count >= 15)
                {
                    _verticePool.Clear();
                }
                var vInfo = new VerticeInfo();
                // The array is cloned so that later changes to info.vertices don't alter the
                // cached copy; Vector3 is a struct, so the elements are copied too.
                vInfo.vertices = info.vertices.Clone() as Vector3[];
                vInfo.fontName = info.familyName;
                vInfo.depth = info.depth;
                vInfo.scaleFactor = info.scaleFactor;
                vInfo.haveEdge = info.haveEdge;
                vInfo.outlineWidth = info.outlineWidth;
                vInfo.wordArtGlyphType = info.wordArtGlyphType;
                vInfo.isBold = info.isBold;
                list.Add(vInfo);
            }
        }

        public static bool Get(char c, float depth, float scaleFactor, bool isBold, SharpFontMeshInfo info, out VerticeInfo verticeInfo)
        {
            List<VerticeInfo> list;
            if (_verticePool.TryGetValue(c, out list))
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].IsSame(depth, scaleFactor, isBold, info))
                    {
                        // The returned struct refers to the cached array itself, so a caller that
                        // edits verticeInfo.vertices changes the pool's copy.
                        verticeInfo = list[i];
                        return true;
                    }
                }
            }
            // On a miss, the out value is a default struct whose vertices array is null.
            verticeInfo = new VerticeInfo();
            return false;
        }
    }
}
