namespace PriviZo.ActionComponent
{
    /// <summary>
    /// The text property a font effect changes.
    /// </summary>
    public enum TextEffectStyle
    {
        None,
        TextFontSize,
        TextFontBold,
        TextFontItalic,
        TextFontStyle,
    }
}
