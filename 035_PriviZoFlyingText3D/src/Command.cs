/*
 * Numbered codes for text formatting commands such as size, color, font, bold, superscript, caret
 * and outline, with None as the zero value.
 */
namespace PriviZo.FlyingText3D
{
    public enum Command
    {
        None = 0,
        Size = 1,
        Color = 2,
        Font = 3,
        Zpos = 4,
        Depth = 5,
        Space = 6,
        Justify = 7,
        Bold = 8,
        Italic = 9,
        Kerning = 10,
        Underline = 11,
        Strike = 12,
        Shadow = 13,
        sup = 14,
        sub = 15,
        Caret = 16,
        OutlineColor = 17,
        OutlineWidth = 18,
        HasOutline = 19,
        WordArtType = 20,
    }
}
