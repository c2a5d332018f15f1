/*
 * One page of the feature scroll list. It shows a detail text and plays its video in a loop, with
 * progress shown on a slider the user cannot move. SetData flags a reload only when the data
 * changes. Update then loads the video on the next frame, and the movie-ready event starts
 * playback. Disabling stops playback, and destroying removes the listeners and disposes the
 * player.
 */
using System;
using QUASABEX.MediaPlayer;
using SylaTec;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EltaTix
{
    class NewFeatureScrollItem : BaseLoopItem<NewFeatureData>
    {
        private PPTMediaPlayerWarp _player;
        private Text _detail;
        private Slider _slider;
        private bool _loadVideo = false;

        protected override void Awake()
        {
            base.Awake();
            _detail = transform.FindDeepChildComponent<Text>("Detail");
            _slider = transform.Find("Slider").GetComponent<Slider>();
            // The slider only displays playback progress, which ProgressValueChanged keeps
            // updated.
            _slider.interactable = false;
            _player = new PPTMediaPlayerWarp(transform.FindDeepChildComponent<PPTMediaPlayer>("Video"));
            _player.Isloop = true;
            _player.OnMovieReady.AddListener(OnMovieReadyEvent);
            _player.OnProgressChanged.AddListener(ProgressValueChanged);
            _player.OnMovieErrorOccurred.AddListener(OnMovieErrorOccurred);
        }

        protected override void OnDestroy()
        {
            _player.OnMovieReady.RemoveListener(OnMovieReadyEvent);
            _player.OnProgressChanged.RemoveListener(ProgressValueChanged);
            _player.OnMovieErrorOccurred.RemoveListener(OnMovieErrorOccurred);
            _player.Dispose();
            base.OnDestroy();
        }

        protected override void OnDisable()
        {
            _player?.Stop();
            base.OnDisable();
        }

        private void ProgressValueChanged(float arg0)
        {
            _slider.value = arg0;
        }

        public void Update()
        {
            if (_loadVideo)
            {
                // The flag is cleared before loading so each data change triggers exactly one
                // load.
                _loadVideo = false;
                _player.Load(GetData().video);
            }
        }

        public override void SetData(NewFeatureData data)
        {
            // For new data the video is only flagged here and loaded in Update. For the same data,
            // play resumes unless a load is pending, still running or the video is already
            // playing.
            if (!data.Equals(GetData()))
            {
                base.SetData(data);
                _loadVideo = true;
            }
            else if (!_loadVideo && !_player.IsLoadingVideo && _player.CurrentStates!=MediaPlayStates.mpsPlay)
            {
                _player.Play();
            }

            // The detail text is refreshed on every call, whether the data changed or not.
            _detail.text = data.detail;
        }

        private void OnMovieReadyEvent()
        {
            _player.Play();
        }

        private void OnMovieErrorOccurred(Exception ex)
        {
            // After an error the video is stopped and not retried until the data changes.
            _player.Stop();
        }
    }
}
