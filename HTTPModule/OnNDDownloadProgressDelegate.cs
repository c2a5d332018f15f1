namespace HTTPModule
{
    /// <summary>
    /// How much of a download's body is received (downloadLength is -1 while unknown).
    /// </summary>
    public delegate void OnNDDownloadProgressDelegate(NDHttpRequest request, int downloaded, int downloadLength);
}
