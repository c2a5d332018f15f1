/*
 * Moves one transform along its local Y axis with a DOTween tween. On each tween update it culls
 * the two text objects it carries according to how far the transform has travelled in steps of
 * workHeight, then raises onUpdate. onOver fires once the tween completes. SetData must be called
 * before Play, since these methods read the stored DislocationAnimationData.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace PriviZo.DynamicNumber
{
    internal class DislocationAnimation
    {
        public class AnimationEvent:UnityEvent<DislocationAnimation,DislocationAnimationData>{}

        private AnimationEvent _onUpdate = new AnimationEvent();
        public AnimationEvent onUpdate { get => _onUpdate;set=>_onUpdate=value; }
        
        private AnimationEvent _onOver = new AnimationEvent();
        public AnimationEvent onOver { get => _onOver;set=>_onOver=value; }
        
        private Tweener _tweener;
        private DislocationAnimationData _animData;

        public void SetData(DislocationAnimationData data)
        {
            _animData = data;
        }
        
        public void Play()
        {
            // Stopping first kills any running tween, so only one tween drives the transform at a
            // time.
            Stop();
            
            _tweener = _animData.tran.DOLocalMoveY(_animData.targetYPosition, _animData.moveTime)
                .SetEase(_animData.ease)
                .OnUpdate(()=>
                {
                    SetCullingByPosition();
                    _onUpdate.Invoke(this,_animData);
                })
                .OnComplete(() =>
                {
                    // Clearing the reference first lets Stop and Pause treat a finished animation
                    // as having no tween.
                    _tweener = null;
                    _onOver.Invoke(this,_animData);
                });
        }

        public void Pause()
        {
            if (_tweener != null && _tweener.IsPlaying())
            {
                _tweener.Pause();
            }
        }

        public void GoOn()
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
                // Killing without completing leaves the transform where it stopped and does not
                // raise OnComplete, so onOver is not fired for a stopped animation.
                _tweener.Kill(false);
                _tweener = null;
            }
        }

        public void Destroy()
        {
            if (_animData.tran!=null)
            {
                Object.Destroy(_animData.tran.gameObject);
            }

            Stop();
        }

        public void SetCullingByPosition()
        {
            if (_animData.isMoveUp)
            {
                // Counts the whole workHeight steps passed and the fraction into the current one.
                // Example: workHeight 10 and y = 13 give rotatedCount 1 and modulus 0.3, so the
                // odd branch runs with 0.7.
                var rotatedCount = Mathf.FloorToInt(_animData.tran.localPosition.y / _animData.workHeight);
                var modulus = (_animData.tran.localPosition.y - rotatedCount * _animData.workHeight ) / _animData.workHeight;
                
                // The parity of the step count decides which of the two texts gets true, so their
                // roles alternate on each step.
                if (rotatedCount % 2 == 0)  
                {
                    DynamicNumberUtility.CullingGameObject(_animData.showingText.gameObject, true, (1f- modulus));
                    DynamicNumberUtility.CullingGameObject(_animData.willShowText.gameObject, false, (1f -modulus));
                }
                else
                {
                    DynamicNumberUtility.CullingGameObject(_animData.showingText.gameObject, false, (1f- modulus));
                    DynamicNumberUtility.CullingGameObject(_animData.willShowText.gameObject, true, (1f - modulus));
                }
            }
            else
            {
                // When moving down, the count rounds up instead. Example: workHeight 10 and y =
                // -13 give ceil(-1.3) = -1 and modulus 0.3; in C# -1 % 2 is -1, not 0, so the else
                // branch runs.
                var rotatedCount = Mathf.CeilToInt(_animData.tran.localPosition.y / _animData.workHeight);
                var modulus = Mathf.Abs((_animData.tran.localPosition.y - rotatedCount * _animData.workHeight ) / _animData.workHeight);
                if (rotatedCount % 2 == 0)  
                {
                    DynamicNumberUtility.CullingGameObject(_animData.showingText.gameObject, false, modulus);
                    DynamicNumberUtility.CullingGameObject(_animData.willShowText.gameObject, true, modulus);
                }
                else
                {
                    DynamicNumberUtility.CullingGameObject(_animData.showingText.gameObject, true, modulus);
                    DynamicNumberUtility.CullingGameObject(_animData.willShowText.gameObject, false, modulus);
                }
            }
        }
    }
}
