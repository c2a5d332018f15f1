/*
 * Tracks whether the mouse pointer is over an object on the UI layer and raises an action when
 * that state flips. Init must run once to subscribe the two handlers to MouseManager's enter and
 * exit events. Both handlers share the _mouseHoverUI flag, so each action fires only on a real
 * transition.
 */
using Autofac;
using PriviZo.InputEvent;
using UnityEngine;

namespace EltaTix
{
    [RegisterAttribute(Singleton = true)]
    internal class EnterAndExitUI
    {
        public System.Action onMouseEnterUIAction;
        public System.Action onMouseExitUIAction;

        /// <summary>
        /// Reads the UI layer id on first use and caches it; -1 in _uiLayer means it has not been
        /// read yet.
        /// </summary>
        private int uiLayer
        {
            get
            {
                if (_uiLayer < 0)
                {
                    _uiLayer = SylaTec.LayerId.UI;
                }
                return _uiLayer;
            }
        }

        private bool _mouseHoverUI = false;
        public bool mouseHoverUI
        {
            get { return _mouseHoverUI; }
        }
        public void Init()
        {
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Enter, EMouseKey.None, OnMouseEnterObject);
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Exit, EMouseKey.None, OnMouseExitObject);
        }

        /// <summary>
        /// Entering a non-UI object counts as leaving the UI, so moving from a panel straight onto
        /// a scene object clears the hover state.
        /// </summary>
        private void OnMouseEnterObject(MouseManager.ResonseInfo eventinfo)
        {
            if (eventinfo.enterObj != null)
            {
                if (eventinfo.enterObj.layer == uiLayer)
                {
                    OnMouseEnterUIObject();
                }
                else
                {
                    OnMouseExitUIObject();
                }
            }
        }

        private void OnMouseExitObject(MouseManager.ResonseInfo eventinfo)
        {
            int dd = -1;
            if (eventinfo.enterObj != null) dd = eventinfo.enterObj.layer;
            // Equals(null) also catches a destroyed Unity object whose reference is still
            // non-null.
            if (eventinfo.enterObj == null || eventinfo.enterObj.Equals(null))
            {
                OnMouseExitUIObject();
            }
            else if (eventinfo.enterObj.layer != uiLayer)
            {
                // An exit onto another UI-layer object leaves the hover state set.
                OnMouseExitUIObject();
            }
        }

        private void OnMouseEnterUIObject()
        {
            // The guard stops repeated enter events over UI from firing onMouseEnterUIAction
            // again.
            if (!_mouseHoverUI)
            {
                _mouseHoverUI = true;
                if (onMouseEnterUIAction != null)
                {
                    onMouseEnterUIAction();
                }
            }
        }

        private void OnMouseExitUIObject()
        {
            if (_mouseHoverUI)
            {
                _mouseHoverUI = false;
                if (onMouseExitUIAction != null)
                {
                    onMouseExitUIAction();
                }
            }
        }

        private int _uiLayer = -1;
    }
}
