using PriviZo.DataProvider.DataConvert;

namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// 文本适应类型
    /// </summary>
    [DataStruct]
    public enum TextAdaption
    {
        /// <summary>
        /// 溢出文本将丢失不显示
        /// </summary>
        NoAdaption,
        /// <summary>
        /// 只有在编辑模式下才自动调整,自动换行调整字体大小
        /// </summary>
        AdaptionByWordWhenEdit,
        /// <summary>
        /// 始终自动调整,自动换行调整字体大小
        /// </summary>
        AdaptionByWord,
        /// <summary>
        /// 超出文本框部分自动换行模糊
        /// </summary>
        NoAdaptionButWrapText,
        /// <summary>
        /// 只有在自动调整一段文本显示需要的面积超过创建文本面时候
        /// 根据这段文本创建合适大小的文本面
        /// </summary>
        IndentWhenOverflowed
    }
}
