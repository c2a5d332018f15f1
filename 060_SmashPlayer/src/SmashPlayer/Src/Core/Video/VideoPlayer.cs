/*
 * Video media player. Once loading succeeds, it creates the Unity texture from the stream's width
 * and height in the chosen format, before the base success handling runs.
 */
using System;
using SmashPlayer.Src.Core.Base;
using SmashPlayer.Src.Common;
using UnityEngine;

namespace SmashPlayer.Src.Core.Video
{
    public class VideoPlayer : MediaPlayer
    {
        /// <summary>
        /// RGBA32 by default, and FFmpegUtil.convertToPixFmt accepts only the RGBA32 texture
        /// format.
        /// </summary>
        private VideoTextureFormat m_VideoTextureFormat = VideoTextureFormat.RGBA32;

        public VideoInfo videoInfo
        {
            get
            {
                return mediaInfo as VideoInfo;
            }
        }
        public VideoTextureFormat videoTextureFormat
        {
            get
            {
                return m_VideoTextureFormat;
            }
            set
            {
                m_VideoTextureFormat = value;
            }
        }

        public IUnityTexturePlayer unityTexturePlayer{get;private set;}

        public VideoPlayer(IWorkSites workSites,IUnityTexturePlayer unityTexturePlayer, IUnityPlayer unityPlayer)
            : base(workSites, unityPlayer)
        {
            if (unityTexturePlayer == null) throw new ArgumentNullException("unityTexturePlayer");
            this.unityTexturePlayer = unityTexturePlayer;
        }

        public override void OnInitSuccess()
        {
            // videoInfo is mediaInfo cast to VideoInfo, so loading must have filled in video info;
            // the texture is created before the base handler runs.
            unityTexturePlayer.Init(videoInfo.width, videoInfo.height, SmashPlayerUtil.GetVideoTextureFormat(videoTextureFormat));
            base.OnInitSuccess();
        }
    }
}
