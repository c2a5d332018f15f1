/*
 * Shows a small popup menu of foreground actions next to a caller-given rect. OnEnter finds three
 * buttons by child path, wires their clicks, shows or hides each one by a ModuleUIManager flag,
 * subscribes to PPT state changes, registers as a modal and resolves ForegroundControl; OnExit
 * undoes the subscription and the modal registration. SetStyle records which UI style opened the
 * menu, and the clear handlers use that value to pick the statistics event they report. Each
 * action closes the menu first, then either opens DlgForeground or clears foregrounds and
 * refreshes an open DlgForeground.
 */
using UnityEngine;
using UnityEngine.UI;
using SylaTec;
using Autofac;
using PriviZo.Statistic;
using UnityEngine.Events;

namespace EltaTix
{

    /// <summary>
    /// 前景更多操作对话框界面显示逻辑实现
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgmoreforeground.ab")]
    class DlgMoreForeground : DlgBase, IModal
    {
        #region Fields

        /// <summary>
        /// 设置前景按钮文本
        /// </summary>
        private Text _txtSetForeground = null;  

        private Text _txtClearCurrForeground = null;
        private Text _txtClearAllForeground = null;

        //第一种UI样式的按钮
        private Button _btnSetForeground = null;

        /// <summary>
        /// The dialog's own RectTransform, which SetPosByRect moves; it is set in OnEnter, so
        /// positioning only works after the dialog has entered.
        /// </summary>
        private RectTransform _itemsPanel = null;

        /// <summary>
        /// Resolved at the end of OnEnter; both clear handlers call it, so they rely on OnEnter
        /// having run.
        /// </summary>
        private ForegroundControl _foregroundControl = null;

        #endregion

        #region UI逻辑
        protected override void OnEnter()
        {
            base.OnEnter();
            IsAutoClose = true;

            _itemsPanel = GetComponent<RectTransform>();

            //第一种UI样式的按钮初始化
            _btnSetForeground = transform.FindDeepChildComponent<Button>("BtnSetForeground");
            _btnSetForeground.onClick.AddListener(OnBtnSetForegroundClick);
            _txtSetForeground = transform.FindDeepChildComponent<Text>("BtnSetForeground/Text");

            // Visibility here comes from a ModuleUIManager flag keyed by the string, but a later
            // SetStyle call overrides it for this one button.
            _btnSetForeground?.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("DlgMoreForegroundBtnSetForeground"));

            Button btnClearCurrForeground = transform.FindDeepChildComponent<Button>("BtnClearCurrForeground");
            btnClearCurrForeground.onClick.AddListener(OnBtnClearCurrForegroundClick);
            _txtClearCurrForeground = transform.FindDeepChildComponent<Text>("BtnClearCurrForeground/Text");

            btnClearCurrForeground?.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("DlgMoreForegroundBtnClearCurrForeground"));

            Button btnClearAllForeground = transform.FindDeepChildComponent<Button>("BtnClearAllForeground");
            btnClearAllForeground.onClick.AddListener(OnClearAllForegroundClick);
            _txtClearAllForeground = transform.FindDeepChildComponent<Text>("BtnClearAllForeground/Text");

            btnClearAllForeground?.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("DlgMoreForegroundBtnClearAllForeground"));

            // Paired with the unsubscribe in OnExit, so a closed dialog stops reacting to state
            // changes.
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;
            RegisterModal();
            _foregroundControl = DependencyInjection.Container.Resolve<ForegroundControl>();
        }

        protected override  void OnExit()
        {
            base.OnExit();

            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
            UnregisterModal();
        }

        /// <summary>
        /// 0 selects the first style and any other value counts as the second style when the clear
        /// handlers pick a statistics event.
        /// </summary>
        int _curStyle = 0;
        /// <summary>
        /// Touches _btnSetForeground, so it must be called after OnEnter; style 0 shows the button
        /// even if its ModuleUIManager flag hid it, and values other than 0 and 1 leave visibility
        /// unchanged.
        /// </summary>
        public void SetStyle(int style)
        {
            _curStyle = style;
            switch (style)
            {
                //第一种UI样式
                case 0:
                    _btnSetForeground.gameObject.SetActive(true);
                    break;

                //第二种UI样式
                case 1:
                    _btnSetForeground.gameObject.SetActive(false);
                    break;
                default:
                    break;
            }
        }

        void OnBtnSetForegroundClick()
        {
            // The menu closes before the full foreground dialog opens.
            CloseSelf();
            UIManager.Instance.Open<DlgForeground>();
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Foreground_SetForeground));
        }

        /// <summary>
        /// 清除当前页面前景
        /// </summary>
        void OnBtnClearCurrForegroundClick()
        {
            CloseSelf();
            // After clearing, an already open DlgForeground is told to refresh so it stops showing
            // the removed foreground; when none is open, nothing is refreshed.
            _foregroundControl.ClearCurrentPage();

            var dlg = UIManager.Instance.GetExistDlg<DlgForeground>();
            if (dlg)
            {
                dlg.SetCurrForeground();
            }

            // With _curStyle 0 the event is Foreground_ClearForeground, and with 1 (or any other
            // value) it is DlgForeground_ClearCurrentForegound.
            var eventType = _curStyle == 0 ? StatisticEventType.Foreground_ClearForeground : StatisticEventType.DlgForeground_ClearCurrentForegound;
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(eventType));
        }

        /// <summary>
        /// 清除所有页面前景
        /// </summary>
        void OnClearAllForegroundClick()
        {
            CloseSelf();

            // Nothing is cleared until the user confirms in the alert box; the cancel path passes
            // null, so cancelling changes nothing, and the menu is already closed either way.
            DlgAlertBox.Show(DlgAlertBox.AlertType.YesCancel, SylaTec.MultiLanguageDef.COMMON_NOTIFY, SylaTec.MultiLanguageDef.Foreground_Clear_Confirm,
                () => 
                {
                    _foregroundControl.ClearAllPage();

                    var dlg = UIManager.Instance.GetExistDlg<DlgForeground>();
                    if (dlg)
                    {
                        dlg.SetCurrForeground();
                    }

                }, null, null);

            // The statistics event is sent as soon as the confirmation appears, so it is counted
            // even when the user cancels.
            var eventType = _curStyle == 0 ? StatisticEventType.Foreground_ClearAllForeground : StatisticEventType.DlgForeground_ClearAllForegound;
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(eventType));

        }
        /// <summary>
        /// Only a transition into Edit closes the menu; None and Play leave it open.
        /// </summary>
        void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
            switch (e.CurState)
            {
                case FSMStateEnum.None:
                    break;
                case FSMStateEnum.Edit:
                    UIManager.Instance.Close(this);
                    break;
                case FSMStateEnum.Play:
                    break;
            }
        }

        protected override void SetLanguage()
        {
            base.SetLanguage();
        }


        void CloseSelf()
        {
            UIManager.Instance.Close(this);
        }

        /// <summary>
        /// Uses the rect's first world corner (bottom-left), converts it to rounded screen pixels,
        /// and subtracts Screen.height from y. For example, a corner at screen (120, 300) on a
        /// 1080-pixel-high screen gives an anchoredPosition of (120, -780).
        /// </summary>
        public void SetPosByRect(RectTransform rect)
        {
            Vector3[] posArray = new Vector3[4];
            rect.GetWorldCorners(posArray);

            Vector3 pos = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, posArray[0]);
            pos.x = Mathf.RoundToInt(pos.x);
            pos.y = Mathf.RoundToInt(pos.y) - Screen.height;

            _itemsPanel.anchoredPosition = pos;
        }

        /// <summary>
        /// Called from OnEnter; UnregisterModal is its counterpart in OnExit.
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
}
