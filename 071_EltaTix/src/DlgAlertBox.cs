/*
 * Shows modal alert dialogs with up to three buttons plus a close button, and keeps later alerts
 * hidden behind the first. Callers go through Show or CustomShow, which open the dialog via
 * UIManager, fill in the title and message, store one callback per button and choose which buttons
 * appear. OnEnter resolves the child controls by fixed paths, wires the click handlers and
 * registers the dialog as modal. Each click schedules its stored callback through
 * DelayInvokeAction and closes the dialog. AlertDlgQueue is shared static state: it hides entering
 * alerts while one is queued and reveals the next when the head exits.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Collections;
using ND3DPPTCommon;
using SylaTec;

namespace EltaTix
{
    public class DlgAlertBase : DlgModelBase
    {
        /// <summary>
        /// Every alert joins the shared queue after the base enter logic, and if another alert is
        /// already queued this one is hidden until it reaches the head.
        /// </summary>
        protected override void OnEnter()
        {
            base.OnEnter();
            AlertDlgQueue.Enqueue(this);
        }

        /// <summary>
        /// Leaving the queue here is what lets the next waiting alert become visible.
        /// </summary>
        protected override void OnExit()
        {
            base.OnExit();
            AlertDlgQueue.Dequeue(this);
        }
    }

    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgalertbox.ab")]
    public class DlgAlertBox : DlgAlertBase, IModal
    {
        /// <summary>
        /// Names the button set: Yes shows only the left button, YesNo adds the center one,
        /// YesCancel adds the right one, and YesNoCancel shows all three (see SetAlertType).
        /// </summary>
        public enum AlertType
        {
            Yes=0,
            YesNo=1,
            YesCancel=2,
            YesNoCancel=3,
        }
        /// <summary>
        /// Selects which of the three fixed buttons a CustomParam entry configures, and CustomShow
        /// matches each value exactly in its switch.
        /// </summary>
        [Flags]
        public enum ButtonType
        {
            Left = 0,
            Center = 1,
            Right = 2,
        }

        /// <summary>
        /// 作为传入的自定义参数类，根据显示的文本判断，按钮数排列和点击事件。
        /// 数组长度不一致时，将不显示对话框。
        /// </summary>
        public class CustomParam
        {
            /// <summary>
            /// 显示的按钮排列；
            /// </summary>
            public ButtonType[] buttonArr;
            /// <summary>
            /// 按钮文字描述；
            /// </summary>
            public string[] buttonTextArr;
            /// <summary>
            /// 按钮点击事件；
            /// </summary>
            public Action[] buttonClickActionArr;
            /// <summary>
            /// 关闭按钮触发的事件；
            /// </summary>
            public Action OnCloseButtonClickAction;

            /// <summary>
            /// 默认标题
            /// </summary>
            public string titleText = MultiLanguageDef.COMMON_NOTIFY;
            /// <summary>
            /// 显示文本，切勿留空；
            /// </summary>
            public string centerText = string.Empty;
            /// <summary>
            /// CustomShow applies this to the button row's HorizontalLayoutGroup spacing.
            /// </summary>
            public float buttonSpacing = 46;
        }
        private Text _txtTitle;
        private Text _txtCenter;
        private Text _txtLeftButton;
        private Text _txtCenterButton;
        private Text _txtRightButton;
        private HorizontalLayoutGroup _layoutButton;
        private Button _btnConfirmLeft;
        private Button _btnConfirmCenter;
        private Button _btnConfirmRight;
        private Button _btnClose;
        /// <summary>
        /// Starts as YesNoCancel, so the SetLanguage call inside OnEnter labels all three buttons
        /// until SetAlertType changes the type.
        /// </summary>
        private AlertType _alertType = AlertType.YesNoCancel;
        //确认回调
        private Action OnLeftButtonClickAction;
        private Action OnCenterButtonClickAction;
        private Action OnRightButtonClickAction;
        private Action OnCloseButtonClickAction;
        public struct AlertInfo
        {
            public AlertType type;
            public string title;
            public string message;
            public Action confirmAction;
            public Action negateAction;
            public Action cancelAction;
            public Action closeAction;
        }
        private RectTransform _rectDlgConfirm;
        /// <summary>
        /// Control paths under DlgConfirm are fixed by the loaded prefab, and Show and CustomShow
        /// write to these controls right after UIManager opens the dialog, so every lookup here
        /// must have run by then.
        /// </summary>
        protected override void OnEnter()
        {
            base.OnEnter();
            var transform = base.transform;
            _rectDlgConfirm = transform.Find("DlgConfirm").GetComponent<RectTransform>();
            _rectDlgConfirm.AddComponent<UIMiddleCenterAdapter>();
            _rectDlgConfirm.AddComponent<FormBounce>();
            _rectDlgConfirm.AddComponent<CanvasGroup>();
            transform.AddComponent<FormBounce>();
            _txtTitle = transform.Find("DlgConfirm/PnlTitleBar/TxtTitle").GetComponent<Text>();
            _txtCenter = transform.Find("DlgConfirm/PnlContent/TxtCenter").GetComponent<Text>();
            _layoutButton = transform.Find("DlgConfirm/PnlContent/PnlButton").GetComponent<HorizontalLayoutGroup>();
            _txtLeftButton = transform.Find("DlgConfirm/PnlContent/PnlButton/BtnConfirmLeft/TxtLeftButton").GetComponent<Text>();
            _txtCenterButton = transform.Find("DlgConfirm/PnlContent/PnlButton/BtnConfirmCenter/TxtCenterButton").GetComponent<Text>();
            _txtRightButton = transform.Find("DlgConfirm/PnlContent/PnlButton/BtnConfirmRight/TxtRightButton").GetComponent<Text>();
            _btnConfirmLeft = transform.Find("DlgConfirm/PnlContent/PnlButton/BtnConfirmLeft").GetComponent<Button>();
            _btnConfirmCenter = transform.Find("DlgConfirm/PnlContent/PnlButton/BtnConfirmCenter").GetComponent<Button>();
            _btnConfirmRight = transform.Find("DlgConfirm/PnlContent/PnlButton/BtnConfirmRight").GetComponent<Button>();
            _btnClose = transform.Find("DlgConfirm/PnlTitleBar/BtnClose").GetComponent<Button>();

            if (_btnConfirmLeft != null)
            {
                _btnConfirmLeft.onClick.AddListener(OnLeftButtonClick);
            }
            if (_btnConfirmCenter != null)
            {
                _btnConfirmCenter.onClick.AddListener(OnCenterButtonClick);
            }
            if (_btnConfirmRight != null)
            {
                _btnConfirmRight.onClick.AddListener(OnConfirmRightClick);
            }
            if (_btnClose != null)
            {
                _btnClose.onClick.AddListener(OnConfirmCloseClick);
            }
            // Captions follow the current _alertType, and then the dialog registers with
            // ModalProxy; OnExit undoes the registration.
            SetLanguage();
            RegisterModal();
        }
        protected override void OnExit()
        {
            base.OnExit();
            UnregisterModal();
        }
       
        protected override void SetLanguage()
        {
            base.SetLanguage();
            // YesNo puts its second choice on the center button, while YesCancel uses the right
            // button. Any unlisted value falls through to the three-button captions.
            switch (_alertType)
            {
                case AlertType.Yes:
                    _txtLeftButton.text = MultiLanguageDef.DLGALERT_CONFIRM;
                    break;
                case AlertType.YesNo:
                    _txtLeftButton.text = MultiLanguageDef.DLGALERT_CONFIRM;
                    _txtCenterButton.text = MultiLanguageDef.Common_Cancel;
                    break;
                case AlertType.YesCancel:
                    _txtLeftButton.text = MultiLanguageDef.DLGALERT_YES;
                    _txtRightButton.text = MultiLanguageDef.Common_Cancel;
                    break;
                case AlertType.YesNoCancel:
                default:
                    _txtLeftButton.text = MultiLanguageDef.DLGALERT_YES;
                    _txtCenterButton.text = MultiLanguageDef.DLGALERT_NO;
                    _txtRightButton.text = MultiLanguageDef.Common_Cancel;
                    break;
            }
        }
        public void SetAlertType(AlertType type)
        {
            _alertType = type;
            // The left button is always shown, and the switch only decides center and right. YesNo
            // reaches the default branch, which shows center without right.
            _btnConfirmLeft.gameObject.SetActive(true);
            switch (type)
            {
                case AlertType.Yes:
                    _btnConfirmCenter.gameObject.SetActive(false);
                    _btnConfirmRight.gameObject.SetActive(false);
                    break;
                case AlertType.YesNoCancel:
                    _btnConfirmCenter.gameObject.SetActive(true);
                    _btnConfirmRight.gameObject.SetActive(true);
                    break;
                case AlertType.YesCancel:
                    _btnConfirmCenter.gameObject.SetActive(false);
                    _btnConfirmRight.gameObject.SetActive(true);
                    break;
                default:
                    _btnConfirmCenter.gameObject.SetActive(true);
                    _btnConfirmRight.gameObject.SetActive(false);
                    break;
            }
            // Captions are refreshed because they depend on the type just stored.
            SetLanguage();
        }
        /// <summary>
        /// In this positional overload, confirm, negate and cancel map to the left, center and
        /// right buttons, and the cancel callback also serves the title bar's close button. When
        /// UIManager cannot open the dialog, the failure is logged and null is returned.
        /// </summary>
        public static DlgAlertBox Show(AlertType type, string title, string message, Action confirmAction = null, Action negateAction = null, Action cancelAction = null)
        {
            var dlg = UIManager.Instance.Open<DlgAlertBox>();
            if (dlg != null)
            {
                dlg._txtTitle.text = title;
                dlg._txtCenter.text = message;
                dlg.OnLeftButtonClickAction = confirmAction;
                dlg.OnCenterButtonClickAction = negateAction;
                dlg.OnRightButtonClickAction = cancelAction;
                dlg.OnCloseButtonClickAction = cancelAction;
                dlg.SetAlertType(type);
            }
            else
            {
                LogHelper.Log("DlgAlertBox can't open.");
            }
            return dlg;
        }

        /// <summary>
        /// Unlike the positional overload, closeAction is kept separate from cancelAction, so the
        /// close button can run a different callback or none at all.
        /// </summary>
        public static DlgAlertBox Show(AlertInfo alertInfo)
        {
            var dlg = UIManager.Instance.Open<DlgAlertBox>();
            if (dlg != null)
            {
                dlg._txtTitle.text = alertInfo.title;
                dlg._txtCenter.text = alertInfo.message;
                dlg.OnLeftButtonClickAction = alertInfo.confirmAction;
                dlg.OnCenterButtonClickAction = alertInfo.negateAction;
                dlg.OnRightButtonClickAction = alertInfo.cancelAction;
                dlg.OnCloseButtonClickAction = alertInfo.closeAction;
                dlg.SetAlertType(alertInfo.type);
            }
            else
            {
                LogHelper.Log("DlgAlertBox can't open.");
            }
            return dlg;
        }

        /// <summary>
        /// 满足自定义需求的方法，根据显示的文本判断按钮数排列和点击事件；
        /// 参考<see cref="CustomParam"/>的参数展示样式。
        /// 传入点击事件可为空，按钮不为空即可。
        /// 数组的长度以buttonTextArr数组长度来定，以数组下标为参考，满足buttonArr和buttonClickActionArr的下标要对应。
        /// </summary>
        /// <param name="param">文字和点击事件的参数。</param>
        public static DlgAlertBox CustomShow(CustomParam param)
        {
            // Returns null without opening anything when any array is null or the three lengths
            // differ. An exception thrown after opening is logged, and the dialog opened so far is
            // still returned.
            DlgAlertBox dlgAlertBox = null;
            try
            {
                //1.检查数组
                if (param.buttonArr == null || param.buttonTextArr == null || param.buttonClickActionArr == null) return dlgAlertBox;
                if (param.buttonArr.Length != param.buttonTextArr.Length || param.buttonTextArr.Length != param.buttonClickActionArr.Length) return dlgAlertBox;
                //2.打开Dlgbox
                dlgAlertBox = UIManager.Instance.Open<DlgAlertBox>();
                //3.检查打开，设置数组
                if (dlgAlertBox != null && param != null)
                {
                    dlgAlertBox._txtTitle.text = param.titleText;
                    dlgAlertBox._txtCenter.text = param.centerText;
                    // All three buttons start hidden, so only those named in buttonArr appear.
                    dlgAlertBox._btnConfirmLeft.gameObject.SetActive(false);
                    dlgAlertBox._btnConfirmCenter.gameObject.SetActive(false);
                    dlgAlertBox._btnConfirmRight.gameObject.SetActive(false);
                    dlgAlertBox.OnCloseButtonClickAction = param.OnCloseButtonClickAction;
                    dlgAlertBox._layoutButton.spacing = param.buttonSpacing;
                    //3.2设置
                    for (int i = 0; i < param.buttonArr.Length; i++)
                    {
                        switch (param.buttonArr[i])
                        {
                            case ButtonType.Left:
                                dlgAlertBox._btnConfirmLeft.gameObject.SetActive(true);
                                dlgAlertBox._txtLeftButton.text = param.buttonTextArr[i];
                                dlgAlertBox.OnLeftButtonClickAction = param.buttonClickActionArr[i];
                                break;
                            case ButtonType.Center:
                                dlgAlertBox._btnConfirmCenter.gameObject.SetActive(true);
                                dlgAlertBox._txtCenterButton.text = param.buttonTextArr[i];
                                dlgAlertBox.OnCenterButtonClickAction = param.buttonClickActionArr[i];
                                break;
                            case ButtonType.Right:
                                dlgAlertBox._btnConfirmRight.gameObject.SetActive(true);
                                dlgAlertBox._txtRightButton.text = param.buttonTextArr[i];
                                dlgAlertBox.OnRightButtonClickAction = param.buttonClickActionArr[i];
                                break;
                            default: break;
                        }
                    }                    
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return dlgAlertBox;
        }
        /// <summary>
        /// The callback goes to Task.CreateTask wrapped in DelayInvokeAction, so it runs after a
        /// yield instead of inline. The dialog closes whether or not a callback was set.
        /// </summary>
        private void OnLeftButtonClick()
        {
            if (OnLeftButtonClickAction != null)
                Task.CreateTask(DelayInvokeAction(OnLeftButtonClickAction));
            OnClose();
        }
        private void OnCenterButtonClick()
        {
            if (OnCenterButtonClickAction != null)
                Task.CreateTask(DelayInvokeAction(OnCenterButtonClickAction));
            OnClose();
        }
        private void OnConfirmRightClick()
        {
            if (OnRightButtonClickAction != null)
                Task.CreateTask(DelayInvokeAction(OnRightButtonClickAction));
            OnClose();
        }
        private void OnConfirmCloseClick()
        {
            if (OnCloseButtonClickAction != null)
                Task.CreateTask(DelayInvokeAction(OnCloseButtonClickAction));
            OnClose();
        }
        /// <summary>
        /// Yielding null first defers the action by one resumption of the routine, and a null
        /// action is skipped.
        /// </summary>
        private IEnumerator DelayInvokeAction(Action action)
        {
            yield return null;
            if (action != null)
            {
                action();
            }
        }
        private void OnClose()
        {
            UIManager.Instance.Close(this);
        }

        #region IModel implement

        /// <summary>
        /// Called from OnEnter and paired with UnregisterModal in OnExit, so ModalProxy knows about
        /// the dialog only while it is open.
        /// </summary>
        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }

        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }
        #endregion
    }

    /// <summary>
    /// A static list shared by all DlgAlertBase instances: index 0 is the alert on screen, and
    /// later entries wait hidden.
    /// </summary>
    class AlertDlgQueue
    {
        static List<DlgAlertBase> _queue = new List<DlgAlertBase>();
        public static void Enqueue(DlgAlertBase dlg)
        {
            // Null and duplicates are ignored, and a newcomer is deactivated only when an alert is
            // already queued. For example, opening A, B and C leaves A visible, B and C hidden,
            // and the queue as [A, B, C].
            if (dlg != null && !_queue.Contains(dlg))
            {
                if (_queue.Count > 0)
                {
                    if (dlg.gameObject.activeSelf)
                    {
                        dlg.gameObject.SetActive(false);
                    }
                }
                _queue.Add(dlg);
            }
        }
        public static void Dequeue(DlgAlertBase dlg)
        {
            if (dlg != null)
            {
                int index = _queue.IndexOf(dlg);
                // Removing the head reveals the next entry, dropping any entries that compare
                // equal to null, such as destroyed objects. Removing a waiting entry changes no
                // visibility, and a dialog not in the list (index -1) is ignored. For example,
                // with [A, B, C], closing C leaves [A, B], and closing A then shows B.
                if (index == 0)
                {
                    _queue.RemoveAt(0);
                    if (_queue.Count > 0)
                    {
                        while (_queue.Count > 0)
                        {
                            if (_queue[0] == null)
                            {
                                _queue.RemoveAt(0);
                                continue;
                            }
                            else
                            {
                                _queue[0].gameObject.SetActive(true);
                                break;
                            }
                        }
                    }
                }
                else if (index > 0)
                {
                    _queue.RemoveAt(index);
                }
            }
        }
    }
}
