/*
 * Counts down a duration on ActionManager's coroutine runner and raises OnTimerComplete when it
 * ends. StartTimer subscribes the component's own Revert to the event, so the first completion
 * also unsubscribes it and clears the coroutine handle. On an inactive object the timer completes
 * at once. Complete stops a running timer early and then raises the event, which reaches Revert
 * and any other listeners.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.ActionComponent
{
    /// <summary>
    /// 计时器
    /// </summary>
    internal class TimerEffect : EffectBase
    {
        private Coroutine _coroutineEffect = null;

        internal void StartTimer(float duration)
        {
            // Revert is attached to the event so that completion tidies up the timer, and Revert
            // in turn detaches itself.
            OnTimerComplete += Revert;
            if (this.gameObject.activeSelf)
            {
                if (ActionManager.Instance != null)
                {
                    _coroutineEffect = ActionManager.Instance.InvokeStartCoroutine(TimerCoroutine(duration));
                }
            }
            else
            {
                OnTimerComplete?.Invoke();
            }
        }

        IEnumerator TimerCoroutine(float duration)
        {
            float timer = 0;
            // The loop runs while timer <= duration, so the event fires on the first frame after
            // the full duration has passed.
            while (timer <= duration)
            {
                timer += Time.deltaTime;
                yield return null;
            }
            _coroutineEffect = null;
            OnTimerComplete?.Invoke();
        }

        public event System.Action OnTimerComplete;

        internal override void Revert()
        {
            OnTimerComplete -= Revert;
            if (_coroutineEffect != null)
            {
                if (ActionManager.Instance != null)
                {
                    ActionManager.Instance.StopCoroutine(_coroutineEffect);
                }
                _coroutineEffect = null;
            }
            base.Revert();
        }

        internal override void Complete()
        {
            if (_coroutineEffect != null)
            {
                if (ActionManager.Instance != null)
                {
                    ActionManager.Instance.StopCoroutine(_coroutineEffect);
                }
                _coroutineEffect = null;
            }
            base.Complete();
            // The event is raised after the coroutine is stopped, so listeners see the timer as
            // finished whether it ran out or was cut short.
            OnTimerComplete?.Invoke();
        }
    }
}
