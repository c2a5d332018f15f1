// Stands in for AVPro Video's RenderHeads.Media.AVProVideo.IMediaInfo: facts about an open video.
namespace RenderHeads.Media.AVProVideo
{
    public interface IMediaInfo
    {
        int GetVideoWidth();
        int GetVideoHeight();
    }
}
