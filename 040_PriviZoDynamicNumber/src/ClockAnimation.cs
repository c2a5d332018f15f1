/*
 * Flips one digit flap. Play turns the given transform to -180 degrees about its local X axis over
 * the set time with a bouncing ease, then reports itself and its slot index through onOver. Play,
 * Pause, Resume and Stop all act on the single tween held in _tweener, which is cleared on
 * completion or on stop.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace PriviZo.DynamicNumber
{
    class ClockAnimation
    {
        public class AnimationOverEvent : UnityEvent<ClockAnimation, int> { }

        private AnimationOverEvent _onOver = new AnimationOverEvent();
        public AnimationOverEvent onOver
        {
            get { return _onOver; }
            set { _onOver = value; }
        }

        private Tweener _tweener = null;

        private Transform _animationTran = null;
        public Transform animationTran {
            get { return _animationTran; }
            set { _animationTran = value; }
        }

        private float _time = 1.0f;
        private int _index = 0;

        public void SetData(Transform animationTran, float time, int index)
        {
            _animationTran = animationTran;
            _time = time;
            _index = index;
        }

        public void Play()
        {
            // Stop first so that a replayed flap never runs two rotations on the same transform.
            Stop();

            _tweener = _animationTran.transform.DOLocalRotate(new Vector3(-180.0f, 0.0f, 0.0f), _time, RotateMode.Fast)
                                            .SetEase(Ease.OutBounce)
                                            .OnComplete(() =>
                                            {
                                                _tweener = null;
                                                _onOver.Invoke(this, _index);
                                            });
        }

        public void Pause()
        {
            if (_tweener != null && _tweener.IsPlaying())
            {
                _tweener.Pause();
            }
        }

        public void Resume()
        {
            if (_tweener != null && !_tweener.IsPlaying())
            {
                _tweener.TogglePause();
            }
        }

        public void Stop()
        {
            Pause();

            if (_tweener != null)
            {
                // Kill(false) ends the tween without running OnComplete, so a stopped flap does
                // not raise onOver.
                _tweener.Kill(false);
                _tweener = null;
            }
        }
    }
}
