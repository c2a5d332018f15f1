/*
 * Shakes a window when the user clicks its backdrop: a click on this object itself restarts a
 * tween chain that moves the child CanvasGroup back and forth along z. Each step starts the next
 * one from its OnComplete callback. The current tween is kept in a field, so a new click can kill
 * it first.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using EltaTix;

namespace EltaTix
{
    public class FormBounce : MonoBehaviour, IPointerClickHandler
    {
        private CanvasGroup _canvasGroup;
        private Tween _aplphaTween;
        private Tween _winBackTween;

        private void Awake()
        {
            // The first CanvasGroup found on this object or its children is the panel that moves.
            // Without one, clicks and both loops do nothing.
            _canvasGroup = transform.GetComponentInChildren<CanvasGroup>();
        }

        /// <summary>
        /// IPointerClickHandler
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerClick(PointerEventData eventData)
        {
            // pointerPress is the object that received the press, so clicks handled by child
            // controls are excluded. The second check skips the case where the CanvasGroup sits on
            // this same object.
            if (null == _canvasGroup) return;
            //判断此对象是否为响应对象
            if (eventData.pointerPress == gameObject && eventData.pointerPress != _canvasGroup.gameObject)
            {
                if (_winBackTween != null && _winBackTween.IsPlaying())
                {
                    _winBackTween.Kill();
                }
                // Six cycles of two 0.03 s legs, with z going to 4 and then to -4, take about 0.36
                // s.
                LoopWinBack(6);
            }
        }

        private void LoopAlpha(int count)
        {
            if (_canvasGroup != null)
            {
                // A faint pulse: alpha goes to 0.99 and back to 1 over 0.1 s each way, repeated
                // count times.
                _aplphaTween = DOTween.To(() => _canvasGroup.alpha, x => _canvasGroup.alpha = x, 0.99f, 0.1f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    _aplphaTween = DOTween.To(() => _canvasGroup.alpha, x => _canvasGroup.alpha = x, 1f, 0.1f).SetEase(Ease.Linear).OnComplete(() =>
                    {
                        count--;
                        if (count > 0)
                        {
                            LoopAlpha(count);
                        }
                        else
                        {
                            _aplphaTween.Kill();
                        }
                    });
                });
            }
        }

        private void LoopWinBack(int count)
        {
            if (_canvasGroup != null)
            {
                var x = _canvasGroup.transform.localPosition.x;
                var y = _canvasGroup.transform.localPosition.y;
                // x and y are captured once, so only z moves. After the last cycle, z is reset to
                // 0.
                _winBackTween = DOTween.To(() => _canvasGroup.transform.localPosition, vc => _canvasGroup.transform.localPosition = vc, new Vector3(x, y, 4f), 0.03f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    _winBackTween = DOTween.To(() => _canvasGroup.transform.localPosition, vc => _canvasGroup.transform.localPosition = vc, new Vector3(x, y, -4f), 0.03f).SetEase(Ease.Linear).OnComplete(() =>
                    {
                        count--;
                        if (count > 0)
                        {
                            LoopWinBack(count);
                        }
                        else
                        {
                            _winBackTween.Kill();
                            _canvasGroup.transform.localPosition = new Vector3(_canvasGroup.transform.localPosition.x, _canvasGroup.transform.localPosition.y, 0);                        
                        }
                    });
                });
            }
        }
    }
}
