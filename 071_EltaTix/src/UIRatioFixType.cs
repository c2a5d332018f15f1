namespace EltaTix
{
    /// <summary>
    /// UI缩放时的自适应类型
    /// </summary>
    public enum UIRatioFixType
    {
        /// <summary>
        /// Width is zero, so an unset field means fitting by width.
        /// </summary>
        Width,
        Height,
        Min,
    }
}
