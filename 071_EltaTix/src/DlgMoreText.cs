/*
 * Builds the drop-down menu for inserting text. It has three buttons: horizontal 3D text, vertical
 * 3D text, and opening DlgTextBackground. Each button calls OnButtonClickEvent, closes the menu
 * and records a statistic tagged with its InsertTextType. While open, the menu is registered as a
 * modal, closes when the state moves to Edit, and reacts to any item being added to a file by
 * calling Text3DUtility.OnCancelDragCreateText. SetLanguage sets the localized labels and widens
 * the menu to fit the widest one.
 */
using DG.Tweening;
using PriviZo.Statistic;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using SylaTec;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/" + SylaTec.PluginsDefine.PluginName + "/" + "dlgmoretext.ab")]
    class DlgMoreText : DlgBase, IModal
    {
        private RectTransform _containerRT;
        private Button btnInsertHoriontalText;
        private Button btnInsertVerticalText;
        private Button btnTextBG;

        private Text _txtHorizontalText;
        private Text _txtVerticalText;
        private Text _txtTextBG;


        /// <summary>
        /// Called by every button after its action and before the menu closes; it may be null.
        /// </summary>
        public UnityAction OnButtonClickEvent;

        protected override void OnEnter()
        {
            base.OnEnter();
            IsAutoClose = true;
            // All button and label lookups are relative to this container, and SetAnchorPosition
            // needs it, so that method only works after OnEnter.
            _containerRT = transform.FindDeepChildComponent<RectTransform>("container", true);
            btnInsertHoriontalText = _containerRT.FindDeepChildComponent<Button>("items/BtnInsertHoriontalText", true);
            btnInsertHoriontalText.onClick.AddListener(OnInsertHoriontalTextClick);
            _txtHorizontalText= _containerRT.FindDeepChildComponent<Text>("items/BtnInsertHoriontalText/Text", true);
            btnInsertVerticalText = _containerRT.FindDeepChildComponent<Button>("items/BtnInsertVerticalText", true);
            btnInsertVerticalText.onClick.AddListener(OnInsertVerticalTextClick);
            _txtVerticalText = _containerRT.FindDeepChildComponent<Text>("items/BtnInsertVerticalText/Text", true);
            btnTextBG = _containerRT.FindDeepChildComponent<Button>("items/BtnInsertTextBG", true);
            btnTextBG.onClick.AddListener(OnTextBackground);
            _txtTextBG = _containerRT.FindDeepChildComponent<Text>("items/BtnInsertTextBG/Text", true);
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;
            // Removed again in OnExit, so only an open menu reacts to added items.
            GalroRo.FileManager.Instance.OnItemAdded += OnItemAdded;
            RegisterModal();
            // Must run after the buttons and labels are assigned, because it reads the labels'
            // preferred widths and attaches hover tips to the buttons.
            SetLanguage();
        }
        protected override void OnExit()
        {
            base.OnExit();
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
            GalroRo.FileManager.Instance.OnItemAdded -= OnItemAdded;
            UnregisterModal();

        }
        public void SetAnchorPosition(Vector2 anchorPosition)
        {
            _containerRT.anchoredPosition = anchorPosition;
        }
        /// <summary>
        /// Only a transition into Edit closes the menu; None and Play are ignored.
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
        void OnInsertHoriontalTextClick()
        {
            // The text is created first, then the callback runs and the menu closes; the statistic
            // is recorded after closing through singletons that do not depend on the menu.
            Text3DUtility.CreateTextByDirection(PriviZo.FlyingText3D.TextDirection.Horizontal);
            OnButtonClickEvent?.Invoke();
            OnClose();

            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("InsertTextType", "HoriontalText");
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_TextTypeChoose], dict);
        }
        void OnInsertVerticalTextClick()
        {
            Text3DUtility.CreateTextByDirection(PriviZo.FlyingText3D.TextDirection.Vertical);
            OnButtonClickEvent?.Invoke();
            OnClose();

            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("InsertTextType", "VerticalText");
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_TextTypeChoose], dict);
        }
        void OnTextBackground()
        {
            // The background dialog is opened before this menu closes itself.
            var dlgBack = UIManager.Instance.Open<DlgTextBackground>();
            OnButtonClickEvent?.Invoke();
            OnClose();

            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("InsertTextType", "TextBack");
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_TextTypeChoose], dict);
        }
        private void OnItemAdded(object sender, GalroRo.ItemAddEventArgs e)
        {
            Text3DUtility.OnCancelDragCreateText();
        }
        protected override void SetLanguage()
        {
            base.SetLanguage();
            _txtHorizontalText.text = MultiLanguageDef.MenuBar_Text_Horizontal;
            _txtVerticalText.text = MultiLanguageDef.MenuBar_Text_Vertical;
            _txtTextBG.text = MultiLanguageDef.MenuBar_Text_Background;
            // The width is the largest of the three labels' preferred widths plus 38, with a
            // minimum of 86. The container is 4 wider than the grid cell. For example, widths 60,
            // 52 and 70 give a cell of 108 and a container of 112, while widths 30, 20 and 25 give
            // 68, which is raised to 86 with a container of 90.
            float minSize = 0;
            if (_txtHorizontalText.preferredWidth > _txtVerticalText.preferredWidth)
                minSize = _txtHorizontalText.preferredWidth;
            else
                minSize = _txtVerticalText.preferredWidth;
            if (minSize > _txtTextBG.preferredWidth)
                minSize = minSize;
            else
                minSize = _txtTextBG.preferredWidth;
            minSize += 38f;
            if (minSize < 86)
                minSize = 86;
            _containerRT.sizeDelta = new Vector2(minSize + 4, _containerRT.sizeDelta.y); 
            var layout = _containerRT.Find("items").GetComponent<GridLayoutGroup>();
            layout.cellSize = new Vector2(minSize, layout.cellSize.y);
            // The hover tips are attached again on every language refresh, using the current
            // localized strings.
            MouseHoverTip.AddMouseHoverTip(btnInsertHoriontalText.gameObject, MultiLanguageDef.TIP_BtnInsertHoriontalText,TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(btnInsertVerticalText.gameObject, MultiLanguageDef.TIP_BtnInsertVerticalText, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(btnTextBG.gameObject, MultiLanguageDef.TIP_BtnInsertTextBG, TextAnchor.MiddleLeft, true);
        }

        void OnClose()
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
