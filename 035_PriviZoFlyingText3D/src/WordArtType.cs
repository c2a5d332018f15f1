using PriviZo.DataProvider.DataConvert;

namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// 艺术字类型
    /// </summary>
    [DataStruct]
    public enum WordArtType
    {
        /// <summary>
        /// 非艺术字
        /// </summary>
        None ,
        /// <summary>
        /// 漫谈交锋
        /// </summary>
        Magma,
        /// <summary>
        /// 霓光渐写
        /// </summary>
        Neon,
        /// <summary>
        /// 填充叠影
        /// </summary>
        Filling,
        /// <summary>
        /// 变幻水晶
        /// </summary>
        Crystal,
        /// <summary>
        /// 咏网罗名
        /// </summary>
        SimpleTangent,
        /// <summary>
        /// 下划线（不是背景艺术字）
        /// </summary>
        WORD_UNDERLINE
    }
}
