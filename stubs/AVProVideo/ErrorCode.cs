// Stands in for AVPro Video's RenderHeads.Media.AVProVideo.ErrorCode: what went wrong with a video, if anything.
namespace RenderHeads.Media.AVProVideo
{
    public enum ErrorCode
    {
        None,
        LoadFailed,
        DecodeFailed
    }
}
