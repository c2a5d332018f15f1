// Stands in for AVPro Video's RenderHeads.Media.AVProVideo.MediaPlayer: the video player component. It keeps the
// path it was asked to open and raises Closing when the video is closed; no video is decoded.
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public class MediaPlayer : MonoBehaviour
    {
        public enum FileLocation
        {
            AbsolutePathOrURL,
            RelativeToProjectFolder,
            RelativeToStreamingAssetsFolder,
            RelativeToDataFolder,
            RelativeToPersistentDataFolder
        }

        public string m_VideoPath;
        private FileLocation m_VideoLocation;
        private bool m_AutoStart = true;

        private readonly MediaPlayerEvent events = new MediaPlayerEvent();
        private BaseMediaPlayer player;

        public MediaPlayerEvent Events
        {
            get { return events; }
        }

        public IMediaControl Control
        {
            get { return player; }
        }

        public IMediaInfo Info
        {
            get { return player; }
        }

        public IMediaProducer TextureProducer
        {
            get { return player; }
        }

        public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay = true)
        {
            CloseVideo();
            m_VideoLocation = location;
            m_VideoPath = path;
            m_AutoStart = autoPlay;
            player = new BaseMediaPlayer();
            // Always returns true and opens nothing, whereas AVPro opens the file and returns
            // false when it can't.
            return true;
        }

        public void Stop()
        {
            // Here Stop only clears auto-start; AVPro's Stop stops playback.
            m_AutoStart = false;
        }

        public void CloseVideo()
        {
            if (player == null)
            {
                return;
            }
            events.Invoke(this, MediaPlayerEvent.EventType.Closing, ErrorCode.None);
            player = null;
        }
    }
}
