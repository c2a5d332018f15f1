/*
 * Wraps a PPTMediaPlayer so at most one load is outstanding at a time, and re-exposes its ready,
 * end, error and progress events. The constructor turns on play-on-load, caches the starting
 * texture of the RawImage and subscribes to the player's events; Dispose removes those
 * subscriptions. While a load is pending, further Load calls only remember the latest path, and
 * the ready or error handler then starts that path instead of reporting. Play and Replay do
 * nothing until the pending load finishes, and Stop restores the cached texture and clears the
 * pending state.
 */
using System;
using QUASABEX.MediaPlayer;
using SmashPlayer.Src.UnityComponent;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EltaTix
{
    public class PPTMediaPlayerWarp : IDisposable
    {
        private PPTMediaPlayer _pptMediaPlayer;

        /// <summary>
        /// True from a started load until a ready or error notice arrives with nothing queued, or
        /// until Stop.
        /// </summary>
        private bool _isLoadingVideo;

        public bool IsLoadingVideo => _isLoadingVideo;

        /// <summary>
        /// Latest path requested during a pending load; each new request overwrites it, so
        /// intermediate paths are dropped.
        /// </summary>
        private string _nextVideoName;

        public MediaPlayStates CurrentStates => _pptMediaPlayer?.CurrentStates ?? MediaPlayStates.mpsNone;

        public UnityEvent OnMovieReady = new UnityEvent();

        public UnityEvent OnMovieEnd = new UnityEvent();

        public ExceptionUnityEvent OnMovieErrorOccurred = new ExceptionUnityEvent();

        public FloatUnityEvent OnProgressChanged = new FloatUnityEvent();

        public bool Isloop
        {
            get => _pptMediaPlayer?.Isloop ?? false;
            set
            {
                if(_pptMediaPlayer != null) _pptMediaPlayer.Isloop = value;
            }
        }

        private readonly Texture _defaultTexture;

        public PPTMediaPlayerWarp(PPTMediaPlayer pptMediaPlayer)
        {
            _pptMediaPlayer = pptMediaPlayer;
            _pptMediaPlayer.GetComponent<SmashPlayController>().playOnLoaded = true;
            // Captured before any video plays so Stop can put the RawImage back to its starting
            // texture.
            _defaultTexture = _pptMediaPlayer.GetComponent<RawImage>()?.texture;
            _pptMediaPlayer.OnMovieReady.AddListener(OnMovieReadyEvent);
            _pptMediaPlayer.OnMovieEnd.AddListener(OnMovieEndEvent);
            _pptMediaPlayer.OnMovieErrorOccurred.AddListener(OnMovieErrorOccurredEvent);
            _pptMediaPlayer.OnProgressChanged.AddListener(OnProgressChangedEvent);
        }

        public void Dispose()
        {
            if (_pptMediaPlayer == null)
                return;

            _pptMediaPlayer.OnMovieReady.RemoveListener(OnMovieReadyEvent);
            _pptMediaPlayer.OnMovieEnd.RemoveListener(OnMovieEndEvent);
            _pptMediaPlayer.OnMovieErrorOccurred.RemoveListener(OnMovieErrorOccurredEvent);
            _pptMediaPlayer.OnProgressChanged.RemoveListener(OnProgressChangedEvent);
        }

        public PPTMediaPlayer GePlayer()
        {
            return _pptMediaPlayer;
        }
        
        public void SetActive(bool active)
        {
            _pptMediaPlayer?.gameObject.SetActive(active);
        }
        
        /// <summary>
        /// Example: Load("a") starts a; Load("b") and Load("c") before a is ready leave only c
        /// queued; the ready notice for a then loads c, and the ready notice for c raises
        /// OnMovieReady.
        /// </summary>
        public void Load(string videoPath)
        {
            if (string.IsNullOrEmpty(videoPath) || _pptMediaPlayer == null)
                return;

            if (_isLoadingVideo)
            {
                _nextVideoName = videoPath;
                return;
            }

            _isLoadingVideo = true;
            _pptMediaPlayer.SeekTimeMs = 0;
            _pptMediaPlayer.Load(videoPath);
        }

        public void Play()
        {
            if (_isLoadingVideo)
                return;

            _pptMediaPlayer?.Play();
        }

        public void Replay()
        {
            if (_isLoadingVideo)
                return;

            _pptMediaPlayer?.Rewind(false);
            _pptMediaPlayer?.Play();
        }

        public void Stop()
        {
            if (_pptMediaPlayer != null)
            {
                _pptMediaPlayer.Stop();
                var rawImage = _pptMediaPlayer.GetComponent<RawImage>();
                if (rawImage != null)
                    rawImage.texture = _defaultTexture;
            }
            // Clears any queued clip so a ready or error notice arriving later does not start
            // another load, and the pending load so the next Load is not only queued.
            _nextVideoName = null;
            _isLoadingVideo = false;
        }

        private void OnMovieReadyEvent()
        {
            // A queued path equal to the player's current VideoPath counts as already loaded, so
            // the same clip is not loaded twice; otherwise _isLoadingVideo stays true while the
            // queued clip loads.
            if (string.IsNullOrEmpty(_nextVideoName) || _nextVideoName.Equals(_pptMediaPlayer.VideoPath))
            {
                _isLoadingVideo = false;
                OnMovieReady?.Invoke();
            }
            else
            {
                _pptMediaPlayer.Load(_nextVideoName);
            }

            _nextVideoName = null;
        }

        private void OnMovieEndEvent()
        {
            OnMovieEnd?.Invoke();
        }
        
        private void OnProgressChangedEvent(float progress)
        {
            OnProgressChanged?.Invoke(progress);
        }

        private void OnMovieErrorOccurredEvent(Exception ex)
        {
            // On failure with a queued path, the error is not forwarded; the queued clip is loaded
            // instead and _isLoadingVideo stays true.
            if (string.IsNullOrEmpty(_nextVideoName))
            {
                _isLoadingVideo = false;
                OnMovieErrorOccurred?.Invoke(ex);
            }
            else
            {
                _pptMediaPlayer.Load(_nextVideoName);
                _nextVideoName = null;
            }
        }

        public class ExceptionUnityEvent : UnityEvent<Exception>
        {
        }

        public class FloatUnityEvent : UnityEvent<float>
        {
        }
    }
}
