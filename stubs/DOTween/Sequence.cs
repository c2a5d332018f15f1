// Stands in for DOTween's DG.Tweening.Sequence: tweens placed on one timeline (Append, Join) and played as one.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        readonly List<Tween> children = new List<Tween>();
        float lastInsertTime;
        float shownTime;

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        // Places a tween at a time of the timeline; from then on the sequence moves it.
        internal void Insert(float at, Tween t)
        {
            if (t == null || !t.active || t.sequenceParent != null || t == this)
            {
                return;
            }
            TweenManager.Remove(t);
            if (t.loops < 0)
            {
                t.loops = 1;
            }
            t.sequenceParent = this;
            t.sequenceStart = at;
            children.Add(t);
            lastInsertTime = at;
            duration = Math.Max(duration, at + t.delay + t.FullDuration);
        }

        // Places a tween at the end of the timeline.
        internal void Append(Tween t)
        {
            Insert(duration, t);
        }

        // Places a tween at the same time as the last one placed.
        internal void Join(Tween t)
        {
            Insert(lastInsertTime, t);
        }

        internal override void Startup()
        {
        }

        internal override void Apply(int loop, float t)
        {
            bool backwards = loopType == LoopType.Yoyo && (loop & 1) == 1;
            float time = EaseManager.Evaluate(easeType, backwards ? 1f - t : t) * duration;
            bool goingBack = time < shownTime;
            shownTime = time;
            for (int i = 0; i < children.Count; i++)
            {
                Tween child = children[goingBack ? children.Count - 1 - i : i];
                child.GotoInSequence(time - child.sequenceStart);
            }
        }
    }
}
