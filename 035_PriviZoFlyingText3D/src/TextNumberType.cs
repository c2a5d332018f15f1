/*
 * Numbering styles for paragraphs: None is 0, the obsolete fixed bullet shapes take 1 through 7,
 * and the numeric and lettered styles restart at 8. Symbol is set explicitly to 15, so it sits
 * just past the last numbered style and collides with no other value. The enum is marked as a data
 * structure, so these stored integers must stay fixed.
 */
using System;
using PriviZo.DataProvider.DataConvert;

namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// 段落文字编号类型
    /// </summary>
    [DataStruct]
    public enum TextNumberType
    {
        None = 0,
        /// <summary>
        /// 实心大圈（已弃用）
        /// </summary>
        [Obsolete("Please use Symbol replace.")]
        FillBigCircle,
        /// <summary>
        /// 实心正方形（已弃用）
        /// </summary>
        [Obsolete("Please use Symbol replace.")]
        FillSquare,
        /// <summary>
        /// 实心菱形（已弃用）
        /// </summary>
        [Obsolete("Please use Symbol replace.")]
        FillDiamond,
        /// <summary>
        /// 空心正方（已弃用）
        /// </summary>
        [Obsolete("Please use Symbol replace.")]
        HollowSquare,
        /// <summary>
        /// 勾（已弃用）
        /// </summary>
        [Obsolete("Please use Symbol replace.")]
        Mark,
        /// <summary>
        /// 箭头（已弃用）
        /// </summary>
        [Obsolete("Please use Symbol replace.")]
        Arrow,
        /// <summary>
        /// 实心圆（已弃用）
        /// </summary>
        [Obsolete("Please use Symbol replace.")]
        FillCircle,

        /// <summary>
        /// Set explicitly to 15, one past ChineseNumerals (14).
        /// </summary>
        Symbol = 15,

        /// <summary>
        /// Explicitly 8, so CircleNumber is 9, RomanNumeral 10, Capital 11,
        /// LowercaseRightParenthesis 12, Lowercase 13 and ChineseNumerals 14.
        /// </summary>
        NormalNumber = 8,
        CircleNumber,
        RomanNumeral,
        Capital,
        LowercaseRightParenthesis,
        Lowercase,
        ChineseNumerals,
    }
}
