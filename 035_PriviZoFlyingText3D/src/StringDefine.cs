namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// Resource names for cursors and materials. The fields are static but not readonly, so any
    /// code can reassign them.
    /// </summary>
    public class StringDefine
    {
        //cursor
        public static string CURSOR_INPUT_HORIZONTAL = "Cursor_Input_H";
        public static string CURSOR_INPUT_VERTICAL = "Cursor_Input_V";
        public static string CURSOR_INPUT_DRAG = "Cursor_Input_Drag";
        public static string CURSOR_FORBID = "Cursor_Forbid";
        public static string CURSOR_DEFAULT = "Cursor_Default";

        //material
        public static string TEXT_3D_MAINT = "Text3DMain";
        public static string TEXT_3D_MAIN_2D = "Text3DMain2D";
        public static string EDGE_MAT = "Text3DEdge";
        public static string RICH_EFFECT_MAT = "Text3DRichEffect";
        public static string HIGHTLIGHT_MAT = "Text3DHightlight";
        public static string BG_MAT = "Text3DBackground";
        public static string WORD_ART_MAT = "WordArtMat";
        public static string CARET_MAT = "Text3DCaret";
        public static string TEXTURE_MAT = "Text3DTexture";
        /// <summary>
        /// Material names follow the pattern in the Chinese notes below. Renaming an asset requires
        /// changing the matching string here.
        /// </summary>
        public static string TEXTURE_EMOJI = "BakedEmojis"; // it is the name of the image blob in the sharedGlyphGrid.
        public static string TEXT_EMOJI = "EmojiInfo"; // it is the path to the json data.

        //艺术字
        public static string ART_MAGMA_MAT = "WordArt_Magma";

        //艺术字样式的材质的属性名字
        //ART + 样式类型(1, 2分别代表 ART_TYPE1, ORT_TYPE2) + _ + 材质类型(MAIN, EDGE) + _MAT ==类似ART2_NEON_MAIN_MAT
        //ART + _ + 类型名字 + _材质类型(MAIN, EDGE, CAMERA, NORMAL) _MAT == 类似ART_CRYSTAL_MAIN_MAT

        //二次元 的材质
        public static string ART2_NEON_MAIN_MAT = "WordArtType2Main";
        public static string ART2_NEON_EDGE_MAT = "WordArtType2Edge";
        //水晶体 的材质
        public static string ART_CRYSTAL_MAIN_MAT = "WordArtCrystalMain";
        /// <summary>
        /// This value is a material name, while the next is a shader name. They are looked up
        /// differently.
        /// </summary>
        public static string ART_CRYSTAL_CAMERA_MAT = "Text3DCrystalCamera";
        public static string ART_CRYSTAL_CAMERA_SHADER = "OutLineRenderer";
        //简约
        public static string ART_SIMPLE_TANGENT_EDGE_MAT = "WordArtSimpleTangentEdge";

        /// <summary>
        /// Name of the word-art style configuration resource.
        /// </summary>
        public static string WORD_ART_STYLE_CONFIG = "WordArtGlyph";
    }
}
