// Stands in for SharpFont's SharpFont.Internal.FaceRec: the public head of FreeType's FT_FaceRec, as laid out in
// memory (FT_Long and FT_Pos are pointer-sized on Linux).
using System;
using System.Runtime.InteropServices;

namespace SharpFont.Internal
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct FaceRec
    {
        public IntPtr num_faces;
        public IntPtr face_index;
        public IntPtr face_flags;
        public IntPtr style_flags;
        public IntPtr num_glyphs;
        public IntPtr family_name;
        public IntPtr style_name;
        public int num_fixed_sizes;
        public IntPtr available_sizes;
        public int num_charmaps;
        public IntPtr charmaps;
        public IntPtr generic_data;
        public IntPtr generic_finalizer;
        public IntPtr bbox_xMin;
        public IntPtr bbox_yMin;
        public IntPtr bbox_xMax;
        public IntPtr bbox_yMax;
        public ushort units_per_EM;
        public short ascender;
        public short descender;
        public short height;
        public short max_advance_width;
        public short max_advance_height;
        public short underline_position;
        public short underline_thickness;
        public IntPtr glyph;
        public IntPtr size;
        public IntPtr charmap;
    }
}
