namespace EltaTix.UI.ScreenAdapt
{
    /// <summary>
    /// 横向适配接口
    /// </summary>
    public interface IHoriAdapt
    {
        /// <summary>
        /// 优先级，0为最高
        /// </summary>
        int Priority { get; }
        /// <summary> 默认输出宽度 </summary>
        float DefaultWidth { get; }
        /// <summary> 真实输出宽度 </summary>
        float RealWidth { get; }
        /// <summary>
        /// 收缩适配
        /// </summary>
        /// <param name="shrinkWidth">需要收缩的宽度</param>
        /// <param name="usedWidth">收缩了多少</param>
        bool ShrinkAdapt(float shrinkWidth, out float usedWidth);
        /// <summary>
        /// 扩张适配
        /// </summary>
        /// <param name="expandWidth">需要扩大的宽度</param>
        /// <param name="usedWidth">扩大了多少</param>
        bool ExpandAdapt(float expandWidth, out float usedWidth);
    }
}
