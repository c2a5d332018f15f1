/*
 * Wraps one SharpFont face and the per-character data built from it. SetFont reads the face
 * metrics, the OS/2 Unicode range bits and a line height. Each glyph request then loads the
 * character through the face and caches a SharpFontGlyph in glyphs: SetGlyphBaseData stores only
 * metrics, while SetGlyphMeshData also builds either a quad whose bitmap goes to Font2DMapPool or
 * a triangulated mesh via DecomposeOutline, Triangulation and WordArtEffect. The face is fetched
 * again from FontPool by path whenever it is missing or disposed. Set3DFont and Set2DFont both
 * overwrite Divisor1024, so metrics are scaled by whichever ran last. SortByChinese is a separate
 * comparer that ranks names character by character.
 */
using SharpFont;
using SharpFont.TrueType;
using System.Collections.Generic;
using UnityEngine;
namespace PriviZo.FlyingText3D
{
    public class SharpFontInfo
    {
        /// <summary>
        /// Converts pixel metrics at Set3DFont's 1024-pixel size back to font units, as
        /// unitsPerEM/1024. With 2048 units per em, a 512-pixel advance becomes 1024 units.
        /// </summary>
        public float Divisor1024 = 1f;
        private List<UnicodeCharset> _unicodeCharsets = null;
        private Dictionary<char, SharpFontGlyph> _glyphs = new Dictionary<char, SharpFontGlyph>();
        private Face _face;
        public string path { get; private set; }
        /// <summary>
        /// 下标
        /// 用下标而不用str名字找。如果平台变动，得自己写判断，因为sharpfont结构体，可能会是一样的
        /// </summary>
        public int indexInList { get; set; }
        /// <summary>
        /// The face passed to SetFont is kept only when path is empty. Otherwise the getter pulls a
        /// face from FontPool by path, and does so again after DisposeFace or an outside dispose.
        /// </summary>
        internal Face face
        {
            get
            {
                if (_face == null || _face.IsDisposed)
                {
                    _face = FontPool.Get(path);
                }
                return _face;
            }
        }
        public float unitsPerEM { get; private set; }
        [System.Obsolete("Please use fullName replase.")]
        public string familyName
        {
            get { return fullName; }
            private set { fullName = value; }
        }
        public string fullName { get; private set; }
        public string family { get; private set; }

        public string displayName { get; set; }

        public int lineHeight { get; private set; }//"thisLineHeight": unitsPerEM * 1.2 
        public Dictionary<int, string> allFullName { get; set; }
        public List<UnicodeCharset> unicodeCharsets { get { return _unicodeCharsets; } }

        public int fontXMin { get; private set; }
        public int fontXMax { get; private set; }
        public int fontYMin { get; private set; }
        public int fontYMax { get; private set; }

        public Dictionary<char, SharpFontGlyph> glyphs { get { return _glyphs; } }

        /// <summary>
        /// allFullName must contain the key 1033, because fullName reads it directly and a missing
        /// key throws. unitsPerEM must be set before SetLineHeight and the Divisor1024 line, since
        /// both read it.
        /// </summary>
        public void SetFont(Face face, string path, Dictionary<int, string> allFullName)
        {
            this.path = path;
            if (string.IsNullOrEmpty(path)) _face = face;

            unitsPerEM = face.UnitsPerEM;
            family = face.FamilyName;
            fullName = allFullName[1033];
            this.allFullName = allFullName;

            fontXMin = face.BBox.Left;
            fontXMax = face.BBox.Right;
            fontYMin = face.BBox.Bottom;
            fontYMax = face.BBox.Top;
            // The OS/2 table may be absent, in which case unicodeCharsets stays null. Bit i of
            // range field n maps to charset value i + 32n. Only 27 bits of the fourth field are
            // read, so values reach 122 at most.
            OS2 OS2Table = face.GetSfntTable(SfntTag.Os2) as OS2;
            if (OS2Table != null)
            {
                ReadUnicodeRange(OS2Table.UnicodeRange1, 32, 0);
                ReadUnicodeRange(OS2Table.UnicodeRange2, 32, 32);
                ReadUnicodeRange(OS2Table.UnicodeRange3, 32, 64);
                ReadUnicodeRange(OS2Table.UnicodeRange4, 27, 96);
            }
            SetLineHeight();
            Divisor1024 = unitsPerEM * 0.0009765625f;
        }

        private Vector3 VertexToVector3(PriviZo.FlyingText3D.Triangulation.Vertex vertex)
        {
            return new Vector3((float)vertex.x, (float)vertex.y, (float)vertex.z);
        }
        /// <summary>
        /// Returns false for characters the face lacks. A character already cached returns true
        /// without reloading. Set3DFont runs first so that SetGlyphToDic records metrics at the
        /// 1024-pixel scale.
        /// </summary>
        public bool SetGlyphBaseData(char character)
        {
            if (!HasCharacter(character)) return false;
            if (_glyphs.ContainsKey(character)) return true;

            //Index to the char in the font

            Set3DFont();
            uint glyphIndex = face.GetCharIndex(character);

            //Load the glyph from the font using the index
            face.LoadGlyph(glyphIndex, LoadFlags.Default, LoadTarget.Normal);
            SetGlyphToDic(character, glyphIndex);
            return true;
        }

        /// <summary>
        /// Returns true when a matching cache entry exists and after building a new one; it returns
        /// false only when loading throws.
        /// </summary>
        public bool SetGlyphMeshData(char character, int resolution, WordInfo wordInfo)
        {
            bool haveEdge = !Mathf.Approximately(wordInfo.depth,0f);//depth的范围判断，PC:0.01~9  Android:0.002~2  IOS:0.002~2
            float outlineWidth = wordInfo.outlineFilling.expand;
            WordArtGlyphType wordArtGlyphType = wordInfo.wordArtGlyphType;
            WordArtType wordArtType = wordInfo.wordArtType;
            if (resolution < 2)
            {
                resolution = 2;
            }

            // The 2D quad path is used only when Text3DSetting.Text2D is on, with plain glyph and
            // art types and true-colour or no filling. Every other case gets a 3D mesh.
            bool toSet2D = Text3DSetting.Text2D
                && (wordArtGlyphType == WordArtGlyphType.None || wordArtGlyphType == WordArtGlyphType.Normal)
                && (wordArtType == WordArtType.None || wordArtType == WordArtType.Filling)
                && (wordInfo.textFilling.fillingType == FillingType.TrueColor || wordInfo.textFilling.fillingType == FillingType.None);
            if (toSet2D)
            {
                // A cached 2D entry is reused only if its bitmap was built at a size at least as
                // large as the one requested. The 3D check ignores size but also compares
                // wordArtGlyphType.
                if (_glyphs.ContainsKey(character) && _glyphs[character].isText2D
                        && _glyphs[character].resolution == resolution
                        && _glyphs[character].haveEdge == haveEdge
                        && _glyphs[character].outlineWidth == outlineWidth
                        && _glyphs[character].isBold == wordInfo.isBold
                        && _glyphs[character].size >= wordInfo.size)
                {
                    return true;
                }
            }
            else
            {
                if (_glyphs.ContainsKey(character) && !_glyphs[character].isText2D
                    && _glyphs[character].resolution == resolution
                    && _glyphs[character].haveEdge == haveEdge
                    && _glyphs[character].outlineWidth == outlineWidth
                    && _glyphs[character].wordArtGlyphType == wordArtGlyphType
                    && _glyphs[character].isBold == wordInfo.isBold)
                {
                    return true;
                }
            }
            Set3DFont();
            uint glyphIndex = 0;
            SharpFontGlyph glyph;
            try
            {
                glyphIndex = face.GetCharIndex(character);
                face.LoadGlyph(glyphIndex, LoadFlags.Default, LoadTarget.Normal);
            }
            catch (System.Exception e)
            {
                //Android某些字体会异常
                Log.LogError(e);
                return false;
            }
            // The base entry is created on first use; an existing entry keeps its metrics, and
            // only its mesh data is replaced below.
            if (!_glyphs.ContainsKey(character)) SetGlyphToDic(character, glyphIndex);

            glyph = _glyphs[character];
            if (toSet2D)
            {
                Outline outline = face.Glyph.Outline;
                if (outline.ContoursCount > 0 && outline.Points != null && outline.Points.Length >= 3)
                {
                    float fontSize = wordInfo.size;
                    // Quad bounds come from the 1024-pixel load, before resizing. pixels ×
                    // (size/unitsPerEM) × (unitsPerEM/1024) equals pixels × size/1024, so a
                    // 512-pixel width at size 10 gives 5.
                    float width = face.Glyph.Metrics.Width * (fontSize / unitsPerEM) * Divisor1024;
                    float height = face.Glyph.Metrics.Height * (fontSize / unitsPerEM) * Divisor1024;
                    float left = face.Glyph.Metrics.HorizontalBearingX * (fontSize / unitsPerEM) * Divisor1024;
                    float bottom = face.Glyph.Metrics.HorizontalBearingY * (fontSize / unitsPerEM) * Divisor1024 - height;

                    // Set2DFont changes both the face size and Divisor1024. The next call to
                    // either Set method restores them through Set3DFont before anything reads
                    // them.
                    Set2DFont(fontSize);
                    glyphIndex = face.GetCharIndex(character);
                    face.LoadGlyph(glyphIndex, LoadFlags.Default, LoadTarget.Light);
                    if (wordInfo.isBold)
                    {
                        outline.EmboldenXY(36, 36);
                    }
                    face.Glyph.RenderGlyph(SharpFont.RenderMode.Normal);
                    FTBitmap bitmap = face.Glyph.Bitmap;
                    if (bitmap.Width > 0 && bitmap.Rows > 0)
                    {
                        Font2DMapPool.Add(fullName, character, wordInfo.size, wordInfo.isBold, bitmap);
                        // Eight corners, all at z 0: indices 0–3 form the front and 4–7 repeat
                        // them for the back.
                        Vector3[] vertices = new Vector3[] {
                                new Vector3(left,bottom,0),
                                new Vector3(left,bottom + height,0),
                                new Vector3(left + width,bottom + height,0),
                                new Vector3(left + width,bottom,0),
                                new Vector3(left,bottom,0),
                                new Vector3(left,bottom + height,0),
                                new Vector3(left + width,bottom + height,0),
                                new Vector3(left + width,bottom,0)
                        };
                        // The back triangles are the front ones in reverse order, shifted by 4, so
                        // the back faces the opposite way.
                        int[] triangles = new int[]
                        {
                            3, 1, 2, //face front
							1, 3, 0,
							6, 5, 7, //face back
							4, 7, 5,
                        };

                        WordMesh wordMesh = new WordMesh()
                        {
                            vertices = vertices,
                            triangles = triangles,
                            subMeshCount = 1,
                            fronVerticeStartIndex = 0,
                            backVerticeStartIndex = -1,
                            edgeVerticeStartIndex = -1,
                            triangleStartIndex = 0,
                            edgeTriangleStartIndex = -1,
                            wordArtTriangleStartIndex = -1,
                        };
                        glyph.SetMeshInfo(resolution, wordMesh, haveEdge, outlineWidth, wordInfo.isBold, wordArtGlyphType, toSet2D, wordInfo.size);
                    }
                    bitmap.Dispose();
                }
            }
            else
            {

                Outline outline = face.Glyph.Outline;
                int contoursCount = outline.ContoursCount;
                if (contoursCount > 0 && outline.Points != null && outline.Points.Length >= 3)
                {
                    // PostScript-oriented outlines are reversed so every glyph reaches
                    // decomposition with the same contour orientation.
                    bool ret = outline.GetOrientation() == Orientation.PostScript;
                    if (ret)
                    {
                        outline.Reverse();
                    }
                    if (wordInfo.isBold)
                    {
                        outline.Embolden(36);
                    }

                    if (resolution < 2)
                    {
                        resolution = 2;
                    }
                    PriviZo.FlyingText3D.Triangulation.Vertex[] vertices;
                    int[] contours;
                    // If decomposition fails, the base entry stays without a mesh and true is
                    // still returned.
                    if (!DecomposeOutline.Decompose(outline, 1f / resolution, out vertices, out contours))
                    {
                        return true;
                    }
                    int contourIndex = 0;
                    int charCount = 0;
                    // Each contour's array is sized from the inclusive end indices: contours[0]+1
                    // for the first, then the difference between consecutive ends. Ends {9,19}
                    // give two arrays of 10 vertices each.
                    PriviZo.FlyingText3D.Triangulation.Vertex[] points = new PriviZo.FlyingText3D.Triangulation.Vertex[contours[contourIndex] + 1];
                    PriviZo.FlyingText3D.Triangulation.Polygon polygon = new PriviZo.FlyingText3D.Triangulation.Polygon();
                    for (int i = 0; i < vertices.Length; i++)
                    {
                        points[charCount++] = vertices[i];
                        if (i == contours[contourIndex])
                        {
                            polygon.AddContour(new PriviZo.FlyingText3D.Triangulation.Contour(points));
                            contourIndex++;
                            charCount = 0;
                            if (contourIndex < contours.Length)
                            {
                                points = new PriviZo.FlyingText3D.Triangulation.Vertex[contours[contourIndex] - contours[contourIndex - 1]];
                            }
                        }
                    }

                    PriviZo.FlyingText3D.Triangulation.Mesh meshFront = PriviZo.FlyingText3D.Triangulation.Triangulation.Triangulate(polygon);

                    Vector3[] originalVertices = new Vector3[meshFront.Vertices.Count];
                    for (int i = 0; i < meshFront.Vertices.Count; i++)
                    {
                        originalVertices[i] = VertexToVector3(meshFront.Vertices[i]);
                    }

                    WordMesh wordMesh = WordArtEffect.GetMeshInfo(wordArtGlyphType, haveEdge, outlineWidth, contoursCount, contours, meshFront, originalVertices);
                    //Android某些字体，不用确定大小比例，直接生成32和64死掉，64可以生成128不行
                    glyph.SetMeshInfo(resolution, wordMesh, haveEdge, outlineWidth, wordInfo.isBold, wordArtGlyphType, toSet2D, wordInfo.size);
                }
            }
            return true;
        }

        /// <summary>
        /// FreeType treats a zero width as equal to the height and a zero horizontal resolution as
        /// equal to the vertical one. So 1024 points at 72 dpi means 1024 pixels per em.
        /// </summary>
        internal void Set3DFont()
        {
            face.SetCharSize((Fixed26Dot6)0, (Fixed26Dot6)1024f, 0, 72);
            Divisor1024 = unitsPerEM * 0.0009765625f;
        }
        /// <summary>
        /// Sets fontSize points at 96 dpi. Divisor1024 becomes unitsPerEM/fontSize, with a zero
        /// size treated as 1 so the division never uses zero.
        /// </summary>
        internal void Set2DFont(float fontSize)
        {
            face.SetCharSize((Fixed26Dot6)0, (Fixed26Dot6)fontSize, 0, 96);
            Divisor1024 = unitsPerEM / (fontSize == 0 ? 1 : fontSize);
        }
        /// <summary>
        /// Glyph index 0 is the face's missing-glyph slot, so any positive index counts as present.
        /// Newline and tab are accepted even when the font has no glyph for them.
        /// </summary>
        public bool HasCharacter(char character)
        {
            return (face.GetCharIndex(character) > 0)
                    || (character == '\n')
                    || (character == '\t');
        }
        /// <summary>
        /// Matches against every stored name, not only fullName; a null or empty name never
        /// matches.
        /// </summary>
        public bool HasFontName(string name)
        {
            if (string.IsNullOrEmpty(name)) return false;
            return this.allFullName.ContainsValue(name);
        }
        /// <summary>
        /// Leaves path in place, so the face getter fetches from FontPool by path on its next use.
        /// </summary>
        public void DisposeFace()
        {
            if (_face != null)
            {
                if (!_face.IsDisposed)
                {
                    _face.Dispose();
                }
                _face = null;
            }
        }
        /// <summary>
        /// Reads metrics from the glyph last loaded into the face slot and scales them by the
        /// current Divisor1024, so a glyph must be loaded first.
        /// </summary>
        void  SetGlyphToDic(char character , uint glyphIndex){
            SharpFontGlyph glyph = new SharpFontGlyph();
            GlyphMetrics glyphMetrics = face.Glyph.Metrics;
            glyph.Set(
            glyphIndex,
            glyphMetrics.HorizontalAdvance.ToSingle() * Divisor1024,
            glyphMetrics.VerticalAdvance.ToSingle() * Divisor1024,
            glyphMetrics.HorizontalBearingX.ToSingle() * Divisor1024,
            glyphMetrics.HorizontalBearingY.ToSingle() * Divisor1024,
            glyphMetrics.VerticalBearingX.ToSingle() * Divisor1024,
            glyphMetrics.VerticalBearingY.ToSingle() * Divisor1024,
            glyphMetrics.Width.ToSingle() * Divisor1024,
            glyphMetrics.Height.ToSingle() * Divisor1024,
            unitsPerEM,fullName);
            _glyphs[character] = glyph;
        }
        /// <summary>
        /// Scales the bounding box so its height equals a line height of 1.2 em. With 1000 units
        /// per em, yMax 1100 and yMin -500, lineHeight is 1200. The factor 1200/1600 = 0.75 then
        /// gives yMax 825 and yMin -375, and the x bounds shrink by the same factor.
        /// </summary>
        void SetLineHeight()
        {

            lineHeight = Mathf.RoundToInt(unitsPerEM * 1.2f);

            int fontSizeYMaxAndMin = fontYMax + Mathf.Abs(fontYMin);
            float temp = (float)lineHeight / fontSizeYMaxAndMin;

            fontYMax = Mathf.RoundToInt(fontYMax * temp);
            fontYMin = Mathf.RoundToInt(fontYMin * temp);
            fontXMax = Mathf.RoundToInt(fontXMax * temp);
            fontXMin = Mathf.RoundToInt(fontXMin * temp);
        }

        /// <summary>
        /// Adds one charset value for each set bit among the low forLength bits, shifted by
        /// offsetIndex. The list is created at the first set bit.
        /// </summary>
        void ReadUnicodeRange(uint unicodeRange, int forLength, int offsetIndex)
        {
            if (unicodeRange != 0)
            {
                for (int i = 0; i < forLength; i++)
                {
                    if (((unicodeRange >> i) & 1) != 0)
                    {
                        if (_unicodeCharsets == null)
                        {
                            _unicodeCharsets = new List<UnicodeCharset>();
                        }
                        _unicodeCharsets.Add((UnicodeCharset)i + offsetIndex);
                    }
                }
            }
        }
    }
    /// <summary>
    /// 中文排序类
    /// </summary>
    class SortByChinese : System.IComparable
    {
        /// <summary>
        /// Is +1 for ascending and -1 for descending, and sets the sign of every non-zero result of
        /// CompareTo.
        /// </summary>
        private int _SortNumber = 1;

        public string Name { get; set; }

        public bool IncreasingSort
        {
            get { return _SortNumber > 0 ? true : false; }
            set { if (value) _SortNumber = 1; else _SortNumber = -1; }
        }

        /// <summary>
        /// obj's Name becomes str1 and this instance's Name becomes str2; null names compare as
        /// empty. Characters are ranked pairwise with GetSpellByOneChar, and the first difference
        /// decides: when obj's rank is higher, this instance sorts first in ascending order. With
        /// an equal prefix, the shorter name sorts first.
        /// </summary>
        public int CompareTo(object obj)
        {
            SortByChinese compare = obj as SortByChinese;
            string str1 = compare.Name;
            string str2 = this.Name;
            if (str1 == null)
                str1 = "";
            if (str2 == null)
                str2 = "";
            int nLen = System.Math.Min(str1.Length, str2.Length);
            for (int i = 0; i < nLen; i++)
            {
                int n1 = GetSpellByOneChar(str1[i]);
                int n2 = GetSpellByOneChar(str2[i]);
                if (n1 > n2)
                    return -_SortNumber;
                if (n2 > n1)
                    return _SortNumber;
            }

            // Names that rank equal on every character and have the same length compare as zero.
            if (str1.Length > str2.Length)
                return -_SortNumber;
            else if (str1.Length < str2.Length)
                return _SortNumber;
            else
                return 0;
        }

        /// <summary>
        /// Ranks one character by its bytes under Encoding.Default, whose result depends on the
        /// platform. With two or more bytes, the first two form first×256+second, which is placed
        /// in one of 26 threshold buckets to give 200 plus the bucket, or 0 outside them all. A
        /// single byte from 95 to 122 is lowered by 32, so 'a' (97) ranks with 'A' (65); any other
        /// single byte ranks as itself. No bytes gives int.MaxValue, which sorts after everything.
        /// </summary>
        public static int GetSpellByOneChar(char onechar)
        {
            //array 将保存A~Z 26个大写字母中，每个字母在GB2312中的最小的那个汉字的机内码（循《汉语大字典》排列）
            string str = onechar.ToString();
            byte[] array = System.Text.Encoding.Default.GetBytes(str);
            if (array.Length > 1)
            {
                int i1 = (int)(array[0]);
                int i2 = (int)(array[1]);
                int chrAsc = i1 * 256 + i2;
                int[] arryASC = new int[] { 45217, 45253, 45761, 46318, 46826, 47010, 47297, 47614, 48119, 48119, 49062, 49324, 49896, 50371, 50614, 50622, 50906, 51387, 51446, 52218, 52698, 52698, 52698, 52980, 53689, 54481 };
                for (int j = 0; j < 26; j++)
                {
                    int k = 55290;
                    if (j < 25) k = arryASC[j + 1];
                    if ((arryASC[j] <= chrAsc) && (chrAsc < k))
                    {
                        return 200 + j;
                    }
                }
                return 0;
            }
            else if (array.Length == 1)
            {
                if (array[0] > 94 && array[0] <= (int)'z')
                {
                    return array[0] - 32;
                }
                else
                    return array[0];
            }
            else
            {
                return int.MaxValue;
            }
        }
    }
}
