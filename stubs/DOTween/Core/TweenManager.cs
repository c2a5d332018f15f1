// Stands in for DOTween's DG.Tweening.Core.TweenManager: the playing tweens, moved on each frame of the frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent component;

        internal static void Add(Tween t)
        {
            if (component == null)
            {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                component = go.AddComponent<DOTweenComponent>();
            }
            tweens.Add(t);
        }

        internal static void Remove(Tween t)
        {
            tweens.Remove(t);
        }

        // One frame: each tween moves by the scaled time, or the unscaled time if it is independent (SetUpdate(true)).
        internal static void Update(float deltaTime, float unscaledDeltaTime)
        {
            foreach (Tween t in tweens.ToArray())
            {
                UnityEngine.Object unityTarget = t.target as UnityEngine.Object;
                if (unityTarget is object && unityTarget == null)
                {
                    // As DOTween's safe mode: the tween of a destroyed target is killed.
                    t.Kill(false);
                    continue;
                }
                try
                {
                    t.Advance(t.isIndependentUpdate ? unscaledDeltaTime : deltaTime);
                }
                catch (Exception e)
                {
                    // As DOTween's safe mode: a tween whose setter throws (e.g. its target is gone) is killed.
                    Debug.LogWarning("DOTween: a tween was killed after an error (its target may have been destroyed): " + e.Message);
                    t.Kill(false);
                }
            }
        }

        // Kills (or completes) the tweens that move the given target; returns how many.
        internal static int ForTarget(object target, Action<Tween> action)
        {
            int count = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active && t.target == target)
                {
                    action(t);
                    count++;
                }
            }
            return count;
        }
    }
}
