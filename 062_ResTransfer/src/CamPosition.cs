namespace ResTransfer
{
    /// <summary>
    /// 相机ID
    /// </summary>
    public enum CamPosition
    {
        /// <summary>未定义</summary>
        NONE = 0,
        /// <summary>相机0</summary>
        Camera0,
        /// <summary>相机1</summary>
        Camera1,
        /// <summary>相机2</summary>
        Camera2,
    }
}
