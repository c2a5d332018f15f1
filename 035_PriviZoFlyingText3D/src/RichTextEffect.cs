/*
 * Reshapes glyph meshes for rich-text styling: bold pushes outline vertices outward along in-plane
 * normals, italic shears vertices by their normalised position in the glyph box, and the up/down
 * helpers shift superscript and subscript glyphs. Underline, strikethrough and caret bars become
 * boxes or flat quads, and shadows become offset, translucent glyph geometry. Overloads taking an
 * UnderStrikelineWordInfo append geometry to its mesh and recalculate bounds and normals. Most
 * others edit a caller's vertex array, often from vertStartIndex, or return arrays through out
 * parameters. Flat bars for 3D text go through SetModelHaveWordArtEffectAndOutline, which splits
 * their triangles into fill, word-art and edge ranges.
 */
using PriviZo.FlyingText3D.Triangulation;
using SharpFont;
using System.Collections.Generic;
using UnityEngine;
using Mesh = UnityEngine.Mesh;

namespace PriviZo.FlyingText3D
{
	/// <summary>
	/// Holds only constants and static methods, so it keeps no state between calls; each method
	/// works on the mesh, arrays or word info passed to it.
	/// </summary>
	internal class RichTextEffect
    {
        /// <summary>
        /// Control font scale
        /// </summary>
        public const float subSupScale = 0.618f;

        /// <summary>
        /// Sup word offset a little font height
        /// </summary>
        [System.Obsolete("Please don't use this.")]
        public const float supOffsetPercent = 0.3f;

        /// <summary>
        /// Sub word offset a little font height.
        /// </summary>
        [System.Obsolete("Please don't use this.")]
        public const float subOffsetPercent = -0.25f;

        /// <summary>
        /// Make bold parameter
        /// </summary>
        public const float boldScale = 0.006f;
        /// <summary>
        /// Italic shear amount as a fraction of the glyph box. Italic multiplies it by
        /// rectFont.height in horizontal layouts, so a height of 40 gives a shear of 9.2, or about
        /// 5.69 after the 0.618 sup/sub factor.
        /// </summary>
        public const float italicScale = 0.23f;
        /// <summary>
        /// In the shown code this serves only as the pivot of the vertical italic shear in Italic.
        /// Subtracting it from the 0..1 position keeps the middle of the glyph in place and moves
        /// its two ends in opposite directions.
        /// </summary>
        public const float strikePosPercent = 0.5f;

        /// <summary>
        /// Applies both effects to a whole mesh in two passes over a copy of its vertices, then
        /// assigns the copy back once. It returns without change for a null mesh or when neither
        /// flag is set. Unlike Bold and Italic, the bold distance comes from textInfo's largest
        /// word width or height times boldScale. The italic position is measured against the
        /// font-wide extents from FlyingText instead of the glyph's own bounds, and it is not
        /// centred.
        /// </summary>
        [System.Obsolete("Please use Bold or Italic replace.")]
        public static void BoldAndItalic(Mesh mesh, bool bBold, bool bItalic, TextObjectInfo textInfo, WordInfo wordInfo)
        {
            if (mesh == null)
            {
                return;
            }

            if (!bBold && !bItalic)
            {
                return;
            }

            // Sup and sub words use the 0.618 factor for both distances. With maxWordHeight 50 in
            // a horizontal layout the bold push is 50 * 0.006 = 0.3, or about 0.185 for a sup
            // word.
            float subsupScale = (wordInfo.isSup || wordInfo.isSub) ? subSupScale : 1;
            // bold is X * 2
            float boldStartX = FlyingText.IsVertical(textInfo.textDirection) ? textInfo.maxWordWidth * boldScale : textInfo.maxWordHeight * boldScale;
            float italicStartX = FlyingText.IsVertical(textInfo.textDirection) ? textInfo.maxWordWidth * italicScale : textInfo.maxWordHeight * italicScale;

            // scale
            boldStartX *= subsupScale;
            italicStartX *= subsupScale;

            // bold
            Dictionary<Vector3, Vector3> vertexAdvanceNormal = new Dictionary<Vector3, Vector3>();

            // These four extents bound the italic position. InverseLerp maps a vertex between
            // fontYMin and fontYMax, or between fontXMin and fontXMax in rotated layouts, to 0..1
            // and clamps values that fall outside.
            float fontXMin = FlyingText.GetFontXMin(wordInfo.fontFamilyName, wordInfo.generateSize);
            float fontXMax = FlyingText.GetFontXMax(wordInfo.fontFamilyName, wordInfo.generateSize);

            float fontYMin = FlyingText.GetFontYMin(wordInfo.fontFamilyName, wordInfo.generateSize);
            float fontYMax = FlyingText.GetFontYMax(wordInfo.fontFamilyName, wordInfo.generateSize);

            // mesh.vertices is copied into a local array and edited there; the mesh only changes
            // when the array is assigned back at the end. Normals are read once and indexed in
            // step with the vertices, so both arrays must have the same length.
            Vector3[] vertices = new Vector3[mesh.vertices.Length];
            mesh.vertices.CopyTo(vertices, 0);

            Vector3[] normals = mesh.normals;

            Vector3 advance = Vector3.zero;
            float italicAdvance = 0;
            // With wordLineHeight 20 this is 1 + 20 * -0.25 * 0.23 = -0.15, which is added to the
            // 0..1 italic position of superscript vertices.
            float subOffset = 1 + wordInfo.wordLineHeight * subOffsetPercent * italicScale;
            for (int i = 0; i < vertices.Length; i++)
            {
                // build boldness advance
                if (bBold)
                {
                    // Only vertices whose normal has an x or y part are collected, and normals
                    // pointing purely along z contribute nothing. Vertices sharing one position
                    // accumulate into a single entry.
                    if ((normals[i].x != 0) || (normals[i].y != 0))
                    {
                        if (!vertexAdvanceNormal.ContainsKey(vertices[i]))
                        {
                            vertexAdvanceNormal[vertices[i]] = normals[i];
                        }
                        else
                        {
                            vertexAdvanceNormal[vertices[i]] += normals[i];
                        }
                        vertexAdvanceNormal[vertices[i]].Normalize();
                    }
                }
            }
            advance = Vector3.zero;
            italicAdvance = 0;
            subOffset = 1 + wordInfo.wordLineHeight * subOffsetPercent * italicScale;
            for (int i = 0; i < vertices.Length; i++)
            {
                if (bBold)
                {
                    // The lookup is by position, so a vertex skipped in the first pass still moves
                    // when another vertex at the same spot was collected; this keeps coincident
                    // points together.
                    if (vertexAdvanceNormal.ContainsKey(vertices[i]))
                    {
                        advance = vertexAdvanceNormal[vertices[i]] * boldStartX;
                        advance.z = 0;
                        // set advance
                        vertices[i] += advance;
                    }
                }
                if (bItalic)
                {
                    // Horizontal and Accumulation shift x by the vertex's height within the font's
                    // y range. Vertical and Rotate90 move y down by its x position, and Rotate270
                    // uses 1 - t and moves y up. For example, fontYMin -10, fontYMax 30 and a
                    // vertex at y 10 give t 0.5, so x grows by half of italicStartX. A direction
                    // not listed leaves the vertex unsheared.
                    switch (textInfo.textDirection)
                    {
                        case TextDirection.Horizontal:
                            italicAdvance = Mathf.InverseLerp(fontYMin, fontYMax, vertices[i].y);
                            if (wordInfo.isSup)
                            {
                                italicAdvance += subOffset;
                            }
                            vertices[i].x += italicAdvance * italicStartX;
                            break;
                        case TextDirection.Vertical:
                            italicAdvance = Mathf.InverseLerp(fontXMin, fontXMax, vertices[i].x);
                            if (wordInfo.isSup)
                            {
                                italicAdvance += subOffset;
                            }
                            vertices[i].y -= italicAdvance * italicStartX;
                            break;
                        case TextDirection.Rotate90:
                            italicAdvance = Mathf.InverseLerp(fontXMin, fontXMax, vertices[i].x);
                            if (wordInfo.isSup)
                            {
                                italicAdvance += subOffset;
                            }
                            vertices[i].y -= italicAdvance * italicStartX;
                            break;
                        case TextDirection.Rotate270:
                            italicAdvance = 1 - Mathf.InverseLerp(fontXMin, fontXMax, vertices[i].x);
                            if (wordInfo.isSup)
                            {
                                italicAdvance += subOffset;
                            }
                            vertices[i].y += italicAdvance * italicStartX;
                            break;
                        case TextDirection.Accumulation:
                            italicAdvance = Mathf.InverseLerp(fontYMin, fontYMax, vertices[i].y);
                            if (wordInfo.isSup)
                            {
                                italicAdvance += subOffset;
                            }
                            vertices[i].x += italicAdvance * italicStartX;
                            break;
                    }

                }
            }
            // This single assignment replaces only the vertex array; triangles, normals and
            // colours keep their previous values.
            mesh.vertices = vertices;
        }

        /// <summary>
        /// Build word bold effect
        /// </summary>
        public static void Bold(Vector3[] vertices, Vector3[] normals, int vertStartIndex, TextObjectInfo textInfo, WordInfo wordInfo)
        {
            // Bold pushes each collected vertex by its summed normal times generateSize *
            // boldScale. A generateSize of 100 gives 0.6 per unit of normal before the sup/sub
            // factor below.
            float wordArtScale = wordInfo.wordArtType == WordArtType.None ? 1.0f : 3.0f;
            // sup or sub
            float subsupScale = wordInfo.hasSupSub ? subSupScale : 1;

            // bold
            float boldStartX = wordInfo.generateSize * boldScale;

            // The sup/sub factor is applied here, so the example becomes 0.6 * 0.618 ≈ 0.371.
            boldStartX *= subsupScale;

            // The dictionary is keyed by exact position, so vertices at the same point, such as
            // copies with different normals, share one entry and end up moving together.
            Dictionary<Vector3, Vector3> vertexAdvanceNormal = new Dictionary<Vector3, Vector3>();

            // Only the word's slice, glyphData.verticeCount vertices from vertStartIndex, is read
            // or written, so several words can share one buffer. The caller must make sure the
            // slice lies inside both arrays.
            int totalVerticalCount = vertStartIndex + wordInfo.glyphData.verticeCount;

            Vector3 advance = Vector3.zero;

            // bold
            for (int i = vertStartIndex; i < totalVerticalCount; i++)
            {
                // build boldness advance
                if ((normals[i].x == 0) && (normals[i].y == 0))
                {
                    continue;
                }

                if (!vertexAdvanceNormal.ContainsKey(vertices[i]))
                {
                    vertexAdvanceNormal[vertices[i]] = normals[i];
                }
                else
                {
                    // The sum is not normalised, so the push length depends on how many copies
                    // share the point and how their normals agree. Unit normals (1,0,0) and
                    // (0,1,0) sum to (1,1,0), which moves the point diagonally by about 1.41 times
                    // boldStartX.
                    vertexAdvanceNormal[vertices[i]] += normals[i];
                }
            }

            advance = Vector3.zero;
            // This second pass runs only after every normal in the slice has been summed, so each
            // copy of a point gets the same final offset whatever its place in the array.
            for (int i = vertStartIndex; i < totalVerticalCount; i++)
            {
                if (vertexAdvanceNormal.ContainsKey(vertices[i]))
                {
                    advance = vertexAdvanceNormal[vertices[i]] * boldStartX;
                    // Dropping z keeps the extrusion depth unchanged, so bold only widens the
                    // outline within the text plane.
                    advance.z = 0;
                    // set advance
                    vertices[i] += advance;
                }
            }
        }

        /// <summary>
        /// Build word italic effect
        /// </summary>
        public static void Italic(Vector3[] vertices, int vertStartIndex, TextObjectInfo textInfo, WordInfo wordInfo)
        {
            // sup or sub
            float subsupScale = wordInfo.hasSupSub ? subSupScale : 1;

            // The shear amplitude follows the glyph's main axis. Horizontal, Accumulation and any
            // unlisted direction use rectFont.height, while the vertical and rotated layouts use
            // the font's x extent times scaleFactor. For example, fontXMin -5, fontXMax 35 and
            // scaleFactor 0.5 give 40 * 0.5 * 0.23 = 4.6.
            float italicStartX;
            var generateFont = FlyingText.GetGenerateFont(wordInfo.generateCharacter, wordInfo.fontFamilyName); ;
            switch (textInfo.textDirection)
            {
                case TextDirection.Horizontal:
                case TextDirection.Accumulation:
                default:
                    italicStartX = wordInfo.rectFont.height * italicScale;
                    break;
                case TextDirection.Vertical:
                case TextDirection.Rotate90:
                case TextDirection.Rotate270:
                    generateFont = FlyingText.GetGenerateFont(wordInfo.generateCharacter, wordInfo.fontFamilyName); ;
                    italicStartX = (float)(generateFont.fontXMax - generateFont.fontXMin) * wordInfo.scaleFactor * italicScale;
                    break;   
            }

        // scale
        italicStartX *= subsupScale;

            // This is the same vertex slice as in Bold; a verticeCount of zero makes both loops
            // below empty.
            int totalVerticalCount = vertStartIndex + wordInfo.glyphData.verticeCount;

            // The bounds start at the opposite extremes so the first vertex replaces them. For an
            // empty slice they keep these values, but the shear loop then does nothing.
            float left = float.MaxValue;
            float down = float.MaxValue;
            float right = float.MinValue;
            float up = float.MinValue;

            //Get word min and max vertice
            for (int i = vertStartIndex; i < totalVerticalCount; i++)
            {
                left = vertices[i].x < left ? vertices[i].x : left;
                down = vertices[i].y < down ? vertices[i].y : down;
                right = vertices[i].x > right ? vertices[i].x : right;
                up = vertices[i].y > up ? vertices[i].y : up;
            }

            float leftWidth;
            float boxHeight;

            float max;
            float min;
            // This switch builds the box in which the shear position is measured. For horizontal
            // text the top is replaced by the glyph's lowest vertex plus the font's line height,
            // so a short glyph moves less at its top than a full-height one. With line height 20,
            // a glyph spanning 0 to 10 reaches only t 0.5. The vertical directions measure min and
            // max along x starting from the glyph's left edge.
            switch (textInfo.textDirection)
            {
                case TextDirection.Horizontal:
                case TextDirection.Accumulation:
                default:
                    leftWidth = wordInfo.glyphData.advanceX * wordInfo.scaleFactor;
                    boxHeight = FlyingText.GetLineHeight(wordInfo.fontFamilyName, wordInfo.generateSize);
                    max = leftWidth + left;
                    min = left;

                    up = boxHeight + down;

                    break;
                // When IsRoateInVertical reports the glyph as rotated, vertical text swaps advance
                // and line height, so the x range uses the line height for rotated glyphs and the
                // advance otherwise.
                case TextDirection.Vertical:
                    if (FlyingText.IsRoateInVertical(wordInfo))
                    {
                        boxHeight = wordInfo.glyphData.advanceX * wordInfo.scaleFactor;
                        leftWidth = FlyingText.GetLineHeight(wordInfo.fontFamilyName, wordInfo.generateSize);
                    }
                    else
                    {
                        leftWidth = wordInfo.glyphData.advanceX * wordInfo.scaleFactor;
                        boxHeight = FlyingText.GetLineHeight(wordInfo.fontFamilyName, wordInfo.generateSize);
                    }
                    max = leftWidth + left;
                    min = left;

                    up = boxHeight + down;
                    break;
                case TextDirection.Rotate90:
                    boxHeight = wordInfo.glyphData.advanceX * wordInfo.scaleFactor;
                    leftWidth = FlyingText.GetLineHeight(wordInfo.fontFamilyName, wordInfo.generateSize);
                    max = leftWidth + left;
                    min = left;

                    up = boxHeight + down;
                    break;
                // Rotate270 anchors the range at the glyph's right edge and extends it leftWidth
                // to the left, which matches the mirrored 1 - t used in the shear below.
                case TextDirection.Rotate270:
                    boxHeight = wordInfo.glyphData.advanceX * wordInfo.scaleFactor;
                    leftWidth = FlyingText.GetLineHeight(wordInfo.fontFamilyName, wordInfo.generateSize);
                    max = right;
                    min = right - leftWidth;

                    up = boxHeight + down;
                    break;
            }
            float advance = 0.0f;

            // italic
            float subOffset = 1 + wordInfo.wordLineHeight * subOffsetPercent * italicScale;
            // Words with a positive supSubOffsetPercent add subOffset to the clamped 0..1
            // position. With wordLineHeight 20 that adds -0.15, so a superscript is displaced by
            // -0.15 * italicStartX along the shear direction relative to plain text.
            for (int i = vertStartIndex; i < totalVerticalCount; i++)
            {
                switch (textInfo.textDirection)
                {
                    case TextDirection.Horizontal:
                    case TextDirection.Accumulation:
                    default:
                        // Example: down 0, line height 20 and a vertex at y 15 give t 0.75, so x
                        // grows by 0.75 * italicStartX. Vertices above the box top are clamped to
                        // 1.
                        advance = Mathf.InverseLerp(down, up, vertices[i].y);
                        if (wordInfo.supSubOffsetPercent > 0)
                        {
                            advance += subOffset;
                        }
                        vertices[i].x += advance * italicStartX;
                        break;
                    case TextDirection.Vertical:
                        advance = Mathf.InverseLerp(min, max, vertices[i].x);
                        if (wordInfo.supSubOffsetPercent > 0)
                        {
                            advance += subOffset;
                        }
                        // Subtracting strikePosPercent centres the shear. A vertex at t 0 moves up
                        // by half of italicStartX, one at t 1 moves down by the same amount, and
                        // the middle stays put.
                        vertices[i].y -= ((advance - strikePosPercent) * italicStartX);
                        break;
                    case TextDirection.Rotate90:
                        advance = Mathf.InverseLerp(min, max, vertices[i].x);
                        if (wordInfo.supSubOffsetPercent > 0)
                        {
                            advance += subOffset;
                        }
                        vertices[i].y -= ((advance - strikePosPercent) * italicStartX);
                        break;
                    case TextDirection.Rotate270:
                        // Rotate270 mirrors the position with 1 - t and adds instead of
                        // subtracting. With t 0.2, the vertex moves upward by (0.8 - 0.5) *
                        // italicStartX = 0.3 * italicStartX.
                        advance = 1 - Mathf.InverseLerp(min, max, vertices[i].x);
                        if (wordInfo.supSubOffsetPercent > 0)
                        {
                            advance += subOffset;
                        }
                        vertices[i].y += ((advance - 0.5f) * italicStartX);
                        break;
                }
            }
        }

        /// <summary>
        /// Appends a closed box for an underline or strikethrough to wordInfo.mesh. The box's z
        /// range is inset from the word's depth by 5% on each side, so depth 10 gives z from 4.5 to
        /// -4.5.
        /// </summary>
        public static void UnderStrikeLine(FlyingText.UnderStrikelineWordInfo wordInfo, bool isUnderline, Color32 lineColor, TextDirection textDirection, ZAnchor zAnchor)
        {

            float depthAdvance = -wordInfo.depth * 0.05f;
            float plusZ = -wordInfo.depth * 0.5f;
            float negativeZ = wordInfo.depth * 0.5f;


            float advance = 0;
            // Here lineHeight is the bar thickness, 6% of the line height, and yAdvanceScale is
            // the line height that places the strikethrough. A wordLineHeight of 20 gives a
            // thickness of 1.2.
            float yAdvanceScale = wordInfo.wordInfo.wordLineHeight;
            float fixedScale = 0.06f;
            float lineHeight = yAdvanceScale * fixedScale;
            // Subscript words, which have a negative supSubOffsetPercent, shift both kinds of bar
            // by that fraction of the line height; superscript words shift only the strikethrough.
            // In both cases the strikethrough's reference height shrinks by subSupScale, and
            // vertical layouts subtract rectFont.yMin from the shift. For example, -0.25 with line
            // height 20 moves the bar by -5.
            if (wordInfo.wordInfo.supSubOffsetPercent < 0)
            {
                advance = wordInfo.wordInfo.wordLineHeight * wordInfo.wordInfo.supSubOffsetPercent;
                if (FlyingText.IsVertical(textDirection))
                {
                    advance -= wordInfo.wordInfo.rectFont.yMin;
                }
                if (!isUnderline)
                {
                    yAdvanceScale *= subSupScale;
                }
            }
            else if (wordInfo.wordInfo.supSubOffsetPercent > 0)
            {
                if (!isUnderline)
                {
                    advance = wordInfo.wordInfo.wordLineHeight * wordInfo.wordInfo.supSubOffsetPercent;
                    if (FlyingText.IsVertical(textDirection))
                    {
                        advance -= wordInfo.wordInfo.rectFont.yMin;
                    }
                    yAdvanceScale *= subSupScale;
                }
            }

            Vector3[] appendVertices = null;

            // Vertical layouts stand the bar up: it runs along y for wordInfo.height and is
            // lineHeight thick in x. It starts at wordInfo.minY, or at 0 for rotated glyphs and
            // the rotated directions.
            if (FlyingText.IsVertical(textDirection))
            {
                float startY = wordInfo.minY;
                switch (textDirection)
                {
                    case TextDirection.Horizontal:
                        break;
                    case TextDirection.Vertical:
                        if (FlyingText.IsRoateInVertical(wordInfo.wordInfo))
                        {
                            startY = 0;
                        }
                        break;
                    case TextDirection.Rotate90:
						startY = 0;
                        break;
                    case TextDirection.Rotate270:
						startY = 0;
						break;
                    case TextDirection.Accumulation:
                        break;
                }
                // The underline sits just left of x 0, spanning -lineHeight to 0. The
                // strikethrough starts at 0.47 of the reference height, so with 20 it spans 9.4 to
                // 10.6, centred on half the line, before the sub/sup shift.
                float startX = (isUnderline ? -lineHeight : yAdvanceScale * (0.5f - fixedScale * 0.5f)) + advance;
                float height = wordInfo.height;
                appendVertices = new Vector3[]
                {
					// back is zAnchor for 0, Front is plusZ for 1
					new Vector3(startX, startY, negativeZ + depthAdvance),
					new Vector3(startX + lineHeight, startY, negativeZ + depthAdvance),
					new Vector3(startX + lineHeight, startY, plusZ - depthAdvance),
					new Vector3(startX, startY, plusZ - depthAdvance),
					new Vector3(startX, startY + height, negativeZ + depthAdvance),
					new Vector3(startX + lineHeight, startY + height, negativeZ + depthAdvance),
					new Vector3(startX + lineHeight, startY + height, plusZ - depthAdvance),
					new Vector3(startX, startY + height, plusZ - depthAdvance),
                };
            }
            else
            {
                // Horizontal bars run from x 0 to wordInfo.width and extend downward by lineHeight
                // from startY. The underline top is at -2 * lineHeight, giving -2.4 to -3.6 for
                // line height 20. The strikethrough top is 0.53 of the reference height above
                // rectFont.yMin, which centres it on half the line.
                float startX = 0;
                float maxLineWordOffsetY = wordInfo.wordInfo.rectFont.yMin;
                float startY = (isUnderline ? -lineHeight * 2 : yAdvanceScale * (0.5f + fixedScale * 0.5f) + maxLineWordOffsetY)   + advance;
                float width = wordInfo.width;
                appendVertices = new Vector3[]
                {
					// back is zAnchor for 0, Front is plusZ for 1
					new Vector3(startX, startY, negativeZ + depthAdvance),
					new Vector3(width, startY, negativeZ + depthAdvance),
					new Vector3(width, startY, plusZ - depthAdvance),
					new Vector3(startX, startY, plusZ - depthAdvance),
					new Vector3(startX, startY - lineHeight, negativeZ + depthAdvance),
					new Vector3(width, startY - lineHeight, negativeZ + depthAdvance),
					new Vector3(width, startY - lineHeight, plusZ - depthAdvance),
					new Vector3(startX, startY - lineHeight, plusZ - depthAdvance),
                };
            }

            // The twelve triangles of the box are listed twice, the second time with reversed
            // winding, so every face is drawn from both sides. The indices are local to the eight
            // new vertices and are offset when appended.
            int[] appendTriangles = new int[]
            {
                // up
                0, 1, 2,
                // up
                0, 2, 3,

                // right
                1, 2, 6,
                // right
                1, 6, 5,

                // front
                4, 5, 6,
                // front
                4, 6, 7,

                //left
                0, 3, 4,
                //left
                3, 4, 7,

                //back
                2, 3, 6,
                //back
                3, 6, 7,

                //down
                0, 1, 4,
                //down
                1, 4, 5,

                // up, reversed
                0, 2, 1,
                0, 3, 2,

                // right, reversed
                1, 6, 2,
                1, 5, 6,

                // front, reversed
                4, 6, 5,
                4, 7, 6,

                // left, reversed
                0, 4, 3,
                3, 7, 4,

                // back, reversed
                2, 6, 3,
                3, 7, 6,

                // down, reversed
                0, 4, 1,
                1, 5, 4
            };

            // outline color not use
            Mesh mesh = wordInfo.mesh;


            //Append mesh 
            var vertivalList = new Vector3[mesh.vertices.Length + appendVertices.Length];
            // The new arrays are sized for the old data plus the eight box vertices and 72 box
            // indices. The old data is copied first so its existing indices stay valid.
            var appendTrisIndex = new int[mesh.triangles.Length + appendTriangles.Length];

            var colors = new Color32[mesh.vertices.Length + appendVertices.Length];
            var uvs = new Vector2[mesh.uv.Length + appendVertices.Length];

            mesh.vertices.CopyTo(vertivalList, 0);
            appendVertices.CopyTo(vertivalList, mesh.vertices.Length);

            mesh.colors32.CopyTo(colors, 0);

            var allCount = mesh.vertices.Length + appendVertices.Length;
            // Only the appended vertices get lineColor; the existing vertices keep the colours
            // copied from mesh.colors32.
            for (int i = mesh.vertices.Length; i < allCount; ++i)
            {
                colors[i] = lineColor;
            }

            mesh.triangles.CopyTo(appendTrisIndex, 0);
            allCount = mesh.triangles.Length + appendTriangles.Length;
            // Box indices are shifted by the old vertex count so they point at the appended
            // vertices; with 100 existing vertices, local index 0 becomes 100.
            for (int i = mesh.triangles.Length, j = 0; i < allCount; ++i, ++j)
            {
                appendTrisIndex[i] = appendTriangles[j] + mesh.vertices.Length;
            }

            // update uv
            Vector2[] appendUvs = new Vector2[appendVertices.Length];
            // The UVs are a planar projection of each box vertex's x and y, with no remapping into
            // 0..1.
            for (int i = 0; i < appendVertices.Length; ++i)
            {
                appendUvs[i].x = appendVertices[i].x;
                appendUvs[i].y = appendVertices[i].y;
            }

            mesh.uv.CopyTo(uvs, 0);
            appendUvs.CopyTo(uvs, mesh.uv.Length);

            // Vertices are assigned before triangles because Unity checks triangle indices against
            // the current vertex count when triangles are set.
            mesh.vertices = vertivalList;
            mesh.triangles = appendTrisIndex;
            mesh.colors32 = colors;
            mesh.uv = uvs;

            // Bounds and normals are recomputed for the whole combined mesh, so the glyph's
            // existing normals are replaced as well.
            mesh.RecalculateBounds();
            mesh.RecalculateNormals();
        }

        /// <summary>
        /// Builds a flat bar at z 0 from six vertices and two triangles and returns it instead of
        /// editing a mesh. In this overload lineHeight is the line height that places a
        /// strikethrough and yAdvanceScale is the bar thickness, 5% of it. A wordLineHeight of 20
        /// gives a thickness of 1.
        /// </summary>
        public static void UnderStrikeLine(FlyingText.UnderStrikelineWordInfo wordInfo, bool isUnderline, bool underlineIsSup, TextDirection textDirection, ZAnchor zAnchor, out Vector3[] vertices, out int[] triangles, out int[] edgeTriangles, out int[] wordArtTriangles, out Color32[] colors)
        {
            float advance = 0;
            float lineHeight = wordInfo.wordInfo.wordLineHeight;
            float fixedScale = 0.05f; 
            float yAdvanceScale = lineHeight * fixedScale;

            bool isVertical = FlyingText.IsVertical(textDirection);
            // A subscript shifts both bars by supSubOffsetPercent times the line height and
            // shrinks the strikethrough's reference height by subSupScale. A superscript does the
            // same for the strikethrough, and for the underline only when underlineIsSup is set.
            // Vertical layouts subtract wordInfo.minY from the shift.
            if (wordInfo.wordInfo.supSubOffsetPercent < 0)
            {
                advance = wordInfo.wordInfo.wordLineHeight * wordInfo.wordInfo.supSubOffsetPercent;
                if (isVertical)
                {
                    advance -= wordInfo.minY;
                }
                if (!isUnderline)
                {
                    lineHeight *= subSupScale;
                }
            }
            else if (wordInfo.wordInfo.supSubOffsetPercent > 0)
            {
                if (isUnderline)
                {
                    if (underlineIsSup)
                    {
                        advance = wordInfo.wordInfo.wordLineHeight * wordInfo.wordInfo.supSubOffsetPercent;
                        if (isVertical)
                        {
                            advance -= wordInfo.minY;
                        }
                        lineHeight *= subSupScale;
                    }
                }
                else
                {
                    advance = wordInfo.wordInfo.wordLineHeight * wordInfo.wordInfo.supSubOffsetPercent;
                    if (isVertical)
                    {
                        advance -= wordInfo.minY;
                    }
                    lineHeight *= subSupScale;
                }
            }

            if (FlyingText.IsVertical(textDirection))
            {
                float y = wordInfo.minY;
                float length = wordInfo.width;
                // Before the direction adjustments, the underline sits at x = -thickness and the
                // strikethrough at 0.475 of the reference height. With 20, the strikethrough spans
                // 9.5 to 10.5, centred on the line.
                float x = (isUnderline ? -yAdvanceScale : lineHeight * (0.5f - fixedScale * 0.5f)) + advance;
                // Each direction fixes where the bar starts. Vertical moves the underline to x 0
                // and Rotate90 moves it to x = thickness, while rotated glyphs and the rotated
                // directions start at y 0.
                switch (textDirection)
                {
                    case TextDirection.Horizontal:
                        break;
                    case TextDirection.Vertical:
                        if (FlyingText.IsRoateInVertical(wordInfo.wordInfo))
                        {
                            y = 0;
                            length = wordInfo.width;
                        }
                        if (isUnderline)
                        {
                            x += yAdvanceScale;
                        }
                        break;
                    case TextDirection.Rotate90:
                        y = 0;
                        length = wordInfo.width;
                        if (isUnderline)
                        {
                            x += yAdvanceScale * 2;
                        }
                        break;
                    // Rotate270 mirrors across the line. With line height 20 and thickness 1, the
                    // underline goes to -1 + 20 - 1 = 18 and the strikethrough to 20 - 9.5 - 1 =
                    // 9.5, which keeps it centred.
                    case TextDirection.Rotate270:
                        y = 0;
                        length = wordInfo.width;
                        if (isUnderline)
                        {
                            x += wordInfo.wordInfo.wordLineHeight - yAdvanceScale;
                        }
                        else
                        {
                            x = wordInfo.wordInfo.wordLineHeight - x - yAdvanceScale;
                        }
                        break;
                    // In Accumulation the strikethrough is rebuilt to cross the glyph
                    // horizontally. x starts at horiXMin, is pushed right by half the slack
                    // between 1.25 times maxLineWordInfo's height and the glyph width, and then
                    // moves left by a margin of 0.12 * generateSize. yAdvanceScale becomes the bar
                    // length: the glyph's horizontal extent plus both margins. With height 40 and
                    // glyph width 30 the slack term is (50 - 30) / 2 = 10, and generateSize 100
                    // gives a margin of 12.
                    case TextDirection.Accumulation:
                        if (isUnderline)
                        {
                            x += yAdvanceScale;
                        }
                        else
                        {
                            float verticalCenterOffsetWidth = (wordInfo.maxLineWordInfo.rectFont.height * 1.25f - wordInfo.wordInfo.glyphData.width * wordInfo.wordInfo.scaleFactor) * 0.5f;
                            float autoRangeScale = wordInfo.wordInfo.generateSize * 0.12f;
                            x = wordInfo.wordInfo.glyphData.horiXMin * wordInfo.wordInfo.scaleFactor + verticalCenterOffsetWidth - autoRangeScale;
                            yAdvanceScale = (wordInfo.wordInfo.glyphData.horiXMax - wordInfo.wordInfo.glyphData.horiXMin) * wordInfo.wordInfo.size + autoRangeScale * 2;
                            y = wordInfo.height / 1.25f * (0.5f + fixedScale * 0.5f) + wordInfo.minY + advance;
                        }
                        break;
                    default:
                        break;
                }

                // The vertical bar covers y from its start up to start + length, and
                // offsetVertical reaches back down past the start by the padding. For example,
                // minY 0, width 30 and padding 2 give y from 30 down to -2.
                y += length;
                var offsetVertical = -length - wordInfo.wordInfo.padding;

                // An Accumulation strikethrough instead keeps y at its computed height and uses a
                // thin y extent of lineHeight * fixedScale, so the bar is a short horizontal
                // stroke of length yAdvanceScale.
                if (!isUnderline && textDirection == TextDirection.Accumulation)
                {
                    offsetVertical = -lineHeight * fixedScale;
                    y -= length;
                }
                x += wordInfo.wordInfo.meshOffset.x;
                // Entries 0 to 3 form the rectangle, and entries 4 and 5 repeat corner 0's
                // position; the triangles below use 5 in place of 0.
                vertices = new Vector3[]
                {
					//right
					new Vector3(x + yAdvanceScale, y + offsetVertical, 0),
					new Vector3(x                , y + offsetVertical, 0),
					new Vector3(x                , y                 , 0),
					new Vector3(x + yAdvanceScale, y                 , 0),

					//front
					new Vector3(x + yAdvanceScale, y + offsetVertical, 0),
					new Vector3(x + yAdvanceScale, y + offsetVertical, 0),
                };
            }
            else
            {
                float x = 0;
                // Horizontal bars run from x 0 to width plus padding and extend downward by the
                // thickness from y. With line height 20, thickness 1 and minY -4, the
                // strikethrough spans 5.5 to 6.5 and the underline -3 to -2, before the sub/sup
                // shift and meshOffset.y.
                float y = (isUnderline ? -yAdvanceScale * 2 : lineHeight * (0.5f + fixedScale * 0.5f) + wordInfo.minY) + advance + wordInfo.wordInfo.meshOffset.y;
                float width = wordInfo.width + wordInfo.wordInfo.padding;
                vertices = new Vector3[]
                {
					//right
					new Vector3(width, y - yAdvanceScale, 0),
					new Vector3(x    , y - yAdvanceScale, 0),
					new Vector3(x    , y                , 0),
					new Vector3(width, y                , 0),

					//front
					new Vector3(width, y - yAdvanceScale, 0),
					new Vector3(width, y - yAdvanceScale, 0)
				};
            }

            // Triangles 3-1-2 and 1-3-5 cover the rectangle, with vertex 5 standing in for corner
            // 0; vertex 4 is in neither triangle.
            triangles = new int[]
            {
                //up
                3, 1, 2, 1, 3, 5
            };

            // 2D glyphs get a single fill colour and no edge or word-art triangles. 3D glyphs hand
            // the bar to SetModelHaveWordArtEffectAndOutline, which replaces vertices and
            // triangles through its ref parameters.
            if (wordInfo.wordInfo.glyphData.isText2D)
            {
                edgeTriangles = null;
                wordArtTriangles = null;

                var fillingColor = GenerateText.CalcFillingColor(wordInfo.wordInfo.hyperlinkInfo, wordInfo.wordInfo.charInfo.richInfo.textFilling, haveWordArt: false, hasOutline: false, outlineColor: wordInfo.wordInfo.textFilling.color);
                colors = new Color32[vertices.Length];
                for (int i = 0; i < colors.Length; ++i)
                {
                    colors[i] = fillingColor;
                }
            }
            else
            {
                // calculate word art effect and outline
                SetModelHaveWordArtEffectAndOutline(wordInfo.wordInfo, ref vertices, ref triangles, out edgeTriangles, out wordArtTriangles, out colors);
            }
        }

        /// <summary>
        /// Copies wordMesh.triangles from startIndex up to, but not including, endIndex. Equal
        /// indices give an empty array, and an endIndex below startIndex makes the array size
        /// negative, which throws.
        /// </summary>
        private static int[] ReadTriangles(WordMesh wordMesh, int startIndex, int endIndex)
        {
            var triangles = new int[endIndex - startIndex];
            for (int i = startIndex, j = 0; i < endIndex; ++i, ++j)
            {
                triangles[j] = wordMesh.triangles[i];
            }
            return triangles;
        }



        /// <summary>
        /// Appends a caret box to wordInfo.mesh, using the same append steps as the mesh-based
        /// UnderStrikeLine. The box is FontSize / 18 thick, so a font size of 36 gives 2.
        /// </summary>
        public static void Caret(FlyingText.UnderStrikelineWordInfo wordInfo, Color32 lineColor, bool verticalLayout, ZAnchor zAnchor)
        {
            float depthAdvance = -wordInfo.depth * 0.05f;

            float offsetZ = 0;
            float back = 0;
            // Front and Middle both stretch the box from -5% to 105% of the depth, while Back runs
            // it from 95% down to 5%. With depth 10, Front gives z -0.5 to 10.5 and Back gives 9.5
            // to 0.5.
            switch (zAnchor)
            {
                case ZAnchor.Front:
                    offsetZ = wordInfo.depth;
                    break;
                case ZAnchor.Middle:
                    offsetZ = wordInfo.depth;
                    break;
                case ZAnchor.Back:
                    back = wordInfo.depth;
                    break;
            }

            // Make buffered mesh
            Vector3[] appendVertices = null;

            if (verticalLayout)
            {
                // In vertical layout the caret runs along x from the font's xMin to the word's
                // height, centred on y 0 with half its thickness on each side.
                float width = 1f * Text3DSetting.FontSize / 18;
                float startX = FlyingText.GetFontXMin(wordInfo.wordInfo.fontFamilyName, wordInfo.wordInfo.generateSize);
                float height = wordInfo.wordInfo.height;
                float startY = width * 0.5f;
                appendVertices = new Vector3[]
                {
					// back is zAnchor for 0, Front is plusZ for 1
					new Vector3(startX, startY, back + depthAdvance),
					new Vector3(height, startY, back + depthAdvance),
					new Vector3(height, startY, offsetZ - depthAdvance),
					new Vector3(startX, startY, offsetZ - depthAdvance),
					new Vector3(startX, startY - width, back + depthAdvance),
					new Vector3(height, startY - width, back + depthAdvance),
					new Vector3(height, startY - width, offsetZ - depthAdvance),
					new Vector3(startX, startY - width, offsetZ - depthAdvance),
                };
            }
            else
            {
                // In horizontal layout the caret is centred on x 0 and rises from rectFont.yMin by
                // the word's height.
                float width = 1f * Text3DSetting.FontSize / 18;
                float height = wordInfo.wordInfo.height;
                float startX = -width * 0.5f;
                float startY = wordInfo.wordInfo.rectFont.yMin;
                appendVertices = new Vector3[]
                {
					// back is zAnchor for 0, Front is plusZ for 1
					new Vector3(startX, startY, back + depthAdvance),
					new Vector3(startX + width, startY, back + depthAdvance),
					new Vector3(startX + width, startY, offsetZ - depthAdvance),
					new Vector3(startX, startY, offsetZ - depthAdvance),
					new Vector3(startX, startY + height, back + depthAdvance),
					new Vector3(startX + width, startY + height, back + depthAdvance),
					new Vector3(startX + width, startY + height, offsetZ - depthAdvance),
					new Vector3(startX, startY + height, offsetZ - depthAdvance),
                };
            }

            int[] appendTriangles = new int[]
            {
                // up
                0, 1, 2,
                // up
                0, 2, 3,

                // right
                1, 2, 6,
                // right
                1, 6, 5,

                // front
                4, 5, 6,
                // front
                4, 6, 7,

                //left
                0, 3, 4,
                //left
                3, 4, 7,

                //back
                2, 3, 6,
                //back
                3, 6, 7,

                //down
                0, 1, 4,
                //down
                1, 4, 5,

                // up, reversed
                0, 2, 1,
                0, 3, 2,

                // right, reversed
                1, 6, 2,
                1, 5, 6,

                // front, reversed
                4, 6, 5,
                4, 7, 6,

                // left, reversed
                0, 4, 3,
                3, 7, 4,

                // back, reversed
                2, 6, 3,
                3, 7, 6,

                // down, reversed
                0, 4, 1,
                1, 5, 4
            };

            // outline color not use
            Mesh mesh = wordInfo.mesh;


            //Append mesh 
            var vertivalList = new Vector3[mesh.vertices.Length + appendVertices.Length];
            // These append steps match UnderStrikeLine. Box indices are shifted by the old vertex
            // count, lineColor goes on the new vertices, UVs are planar, vertices are assigned
            // before triangles, and then bounds and normals are recalculated.
            var appendTrisIndex = new int[mesh.triangles.Length + appendTriangles.Length];

            var colors = new Color32[mesh.vertices.Length + appendVertices.Length];
            var uvs = new Vector2[mesh.uv.Length + appendVertices.Length];

            mesh.vertices.CopyTo(vertivalList, 0);
            appendVertices.CopyTo(vertivalList, mesh.vertices.Length);

            mesh.colors32.CopyTo(colors, 0);

            var allCount = mesh.vertices.Length + appendVertices.Length;
            for (int i = mesh.vertices.Length; i < allCount; ++i)
            {
                colors[i] = lineColor;
            }

            mesh.triangles.CopyTo(appendTrisIndex, 0);
            allCount = mesh.triangles.Length + appendTriangles.Length;
            for (int i = mesh.triangles.Length, j = 0; i < allCount; ++i, ++j)
            {
                appendTrisIndex[i] = appendTriangles[j] + mesh.vertices.Length;
            }

            // update uv
            Vector2[] appendUvs = new Vector2[appendVertices.Length];
            for (int i = 0; i < appendVertices.Length; ++i)
            {
                appendUvs[i].x = appendVertices[i].x;
                appendUvs[i].y = appendVertices[i].y;
            }

            mesh.uv.CopyTo(uvs, 0);
            appendUvs.CopyTo(uvs, mesh.uv.Length);

            mesh.vertices = vertivalList;
            mesh.triangles = appendTrisIndex;
            mesh.colors32 = colors;
            mesh.uv = uvs;

            mesh.RecalculateBounds();
            mesh.RecalculateNormals();
        }

        /// <summary>
        /// Returns a caret box as arrays for the caller to merge. A null word info yields three
        /// empty arrays and a logged warning, so the out parameters are still assigned.
        /// </summary>
        public static void Caret(WordInfo wordInfo, Color32 lineColor, bool verticalLayout, ZAnchor zAnchor, out Vector3[] vertices, out int[] triangles, out Color32[] colors)
        {
            if (wordInfo == null)
            {
                vertices = new Vector3[] { };
                triangles = new int[] { };
                colors = new Color32[] { };
                Log.LogWarning("Can't create caret, because word info is null");
                return;
            }

            // The back face sits at negativeZ2 - depth and the front face at plusZ + depth. With
            // depth 10, Front gives -5 and 20, Middle gives -5 and 5, and Back gives 0 and 10; any
            // other anchor gives -5 and 10.
            float depthAdvance = wordInfo.depth;
            float negativeZ = -depthAdvance;
            float plusZ = 0;
            float negativeZ2 = wordInfo.depth * 0.5f;
            switch (zAnchor)
            {
                case ZAnchor.Front:
                    plusZ = depthAdvance;
                    break;
                case ZAnchor.Middle:
                    plusZ = -wordInfo.depth * 0.5f;
                    break;
                case ZAnchor.Back:
                    negativeZ2 = depthAdvance;
                    break;
            }

            // Make buffered mesh
            if (verticalLayout)
            {
                // The vertical caret runs along x from 0 to wordLineHeight, with a thickness of
                // FontSize / 18 centred on y 0.
                float width = 1f * Text3DSetting.FontSize / 18;
                float left = 0;
                float height = wordInfo.wordLineHeight;
                float down = width * 0.5f;
                vertices = new Vector3[]
                {
					// back is zAnchor for 0, Front is plusZ for 1
					//for x,y compact with word
					new Vector3(left, down, negativeZ2 + negativeZ),
					new Vector3(height, down, negativeZ2 + negativeZ),
					new Vector3(height, down, plusZ - negativeZ),
					new Vector3(left, down, plusZ - negativeZ),
					new Vector3(left, down - width, negativeZ2 + negativeZ),
					new Vector3(height, down - width, negativeZ2 + negativeZ),
					new Vector3(height, down - width, plusZ - negativeZ),
					new Vector3(left, down - width, plusZ - negativeZ),
                };
            }
            else
            {
                // The horizontal caret is centred on x 0 and rises from rectFont.yMin by
                // wordLineHeight, whereas the mesh overload uses the word's height.
                float width = 1f * Text3DSetting.FontSize / 18;
                float height = wordInfo.wordLineHeight;
                float left = -width * 0.5f;
                float down = wordInfo.rectFont.yMin;
                vertices = new Vector3[]
                {
					// back is zAnchor for 0, Front is plusZ for 1
					//for x,y compact with word
					new Vector3(left, down, negativeZ2 + negativeZ),
					new Vector3(left + width, down, negativeZ2 + negativeZ),
					new Vector3(left + width, down, plusZ - negativeZ),
					new Vector3(left, down, plusZ - negativeZ),
					new Vector3(left, down + height, negativeZ2 + negativeZ),
					new Vector3(left + width, down + height, negativeZ2 + negativeZ),
					new Vector3(left + width, down + height, plusZ - negativeZ),
					new Vector3(left, down + height, plusZ - negativeZ),
                };
            }

            // These are the same double-wound box indices as in the mesh overloads, here left
            // local to the eight returned vertices.
            triangles = new int[]
            {
                // up
                0, 1, 2,
                // up
                0, 2, 3,

                // right
                1, 2, 6,
                // right
                1, 6, 5,

                // front
                4, 5, 6,
                // front
                4, 6, 7,

                //left
                0, 3, 4,
                //left
                3, 4, 7,

                //back
                2, 3, 6,
                //back
                3, 6, 7,

                //down
                0, 1, 4,
                //down
                1, 4, 5,

                // up, reversed
                0, 2, 1,
                0, 3, 2,

                // right, reversed
                1, 6, 2,
                1, 5, 6,

                // front, reversed
                4, 6, 5,
                4, 7, 6,

                // left, reversed
                0, 4, 3,
                3, 7, 4,

                // back, reversed
                2, 6, 3,
                3, 7, 6,

                // down, reversed
                0, 4, 1,
                1, 5, 4
            };

            // outline color not use
            colors = new Color32[vertices.Length];
            // Every returned vertex takes lineColor.
            for (int i = 0; i < vertices.Length; ++i)
            {
                colors[i] = lineColor;
            }
        }

        /// <summary>
        /// Doubles the mesh. The second half is a copy of every vertex, offset right and down by
        /// 5.5% of the word width, drawn with the original triangles and coloured translucent
        /// black. With width 20 and depth 10 the copy moves 1.1 in x and -1.1 in y, and its z moves
        /// +1 for vertices at z 0 and -1 for all others.
        /// </summary>
        public static void Shadow(FlyingText.UnderStrikelineWordInfo wordInfo)
        {
            Mesh mesh = wordInfo.mesh;

            // Black at alpha 144 of 255, which is about 56% opacity.
            Color32 shadowColor = new Color32((byte)0, (byte)0, (byte)0, (byte)144);
            float Z = -wordInfo.depth * 0.9f;
			
            float z2 = wordInfo.depth * 0.8f;
            float x = wordInfo.width * 0.055f;
            float y = -wordInfo.width * 0.055f;
            Vector3[] v = new Vector3[mesh.vertices.Length*2];
            int[] t = new int[mesh.triangles.Length*2];
            Color32[] c = new Color32[mesh.vertices.Length* 2];


            mesh.vertices.CopyTo(v, 0);
            // The z offset is Z + depth = 0.1 * depth for vertices lying exactly at z 0, and Z +
            // z2 = -0.1 * depth for the rest.
            for(int i =0;i< mesh.vertices.Length;++i){
                if (mesh.vertices[i].z == 0)
                {
                    v[mesh.vertices.Length+i] = mesh.vertices[i] + new Vector3(x, y, Z + wordInfo.depth);
                }
                else
                {
                    v[mesh.vertices.Length+i] = mesh.vertices[i] + new Vector3(x, y, Z + z2);
                }
            }

            mesh.triangles.CopyTo(t, 0);
            // The copied triangles are offset by the original vertex count so they index the
            // shadow half.
            for(int i =0;i< mesh.triangles.Length;++i){
                t[mesh.triangles.Length + i] = mesh.triangles[i] + mesh.vertices.Length;
            }

            mesh.colors32.CopyTo(c, 0);
            // mesh.vertexCount still reports the original count here, because the new vertices are
            // assigned only afterwards.
            for (int i = 0; i < mesh.vertexCount; ++i)
            {
                c[mesh.vertexCount+i] =shadowColor;
            }

            mesh.vertices = v;
            mesh.triangles = t;
            mesh.colors32 = c;

            mesh.RecalculateBounds();
            mesh.RecalculateNormals();
        }

        /// <summary>
        /// Moves the given vertices in place to the shadow position and returns matching triangles
        /// and colours, so the caller's array itself becomes the shadow geometry. Each vertex moves
        /// 5.5% of the word width in x, the same amount downward in y, and
        /// Text3DSetting.ShadowZOffset in z.
        /// </summary>
        public static void Shadow(WordInfo wordInfo,Vector3[] verticals, out int[] triangles, out Vector2[] uv, out Color32[] colors)
        {
            // compact with mesh shader
            Color32 shadowColor = new Color32((byte)0, (byte)0, (byte)0, (byte)144);
			float z = Text3DSetting.ShadowZOffset;
            float x = wordInfo.width * 0.055f;
            float y = -wordInfo.width * 0.055f;

            // The triangles are a copy of glyphData.triangles, so they index verticals from 0.
            // They assume verticals holds this glyph's vertices in the same order.
            triangles = new int[wordInfo.glyphData.triangles.Length];
			wordInfo.glyphData.triangles.CopyTo(triangles, 0);

            colors = new Color32[verticals.Length];
            for (int i = 0; i < verticals.Length; ++i)
            {
                if (verticals[i].z == 0)
                {
                    verticals[i] += new Vector3(x, y, z);
                }
                else
                {
                    verticals[i] += new Vector3(x, y, z);
                }
                colors[i] = shadowColor;
            }

            // uv stays null for 3D glyphs and when the 2D font or its character can't be found.
            // Otherwise it is the character's UV array from Font2D, looked up with the word's bold
            // flag.
            uv = null;
            if (wordInfo.glyphData.isText2D)
            {
                Font2D font = Font2D.GetFont(wordInfo.generateFontName);
                if (font == null)
                {
                    return;
                }

                Font2DChar rasChar = font.GetChar(wordInfo.character, wordInfo.isBold);
                if (rasChar == null)
                {
                    return;
                }

                uv = rasChar.uvs;
            }
        }


        /// <summary>
        ///  Build word down effect
        /// </summary>
        [System.Obsolete("Please use UpDownWord replace.")]
        public static void DownWord(Vector3[] vertices, WordInfo wordInfo, bool isVertical)
        {
            // Scales the whole array by subSupScale about the origin, then shifts it by
            // subOffsetPercent of the line height: along x for vertical text and along y
            // otherwise. With line height 20 the shift is -5; vertical text also subtracts
            // rectFont.yMin, so yMin -4 makes it -1. A null array is left untouched.
            if (vertices != null)
            {
                float advance = wordInfo.wordLineHeight * subOffsetPercent;
                if (isVertical)
                {
                    advance -= wordInfo.rectFont.yMin;
                }
                for (int i = 0; i < vertices.Length; ++i)
                {
                    vertices[i].x *= subSupScale;
                    vertices[i].y *= subSupScale;
                    if (isVertical)
                    {
                        vertices[i].x += advance;
                    }
                    else
                    {
                        vertices[i].y += advance;
                    }
                }
            }
        }

        /// <summary>
        /// This overload shifts only the word's slice from vertStartIndex and does not scale it.
        /// vertStartIndex doubles as the loop counter, which leaves the caller's variable unchanged
        /// because it is passed by value.
        /// </summary>
        [System.Obsolete("Please use UpDownWord replace.")]
        public static void DownWord(Vector3[] vertices, int vertStartIndex, bool isVertical, WordInfo wordInfo)
        {
            var end = vertStartIndex + wordInfo.glyphData.verticeCount;
            var advance = wordInfo.wordLineHeight * subOffsetPercent;
            if (isVertical)
            {
                advance -= wordInfo.rectFont.yMin;
            }
            for (; vertStartIndex < end; ++vertStartIndex)
            {
                if (isVertical)
                {
                    vertices[vertStartIndex].x += advance;
                }
                else
                {
                    vertices[vertStartIndex].y += advance;
                }
            }
        }

        /// <summary>
        /// Build word up effect
        /// </summary>
        [System.Obsolete("Please use UpDownWord replace.")]
        public static void UpWord(Vector3[] vertices, WordInfo wordInfo, bool isVertical)
        {
            // Follows the same steps as DownWord but uses supOffsetPercent, so a line height of 20
            // shifts the scaled vertices by +6.
            if (vertices != null)
            {
                float advance = wordInfo.wordLineHeight * supOffsetPercent;
                if (isVertical)
                {
                    advance -= wordInfo.rectFont.yMin;
                }
                for (int i = 0; i < vertices.Length; ++i)
                {
                    vertices[i].x *= subSupScale;
                    vertices[i].y *= subSupScale;
                    if (isVertical)
                    {
                        vertices[i].x += advance;
                    }
                    else
                    {
                        vertices[i].y += advance;
                    }
                }
            }
        }

        /// <summary>
        /// Build word up effect
        /// </summary>
        [System.Obsolete("Please use UpDownWord replace.")]
        public static void UpWord(Vector3[] vertices, int vertStartIndex, bool isVertical, WordInfo wordInfo)
        {
            // Shifts only the slice, without scaling, by 0.3 of the line height, minus
            // rectFont.yMin in vertical text.
            var end = vertStartIndex + wordInfo.glyphData.verticeCount;
            var advance = wordInfo.wordLineHeight * supOffsetPercent;
            if (isVertical)
            {
                advance -= wordInfo.rectFont.yMin;
            }
            for (; vertStartIndex < end; ++vertStartIndex)
            {
                if (isVertical)
                {
                    vertices[vertStartIndex].x += advance;
                }
                else
                {
                    vertices[vertStartIndex].y += advance;
                }
            }
        }

        /// <summary>
        /// Moves the word's slice by supSubOffsetPercent times the line height, along x in vertical
        /// text and along y otherwise, and does not scale it. Words without hasSupSub are left
        /// alone. With line height 20 and -0.25 the shift is -5, or -1 in vertical text when
        /// rectFont.yMin is -4.
        /// </summary>
        public static void UpDownWord(Vector3[] vertices, int vertStartIndex, bool isVertical, WordInfo wordInfo)
        {
            if (wordInfo.hasSupSub)
            {
                var end = vertStartIndex + wordInfo.glyphData.verticeCount;
                // The sign of supSubOffsetPercent sets the direction: a positive fraction raises
                // the glyph and a negative one lowers it.
                float advance = wordInfo.wordLineHeight * wordInfo.supSubOffsetPercent;
                if (isVertical)
                {
                    advance -= wordInfo.rectFont.yMin;
                }
                for (; vertStartIndex < end; ++vertStartIndex)
                {
                    if (isVertical)
                    {
                        vertices[vertStartIndex].x += advance;
                    }
                    else
                    {
                        vertices[vertStartIndex].y += advance;
                    }
                }
            }
        }

        /// <summary>
        /// Turns a flat bar into a styled mesh. It wraps the vertices and triangles in a
        /// Triangulation.Mesh, gets word-art geometry from WordArtEffect, and cuts the resulting
        /// triangle list into fill, word-art and edge ranges. It then applies depth and assigns
        /// fill and outline colours. vertices and triangles are replaced through ref, and the two
        /// extra triangle outputs stay null when their range is absent.
        /// </summary>
        private static void SetModelHaveWordArtEffectAndOutline(WordInfo wordInfo,
            ref Vector3[] vertices, ref int[] triangles,
            out int[] edgeTriangles, out int[] wordArtTriangles,
            out Color32[] colors)
        {
            // scale vertices
            var normalScaleVertices = vertices.Clone() as Vector3[];
            // The clone gives ScaleVertices a second buffer. It is called with 1 / generateSize
            // here and with generateSize after SetDepth, so the two calls must stay paired around
            // the word-art build.
            SharpFontMeshInfo.ScaleVertices(1.0f / wordInfo.generateSize, vertices, normalScaleVertices);

            // create mesh
            List<Vertex> defVertices = new List<Vertex>(vertices.Length);
            for (int i = 0; i < vertices.Length; ++i)
            {
                defVertices.Add(new Vertex(vertices[i].x, vertices[i].y, vertices[i].z));
            }
            // GetMeshInfo below is told there is one contour of four points, which matches the
            // rectangle's corners 0 to 3.
            PriviZo.FlyingText3D.Triangulation.Mesh defMesh = new PriviZo.FlyingText3D.Triangulation.Mesh(defVertices, new List<int>(triangles));

            // get mesh info
            var meshInfo = WordArtEffect.GetMeshInfo(wordInfo.wordArtGlyphType, wordInfo.depth > 0, wordInfo.outlineFilling.expand, contoursCount: 1, new int[] { 4 }, defMesh, vertices);

            // set vertices
            vertices = meshInfo.vertices;
            // set tris
            edgeTriangles = null;
            wordArtTriangles = null;
            // Word-art triangles count only when their range starts after the fill range and the
            // art type is not None, Filling or SimpleTangent. Edge triangles count when, without
            // word art, their range starts after the fill range, or, with word art, at or after
            // the word-art range. For example, fill start 0, word-art start 6 and edge start 18 in
            // a 30-index list give fill 0..6, word art 6..18 and edge 18..30.
            bool isHaveWordArtTriangle = meshInfo.wordArtTriangleStartIndex > meshInfo.triangleStartIndex && wordInfo.wordArtType != WordArtType.None
                && wordInfo.wordArtType != WordArtType.Filling && wordInfo.wordArtType != WordArtType.SimpleTangent;
            bool isHaveEdgeTriangle = !(isHaveWordArtTriangle || meshInfo.edgeTriangleStartIndex <= meshInfo.triangleStartIndex)
                || (isHaveWordArtTriangle && !(meshInfo.edgeTriangleStartIndex < meshInfo.wordArtTriangleStartIndex));
            // The fill range ends where the next range present begins, or at the end of the list
            // when neither is present.
            int meshEndIndex = meshInfo.triangles.Length;
            if (isHaveWordArtTriangle)
            {
                meshEndIndex = meshInfo.wordArtTriangleStartIndex;
            }
            else if (isHaveEdgeTriangle)
            {
                meshEndIndex = meshInfo.edgeTriangleStartIndex;
            }
            triangles = ReadTriangles(meshInfo, meshInfo.triangleStartIndex, meshEndIndex);
            if (isHaveWordArtTriangle)
            {
                int waEndIndex = meshInfo.triangles.Length;
                if (isHaveEdgeTriangle)
                {
                    waEndIndex = meshInfo.edgeTriangleStartIndex;
                }
                wordArtTriangles = ReadTriangles(meshInfo, meshInfo.wordArtTriangleStartIndex, waEndIndex);
            }
            if (isHaveEdgeTriangle)
            {
                edgeTriangles = ReadTriangles(meshInfo, meshInfo.edgeTriangleStartIndex, meshInfo.triangles.Length);
            }

            // apply depth
            normalScaleVertices = vertices.Clone() as Vector3[];
            // SetDepth gets a fresh clone of the word-art vertices, along with whether edges exist
            // and whether the outline expands, before the vertices are scaled back by
            // generateSize.
            SharpFontMeshInfo.SetDepth(wordInfo.depth, vertices, normalScaleVertices, meshInfo, isHaveEdgeTriangle, wordInfo.outlineFilling.expand > 0);

            // restore vertices size for multi-scale
            SharpFontMeshInfo.ScaleVertices(wordInfo.generateSize, vertices, normalScaleVertices);

            // colors
            Color32 fillingColor = GenerateText.CalcFillingColor(wordInfo.hyperlinkInfo, wordInfo.charInfo.richInfo.textFilling, haveWordArt: isHaveWordArtTriangle, hasOutline: true, outlineColor: wordInfo.textFilling.color);
            // A non-transparent underLineColor overrides the computed fill colour; an alpha of 0
            // keeps the text fill.
            if (wordInfo.underLineColor.a != 0)
            {
                fillingColor = wordInfo.underLineColor;
            }

            colors = new Color32[vertices.Length];
            // With an edge range, vertices before edgeVerticeStartIndex take the fill colour and
            // the rest take the outline colour computed from the outline filling. Otherwise every
            // vertex takes the fill colour.
            if (isHaveEdgeTriangle)
            {
                // set filling color
                for (int i = 0; i < meshInfo.edgeVerticeStartIndex; ++i)
                {
                    colors[i] = fillingColor;
                }

                // set outline color
                Color32 outlineColor = GenerateText.CalcFillingColor(wordInfo.hyperlinkInfo, wordInfo.charInfo.richInfo.outlineFilling, haveWordArt: isHaveWordArtTriangle, hasOutline: true, outlineColor: wordInfo.outlineFilling.color);
                for (int i = meshInfo.edgeVerticeStartIndex; i < colors.Length; ++i)
                {
                    colors[i] = outlineColor;
                }
            }
            else
            {
                // set filling color
                for (int i = 0; i < colors.Length; ++i)
                {
                    colors[i] = fillingColor;
                }
            }
        }
    }
}
