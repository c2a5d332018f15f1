/*
 * Fluency is value 0, so it is the default quality.
 */
namespace EltaTix
{
    /// <summary>
    /// 屏幕录制的视频质量类型，四个类型依次为：流畅，清晰，高清，自定义
    /// </summary>
    public enum VideoRecorderQualityType
    {
        Fluency,
        Clearly,
        HighQuality,
        UserDefined,
    }
}
