/*
 * Shows a modal color picker for a word cloud with three toggles, Standard, SkyBlue and Orange,
 * and reports what the pointer does to them through onGroupColor as a State plus a
 * WordCloudColorType. OnEnter attaches a WordCloudColorItem to each toggle, so hovering sends
 * Preview, leaving sends Cancel, and clicking sends Set and then closes the dialog. SetData must
 * run after OnEnter because it uses the container and toggles that OnEnter looks up. If the dialog
 * exits without a click, OnExit sends CancelAndClosePanel with Unknow.
 */
using PriviZo.Statistic;
using PriviZo.WordCloud;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static SylaTec.ExtensionMethod;
using static SylaTec.MultiLanguageDef;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgwordcloudcolor.ab")]
    public sealed class DlgWordCloudColor : DlgModelBase, IModal
    {
        private RectTransform _containerRT;
        private ToggleGroup _toggleGroup;
        private WordColorEvent _onGroupColor = new WordColorEvent();
        /// <summary>
        /// Keys are the three color types looked up in OnEnter, and SetData and SetLanguage act
        /// only on the types found here.
        /// </summary>
        private Dictionary<WordCloudColorType, Toggle> _toggles = new Dictionary<WordCloudColorType, Toggle>();
        /// <summary>
        /// Stays false until a color is clicked. OnExit reads it to decide whether the listener
        /// still needs a cancel event.
        /// </summary>
        private bool _isSet = false;
        public WordColorEvent onGroupColor { get => _onGroupColor; set => _onGroupColor = value; }
        protected override void OnEnter()
        {
            base.OnEnter();
            IsAutoClose = true;
            _containerRT = transform.Find("Container") as RectTransform;
            _toggleGroup = _containerRT.FindDeepChildComponent<ToggleGroup>("Content");
            _toggles[WordCloudColorType.Standard] = _containerRT.FindDeepChildComponent<Toggle>("Content/ItemStandard");
            _toggles[WordCloudColorType.SkyBlue] = _containerRT.FindDeepChildComponent<Toggle>("Content/ItemBlue");
            _toggles[WordCloudColorType.Orange] = _containerRT.FindDeepChildComponent<Toggle>("Content/ItemOrange");

            // Each toggle gets its own WordCloudColorItem that carries its color type. The three
            // shared handlers below therefore learn from their argument which color was hovered or
            // clicked.
            for (int i = 0; i < _toggles.Count; i++)
            {
                var item = _toggles.ElementAt(i);
                var colorItem = item.Value.gameObject.AddComponent<WordCloudColorItem>();
                colorItem.SetData(item.Key);
                colorItem.onPointerEnter = OnPointerEnterItem;
                colorItem.onPointerExit = OnPointerExitItem;
                colorItem.onPointerClick = OnPointerClickItem;
            }

            RegisterModal();
            SetLanguage();
        }
        protected override void OnExit()
        {
            base.OnExit();
            if (!_isSet)
            {
                onGroupColor.Invoke(State.CancelAndClosePanel, WordCloudColorType.Unknow);
            }
            UnregisterModal();
        }
        public void SetData(Vector2 anchorPosition, WordCloudColorType colorType)
        {
            // Switching off is allowed only for Unknow, because SetAllTogglesOff below needs it to
            // leave every toggle off. For a known type the group keeps one toggle selected.
            _toggleGroup.allowSwitchOff = colorType == WordCloudColorType.Unknow;
            // Unknow has no entry, so TryGetValue skips it and only a known type turns its toggle
            // on.
            if (_toggles.TryGetValue(colorType, out var item))
            {
                item.isOn = true;
            }
            if(colorType == WordCloudColorType.Unknow)
            {
                _toggleGroup.SetAllTogglesOff();
            }
            _containerRT.anchoredPosition = anchorPosition;
        }
        private void OnPointerEnterItem(WordCloudColorType colorType)
        {
            onGroupColor.Invoke(State.Preview, colorType);
        }
        private void OnPointerExitItem(WordCloudColorType colorType)
        {
            onGroupColor.Invoke(State.Cancel, colorType);
        }
        private void OnPointerClickItem(WordCloudColorType colorType)
        {
            onGroupColor.Invoke(State.Set, colorType);
            // Set before closing so that OnExit, when it runs, does not follow Set with a cancel
            // event.
            _isSet = true;
            CloseSelf();

            //埋点:插入->3D文本编辑菜单->改变颜色
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // The statistic records the clicked color by its enum name, for example "Orange".
            dic.Add("ColorType", colorType.ToString());
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.
                    Instance.statisticData[StatisticEventType.InsertMenu_3DTextEditMenu_ChangeColor], dic);
        }
        private void CloseSelf()
        {
            UIManager.Instance.Close(this);
        }
        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }

        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }
        public enum State
        {
            Preview,
            Set,
            Cancel,
            CancelAndClosePanel,
        }

        public class WordColorEvent : UnityEngine.Events.UnityEvent<State, WordCloudColorType>
        {

        }

        protected override void SetLanguage()
        {
            foreach (var colorType in _toggles.Keys)
            {
                var toggle = _toggles[colorType];
                var text = toggle.GetComponentInChildren<Text>();
                // A key outside these three cases leaves its label unchanged.
                switch (colorType)
                {
                    case WordCloudColorType.Standard:
                        text.text = Standard_Color;
                        break;
                    case WordCloudColorType.SkyBlue:
                        text.text = WordCloud_Skyblue;
                        break;
                    case WordCloudColorType.Orange:
                        text.text = WordCloud_VibrantOrange;
                        break;
                }

            }
        }
    }
}
