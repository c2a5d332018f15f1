using System.ComponentModel;
using PriviZo.DataProvider.DataConvert;

namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// 文本方向
    /// </summary>
    [DataStruct]
    public enum TextDirection
    {
        /// <summary>
        /// 横排
        /// </summary>
        [Description("横排")]
        Horizontal,
        /// <summary>
        /// 竖排
        /// </summary>
        [Description("竖排")]
        Vertical,
        /// <summary>
        /// 所有文字旋转90度
        /// </summary>
        [Description("所有文字旋转90°")]
        Rotate90,
        /// <summary>
        /// 所有文字旋转270°
        /// </summary>
        [Description("所有文字旋转270°")]
        Rotate270,
        /// <summary>
        /// 堆积（暂时不支持）
        /// </summary>
        [Description("堆积")]
        Accumulation
    }
}
