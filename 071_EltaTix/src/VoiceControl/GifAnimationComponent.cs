/*
 * Plays a frame sequence on a RawImage and returns to a cover image after a set time. Awake binds
 * the RawImage and starts the Playing coroutine, which loops for the component's lifetime. Play
 * resets the frame index, restarts the Duration timer and sets _isStart; the timer callback clears
 * it and shows the cover. SetCover and SetPlayerList load sprites through VoiceSettingProxy, and
 * Playing and the timer read what they load.
 */
using System.Collections;
using System.Collections.Generic;
using ND3DPPTCommon.Extension;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix.VoiceControl {
    public class GifAnimationComponent : MonoBehaviour {

        [TransformBind("RawImage", typeof(RawImage))]
        private RawImage  _playCanvas;

        private bool _isStart;
        private int _playIndex;
        private float _playDuration;
        private Sprite _coverSprit;
        private Sprite[] _playSprites;
        private WaitForSeconds _waitSeconds;
        
        public float Duration { get; set; }

        private System.IDisposable _durationTime;

        private void Awake() {
            UiBind.AutoSetField(this, transform);
            _waitSeconds = new WaitForSeconds(0.1f);
            MainThreadDispatcher.SendStartCoroutine(Playing());
        }

        public void SetCover(string coverName) {
            _coverSprit = VoiceSettingProxy.LoadAsset<Sprite>($"{coverName}.png");
        }

        public void SetPlayerList(string[] lists) {
            _playSprites = new Sprite[lists.Length];
            for(int i = 0; i< lists.Length; i++) {
                var sprite =  VoiceSettingProxy.LoadAsset<Sprite>($"{lists[i]}.png");
               _playSprites[i] = sprite;
            }
        }

        public void Play() {
            _playIndex = 0;
            // The previous timer is disposed, so calling Play again restarts the full Duration
            // rather than letting an older timer show the cover early.
            if(_durationTime != null){
                _durationTime.Dispose();
                _durationTime = null;
            }

            _durationTime = Observable.Timer(System.TimeSpan.FromSeconds(Duration)).Subscribe(l=>{
                _isStart = false;
                _playCanvas.texture = _coverSprit.texture;
            });
            _isStart = true;
        }

        private IEnumerator Playing() {
            while (true)
            {
                if (_isStart) {
                    _playCanvas.texture = _playSprites[_playIndex].texture;
                    // Wraps to the first frame after the last one; with three sprites the order is
                    // 0, 1, 2, 0.
                    _playIndex = _playIndex < _playSprites.Length - 1 ? _playIndex + 1 : 0;
                    yield return _waitSeconds;
                }
                yield return null;
            }
        }
    }
}
