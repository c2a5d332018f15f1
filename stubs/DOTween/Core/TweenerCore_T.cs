// Stands in for DOTween's DG.Tweening.Core.TweenerCore: the tweener that moves a value of type T from the
// getter's value at start to the end value, along its ease, through the setter.
using System;
using DG.Tweening.Core.Easing;

namespace DG.Tweening.Core
{
    internal sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> adjustEnd;
        T startValue;
        T endValue;

        // lerp(a, b, k) is a + (b - a) * k, unclamped; adjustEnd, if given, fixes the end against the start
        // value once it is known (e.g. the shortest way round for rotations).
        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> adjustEnd = null)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
            this.adjustEnd = adjustEnd;
        }

        internal override void Startup()
        {
            startValue = getter();
            if (adjustEnd != null)
            {
                endValue = adjustEnd(startValue, endValue);
            }
        }

        internal override void Apply(int loop, float t)
        {
            bool backwards = loopType == LoopType.Yoyo && (loop & 1) == 1;
            float k = EaseManager.Evaluate(easeType, backwards ? 1f - t : t);
            if (loopType == LoopType.Incremental)
            {
                k += loop;
            }
            setter(lerp(startValue, endValue, k));
        }
    }
}
