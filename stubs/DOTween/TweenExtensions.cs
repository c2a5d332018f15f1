// Stands in for DOTween's DG.Tweening.TweenExtensions: controlling a tween (kill, complete, pause, play, rewind).
namespace DG.Tweening
{
    public static class TweenExtensions
    {
        // Stops the tween for good (firing OnKill); with complete, first sends it to its end (firing OnComplete).
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null)
            {
                t.Kill(complete);
            }
        }

        // Sends the tween to its end, firing OnComplete (no effect with infinite loops).
        public static void Complete(this Tween t)
        {
            if (t != null)
            {
                t.Complete();
            }
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null)
            {
                t.playing = false;
            }
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active && !t.isComplete)
            {
                t.playing = true;
            }
            return t;
        }

        public static void TogglePause(this Tween t)
        {
            if (t != null && t.active && !t.isComplete)
            {
                t.playing = !t.playing;
            }
        }

        // Back to the start, before the delay, and paused.
        public static void Rewind(this Tween t)
        {
            if (t != null)
            {
                t.Rewind();
            }
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.active && t.playing;
        }
    }
}
