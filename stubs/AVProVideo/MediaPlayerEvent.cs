// Stands in for AVPro Video's RenderHeads.Media.AVProVideo.MediaPlayerEvent: the event a player raises as a video
// opens, starts, stalls or closes.
using UnityEngine.Events;

namespace RenderHeads.Media.AVProVideo
{
    public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>
    {
        public enum EventType
        {
            MetaDataReady,
            ReadyToPlay,
            Started,
            FirstFrameReady,
            FinishedPlaying,
            Closing,
            Error,
            Stalled,
            Unstalled,
            OpenPreCacheState
        }
    }
}
