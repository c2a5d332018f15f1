namespace PriviZo.PPTParseRender
{
    /// <summary>
    /// dwDesiredAccess of mscms OpenColorProfile (icm.h).
    /// </summary>
    internal enum ProfileAccess : uint
    {
        PROFILE_READ = 1,
    }
}
