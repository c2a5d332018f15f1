namespace HTTPModule
{
    /// <summary>
    /// The HTTP method of an NDHttpRequest.
    /// </summary>
    public enum HTTPMethods
    {
        Get,
        Post,
        Put,
        Delete
    }
}
