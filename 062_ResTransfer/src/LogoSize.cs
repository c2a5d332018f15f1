namespace ResTransfer
{
    /// <summary>LOG图片尺寸</summary>
    public enum LogoSize
    {
        /// <summary>未定义</summary>
        NONE = 0,

        /// <summary>256*144</summary>
        Size0,

        /// <summary>256*256</summary>
        Size1,

        /// <summary>512*512</summary>
        Size2,

        /// <summary>427*240</summary>
        Size3,

        /// <summary>854*480</summary>
        Size4
    }
}
