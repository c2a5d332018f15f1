namespace ResTransfer
{
    /// <summary>LOGO附件格式</summary>
    public enum LogoType
    {
        /// <summary>局部预览图</summary>
        PartResPreview = 0,
        /// <summary>缩略图</summary>
        Thumb,
        /// <summary>预览图</summary>
        Preview,
        /// <summary>GIF格式动态图</summary>
        GIF
    }
}
