namespace PriviZo.PPTParseRender
{
    /// <summary>
    /// dwCreationMode of mscms OpenColorProfile (fileapi.h creation dispositions).
    /// </summary>
    internal enum ProfileDisposition : uint
    {
        OPEN_EXISTING = 3,
    }
}
