/*
 * Keeps one static list of callbacks per event type, shared by every caller in the process.
 * Callers subscribe, raise and unsubscribe through the static methods, and raising runs the
 * callbacks in subscription order, either at once or after a delay on the main thread.
 */
using System;
using System.Collections.Generic;
using CommonUtility;
using UnityEngine;
using UniRx;

namespace ShoeCore
{
    /// <summary>
    /// 鞋编辑器内部的事件轮询器
    /// </summary>
    public sealed class ShoeEventDispatcher
    {
        private static Dictionary<ShoeEventType, List<Action>> observerMap = new Dictionary<ShoeEventType, List<Action>>();

        /// <summary>
        /// 订阅一个类型表示的事件的回调函数
        /// </summary>
        /// <param name="eventType">时间类型</param>
        /// <param name="callBack">回调函数</param>
        public static void Subs_ShoeEvent(ShoeEventType eventType, Action callBack)
        {
            if (observerMap.ContainsKey(eventType))
            {
                observerMap[eventType].AddIfNotExsit(callBack);
            }
            else
            {
                // The first subscription for a type creates its list, and the entry is never
                // removed from the map.
                observerMap.Add(eventType, new List<Action> { callBack });
            }
        }

        /// <summary>
        /// 发布一个类型表示的事件的回调函数
        /// </summary>
        /// <param name="eventType">时间类型</param>
        /// <param name="duration">经过时间</param>
        public static void EventHappend(ShoeEventType eventType, float duration = 0f)
        {
            if (observerMap.ContainsKey(eventType) == false)
            {
                Debug.LogFormat("not contains the type {0} event obsever".ToBlue(), eventType.ToString());
                return;
            }

            if (duration <= 0f)
            {
                // Null entries are skipped, so a null callback cannot stop the others from
                // running.
                observerMap[eventType].ForEach(x => { if (x != null) x(); });
            }
            else
            {
                // The list is read when the delay ends, so callbacks added or removed in the
                // meantime are taken into account.
                Scheduler.MainThread.Schedule(TimeSpan.FromSeconds(duration), () => 
                    observerMap[eventType].ForEach(x => { if (x != null) x(); }));
            }
        }

        /// <summary>
        /// 取消订阅一个类型表示的事件的回调函数
        /// </summary>
        /// <param name="eventType">时间类型</param>
        /// <param name="target">回调函数</param>
        public static void Remove(ShoeEventType eventType, Action target)
        {
            List<Action> observers;
            if (observerMap.TryGetValue(eventType, out observers) && observers != null && observers.Count != 0)
            {
                // An emptied list stays in the map, so a later EventHappend finds the type and
                // runs nothing, without logging.
                observers.Remove(target);
            }
        }
    }
}
