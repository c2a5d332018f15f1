/*
 * Drives a transition-settings menu bar with three parts: a combined text-and-dropdown control for
 * the page switch time (0.5 to 2.0, shown with a language-specific suffix), a dropdown of sound
 * effects taken from SwitchEffectManager, and a button that opens the ratio dialog. User edits
 * flow through SetTextTime or SelectSoundEffect. Each writes the value into every selected page
 * plus the current page, inside an undo record whose undo/redo callback reloads the menu from the
 * current page. Callers outside push values back in through the SetTimeSetting and
 * SetSoundEffectSetting setters, which update the controls without touching page data. The label
 * format built by FloatJointString and parsed by SetTextTime links the input text, the dropdown
 * descriptions and _currentTimeSetting.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Autofac;
using MultiLanguage;
using GalroRo;
using SylaTec;
using PriviZo.PPTPage;
using PriviZo.Statistic;
using PriviZo.UndoRedo;
using EltaTix.UndoRedoOperations;
using EltaTix.CursorSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Autofac.DependencyInjection;

namespace EltaTix
{
    /// <summary>
    /// 切页设置
    /// </summary>
    public sealed class SwitchSettingsMenuBar : MenuBarBase
    {
        private Button _maskBtn;
        private Button _ratioSettingBtn;
        private Text _textRatio;
        private Button _arrow;
        private Text _radioText;
        private TextInputDropDown _dropdownTimeSetting;
        private MultiSelectBehaviour _timeSelect;
        private TextDropdown _dropdownRadioSetting;
        private MultiSelectBehaviour _radioSelect;
        private InputField _inputTimeSetting;
        private Text _textTimeSetting;
        private Text _textTimeTitle;
        private Text _textSoundTitle;
        /// <summary>
        /// Holds the same labels as the time dropdown's options in the current language, so
        /// OnTimeSettingPrevOpenList can tell a preset value from a typed one.
        /// </summary>
        private List<string> _timeSettingOptions = new List<string>();
        private CustomTransitionManager customTransitionManager;
        /// <summary>
        /// Last applied switch time. It starts at 1 and is replaced by the current page's
        /// SwitchTime in OnInitialise when a page is open.
        /// </summary>
        private float _currentTimeSetting = 1;
        /// <summary>
        /// Refers to the list held by SwitchEffectManager. Option i of the sound dropdown is built
        /// from element i, so indexes into the two line up.
        /// </summary>
        private List<TransitionSoundEffect> soundEffects = null;
        public SwitchApplyMenuBar SwitchApplyMenuBar = null;
        /// <summary>
        /// Index of the last sound picked in the dropdown; SoundEffectPath, SelectSoundEffect and
        /// the language handler read it.
        /// </summary>
        private int _currentSoundIndex = 0;
        /// <summary>
        /// 当前切页时间设置
        /// </summary>
        public float CurrentPageTime
        {
            // Tracks the menu's value only: SetTextTime, SetTimeSetting and OnInitialise update
            // it, and it is not read back from pages.
            get { return _currentTimeSetting; }
        }

        /// <summary>
        /// set
        /// </summary>
        public float SetTimeSetting
        {
            // Write-only. It updates the field, the input text and the dropdown selection, but
            // writes no page data and records no undo, which is why the undo/redo refresh uses it.
            // It does nothing until OnInitialise has found the dropdown.
            set
            {
                if (_dropdownTimeSetting != null)
                {
                    _currentTimeSetting = value;
                    string timeSetting = FloatJointString(value);
                    // Both listeners are detached while the controls are changed in code, so
                    // setting RealValue here cannot re-enter OnTimeSettingDropdownValueChange and
                    // write pages again.
                    _dropdownTimeSetting.onValueChanged.RemoveListener(OnTimeSettingDropdownValueChange);
                    _inputTimeSetting.onValueChanged.RemoveListener(OnInputFieldTimeSettingValueChange);
                    _inputTimeSetting.text = timeSetting;
                    // Any language other than exactly "en-US" uses the non-English enum, matching
                    // the suffix choice in FloatJointString. In en-US, for example, 1.5 becomes
                    // "1.5Times" and is looked up among the English descriptions.
                    if (MultiLanguageDef.CurrentLanguage != "en-US")
                    {
                        _dropdownTimeSetting.RealValue = EnumUtility.GetIndexByDescription<SwitchSettingEnum.TimeSettingEnum>(timeSetting);
                    }
                    else
                    {
                        _dropdownTimeSetting.RealValue = EnumUtility.GetIndexByDescription<SwitchSettingEnum.TimeSettingEnEnum>(timeSetting);
                    }
                    _inputTimeSetting.onValueChanged.AddListener(OnInputFieldTimeSettingValueChange);
                    _dropdownTimeSetting.onValueChanged.AddListener(OnTimeSettingDropdownValueChange);
                }
            }
        }

        /// <summary>
        /// set
        /// </summary>
        public string SetSoundEffectSetting
        {
            // A null or empty value means the manager's default effect. With an empty string and a
            // default whose path is P, the caption shows the default's localized name, the
            // dropdown index becomes P's position, and the manager stores P. A path missing from
            // soundEffects leaves the caption unchanged and selects index 0. The setter itself
            // writes no page data.
            set
            {
                if (_dropdownRadioSetting == null)
                {
                    return;
                }
                TransitionSoundEffect te = null;
                if (string.IsNullOrEmpty(value))
                {
                    te = Container.Resolve<SwitchEffectManager>().GetDefaultSoundEffect();
                    if (te != null)
                    {
                        value = te.path;
                    }
                }

                te = GetSoundEffect(value);
                if (te != null)
                {
                    _dropdownRadioSetting.captionText.text = MultiLanguageManager.Instance.GetStringByID(te.languageKey);
                }
                _dropdownRadioSetting.value = GetSelectedIndex(value);
                Container.Resolve<SwitchEffectManager>().currentSoundEffectPath = value;
            }
        }

        /// <summary>
        /// 获取当前选择的音效路径
        /// </summary>
        /// <returns></returns>
        public string SoundEffectPath()
        {
            // Uses the dropdown's last chosen index when the effect list is loaded and non-empty,
            // and otherwise falls back to the manager's default effect.
            TransitionSoundEffect te = null;
            if (soundEffects != null && soundEffects.Count > 0)
            {
                te = soundEffects[_currentSoundIndex];
            }
            else
            {
                te = Container.Resolve<SwitchEffectManager>().GetDefaultSoundEffect();
            }
            return te.path;
        }


        protected override void OnInitialise()
        {
            base.OnInitialise();

            #region 时间设置初始化
            _textTimeTitle = transform.Find("TimeTitle")?.GetComponent<Text>();
            _dropdownTimeSetting = transform.Find("TimeTitle/TimeSettings")?.GetComponent<TextInputDropDown>();
            // The mask button is a child of the time dropdown and stays hidden until the list
            // opens; OnTimeSettingDropdownListShow shows it and wires its click to close the list.
            _maskBtn = _dropdownTimeSetting.transform.Find("Mask").GetComponent<Button>();
            _maskBtn.gameObject.SetActive(false);
            _timeSelect = transform.Find("TimeTitle/TimeSettings")?.GetComponent<MultiSelectBehaviour>();
            _dropdownTimeSetting.UseOSFont = false;
            _dropdownTimeSetting.onValueChanged.AddListener(OnTimeSettingDropdownValueChange);
            _dropdownTimeSetting.EnableSaveRecentFontStyle = false;

            _dropdownTimeSetting.OnShowDropDownList += OnTimeSettingDropdownListShow;
            _dropdownTimeSetting.OnPrevOpenList += OnTimeSettingPrevOpenList;
            _dropdownTimeSetting.OnHideDropDownList += OnTimeSettingDropdownListHide;

            _inputTimeSetting = transform.Find("TimeTitle/TimeSettings/InputField")?.GetComponent<InputField>();
            _textTimeSetting = _inputTimeSetting.textComponent;
            _inputTimeSetting.onEndEdit.AddListener(OnInputFieldTimeSettingCommit);
            _inputTimeSetting.onValueChanged.AddListener(OnInputFieldTimeSettingValueChange);
            PointerDownEventListener.Get(_inputTimeSetting.gameObject).AddListener(OnPointerDownTimeSettingInput);
            // The text field starts non-interactable, and RefreshSettingMenu toggles only the
            // dropdown, not this field.
            _inputTimeSetting.interactable = false;
            // Without an open file and page, the default of 1 is kept and shown, e.g. "1Times
            // (Nor)" in en-US.
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                _currentTimeSetting = FileManager.Instance.CurrentFile.CurrentPage.pageData.SwitchTime;
            }
            _inputTimeSetting.text = FloatJointString(_currentTimeSetting);
            #endregion

            #region 音效设置初始化
            _textSoundTitle = transform.Find("SoundEffectTitle")?.GetComponent<Text>();
            _radioText = transform.Find("SoundEffectTitle/SoundEffectSetting/Text")?.GetComponent<Text>();

            // The same handler is registered both for a new choice and for re-choosing the current
            // entry, so picking the effect already selected still reapplies it to the pages.
            BindTextDropDown(ref _dropdownRadioSetting, "SoundEffectSetting", OnRadioValueChanged, OnRadioValueChanged);
            _radioSelect = _dropdownRadioSetting.transform.GetComponent<MultiSelectBehaviour>();

            // Must follow BindTextDropDown, since LoadSoundEffects does nothing while the sound
            // dropdown is null.
            LoadSoundEffects();

            #endregion

            customTransitionManager = Container.Resolve<CustomTransitionManager>();

            #region 比例设置初始化
            var ratioPanel = transform.Find("PPTRatioSettings");
            _ratioSettingBtn = transform.Find("PPTRatioSettings/RatioSettingBtn")?.GetComponent<Button>();
            _textRatio = transform.Find("PPTRatioSettings/RatioSettingBtn/Text")?.GetComponent<Text>();
            _arrow = transform.Find("PPTRatioSettings/RatioSettingBtn/Text/Image")?.GetComponent<Button>();
            ButtonExtendPanel extendBtn = _ratioSettingBtn.gameObject.AddComponent<ButtonExtendPanel>();
            extendBtn.onClick = OnBtnMoreRatio;

            // The ratio panel, including the button wired above, starts hidden.
            ratioPanel?.gameObject.SetActive(false);
            #endregion

            // Sound names are localized, so a language change rebuilds the sound options.
            MultiLanguageManager.Instance.OnLanguageChanged += Instance_OnLanguageChanged;
        }

        private void Instance_OnLanguageChanged(object sender, System.EventArgs e)
        {
            // LoadSoundEffects resets the caption to the default effect, so the caption is then
            // set back to the entry at _currentSoundIndex.
            LoadSoundEffects();
            if (soundEffects != null && soundEffects.Count > 0)
            {
                _dropdownRadioSetting.captionText.text = MultiLanguageManager.Instance.GetStringByID(soundEffects[_currentSoundIndex].languageKey);
            }
        }

        protected override void SetLanguage()
        {
            base.SetLanguage();
            #region 时间刷新
            if (_dropdownTimeSetting != null && _inputTimeSetting != null)
            {
                // The time options are rebuilt with the listener off, so clearing and refilling
                // the list and setting RealValue do not count as a user choice.
                _dropdownTimeSetting.onValueChanged.RemoveListener(OnTimeSettingDropdownValueChange);
                if (MultiLanguageDef.CurrentLanguage != "en-US")
                {
                    _timeSettingOptions.Clear();
                    _dropdownTimeSetting.ClearOptions();

                    // Options are added in Enum.GetValues order, so option index i matches the
                    // i-th enum value. OnTimeSettingDropdownValueChange relies on this when it
                    // casts the index back to the enum.
                    foreach (SwitchSettingEnum.TimeSettingEnum e in System.Enum.GetValues(typeof(SwitchSettingEnum.TimeSettingEnum)))
                    {
                        _timeSettingOptions.Add(EnumUtility.GetDescription(e));
                        _dropdownTimeSetting.options.Add(new Dropdown.OptionData(EnumUtility.GetDescription(e)));
                    }
                    _dropdownTimeSetting.RealValue = EnumUtility.GetIndexByDescription<SwitchSettingEnum.TimeSettingEnum>(_inputTimeSetting.text);
                }
                else
                {
                    _timeSettingOptions.Clear();
                    _dropdownTimeSetting.ClearOptions();
                    foreach (SwitchSettingEnum.TimeSettingEnEnum e in System.Enum.GetValues(typeof(SwitchSettingEnum.TimeSettingEnEnum)))
                    {
                        _timeSettingOptions.Add(EnumUtility.GetDescription(e));
                        _dropdownTimeSetting.options.Add(new Dropdown.OptionData(EnumUtility.GetDescription(e)));
                    }
                    _dropdownTimeSetting.RealValue = EnumUtility.GetIndexByDescription<SwitchSettingEnum.TimeSettingEnEnum>(_inputTimeSetting.text);
                }
                _dropdownTimeSetting.onValueChanged.AddListener(OnTimeSettingDropdownValueChange);
            }
            #endregion

            #region 音效刷新
            if (_textTimeTitle != null && _dropdownTimeSetting != null)
            {
                _textTimeTitle.text = MultiLanguageDef.SwitchMenuBar_SwitchTime;
                MouseHoverTip.AddMouseHoverTip(_textTimeTitle.gameObject, MultiLanguageDef.SwitchMenuBar_TimeSetting, TextAnchor.MiddleLeft, false);
                MouseHoverTip.AddMouseHoverTip(_dropdownTimeSetting.gameObject, MultiLanguageDef.SwitchMenuBar_TimeSetting, TextAnchor.MiddleLeft, false);
            }

            if (_textSoundTitle != null && _dropdownRadioSetting != null)
            {
                _textSoundTitle.text = MultiLanguageDef.SwitchMenuBar_SwitchSound;
                MouseHoverTip.AddMouseHoverTip(_textSoundTitle.gameObject, MultiLanguageDef.SwitchMenuBar_SoundSetting, TextAnchor.MiddleLeft, false);
                MouseHoverTip.AddMouseHoverTip(_dropdownRadioSetting.gameObject, MultiLanguageDef.SwitchMenuBar_SoundSetting, TextAnchor.MiddleLeft, false);
            }
            #endregion

            #region 比例刷新
            if (_ratioSettingBtn != null && _textRatio != null)
            {
                _textRatio.text = MultiLanguageDef.SwitchMenuBar_PPTRatioSetting;
                MouseHoverTip.AddMouseHoverTip(_ratioSettingBtn.gameObject, MultiLanguageDef.SwitchMenuBar_RatioSetting, TextAnchor.MiddleLeft, false);
            }
            // Rewrites the input label in the new language from the stored number; 1.5, for
            // example, becomes "1.5Times" in en-US.
            if (_inputTimeSetting != null)
            {
                _inputTimeSetting.text = FloatJointString(_currentTimeSetting);
            }
            #endregion
        }

        private void LoadSoundEffects()
        {
            if (_dropdownRadioSetting == null)
            {
                return;
            }
            // Options are rebuilt from scratch on each call, in the manager's list order, with
            // each name looked up by the effect's language key.
            _dropdownRadioSetting.ClearOptions();

            var manager = Container.Resolve<SwitchEffectManager>();
            soundEffects = manager.soundEffects;

            TransitionSoundEffect te = manager.GetDefaultSoundEffect();
            if (te != null)
            {
                _dropdownRadioSetting.captionText.text = MultiLanguageManager.Instance.GetStringByID(te.languageKey);
            }
            foreach (var sound in soundEffects)
            {
                _dropdownRadioSetting.options.Add(new Dropdown.OptionData(MultiLanguageManager.Instance.GetStringByID(sound.languageKey)));
            }
        }

        private int GetSelectedIndex(string path)
        {
            // Exact, case-sensitive path match where the first match wins. An unknown or null path
            // yields 0, the first option.
            for (int i = 0; i < soundEffects.Count; ++i)
            {
                var se = soundEffects[i];
                if (se.path.Equals(path))
                {
                    return i;
                }
            }
            return 0;
        }

        private void SelectSoundEffect()
        {
            if (_dropdownRadioSetting == null)
            {
                return;
            }
            TransitionSoundEffect te = null;
            // Same fallback as SoundEffectPath: the chosen index when the list has entries,
            // otherwise the default effect.
            if (soundEffects != null && soundEffects.Count > 0)
            {
                te = soundEffects[_currentSoundIndex];
            }
            else
            {
                te = Container.Resolve<SwitchEffectManager>().GetDefaultSoundEffect();
            }
            string resPath = te.path;
            Container.Resolve<SwitchEffectManager>().currentSoundEffectPath = resPath;

            // Nothing is written when no page is selected, not even to the current page.
            List<PageInstance> pageInstances = Container.Resolve<PageSelection>().GetSelectedPages;
            if (pageInstances != null && pageInstances.Count > 0)
            {
                // StartRecord sees only the selected pages, because the current page is appended
                // after it; EndRecord receives the extended list.
                UndoRedoSwitchSound redo = OnStartChangeSwitchSound(pageInstances);
                if (FileManager.Instance.CurrentFile.CurrentPage != null && !pageInstances.Contains(FileManager.Instance.CurrentFile.CurrentPage))
                {
                    // Appends to the list returned by GetSelectedPages, so the page being edited
                    // gets the sound even when it is not in the selection.
                    pageInstances.Add(FileManager.Instance.CurrentFile.CurrentPage);
                }
                for (int i = 0; i < pageInstances.Count; ++i)
                {
                    pageInstances[i].pageData.soundEffectPath = Container.Resolve<SwitchEffectManager>().currentSoundEffectPath;
                }
                OnEndChangeSwitchSound(pageInstances, redo);
            }
        }

        /// <summary>
        /// Same exact match as GetSelectedIndex, but returns the effect itself, or null when no
        /// entry has that path.
        /// </summary>
        private TransitionSoundEffect GetSoundEffect(string path)
        {
            foreach (TransitionSoundEffect te in soundEffects)
            {
                if (te.path.Equals(path))
                {
                    return te;
                }
            }
            return null;
        }

        private void OnRadioValueChanged(int arg0)
        {
            _currentSoundIndex = arg0;
            SelectSoundEffect();
            // The statistic records the caption text, which is the effect's localized name rather
            // than its path.
            StatisticEffectSound(_dropdownRadioSetting.captionText.text);
        }

        private bool HavePage()
        {
            // True when a file is open and holds at least one page.
            return FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.PageCount > 0;
        }

        private void BindTextDropDown(ref TextDropdown dropDown, string dropDownName, UnityEngine.Events.UnityAction<int> chooseValueAction, UnityEngine.Events.UnityAction<int> noneValueAction)
        {
            // Listeners are added only when the named child is found; otherwise the ref argument
            // is left null, and later null checks on _dropdownRadioSetting handle that.
            dropDown = this.transform.FindDeepChildComponent<TextDropdown>(dropDownName, true);
            if (dropDown != null)
            {
                if (chooseValueAction != null)
                {
                    dropDown.AddChooseValueListener(chooseValueAction);
                }
                if (noneValueAction != null)
                {
                    dropDown.AddNonValueChangedListener(noneValueAction);
                }
                PointerClickEventListener.Get(dropDown.gameObject).AddListener(this.OnOpenDropdown);
            }
        }
        private void OnOpenDropdown(PointerEventData arg0)
        {
        }

        /// <summary>
        /// Returned to ButtonExtendPanel's onClick, which receives the opened dialog.
        /// </summary>
        private DlgBase OnBtnMoreRatio()
        {
            // GetWorldCorners fills the bottom-left corner first, so v[0] anchors the dialog to
            // the button's bottom-left corner.
            Vector3[] v = new Vector3[4];
            (_ratioSettingBtn.transform as RectTransform).GetWorldCorners(v);
            Vector2 v2 = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, v[0]);
            // On a 1080-pixel-tall screen with the corner at screen y 300, y becomes 300 - 1082 =
            // -782; x is unchanged.
            v2.y -= Screen.height + 2;

            DlgMoreRatio dlg = UIManager.Instance.Open<DlgMoreRatio>();
            dlg.SetAnchorPosition(v2);
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Switch_Effect_PPT_Ratio_Click]);
            return dlg;
        }

        private void OnTimeSettingDropdownValueChange(int value)
        {
            string setting = string.Empty;
            // In en-US, index 2 casts to the TimeSettingEnEnum value 2, and that value's
            // description becomes the label SetTextTime parses and applies.
            if (MultiLanguageDef.CurrentLanguage != "en-US")
            {
                setting = EnumUtility.GetDescription((SwitchSettingEnum.TimeSettingEnum)value);
            }
            else
            {
                setting = EnumUtility.GetDescription((SwitchSettingEnum.TimeSettingEnEnum)value);
            }
            SetTextTime(setting);

            // Logged after the pages are updated, with the label text as the value.
            StatisticEffectTime(setting);
        }

        private void StatisticEffectTime(string value)
        {
            // Each call sends one event with a single key naming the setting; the sound variant
            // below uses its own key and event type.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("SwitchEffectTime", value);
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.Switch_Effect_Time_Setting], dic);
        }

        private void StatisticEffectSound(string value)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("SwitchEffectSound", value);
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.Switch_Effect_Sound_Setting], dic);
        }

        private void OnTimeSettingDropdownListShow()
        {
            if (_inputTimeSetting != null && _dropdownTimeSetting != null)
            {
                // A nested Canvas with override sorting at order 30000, plus its own
                // GraphicRaycaster, draws the input and dropdown above sibling UI and lets them
                // take clicks. Meanwhile a click on the mask button closes the list.
                AddSortingLayerComp(_inputTimeSetting.transform);
                AddSortingLayerComp(_dropdownTimeSetting.transform);
                // Focuses the text field so typing while the list is open edits the value.
                _inputTimeSetting?.ActivateInputField();
            }
            _maskBtn.gameObject.SetActive(true);
            _maskBtn?.onClick.AddListener(HideDropDown);
        }

        private void OnTimeSettingPrevOpenList()
        {
            // A typed value of 0.7 shows "0.7Times", which is not a preset label, so the selection
            // is cleared and no option appears chosen. An empty field is handled the same way.
            if (_inputTimeSetting.text == string.Empty || !_timeSettingOptions.Contains(_inputTimeSetting.text.Trim()))
            {
                _dropdownTimeSetting.ClearSelect();
            }
        }

        private void OnTimeSettingDropdownListHide()
        {
            // Reverses OnTimeSettingDropdownListShow: removing the listener keeps repeated opens
            // from stacking HideDropDown calls, the sorting components are destroyed, and UI focus
            // is dropped.
            _maskBtn?.onClick.RemoveListener(HideDropDown);
            _maskBtn.gameObject.SetActive(false);
            RemoveSortingLayerComp(_inputTimeSetting.transform);
            RemoveSortingLayerComp(_dropdownTimeSetting.transform);
            EventSystem.current.SetSelectedGameObject(null);
        }

        private void OnInputFieldTimeSettingCommit(string commitText)
        {
            if (_dropdownTimeSetting != null && _inputTimeSetting != null)
            {
                _dropdownTimeSetting.ResetItemHighLightToNormal();

                // While the pointer is on a dropdown item, the commit is ignored and the item's
                // own value change applies the choice.
                if (_dropdownTimeSetting.IsOnEnterDropDownItemToggle)
                {
                    return;
                }

                // Accepts an optional minus sign, digits, and an optional point followed by
                // digits. Suffixed labels such as "1Times (Nor)" fail and the field is restored
                // from _currentTimeSetting.
                var regex = new Regex(@"^[-]?\d+[.]?\d*$");
                if (regex.IsMatch(commitText))
                {
                    float timeSetting = 0.0f;
                    float.TryParse(commitText, out timeSetting);
                    // Rounds to one decimal only when a digit follows the point. "0.74" parses to
                    // 0.74 and 4 - 1 = 3 > 1, so it rounds to 0.7; "1." gives 2 - 1 = 1 and stays
                    // 1.
                    if (commitText.Contains(".") && (commitText.Length - commitText.IndexOf(".")) > 1)
                    {
                        timeSetting = (float)System.Math.Round(timeSetting, 1);
                    }
                    // "0.7" is in range and differs from the current 1, so FloatJointString makes
                    // "0.7Times" (en-US) and SetTextTime applies it to the pages. "3" or "-1" is
                    // out of range, so the old label is shown again.
                    if ((timeSetting >= 0.5f) && (timeSetting <= 2.0f))
                    {
                        // An equal value writes nothing, so no undo step is recorded.
                        if (timeSetting != _currentTimeSetting)
                        {
                            var setting = FloatJointString(timeSetting).Trim();

                            SetTextTime(setting);
                        }
                    }
                    else
                    {
                        _inputTimeSetting.text = FloatJointString(_currentTimeSetting);
                    }
                }
                else
                {
                    _inputTimeSetting.text = FloatJointString(_currentTimeSetting);
                }

                // The list closes only when this frame's commit came from Enter, keypad Enter or
                // Escape; a commit caused by losing focus leaves it open.
                if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Escape))
                {
                    _dropdownTimeSetting.Hide();
                }
            }
        }

        private void OnInputFieldTimeSettingValueChange(string value)
        {
        }

        private void OnPointerEnterTimeSettingInput(PointerEventData eventData)
        {
            // The text cursor is shown only while the field is interactable.
            if (_inputTimeSetting.interactable)
            {
                SetInputFieldCursor(true);
            }
        }

        private void OnPointerDownTimeSettingInput(PointerEventData eventData)
        {
        }

        private void OnPointerExitTimeSettingInput(PointerEventData eventData)
        {
            if (_inputTimeSetting.interactable)
            {
                SetInputFieldCursor(false);
            }
        }

        private void SetTextTime(string timeSetting)
        {
            float timeArgs = 0.0f;
            string timeString = string.Empty;
            // The suffix for 1.0 contains the shorter general suffix, so it is tested first;
            // stripping only the shorter one would leave extra text and the parse would fail.
            // "1Times (Nor)" becomes "1" and "0.7Times" becomes "0.7".
            if (timeSetting.Contains("倍（正常）"))
            {
                timeString = timeSetting.Replace("倍（正常）", string.Empty);
            }
            else if (timeSetting.Contains("倍"))
            {
                timeString = timeSetting.Replace("倍", string.Empty);
            }
            else if (timeSetting.Contains("Times (Nor)"))
            {
                timeString = timeSetting.Replace("Times (Nor)", string.Empty);
            }
            else if (timeSetting.Contains("Times"))
            {
                timeString = timeSetting.Replace("Times", string.Empty);
            }

            // A label with none of the four suffixes leaves timeString empty; TryParse then fails
            // and sets timeArgs to 0.
            float.TryParse(timeString, out timeArgs);

            if (_inputTimeSetting != null && _dropdownTimeSetting != null)
            {
                _inputTimeSetting.onValueChanged.RemoveListener(OnInputFieldTimeSettingValueChange);

                _inputTimeSetting.text = timeSetting;
                // The input label, the field and the pages all take the parsed number, so the
                // label and _currentTimeSetting stay in step.
                _currentTimeSetting = timeArgs;
                List<PageInstance> pageInstances = Container.Resolve<PageSelection>().GetSelectedPages;
                // Same write pattern as SelectSoundEffect: it runs only with a selection, the
                // current page is appended after the undo record starts, and all pages share one
                // undo step.
                if (pageInstances != null && pageInstances.Count > 0)
                {
                    UndoRedoSwitchTime redo = OnStartChangeSwitchTime(pageInstances);
                    if (FileManager.Instance.CurrentFile.CurrentPage != null && !pageInstances.Contains(FileManager.Instance.CurrentFile.CurrentPage))
                    {
                        pageInstances.Add(FileManager.Instance.CurrentFile.CurrentPage);
                    }
                    for (int i = 0; i < pageInstances.Count; ++i)
                    {
                        pageInstances[i].pageData.SwitchTime = _currentTimeSetting;
                    }
                    OnEndChangeSwitchTime(pageInstances, redo);
                }

                // The dropdown selection is resynced to the label with its listener off, so this
                // does not loop back into OnTimeSettingDropdownValueChange.
                _dropdownTimeSetting.onValueChanged.RemoveListener(OnTimeSettingDropdownValueChange);
                if (MultiLanguageDef.CurrentLanguage != "en-US")
                {
                    _dropdownTimeSetting.RealValue = EnumUtility.GetIndexByDescription<SwitchSettingEnum.TimeSettingEnum>(timeSetting);
                }
                else
                {
                    _dropdownTimeSetting.RealValue = EnumUtility.GetIndexByDescription<SwitchSettingEnum.TimeSettingEnEnum>(timeSetting);
                }
                _dropdownTimeSetting.onValueChanged.AddListener(OnTimeSettingDropdownValueChange);

                _inputTimeSetting.onValueChanged.AddListener(OnInputFieldTimeSettingValueChange);
            }
        }


        private string FloatJointString(float time)
        {
            string timeString = string.Empty;
            // The number comes from float.ToString, and 1.0 gets its own "normal" suffix. In
            // en-US, 1 gives "1Times (Nor)" and 1.5 gives "1.5Times", which SetTextTime parses
            // back.
            if (MultiLanguageDef.CurrentLanguage != "en-US")
            {
                if (time == 1.0f)
                {
                    timeString = time.ToString() + "倍（正常）";
                }
                else
                {
                    timeString = time.ToString() + "倍";
                }
            }
            else
            {
                if (time == 1.0f)
                {
                    timeString = time.ToString() + "Times (Nor)";
                }
                else
                {
                    timeString = time.ToString() + "Times";
                }
            }
            return timeString;
        }

        private void SetInputFieldCursor(bool isTrue)
        {
            if (isTrue)
            {
                // Queued with priority 50 and bound to this menu's game object; Dequeue is called
                // with the same style when the pointer leaves.
                CursorManager.Enqueue(new CursorInfo { cursorStyle = CursorStyle.Input_V, bindObj = this.gameObject, priority = 50 });
            }
            else
            {
                CursorManager.Dequeue(CursorStyle.Input_V);
            }
        }

        /// <summary>
        /// 开始修改切页页面
        /// </summary>
        /// <param name="pages"></param>
        /// <returns></returns>
        private UndoRedoSwitchTime OnStartChangeSwitchTime(List<PageInstance> pages)
        {
            // Returns null only for a null list. The record's OnUndoRedoEvent is hooked to
            // RefreshSwitchTimeValue so the menu reloads from the current page.
            UndoRedoSwitchTime r = null;
            if (pages != null)
            {
                r = new UndoRedoSwitchTime();
                r.StartRecord(pages);
                r.OnUndoRedoEvent += RefreshSwitchTimeValue;
            }
            return r;
        }

        /// <summary>
        /// 开始修改切页音效
        /// </summary>
        /// <param name="pages"></param>
        /// <returns></returns>
        private UndoRedoSwitchSound OnStartChangeSwitchSound(List<PageInstance> pages)
        {
            // Same as the time variant, with RefreshSwitchSoundValue as the reload callback.
            UndoRedoSwitchSound r = null;
            if (pages != null)
            {
                r = new UndoRedoSwitchSound();
                r.StartRecord(pages);
                r.OnUndoRedoEvent += RefreshSwitchSoundValue;
            }
            return r;
        }
        /// <summary>
        /// 结束修改切页页面
        /// </summary>
        /// <param name="pages"></param>
        /// <param name="undoRedo"></param>
        private void OnEndChangeSwitchTime(List<PageInstance> pages, UndoRedoSwitchTime undoRedo)
        {
            // EndRecord captures the state after the change, and the step is handed to
            // UndoRedoManager only when IsVaild reports true.
            if (undoRedo != null)
            {
                undoRedo.EndRecord(pages);
                if (undoRedo.IsVaild())
                {
                    UndoRedoManager.Instance.AddOperation(undoRedo);
                }
            }
        }

        /// <summary>
        /// 结束修改切页音效
        /// </summary>
        /// <param name="pages"></param>
        /// <param name="undoRedo"></param>
        private void OnEndChangeSwitchSound(List<PageInstance> pages, UndoRedoSwitchSound undoRedo)
        {
            // Same as OnEndChangeSwitchTime, but for the sound record.
            if (undoRedo != null)
            {
                undoRedo.EndRecord(pages);
                if (undoRedo.IsVaild())
                {
                    UndoRedoManager.Instance.AddOperation(undoRedo);
                }
            }
        }

        /// <summary>
        /// 刷新切页时间
        /// </summary>
        private void RefreshSwitchTimeValue()
        {
            // Goes through SetTimeSetting, so only the controls and the field change and no new
            // undo step is made.
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                SetTimeSetting = FileManager.Instance.CurrentFile.CurrentPage.pageData.SwitchTime;
            }
        }

        /// <summary>
        /// 刷新切页音效
        /// </summary>
        private void RefreshSwitchSoundValue()
        {
            // Mirrors the SetSoundEffectSetting setter, including the default fallback for an
            // empty path, but leaves the dropdown's selected index as it is.
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                string path = FileManager.Instance.CurrentFile.CurrentPage.pageData.soundEffectPath;
                TransitionSoundEffect te = null;
                if (string.IsNullOrEmpty(path))
                {
                    te = Container.Resolve<SwitchEffectManager>().GetDefaultSoundEffect();
                    if (te != null)
                    {
                        path = te.path;
                    }
                }

                te = GetSoundEffect(path);
                if (te != null)
                {
                    _dropdownRadioSetting.captionText.text = MultiLanguageManager.Instance.GetStringByID(te.languageKey);
                }
                Container.Resolve<SwitchEffectManager>().currentSoundEffectPath = path;
            }
        }

        private void AddSortingLayerComp(Transform trans)
        {
            // GetOrAddComponent reuses a Canvas already present; the raycaster lets the overridden
            // canvas receive pointer events.
            var comp = ExtensionMethod.GetOrAddComponent<Canvas>(trans);
            comp.overrideSorting = true;
            comp.sortingOrder = 30000;
            ExtensionMethod.GetOrAddComponent<GraphicRaycaster>(trans);
        }

        private void RemoveSortingLayerComp(Transform trans)
        {
            // Destroy is deferred to the end of the frame, so both components still exist until
            // then.
            Destroy(trans.GetComponent<GraphicRaycaster>());
            Destroy(trans.GetComponent<Canvas>());
        }

        private void HideDropDown()
        {
            // Wired to the mask button while the list is open.
            _dropdownTimeSetting?.Hide();
        }


        /// <summary>
        /// 设置时间轴和音效
        /// </summary>
        /// <param name="isRefresh"></param>
        public void RefreshSettingMenu(bool isRefresh)
        {
            // Each block runs only when all its controls were found. Enabled text is white and
            // titles light grey, while disabled uses dark grey for both. The time input field's
            // interactable state is not changed here.
            if (_dropdownTimeSetting != null && _inputTimeSetting != null && _textTimeTitle != null && _timeSelect != null)
            {
                _dropdownTimeSetting.interactable = isRefresh;
                _textTimeSetting.color = isRefresh ? new Color32(255, 255, 255, 255) : new Color32(71, 71, 71, 255);
                _textTimeTitle.color = isRefresh ? new Color32(142, 142, 142, 255) : new Color32(71, 71, 71, 255);
                _timeSelect.RefreshSelectionState();
            }

            if (_textSoundTitle != null && _radioText != null && _dropdownRadioSetting != null)
            {
                _dropdownRadioSetting.interactable = isRefresh;
                _textSoundTitle.color = isRefresh ? new Color32(142, 142, 142, 255) : new Color32(71, 71, 71, 255);
                _radioText.color = isRefresh ? new Color32(255, 255, 255, 255) : new Color32(71, 71, 71, 255);
            }

            // The sound dropdown's selection behaviour is refreshed here, under the ratio
            // controls' check.
            if (_ratioSettingBtn != null && _textRatio != null && _arrow != null && _radioSelect != null)
            {
                _textRatio.color = isRefresh ? new Color32(255, 255, 255, 255) : new Color32(71, 71, 71, 255);
                _ratioSettingBtn.interactable = isRefresh;
                _arrow.interactable = isRefresh;
                _radioSelect.RefreshSelectionState();
            }
        }


        /// <summary>
        /// 重置
        /// </summary>
        public void RestoreDefaultSettings()
        {
            // Passes the label for 1, so SetTextTime writes 1 to the selected pages with an undo
            // step. The empty sound string then selects the manager's default effect, and that
            // setter itself writes no page data.
            var setting = FloatJointString(1).Trim();
            SetTextTime(setting);
            SetSoundEffectSetting = string.Empty;
        }
    }
}
