// Stands in for SharpFont's SharpFont.Face: a font face opened by FreeType from a file or from bytes; names,
// metrics, character maps, SFNT names and tables, and the glyph slot.
using System;
using System.Runtime.InteropServices;
using SharpFont.TrueType;

namespace SharpFont
{
    public class Face : IDisposable
    {
        private const long FaceFlagSfnt = 1 << 3;

        private IntPtr reference;
        private GCHandle memory;

        public Face(Library library, string path)
        {
            FT.Check(FT.FT_New_Face(library.Reference, path, IntPtr.Zero, out reference));
        }

        // FreeType reads the bytes in place, so they stay pinned until the face is disposed.
        public Face(Library library, byte[] file, int faceIndex)
        {
            memory = GCHandle.Alloc(file, GCHandleType.Pinned);
            int error = FT.FT_New_Memory_Face(library.Reference, memory.AddrOfPinnedObject(), (IntPtr)file.Length, (IntPtr)faceIndex, out reference);
            if (error != 0)
            {
                memory.Free();
            }
            FT.Check(error);
        }

        public bool IsDisposed
        {
            get { return reference == IntPtr.Zero; }
        }

        private Internal.FaceRec Rec
        {
            get { return Marshal.PtrToStructure<Internal.FaceRec>(reference); }
        }

        public string FamilyName
        {
            get { return Marshal.PtrToStringAnsi(Rec.family_name); }
        }

        public ushort UnitsPerEM
        {
            get { return Rec.units_per_EM; }
        }

        public BBox BBox
        {
            get
            {
                var rec = Rec;
                return new BBox((int)rec.bbox_xMin, (int)rec.bbox_yMin, (int)rec.bbox_xMax, (int)rec.bbox_yMax);
            }
        }

        public bool IsSfnt
        {
            get { return ((long)Rec.face_flags & FaceFlagSfnt) != 0; }
        }

        public GlyphSlot Glyph
        {
            get { return new GlyphSlot(Rec.glyph); }
        }

        public CharMap CharMap
        {
            get
            {
                var charmap = Rec.charmap;
                return charmap == IntPtr.Zero ? null : new CharMap(charmap);
            }
        }

        public CharMap[] CharMaps
        {
            get
            {
                var rec = Rec;
                var maps = new CharMap[rec.num_charmaps];
                for (int i = 0; i < maps.Length; i++)
                {
                    maps[i] = new CharMap(Marshal.ReadIntPtr(rec.charmaps, i * IntPtr.Size));
                }
                return maps;
            }
        }

        public void SelectCharmap(Encoding encoding)
        {
            FT.Check(FT.FT_Select_Charmap(reference, encoding));
        }

        public void SetCharSize(Fixed26Dot6 width, Fixed26Dot6 height, uint horizontalResolution, uint verticalResolution)
        {
            FT.Check(FT.FT_Set_Char_Size(reference, (IntPtr)width.Value, (IntPtr)height.Value, horizontalResolution, verticalResolution));
        }

        public uint GetCharIndex(uint charCode)
        {
            return FT.FT_Get_Char_Index(reference, (UIntPtr)charCode);
        }

        public void LoadGlyph(uint glyphIndex, LoadFlags flags, LoadTarget target)
        {
            FT.Check(FT.FT_Load_Glyph(reference, glyphIndex, (int)flags | (int)target));
        }

        public uint GetSfntNameCount()
        {
            return FT.FT_Get_Sfnt_Name_Count(reference);
        }

        public SfntName GetSfntName(uint index)
        {
            FT.Check(FT.FT_Get_Sfnt_Name(reference, index, out var rec));
            return new SfntName(rec);
        }

        // The table FreeType has loaded for the tag, or null when the face has none.
        public object GetSfntTable(SfntTag tag)
        {
            IntPtr table = FT.FT_Get_Sfnt_Table(reference, tag);
            if (table == IntPtr.Zero)
            {
                return null;
            }
            // Every tag is read as an OS/2 record in this stub, whereas SharpFont builds the table
            // type that matches the tag it was given.
            return new OS2(Marshal.PtrToStructure<Internal.OS2Rec>(table));
        }

        public void Dispose()
        {
            if (reference == IntPtr.Zero)
            {
                return;
            }
            FT.FT_Done_Face(reference);
            reference = IntPtr.Zero;
            if (memory.IsAllocated)
            {
                memory.Free();
            }
        }
    }
}
