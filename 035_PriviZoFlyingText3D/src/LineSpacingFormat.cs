using System.ComponentModel;
using PriviZo.DataProvider.DataConvert;

namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// 行距格式
    /// </summary>
    [DataStruct]
    public enum LineSpacingFormat
    {
        /// <summary>
        /// 无行距格式
        /// </summary>
        [Description("无")]
        None = -1,
        /// <summary>
        /// 1.0倍行距
        /// </summary>
        [Description("1.0")]
        Ratio_1_0,
        /// <summary>
        /// 1.5倍行距
        /// </summary>
        [Description("1.5")]
        Ratio_1_5,
        /// <summary>
        /// 2.0倍行距
        /// </summary>
        [Description("2.0")]
        Ratio_2_0,
        /// <summary>
        /// 2.5倍行距
        /// </summary>
        [Description("2.5")]
        Ratio_2_5,
        /// <summary>
        /// 3.0倍行距
        /// </summary>
        [Description("3.0")]
        Ratio_3_0,
        /// <summary>
        /// 固定值行距
        /// </summary>
        [Description("固定值")]
        FixedValue,
        /// <summary>
        /// 多行行距
        /// </summary>
        [Description("多倍行距")]
        Ratio_Mulit
    }
}
