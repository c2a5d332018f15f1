/*
 * Font2DChar holds one rasterised glyph: its character, size, bold flag, pixel buffer and rect in
 * a Font2D atlas. Font2DMapPool gathers glyph bitmaps per font name for later packing. For each
 * character and bold flag it keeps only the largest size seen.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using SharpFont;

namespace PriviZo.FlyingText3D
{
    internal class Font2DChar
    {
        /// <summary>
        /// Write-only; assigning a bitmap stores its dimensions and buffer through SetBitmap.
        /// </summary>
        public FTBitmap bitmap
        {
            set
            {
                SetBitmap(value);
            }
        }

        public char             c;
        public float            size;
        public bool             isBold;
        public Rect             rect;
        /// <summary>
        /// A new array on each read: the four rect corners in the order min, top-left, max,
        /// bottom-right, listed twice for eight entries.
        /// </summary>
        public Vector2[]        uvs
        {
            get
            {
                return new Vector2[]
                {
                    rect.min,
                    new Vector2(rect.xMin, rect.yMax),
                    rect.max,
                    new Vector2(rect.xMax, rect.yMin),
                    rect.min,
                    new Vector2(rect.xMin, rect.yMax),
                    rect.max,
                    new Vector2(rect.xMax, rect.yMin)
                };
            }
        }
        public int              width;
        public int              height;
        public byte[]           buffer;

        public void SetBitmap(FTBitmap bitmap)
        {
            // Width comes from Pitch, the byte length of one bitmap row, so the buffer is read as
            // width by height bytes rather than by the glyph's drawn width.
            width   = bitmap.Pitch;
            height  = bitmap.Rows;
            buffer  = bitmap.BufferData;
        }
    }

    internal class Font2DMapPool
    {
        /// <summary>
        /// Per font name, the glyph list. Null until the first Add and again after Clear.
        /// </summary>
        static Dictionary<string, List<Font2DChar>> _pools = null;

        /// <summary>
        /// Exposes the live dictionary, which may be null.
        /// </summary>
        public static Dictionary<string, List<Font2DChar>> Info
        {
            get
            {
                return _pools;
            }
        }

        /// <summary>
        /// The rule matches Font2D.AddChars: a new character and bold pair is appended, and a
        /// stored one takes the new size and bitmap only when the new size is larger. Example: 'B'
        /// stored at 20, added at 32, is replaced; added at 20 again, it is ignored.
        /// </summary>
        public static void Add(string fontName, char c, float size, bool isBold, FTBitmap bitmap)
        {
            if (_pools == null)
            {
                _pools = new Dictionary<string, List<Font2DChar>>();
            }
            List<Font2DChar> buffer;
            if (_pools.TryGetValue(fontName, out buffer))
            {
                var result = buffer.Where(a => { return a.c == c && a.isBold == isBold; });
                if (result.Count() == 0)
                {
                    buffer.Add(new Font2DChar() { c = c, size = size, isBold = isBold, bitmap = bitmap });
                }
                else
                {
                    Font2DChar fc = result.ElementAt(0);
                    if (fc.size < size)
                    {
                        fc.size = size;
                        fc.bitmap = bitmap;
                    }
                }
            }
            else
            {
                List<Font2DChar> list = new List<Font2DChar>();
                list.Add(new Font2DChar() { c = c, size = size, isBold = isBold, bitmap = bitmap });
                _pools[fontName] = list;
            }
        }

        /// <summary>
        /// Sets the field back to null, so Info returns null until the next Add.
        /// </summary>
        public static void Clear()
        {
            if (_pools != null)
            {
                _pools.Clear();
            }
            _pools = null;
        }
    }
}
