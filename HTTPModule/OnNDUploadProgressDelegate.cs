namespace HTTPModule
{
    /// <summary>
    /// How much of a request's body is sent.
    /// </summary>
    public delegate void OnNDUploadProgressDelegate(NDHttpRequest request, long uploaded, long uploadLength);
}
