/*
 * Base behaviour for UI dialogs that ties their lifetime to language-change and mouse-click
 * notifications. Awake calls OnEnter, which subscribes to language changes and to left, right and
 * middle clicks. OnExit removes those subscriptions, clears the active-changed callback, runs
 * onExitAction and unloads unused assets. The isExit flag lets OnExit run once, whichever of
 * OnDestroy, OnApplicationQuit or Release arrives first. Clicks go through OnMouseEvent, which
 * closes an active auto-closing dialog when the click fell outside it, or, with friend dialogs on,
 * outside every open IDlgsFriend dialog.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using SylaTec;
using PriviZo.InputEvent;
using UnityEngine.EventSystems;
using Newtonsoft.Json;

namespace EltaTix
{
    public class DlgBase : MonoBehaviour
    {
        public delegate void DlgActiveChangedDelegate(bool isShow);

        /// <summary>
        /// 窗口激活状态变化回调
        /// </summary>
        public DlgActiveChangedDelegate DlgActiveChangedEvent;

        /// <summary>
        /// 窗口退出回调
        /// </summary>
        public Action<DlgBase> onExitAction;

        /// <summary>
        /// 当用户操作其它区域时，是否关闭本窗口
        /// </summary>
        private bool isAutoClose = false;

        /// <summary>
        /// 关闭窗口的时候，是否级联相关关联窗口
        /// </summary>
        private bool haveFriendDlgs = false;
        /// <summary>
        /// Application.isEditor is cached in Awake so the finalizer, which runs on the garbage
        /// collector's finalizer thread, only reads a field.
        /// </summary>
        private bool isEditor = false;
        /// <summary>
        /// Set at the start of OnExit's try block, so even a failing exit is not repeated by
        /// OnDestroy, OnApplicationQuit or Release.
        /// </summary>
        private bool isExit = false;

        /// <summary>
        /// 为True时，界面打开后在点击界面外区域关闭.
        /// </summary>
        protected bool IsAutoClose
        {
            get { return isAutoClose; }
            set { isAutoClose = value; }
        }

        /// <summary>
        /// 为True时，控制相同基类的兄弟类跟自己的同步，即某个dlgBaseA关闭时，dlgBaseA兄弟类也关闭
        /// </summary>
        protected bool HaveFriendDlgs
        {
            get { return haveFriendDlgs; }
            set { haveFriendDlgs = value; }
        }

        ~DlgBase()
        {
            if (isEditor)
            {
                Debug.Log(string.Format("UI Dlg {0} is free", this.GetType()));
            }
        }

        void Awake()
        {
            // Subscriptions are made in Awake rather than OnEnable, so they persist across hide
            // and show cycles until OnExit.
            this.OnEnter();
            isEditor = Application.isEditor;
        }

        /// <summary>
        /// Start is called just before any of the Update methods is called the first time.
        /// </summary>
        protected virtual void Start()
        {
            
        }

        private void OnDestroy()
        {
            if (isEditor)
            {
                Debug.Log(string.Format("UI Dlg {0} is Destroy", this.GetType()));
            }
            
            // Destroying without a prior Release still runs OnExit; CloseSelf then asks UIManager
            // to close this dialog in either case.
            if (!isExit)
            {
                OnExit();
                AssetUnloadHelper.UnloadUnusedAssets();
            }
            CloseSelf();
        }

        protected virtual void OnEnable()
        {
            if (DlgActiveChangedEvent != null)
            {
                // Subscribers learn of each show and hide; OnExit nulls the delegate, so no
                // notifications follow exit.
                DlgActiveChangedEvent(true);
            }
        }

        protected virtual void OnDisable()
        {
            if (DlgActiveChangedEvent != null)
            {
                DlgActiveChangedEvent(false);
            }
        }

        private void OnApplicationQuit()
        {
            if (!isExit)
            {
                OnExit();
            }
        }

        protected virtual void OnEnter()
        {
            // Each subscription here is removed in OnExit with the same event, key and handler.
            MultiLanguage.MultiLanguageManager.Instance.OnLanguageChanged += Instance_OnLanguageChanged;
            
            //AddListener Mouse Events Here
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Click, EMouseKey.Left, OnMouseEvent);
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Click, EMouseKey.Right, OnMouseEvent);
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Click, EMouseKey.Middle, OnMouseEvent);
            //Mouse Events
        }

        protected virtual void OnExit()
        {
            try
            {
                //清除事件绑定
                DlgActiveChangedEvent = null;
                isExit = true;
                MultiLanguage.MultiLanguageManager.Instance.OnLanguageChanged -= Instance_OnLanguageChanged;
                //RemoveEvents Here
                MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Click, EMouseKey.Left, OnMouseEvent);
                MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Click, EMouseKey.Right, OnMouseEvent);
                MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Click, EMouseKey.Middle, OnMouseEvent);

                if (onExitAction != null)
                {
                    // onExitAction receives this dialog and runs after the listeners have been
                    // removed.
                    onExitAction(this);
                }

                AssetUnloadHelper.UnloadUnusedAssets();
            }
            catch (Exception ex)
            {
                // Any exception is logged with the dialog type and swallowed, so exit does not
                // throw into the destroy, quit or Release path.
                LogHelper.LogError(string.Format("{0} OnExit error ", this.GetType()));
                LogHelper.LogError(ex);
            }
        }

        public virtual void Release()
        {
            if (!isExit)
            {
                OnExit();
            }
        }

        private void Instance_OnLanguageChanged(object sender, EventArgs e)
        {
            // Language changes go straight to the concrete dialog's SetLanguage override.
            SetLanguage();
        }

        /// <summary>
        /// 设置各class语言
        /// </summary>
        protected virtual void SetLanguage() { }

        /// <summary>
        /// 获取屏幕4个角坐标
        /// </summary>
        /// <returns>0-Bottom left, 1-Top left, 2-Top right, 3-Bottom right</returns>
        public virtual Vector2[] GetScreenCorners()
        {
            Vector2[] retval = null;
            // Returns null when the transform is not a RectTransform; otherwise the world corners
            // are projected through the UI camera in GetWorldCorners order.
            RectTransform rt = this.transform as RectTransform;
            if (rt!=null)
            {
                retval = new Vector2[4];
                Vector3[] corners = new Vector3[4];
                rt.GetWorldCorners(corners);
                for (int i = 0; i < corners.Length; i++)
                {
                    Vector2 screenpos = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[i]);
                    retval[i] = screenpos;
                }
            }
            return retval;
        }

        /// <summary>
        /// Registered for all three mouse buttons, so a click anywhere reaches each dialog that has
        /// run OnEnter and not yet OnExit.
        /// </summary>
        protected virtual void OnMouseEvent(MouseManager.ResonseInfo eventinfo) {
            
            //方法会在所有鼠标事件后触发，需判断对象是激活状态
            if (IsAutoClose && base.gameObject.activeSelf) {
                AutoCloseSelf(eventinfo);
            }
        }

        protected virtual void AutoCloseSelf(MouseManager.ResonseInfo eventinfo) {
            // A null target counts as a click outside, so the dialog closes.
            bool closeself = false;
            if (eventinfo.objTarget == null)
            {
                //eventinfo.objTarget可能为空，为空时将自己关掉
                closeself = true;
            }
            else {
                //"点击的对象"是否是自己的子节点,不是的话就关闭自己
                closeself = !eventinfo.objTarget.transform.IsChildOf(this.transform);
            }

            //"点击的对象"不在任何关联窗口内时,关闭窗口
            if (HaveFriendDlgs)
            {
                // With friend dialogs on, the inside-self test is overridden: the result depends
                // only on whether the target lies under some open IDlgsFriend dialog, e.g. a click
                // in a friend keeps this one open and a null target closes it.
                closeself = closeDlgsWithFriend(eventinfo);
            }

            //最后，关闭自己
            if (closeself)
            {
                CloseSelf();
            }
        }

        protected virtual void CloseSelf()
        {
            UIManager.Instance.Close(this);
        }

        private bool closeDlgsWithFriend(MouseManager.ResonseInfo eventinfo) {
            bool closeself = true;
            
            //找到所有现在要关掉的窗口有Friend类型接口
            List<Transform> trarray = new List<Transform>();
            // Collects the transforms of the open dialogs that UIManager reports for the
            // IDlgsFriend type.
            List<DlgBase> dlgs = UIManager.Instance.GetExistDlgs(typeof (IDlgsFriend));
            for (int i = 0; i < dlgs.Count; i++)
            {
                trarray.Add(dlgs[i].transform);
            }
       
            //点击的对象是否是这些窗口中某一个的子节点
            if (trarray!=null && trarray.Count>0)
            {
                for (int i = 0; i < trarray.Count; i++)
                {
                    // The first friend containing the target keeps this dialog open; with no
                    // friends open the result stays true and the dialog closes.
                    if (eventinfo.objTarget != null && eventinfo.objTarget.transform.IsChildOf(trarray[i]))
                    {
                        closeself = false;
                        break;
                    }                
                }
            }

            return closeself;
        }
    }
}
