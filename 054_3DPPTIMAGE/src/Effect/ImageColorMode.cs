namespace _3DPPT_IMAGE.Effect
{
    /// <summary>
    /// Values follow declaration order from None at 0, so inserting a member shifts every later
    /// value.
    /// </summary>
    public enum ImageColorMode
    {
        None,
        /// <summary>
        /// 灰度
        /// </summary>
        GreyScale,
        
        /// <summary>
        /// 黑白 25%
        /// </summary>
        Mono25,
        
        /// <summary>
        /// 黑白 50%
        /// </summary>
        Mono50,
        
        /// <summary>
        /// 黑白 75%
        /// </summary>
        Mono75,
        
        /// <summary>
        /// 饱和度
        /// </summary>
        Standard,

        /// <summary>
        /// 水印
        /// </summary>
        WaterMark
    }
}
