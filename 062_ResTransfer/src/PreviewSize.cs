namespace ResTransfer
{
    /// <summary> 获取预览图片各规格的枚举值</summary>
    public enum PreviewSize
    {
        /// <summary> 默认</summary>
        SIZE_Default = 0,
        /// <summary>正方形边长80</summary>
        SIZE_80 = 80,
        /// <summary>正方形边长120</summary>
        SIZE_120 = 120,
        /// <summary>正方形边长160</summary>
        SIZE_160 = 160,
        /// <summary>正方形边长240</summary>
        SIZE_240 = 240,
        /// <summary>正方形边长320</summary>
        SIZE_320 = 320,
        /// <summary>正方形边长480</summary>
        SIZE_480 = 480,
        /// <summary>正方形边长640</summary>
        SIZE_640 = 640,
        /// <summary>宽960 高540</summary>
        SIZE_960 = 960,
        /// <summary>宽1920 高1080</summary>
        SIZE_1080 = 1080,
        /// <summary>宽1200 高675</summary>
        SIZE_1200 = 1200,
    }
}
