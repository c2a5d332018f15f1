/*
 * Plays audio by extending MediaPlayer with a separate audio output object. Once the media has
 * loaded, that output is set up with the stream's channel count and sample rate.
 */
using System;
using SmashPlayer.Src.Core.Base;

#pragma warning disable 219
namespace SmashPlayer.Src.Core.Audio
{
    public class AudioPlayer : MediaPlayer
    {
        public AudioInfo audioInfo
        {
            // This is null when the stream info is not an AudioInfo, because the cast uses as.
            get { return mediaInfo as AudioInfo; }
        }

        public IUnityAudioPlayer unityAudioPlayer { get; private set; }

        public AudioPlayer(IWorkSites workSites, IUnityAudioPlayer unityAudioPlayer, IUnityPlayer unityPlayer)
            : base(workSites, unityPlayer)
        {
            if (unityAudioPlayer == null) throw new ArgumentNullException("unityAudioPlayer");
            this.unityAudioPlayer = unityAudioPlayer;
        }

        public override void OnInitSuccess()
        {
            // This runs before base.OnInitSuccess, so the audio output is ready before the base
            // raises the initialized event and possibly starts playback through playOnLoaded.
            unityAudioPlayer.Init(65536, audioInfo.channels, audioInfo.sampleRate);
            base.OnInitSuccess();
        }
    }
}
#pragma warning restore 219
