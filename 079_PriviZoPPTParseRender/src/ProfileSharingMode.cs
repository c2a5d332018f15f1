namespace PriviZo.PPTParseRender
{
    /// <summary>
    /// dwShareMode of mscms OpenColorProfile (winnt.h file share flags).
    /// </summary>
    internal enum ProfileSharingMode : uint
    {
        FILE_SHARE_READ = 1,
    }
}
