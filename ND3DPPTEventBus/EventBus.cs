using System;
using System.Collections.Generic;

namespace ND3DPPTEventBus
{
    /// <summary>
    /// The editor's event bus: listeners are added and removed per event type, and an event is passed at once to
    /// the listeners of its type (those added while it is dispatched wait for the next one).
    /// </summary>
    public class EventBus
    {
        private static readonly EventBus _instance = new EventBus();

        public static EventBus Instance
        {
            get { return _instance; }
        }

        private readonly Dictionary<BaseEventType, List<Delegate>> _listeners = new Dictionary<BaseEventType, List<Delegate>>();

        public void AddListener<T>(BaseEventType type, Action<T> listener) where T : BaseEvent
        {
            if (type == null || listener == null) return;
            List<Delegate> list;
            if (!_listeners.TryGetValue(type, out list))
            {
                list = new List<Delegate>();
                _listeners[type] = list;
            }
            if (!list.Contains(listener))
            {
                list.Add(listener);
            }
        }

        public void RemoveListener<T>(BaseEventType type, Action<T> listener) where T : BaseEvent
        {
            List<Delegate> list;
            if (type != null && listener != null && _listeners.TryGetValue(type, out list))
            {
                list.Remove(listener);
            }
        }

        public void DispatchEvent(BaseEvent e)
        {
            List<Delegate> list;
            if (e == null || e.Type == null || !_listeners.TryGetValue(e.Type, out list)) return;
            foreach (Delegate listener in list.ToArray())
            {
                listener.DynamicInvoke(e);
            }
        }
    }
}
