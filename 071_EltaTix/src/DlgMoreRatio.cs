/*
 * Shows a modal popup of five scale options that sets the slide page scale, closes itself and
 * records the choice. A click turns its option's label text, such as 90%, into a factor for the
 * page scale controller. It then stores the matching option in the shared SwitchEffectManager and
 * logs a statistic event with that text. OnEnter finds the buttons, loads a normal and a selected
 * sprite for each option, and calls LoadRadioBtnStyle, which reads the stored option back so the
 * last choice is highlighted when the popup next opens.
 */
using Autofac;
using SylaTec;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgmoreratio.ab")]
    public sealed class DlgMoreRatio : DlgFocusable, IModal
    {
        private RectTransform _containerRT;
        /// <summary>
        /// 子面板所有内容控件
        /// </summary>
        private RectTransform _Items;
        private Text _txtDefault;
        private Text _txtOneHundred;
        private Text _txtNinety;
        private Text _txtEighty;
        private Text _txtSeventy;
        private Button _btnDefault;
        private Button _btnOneHundred;
        private Button _btnNinety;
        private Button _btnEighty;
        private Button _btnSeventy;
        /// <summary>
        /// Each option has an icon image whose sprite switches between the normal and selected pair
        /// loaded in OnEnter.
        /// </summary>
        private Image _imageDefault;
        private Image _imageOneHundred;
        private Image _imageNinety;
        private Image _imageEighty;
        private Image _imageSeventy;
        /// <summary>
        /// Selected and normal sprites for each option, loaded from the dialog's bundle on every
        /// OnEnter and applied by LoadRadioBtnStyle.
        /// </summary>
        Sprite _sDefaultSelected;
        Sprite _sOneHundredSelected;
        Sprite _sNinetySelected;
        Sprite _sEightySelected;
        Sprite _sSeventySelected;
        Sprite _sDefault;
        Sprite _sOneHundred;
        Sprite _sNinety;
        Sprite _sEighty;
        Sprite _sSeventy;

        protected override void OnEnter()
        {
            base.OnEnter();
            IsAutoClose = true;
            // Every later control lookup is made under this container.
            _containerRT = transform.FindDeepChildComponent<RectTransform>("container", true);
            _Items = _containerRT.Find("items").GetComponent<RectTransform>();

            // Each option's label text also serves as its ratio value, so the prefab labels must
            // read like 90%: a number followed by exactly one trailing character.
            _btnDefault = _containerRT.FindDeepChildComponent<Button>("items/RatioDefaultBtn", true);
            _btnDefault.onClick.AddListener(OnBtnRatioDefaultClick);
            _txtDefault = _containerRT.FindDeepChildComponent<Text>("items/RatioDefaultBtn/Text", true);
            _imageDefault = _containerRT.FindDeepChildComponent<Image>("items/RatioDefaultBtn/Image", true);

            _btnOneHundred = _containerRT.FindDeepChildComponent<Button>("items/RatioOneHundredBtn", true);
            _btnOneHundred.onClick.AddListener(OnOneHundredClick);
            _txtOneHundred = _containerRT.FindDeepChildComponent<Text>("items/RatioOneHundredBtn/Text", true);
            _imageOneHundred = _containerRT.FindDeepChildComponent<Image>("items/RatioOneHundredBtn/Image", true);

            _btnNinety = _containerRT.FindDeepChildComponent<Button>("items/RatioNinetyBtn", true);
            _btnNinety.onClick.AddListener(OnNinetyClick);
            _txtNinety = _containerRT.FindDeepChildComponent<Text>("items/RatioNinetyBtn/Text", true);
            _imageNinety = _containerRT.FindDeepChildComponent<Image>("items/RatioNinetyBtn/Image", true);

            _btnEighty = _containerRT.FindDeepChildComponent<Button>("items/RatioEightyBtn", true);
            _btnEighty.onClick.AddListener(OnEightyClick);
            _txtEighty = _containerRT.FindDeepChildComponent<Text>("items/RatioEightyBtn/Text", true);
            _imageEighty = _containerRT.FindDeepChildComponent<Image>("items/RatioEightyBtn/Image", true);

            _btnSeventy = _containerRT.FindDeepChildComponent<Button>("items/RatioSeventyBtn", true);
            _btnSeventy.onClick.AddListener(OnSeventyClick);
            _txtSeventy = _containerRT.FindDeepChildComponent<Text>("items/RatioSeventyBtn/Text", true);
            _imageSeventy = _containerRT.FindDeepChildComponent<Image>("items/RatioSeventyBtn/Image", true);
            //sprite
            _sDefault = RCUtil.LoadAsset<Sprite>("/ThirdPlugins/3DPPTEditor/dlgmoreratio.ab", "icon-default.png");
            _sDefaultSelected = RCUtil.LoadAsset<Sprite>("/ThirdPlugins/3DPPTEditor/dlgmoreratio.ab", "icon-default-selected.png");
            _sOneHundred = RCUtil.LoadAsset<Sprite>("/ThirdPlugins/3DPPTEditor/dlgmoreratio.ab", "icon-100.png");
            _sOneHundredSelected = RCUtil.LoadAsset<Sprite>("/ThirdPlugins/3DPPTEditor/dlgmoreratio.ab", "icon-100-selected.png");
            _sNinety = RCUtil.LoadAsset<Sprite>("/ThirdPlugins/3DPPTEditor/dlgmoreratio.ab", "icon-90.png");
            _sNinetySelected = RCUtil.LoadAsset<Sprite>("/ThirdPlugins/3DPPTEditor/dlgmoreratio.ab", "icon-90-selected.png");
            _sEighty = RCUtil.LoadAsset<Sprite>("/ThirdPlugins/3DPPTEditor/dlgmoreratio.ab", "icon-80.png");
            _sEightySelected = RCUtil.LoadAsset<Sprite>("/ThirdPlugins/3DPPTEditor/dlgmoreratio.ab", "icon-80-selected.png");
            _sSeventy = RCUtil.LoadAsset<Sprite>("/ThirdPlugins/3DPPTEditor/dlgmoreratio.ab", "icon-70.png");
            _sSeventySelected = RCUtil.LoadAsset<Sprite>("/ThirdPlugins/3DPPTEditor/dlgmoreratio.ab", "icon-70-selected.png");

            // Runs once on entry, so the highlight shows the option stored by an earlier click;
            // any click here closes the popup anyway.
            LoadRadioBtnStyle();

            RegisterModal();
        }
        #region MyRegion

        void OnSeventyClick()
        {
            // Order matters: SetPPTRatioValue applies the scale and closes the popup, then the
            // option is stored for LoadRadioBtnStyle, then the label text is logged.
            SetPPTRatioValue(_txtSeventy.text);
            // Resolved from the container on each click; the stored value outlives this popup and
            // is read on the next OnEnter.
            DependencyInjection.Container.Resolve<SwitchEffectManager>().CurEffectPPTRadioEnum = SwitchEffectManager.EffectPPTRadioEnum.Effect_Radio_Seventy;
            StatisticRatio(_txtSeventy.text);
        }

        void OnEightyClick()
        {
            SetPPTRatioValue(_txtEighty.text);
            DependencyInjection.Container.Resolve<SwitchEffectManager>().CurEffectPPTRadioEnum = SwitchEffectManager.EffectPPTRadioEnum.Effect_Radio_Eighty;
            StatisticRatio(_txtEighty.text);
        }

        void OnNinetyClick()
        {
            SetPPTRatioValue(_txtNinety.text);
            DependencyInjection.Container.Resolve<SwitchEffectManager>().CurEffectPPTRadioEnum = SwitchEffectManager.EffectPPTRadioEnum.Effect_Radio_Ninety;
            StatisticRatio(_txtNinety.text);
        }

        void OnOneHundredClick()
        {
            SetPPTRatioValue(_txtOneHundred.text);
            DependencyInjection.Container.Resolve<SwitchEffectManager>().CurEffectPPTRadioEnum = SwitchEffectManager.EffectPPTRadioEnum.Effect_Radio_OneHundred;
            StatisticRatio(_txtOneHundred.text);
        }

        void OnBtnRatioDefaultClick()
        {
            // Default uses the same 100% scale as the 100 option but stores a different option, so
            // reopening the popup highlights Default instead.
            string defaultRatio = "100%";
            SetPPTRatioValue(defaultRatio);
            DependencyInjection.Container.Resolve<SwitchEffectManager>().CurEffectPPTRadioEnum = SwitchEffectManager.EffectPPTRadioEnum.Effect_Radio_Default;
            StatisticRatio("100%");
        }
        #endregion
        /// <summary>
        /// Pairs with RegisterModal in OnEnter, so the registration ends together with the dialog.
        /// </summary>
        protected override void OnExit()
        {
            base.OnExit();

            UnregisterModal();
        }

        /// <summary>
        /// Adds nothing to the base, so the option labels keep their prefab text; this matters
        /// because clicks parse that text.
        /// </summary>
        protected override void SetLanguage()
        {
            base.SetLanguage();
        }

        /// <summary>
        /// Base close logic runs before the UI manager closes this dialog.
        /// </summary>
        protected override void CloseSelf()
        {
            base.CloseSelf();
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

        #region DynamicStyle

        /// <summary>
        /// Moves only the container in its parent's anchored space, which works once OnEnter has
        /// found it.
        /// </summary>
        public void SetAnchorPosition(Vector2 anchorPosition)
        {
            _containerRT.anchoredPosition = anchorPosition;
        }

        #endregion

        /// <summary>
        /// 设置PPT显示比例
        /// </summary>
        /// <param name="value">比例值</param>
        private void SetPPTRatioValue(string value)
        {
            // Drops the last character and parses the rest: 90% becomes 90 here and 0.9 below. An
            // empty string throws in Substring, and non-numeric text throws in float.Parse.
            float viewRatio = float.Parse(value.Substring(0, value.Length - 1));
            viewRatio /= 100;
            PageScaleController.Instance.SetPageScale(viewRatio);
            // Closing happens inside the value setter, so each option click closes the popup
            // before its handler stores the option and logs it.
            CloseSelf();
        }

        void StatisticRatio(string value)
        {
            // A new map with the single key SwitchPPTRatio carries the clicked label text, for
            // example 80%, to the statistic event.
            Dictionary<string, string> statisticMap = new Dictionary<string, string>();
            statisticMap.Add("SwitchPPTRatio", value);

            PriviZo.Statistic.StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.Switch_Effect_PPT_Ratio_Options], statisticMap);
        }

        void LoadRadioBtnStyle()
        {
            // Highlights exactly one option: its label gets the selected color and its image the
            // selected sprite, while the other four get the unselected color and normal sprite.
            switch (DependencyInjection.Container.Resolve<SwitchEffectManager>().CurEffectPPTRadioEnum)
            {
                case SwitchEffectManager.EffectPPTRadioEnum.Effect_Radio_OneHundred:
                    // 13, 157, 247 is the selected text color in every branch, and 49, 61, 73 is
                    // the unselected one.
                    _txtOneHundred.color = new Color32(13, 157, 247, 255);
                    Color32 unselectedColor = new Color32(49, 61, 73, 255);
                    _txtDefault.color = unselectedColor;
                    _txtNinety.color = unselectedColor;
                    _txtEighty.color = unselectedColor;
                    _txtSeventy.color = unselectedColor;

                    _imageNinety.sprite = _sNinety;
                    _imageDefault.sprite = _sDefault;
                    _imageEighty.sprite = _sEighty;
                    _imageOneHundred.sprite = _sOneHundredSelected;
                    _imageSeventy.sprite = _sSeventy;
                    break;
                case SwitchEffectManager.EffectPPTRadioEnum.Effect_Radio_Ninety:
                    _txtNinety.color = new Color32(13, 157, 247, 255);
                    Color32 unselectedColor1 = new Color32(49, 61, 73, 255);
                    _txtDefault.color = unselectedColor1;
                    _txtOneHundred.color = unselectedColor1;
                    _txtEighty.color = unselectedColor1;
                    _txtSeventy.color = unselectedColor1;

                    _imageNinety.sprite = _sNinetySelected;
                    _imageDefault.sprite = _sDefault;
                    _imageEighty.sprite = _sEighty;
                    _imageOneHundred.sprite = _sOneHundred;
                    _imageSeventy.sprite = _sSeventy;
                    break;
                case SwitchEffectManager.EffectPPTRadioEnum.Effect_Radio_Eighty:
                    _txtEighty.color = new Color32(13, 157, 247, 255);
                    Color32 unselectedColor2 = new Color32(49, 61, 73, 255);
                    _txtDefault.color = unselectedColor2;
                    _txtNinety.color = unselectedColor2;
                    _txtOneHundred.color = unselectedColor2;
                    _txtSeventy.color = unselectedColor2;

                    _imageNinety.sprite = _sNinety;
                    _imageDefault.sprite = _sDefault;
                    _imageEighty.sprite = _sEightySelected;
                    _imageOneHundred.sprite = _sOneHundred;
                    _imageSeventy.sprite = _sSeventy;
                    break;
                case SwitchEffectManager.EffectPPTRadioEnum.Effect_Radio_Seventy:
                    _txtSeventy.color = new Color32(13, 157, 247, 255);
                    Color32 unselectedColor3 = new Color32(49, 61, 73, 255);
                    _txtDefault.color = unselectedColor3;
                    _txtNinety.color = unselectedColor3;
                    _txtEighty.color = unselectedColor3;
                    _txtOneHundred.color = unselectedColor3;

                    _imageNinety.sprite = _sNinety;
                    _imageDefault.sprite = _sDefault;
                    _imageEighty.sprite = _sEighty;
                    _imageOneHundred.sprite = _sOneHundred;
                    _imageSeventy.sprite = _sSeventySelected;
                    break;
                // Also catches Effect_Radio_Default and any value not named above, so any other
                // stored option shows Default as selected.
                default:
                    _txtDefault.color = new Color32(13, 157, 247, 255);
                    Color32 unselectedColor4 = new Color32(49, 61, 73, 255);
                    _txtOneHundred.color = unselectedColor4;
                    _txtNinety.color = unselectedColor4;
                    _txtEighty.color = unselectedColor4;
                    _txtSeventy.color = unselectedColor4;

                    _imageDefault.sprite = _sDefaultSelected;
                    _imageOneHundred.sprite = _sOneHundred;
                    _imageEighty.sprite = _sEighty;
                    _imageNinety.sprite = _sNinety;
                    _imageSeventy.sprite = _sSeventy;
                    break;
            }
        }
    }
}
