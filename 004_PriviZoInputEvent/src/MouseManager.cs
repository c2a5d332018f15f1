/*
 * Holds mouse listeners keyed by event type and mouse button, and forwards each event built by
 * StandaloneInputModuleEx to the listeners registered for that pair. The lazily created singleton
 * keeps one listener list per pair, created on the first registration and dropped when its last
 * listener is removed. DispachEvent calls a copy of that list so listeners can register or
 * unregister while being called.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace PriviZo.InputEvent
{
    public class MouseManager
    {
        private static MouseManager instance = null;
        private static readonly object locker = new object();

        public static MouseManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new MouseManager();
                        }
                    }
                }
                return instance;
            }
        }

        private MouseManager() { }

        #region field and property
        /// <summary>
        /// MouseEventKey does not override Equals or GetHashCode, so a new key with the same fields
        /// is a different dictionary key; every lookup goes through GetMouseEventKey to find the
        /// stored instance.
        /// </summary>
        private Dictionary<MouseEventKey, List<MouseEventListener>> dicMouseEvents = new Dictionary<MouseEventKey, List<MouseEventListener>>();
        #endregion

        /// <summary>
        /// No duplicate check, so registering the same delegate twice makes it run twice per event.
        /// </summary>
        public void AddMouseEventListener(EMouseEvent eventtype, EMouseKey mousekey, MouseEventListener newListener)
        {
            MouseEventKey key = GetMouseEventKey(eventtype, mousekey);
            if (key == null)
            {
                key = new MouseEventKey(eventtype, mousekey);
                dicMouseEvents[key] = new List<MouseEventListener>();
            }
            dicMouseEvents[key].Add(newListener);
        }

        /// <summary>
        /// Removes every copy of the delegate, then drops the pair's entry when its list is empty
        /// so later lookups no longer find it.
        /// </summary>
        public void RemoveMouseEventListener(EMouseEvent eventtype, EMouseKey mousekey, MouseEventListener listener)
        {
            MouseEventKey key = GetMouseEventKey(eventtype, mousekey);

            if (key != null)
            {
                List<MouseEventListener> lisEvent = dicMouseEvents[key];
                if (lisEvent != null)
                {

                    for (int i = lisEvent.Count - 1; i >= 0; i--)
                    {
                        if (lisEvent[i] == listener)
                        {
                            lisEvent.RemoveAt(i);
                        }
                    }
                    if (lisEvent.Count == 0)
                    {
                        dicMouseEvents.Remove(key);
                    }
                }
            }

        }

        /// <summary>
        /// Linear search over the stored keys by field values; returns null when nothing is
        /// registered for the pair.
        /// </summary>
        private MouseEventKey GetMouseEventKey(EMouseEvent eventtype, EMouseKey mousekey)
        {
            MouseEventKey ret = null;
            foreach (MouseEventKey key in dicMouseEvents.Keys)
            {
                if (key.eventtype == eventtype && key.mousekey == mousekey)
                {
                    ret = key;
                    break;
                }
            }
            return ret;
        }

        public delegate void MouseEventListener(ResonseInfo eventinfo);
        /// <summary>
        /// Passed by value, so each listener gets its own copy and changes made by one are not seen
        /// by the next.
        /// </summary>
        public struct ResonseInfo
        {
            public EMouseEvent eventtype;
            public EMouseKey mousekey;
            public GameObject objTarget;
            public GameObject enterObj;
            public Vector2 delta;
            public bool isEventBegin;
            public bool isEventEnd;
            public bool isScrollUp;
            public bool isScrollDown;
            public Vector3 worldPosition;
            public Vector2 upPosition;
            public float clickTime;
            public Vector2 curPostion;
        }

        internal void DispachEvent(ResonseInfo eventinfo)
        {
            //分发监听事件
            MouseEventKey key = GetMouseEventKey(eventinfo.eventtype, eventinfo.mousekey);
            if (key != null)
            {
                List<MouseEventListener> lstEvent = dicMouseEvents[key];
                if (lstEvent != null && lstEvent.Count > 0)
                {
                    // Iterates a copy so a listener that adds or removes listeners does not
                    // disturb this loop; an exception from a listener is discarded and the next
                    // one still runs.
                    lstEvent = new List<MouseEventListener>(lstEvent);
                    for (int i = 0; i < lstEvent.Count; i++)
                    {
                        if (lstEvent[i] != null)
                        {
                            try
                            {
                                lstEvent[i](eventinfo);

                            }
                            catch (System.Exception)
                            { 
                            }
                        }
                    }
                }
            }
        }

        internal class MouseEventKey
        {
            public EMouseKey mousekey;
            public EMouseEvent eventtype;
            public MouseEventKey(EMouseEvent type, EMouseKey key)
            {
                eventtype = type;
                mousekey = key;
            }
        }
    }
}
