namespace ResTransfer
{
    /// <summary>
    /// 资源运行平台
    /// </summary>
    public enum ResPlatform
    {
        /// <summary>
        /// Numbering starts at 1; the later members follow as 2 through 6.
        /// </summary>
        PC = 1,
        ANDROID,
        IOS,
        WEB,
        PSVR,
        /// <summary> 跨平台通用 （引入Resource）</summary>
        CROSS
    }
}
