/*
 * Read-only view over a VideoInfo. Each property reads straight from the wrapped object, so values
 * follow that object, and nothing can be set through this class.
 */
using System;
using SmashPlayer.Src.Core.Exceptions;

namespace SmashPlayer.Src.Core.Video
{
    public class MediaVideoInfo 
    {
        private VideoInfo _videoInfo;
        public MediaVideoInfo(VideoInfo videoInfo)
        {
            // A null VideoInfo is refused up front, so the getters need no null check.
            if (videoInfo == null) throw new ArgumentNullException("videoInfo");
            _videoInfo = videoInfo;
        }
        public string filePath
        {
            get
            {
                return _videoInfo.filePath;
            }
        }
        public bool hasDuration
        {
            get
            {
                return _videoInfo.hasDuration;
            }
        }
        public float durationS
        {
            get
            {
                return _videoInfo.durationS;
            }

        }
        public int width
        {
            get
            {
                return _videoInfo.width;
            }
        }

        public int height
        {
            get
            {
                return _videoInfo.height;
            }
        }
    }
}
