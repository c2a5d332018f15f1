namespace Text2Audio.Interanl
{
    /// <summary>
    /// The recognition status that QISRAudioWrite and QISRGetResult write back, as the native library numbers it.
    /// </summary>
    public enum RecogStatus
    {
    }
}
