namespace ResTransfer.RequestInterface
{
    /// <summary>上传文件完成回调</summary>
    /// <param name="result">上传队列集合</param>
    internal delegate void UploadFileFinished(UploadFileResult result);
}
