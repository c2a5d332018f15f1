// Stands in for AVPro Video's RenderHeads.Media.AVProVideo.IMediaControl: playback settings of an open video.
namespace RenderHeads.Media.AVProVideo
{
    public interface IMediaControl
    {
        void SetLooping(bool looping);
    }
}
