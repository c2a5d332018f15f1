// Stands in for DOTween's DG.Tweening.DOTweenModuleUI: tweens of UI values (RectTransform anchored position and
// size, CanvasGroup alpha, Graphic colour).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        /// <summary>
        /// Unlike DOTween, whose DOAnchorPos, DOAnchorPosY, DOAnchorPos3D and DOSizeDelta take an
        /// optional snapping flag that rounds values to whole numbers, these stub methods have no
        /// snapping parameter.
        /// </summary>
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return ShortcutExtensions.On(target, DOTween.To(() => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration));
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return ShortcutExtensions.On(target, DOTween.To(() => target.anchoredPosition.y, y =>
            {
                Vector2 p = target.anchoredPosition;
                p.y = y;
                target.anchoredPosition = p;
            }, endValue, duration));
        }

        public static Tweener DOAnchorPos3D(this RectTransform target, Vector3 endValue, float duration)
        {
            return ShortcutExtensions.On(target, DOTween.To(() => target.anchoredPosition3D, x => target.anchoredPosition3D = x, endValue, duration));
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return ShortcutExtensions.On(target, DOTween.To(() => target.sizeDelta, x => target.sizeDelta = x, endValue, duration));
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return ShortcutExtensions.On(target, DOTween.To(() => target.alpha, x => target.alpha = x, endValue, duration));
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return ShortcutExtensions.On(target, new Core.TweenerCore<Color>(() => target.color, x => target.color = x, endValue, duration,
                ShortcutExtensions.LerpColor));
        }
    }
}
