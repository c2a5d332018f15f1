namespace FrameworkCore.VLSerialize
{
    /// <summary>
    /// The serialised forms; only JSON reads and writes files.
    /// </summary>
    public enum VLSerializeType
    {
        NONE,
        JSON,
        XML,
        PROTO
    }
}
