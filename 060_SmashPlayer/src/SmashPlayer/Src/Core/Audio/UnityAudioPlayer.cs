/*
 * Drives an AudioSource whose streamed clip pulls samples from AudioPacketProcessor.Read, while
 * this class advances a play time that releases packets from the database to that processor. The
 * streaming Init needs audioSource set first, and Init(StreamInfo) and DeInit reset the clock.
 * Each frame, either Update runs the player's own clock or Play(float) follows a master time. Both
 * stop once playEnd is set.
 */
using System;
using UnityEngine;
using SmashPlayer.Src.Core.Base;

namespace SmashPlayer.Src.Core.Audio
{
    /// <summary>
    /// Plays audio through an AudioSource: a streamed clip reads the samples of the packets played so far.
    /// The play time runs as UnityTexturePlayer's does: from the first packet's time on its own clock,
    /// or at the master player's time.
    /// </summary>
    public class UnityAudioPlayer : IUnityAudioPlayer, IUnityPlayer
    {
        public IUnityPlayerEventDispatcher eventDispatcher { get; set; }
        public AudioSource audioSource { get; set; }
        public float playTimeS { get; set; }
        public bool playIndependently { get; set; }
        public bool playEnd { get; private set; }
        public float playbackSpeed { get; set; }

        private readonly IDatabase database;
        private readonly AudioPacketProcessor packetProcessor;
        private StreamInfo mediaInfo;
        private bool play;
        /// <summary>
        /// -1 means the clock hasn't started; StartPlaying then takes database.startPts.
        /// </summary>
        private float startTime = -1;
        /// <summary>
        /// Seconds since startTime, scaled by playbackSpeed.
        /// </summary>
        private float elapsedTime;

        public UnityAudioPlayer(IDatabase database, AudioPacketProcessor packetProcessor)
        {
            if (database == null) throw new ArgumentNullException("database");
            if (packetProcessor == null) throw new ArgumentNullException("packetProcessor");
            this.database = database;
            this.packetProcessor = packetProcessor;
            playIndependently = true;
            playbackSpeed = 1.0f;
        }

        public void Init(int bufferLength, int channels, int sampleRate)
        {
            // Unity calls packetProcessor.Read to fill the clip's samples, and looping keeps the
            // clip streaming past bufferLength samples.
            audioSource.clip = AudioClip.Create("SmashAudio", bufferLength, channels, sampleRate, true, packetProcessor.Read);
            audioSource.loop = true;
        }

        public void Init(StreamInfo mediaInfo)
        {
            this.mediaInfo = mediaInfo;
            Reset();
        }

        public void DeInit()
        {
            playTimeS = 0;
            Reset();
            if (audioSource != null) audioSource.Stop();
        }

        public void Play()
        {
            play = true;
            audioSource.Play();
        }

        public void Pause()
        {
            play = false;
            audioSource.Pause();
        }

        public void Reset()
        {
            startTime = -1;
            elapsedTime = 0;
            playEnd = false;
        }

        public void Update(float deltaTime)
        {
            if (!playIndependently || !play || playEnd) return;
            if (!StartPlaying()) return;
            // Example: startTime 2.0 and elapsedTime 0.5 give 2.5, and packets up to 2.5 are
            // released before the clamp below.
            playTimeS = startTime + elapsedTime;
            PlayAtTime(playTimeS);
            // The clock only advances while decoded data is ahead of it. Otherwise the time holds
            // at processPts, e.g. 2.3, and elapsedTime stays put until decoding catches up.
            if (playTimeS < database.processPts)
                elapsedTime += deltaTime * playbackSpeed;
            else
                playTimeS = database.processPts;
            CheckPlayEnd();
        }

        public void Play(float playTimeS)
        {
            if (!play || playEnd) return;
            if (!StartPlaying()) return;
            // A master time beyond what has been decoded is clamped to processPts.
            if (playTimeS > database.processPts) playTimeS = database.processPts;
            this.playTimeS = playTimeS;
            startTime = playTimeS;
            PlayAtTime(playTimeS);
            CheckPlayEnd();
        }

        public void SeekPlay(float playTimeS)
        {
            // Unlike the Play overloads, this ignores the play and playEnd flags and doesn't clamp
            // to processPts.
            PlayAtTime(playTimeS);
            this.playTimeS = playTimeS;
        }

        /// <summary>
        /// False until a packet has come (ending the play when decoding finished without one); the first
        /// packet's time starts the clock.
        /// </summary>
        private bool StartPlaying()
        {
            if (!database.hasPts)
            {
                if (database.decodingFinished) OnPlayEnd();
                return false;
            }
            if (startTime < 0)
            {
                startTime = database.startPts;
                elapsedTime = 0;
            }
            return true;
        }

        private void PlayAtTime(float playTimeS)
        {
            if (database.CanPlay(playTimeS))
            {
                database.Play(playTimeS);
            }
        }

        private void CheckPlayEnd()
        {
            // Ends only once the database reports an end pts and the play time has reached it. For
            // AudioDatabase, that means the queue is empty and decoding has finished.
            if (database.hasEndPts && database.endPts <= playTimeS)
            {
                OnPlayEnd();
            }
        }

        private void OnPlayEnd()
        {
            playEnd = true;
            // The reported play time snaps to the stream's duration when it has one.
            if (mediaInfo != null && mediaInfo.hasDuration)
                playTimeS = mediaInfo.durationS;
            if (eventDispatcher != null)
                eventDispatcher.OnPlayEnd();
        }
    }
}
