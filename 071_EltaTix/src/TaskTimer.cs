using ND3DPPTCommon;
using System.Collections;
using UnityEngine;

namespace EltaTix
{
    /// <summary>
    /// 通用计时器
    /// </summary>
    public class TaskTimer
    {
        Task _task;
        System.Action _callback;
        float _curTime;
        /// <summary>
        /// 开启计时器
        /// </summary>
        /// <param name="time"></param>
        /// <param name="callback"></param>
        public void Start(float time, System.Action callback)
        {
            Stop();
            // A time of zero or less runs the callback immediately, without creating a task.
            if (time > 0)
            {
                _task = Task.CreateTask(StartTimer(time), true);
                _callback = callback;
            }
            else
            {
                callback?.Invoke();
            }
        }

        /// <summary>
        /// 时间到
        /// </summary>
        /// <returns></returns>
        IEnumerator StartTimer( float time)
        {
            yield return new WaitForSeconds(time);
            // A callback that starts the timer again sets a new task, which the Stop below leaves running.
            Task task = _task;
            // A throwing callback is logged so that Stop still runs.
            try
            {
                _callback?.Invoke();
            }
            catch (System.Exception ex)
            {
                LogHelper.LogError(ex);
            }
            // The timer is one-shot; the task is cleared after firing.
            if (_task == task)
            {
                Stop();
            }
        }

        /// <summary>
        /// 停止计时器
        /// </summary>
        public void Stop()
        {
            _task?.Stop();
            _task = null;
        }
    }
}
