namespace HTTPModule
{
    /// <summary>
    /// Called when a transfer is aborted.
    /// </summary>
    public delegate void OnNDAbortDelegate(NDHttpRequest request);
}
