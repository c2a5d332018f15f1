// Stands in for SharpFont's SharpFont.FTBitmap: the rendered bitmap of the loaded glyph (rows, width, pitch and
// a copy of its bytes).
using System;
using System.Runtime.InteropServices;

namespace SharpFont
{
    public class FTBitmap : IDisposable
    {
        private readonly Internal.BitmapRec rec;

        internal FTBitmap(Internal.BitmapRec rec)
        {
            this.rec = rec;
        }

        public int Width
        {
            get { return (int)rec.width; }
        }

        public int Rows
        {
            get { return (int)rec.rows; }
        }

        public int Pitch
        {
            get { return rec.pitch; }
        }

        public byte[] BufferData
        {
            get
            {
                var data = new byte[(int)rec.rows * Math.Abs(rec.pitch)];
                if (rec.buffer != IntPtr.Zero)
                {
                    Marshal.Copy(rec.buffer, data, 0, data.Length);
                }
                return data;
            }
        }

        // The bitmap belongs to its glyph slot, which FreeType frees with the face.
        public void Dispose()
        {
        }
    }
}
