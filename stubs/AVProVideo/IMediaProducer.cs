// Stands in for AVPro Video's RenderHeads.Media.AVProVideo.IMediaProducer: the texture a video's frames go to.
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public interface IMediaProducer
    {
        Texture GetTexture();
        bool RequiresVerticalFlip();
    }
}
