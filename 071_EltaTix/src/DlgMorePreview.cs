/*
 * Shows a modal popup with two buttons that choose a preview effect; each click invokes its
 * assigned callback, records a statistic event and closes the popup. OnEnter finds all controls
 * under the container, registers with the modal proxy and sets the label text. OnExit unregisters,
 * so the two stay paired. The opener positions the popup through SetAnchorPosition, which works
 * only after OnEnter has found the container.
 */
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgmorepreview.ab")]
    public sealed class DlgMorePreview : DlgFocusable, IModal
    {
        private RectTransform _containerRT;
        /// <summary>
        /// 子面板所有内容控件
        /// </summary>
        private RectTransform _Items;
        private Text _txtPositiveEffect;
        private Text _txtReverseEffect;
        private Button _btnPositiveEffect;
        private Button _btnReverseEffect;

        public UnityEngine.Events.UnityAction<bool> OnPositiveEffectClickEvent;
        public UnityEngine.Events.UnityAction<bool> OnReverseEffectClickEvent;

        protected override void OnEnter()
        {
            base.OnEnter();
            IsAutoClose = true;
            _containerRT = transform.FindDeepChildComponent<RectTransform>("container", true);
            _Items = _containerRT.Find("items").GetComponent<RectTransform>();

            // Every control lookup is made under the container found above, using paths relative
            // to it.
            _btnPositiveEffect = _containerRT.FindDeepChildComponent<Button>("items/PositiveEffectBtn", true);
            _btnPositiveEffect.onClick.AddListener(OnBtnPositiveEffectClick);
            _txtPositiveEffect = _containerRT.FindDeepChildComponent<Text>("items/PositiveEffectBtn/Text", true);

            _btnReverseEffect = _containerRT.FindDeepChildComponent<Button>("items/ReverseEffectBtn", true);
            _btnReverseEffect.onClick.AddListener(OnBtnReverseEffectClick);
            _txtReverseEffect = _containerRT.FindDeepChildComponent<Text>("items/ReverseEffectBtn/Text", true);

            RegisterModal();
            SetLanguage();
        }

        protected override void OnExit()
        {
            base.OnExit();

            UnregisterModal();
        }

        protected override void SetLanguage()
        {
            base.SetLanguage();
            if (_txtPositiveEffect != null)
            {
                // Labels come from the language table, and a label that was not found is skipped
                // rather than failing.
                _txtPositiveEffect.text = MultiLanguageDef.SwitchMenuBar_PositiveEffect;
            }
            if (_txtReverseEffect != null)
            {
                _txtReverseEffect.text = MultiLanguageDef.SwitchMenuBar_ReverseEffect;
            }
        }

        protected override void CloseSelf()
        {
            // Base close logic runs before the UI manager is asked to close this dialog.
            base.CloseSelf();
            UIManager.Instance.Close(this);
        }

        #region ButtonEvent

        void OnBtnPositiveEffectClick()
        {
            // The positive button passes false and the reverse button passes true, so one shared
            // handler can tell them apart by the flag.
            OnPositiveEffectClickEvent?.Invoke(false);
            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Switch_Preview_Effect_Positive]);
            // Closing comes last, after the callback and the statistic event have run.
            CloseSelf();
        }
        void OnBtnReverseEffectClick()
        {
            OnReverseEffectClickEvent?.Invoke(true);
            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Switch_Preview_Effect_Reverse]);
            CloseSelf();
        }

        #endregion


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

        #region DynamicStyle

        public void SetAnchorPosition(Vector2 anchorPosition)
        {
            // Moves only the container, in its parent's anchored coordinates; before OnEnter the
            // container field is still null.
            _containerRT.anchoredPosition = anchorPosition;
        }

        #endregion
    }
}
