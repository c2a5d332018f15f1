namespace ResTransfer.RequestService
{
    //阶段性回调
    /// <summary>上传任务完成后回调</summary>
    /// <param name="result">完成的情况</param>
    public delegate void UploadFinished(UploadResult result);
}
