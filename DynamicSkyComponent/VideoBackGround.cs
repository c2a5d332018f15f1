using RenderHeads.Media.AVProVideo;
using UnityEngine;

namespace DynamicSkyComponent
{
    /// <summary>
    /// One page's background video: its object, player, camera fit, the video's id and its type (1 the
    /// dynamic sky, 0 a plain video).
    /// </summary>
    public class VideoBackGround
    {
        public GameObject videoGo;
        public MediaPlayer player;
        public FitCamera fitCamera;
        public int videoId;
        public int videoType;
    }
}
