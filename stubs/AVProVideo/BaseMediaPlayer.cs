// Stands in for AVPro Video's RenderHeads.Media.AVProVideo.BaseMediaPlayer: the platform player behind a
// MediaPlayer. Nothing is decoded here, so it has no frame size and no frame texture; it keeps the looping flag.
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public class BaseMediaPlayer : IMediaControl, IMediaInfo, IMediaProducer
    {
        private bool looping;

        public void SetLooping(bool looping)
        {
            this.looping = looping;
        }

        public int GetVideoWidth()
        {
            return 0;
        }

        public int GetVideoHeight()
        {
            return 0;
        }

        public Texture GetTexture()
        {
            return null;
        }

        public bool RequiresVerticalFlip()
        {
            return false;
        }
    }
}
