using PriviZo.DataProvider.DataConvert;

namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// 下划线类型
    /// </summary>
    [DataStruct]
    public enum UnderLineType
    {
        /// <summary>
        /// 无下划线
        /// </summary>
        None,
        /// <summary>
        /// 单直线
        /// </summary>
        Solid,
        /// <summary>
        /// 双直线
        /// </summary>
        DoubleSolid,
        /// <summary>
        /// 虚线（-）
        /// </summary>
        Dash,
        /// <summary>
        /// 虚实-.-.-.-.
        /// </summary>
        DotDash,
        /// <summary>
        /// --..
        /// </summary>
        DotDotDash,
        /// <summary>
        /// ....
        /// </summary>
        Dotted,
        /// <summary>
        /// 长虚线（_）
        /// </summary>
        LongDash,
        /// <summary>
        /// 单波浪
        /// </summary>
        Wave,
        /// <summary>
        /// 双波浪
        /// </summary>
        DoubleWave
    }
}
