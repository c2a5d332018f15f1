/*
 * Shows a tip panel after the pointer rests over this object, and hides it on a press, on a click
 * elsewhere, or after a delay once the pointer leaves. Start subscribes to pointer enter, down and
 * exit through listener components. OnPointerEnter registers mouse-down callbacks with
 * MouseManager and starts CheckShowTip. CheckShowTip waits until no mouse button is held, then
 * waits enterWaitShowTime of unscaled time, then calls ShowTip, which gets the panel from the
 * subclass's CreateTipPanel. OnPointerExit either starts CheckShowHide, which closes the panel
 * after exitWaitHideTime unless the pointer is flagged as over it, or drops the callbacks.
 * CloseShowingTip closes the panel through UIManager and drops the callbacks.
 */
using System.Collections.Generic;
using SylaTec;
using PriviZo.InputEvent;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace EltaTix
{
    /// <summary>
    /// 鼠标悬浮显示面板基础类
    /// </summary>
    abstract class MouseHoverBase : MonoBehaviour
    {
        /// <summary>
        /// Delays in seconds of unscaled time; subclasses may override the virtual properties that
        /// read them.
        /// </summary>
        private float _enterWaitShowTime = 0.8f;
        private float _exitWaitHideTime = 0.3f;
        /// <summary>
        /// When false, OnPointerEnter ignores enter events on some direct children (dropdown list
        /// entries, children of a Toggle, and one named button), so those do not start a tip.
        /// </summary>
        public bool isIncludeChild = true;

        /// <summary>
        /// 创建提示面板
        /// </summary>
        protected abstract DlgBase CreateTipPanel();

        /// <summary>
        /// 进入等提示显示延时
        /// </summary>
        public virtual float enterWaitShowTime
        {
            get
            {
                return this._enterWaitShowTime;
            }
            set
            {
                this._enterWaitShowTime = value;
            }
        }

        /// <summary>
        /// 退出等待提示消失延时
        /// </summary>
        public virtual float exitWaitHideTime
        {
            get
            {
                return this._exitWaitHideTime;
            }
            set
            {
                this._exitWaitHideTime = value;
            }
        }
        
        // Use this for initialization
        protected virtual void Start()
        {
            GameObject eventObject = base.gameObject;
            PointerEnterEventListener.Get(eventObject).AddListener(OnPointerEnter);
            PointerDownEventListener.Get(eventObject).AddListener(OnPointerDown);
            PointerExitEventListener.Get(eventObject).AddListener(OnPointerExit);
            Selectable[] mSelectable = GetComponentsInChildren<Selectable>();
            for (var i = 0; i < mSelectable.Length; i++)
            {
                if (mSelectable[i].gameObject == eventObject)
                    continue;
                PointerExitEventListener.Get(mSelectable[i].gameObject).AddListener(OnPointerDown);
            }
        }


        protected virtual void OnDisable()
        {
            RemoveMouseListener();
            StopCheckShowTip();
            CloseShowingTip();
        }

        protected virtual void AddMouseListener()
        {
            // Removes any earlier registration before adding, so entering again does not add the
            // same callbacks on top of the old ones.
            RemoveMouseListener();
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Down, EMouseKey.Left, this.OnMouseEvent);
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Down, EMouseKey.Right, this.OnMouseEvent);
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Down, EMouseKey.Middle, this.OnMouseEvent);
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Down, EMouseKey.Left, this.OnMouseEvent);
        }

        protected virtual void RemoveMouseListener()
        {
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Down, EMouseKey.Left, OnMouseEvent);
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Down, EMouseKey.Right, OnMouseEvent);
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Down, EMouseKey.Middle, OnMouseEvent);
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Down, EMouseKey.Left, OnMouseEvent);
        }

        protected void CloseShowingTip()
        {
            // Resetting the over-panel flag makes the next CheckShowHide start from "pointer not
            // over panel".
            isMouseEnterShowingTipPanel = false;
            if (showingTip != null)
            {
                UIManager.Instance.Close(showingTip);
                showingTip = null;
            }
            // The global mouse callbacks are needed only while a tip is pending or shown.
            RemoveMouseListener();
        }

        protected virtual void OnPointerEnter(PointerEventData eventData)
        {
            if (!isIncludeChild)
            {
                // Reached only when children are excluded and the entered object is a proper
                // descendant of this one.
                if (eventData.pointerEnter.transform.IsChildOf(transform) && eventData.pointerEnter.transform != transform)
                {//只包括下一层的子物体
                    if (eventData.pointerEnter.transform.parent == transform.FindDeepChild("Dropdown List", true)
                    || eventData.pointerEnter.transform == transform.Find("Dropdown List")
                    || eventData.pointerEnter.transform.parent.GetComponent<Toggle>() != null
                    || eventData.pointerEnter.transform.parent.name == "BtnAddAction(Clone)"
                    )
                    { return; }//下拉列表菜单
                }
            }
            AddMouseListener();
            // Records whether any mouse button is held on entry, so CheckShowTip does not count
            // the show delay during a drag.
            isMousePress = Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2);
            _checkShowTipCoroutine = StartCoroutine(CheckShowTip());
        }

        protected virtual void OnPointerDown(PointerEventData eventData)
        {
            StopCheckShowTip();
            CloseShowingTip();
        }

        protected virtual void OnPointerExit(PointerEventData eventData)
        {
            StopCheckShowTip();
            // The global callbacks stay registered while the panel is up, so a click elsewhere can
            // still close it.
            if (showingTip != null)
            {
                _checkHideTipCoroutine = StartCoroutine(CheckShowHide());
            }
            else
            {
                RemoveMouseListener();
            }
        }

        protected System.Collections.IEnumerator CheckShowTip()
        {
            // With the default 0.8 s, the tip shows about 0.8 s of unscaled time after the wait on
            // held buttons ends, whatever Time.timeScale is.
            while (isMousePress)
            {
                yield return new WaitForEndOfFrame();
            }
            float time = 0;
            while (true)
            {
                yield return new WaitForEndOfFrame();
                time += Time.unscaledDeltaTime;
                if (time >= enterWaitShowTime)
                {
                    ShowTip();
                    break;
                }
            }
            // Cleared here when the wait finishes; StopCheckShowTip clears it when the wait is
            // cancelled.
            _checkShowTipCoroutine = null;
        }

        protected virtual void StopCheckShowTip()
        {
            if (_checkShowTipCoroutine != null)
            {
                StopCoroutine(_checkShowTipCoroutine);
                _checkShowTipCoroutine = null;
            }
        }

        protected virtual void ShowTip()
        {
            isMouseEnterShowingTipPanel = false;
            showingTip = this.CreateTipPanel();
        }

        private System.Collections.IEnumerator CheckShowHide()
        {
            if (showingTip != null)
            {
                var time = 0f;
                while (true)
                {
                    // Leaving the loop here keeps the panel open; once the pointer is over the
                    // panel, closing waits for OnExitShowingTipPanel or a mouse-down outside.
                    if (isMouseEnterShowingTipPanel)
                    {
                        break;
                    }
                    time += Time.unscaledDeltaTime;
                    if (time >= exitWaitHideTime)
                    {
                        CloseShowingTip();
                        break;
                    }
                    // Waiting one frame keeps the wait in step with the unscaled accumulation.
                    yield return null;
                }
            }
            _checkHideTipCoroutine = null;
        }

        /// <summary>
        /// Cancels a pending hide, because CheckShowHide checks this flag before adding time each
        /// frame.
        /// </summary>
        protected void OnEnterShowingTipPanel()
        {
            isMouseEnterShowingTipPanel = true;
        }

        protected void OnExitShowingTipPanel()
        {
            CloseShowingTip();
        }

        protected virtual void OnMouseEvent(MouseManager.ResonseInfo eventinfo)
        {
            if (eventinfo.eventtype == EMouseEvent.Down)
            {
                // A press that hits no UI object closes the tip.
                if (eventinfo.objTarget == null)
                {
                    CloseShowingTip();
                }
                else
                {
                    // A press inside this object, or inside the panel being shown, keeps the tip;
                    // any other target closes it.
                    bool isInside = eventinfo.objTarget.transform.IsChildOf(transform);
                    if (!isInside && showingTip != null)
                    {
                        isInside = eventinfo.objTarget.transform.IsChildOf(showingTip.transform);
                    }
                    if (!isInside)
                    {
                        CloseShowingTip();
                    }
                }
            }
            // Refreshed after every event, because CheckShowTip's first loop waits on this value.
            isMousePress = Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2);
        }

        protected bool isMousePress = false;
        protected bool isMouseEnterShowingTipPanel = false;
        /// <summary>
        /// Non-null only while CheckShowTip is pending, which is what StopCheckShowTip relies on.
        /// </summary>
        private Coroutine _checkShowTipCoroutine = null;
        private Coroutine _checkHideTipCoroutine = null;
        /// <summary>
        /// The panel now shown, or null; ShowTip sets it and CloseShowingTip clears it.
        /// </summary>
        protected DlgBase showingTip = null;
    }
}
