/*
 * Turns left-button events from MouseManager into a press, click and drag sequence for whoever
 * assigns the public callbacks. OnEnable subscribes and OnDisable unsubscribes. Two flags record
 * whether the button is down and whether a drag has begun. On release, the component ends the drag
 * or, if no movement came in between, reports a click.
 */
using UnityEngine;
using PriviZo.InputEvent;
using System;
using SylaTec;

namespace EltaTix
{
    sealed class DragRect : MonoBehaviour
    {
        private Vector2 _startPoint = Vector2.zero;
        /// <summary>
        /// Each callback runs only when it is assigned. Drag callbacks receive the press position
        /// first and the current position second.
        /// </summary>
        public Action<Vector2> onMouseDown;
        public Action<Vector2, Vector2> onBeginDrag;
        public Action<Vector2, Vector2> onDrag;
        public Action<Vector2, Vector2> onEndDrag;
        public Action<Vector2> onMouseClick;

        private bool _isDraging = false;
        private bool _isMouseDown = false;
        private bool _isSupportTouch = false;
        void OnEnable()
        {
            // The flags are reset on enable, so a press left unfinished while the component was
            // disabled does not carry over into the next gesture.
            _isDraging = false;
            _isMouseDown = false;
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Down, EMouseKey.Left, OnMouseEvent);
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Up, EMouseKey.Left, OnMouseEvent);
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Draging, EMouseKey.Left, OnMouseEvent);
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Moving, EMouseKey.Left, OnMouseEvent);
            _isSupportTouch = UnityEngine.Input.touchSupported && !PlatformUtility.IsWindows; 
        }

        private void OnDisable()
        {
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Down, EMouseKey.Left, OnMouseEvent);
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Up, EMouseKey.Left, OnMouseEvent);
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Draging, EMouseKey.Left, OnMouseEvent);
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Moving, EMouseKey.Left, OnMouseEvent);
        }

        private void OnMouseEvent(MouseManager.ResonseInfo eventinfo)
        {
            Vector2 curPost = eventinfo.curPostion;
            // A second Down while the button is already pressed is ignored, so the start point
            // stays fixed for the whole gesture.
            if (eventinfo.eventtype == EMouseEvent.Down && !_isMouseDown)
            {
                var _enterUI = Autofac.ResolutionExtensions.Resolve<EnterAndExitUI>(Autofac.DependencyInjection.Container);
                // A press that lands on UI, as reported by the EnterAndExitUI service resolved
                // from the Autofac container, starts no gesture. The moves and the release that
                // follow it are therefore ignored too.
                if (_enterUI.mouseHoverUI) return;

                _isMouseDown = true;
                _startPoint = curPost;
                if (onMouseDown != null)
                {
                    onMouseDown(_startPoint);
                }
            }
            else if (eventinfo.eventtype == EMouseEvent.Moving || eventinfo.eventtype == EMouseEvent.Draging)
            {
                if (_isMouseDown)
                {
                    if (_isDraging)
                    {
                        if (onDrag != null)
                        {
                            onDrag(_startPoint, curPost);
                        }
                    }
                    else
                    {
                        // The first Moving or Draging event after a press counts as the start of a
                        // drag, however small the motion. So onBeginDrag fires instead of onDrag,
                        // and no click is reported on release.
                        _isDraging = true;
                        if (onBeginDrag != null)
                        {
                            onBeginDrag(_startPoint, curPost);
                        }
                    }
                }
            }
            else if (eventinfo.eventtype == EMouseEvent.Up)
            {
                // Both flags are cleared on release so the next press starts a new gesture.
                if (_isMouseDown)
                {
                    if (_isDraging)
                    {
                        if (onEndDrag != null)
                        {
                            onEndDrag(_startPoint, curPost);
                        }
                    }
                    else
                    {
                        if (onMouseClick != null)
                        {
                            onMouseClick(_startPoint);
                        }
                    }
                    _isDraging = false;
                    _isMouseDown = false;
                }
            }
        }
    }
}
