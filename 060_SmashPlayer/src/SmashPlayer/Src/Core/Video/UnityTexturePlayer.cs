/*
 * Drives video playback time on the Unity side and tells the database which decoded frames are
 * due. In independent mode, Update advances a clock of startTime plus elapsedTime, scaled by
 * playbackSpeed. Otherwise the host calls Play with its own time. Both paths hold the clock at
 * database.processPts, so playback waits for decoding, and both raise OnPlayEnd once. A stream
 * without timestamps ends only when decoding finishes.
 */
using System;
using UnityEngine;
using SmashPlayer.Src.Core.Base;
using SmashPlayer.Src.Common;

namespace SmashPlayer.Src.Core.Video
{
    public class UnityTexturePlayer : IUnityTexturePlayer, IUnityPlayer
    {
        /// <summary>
        /// Raised on every CreateVideoTexture call, including when the existing texture is kept.
        /// </summary>
        public OnVoidHandler onTextureCreatedEvent;
        public IUnityPlayerEventDispatcher eventDispatcher { get; set; }
        public Texture2D texture { get; private set; }
        public IDatabase database { get; private set; }
        public ITextureUpdate textureUpdate { get; private set; }
        private StreamInfo mediaInfo { get; set; }
        public float playTimeS { get; set; }
        /// <summary>
        /// True by default. When false, Update does nothing and time comes only from Play(float).
        /// </summary>
        public bool playIndependently { get; set; }
        public bool playEnd { get; set; }
        private float m_PlaybackSpeed = 1.0f;

        public float playbackSpeed
        {
            get
            {
                return this.m_PlaybackSpeed;
            }
            set
            {
                if (m_PlaybackSpeed != value)
                    m_PlaybackSpeed = value;
            }
        }

        private VideoDatabase videoDatabase
        {
            get
            {
                return database as VideoDatabase;
            }
        }
        private bool play { get; set; }
        /// <summary>
        /// -1 marks a clock that has not started, and CheckPlayInit then takes the first frame's
        /// timestamp.
        /// </summary>
        private float m_StartTime = -1;
        private float startTime
        {
            get
            {
                return m_StartTime;
            }
            set
            {
                m_StartTime = value;
            }
        }
        private float elapsedTime { get; set; }

        public UnityTexturePlayer( IDatabase database, ITextureUpdate textureUpdate)
        {
            if (database == null) throw new ArgumentNullException("database");
            if (textureUpdate == null) throw new ArgumentNullException("textureUpdate");
            this.database = database;
            this.textureUpdate = textureUpdate;
            playIndependently = true;
        }

        /// <summary>
        /// Stores the stream info OnPlayEnd reads and resets the clock; the texture comes from the
        /// other Init.
        /// </summary>
        public void Init(StreamInfo mediaInfo)
        {
            this.mediaInfo = mediaInfo;
            Reset();
        }

        /// <summary>
        /// The texture is handed to textureUpdate only after it exists, so frames have somewhere to
        /// be drawn.
        /// </summary>
        public void Init(int width, int height, TextureFormat textureFormat)
        {
            CreateVideoTexture(width, height, textureFormat);
            textureUpdate.TextureUpdate(texture);
        }

        public void DeInit()
        {
            playTimeS = 0;
            Reset();
        }

        public void OnDestroy()
        {
            if (texture != null)
            {
                SmashPlayerUtil.Destroy(texture);
                texture = null;
            }
        }

        /// <summary>
        /// A texture with matching width and height is kept. A different size destroys it and
        /// builds a new one without mipmaps, with bilinear filtering and clamped wrapping.
        /// </summary>
        private void CreateVideoTexture(int width, int height, UnityEngine.TextureFormat textureFormat)
        {
            if (texture != null && (texture.width != width || texture.height != height))
            {
                SmashPlayerUtil.Destroy(texture);
                texture = null;
            }
            if (texture == null)
            {
                texture = new Texture2D(width, height, textureFormat, false);
                texture.filterMode = FilterMode.Bilinear;
                texture.wrapMode = TextureWrapMode.Clamp;
            }
            if (onTextureCreatedEvent != null)
                onTextureCreatedEvent();
        }


        #region 播放控制
        public void Play()
        {
            play = true;
        }
        public void Pause()
        {
            play = false;
        }

        /// <summary>
        /// Returns the clock to not started, so the next tick restarts from database.startPts.
        /// </summary>
        public void Reset()
        {
            startTime = -1;
            elapsedTime = 0;
            playEnd = false;
        }
        public void Update(float deltaTime)
        {
            if (!playIndependently) return;
            // playbackSpeed scales time, e.g. a 0.016 s frame at speed 2 advances 0.032 s.
            PlayIndependently(deltaTime * playbackSpeed);
        }
        private void PlayIndependently(float deltaTime)
        {
            if (!play) return;
            if (playEnd) return;

            //没视频帧的时间戳，依赖解码通知播放
            if (!database.hasPts)
            {
                // With no timestamps there is no clock, so the only end condition is that decoding
                // has finished.
                CheckPlayEnd_SeekFrameAtTheEnd(database.decodingFinished);
                return;
            }

            //有视频帧的才执行
            //仅用第一帧时间戳作为起始。
            CheckPlayInit(database.startPts);

            // For example, a start of 2.0 and elapsed 0.5 give 2.5, and frames up to that time are
            // shown.
            playTimeS = startTime + elapsedTime;
            PlayAtTime(playTimeS);
            PlayTimeUp(database.processPts, deltaTime);
            CheckPlayEnd_Normal(database.hasEndPts, database.endPts);
        }

        private void CheckPlayInit(float startPts)
        {
            if (startTime < 0)
            {
                startTime = startPts;
                elapsedTime = 0;
                playEnd = false;
            }
        }
        private void CheckPlayEnd_SeekFrameAtTheEnd(bool decodingFinished)
        {
            if (!playEnd & decodingFinished)
            {
                OnPlayEnd();
            }
        }
        /// <summary>
        /// Ends once the database reports an end and playTimeS has reached endPts.
        /// </summary>
        private void CheckPlayEnd_Normal(bool hasEndPts, float endPts)
        {
            if (!playEnd & hasEndPts && endPts <= playTimeS)
            {
                OnPlayEnd();
            }
        }
        /// <summary>
        /// Time advances only while below processPts; otherwise playTimeS is clamped to it and
        /// elapsedTime stops. For example, 2.5 with processPts 2.4 becomes 2.4 until decoding
        /// catches up.
        /// </summary>
        private void PlayTimeUp(float maxTime, float deltaTime)
        {
            if (playTimeS < maxTime)
                elapsedTime += deltaTime;
            else
                playTimeS = maxTime;
        }
        /// <summary>
        /// Snaps playTimeS to the full duration when one is known, then notifies the dispatcher.
        /// playEnd blocks further ticks until Reset.
        /// </summary>
        private void OnPlayEnd()
        {
            playEnd = true;
            if (mediaInfo.hasDuration)
                playTimeS = mediaInfo.durationS;
            if (eventDispatcher != null)
                eventDispatcher.OnPlayEnd();
        }
        public void PlayAtTime(float playTimeS)
        {
            if (database.CanPlay(playTimeS))
            {
                database.Play(playTimeS);
            }
        }
        #endregion

        #region 播放与Unity时间轴绑定。
        public void Play(float playTimeS)
        {
            if (!play) return;
            if (playEnd) return;
            if (!database.hasPts)
            {
                CheckPlayEnd_SeekFrameAtTheEnd(database.decodingFinished);
                return;
            }
                
            CheckPlayInit(database.startPts);

            //播放超前就等待
            if (playTimeS > database.processPts) playTimeS = database.processPts;
            // Host time past processPts has already been cut down to it, so playback waits.
            // startTime and elapsedTime follow, so independent mode would resume from here.
            this.playTimeS = playTimeS;
            startTime = playTimeS;
            elapsedTime = 0;

            PlayAtTime(playTimeS);
            CheckPlayEnd_Normal(database.hasEndPts, database.endPts);
        }

        #endregion

        #region 用于按帧Seek，对齐位置。
        //seek到后馬上定位到指定时间位置,用于Seek。
        public void SeekPlay(float playTimeS)
        {
            // Shows the frame for the seek time and sets the clock, skipping the play and end
            // checks.
            PlayAtTime(playTimeS);
            this.playTimeS = playTimeS;
        }

        /// <summary>
        /// True while the host should hold back, meaning timestamps exist and the requested time is
        /// past processPts. False after the end, or once a stream without timestamps has finished
        /// decoding.
        /// </summary>
        public bool Wait(float playTimeS)
        {

            if (playEnd) return false;
            if (!database.hasPts && database.decodingFinished) return false;
            return database.hasPts && playTimeS > database.processPts;
        }
        #endregion


    }
}
