/*
 * Plays a frame-by-frame sprite animation on a child RawImage through a looping coroutine,
 * optionally returning to a cover image after a timed duration. Call order matters: SetCover and
 * SetPlayerList load the sprites, then Play resets the frame index, restarts the coroutine and
 * arms a UniRx timer. The _isStart flag is shared between the coroutine and the timer, which stops
 * frame updates by clearing it.
 */
using ND3DPPTCommon.Extension;
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace EltaTix
{
    public class GifAnimationComponent : MonoBehaviour
    {
        [TransformBind("RawImage", typeof(RawImage))]
        private RawImage _playCanvas;
        
        private bool _isStart;
        
        private int _playIndex;

        private float _playDuration;
        
        private Sprite  _coverSprit;

        private Sprite[] _playSprites;

        private WaitForSeconds _waitSeconds;

        public float Duration { get; set; }

        private IDisposable _durationTime;

        private Coroutine _playRoutine;

        private void Awake()
        {
            this.AutoSetField(transform);
            
        }

        public void SetCover(string coverName)
        {
            _coverSprit = VideoMenuBar.LoadAsset<Sprite>($"{coverName}.png");
        }
        
        /// <summary>
        /// Frames load in array order from assets named after each entry plus ".png"; the play loop
        /// indexes this array, so it must hold at least one sprite.
        /// </summary>
        public void SetPlayerList(string[] lists)
        {
            _playSprites = new Sprite[lists.Length];

            for (var i = 0; i < lists.Length; i++)
            {
                var s = VideoMenuBar.LoadAsset<Sprite>($"{lists[i]}.png");
                _playSprites[i] = s;
            }
        }
        
        public void Play()
        {
            _playIndex = 0;
            // Frames advance every 0.15 s plus one extra frame from the trailing yield null.
            _waitSeconds = new WaitForSeconds(0.15f);
            
            if (_playRoutine != null)
            {
                StopCoroutine(_playRoutine);
            }
            _playRoutine = StartCoroutine(Playing());
            if (_durationTime != null)
            {
                _durationTime.Dispose();
                _durationTime = null;
            }
            // A Duration of exactly -1 means loop forever; any other value, including the default
            // 0, arms a timer that stops playback and shows the cover, so SetCover must have run
            // first.
            if (Math.Abs(Duration - -1f) > 0f)
            {
                _durationTime = Observable.Timer(TimeSpan.FromSeconds(Duration))
                    .Subscribe(l =>
                    {
                        _isStart = false;
                        _playCanvas.texture = _coverSprit.texture;
                    });
            }
            _isStart = true;
        }

        private IEnumerator Playing()
        {
            while (true)
            {
                if (_isStart)
                {
                    _playCanvas.texture = _playSprites[_playIndex].texture;
                    // Wraps to the first frame after the last: with 3 sprites the index runs 0, 1,
                    // 2, 0.
                    _playIndex = _playIndex < _playSprites.Length - 1 ? _playIndex + 1 : 0;
                    yield return _waitSeconds;
                }

                // Yielding every pass keeps the loop from blocking while _isStart is false.
                yield return null;
            }
        }
        
        private void OnDestroy()
        {
            _isStart = false;
            _waitSeconds = null;
            if (_durationTime != null)
            {
                _durationTime.Dispose();
                _durationTime = null;
            }
            StopAllCoroutines();
        }
    }
}
