/*
 * Kinds of paragraph parameters; None is zero, so it is the default value of an unset field.
 */
using PriviZo.DataProvider.DataConvert;

namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// 段落参数类型
    /// </summary>
    [DataStruct]
    public enum ParagraphParamType
    {
        None = 0,
        Index,
        JustifyType,
        LineSpacing,
        PaddingLeft,
        BeforeParagraphLineSpacing,
        AfterParagraphLineSpacing,
        TextNumberType,
        ParagraphExtendType
    }
}
