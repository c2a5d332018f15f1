/*
 * Runs the eraser settings panel. OnEnter finds the close, clear and undo buttons, three size
 * toggles and three labels by child path, wires their handlers, fills the labels in the current
 * language, and subscribes to tail-page, state-transition and language events. The clear button
 * asks PainterManager to remove ink marks. The close button, a switch to the tail page, or a
 * transition into Play close the panel through UIManager, and OnExit removes the three
 * subscriptions.
 */
using DG.Tweening;
using ND3DPPTCommon;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

// 橡皮
namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/DlgEraseSetting.ab")]
    class DlgEraseSetting : DlgBase
    {
        Text textTitle = null;
        Text textClear = null;
        Text textUndo = null;

        /// <summary>
        /// A child path missing from the prefab makes its chained GetComponent call throw, so these
        /// paths must match the bundle's hierarchy.
        /// </summary>
        protected override void OnEnter()
        {
            base.OnEnter();

            // 关闭按钮
            Button btnClose = transform.Find("BtnClose").GetComponent<Button>();
            btnClose.onClick.AddListener(OnBtnCloseClick);

            // 清空
            Button btnClear = transform.Find("BtnClear").GetComponent<Button>();
            btnClear.onClick.AddListener(OnBtnClearClick);

            // 撤销
            Button btnUndo = transform.Find("BtnUndo").GetComponent<Button>();
            btnUndo.onClick.AddListener(OnBtnUndoClick);

            textTitle = transform.Find("Text").GetComponent<Text>();
            textClear = transform.Find("BtnClear/Text").GetComponent<Text>();   // 清空
            textUndo = transform.Find("BtnUndo/Text").GetComponent<Text>();   // 撤销

            // The size toggles are kept only as locals; nothing else in the class refers to them
            // after wiring.
            Toggle togglePenSmall = transform.Find("Container/TogglePenSmall").GetComponent<Toggle>();
            togglePenSmall.onValueChanged.AddListener(OnTogglePenSmallValueChanged);
            Toggle togglePenNormal = transform.Find("Container/TogglePenNormal").GetComponent<Toggle>();
            togglePenNormal.onValueChanged.AddListener(OnTogglePenNormalValueChanged);
            Toggle togglePenBig = transform.Find("Container/TogglePenBig").GetComponent<Toggle>();
            togglePenBig.onValueChanged.AddListener(OnTogglePenBigValueChanged);

            // Runs after all three labels are assigned, so the first text appears on entry instead
            // of waiting for a language change.
            RefreshMultiLanguage();

            // OnExit must remove each of these, or a closed panel keeps receiving the events.
            PlayControl.Instance.OnSwitchTailPage += Instance_OnSwitchTailPage;
            PPTStateManager.Instance.OnStateTransitionChanged += Instance_OnStateTransitionChanged;
            MultiLanguage.MultiLanguageManager.Instance.OnLanguageChanged += Instance_OnLanguageChanged;
        }

        protected override void OnExit()
        {
            base.OnExit();

            PlayControl.Instance.OnSwitchTailPage -= Instance_OnSwitchTailPage;
            PPTStateManager.Instance.OnStateTransitionChanged -= Instance_OnStateTransitionChanged;
            MultiLanguage.MultiLanguageManager.Instance.OnLanguageChanged -= Instance_OnLanguageChanged;
        }
        private void Instance_OnSwitchTailPage(object sender, System.EventArgs e)
        {
            UIManager.Instance.Close(this);
        }
        /// <summary>
        /// Closes only on entering Play; other transitions leave the panel open.
        /// </summary>
        private void Instance_OnStateTransitionChanged(object sender, StateTransitionEventArgs e)
        {
            if (e.CurState == FSMStateEnum.Play)
            {
                UIManager.Instance.Close(this);
            }
        }
        private void Instance_OnLanguageChanged(object sender, System.EventArgs e)
        {
            RefreshMultiLanguage();
        }

        /// <summary>
        /// Each label is checked separately, so one null Text does not block the others from
        /// updating.
        /// </summary>
        void RefreshMultiLanguage()
        {
            if (textTitle != null)
            {
                textTitle.text = MultiLanguageDef.Erase;
            }
            if (textClear != null)
            {
                textClear.text = MultiLanguageDef.ClearInckMack;
            }
            if (textUndo != null)
            {
                textUndo.text = MultiLanguageDef.MenuBar_Undo;
            }
        }

        void OnBtnCloseClick()
        {
            UIManager.Instance.Close(this);
        }

        /// <summary>
        /// Forwards to PainterManager.ClearInkMark; the panel stays open afterwards.
        /// </summary>
        void OnBtnClearClick()
        {
            PainterManager.Instance.ClearInkMark();
        }

        void OnBtnUndoClick()
        {
        }

        void OnTogglePenBigValueChanged(bool isOn)
        {
        }

        void OnTogglePenNormalValueChanged(bool isOn)
        {
        }

        void OnTogglePenSmallValueChanged(bool isOn)
        {
        }

        /// <summary>
        /// The root must be a RectTransform, or the cast yields null and the assignment throws.
        /// </summary>
        public void SetPosition(Vector2 pos)
        {
            (this.transform as RectTransform).anchoredPosition = pos;
        }
    }
}
