/*
 * Shows a small modal popup with two insert buttons; each click closes the popup and then calls
 * whichever callback the opener assigned. OnEnter wires the buttons, hides any button the module
 * UI manager reports inactive, subscribes to state transitions and registers with the modal proxy.
 * OnExit drops the subscription and the registration, so the two must stay paired. SetPosByRect
 * places the item panel under a given rectangle, held inside the right screen edge.
 */
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgmoremodel.ab")]
    class DlgMoreModel : DlgBase, IModal
    {
        private Text _txtNDR;
        private Text _txtLocal;
        private RectTransform _itemsPanel;

        public UnityEngine.Events.UnityAction OnInsertNDRClickEvent;
        public UnityEngine.Events.UnityAction OnInsertLocalClickEvent;

        protected override void OnEnter()
        {
            base.OnEnter();
            IsAutoClose = true;
            _itemsPanel = transform.Find("Items") as RectTransform;

            Button btnInsertNDR = transform.FindDeepChildComponent<Button>("BtnInsertNDR", true);
            btnInsertNDR.onClick.AddListener(OnBtnInsertNDRClick);
            _txtNDR = transform.FindDeepChildComponent<Text>("BtnInsertNDR/Text", true);
            btnInsertNDR?.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("BtnInsertNDR"));

            Button btnInsertLocal = transform.FindDeepChildComponent<Button>("BtnInsertLocal", true);
            btnInsertLocal.onClick.AddListener(OnBtnInsertLocalClick);
            _txtLocal = transform.FindDeepChildComponent<Text>("BtnInsertLocal/Text", true);
            btnInsertLocal?.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("BtnInsertLocal"));

            // Removed again in OnExit; otherwise the state manager would keep calling this handler
            // after the dialog has closed.
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransitionChanged;

            RegisterModal();

            SetLanguage();
        }

        /// <summary>
        /// Only Play closes the dialog; None, Edit and any other state leave it open.
        /// </summary>
        private void OnStateTransitionChanged(object sender, StateTransitionEventArgs e)
        {
            switch (e.CurState)
            {
                case FSMStateEnum.None:
                    break;
                case FSMStateEnum.Play:
                    UIManager.Instance.Close(this);
                    break;
                case FSMStateEnum.Edit:
                    break;
                default:
                    break;
            }
        }

        protected override void OnExit()
        {
            base.OnExit();
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransitionChanged;
            UnregisterModal();
        }

        private void OnBtnInsertNDRClick()
        {
            // The close is requested before the callback runs, so a callback that opens another
            // dialog does so after this one is closing.
            CloseSelf();

            if (OnInsertNDRClickEvent != null)
            {
                OnInsertNDRClickEvent();
            }
        }

        private void OnBtnInsertLocalClick()
        {
            CloseSelf();

            if (OnInsertLocalClickEvent != null)
            {
                OnInsertLocalClickEvent();
            }
        }

        protected override void SetLanguage()
        {
            base.SetLanguage();
            // Labels are cut to a width of 120 scaled by the screen ratio; for example, a ratio of
            // 1.5 gives 180.
            int txtMaxWidth = (int)(120 * ScreenResolutionHelper.ScaleRatio);
            if (_txtLocal)
            {
                _txtLocal.text = MultiLanguageDef.Ndr_Import3dLocal;
                _txtLocal.SetTextWithEllipsis(txtMaxWidth);
            }
            if (_txtNDR)
            {
                _txtNDR.text = MultiLanguageDef.Ndr_Import3dOnline;
                _txtNDR.SetTextWithEllipsis(txtMaxWidth);
            }
        }

        public void SetPosByRect(RectTransform rect)
        {
            Vector3[] v3s = new Vector3[4];
            // Corner 0 from GetWorldCorners is the bottom-left, so the panel lines up with the
            // lower-left of the given rectangle, in screen pixels via the UI camera.
            rect.GetWorldCorners(v3s);
            Vector3 targetPos = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, v3s[0]);
            //增加(int)做保护处理,防止anchoredPosition结果不稳定
            int screenWidth = Screen.width;
            RectTransform rt = _itemsPanel.GetComponent<RectTransform>();
            int subPanelWidth = Mathf.RoundToInt(rt.rect.width);
            int offsetX = Mathf.RoundToInt(targetPos.x) + subPanelWidth;
            // Keeps the panel on screen: with a width of 1920, a panel of 300 and a target x of
            // 1700, the sum 2000 exceeds 1920, so x becomes 1620.
            if (offsetX > screenWidth)
            {
                targetPos.x = screenWidth - subPanelWidth;
            }
            else
            {
                targetPos.x = Mathf.RoundToInt(targetPos.x);
            }

            // Screen y grows upward from the bottom, so subtracting the screen height gives a
            // negative offset from the top; for example, 900 on a 1080 screen becomes -180.
            targetPos.y = Mathf.RoundToInt(targetPos.y) - Screen.height;
            _itemsPanel.anchoredPosition = targetPos;
        }

        private void CloseSelf()
        {
            UIManager.Instance.Close(this);
        }

        #region IModal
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
