namespace ResTransfer.TaskMgr
{
    /// <summary>文件的状态</summary>
    public enum UploadStatus
    {
        /// <summary>等待上传</summary>
        Waiting,
        /// <summary>正在上传</summary>
        Uploading,
        /// <summary>上传成功</summary>
        Success,
        /// <summary>上传失败</summary>
        Failded

    }
}
