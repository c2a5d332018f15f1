/*
 * Obsolete paragraph symbol styles, each with a Chinese Description label for display; None is
 * zero, so it is the default value of an unset field.
 */
using System;
using System.ComponentModel;
using PriviZo.DataProvider.DataConvert;

namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// 段落符号类型（已弃用）
    /// </summary>
    [DataStruct]
    [Obsolete("Please don't use this.")]
    public enum ParagraphMarksType
    {
        [Description("无")]
        None = 0,
        [Description("圆形")]
        Circular,
        [Description("方块")]
        Square,
        [Description("菱形")]
        Diamond,
        [Description("方框")]
        Box,
        [Description("勾选")]
        Check,
        [Description("箭头")]
        Arrow,
        [Description("圆点")]
        Point
    }
}
