/*
 * Drives a toolbar for editing the selected 3D word clouds: play and pause preview, font, color,
 * background transparency, word repetition, text editing and play mode. Each control reads the
 * current selection through GetEditWordCloud. It writes the new value into every selected item's
 * ItemData, redraws the items, and wraps the change in StartRecord/EndRecord so that it becomes
 * one undo step followed by a page snapshot. Hover previews for color and font use a separate
 * path. RecordPreview snapshots the committed state, RestorePreview writes it back, and a preview
 * changes items without recording undo. RefreshPanel pushes the selection's shared values back
 * into the controls, with listeners detached so that the refresh does not trigger edits.
 */
using ND3DPPTCommon;
using EltaTix.CursorSystem;
using EltaTix.UndoRedoOperations;
using SylaTec;
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D;
using PriviZo.Statistic;
using PriviZo.UndoRedo;
using PriviZo.WordCloud;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Autofac;
using CursorManager = EltaTix.CursorSystem.CursorManager;

namespace EltaTix
{
    /// <summary>
    /// MenuBarBase supplies the lifecycle hooks that are overridden here (OnInitialise,
    /// SetLanguage, RefreshPanel, InteractableAll, OnSelectedItemsChange) as well as BindButton,
    /// Interactable and LoadABGameObject.
    /// </summary>
    internal sealed class WordCloudMenuBar : MenuBarBase
    {
        /// <summary>
        /// The font picker. Its option list is filled once in OnInitialise from
        /// FlyingText.FontInfo, and _fontStyleOptions mirrors it in the same order.
        /// </summary>
        WordCloudFontDropdown _dropdownFontType;
        /// <summary>
        /// A text box inside the font picker. Typing here autocompletes against _fontStyleOptions
        /// in MatchItem, and committing applies the font in OnInputFieldFontStyleCommit.
        /// </summary>
        InputField _inputFontType;
        Button _btnPlay = null,
               _btnPause = null,
               _btnColor = null;
        Text _txtColorTip = null;

        Button _btnLayout = null,
            _btnStyle = null;

        /// <summary>
        /// Hold-to-repeat helpers on the two transparency buttons. Each tick moves _alpha by one
        /// 10% step and only updates the UI. The "End" callback applies the value to the items as a
        /// single undo step.
        /// </summary>
        ButtonPressTimeClock _btnReduceAlphaClock = null,
            _btnAddTransparentClock = null;

        Button _btnReduceTransparent = null,
            _btnAddTransparent = null;

        Slider _sliderTransparent = null;
        Text _txtTransparentPercent = null;
        ToggleGroup _toggleGroupRepeat = null;
        Toggle _toggleRandomRepeat = null,
               _toggleDontRepeat = null;

        Button _btnEditText = null;

        /// <summary>
        /// The word clouds that the Play button started. Pause and selection changes stop exactly
        /// these items, and the field is null whenever nothing is playing from this bar.
        /// </summary>
        List<ItemWordCloud> _playingWordCloud = null;

        /// <summary>
        /// The working background alpha, from 0 to 1. It is refreshed from the selection and
        /// changed by the slider and the step buttons before being applied. Transparency shown in
        /// the UI is (1 - _alpha) * 100.
        /// </summary>
        float _alpha = 1f;

        CustomDropdownComponent _playSettingDropdown = null;

        /// <summary>
        /// Font names in dropdown order. It is used for prefix matching and for the exact-name
        /// check on commit.
        /// </summary>
        List<string> _fontStyleOptions = new List<string>();
        /// <summary>
        /// The input text as it was before the last autocomplete. A value change only triggers
        /// matching when the new text is longer than this, so deleting characters is never undone
        /// by a new completion.
        /// </summary>
        string _preInputText = string.Empty;

        GameObject _objColor;
        GameObject _objUITextFontStyle;
        Text _textTransparent;
        Text _textTextRepeat;
        Text _textPlayModeText;
        Text _textFont;
        Image _imagePlayModeIcon;

        /// <summary>
        /// Looks up every child control by its fixed path under "Group" and wires its listener. The
        /// paths must match the prefab hierarchy, because a missing child makes the GetComponent or
        /// FindDeepChildComponent lookup fail here.
        /// </summary>
        protected override void OnInitialise()
        {
            base.OnInitialise();

            Transform tran = transform.Find("Group");

            // Loads an extra reset bar from an asset bundle in StreamingAssets and parents it into
            // the group. If the load returns null, the bar is simply omitted.
            string btnFilter = System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/resetitemmenubar.ab");
            var componentFilterReset = LoadABGameObject(btnFilter);
            if (componentFilterReset != null)
            {
                componentFilterReset.transform.SetParent(tran, false);
                componentFilterReset.AddComponent<ResetItemMenuBar>();
            }

            _textFont = transform.Find("Group/StyleGroup/Font/Text").GetComponent<Text>();
            _objColor = transform.Find("Group/StyleGroup/Color").gameObject;
            _objUITextFontStyle = transform.Find("Group/StyleGroup/Font/UITextFontStyle").gameObject;
            _imagePlayModeIcon = transform.Find("Group/PlayGroup/PlayModePanel/PlayModeIcon").GetComponent<Image>();
            _textTransparent = transform.Find("Group/StyleGroup/Transparent/Text").GetComponent<Text>();
            _textTextRepeat = transform.Find("Group/StyleGroup/TextRepeat/Text").GetComponent<Text>();
            _textPlayModeText = transform.Find("Group/PlayGroup/PlayModePanel/PlayModeText").GetComponent<Text>();


            _btnPlay = BindButton("Group/PreviewGroup/BtnPlay", OnPreviewPlay);
            _btnPause = BindButton("Group/PreviewGroup/BtnPause", OnPreviewPause);
            // The font dropdown raises separate events for a committed choice, a hover preview and
            // a cancelled preview. List show and hide are handled as well, so the list can be
            // drawn above other UI.
            _dropdownFontType = tran.FindDeepChildComponent<WordCloudFontDropdown>("StyleGroup/Font/UITextFontStyle");
            _dropdownFontType.UseOSFont = true;
            _dropdownFontType.onValueChanged.AddListener(OnTextFontStyleDropdownValueChange);
            _dropdownFontType.onPreview.AddListener(OnTextFontStyleDropdownPreview);
            _dropdownFontType.onCancelPreview.AddListener(OnCancelTextFontStyleDropdownPreview);
            _dropdownFontType.OnShowDropDownList += OnTextFontStyleDropdownListShow;
            _dropdownFontType.OnPrevOpenList += OnTextFontStylePrevOpenList;
            _dropdownFontType.OnHideDropDownList += OnTextFontStyleDropdownListHide;

            _inputFontType = tran.FindDeepChildComponent<InputField>("StyleGroup/Font/UITextFontStyle/InputField");
            _inputFontType.onValueChanged.AddListener(OnInputFieldFontStyleValueChange);
            _inputFontType.onEndEdit.AddListener(OnInputFieldFontStyleCommit);

            PointerEnterEventListener.Get(_inputFontType.gameObject).AddListener(OnPointerEnterTextFontTypeInput);
            PointerExitEventListener.Get(_inputFontType.gameObject).AddListener(OnPointerExitTextFontTypeInput);

            if (_dropdownFontType != null)
            {
                _dropdownFontType.ClearOptions();
                // Each font key is added both to the dropdown and to _fontStyleOptions, so an
                // index in one list names the same font in the other.
                foreach (KeyValuePair<string, SharpFontInfo> item in FlyingText.FontInfo)
                {
                    _fontStyleOptions.Add(item.Key);
                    _dropdownFontType.AddOptions(new List<Dropdown.OptionData>() { new Dropdown.OptionData(item.Key) });
                }
                _inputFontType.text = Text3DSetting.FontName;
            }

            _preInputText = string.Empty;

            _btnColor = BindButton("Group/StyleGroup/Color/BtnColor", null);
            // The color button opens its dialog through ButtonExtendPanel rather than a plain
            // click handler, because OnWordCloudColor must return the dialog it opened.
            ButtonExtendPanel extendPanel = _btnColor.gameObject.AddComponent<ButtonExtendPanel>();
            extendPanel.onClick = OnWordCloudColor;

            _txtColorTip = tran.FindDeepChildComponent<Text>("StyleGroup/Color/BtnColor/Text");


            _btnLayout = BindButton("Group/StyleGroup/BtnTextDirection", OnWordCloudLayout);
            _btnStyle = BindButton("Group/StyleGroup/BtnWordCloudStyle", OnWordCloudStyle);

            _btnReduceTransparent = tran.FindDeepChildComponent<Button>("StyleGroup/Transparent/BtnReduceTransparent");
            // Step buttons fire OnReduceTransparent or OnAddTransparent repeatedly while held,
            // then fire the End handler once when released.
            _btnReduceAlphaClock = _btnReduceTransparent.gameObject.AddComponent<ButtonPressTimeClock>();
            _btnReduceAlphaClock.onTimingClock.AddListener(OnReduceTransparent);
            _btnReduceAlphaClock.onTimingClockEnd.AddListener(OnReduceTransparentEnd);

            _btnAddTransparent = tran.FindDeepChildComponent<Button>("StyleGroup/Transparent/BtnAddTransparent");
            _btnAddTransparentClock = _btnAddTransparent.gameObject.AddComponent<ButtonPressTimeClock>();
            _btnAddTransparentClock.onTimingClock.AddListener(OnAddTransparent);
            _btnAddTransparentClock.onTimingClockEnd.AddListener(OnAddTransparentEnd);

            _sliderTransparent = tran.FindDeepChildComponent<Slider>("StyleGroup/Transparent/Slider");
            _sliderTransparent.onValueChanged.AddListener(OnSliderTransparentValueChange);
            // The slider updates the preview on every value change. The items are only written
            // when the pointer is released, so one drag produces one undo step.
            PointerUpEventListener.Get(_sliderTransparent.gameObject).AddListener(OnSliderTransparentEnd);

            _txtTransparentPercent = tran.FindDeepChildComponent<Text>("StyleGroup/Transparent/TxtTransparentPercent");

            _toggleGroupRepeat = tran.FindDeepChildComponent<ToggleGroup>("StyleGroup/TextRepeat");
            _toggleRandomRepeat = tran.FindDeepChildComponent<Toggle>("StyleGroup/TextRepeat/ToggleRandomRepeat");
            _toggleRandomRepeat.onValueChanged.AddListener(OnToggleRandomRepeat);
            _toggleDontRepeat = tran.FindDeepChildComponent<Toggle>("StyleGroup/TextRepeat/ToggleDontRepeat");
            _toggleDontRepeat.onValueChanged.AddListener(OnToggleDontRepeat);

            _btnEditText = BindButton("Group/TextGroup/BtnText", OnEditText);

            // The play-mode dropdown gets exactly two options: index 0 is play on click and index
            // 1 is auto play. SetLanguage and RefreshPlaySettingUI rely on both this count and
            // this order.
            _playSettingDropdown = tran.FindDeepChildComponent<CustomDropdownComponent>("PlayGroup/PlayModePanel/PlayModeDropdown");
            _playSettingDropdown.onValueChanged.AddListener(OnPlayModeChange);
            _playSettingDropdown.ClearOptions();
            _playSettingDropdown.options.Add(new Dropdown.OptionData(MultiLanguageDef.Common_Action_When_Click));
            _playSettingDropdown.options.Add(new Dropdown.OptionData(MultiLanguageDef.Common_AutoPlay));
            DropdownTitleAdaption(_playSettingDropdown.captionText, _playSettingDropdown.options[_playSettingDropdown.value].text);
        }

        /// <summary>
        /// Re-applies hover tips and the two localized play-mode option labels whenever the
        /// language changes. After that it re-fits the caption, because the new text may be wider.
        /// </summary>
        protected override void SetLanguage()
        {
            base.SetLanguage();
            MouseHoverTip.AddMouseHoverTip(_btnPlay.gameObject, MultiLanguageDef.TIP_BtnPlay, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_textFont.gameObject, MultiLanguageDef.TIP_Font, TextAnchor.MiddleLeft, false);
            MouseHoverTip.AddMouseHoverTip(_objUITextFontStyle.gameObject, MultiLanguageDef.TIP_Font, TextAnchor.MiddleLeft, false);
            MouseHoverTip.AddMouseHoverTip(_objColor.gameObject, MultiLanguageDef.TIP_Color, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_btnLayout.gameObject, MultiLanguageDef.TIP_BtnTextDirection, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_btnStyle.gameObject, MultiLanguageDef.TIP_BtnWordCloudStyle, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_textTransparent.gameObject, MultiLanguageDef.TIP_Text, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_textTextRepeat.gameObject, MultiLanguageDef.TIP_TextRepeat, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_toggleRandomRepeat.gameObject, MultiLanguageDef.TIP_ToggleRandomRepeat, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_toggleDontRepeat.gameObject, MultiLanguageDef.TIP_ToggleDontRepeat, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_btnEditText.gameObject, MultiLanguageDef.TIP_BtnText, TextAnchor.MiddleLeft, true);

            MouseHoverTip.AddMouseHoverTip(_imagePlayModeIcon.gameObject, MultiLanguageDef.TIP_PlayModePanel_W, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_textPlayModeText.gameObject, MultiLanguageDef.TIP_PlayModePanel_W, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_playSettingDropdown.gameObject, MultiLanguageDef.TIP_PlayModePanel_W, TextAnchor.MiddleLeft, false);
            _playSettingDropdown.options[0].text = MultiLanguageDef.Common_Action_When_Click;
            _playSettingDropdown.options[1].text = MultiLanguageDef.Common_AutoPlay;
            DropdownTitleAdaption(_playSettingDropdown.captionText, _playSettingDropdown.options[_playSettingDropdown.value].text);
        }

        /// <summary>
        /// ItemWordCloud.onPlayStateChange is a static event. The handler is subscribed only while
        /// the bar is enabled and removed in OnDisable, so a hidden bar does not keep toggling its
        /// buttons.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            ItemWordCloud.onPlayStateChange += OnWordCloudPlayStateChange;
            RefreshPanel();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            ItemWordCloud.onPlayStateChange -= OnWordCloudPlayStateChange;
            // Drops the font-preview snapshot, so a preview cancelled after the bar was hidden
            // finds nothing to restore.
            _fontRecordPreview = null;
        }

        protected override void OnSelectedItemsChange(List<BaseInstance> items)
        {
            // Playing clouds that left the selection are stopped before the base class reacts, so
            // a selection without word clouds still ends their preview.
            StopPlayWhenUnselected(items);
            base.OnSelectedItemsChange(items);
        }

        /// <summary>
        /// If nothing is selected, or the selection contains no word clouds, every control is
        /// disabled and the method returns. Otherwise each group of controls shows either the value
        /// shared by all selected clouds or a neutral state when the values differ.
        /// </summary>
        protected override void RefreshPanel()
        {
            base.RefreshPanel();
            List<BaseInstance> items = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            if (items == null)
            {
                InteractableAll(false);
                return;
            }

            List<ItemWordCloud> editWordCloud = GetEditWordCloud();
            if (editWordCloud == null || editWordCloud.Count == 0)
            {
                InteractableAll(false);
                return;
            }

            InteractableAll(true);
            RefreshPlayUI(editWordCloud);
            RefreshFontUI(editWordCloud);
            RefreshAlphaUI(editWordCloud);
            RefreshWordRepeatUI(editWordCloud);
            RefreshColorUI(editWordCloud);
            RefreshPlaySettingUI(editWordCloud);
            Interactable(_btnEditText, true);
        }

        /// <summary>
        /// The two press clocks are switched on their own flag, in addition to their buttons, so
        /// that holding a disabled button cannot keep stepping the alpha.
        /// </summary>
        protected override void InteractableAll(bool interactable)
        {
            base.InteractableAll(interactable);
            Interactable(_btnPlay, interactable);
            Interactable(_btnPause, interactable);
            Interactable(_dropdownFontType, interactable);
            Interactable(_inputFontType, interactable);
            Interactable(_btnColor, interactable);
            Interactable(_btnLayout, interactable);
            Interactable(_btnStyle, interactable);
            Interactable(_btnAddTransparent, interactable);
            Interactable(_btnReduceTransparent, interactable);
            Interactable(_sliderTransparent, interactable);
            Interactable(_toggleRandomRepeat, interactable);
            Interactable(_toggleDontRepeat, interactable);
            Interactable(_btnEditText, interactable);
            Interactable(_playSettingDropdown, interactable);

            _btnReduceAlphaClock.interactable = interactable;
            _btnAddTransparentClock.interactable = interactable;
        }

        /// <summary>
        /// Play is offered only when every selected cloud is stopped. For example, with one of
        /// three clouds still running, the Pause button is shown instead.
        /// </summary>
        void RefreshPlayUI(List<ItemWordCloud> editWordCloud)
        {
            bool canPlay = true;
            for (int i = 0; i < editWordCloud.Count; i++)
            {
                if (!editWordCloud[i].IsStop())
                {
                    canPlay = false;
                    break;
                }
            }

            SetPreviewPlayState(canPlay);
        }

        /// <summary>
        /// Listeners are removed while isOn is set, so showing the state does not call
        /// SetWordCloudRepeat and record an undo step. When the values differ, both toggles go off
        /// and allowSwitchOff is enabled so the group accepts that state.
        /// </summary>
        void RefreshWordRepeatUI(List<ItemWordCloud> editWordCloud)
        {
            _toggleRandomRepeat.onValueChanged.RemoveAllListeners();
            _toggleDontRepeat.onValueChanged.RemoveAllListeners();

            bool isAllSame = false;
            bool isRepeat = false;
            WordCloudIsRepeat(editWordCloud, out isAllSame, out isRepeat);

            _toggleGroupRepeat.allowSwitchOff = !isAllSame;
            if (isAllSame)
            {
                if (isRepeat)
                {
                    _toggleRandomRepeat.isOn = true;
                    _toggleDontRepeat.isOn = false;
                }
                else
                {
                    _toggleRandomRepeat.isOn = false;
                    _toggleDontRepeat.isOn = true;
                }
            }
            else
            {
                _toggleRandomRepeat.isOn = false;
                _toggleDontRepeat.isOn = false;
            }

            _toggleRandomRepeat.onValueChanged.AddListener(OnToggleRandomRepeat);
            _toggleDontRepeat.onValueChanged.AddListener(OnToggleDontRepeat);
        }

        /// <summary>
        /// Takes the shared BGAlpha of the selection into _alpha. When the values differ,
        /// GetWordCloudAlpha returns 1, which shows as 0% transparency.
        /// </summary>
        void RefreshAlphaUI(List<ItemWordCloud> editWordCloud)
        {
            bool isAllSame;
            GetWordCloudAlpha(editWordCloud, out isAllSame, out _alpha);
            RefreshAlphaUI();
        }

        /// <summary>
        /// Converts _alpha into a transparency percentage for the slider and the label, and
        /// disables a step button at its end of the range. For example, _alpha 0.7 gives a slider
        /// value of 30 and a label of "30%", with both buttons enabled. The slider listener is
        /// detached first so that setting its value does not call back into
        /// OnSliderTransparentValueChange.
        /// </summary>
        void RefreshAlphaUI()
        {
            _sliderTransparent.onValueChanged.RemoveAllListeners();

            float alpha = (1f - _alpha) * 100f;
            _sliderTransparent.value = alpha;

            _btnReduceTransparent.interactable = alpha > 0f;
            _btnAddTransparent.interactable = alpha < 100f;
            _txtTransparentPercent.text = _sliderTransparent.value.ToString("f0") + "%";

            _sliderTransparent.onValueChanged.AddListener(OnSliderTransparentValueChange);
        }

        /// <summary>
        /// Shows the shared font, or dropdown index 0 with an empty text box when the fonts differ.
        /// Every change listener is detached around the assignments, and EnableSaveRecentFontStyle
        /// is switched off while value is set, so the refresh is not treated as a user choice.
        /// </summary>
        void RefreshFontUI(List<ItemWordCloud> editWordCloud)
        {
            bool isAllSame;
            string fontName;
            GetWordCloudFont(editWordCloud, out isAllSame, out fontName);

            _dropdownFontType.onValueChanged.RemoveListener(OnTextFontStyleDropdownValueChange);
            _dropdownFontType.RemoveValueChangeListener();
            _inputFontType.onValueChanged.RemoveListener(OnInputFieldFontStyleValueChange);

            if (isAllSame)
            {
                _dropdownFontType.EnableSaveRecentFontStyle = false;
                _dropdownFontType.value = FlyingText.GetFont(fontName, true).indexInList;
                _dropdownFontType.EnableSaveRecentFontStyle = true;
                _inputFontType.text = fontName;
            }
            else
            {
                _dropdownFontType.EnableSaveRecentFontStyle = false;
                _dropdownFontType.value = 0;
                _dropdownFontType.EnableSaveRecentFontStyle = true;
                _inputFontType.text = string.Empty;
            }

            _dropdownFontType.onValueChanged.AddListener(OnTextFontStyleDropdownValueChange);
            _dropdownFontType.AddValueChangeListener();
            _inputFontType.onValueChanged.AddListener(OnInputFieldFontStyleValueChange);
        }

        /// <summary>
        /// Converts the shared color type into a language key for the color button's tip text. A
        /// mixed selection yields the cast -1 from GetWordCloudColorType, which matches no case, so
        /// the key passed on stays empty.
        /// </summary>
        void RefreshColorUI(List<ItemWordCloud> editWordCloud)
        {
            WordCloudColorType colorType = GetWordCloudColorType(editWordCloud);
            string colorKey = string.Empty;
            switch (colorType)
            {
                case WordCloudColorType.Standard:
                    colorKey = "Standard_Color";
                    break;
                case WordCloudColorType.SkyBlue:
                    colorKey = "WordCloud_Skyblue";
                    break;
                case WordCloudColorType.Orange:
                    colorKey = "WordCloud_VibrantOrange";
                    break;
            }
            MultiLanguageHelper languageHelper = _txtColorTip.transform.GetComponent<MultiLanguageHelper>();

            if (languageHelper != null)
            {
                languageHelper.UpdateLanguageKey(colorKey);
            }
        }

        /// <summary>
        /// Selects the dropdown entry that matches the shared play type: Click maps to 0 and Auto
        /// maps to 1. A mixed selection leaves playIndex at 0. The listener is detached so the
        /// assignment does not call OnPlayModeChange and record an undo step.
        /// </summary>
        void RefreshPlaySettingUI(List<ItemWordCloud> editWordCloud)
        {
            WordCloudPlayType playType = GetWordPlayType(editWordCloud);
            string colorKey = string.Empty;
            int playIndex = 0;

            switch (playType)
            {
                case WordCloudPlayType.Click:
                    colorKey = _playSettingDropdown.options[0].text;
                    playIndex = 0;
                    break;
                case WordCloudPlayType.Auto:
                    colorKey = _playSettingDropdown.options[1].text;
                    playIndex = 1;
                    break;
            }
            DropdownTitleAdaption(_playSettingDropdown.captionText, _playSettingDropdown.options[_playSettingDropdown.value].text);
            _playSettingDropdown.onValueChanged.RemoveListener(OnPlayModeChange);
            _playSettingDropdown.value = playIndex;
            _playSettingDropdown.onValueChanged.AddListener(OnPlayModeChange);
        }

        /// <summary>
        /// Starts every selected cloud and remembers the list so that Pause stops the same items.
        /// The statistic is sent even when nothing was played.
        /// </summary>
        void OnPreviewPlay()
        {
            _playingWordCloud = GetEditWordCloud();
            if (_playingWordCloud != null && _playingWordCloud.Count > 0)
            {
                for (int i = 0; i < _playingWordCloud.Count; i++)
                {
                    _playingWordCloud[i].Play();
                }

                SetPreviewPlayState(false);
            }

            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_3DTextEditMenu_PreviewPlay]);
        }

        void OnPreviewPause()
        {
            if (_playingWordCloud != null && _playingWordCloud.Count > 0)
            {
                for (int i = 0; i < _playingWordCloud.Count; i++)
                {
                    _playingWordCloud[i].Stop();
                }
                _playingWordCloud = null;
                SetPreviewPlayState(true);
            }
        }

        /// <summary>
        /// If the selection is now empty, all playing clouds are stopped. Otherwise only the clouds
        /// that are no longer selected are stopped and removed from the list. For example, with
        /// playing [A, B, C] and selected [B], A and C are stopped and [B] keeps playing. The index
        /// only advances when nothing was removed, because RemoveAt shifts the next item into the
        /// current slot.
        /// </summary>
        void StopPlayWhenUnselected(List<BaseInstance> items)
        {
            if (_playingWordCloud != null)
            {
                if (items == null || items.Count == 0)
                {
                    for (int i = 0; i < _playingWordCloud.Count; i++)
                    {
                        _playingWordCloud[i].Stop();
                    }
                    _playingWordCloud = null;
                    SetPreviewPlayState(true);
                }
                else
                {
                    // Once the last playing cloud has been removed, the list is reset to null and
                    // Play is shown again.
                    int index = 0;
                    while (index < _playingWordCloud.Count)
                    {
                        if (!items.Contains(_playingWordCloud[index]))
                        {
                            _playingWordCloud[index].Stop();
                            _playingWordCloud.RemoveAt(index);
                        }
                        else
                            index++;
                    }

                    if (_playingWordCloud.Count == 0)
                    {
                        _playingWordCloud = null;
                        SetPreviewPlayState(true);
                    }
                }
            }
        }

        /// <summary>
        /// Serves both committed changes (recodeChange true) and hover previews (false).
        /// RestorePreview first rolls back any earlier preview. A preview then snapshots that
        /// restored state, so repeated previews always start from the committed values. Only a
        /// committed change creates an undo step and refreshes the font UI. With a null undoRedo,
        /// EndRecord does nothing.
        /// </summary>
        void SetWordCloudFont(string fontName, bool recodeChange)
        {
            RestorePreview();
            if (!recodeChange)
            {
                RecordPreview();
            }

            List<ItemWordCloud> currentWrodCloud = GetEditWordCloud();
            if (currentWrodCloud != null && currentWrodCloud.Count > 0)
            {
                UndoRedoWordCloudModify undoRedo = recodeChange ? StartRecord(currentWrodCloud, true, false) : null;

                for (int i = 0; i < currentWrodCloud.Count; i++)
                {
                    currentWrodCloud[i].ItemData.FontName = fontName;
                    currentWrodCloud[i].RefreshWordCloud();
                }

                EndRecord(currentWrodCloud, undoRedo);
            }
            if (recodeChange)
            {
                RefreshFontUI(GetEditWordCloud());
            }
        }

        /// <summary>
        /// Applies the chosen font as one undo step and reports the font name to statistics.
        /// </summary>
        void OnTextFontStyleDropdownValueChange(int value)
        {
            SetWordCloudFont(_dropdownFontType.options[value].text, true);

            Dictionary<string, string> infoMap = new Dictionary<string, string>();
            infoMap.Add("TextType", _dropdownFontType.options[value].text);

            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_3DTextEditMenu_ChangeFont], infoMap);
        }

        /// <summary>
        /// Saves each cloud's current font before the preview font is applied, so that
        /// OnRestoreFontPreview can put it back on cancel.
        /// </summary>
        void OnTextFontStyleDropdownPreview(int value)
        {
            OnRecordFontPreview();
            SetWordCloudFont(_dropdownFontType.options[value].text, false);
        }

        void OnCancelTextFontStyleDropdownPreview(int value)
        {
            //Restore字体我们直接利用Record的那一次操作处理了
            OnRestoreFontPreview(true);
        }

        /// <summary>
        /// While the list is open, the text box and the dropdown each get their own top-sorted
        /// canvas, so they draw above other UI.
        /// </summary>
        void OnTextFontStyleDropdownListShow()
        {
            AddSortingLayerComp(_inputFontType.transform);
            AddSortingLayerComp(_dropdownFontType.transform);
        }

        /// <summary>
        /// An empty text box means a mixed selection or a cleared entry. The dropdown's selection
        /// is cleared before opening so that no font appears chosen.
        /// </summary>
        void OnTextFontStylePrevOpenList()
        {
            if (_inputFontType.text == string.Empty)
            {
                _dropdownFontType.ClearSelect();
            }
        }

        /// <summary>
        /// Removes the temporary canvases and clears UI focus, so the closed dropdown does not stay
        /// selected.
        /// </summary>
        void OnTextFontStyleDropdownListHide()
        {
            RemoveSortingLayerComp(_inputFontType.transform);
            RemoveSortingLayerComp(_dropdownFontType.transform);
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
        }

        /// <summary>
        /// For example, going from "Sa" to "San" triggers matching. A backspace from "San" to "Sa"
        /// only stores "Sa", so the user can delete the auto-completed part without it being filled
        /// in again.
        /// </summary>
        void OnInputFieldFontStyleValueChange(string curText)
        {
            if (curText.Length > _preInputText.Length)
            {
                MatchItem(curText);
            }
            else
            {
                _preInputText = curText;
            }
        }

        /// <summary>
        /// 如果条目内容与输入的内容匹配，则选择该条目并导航到该条目 如果条目内容与输入的内容不匹配，则提示并恢复当前字体
        /// </summary>
        /// <param name="commitText"></param>
        void OnInputFieldFontStyleCommit(string commitText)
        {
            // Returns early when IsOnEnterDropDownItemToggle is set, because in that case the
            // commit is handled through the dropdown's own value-change path instead.
            _dropdownFontType.ResetItemHighLightToNormal();

            if (_dropdownFontType.IsOnEnterDropDownItemToggle)
                return;

            string input = commitText;
            // Only an exact, case-sensitive font name is applied. The dropdown value is then moved
            // to that font with its listener detached, so the font is not set a second time, and
            // the choice is saved to the recent list directly.
            if (_fontStyleOptions.Contains(input))
            {
                SetWordCloudFont(input, true);
                _dropdownFontType.onValueChanged.RemoveListener(OnTextFontStyleDropdownValueChange);
                _dropdownFontType.value = PriviZo.FlyingText3D.FlyingText.GetFont(input, true).indexInList;

                _dropdownFontType.SaveRecentChoise(_dropdownFontType.value, false);
                _dropdownFontType.onValueChanged.AddListener(OnTextFontStyleDropdownValueChange);
            }
            else
            {
                // An empty commit is ignored without a toast. Note that in this case _preInputText
                // and UI focus are left as they were.
                if (commitText == string.Empty)
                {
                    return;
                }

                // An unknown name shows a toast, and RefreshFontUI puts the selection's real font
                // back into the text box.
                DlgToast.ShowToast(MultiLanguageDef.COMMON_TEXTFONT_TIPS);
                RefreshFontUI(GetEditWordCloud());
            }
            _preInputText = string.Empty;
            // Enter or Escape pressed in this frame closes the list, while leaving the box by
            // clicking elsewhere does not.
            if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Escape))
            {
                _dropdownFontType.Hide();
            }
            if (EventSystem.current != null && !EventSystem.current.alreadySelecting)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
        }

        void OnPointerEnterTextFontTypeInput(BaseEventData eventData)
        {
            if (_inputFontType.interactable)
            {
                SetInputFieldCursor(true);
            }
        }

        void OnPointerExitTextFontTypeInput(BaseEventData eventData)
        {
            if (_inputFontType.interactable)
            {
                SetInputFieldCursor(false);
            }
        }

        /// <summary>
        /// 根据输入框中当前获取到的文字与下拉素有条目做匹配  
        /// 因为该方法是在赋值后回调 所以已经保证不会出现输入完成后回退的情况
        /// </summary>
        /// <param name="currText"></param>
        private void MatchItem(string currText)
        {
            // Builds an anchored, case-insensitive prefix pattern from the escaped input and takes
            // the first match in dropdown order. For example, with options "Sans" and "Sans Bold",
            // typing "san" fills in "Sans" and selects the last character, "s", which was not
            // typed. Regex.Escape keeps characters such as '(' or '.' from being read as pattern
            // syntax.
            if (currText == string.Empty)
            {
                return;
            }

            string pattern = "^" + Regex.Escape(currText);
            Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
            List<string> matchList = new List<string>();

            for (int i = 0; i < _fontStyleOptions.Count; i++)
            {
                if (regex.IsMatch(_fontStyleOptions[i]))
                {
                    matchList.Add(_fontStyleOptions[i]);
                }
            }
            if (matchList.Count > 0)
            {
                //防止输入的字符与赋值的字符同时存在从而引发的选中字符被反复顶替，而输入框无法输入的问题
                //思路为：当且仅当输入的字符比之前的多，进行匹配赋值
                _preInputText = currText;
                // The completion is written with the value listener detached so that it does not
                // call MatchItem again.
                _inputFontType.onValueChanged.RemoveListener(OnInputFieldFontStyleValueChange);
                _inputFontType.text = matchList[0];
                _inputFontType.onValueChanged.AddListener(OnInputFieldFontStyleValueChange);

                //通过设置光标偏移量，只选中输入框中没有的文字
                _inputFontType.selectionAnchorPosition = _inputFontType.text.Length;
                _inputFontType.selectionFocusPosition = currText.Length;
                _dropdownFontType.ResetItemHighLightToNormal();
                _dropdownFontType.SetShowCurFontStyleInputValue(matchList[0]);
            }
            else
            {
                // With no match, the highlight index is set to -1 so that no list entry appears
                // chosen.
                _dropdownFontType.ResetItemHighLightToNormal();
                _dropdownFontType.curHighlightIndex = -1;
            }
        }

        /// <summary>
        /// 设置光标样式
        /// </summary>
        /// <param name="isTrue"></param>
        public void SetInputFieldCursor(bool isTrue)
        {
            // Enqueues an I-beam cursor style bound to this bar at priority 50 while the pointer
            // is over the text box, and dequeues that style by type when the pointer leaves.
            if (isTrue)
            {
                CursorManager.Enqueue(new CursorInfo() { cursorStyle = CursorStyle.Input_V, bindObj = gameObject, priority = 50 });
            }
            else
            {
                CursorManager.Dequeue(CursorStyle.Input_V);
            }
        }

        /// <summary>
        /// A nested Canvas with overrideSorting and sortingOrder 30000 draws this transform above
        /// sibling UI. The GraphicRaycaster is required, because without it the nested canvas would
        /// ignore clicks.
        /// </summary>
        void AddSortingLayerComp(Transform trans)
        {
            Canvas canvas = trans.GetOrAddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingOrder = 30000;
            trans.GetOrAddComponent<GraphicRaycaster>();
        }

        void RemoveSortingLayerComp(Transform trans)
        {
            // The raycaster is destroyed before the Canvas because GraphicRaycaster depends on a
            // Canvas on the same object.
            Destroy(trans.GetComponent<GraphicRaycaster>());
            Destroy(trans.GetComponent<Canvas>());
        }

        /// <summary>
        /// Fonts saved per cloud when a dropdown hover preview starts. It is null until the first
        /// preview and cleared in OnDisable.
        /// </summary>
        private Dictionary<ItemWordCloud, string> _fontRecordPreview = null;

        void OnRecordFontPreview()
        {
            if (_fontRecordPreview == null)
                _fontRecordPreview = new Dictionary<ItemWordCloud, string>();
            _fontRecordPreview.Clear();
            List<ItemWordCloud> items = GetEditWordCloud();
            if (items != null && items.Count > 0)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    _fontRecordPreview[items[i]] = items[i].ItemData.FontName;
                }
            }
        }

        /// <summary>
        /// Writes the saved font back to each cloud that was saved. Clouds selected after the
        /// snapshot have no entry and are left unchanged. With needUpdateModel set to false, only
        /// the data changes and nothing is redrawn.
        /// </summary>
        void OnRestoreFontPreview(bool needUpdateModel)
        {
            if (_fontRecordPreview != null)
            {
                List<ItemWordCloud> items = GetEditWordCloud();
                if (items != null && items.Count > 0)
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        string font;
                        if (_fontRecordPreview.TryGetValue(items[i], out font))
                        {
                            items[i].ItemData.FontName = font;
                            if (needUpdateModel)
                            {
                                items[i].RefreshWordCloud();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Places the color dialog at the button's bottom-left corner. corners[0] is that corner in
        /// screen space, and subtracting Screen.height + 5 turns y into a negative offset from the
        /// top edge, 5 pixels lower. For example, y = 1000 on a 1080-pixel screen becomes -85. The
        /// dialog opens showing the shared color, and its events feed back into
        /// OnWordCloudColorOperation.
        /// </summary>
        DlgBase OnWordCloudColor()
        {
            Vector3[] corners = new Vector3[4];
            (_btnColor.transform as RectTransform).GetWorldCorners(corners);
            Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[0]);
            screenPoint.y -= Screen.height + 5;
            DlgWordCloudColor dlgWordCloudColor = UIManager.Instance.Open<DlgWordCloudColor>();
            dlgWordCloudColor.SetData(screenPoint, GetWordCloudColorType(GetEditWordCloud()));
            dlgWordCloudColor.onGroupColor.AddListener(OnWordCloudColorOperation);

            return dlgWordCloudColor;
        }

        void OnWordCloudColorOperation(DlgWordCloudColor.State state, WordCloudColorType colorType)
        {
            // RestorePreview runs first in every state, so whatever follows starts from the
            // committed values. Cancel only needs to redraw, because RestorePreview has already
            // reset the data. A preview snapshots the restored state and then applies the hovered
            // color without undo.
            RestorePreview();
            if (state == DlgWordCloudColor.State.Cancel || state == DlgWordCloudColor.State.CancelAndClosePanel)
            {
                List<ItemWordCloud> currWordCloud = GetEditWordCloud();
                if (currWordCloud != null && currWordCloud.Count > 0)
                {
                    for (int i = 0; i < currWordCloud.Count; i++)
                    {
                        currWordCloud[i].RefreshWordCloud();
                    }
                }
            }
            else if (state == DlgWordCloudColor.State.Preview)
            {
                RecordPreview();
                SetWordCloudColor(colorType, false);
            }
            else if (state == DlgWordCloudColor.State.Set)
            {
                // The type is read after RestorePreview, so it is the committed one. An undo step
                // is only recorded when the color really changes. If the color is the same, it is
                // written and redrawn without an undo entry or a snapshot.
                List<ItemWordCloud> currWordCloud = GetEditWordCloud();
                WordCloudColorType wordType = GetWordCloudColorType(currWordCloud);
                SetWordCloudColor(colorType, wordType != colorType);
                RefreshColorUI(currWordCloud);
            }
        }

        /// <summary>
        /// With recordChange false, undoRedo stays null, and EndRecord then skips the undo entry,
        /// the page snapshot and the focus change.
        /// </summary>
        void SetWordCloudColor(WordCloudColorType colorType, bool recordChange)
        {
            List<ItemWordCloud> currWordCloud = GetEditWordCloud();
            if (currWordCloud != null && currWordCloud.Count > 0)
            {
                UndoRedoWordCloudModify undoRedo = recordChange ? StartRecord(currWordCloud, true, false) : null;
                for (int i = 0; i < currWordCloud.Count; i++)
                {
                    currWordCloud[i].ItemData.ColorType = colorType;
                    currWordCloud[i].RefreshWordCloud();
                }
                EndRecord(currWordCloud, undoRedo);
            }
        }

        /// <summary>
        /// Returns the color type shared by every cloud in the list. For an empty or null list, or
        /// as soon as two clouds differ, it returns the out-of-range value -1, which callers treat
        /// as a mixed selection.
        /// </summary>
        WordCloudColorType GetWordCloudColorType(List<ItemWordCloud> wordClouds)
        {
            WordCloudColorType type = (WordCloudColorType)(-1);
            if (wordClouds != null && wordClouds.Count > 0)
            {
                for (int i = 0; i < wordClouds.Count; i++)
                {
                    if (i == 0)
                    {
                        type = wordClouds[i].ItemData.ColorType;
                    }
                    else if (type != wordClouds[i].ItemData.ColorType)
                    {
                        type = (WordCloudColorType)(-1);
                        break;
                    }
                }
            }
            return type;
        }

        /// <summary>
        /// Uses the same rule as GetWordCloudColorType but applies it to PlayType. The result -1
        /// means that the play types differ or that there is no cloud.
        /// </summary>
        WordCloudPlayType GetWordPlayType(List<ItemWordCloud> wordClouds)
        {
            WordCloudPlayType type = (WordCloudPlayType)(-1);
            if (wordClouds != null && wordClouds.Count > 0)
            {
                for (int i = 0; i < wordClouds.Count; i++)
                {
                    if (i == 0)
                    {
                        type = wordClouds[i].ItemData.PlayType;
                    }
                    else if (type != wordClouds[i].ItemData.PlayType)
                    {
                        type = (WordCloudPlayType)(-1);
                        break;
                    }
                }
            }
            return type;
        }

        /// <summary>
        /// Opens the layout dialog just below the button, using the same corner-to-top-offset
        /// calculation as the color dialog but with a 2-pixel gap. The dialog receives only a
        /// position.
        /// </summary>
        void OnWordCloudLayout()
        {
            Vector3[] corners = new Vector3[4];
            (_btnLayout.transform as RectTransform).GetWorldCorners(corners);
            Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[0]);
            screenPoint.y -= Screen.height + 2f;
            DlgWordCloudLayout dlgWordCloudLayout = UIManager.Instance.Open<DlgWordCloudLayout>();
            dlgWordCloudLayout.SetData(screenPoint);
        }

        /// <summary>
        /// Opens the style dialog below its button, using the same placement as the layout dialog.
        /// </summary>
        void OnWordCloudStyle()
        {
            Vector3[] corners = new Vector3[4];
            (_btnStyle.transform as RectTransform).GetWorldCorners(corners);
            Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[0]);
            screenPoint.y -= Screen.height + 2f;
            DlgWordCloudStyle dlgStyle = UIManager.Instance.Open<DlgWordCloudStyle>();
            dlgStyle.SetData(screenPoint);
        }

        /// <summary>
        /// This step lowers transparency by raising _alpha one notch and rounding down to a whole
        /// 10%. For example, 0.75 gives 85, which floors to 0.8. At 1.0 the value is clamped to 100
        /// and stays at 1.0. RoundToInt absorbs float noise, such as 0.8 * 100 not being exactly
        /// 80. Only the UI is updated until the button is released.
        /// </summary>
        void OnReduceTransparent()
        {
            float alpha = _alpha * 100f;
            alpha += 10f;
            int i = Mathf.RoundToInt(alpha);
            if (i > 100)
            {
                i = 100;
            }

            _alpha = Mathf.FloorToInt(i * 0.1f) * 0.1f;

            RefreshAlphaUI();
        }

        /// <summary>
        /// Applies the stepped alpha to the items as one undo step when the button is released.
        /// </summary>
        void OnReduceTransparentEnd()
        {

            ProfilerLog.StartRecord("减小3D词云图背景透明度");

            SetWordCloudAlpha(_alpha);

            Dictionary<string, string> infoMap = new Dictionary<string, string>();
            infoMap.Add("ClickType", "减小");
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_3DTextEditMenu_ChangeOpacityType], infoMap);

            ProfilerLog.EndRecord();
        }

        /// <summary>
        /// This step raises transparency by lowering _alpha one notch and rounding up to a whole
        /// 10%. For example, 0.75 gives 65, which ceils to 0.7, and 0.05 gives -5, which is clamped
        /// to 0. This handler also sends a statistic on every tick.
        /// </summary>
        void OnAddTransparent()
        {
            float alpha = _alpha * 100f;
            alpha -= 10f;
            int i = Mathf.RoundToInt(alpha);
            if (i < 0)
            {
                i = 0;
            }

            _alpha = Mathf.CeilToInt(i * 0.1f) * 0.1f;

            RefreshAlphaUI();

            Dictionary<string, string> infoMap = new Dictionary<string, string>();
            infoMap.Add("ClickType", "增大");
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_3DTextEditMenu_ChangeOpacityType], infoMap);
        }

        void OnAddTransparentEnd()
        {
            ProfilerLog.StartRecord("增加3D词云图背景透明度");

            SetWordCloudAlpha(_alpha);

            ProfilerLog.EndRecord();
        }

        /// <summary>
        /// Converts a slider value, as a transparency percentage, back into alpha. For example, 30
        /// gives 0.7.
        /// </summary>
        void OnSliderTransparentValueChange(float val)
        {
            _alpha = (100f - val) * 0.01f;

            RefreshAlphaUI();
        }

        /// <summary>
        /// Commits the alpha when the pointer is released on the slider, so a whole drag becomes
        /// one undo step.
        /// </summary>
        void OnSliderTransparentEnd(BaseEventData eventData)
        {
            SetWordCloudAlpha(_alpha);
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_3DTextEditMenu_ChangeOpacityType]);
        }

        /// <summary>
        /// Returns the BGAlpha shared by every cloud. Values are compared with Mathf.Approximately
        /// to tolerate float noise. When the values differ, or the list is empty, it returns 1 with
        /// isAllSame set to false.
        /// </summary>
        void GetWordCloudAlpha(List<ItemWordCloud> wordClouds, out bool isAllSame, out float alpha)
        {
            isAllSame = false;
            alpha = 1f;
            if (wordClouds != null && wordClouds.Count > 0)
            {
                for (int i = 0; i < wordClouds.Count; i++)
                {
                    if (i == 0)
                    {
                        alpha = wordClouds[i].ItemData.BGAlpha;
                        isAllSame = true;
                    }
                    else if (!Mathf.Approximately(alpha, wordClouds[i].ItemData.BGAlpha))
                    {
                        alpha = 1f;
                        isAllSame = false;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Always creates an undo step, even when alpha is unchanged. EndRecord then only adds it
        /// to the manager when IsVaild reports a real change.
        /// </summary>
        void SetWordCloudAlpha(float alpha)
        {
            List<ItemWordCloud> currentWordCloud = GetEditWordCloud();
            if (currentWordCloud != null && currentWordCloud.Count > 0)
            {
                UndoRedoWordCloudModify undoRedo = StartRecord(currentWordCloud, true, false);
                for (int i = 0; i < currentWordCloud.Count; i++)
                {
                    currentWordCloud[i].ItemData.BGAlpha = alpha;
                    currentWordCloud[i].RefreshWordCloud();
                }
                EndRecord(currentWordCloud, undoRedo);
            }
        }

        /// <summary>
        /// Returns the FontName shared by every cloud. When the fonts differ, or there are no
        /// clouds, it falls back to Text3DSetting.FontName with isAllSame set to false.
        /// </summary>
        void GetWordCloudFont(List<ItemWordCloud> wordClouds, out bool isAllSame, out string fontName)
        {
            isAllSame = false;
            fontName = PriviZo.FlyingText3D.Text3DSetting.FontName;

            if (wordClouds != null && wordClouds.Count > 0)
            {
                for (int i = 0; i < wordClouds.Count; i++)
                {
                    if (i == 0)
                    {
                        fontName = wordClouds[i].ItemData.FontName;
                        isAllSame = true;
                    }
                    else if (fontName != wordClouds[i].ItemData.FontName)
                    {
                        fontName = PriviZo.FlyingText3D.Text3DSetting.FontName;
                        isAllSame = false;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reacts only when the toggle is switched on. The switch-off event that the group sends to
        /// the other toggle is ignored. Once a choice has been made, the group no longer allows
        /// both toggles to be off.
        /// </summary>
        void OnToggleRandomRepeat(bool value)
        {
            if (value)
            {
                ProfilerLog.StartRecord("3D词云图-随机重复文字");

                _toggleGroupRepeat.allowSwitchOff = false;
                // The statistic is only sent when SetWordCloudRepeat actually changed something.
                if (SetWordCloudRepeat(true))
                {
                    Dictionary<string, string> infoMap = new Dictionary<string, string>();
                    infoMap.Add("RepeatType", "随机重复");
                    StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_3DTextEditMenu_ChangeRepeatType], infoMap);
                }

                ProfilerLog.EndRecord();
            }
        }

        /// <summary>
        /// The mirror of OnToggleRandomRepeat: it sets Repeat to false for every selected cloud.
        /// </summary>
        void OnToggleDontRepeat(bool value)
        {
            if (value)
            {
                ProfilerLog.StartRecord("3D词云图-不重复文字");

                _toggleGroupRepeat.allowSwitchOff = false;
                if (SetWordCloudRepeat(false))
                {
                    Dictionary<string, string> infoMap = new Dictionary<string, string>();
                    infoMap.Add("RepeatType", "不重复");
                    StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_3DTextEditMenu_ChangeRepeatType], infoMap);
                }

                ProfilerLog.EndRecord();
            }
        }

        void OnEditText()
        {
            ShowEditTextPanel(true);

            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_3DTextEditMenu_EditText]);
        }

        /// <summary>
        /// A coroutine that opens the edit dialog after the current frame has finished rendering,
        /// so layout positions are settled when the button's corners are read.
        /// </summary>
        public System.Collections.IEnumerator WaitShowEditTextPanel(bool showAnimation = true)
        {
            yield return new WaitForEndOfFrame();
            ShowEditTextPanel(showAnimation);
        }

        /// <summary>
        /// Edits only the first selected cloud. Edits that were kept from an earlier cancel
        /// (TempWordCloudText) are preferred over the saved texts, and the dialog receives a clone,
        /// so the live list is untouched until Apply.
        /// </summary>
        void ShowEditTextPanel(bool showAnimation)
        {
            List<ItemWordCloud> wordCloudList = GetEditWordCloud();
            if (wordCloudList != null && wordCloudList.Count > 0)
            {
                Vector3[] corners = new Vector3[4];
                (_btnEditText.transform as RectTransform).GetWorldCorners(corners);
                Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[0]);
                screenPoint.y -= Screen.height + 2f;

                List<WordCloudText> wordCloudText;
                if (wordCloudList[0].TempWordCloudText != null)
                {
                    wordCloudText = wordCloudList[0].TempWordCloudText;
                }
                else
                {
                    wordCloudText = wordCloudList[0].ItemData.Texts;
                }

                DlgWordCloudEditText dlgEditText = UIManager.Instance.Open<DlgWordCloudEditText>();
                dlgEditText.SetData(wordCloudList[0], screenPoint, CloneText(wordCloudText), showAnimation);
                dlgEditText.onApplyText.AddListener(OnApplyEditText);
                dlgEditText.onNoApplyText.AddListener(OnNoApplyEditText);
            }
        }

        /// <summary>
        /// 点击确定按钮的监听
        /// </summary>
        /// <param name="wordCloud"></param>
        /// <param name="data"></param>
        void OnApplyEditText(ItemWordCloud wordCloud, List<WordCloudText> data)
        {
            if (data == null)
                return;

            ProfilerLog.StartRecord("3D词云图-应用编辑的文字");

            // Empty entries are removed in place. The index only advances when nothing was
            // removed, because RemoveAt shifts the next entry into slot i.
            for (int i = 0; i < data.Count;)
            {
                if (string.IsNullOrEmpty(data[i].text))
                {
                    data.RemoveAt(i);
                }
                else
                    i++;
            }

            List<ItemWordCloud> editWordCloud = GetEditWordCloud();
            if (editWordCloud != null && editWordCloud.Count > 0)
            {
                // If the cleaned texts equal the saved ones, the result is only kept as temporary
                // text, and no undo step or rebuild happens.
                if (CheckTextEqual(editWordCloud[0].ItemData.Texts, data))
                {
                    editWordCloud[0].TempWordCloudText = data;
                    return;
                }
                UndoRedoWordCloudModify undoRedo = StartRecord(editWordCloud, true, true);
                if (data.Count > 0)
                {
                    // A cloud that had no texts and still has the radius 10 gets a radius
                    // calculated for its new words. Clearing every text resets the radius to 10.
                    if (editWordCloud[0].ItemData.Texts.Count == 0 && editWordCloud[0].radius == 10f)
                    {
                        WordCloudUtility.CalcWordCloudRadius(editWordCloud[0]);
                    }
                }
                else
                {
                    editWordCloud[0].ItemData.Radius = 10f;
                }
                editWordCloud[0].ItemData.Texts = data;// 改变原始值
                editWordCloud[0].UpdateWordCloud();
                editWordCloud[0].TempWordCloudText = data; // 设置临时值
                EndRecord(editWordCloud, undoRedo);
            }
            ProfilerLog.EndRecord();
        }

        /// <summary>
        /// 点击取消按钮的监听
        /// </summary>
        /// <param name="wordCloud"></param>
        /// <param name="data"></param>
        void OnNoApplyEditText(ItemWordCloud wordCloud, List<WordCloudText> data)
        {
            if (data == null)
                return;

            // Uses the same empty-entry removal as Apply. The cleaned list is then kept as
            // temporary text, so reopening the dialog shows the cancelled edits.
            for (int i = 0; i < data.Count;)
            {
                if (string.IsNullOrEmpty(data[i].text))
                {
                    data.RemoveAt(i);
                }
                else
                    i++;
            }

            if (wordCloud != null)
            {
                wordCloud.TempWordCloudText = data;
            }
        }

        /// <summary>
        /// Compares the lists entry by entry, by text and size. Order matters, so the same words in
        /// a different order count as a change.
        /// </summary>
        bool CheckTextEqual(List<WordCloudText> a, List<WordCloudText> b)
        {
            if (a.Count != b.Count)
            {
                return false;
            }
            for (int i = 0; i < a.Count; i++)
            {
                if (a[i].text != b[i].text || a[i].size != b[i].size)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Casts the dropdown index directly to WordCloudPlayType, so the option order must match
        /// the enum's numeric values. Only the data is changed, and nothing is redrawn.
        /// </summary>
        void OnPlayModeChange(int index)
        {
            List<ItemWordCloud> editWordCloud = GetEditWordCloud();
            Dictionary<string, string> binfo;
            if (editWordCloud != null && editWordCloud.Count > 0)
            {
                WordCloudPlayType playType = (WordCloudPlayType)index;
                UndoRedoWordCloudModify undoRedo = StartRecord(editWordCloud, false, false);
                for (int i = 0; i < editWordCloud.Count; i++)
                {
                    editWordCloud[i].ItemData.PlayType = playType;
                }
                EndRecord(editWordCloud, undoRedo);
            }
            binfo = new Dictionary<string, string>();
            if (index == 1)
            {
                binfo.Add("PlayType", "点击时播放");
            }
            else
            {
                binfo.Add("PlayType", "自动播放");
            }
            DropdownTitleAdaption(_playSettingDropdown.captionText, _playSettingDropdown.options[_playSettingDropdown.value].text);
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_3DTextEditMenu_PlayMode], binfo);
        }

        /// <summary>
        /// Creates an undo operation and captures the clouds' state before the change. The two
        /// flags are passed through to UndoRedoWordCloudModify unchanged. Callers must pair this
        /// with EndRecord after modifying the items.
        /// </summary>
        UndoRedoWordCloudModify StartRecord(List<ItemWordCloud> wordClouds, bool isBehaviourChange, bool isTextChnage)
        {
            UndoRedoWordCloudModify undoRedo = new UndoRedoWordCloudModify();
            undoRedo.StartRecord(wordClouds, isBehaviourChange, isTextChnage);
            return undoRedo;
        }

        /// <summary>
        /// Captures the state after the change and adds the operation only if IsVaild reports a
        /// change. It then snapshots the current page and moves focus. RecordPreview runs last so
        /// that the next RestorePreview returns to this new committed state, not to the old one. A
        /// null undoRedo skips all of these steps.
        /// </summary>
        void EndRecord(List<ItemWordCloud> wordClouds, UndoRedoWordCloudModify undoRedo)
        {
            if (undoRedo != null)
            {
                undoRedo.EndRecord();
                if (undoRedo.IsVaild())
                {
                    UndoRedoManager.Instance.AddOperation(undoRedo);
                }
                OnSanpshot();
                SetFocus(wordClouds);
                RecordPreview();
            }
        }

        /// <summary>
        /// Holds the committed state for each cloud that hover previews roll back to. It is
        /// refreshed after each committed edit and before each preview.
        /// </summary>
        Dictionary<ItemWordCloud, PreviewRecordInfo> _previewRecord = new Dictionary<ItemWordCloud, PreviewRecordInfo>();
        void RecordPreview()
        {
            _previewRecord.Clear();
            List<ItemWordCloud> wordClouds = GetEditWordCloud();
            if (wordClouds != null && wordClouds.Count > 0)
            {
                for (int i = 0; i < wordClouds.Count; i++)
                {
                    _previewRecord[wordClouds[i]] = ParseRecordInfo(wordClouds[i]);
                }
            }
        }

        /// <summary>
        /// Writes each stored record back into its cloud's ItemData. Nothing is redrawn here, so
        /// callers that need visuals updated call RefreshWordCloud afterwards.
        /// </summary>
        void RestorePreview()
        {
            for (int i = 0; i < _previewRecord.Count; i++)
            {
                var item = _previewRecord.ElementAt(i);
                SetRecordInfoToWordCloud(item.Value, item.Key);
            }
        }

        /// <summary>
        /// A copy of the ItemData fields that previews can change. Texts are not included.
        /// </summary>
        class PreviewRecordInfo
        {
            public float alpha;
            public WordCloudColorType colorType;
            public WordCloudPlayType playType;
            public bool repeat;
            public WordCloudType wordCloudType;
            public string fontName;
        };

        PreviewRecordInfo ParseRecordInfo(ItemWordCloud itemWordCloud)
        {
            return new PreviewRecordInfo()
            {
                alpha = itemWordCloud.ItemData.BGAlpha,
                colorType = itemWordCloud.ItemData.ColorType,
                playType = itemWordCloud.ItemData.PlayType,
                repeat = itemWordCloud.ItemData.Repeat,
                wordCloudType = itemWordCloud.ItemData.Type,
                fontName = itemWordCloud.ItemData.FontName
            };
        }

        void SetRecordInfoToWordCloud(PreviewRecordInfo info, ItemWordCloud itemWordCloud)
        {
            itemWordCloud.ItemData.BGAlpha = info.alpha;
            itemWordCloud.ItemData.ColorType = info.colorType;
            itemWordCloud.ItemData.PlayType = info.playType;
            itemWordCloud.ItemData.Repeat = info.repeat;
            itemWordCloud.ItemData.Type = info.wordCloudType;
            itemWordCloud.ItemData.FontName = info.fontName;
        }

        /// <summary>
        /// The list argument is not used. Focus always goes to AppManager.Instance.
        /// </summary>
        void SetFocus(List<ItemWordCloud> wordClouds)
        {
            FocusControl.Instance.SetFocus(AppManager.Instance);
        }

        void OnSanpshot()
        {
            SylaTec.SnapshotHelper.SnapshotPage(GalroRo.FileManager.Instance.CurrentFile.CurrentPage);
        }

        /// <summary>
        /// Returns the Repeat flag shared by every cloud. When the flags differ, or the list is
        /// empty, it returns false for both isAllSame and isRepeat.
        /// </summary>
        void WordCloudIsRepeat(List<ItemWordCloud> wordClouds, out bool isAllSame, out bool isRepeat)
        {
            isAllSame = false;
            isRepeat = false;
            if (wordClouds != null && wordClouds.Count > 0)
            {
                for (int i = 0; i < wordClouds.Count; i++)
                {
                    if (i == 0)
                    {
                        isRepeat = wordClouds[i].ItemData.Repeat;
                        isAllSame = true;
                    }
                    else if (isRepeat != wordClouds[i].ItemData.Repeat)
                    {
                        isRepeat = false;
                        isAllSame = false;
                        break;
                    }
                }
            }
        }

        bool SetWordCloudRepeat(bool repeat)
        {
            List<ItemWordCloud> wordClouds = GetEditWordCloud();
            if (wordClouds != null && wordClouds.Count > 0)
            {
                bool isAllSame;
                bool isRepeat;
                WordCloudIsRepeat(wordClouds, out isAllSame, out isRepeat);
                // Skips the change only when every cloud already has the requested flag. A mixed
                // selection is always written. The caller uses the return value to decide whether
                // to send statistics.
                bool canSet = !isAllSame || isRepeat != repeat;
                if (canSet)
                {
                    UndoRedoWordCloudModify undoRedo = StartRecord(wordClouds, false, true);
                    for (int i = 0; i < wordClouds.Count; i++)
                    {
                        wordClouds[i].ItemData.Repeat = repeat;
                        wordClouds[i].UpdateWordCloud();
                    }
                    EndRecord(wordClouds, undoRedo);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null when nothing is selected, and a possibly empty list when the selection
        /// contains no word clouds. For this reason every caller checks both null and Count.
        /// </summary>
        List<ItemWordCloud> GetEditWordCloud()
        {
            List<BaseInstance> items = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            if (items != null && items.Count > 0)
            {
                List<ItemWordCloud> wordClouds = new List<ItemWordCloud>();
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i] is ItemWordCloud)
                    {
                        wordClouds.Add(items[i] as ItemWordCloud);
                    }
                }
                return wordClouds;
            }
            return null;
        }

        /// <summary>
        /// Play and Pause share one slot, and exactly one of them is active.
        /// </summary>
        void SetPreviewPlayState(bool canPlay)
        {
            _btnPlay.gameObject.SetActive(canPlay);
            _btnPause.gameObject.SetActive(!canPlay);
        }

        /// <summary>
        /// Makes a deep copy by cloning each entry, so changes in the dialog do not reach the
        /// item's lists. A null input gives null.
        /// </summary>
        public static List<WordCloudText> CloneText(List<WordCloudText> text)
        {
            List<WordCloudText> res = null;
            if (text != null)
            {
                res = new List<WordCloudText>(text.Count);
                for (int i = 0; i < text.Count; i++)
                {
                    res.Add(text[i].Clone() as WordCloudText);
                }
            }
            return res;
        }

        /// <summary>
        /// The item argument is not checked, so a play or stop of any word cloud switches this
        /// bar's Play and Pause buttons.
        /// </summary>
        void OnWordCloudPlayStateChange(ItemWordCloud item, PlayEventType playType)
        {
            if (playType == PlayEventType.Stop)
            {
                SetPreviewPlayState(true);
            }
            else if (playType == PlayEventType.Play)
            {
                SetPreviewPlayState(false);
            }
        }

        /// <summary>
        /// Shortens the caption until it fits its rect together with a trailing "...". Each pass
        /// keeps about width / (textWidth + dotsWidth) of the characters, minus one. For example,
        /// with a 100-pixel rect, a 150-pixel text of 20 characters and 10-pixel dots, it keeps 11
        /// characters and checks again. The dots are only appended if at least one cut was made.
        /// </summary>
        void DropdownTitleAdaption(Text captionText, string value)
        {
            if (captionText != null)
            {
                try
                {
                    bool pointsSuccess = true;
                    captionText.text = value;
                    TextGenerationSettings s = captionText.GetGenerationSettings(Vector2.zero);
                    TextGenerator w = new TextGenerator();
                    float pointsWidth = w.GetPreferredWidth("...", s);
                    while (captionText.preferredWidth + pointsWidth > captionText.rectTransform.rect.width)
                    {
                        captionText.text = captionText.text.Remove((int)(captionText.rectTransform.rect.width / (captionText.preferredWidth + pointsWidth) * captionText.text.Length - 1));
                        pointsSuccess = false;
                    }
                    if (!pointsSuccess)
                    {
                        captionText.text += "...";
                    }
                }
                catch (System.Exception ex)
                {
                    // Layout errors, such as a Remove index going out of range on a very narrow
                    // rect, are logged instead of being thrown into the UI event.
                    UnityEngine.Debug.LogError(ex);
                }
            }
        }

    }
}
