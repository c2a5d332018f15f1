// Stands in for DOTween's DG.Tweening.ShortcutExtensions: tweens of a Transform's position, scale and rotation
// and a Material's colour, and killing or completing the tweens of a target.
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return On(target, DOTween.To(() => target.position, x => target.position = x, endValue, duration));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return On(target, DOTween.To(() => target.localPosition, x => target.localPosition = x, endValue, duration));
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return On(target, DOTween.To(() => target.localPosition.x, x =>
            {
                Vector3 p = target.localPosition;
                p.x = x;
                target.localPosition = p;
            }, endValue, duration));
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return On(target, DOTween.To(() => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                p.y = y;
                target.localPosition = p;
            }, endValue, duration));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return On(target, DOTween.To(() => target.localScale, x => target.localScale = x, endValue, duration));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return On(target, Rotation(() => target.eulerAngles, x => target.eulerAngles = x, endValue, duration, mode));
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return On(target, Rotation(() => target.localEulerAngles, x => target.localEulerAngles = x, endValue, duration, mode));
        }

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            return On(target, new TweenerCore<Color>(() => target.color, x => target.color = x, endValue, duration, LerpColor));
        }

        // Kills the tweens of this target; with complete, each is first sent to its end. Returns how many.
        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenManager.ForTarget(target, t => t.Kill(complete));
        }

        // Sends the tweens of this target to their end. Returns how many.
        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            // withCallbacks is ignored in this stub: completing a sequence runs each nested tween
            // through Goto, which fires their callbacks either way, whereas DOTween fires a
            // sequence's internal callbacks only when withCallbacks is true.
            return TweenManager.ForTarget(target, t => t.Complete());
        }

        // a + (b - a) * k, unclamped, channel by channel.
        internal static Color LerpColor(Color a, Color b, float k)
        {
            return new Color(a.r + (b.r - a.r) * k, a.g + (b.g - a.g) * k, a.b + (b.b - a.b) * k, a.a + (b.a - a.a) * k);
        }

        internal static Tweener On(object target, Tweener t)
        {
            t.target = target;
            return t;
        }

        // Euler angles tweened axis by axis; Fast turns each axis at most 180 degrees, the shortest way.
        static Tweener Rotation(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, RotateMode mode)
        {
            return new TweenerCore<Vector3>(getter, setter, endValue, duration, (a, b, k) => a + (b - a) * k,
                mode == RotateMode.Fast ? (a, b) => a + new Vector3(Shortest(b.x - a.x), Shortest(b.y - a.y), Shortest(b.z - a.z)) : null);
        }

        static float Shortest(float delta)
        {
            delta %= 360f;
            if (delta > 180f)
            {
                delta -= 360f;
            }
            else if (delta < -180f)
            {
                delta += 360f;
            }
            return delta;
        }
    }
}
