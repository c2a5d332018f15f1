/*
 * Lists text formatting commands a menu bar may support; Unknow comes first, so it holds value 0
 * and is the default for an uninitialized field of this enum.
 */
namespace EltaTix
{
    // ReSharper disable once InconsistentNaming
    public enum TextMenuBarSupport
    {
        Unknow,
        Font,
        size,
        Direction,
        Bold,
        Italic,
        Underline,
        Shadow,
        Strike,
        Kerning,
        Case,
        Color,
        ClearStyle,
        LeftAlign,
        CenterAlign,
        RightAlign,
        BlockAlign,//两端对齐
        StretchAlign, //分散对齐
        ItemMark,
        ItemIdentifier,
        LineSpacing,
        DecreaseIndent,
        IncreaseIndent,
        WordArt,
        Background,
    }
}
