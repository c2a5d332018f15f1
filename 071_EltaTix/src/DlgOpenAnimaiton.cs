/*
 * Slides a dialog's "Container" panel vertically in and out while it sits inside a temporarily
 * enlarged "Mask" object, then closes the dialog through UIManager. OnEnter finds both transforms,
 * hides the mask, subscribes to PPTStateManager transitions and registers with ModalProxy. OnExit
 * kills any running tweens and undoes both registrations. The show and hide animations share the
 * container, the mask and the two tweener fields, and the IsPlaying checks report whether those
 * fields are non-null.
 */
using UnityEngine;
using DG.Tweening;
using SylaTec;

namespace EltaTix
{
    /// <summary>
    /// 可以打开和关闭动画的UI
    /// </summary>
    public class DlgOpenAnimaiton : DlgModelBase,IModal
    {
        /// <summary>
        /// Tween duration is the distance divided by this value, so a container 300 units high
        /// animates in 0.6 s.
        /// </summary>
        private const float MOVE_SPEED = 500;   //移动速度

        protected RectTransform _containerRT;   //弹出面板和关闭面板整体
        private RectTransform _maskRT;  //蒙版
        private Tweener _playShowTweener = null;    //弹出动画实例
        private Tweener _playHideTweener = null;    //关闭动画实例

        protected override void OnEnter()
        {
            base.OnEnter();
            _containerRT = transform.Find("Container") as RectTransform;
            _maskRT = transform.FindDeepChildComponent<RectTransform>("Mask", true);
            _maskRT.gameObject.SetActive(false);
            PPTStateManager.Instance.OnStateTransitionChanged += new System.EventHandler<StateTransitionEventArgs>(OnStateTransition);
            RegisterModal();
        }

        protected override void OnExit()
        {
            base.OnExit();

            // Pausing and then killing without completing keeps the OnComplete reparenting and
            // CloseSelf from running after exit.
            if (_playShowTweener != null)
            {
                _playShowTweener.Pause();
                _playShowTweener.Kill();
                _playShowTweener = null;
            }

            if (_playHideTweener != null)
            {
                _playHideTweener.Pause();
                _playHideTweener.Kill();
                _playHideTweener = null;
            }

            // Removing a freshly created delegate still unsubscribes, because delegates compare
            // equal by target and method.
            PPTStateManager.Instance.OnStateTransitionChanged -= new System.EventHandler<StateTransitionEventArgs>(OnStateTransition);
            UnregisterModal();
        }

        /// <summary>
        /// 播放打开动画
        /// </summary>
        protected void PlayShowAnimation()
        {

            // A running hide takes priority, so a show request is ignored until the hide finishes
            // or is killed.
            if (_playHideTweener != null)
            {
                return;
            }
            _maskRT.gameObject.SetActive(true);
            // The mask is moved onto the container and made 20 larger in each direction, and then
            // the container is reparented into it with its world position kept.
            _maskRT.anchoredPosition = _containerRT.anchoredPosition;
            float deltaValue = _containerRT.rect.height;
            _maskRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _containerRT.rect.width + 20);
            _maskRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _containerRT.rect.height + 20);
            _containerRT.SetParent(_maskRT, true);
            // The container is raised by its own height and then tweened down by that height, back
            // to where it started.
            _containerRT.anchoredPosition += new Vector2(0, deltaValue);
            _playShowTweener = _containerRT.DOLocalMoveY(_containerRT.anchoredPosition.y - deltaValue, deltaValue / MOVE_SPEED)
                   .SetEase(Ease.Linear)
                   .OnComplete(() =>
                   {
                       // When the slide ends, the container returns to the dialog's own transform
                       // and the mask is hidden again.
                       _containerRT.SetParent(transform, true);
                       _maskRT.gameObject.SetActive(false);
                       _playShowTweener = null;
                   })
                   .OnKill(() => _playShowTweener = null);
        }

        /// <summary>
        /// 播放关闭动画
        /// </summary>
        protected virtual void PlayHideAnimation()
        {
            if (_playHideTweener != null)
            {
                return;
            }
            float deltaValue = 0;
            //先停止动画效果，防止触发Complete回调

            if (_playShowTweener != null)
            {
                // When a show is interrupted, the container's current y is used as the distance,
                // and killing the show tween clears its field through OnKill.
                deltaValue = _containerRT.anchoredPosition.y;
                _playShowTweener.Pause();
                _playShowTweener.Kill();
            }
            else
            {
                _maskRT.gameObject.SetActive(true);
                _maskRT.anchoredPosition = _containerRT.anchoredPosition;
                deltaValue = _containerRT.rect.height;
                _maskRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _containerRT.rect.width + 20);
                _maskRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _containerRT.rect.height + 20);
                _containerRT.SetParent(_maskRT, true);
            }

            // The container moves up by deltaValue, and on completion it is restored and the
            // dialog closes itself.
            _playHideTweener = _containerRT.DOLocalMoveY(_containerRT.anchoredPosition.y + deltaValue, deltaValue / MOVE_SPEED)
                    .SetEase(Ease.Linear)
                    .OnComplete(() =>
                    {
                        _containerRT.SetParent(transform, true);
                        _maskRT.gameObject.SetActive(false);
                        _playHideTweener = null;
                        CloseSelf();
                    })
                    .OnKill(() =>
                    {
                       // The field is cleared when the tween is killed, for example from OnExit,
                       // so IsPlayingHideAnimation then reports false.
                       _playHideTweener = null;
                    });
        }

        /// <summary>
        /// 检查是否在播放打开动画
        /// </summary>
        /// <returns></returns>
        protected bool IsPlayingShowAnimation()
        {
            return _playShowTweener != null;
        }

        /// <summary>
        /// 检查是否在播放关闭动画
        /// </summary>
        /// <returns></returns>
        protected bool IsPlayingHideAnimation()
        {
            return _playHideTweener != null;
        }

        protected override void AutoCloseSelf(PriviZo.InputEvent.MouseManager.ResonseInfo eventinfo)
        {
            bool close = false;
            // A click with no target, or on an object outside this dialog's hierarchy, plays the
            // hide animation instead of closing at once.
            if (eventinfo.objTarget == null) close = true;
            else close = !eventinfo.objTarget.transform.IsChildOf(transform);
            if (close)
            {
                PlayHideAnimation();
            }
        }

        /// <summary>
        /// 关闭自己
        /// </summary>
        protected void CloseSelf()
        {
            UIManager.Instance.Close(this);
        }

        private void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
            // Any state transition closes the dialog without animation, and OnExit then kills
            // whatever tweens are running.
            CloseSelf();
        }



        #region IModal
        public void RegisterModal()
        {
            // This call is paired with UnregisterModal in OnExit, so each OnEnter registration is
            // undone on exit.
            ModalProxy.Instance.RegisterModal(this);
        }

        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }
        #endregion
    }


}
