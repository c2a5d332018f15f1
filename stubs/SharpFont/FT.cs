// Stands in for SharpFont's SharpFont.FT: the FreeType functions the binding calls, from libfreetype.so.6.
using System;
using System.Runtime.InteropServices;

namespace SharpFont
{
    internal static class FT
    {
        private const string FreeTypeDll = "libfreetype.so.6";

        [DllImport(FreeTypeDll)]
        internal static extern int FT_Init_FreeType(out IntPtr alibrary);

        [DllImport(FreeTypeDll)]
        internal static extern int FT_New_Face(IntPtr library, string filepathname, IntPtr face_index, out IntPtr aface);

        [DllImport(FreeTypeDll)]
        internal static extern int FT_New_Memory_Face(IntPtr library, IntPtr file_base, IntPtr file_size, IntPtr face_index, out IntPtr aface);

        [DllImport(FreeTypeDll)]
        internal static extern int FT_Done_Face(IntPtr face);

        [DllImport(FreeTypeDll)]
        internal static extern int FT_Select_Charmap(IntPtr face, Encoding encoding);

        [DllImport(FreeTypeDll)]
        internal static extern int FT_Set_Char_Size(IntPtr face, IntPtr char_width, IntPtr char_height, uint horz_resolution, uint vert_resolution);

        [DllImport(FreeTypeDll)]
        internal static extern uint FT_Get_Char_Index(IntPtr face, UIntPtr charcode);

        [DllImport(FreeTypeDll)]
        internal static extern int FT_Load_Glyph(IntPtr face, uint glyph_index, int load_flags);

        [DllImport(FreeTypeDll)]
        internal static extern int FT_Render_Glyph(IntPtr slot, RenderMode render_mode);

        [DllImport(FreeTypeDll)]
        internal static extern uint FT_Get_Sfnt_Name_Count(IntPtr face);

        [DllImport(FreeTypeDll)]
        internal static extern int FT_Get_Sfnt_Name(IntPtr face, uint idx, out Internal.SfntNameRec aname);

        [DllImport(FreeTypeDll)]
        internal static extern IntPtr FT_Get_Sfnt_Table(IntPtr face, SfntTag tag);

        [DllImport(FreeTypeDll)]
        internal static extern int FT_Outline_Decompose(IntPtr outline, ref Internal.OutlineFuncsRec func_interface, IntPtr user);

        [DllImport(FreeTypeDll)]
        internal static extern int FT_Outline_Embolden(IntPtr outline, IntPtr strength);

        [DllImport(FreeTypeDll)]
        internal static extern int FT_Outline_EmboldenXY(IntPtr outline, IntPtr xstrength, IntPtr ystrength);

        [DllImport(FreeTypeDll)]
        internal static extern Orientation FT_Outline_Get_Orientation(IntPtr outline);

        [DllImport(FreeTypeDll)]
        internal static extern void FT_Outline_Reverse(IntPtr outline);

        // Throws when a FreeType call returned an error code.
        internal static void Check(int error)
        {
            // A nonzero code becomes an InvalidOperationException that carries only the number in
            // this stub, whereas SharpFont throws its own FreeTypeException holding the Error
            // value.
            if (error != 0)
            {
                throw new InvalidOperationException("FreeType error " + error);
            }
        }
    }
}
