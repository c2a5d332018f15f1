/*
 * Wraps one AudioSource to play clips and report when they end. Play assigns the clip, starts the
 * source and calls onStart at once. When onEnd is given, it also runs _AudioTimer as a UniRx
 * observable: completion of that observable calls onEnd, and disposal of it calls onCancel. Stop
 * and a new Play dispose the subscription, which is what raises onCancel. Pause and UnPause
 * forward to the source and set _isPaused, which freezes the timer so onEnd stays in step with the
 * paused audio.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UniRx;

namespace AIAssistant
{
    public class AudioPlayer
    {
        private AudioSource _audioSource;
        private AudioClip _clip;
        /// <summary>
        /// Subscription for the running end-of-clip timer; disposing it cancels the timer and fires
        /// the onCancel given to the Play call that created it.
        /// </summary>
        private IDisposable _playTask;
        private bool _isPaused;
        public bool IsPaused { get { return _isPaused; } }

        public AudioPlayer(AudioSource source)
        {
            _audioSource = source;
            _isPaused = false;
        }

        public void Play(AudioClip clip, UnityAction onStart, Action onEnd, Action onCancel)
        {
            if (clip != null)
            {
                _clip = clip;
                if (_audioSource != null)
                {
                    // The previous timer is disposed before the new clip starts, so the old onEnd
                    // cannot fire for this clip; the old onCancel runs instead.
                    if (_playTask != null)
                    {
                        _playTask.Dispose();
                        _playTask = null;
                    }
                    _audioSource.clip = clip;
                    _audioSource.Play();
                    if (onStart != null)
                    {
                        onStart();
                    }
                    // Without onEnd no timer is started, so onCancel is never called for this clip
                    // either.
                    if (onEnd != null)
                    {
                        _playTask = Observable.FromCoroutine(_AudioTimer)
                            .DoOnCompleted(onEnd)
                            .DoOnCancel(onCancel)
                            .Subscribe();
                    }
                }
            }
        }

        public void Stop()
        {
            if (_audioSource != null)
            {
                _audioSource.Stop();
            }
            if (_playTask != null)
            {
                _playTask.Dispose();
                _playTask = null;
            }
        }

        public void Pause()
        {
            _audioSource.Pause();
            _isPaused = true;
        }

        public void UnPause()
        {
            _audioSource.UnPause();
            _isPaused = false;
        }

        private IEnumerator _AudioTimer()
        {
            // If the player is already paused when the timer starts, no loop runs and the
            // coroutine ends at once, completing the observable and calling onEnd.
            if (_clip != null && !_isPaused)
            {
                float time = _clip.length;
                float timer = 0;
                while (true)
                {
                    if (!_isPaused)
                    {
                        // Only unpaused frames count, so a 2 s clip paused for 1 s completes after
                        // about 3 s of frames.
                        timer += Time.deltaTime;
                    }
                    if (timer >= time)
                    {
                        break;
                    }
                    yield return new WaitForEndOfFrame();
                }
            }
        }
    }
}
