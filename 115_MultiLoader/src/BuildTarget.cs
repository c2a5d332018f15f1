/*
 * Declares build platforms as bit flags, which ScenePackageData combines with bitwise OR and
 * clears with AND NOT.
 */
namespace MultiLoader
{
    /// <summary>
    /// 打包平台API
    /// </summary>
    public enum BuildTarget
    {
        NoPlatform = 0,
        Window = 1,
        Android = 2,
        IOS = 4,
        WebGL = 8,
        PS4 = 16,
        /// <summary>
        /// 31 is 1+2+4+8+16, so every single-platform bit is set.
        /// </summary>
        AllPlatform = 31,
    }
}
