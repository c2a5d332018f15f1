// Stands in for DOTween's DG.Tweening.Tween: the base of tweens and sequences, with the timing (delay, loops,
// completion, callbacks) that the frame loop advances.
using System;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal object target;
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease easeType = Ease.OutQuad;
        internal bool autoKill = true;
        internal bool isIndependentUpdate;
        internal TweenCallback onUpdate;
        internal TweenCallback onComplete;
        internal TweenCallback onKill;
        internal TweenCallback onStepComplete;

        internal bool active = true;
        internal bool playing = true;
        internal bool isComplete;
        internal bool startupDone;
        internal float elapsedDelay;
        internal float position;
        internal int completedLoops;
        internal Sequence sequenceParent;
        internal float sequenceStart;

        internal Tween()
        {
            TweenManager.Add(this);
        }

        // The time the tween plays after its delay, over all its loops (endless with infinite loops).
        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : duration * loops; }
        }

        // Takes the start values, the first time the tween moves.
        internal abstract void Startup();

        // Shows the tween at progress t (0 to 1) of the given loop.
        internal abstract void Apply(int loop, float t);

        // Moves the tween on by dt seconds of the frame loop: first through its delay, then along its loops.
        internal void Advance(float dt)
        {
            if (!active || !playing || isComplete)
            {
                return;
            }
            if (elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay)
                {
                    return;
                }
                dt = elapsedDelay - delay;
                elapsedDelay = delay;
            }
            Goto(position + dt);
        }

        // Shows the tween at a time past its delay, fires its callbacks, and completes it at its end.
        internal void Goto(float to)
        {
            if (!startupDone)
            {
                startupDone = true;
                Startup();
            }
            float full = FullDuration;
            bool end = to >= full;
            position = end ? full : Math.Max(to, 0f);
            int loop = 0;
            float t = 1f;
            if (end)
            {
                loop = Math.Max(loops - 1, 0);
            }
            else if (duration > 0f)
            {
                loop = (int)(position / duration);
                t = (position - loop * duration) / duration;
            }
            Apply(loop, t);
            int done = end ? loops : loop;
            while (completedLoops < done && active)
            {
                completedLoops++;
                Fire(onStepComplete);
            }
            completedLoops = done;
            Fire(onUpdate);
            if (end && active && !isComplete)
            {
                isComplete = true;
                playing = false;
                Fire(onComplete);
                if (autoKill && sequenceParent == null)
                {
                    Kill(false);
                }
            }
        }

        // Shows a tween nested in a sequence at the sequence's local time.
        internal void GotoInSequence(float local)
        {
            float past = local - delay;
            if (!active || (past <= 0f && !startupDone))
            {
                return;
            }
            float full = FullDuration;
            if (past >= full && isComplete)
            {
                return;
            }
            if (past < full)
            {
                isComplete = false;
            }
            elapsedDelay = delay;
            Goto(Math.Max(past, 0f));
        }

        internal void Complete()
        {
            if (!active || isComplete || loops < 0)
            {
                return;
            }
            elapsedDelay = delay;
            Goto(FullDuration);
        }

        internal void Kill(bool complete)
        {
            if (complete)
            {
                Complete();
            }
            if (!active)
            {
                return;
            }
            active = false;
            playing = false;
            TweenManager.Remove(this);
            Fire(onKill);
        }

        internal void Rewind()
        {
            if (!active)
            {
                return;
            }
            playing = false;
            isComplete = false;
            elapsedDelay = 0f;
            completedLoops = 0;
            position = 0f;
            if (startupDone)
            {
                Apply(0, 0f);
            }
        }

        // Runs a callback; an error in it is logged and does not stop the other tweens.
        static void Fire(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e);
            }
        }
    }
}
