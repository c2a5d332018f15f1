/*
 * Wraps a SmashPlayController (an audio master plus a video slave) behind IMediaPlayerCtrl and
 * turns Play, Pause, Stop, Rewind and seek calls into loads, plays, pauses and unloads on it.
 * Media is loaded lazily. When Play or a seek arrives while the core player is None or Stop,
 * LoadingOnDemand reloads mediaInfo.filePath and sets loadingOnDemand. OnInitialized then either
 * starts playing or pauses and reapplies the pending seek held in seekTriggeredSeekMs. Update
 * eases a 0–1 progress value toward time / duration and raises OnProgressChanged. Awake wires the
 * controller's events, so it must run before any playback call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SmashPlayer.Src;
using SmashPlayer.Src.Core.Base;
using SmashPlayer.Src.Core;
using SmashPlayer.Src.Core.Audio;
using SmashPlayer.Src.Core.Video;
using SmashPlayer.Src.Player;

namespace QUASABEX.MediaPlayer {
    /// <summary>
    /// ps: Components List 
    /// 1. Unity MeshFilter && MeshRenderer and(or) UGUI RawImage
    /// 2. Unity AudioSource
    /// 3. SmashVideoPlayer
    /// 4. SmashAudioPlayer
    /// 5. SmashVideoRender
    /// </summary>
    [RequireComponent(typeof(SmashPlayController))]
    public class PPTMediaPlayer : MonoBehaviour, IMediaPlayerCtrl {
        private UnityEvent m_OnInitialized = new UnityEvent();
        private UnityEvent m_OnInitializedDemand = new UnityEvent();
        private ErrorOccurredEvent m_OnMovieErrorOccurred = new ErrorOccurredEvent();
        private UnityEvent m_OnMovieEnd = new UnityEvent();
        private UnityEvent m_OnTextureUpdate = new UnityEvent();
        private MediaInfo m_MediaInfo = new MediaInfo();
        private bool m_StayInCurrentFrameWhenPlayBackEnds = true;

        /// <summary>
        /// True from the moment LoadingOnDemand starts a reload until OnInitialized,
        /// OnErrorOccurred, Stop or Load clears it; while it is set, Play, Pause and Rewind return
        /// at once and SeekTimeMs reports the pending seek.
        /// </summary>
        private bool loadingOnDemand { get; set; }

        /// <summary>
        /// Reads the Initialized flag of the core player held inside the SmashPlayController.
        /// </summary>
        public bool initialized {
            get { return player.player.Initialized; }
        }

        //媒体状态
        public MediaPlayStates CurrentStates { get; set; }

        public UnityEvent OnMovieReadyOnDemand { get { return m_OnInitializedDemand; } }
        public UnityEvent OnMovieReady { get { return m_OnInitialized; } }
        public ErrorOccurredEvent OnMovieErrorOccurred { get { return m_OnMovieErrorOccurred; } }
        public UnityEvent OnMovieEnd { get { return m_OnMovieEnd; } }
        public UnityEvent OnUpdateMovie { get { return m_OnTextureUpdate; } }

        public MediaInfo mediaInfo {
            get { return m_MediaInfo; }
        }

        //时间长度
        public float DurationMs {
            get {
                return mediaInfo.duration;
            }
        }

        public int Height {
            get {
                return mediaInfo.videoHeight;
            }
        }

        public int Width {
            get {
                return mediaInfo.videoWidth;
            }
        }

        // 单曲循环播放
        public bool Isloop {
            get { return player.loop; }
            set {
                if (player.loop != value) player.loop = value;
            }
        }

        // 音量
        public float Volume {
            get {
                if (player.master != null) return player.master.volume;
                return 0;
            }
            set {
                if (player.master != null) player.master.volume = value;
            }
        }

        //视频的播放进度
        public float SeekTimeMs {
            // During an on-demand reload this returns the requested seek instead of the core
            // player's time; otherwise it converts seconds to milliseconds, e.g. 2.5 s gives 2500.
            get {
                if (loadingOnDemand) return seekTriggeredSeekMs;
                else return player.player.playTimeS * 1000;
            }
            // The value is stored first so that OnInitialized can reapply it after a reload. With
            // no media loaded (None or Stop), the setter starts a reload instead of seeking. With
            // zero duration it does nothing. Otherwise the value is clamped, e.g. 9000 with a
            // duration of 6000 seeks to 6000.
            set {
                seekTriggeredSeekMs = value;
                if (loadingOnDemand) return;
                if (player.player.playState == PlayState.None || player.player.playState == PlayState.Stop) {
                    LoadingOnDemand();
                } else {
                    if (DurationMs == 0)
                        return;
                    player.Seek(Mathf.Clamp(value, 0, DurationMs));
                }
            }
        }

        /// <summary>
        /// The getter returns false whatever the setter stores, so Stop always shows the first
        /// frame and resets progress to 0.
        /// </summary>
        public bool stayInCurrentFrameWhenPlayBackEnds {
            get { return false; }
            set { m_StayInCurrentFrameWhenPlayBackEnds = value; }
        }

        // 播放速率
        public float PlaybackRate {
            get { return player.playbackSpeed; }
            set { player.playbackSpeed = value; }
        }

        // 设置视频路径
        public string VideoPath {
            get {
                return mediaInfo.filePath;
            }
            set {
                Load(value);
            }
        }

        #region internal methods

        private ProgressChangedEvent m_OnProgressChanged = new ProgressChangedEvent();
        // 视频进度改变
        public ProgressChangedEvent OnProgressChanged {
            get {
                return m_OnProgressChanged;
            }
        }

        [SerializeField]
        private float playProgressSmoothTime = 0.8f; // 进度条平滑值
        private float m_PlayProgress = 0;

        /// <summary>
        /// Fraction for the progress bar, e.g. 1500 / 6000 = 0.25; a zero or negative duration
        /// yields 1.
        /// </summary>
        private float playProgressTarget {
            get {
                float duration = DurationMs;
                float time = SeekTimeMs;
                float progress = duration != 0 ? time / duration : 1;
                if (duration < 0)
                    progress = 1;
                return progress;
            }
        }

        /// <summary>
        /// Subscribes to the controller's initialized, failed and end events, and to the video
        /// texture updates when a slave exists.
        /// </summary>
        void Awake() {
            if (player.master != null) mediaInfo.audioInfo = player.master.audioInfo;
            if (player.slave != null) mediaInfo.videoInfo = player.slave.videoInfo;
            CurrentStates = MediaPlayStates.mpsNone;
            loadingOnDemand = false;
            player.onInitialized.AddListener(OnInitialized);
            player.onInitializeFailed.AddListener(OnErrorOccurred);
            player.onPlayEnd.AddListener(OnPlayEnd);
            if (player.slave != null) player.slave.onTextureUpdate.AddListener(OnVideoTextureUpdate);
        }

        void OnDestroy() {
            player.onPlayEnd.RemoveListener(OnPlayEnd);
            player.onInitializeFailed.RemoveListener(OnErrorOccurred);
            player.onInitialized.RemoveListener(OnInitialized);
            if (player.slave != null) player.slave.onTextureUpdate.RemoveListener(OnVideoTextureUpdate);
        }

        /// <summary>
        /// The lerp factor of 0.8 moves 80% of the remaining gap per frame, whatever the frame
        /// time; from 0 toward 0.5 it gives 0.4, then 0.48.
        /// </summary>
        void Update() {
            if (initialized) {
                playProgress = Mathf.Lerp(playProgress, playProgressTarget, playProgressSmoothTime);
            }
        }

        /// <summary>
        /// OnProgressChanged fires only when the stored value really changes.
        /// </summary>
        private float playProgress {
            get { return m_PlayProgress; }
            set {
                if (m_PlayProgress != value) {
                    m_PlayProgress = value;
                    OnProgressChanged.Invoke(m_PlayProgress);
                }
            }
        }

        void ShowFirstFrame() {
            if (player.slave != null) player.slave.ShowFirstFrame();
        }

        #endregion

        #region events

        /// <summary>
        /// A reload happens only while the core player is idle (None or Stop) and a file path is
        /// known; an empty path leaves every state unchanged.
        /// </summary>
        void LoadingOnDemand() {
            if (player.player.playState == PlayState.None || player.player.playState == PlayState.Stop) {
                if (!string.IsNullOrEmpty(mediaInfo.filePath)) {
                    loadingOnDemand = true;
                    player.Load(mediaInfo.filePath);
                }
            }
        }

        /// <summary>
        /// After a plain Load, initialization is followed at once by Stop, which unloads the media,
        /// and then by OnMovieReady. On the on-demand path, the flag is cleared before Pause and
        /// SeekTimeMs run, because both would otherwise return early. The player plays if Play
        /// requested mpsPlay; otherwise it pauses and seeks to the stored position.
        /// </summary>
        void OnInitialized() {
            if (!loadingOnDemand) {
                Stop();
                m_OnInitialized.Invoke();
            } else {
                m_OnInitializedDemand.Invoke();
                ShowFirstFrame();
                loadingOnDemand = false;
                if (CurrentStates == MediaPlayStates.mpsPlay) {
                    if (initialized) {
                        player.Play();
                    }
                } else {
                    Pause();
                    SeekTimeMs = seekTriggeredSeekMs;
                }
            }
        }

        private float seekTriggeredSeekMs = 0;

        /// <summary>
        /// Keeps the exception for IsError and resets the state so that a later Play or seek can
        /// try to load again.
        /// </summary>
        void OnErrorOccurred() {
            lastError = player.exceptionInitializeFailed;
            OnMovieErrorOccurred.Invoke(player.exceptionInitializeFailed);
            CurrentStates = MediaPlayStates.mpsNone;
            loadingOnDemand = false;
        }

        /// <summary>
        /// When not looping, the player is stopped, which unloads it and resets it to the first
        /// frame, before OnMovieEnd fires.
        /// </summary>
        void OnPlayEnd() {
            if (!Isloop) {
                Stop();
            }
            OnMovieEnd.Invoke();
        }

        /// <summary>
        /// Marks the material of each registered RawImage dirty so that UGUI redraws with the new
        /// texture contents, then forwards the notification.
        /// </summary>
        void OnVideoTextureUpdate() {
            SmashVideoPlayer play = player.slave;
            List<RawImage> UGUI = play.renderUGUIs;
            for (int i = 0; i < UGUI.Count; i++) {
                RawImage img = UGUI[i];
                if (img != null) {
                    img.SetMaterialDirty();
                }
            }
            OnUpdateMovie.Invoke();
        }


        #endregion
        #region Constructor

        [SerializeField]
        private SmashPlayController player;
        private Exception lastError = null;

        /// <summary>
        /// Returns true and fills errorMsg while a load failure is recorded; Stop clears the
        /// record.
        /// </summary>
        public bool IsError(ref string errorMsg) {
            if (lastError != null) {
                errorMsg = lastError.Message;
                return true;
            } else
                return false;
        }

        /// <summary>
        /// Loads right away rather than on demand; OnInitialized will then stop the media and raise
        /// OnMovieReady.
        /// </summary>
        public void Load(string filePath) {
            CurrentStates = MediaPlayStates.mpsNone;
            loadingOnDemand = false;
            player.Load(filePath);
        }

        /// <summary>
        /// The state is set to mpsPlay before a possible reload so that OnInitialized sees the
        /// request and starts playback once the media is ready.
        /// </summary>
        public void Play() {
            if (loadingOnDemand)
                return;
            if (CurrentStates == MediaPlayStates.mpsPlay)
                return;
            CurrentStates = MediaPlayStates.mpsPlay;
            if (initialized) {
                player.Play();
            } else
                LoadingOnDemand();
        }

        /// <summary>
        /// Pause acts only on initialized media; before that, CurrentStates is left as it is.
        /// </summary>
        public void Pause() {
            if (loadingOnDemand)
                return;
            if (CurrentStates == MediaPlayStates.mpsPause)
                return;
            if (initialized) {
                player.Pause();
                CurrentStates = MediaPlayStates.mpsPause;
            }
        }

        /// <summary>
        /// Clears the error, the state, the pending seek and the reload flag, and unloads the media
        /// if it is loaded.
        /// </summary>
        public void Stop() {
            lastError = null;
            CurrentStates = MediaPlayStates.mpsNone;
            seekTriggeredSeekMs = 0;
            loadingOnDemand = false;
            if (initialized)
                player.UnLoad();
            if (!stayInCurrentFrameWhenPlayBackEnds) {
                ShowFirstFrame();
                playProgress = 0;
            }
        }

        /// <summary>
        /// With pause true this is a full Stop. Otherwise it sets the state to play (calling Play
        /// when paused) and seeks to 0. If no media is loaded, that seek triggers an on-demand
        /// reload that then plays from 0.
        /// </summary>
        public void Rewind(bool pause) {
            if (loadingOnDemand)
                return;
            if (pause) {
                Stop();
            } else {
                if (CurrentStates == MediaPlayStates.mpsPause)
                    Play();
                else
                    CurrentStates = MediaPlayStates.mpsPlay;
                seekTriggeredSeekMs = 0;
                SeekTimeMs = 0;
            }
        }

        #endregion
    }
}
