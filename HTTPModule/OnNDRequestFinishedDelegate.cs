namespace HTTPModule
{
    /// <summary>
    /// The callback of a request, on the main thread; response is null when none came.
    /// </summary>
    public delegate void OnNDRequestFinishedDelegate(NDHttpRequest originalRequest, NDHttpResponse response);
}
