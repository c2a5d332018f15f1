using System.ComponentModel;
using PriviZo.DataProvider.DataConvert;

namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// 行距类型
    /// </summary>
    [DataStruct]
    public enum LineSpacingType
    {
        /// <summary>
        /// 1.0倍行距
        /// </summary>
        [Description("1.0")]
        Level0,

        /// <summary>
        /// 1.5倍行距
        /// </summary>
        [Description("1.5")]
        Level1,

        /// <summary>
        /// 2.0倍行距
        /// </summary>
        [Description("2.0")]
        Level2,

        /// <summary>
        /// 2.5倍行距
        /// </summary>
        [Description("2.5")]
        Level3,

        /// <summary>
        /// 3.0倍行距
        /// </summary>
        [Description("3.0")]
        Level4,
    }
}
