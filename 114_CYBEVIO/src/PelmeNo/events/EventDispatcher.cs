/*
 * Keeps one list of listener entries per event type, ordered by descending priority.
 * addEventListener keeps that order on insert, and dispatchEvent walks each list from front to
 * back. removeEventListener drops a type's list once it is empty, so hasEventListener(type) means
 * at least one listener remains. Events get as target the object given at construction, or the
 * dispatcher itself.
 */
using System.Collections.Generic;

namespace PelmeNo.events
{
    /// <summary>
    /// Listeners per event type and phase; within a type the higher priority is called first,
    /// equal priorities in the order they were added. A listener is held once per type and phase.
    /// </summary>
    public class EventDispatcher : IEventDispatcher
    {
        private class Entry
        {
            public EventListener listener;
            public EventPhase phase;
            public int priority;
        }

        private readonly object target;
        private readonly Dictionary<string, List<Entry>> listeners = new Dictionary<string, List<Entry>>();

        public EventDispatcher() : this(null) { }

        public EventDispatcher(object target)
        {
            this.target = target ?? this;
        }

        public void addEventListener(string type, EventListener listener, EventPhase phase = EventPhase.CAPTURING_PHASE,
            int priority = 0, bool useWeakReference = false)
        {
            // The duplicate check includes the phase, so one listener can be added once per phase.
            // A second add with another priority is ignored and does not move the entry.
            if (listener == null || hasEventListener(type, listener, phase))
                return;
            List<Entry> list;
            if (!listeners.TryGetValue(type, out list))
            {
                list = new List<Entry>();
                listeners[type] = list;
            }
            // Inserting before the first lower-priority entry keeps equal priorities in arrival
            // order: with [5, 0, 0], a new 0 goes to the end and a new 3 to index 1.
            int index = list.FindIndex(e => e.priority < priority);
            Entry entry = new Entry { listener = listener, phase = phase, priority = priority };
            if (index < 0)
                list.Add(entry);
            else
                list.Insert(index, entry);
        }

        public void removeEventListener(string type, EventListener listener, EventPhase phase = EventPhase.CAPTURING_PHASE)
        {
            List<Entry> list;
            if (listeners.TryGetValue(type, out list))
            {
                list.RemoveAll(e => e.listener == listener && e.phase == phase);
                if (list.Count == 0)
                    listeners.Remove(type);
            }
        }

        public void clearEventListener()
        {
            listeners.Clear();
        }

        public void clearEventListener(string type)
        {
            listeners.Remove(type);
        }

        /// <summary>
        /// Calls a copy of the type's listeners, so a listener may add or remove listeners; false
        /// when no one listens.
        /// </summary>
        public bool dispatchEvent(Ivent ivent)
        {
            List<Entry> list;
            // Listeners are called whatever their phase; the phase only matters for adding,
            // finding and removing.
            if (ivent == null || !listeners.TryGetValue(ivent.type, out list) || list.Count == 0)
                return false;
            ivent.target = target;
            foreach (Entry entry in list.ToArray())
            {
                // An exception thrown by a listener ends the loop, so the listeners after it are
                // not called.
                entry.listener(ivent);
            }
            return true;
        }

        public bool hasEventListener()
        {
            return listeners.Count > 0;
        }

        public bool hasEventListener(string type)
        {
            return listeners.ContainsKey(type);
        }

        /// <summary>
        /// Matches the listener in any phase.
        /// </summary>
        public bool hasEventListener(string type, EventListener listener)
        {
            List<Entry> list;
            return listeners.TryGetValue(type, out list) && list.Exists(e => e.listener == listener);
        }

        public bool hasEventListener(string type, EventListener listener, EventPhase phase)
        {
            List<Entry> list;
            return listeners.TryGetValue(type, out list) && list.Exists(e => e.listener == listener && e.phase == phase);
        }
    }
}
