/*
 * Drives the text formatting toolbar: it finds its dropdowns, input fields and buttons by child
 * name, shows the rich text shared by the current text selection in them, and turns user actions
 * into rich-text edits. Each edit resolves TextSelection from the Autofac container and collects
 * the edited ItemText lists. It may open an UndoRedoItemTextModify record, applies the change, and
 * ends in OnEndChangeTextProperty, which updates borders, registers undo and refreshes the panel.
 * Dropdown previews save a TextPreviewHelper snapshot, apply without undo and restore it on
 * cancel. While a preview runs, _isPreview keeps RefreshPanel from overwriting the controls.
 */
using Autofac;
using ND3DPPTCommon;
using GalroRo;
using EltaTix.UndoRedoOperations;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.Statistic;
using PriviZo.UndoRedo;
using PriviZo.Form.Events;
using PriviZo.Form.Drag;
using EltaTix.CursorSystem;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SylaTec;
using SylaTec.LO;
using CursorManager = EltaTix.CursorSystem.CursorManager;

namespace EltaTix
{
    /// <summary>
    /// 文本菜单栏
    /// </summary>
    /// <Description>编辑区菜单栏子类-UI控制</Description>
    internal sealed class TextMenuBar : MenuBarBase
    {
        /// <summary>
        /// 文字相关操作开始的回调，方便调用者调整层级
        /// </summary>
        public UnityEngine.Events.UnityAction StartOperation;

        /// <summary>
        /// 文字相关操作开始的回调，方便调用者调整层级
        /// </summary>
        public UnityEngine.Events.UnityAction EndOperation;

        /// <summary>
        /// 下拉框-字体
        /// </summary>
        TextInputDropDown _dropdownFontType = null;

        /// <summary>
        /// 输入框-字体
        /// </summary>
        InputField _inputFontType = null;

        /// <summary>
        /// 下拉框-字号
        /// </summary>
        TextInputDropDown _dropdownFontSize = null;

        /// <summary>
        /// 输入框-字号
        /// </summary>
        InputField _inputFontSize = null;

        /// <summary>
        /// 下拉框-文字方向
        /// </summary>
        TextDropdown _dropdownTextDirection = null;

        /// <summary>
        /// 下拉框-字符间距
        /// </summary>
        TextDropdown _dropdownKerning = null;

        /// <summary>
        /// 下拉框-字母大小写
        /// </summary>
        TextDropdown _dropdownChangeCase = null;

        /// <summary>
        /// 按钮-增加字号
        /// </summary>
        Button _btnIncreaseFontSize = null;

        /// <summary>
        /// 按钮-减少字号
        /// </summary>
        Button _btnDecreaseFontSize = null;

        /// <summary>
        /// 按钮-加粗
        /// </summary>
        Button _btnBold = null;

        /// <summary>
        /// 按钮-倾斜
        /// </summary>
        Button _btnItalic = null;

        /// <summary>
        /// 按钮-阴影
        /// </summary>
        Button _btnShadow = null;

        /// <summary>
        /// 按钮-下划线
        /// </summary>
        Button _btnUnderline = null;

        /// <summary>
        /// 按钮-中划线
        /// </summary>
        Button _btnStrike = null;

        /// <summary>
        /// 按钮-清除格式
        /// </summary>
        Button _btnClearStyle = null;

        /// <summary>
        /// 按钮-字体颜色
        /// </summary>
        Button _btnFonColor = null;

        /// <summary>
        /// 按钮-选择字体颜色
        /// </summary>
        Button _btnArrowFontColor = null;

        /// <summary>
        /// 图片-字体颜色
        /// </summary>
        Image _imgFontColor = null;

        /// <summary>
        /// 选中的文本的颜色的记录
        /// </summary>
        static Color32 _curColor = new Color32(0, 0, 0, 255);

        /// <summary>
        /// 支持的字体选项
        /// </summary>
        List<string> _fontStyleOptions = new List<string>();

        /// <summary>
        /// 支持的字号选项
        /// </summary>
        List<string> _fontSizeOptions = new List<string>();

        /// <summary>
        /// 预输入的文本
        /// </summary>
        string _preInputText = string.Empty;

        /// <summary>
        /// 是否正在输入
        /// </summary>
        static bool _isInputing = false;

        /// <summary>
        /// 是否按下颜色按钮
        /// </summary>
        bool _isMouseDownColor = false;

        /// <summary>
        /// 正在预览中
        /// </summary>
        bool _isPreview = false;

        /// <summary>
        /// 临时记录的预览消息
        /// </summary>
        List<TextPreviewHelper.RecordInfo> _tempRecordInfo = null;

        /// <summary>
        /// 是否正在输入中
        /// </summary>
        public static bool IsInputing
        {
            // The backing field is static, so every instance reports the same flag. Pointer down
            // in either the font or the size input sets it, and WaitDisableInputing clears it at
            // the end of the frame in which a commit ran.
            get
            {
                return _isInputing;
            }
        }

        /// <summary>
        /// 是否正在打开下拉菜单
        /// </summary>
        bool _isDropdownOpening = false;

        #region Method -- override

        /// <summary>
        /// 组件初始化
        /// </summary>
        protected override void OnInitialise()
        {
            // Base initialisation runs first. The rest looks up controls by child path under this
            // transform, and each lookup may return null, so the bindings below are guarded per
            // control.
            base.OnInitialise();

            var root = transform;

            //初始化字体选择下拉框
            _dropdownFontType = root.FindDeepChildComponent<TextInputDropDown>("UITextFontStyle");

            // The font dropdown uses OS fonts and forwards value, preview, cancel-preview and list
            // show, before-open and hide events to the handlers further down, which together make
            // the preview-then-commit flow.
            if (_dropdownFontType != null)
            {
                _dropdownFontType.UseOSFont = true;
                _dropdownFontType.onValueChanged.AddListener(OnTextFontStyleDropdownValueChange);
                _dropdownFontType.onPreview.AddListener(OnTextFontStyleDropdownPreview);
                _dropdownFontType.onCancelPreview.AddListener(OnCancelTextFontStyleDropdownPreview);
                _dropdownFontType.OnShowDropDownList += OnTextFontStyleDropdownListShow;
                _dropdownFontType.OnPrevOpenList += OnTextFontStylePrevOpenList;
                _dropdownFontType.OnHideDropDownList += OnTextFontStyleDropdownListHide;
            }

            //初始化字体选择输入框
            _inputFontType = root.FindDeepChildComponent<InputField>("UITextFontStyle/InputField");

            // The font input autocompletes while typing (value change), applies or rejects the
            // name on end edit, and sets the caret cursor and the static input flag on pointer
            // events.
            if (_inputFontType != null)
            {
                _inputFontType.onValueChanged.AddListener(OnInputFieldFontStyleValueChange);
                _inputFontType.onEndEdit.AddListener(OnInputFieldFontStyleCommit);
                PointerEnterEventListener.Get(_inputFontType.gameObject).AddListener(OnPointerEnterTextFontTypeInput);
                PointerDownEventListener.Get(_inputFontType.gameObject).AddListener(OnPointerDownTextFontTypeInput);
                PointerExitEventListener.Get(_inputFontType.gameObject).AddListener(OnPointerExitTextFontTypeInput);
            }

            //初始化下拉框数据
            if (_dropdownFontType != null)
            {
                // The rows are rebuilt from FlyingText.FontInfo, so the dropdown rows and
                // _fontStyleOptions get the same keys in the same order; _fontStyleOptions is the
                // list that typed names are matched and checked against.
                _dropdownFontType.ClearOptions();

                if (FlyingText.FontInfo != null)
                {
                    foreach (var pair in FlyingText.FontInfo)
                    {
                        _fontStyleOptions?.Add(pair.Key);

                        _dropdownFontType.AddOptions(new List<Dropdown.OptionData>()
                    {
                        new Dropdown.OptionData(pair.Key)
                    });
                    }
                }

                // Shows the default font name; DealTextEffect overwrites this text on each later
                // refresh.
                _inputFontType.text = Text3DSetting.FontName;
            }

            // Autocomplete compares each new value's length with this text to tell typing from
            // deleting. It starts empty, so the first typed character counts as growth.
            _preInputText = string.Empty;

            //初始化字体大小选择下拉框
            _dropdownFontSize = root.FindDeepChildComponent<TextInputDropDown>("UITextFontSize");
            if (_dropdownFontSize != null)
            {
                // The size dropdown lists plain numbers, so OS font rendering is off for it.
                _dropdownFontSize.UseOSFont = false;
                _dropdownFontSize.onValueChanged.AddListener(OnTextFontSizeDropdownValueChange);
                _dropdownFontSize.EnableSaveRecentFontStyle = false;        //读取时不记录
                _dropdownFontSize.onPreview.AddListener(OnTextFontSizeDropdownPreview);
                _dropdownFontSize.onCancelPreview.AddListener(OnCancelTextFontSizeDropdownPreview);
                _dropdownFontSize.OnShowDropDownList += OnTextFontSizeDropdownListShow;
                _dropdownFontSize.OnPrevOpenList += OnFontSizePrevOpenList;
                _dropdownFontSize.OnHideDropDownList += OnTextFontSizeDropdownListHide;
                // Clicking the size dropdown goes through OnFontSizeDropdownOpen, which raises
                // StartOperation and also sets _isDropdownOpening.
                PointerClickEventListener.Get(_dropdownFontSize.gameObject).AddListener(OnFontSizeDropdownOpen);
            }

            //初始化字体大小选择输入框
            _inputFontSize = root.FindDeepChildComponent<InputField>("UITextFontSize/InputField");
            if (_inputFontSize != null)
            {
                // Two end-edit listeners run in registration order. OnInputFieldFontSizeCommit
                // checks and applies the size, then OnInputFieldFontSizeValueEnd logs the raw
                // text, including rejected input.
                _inputFontSize.onEndEdit.AddListener(OnInputFieldFontSizeCommit);
                _inputFontSize.onValueChanged.AddListener(OnInputFieldFontSizeValueChange);
                _inputFontSize.onEndEdit.AddListener(OnInputFieldFontSizeValueEnd);
                PointerEnterEventListener.Get(_inputFontSize.gameObject).AddListener(OnPointerEnterTextFontSizeInput);
                PointerDownEventListener.Get(_inputFontSize.gameObject).AddListener(OnPointerDownTextFontSizeInput);
                PointerExitEventListener.Get(_inputFontSize.gameObject).AddListener(OnPointerExitTextFontSizeInput);
            }

            if (_dropdownFontSize != null)
            {
                _dropdownFontSize.ClearOptions();

                // Enum.GetValues returns the values in ascending order, and each one becomes a row
                // labelled by its description. OnTextFontSizeDropdownValueChange casts the row
                // index straight back to FontSizeEnum, so rows and values line up only while the
                // enum's values run 0, 1, 2 and so on without gaps.
                foreach (FontSizeEnum font in Enum.GetValues(typeof(FontSizeEnum)))
                {
                    _fontSizeOptions?.Add(EnumUtility.GetDescription(font));
                    _dropdownFontSize.options.Add(new Dropdown.OptionData(EnumUtility.GetDescription(font)));
                }
            }

            //增大字号按钮
            _btnIncreaseFontSize = BindButton("BtnIncreaseFontSize", OnIncreaseFontSize);

            //减少字号按钮
            _btnDecreaseFontSize = BindButton("BtnDecreaseFontSize", OnDecreaseFontSize);

            //文字方向下拉框
            BindTextDropDown(ref _dropdownTextDirection, "DropdownFontDirection", OnFontDirectionValueChanged, OnFontDirectionValueChanged);

            // Direction binds the same handler for a new choice and for re-picking the shown row,
            // so choosing the current direction again still runs the change with its undo record.
            // Rows are added Horizontal then Vertical, and RefreshPanel picks a row with
            // (int)TextDirection, so this order has to match the enum's values.
            if (_dropdownTextDirection != null)
            {
                _dropdownTextDirection.onCreatePanel.AddListener(OnCreateFontDirectionPanel);
                _dropdownTextDirection.onPreview.AddListener(OnPreviewFontDirection);
                _dropdownTextDirection.onCancelPreview.AddListener(OnCancelPreviewFontDirection);
                _dropdownTextDirection.ClearOptions();
                _dropdownTextDirection.options.Add(new Dropdown.OptionData(MultiLanguageDef.HorizontalLayout));
                _dropdownTextDirection.options.Add(new Dropdown.OptionData(MultiLanguageDef.VerticalLayout));
            }

            //字符间距下拉框
            BindTextDropDown(ref _dropdownKerning, "DropdownKerning", OnKerningValueChanged, null);

            // Kerning passes no same-value handler, so re-picking the shown row does nothing. The
            // five rows must stay in CharacterSpacingType order, because both
            // OnKerningValueChanged and DealTextEffect convert between row index and that enum by
            // casting.
            if (_dropdownKerning != null)
            {
                _dropdownKerning.onPreview.AddListener(OnPreviewKerning);
                _dropdownKerning.onCancelPreview.AddListener(OnCancelPreviewKerning);
                _dropdownKerning.ClearOptions();
                _dropdownKerning.options.Add(new Dropdown.OptionData(MultiLanguageDef.CHARACTER_VERYTIGHT));
                _dropdownKerning.options.Add(new Dropdown.OptionData(MultiLanguageDef.CHARACTER_CLOSETOGHTER));
                _dropdownKerning.options.Add(new Dropdown.OptionData(MultiLanguageDef.CHARACTER_RULE));
                _dropdownKerning.options.Add(new Dropdown.OptionData(MultiLanguageDef.CHARACTER_SPARSE));
                _dropdownKerning.options.Add(new Dropdown.OptionData(MultiLanguageDef.CHARACTER_VERYLOOSE));
            }

            //英文大小写转换下拉框
            BindTextDropDown(ref _dropdownChangeCase, "DropdownChangeCase", OnChangeCaseValueChanged, OnChangeCaseValueChanged);

            // Case conversion works as an action rather than a state: DealTextEffect resets the
            // row to -1 on every refresh, and the same handler is bound for unchanged values, so
            // any row can be applied again and again. Row order must match RichTextChangeCaseType,
            // which the handler casts to.
            if (_dropdownChangeCase != null)
            {
                _dropdownChangeCase.onPreview.AddListener(OnPreviewChangeCase);
                _dropdownChangeCase.onCancelPreview.AddListener(OnCancelPreviewChangeCase);
                _dropdownChangeCase.ClearOptions();
                _dropdownChangeCase.options.Add(new Dropdown.OptionData(MultiLanguageDef.UpperFirstLetter));
                _dropdownChangeCase.options.Add(new Dropdown.OptionData(MultiLanguageDef.LowerAllLetter));
                _dropdownChangeCase.options.Add(new Dropdown.OptionData(MultiLanguageDef.UpperAllLetter));
                _dropdownChangeCase.options.Add(new Dropdown.OptionData(MultiLanguageDef.UpperFirstLetterPerWord));
                _dropdownChangeCase.options.Add(new Dropdown.OptionData(MultiLanguageDef.UpperLowerConvert));
            }

            //加粗
            _btnBold = BindButton("BtnBold", OnBtnBold);

            //斜体
            _btnItalic = BindButton("BtnItalic", OnBtnItalic);

            //下划线
            _btnUnderline = BindButton("BtnUnderline", OnBtnUnderline);

            //中划线
            _btnStrike = BindButton("BtnStrike", OnBtnStrike);

            //阴影
            _btnShadow = BindButton("BtnShadow", OnBtnShadow);

            //清除格式
            _btnClearStyle = BindButton("BtnClearStyle", OnBtnClearStyle);

            //设置颜色
            _btnFonColor = BindButton("SelectColor", OnClickSetFontColor);
            // The arrow opens the color dialog, while the main color button re-applies the
            // remembered color. The arrow's pointer down and up listeners drive _isMouseDownColor,
            // so pressing the arrow while the dialog is already open does not open it a second
            // time.
            _btnArrowFontColor = BindButton("SelectColor/arrow", OnFontSetFontColor);
            if(_btnArrowFontColor != null)
            {
                PointerDownEventListener.Get(_btnArrowFontColor.gameObject).AddListener(OnMouseDownColor);
                PointerUpEventListener.Get(_btnArrowFontColor.gameObject).AddListener(OnMouseUpColor);
            }
            
            // Swatch whose color DealTextEffect sets from the static _curColor on each refresh.
            _imgFontColor = root.FindDeepChildComponent<Image>("SelectColor/Image");
        }

        /// <summary>
        /// Sets the enabled.
        /// </summary>
        protected override void OnEnable()
        {
            // Listeners are added here and removed in OnDisable with the same delegates, so the
            // panel only reacts to editor events while enabled. RefreshPanel then syncs the
            // controls with the current selection straight away.
            base.OnEnable();

            Text3DInputUtility.Instance.AddEnterEditListener(OnEnterEditText);
            Text3DInputUtility.Instance.AddEditEndListener(OnEndEditText);
            Text3DInputUtility.Instance.AddCaretPositionChangeListener(OnTextCaretPositionChange);
            Text3DInputUtility.Instance.AddSelectChangeListener(OnTextSelectChange);
            Text3DInputUtility.Instance.AddValueChangeListener(On3DTextValueChanged);
            FormEventManager.Instance.AddSelectCellChangeListener(OnFormSelectCellChange);

            RefreshPanel();

            // Formatting changed by shortcut keys and note text edits does not go through the
            // toolbar, so these events refresh it afterwards.
            Text3DUtility.onShortcutKeyTextChange += OnShortcutKeyTextChange;
            NoteModel.OnNoteTextChange += OnShortcutKeyNoteChange;
            NoteNarrowModel.OnNoteTextChange += OnShortcutKeyNoteChange;
        }

        /// <summary>
        /// Sets the disabled.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();

            // Each removal mirrors an addition in OnEnable. A handler added there but not removed
            // here would still be invoked on a disabled panel.
            Text3DInputUtility.Instance.RemoveEnterEditListener(OnEnterEditText);
            Text3DInputUtility.Instance.RemoveEditEndListener(OnEndEditText);
            Text3DInputUtility.Instance.RemoveCaretPositionChangeListener(OnTextCaretPositionChange);
            Text3DInputUtility.Instance.RemoveSelectChangeListener(OnTextSelectChange);
            Text3DInputUtility.Instance.RemoveValueChangeListener(On3DTextValueChanged);
            FormEventManager.Instance.RemoverSelectCellChangeListener(OnFormSelectCellChange);

            Text3DUtility.onShortcutKeyTextChange -= OnShortcutKeyTextChange;
            NoteModel.OnNoteTextChange -= OnShortcutKeyNoteChange;
            NoteNarrowModel.OnNoteTextChange -= OnShortcutKeyNoteChange;
        }

        private void OnShortcutKeyTextChange()
        {
            // Formatting changed by a shortcut key is read back into the controls.
            RefreshPanel();
        }

        private void OnShortcutKeyNoteChange()
        {
            // When the note panel is shown and in note editing, a preview flag left set is
            // cleared, so the RefreshPanel call below is not skipped.
            if (NoteModel.NotePanel.Root != null && NoteModel.NotePanel.Root.gameObject.activeSelf)
            {
                if (NoteModel.NotePanel.IsEnterNote)
                {
                    _isPreview = false;
                }
            }

            // Same rule for the narrow note panel.
            if (NoteNarrowModel.NoteNarrowPanel.Root != null && NoteNarrowModel.NoteNarrowPanel.Root.gameObject.activeSelf)
            {
                if (NoteNarrowModel.NoteNarrowPanel.IsEnterNoteNarrow)
                {
                    _isPreview = false;
                }
            }

            RefreshPanel();
        }

        /// <summary>
        /// 初始化文字相关的下拉框
        /// </summary>
        /// <param name="dropDown">下拉框</param>
        /// <param name="dropDownName">下拉框名字</param>
        /// <param name="chooseValueAction">选择值改变时的回调 </param>
        /// <param name="noneValueAction">值不改变时的回调（因为传递值是相同的而没有触发上一个改变的回调）</param>
        private void BindTextDropDown(ref TextDropdown dropDown, string dropDownName, UnityAction<int> chooseValueAction, UnityAction<int> noneValueAction)
        {
            // Looks the dropdown up by child name and writes it back through ref, so the caller's
            // field stays null and no listener is bound when the child is missing.
            dropDown = transform.FindDeepChildComponent<TextDropdown>(dropDownName);

            if (dropDown != null)
            {
                if (chooseValueAction != null)
                {
                    dropDown.AddChooseValueListener(chooseValueAction);
                }

                // The second listener fires when the user picks the row already shown, which
                // raises no value change on its own; passing null skips it.
                if (noneValueAction != null)
                {
                    dropDown.AddNonValueChangedListener(noneValueAction);
                }

                // A click on any of these dropdowns raises StartOperation through OnOpenDropdown.
                PointerClickEventListener.Get(dropDown.gameObject).AddListener(OnOpenDropdown);
            }
        }

        IEnumerator DelayRefreshPanel()
        {
            // Waits until the end of the frame, so the refresh runs after the rest of this frame's
            // work has handled the end of editing.
            yield return new WaitForEndOfFrame();
            RefreshPanel();
        }

        protected override void RefreshPanel()
        {
            // base.RefreshPanel runs even during a preview; only this class's sync is skipped.
            base.RefreshPanel();

            // While a preview is applied, the text already shows the previewed value, and text
            // events call back into RefreshPanel. Returning here keeps the dropdowns and inputs
            // from being reset in the middle of a preview.
            if (_isPreview)
            {
                return;
            }

            // The container maps each selected BaseInstance to its editable ItemText list. It is
            // collected again on every refresh rather than cached.
            var container = DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText();

            // With nothing selected, defaults are loaded into the controls and then every control
            // is disabled. InteractableAll(false) also blanks both inputs, so the default font and
            // size written by DealTextEffect are not left visible.
            if (container.Count == 0)
            {
                DealTextEffect(null);
                InteractableAll(false);
            }
            else
            {
                // Only rich tags common to all the selected text are shown, and each control is
                // enabled only if Text3DUtility lists its feature for this selection.
                DealTextEffect(Text3DUtility.GetMultiItemTextSameRichTag(container));
                InteractableAll(Text3DUtility.GetMenuBarSupportFunc(container));

                // The direction shown is that of the first non-null ItemText; later items are only
                // compared with it.
                var hasSame = false;
                var textDirection = TextDirection.Horizontal;

                foreach (var pair in container)
                {
                    for (var i = 0; i < pair.Value.Count; i++)
                    {
                        if (pair.Value[i] == null)
                        {
                            continue;
                        }

                        if (!hasSame)
                        {
                            hasSame = true;
                            textDirection = pair.Value[i].TextDirection;
                        }
                        else if (textDirection != pair.Value[i].TextDirection)
                        {
                            break;
                        }
                    }
                }

                if (_dropdownTextDirection != null)
                {
                    // The dropdown's own change listener is detached while the value is set, so
                    // the sync does not apply the direction to the text again or open an undo
                    // record.
                    _dropdownTextDirection.RemoveValueChangeListener();
                    _dropdownTextDirection.value = (int)textDirection;
                    _dropdownTextDirection.AddValueChangeListener();
                }
            }
        }

        /// <summary>
        /// 处理富文本效果
        /// </summary>
        /// <param name="richTagList">列表</param>
        private void DealTextEffect(List<RichTagInfo> richTagList)
        {
            // 初始选中状态记录
            var hasSize = false;
            // hasSize and hasFont record whether the shared tag list fixes a single size or font;
            // when one stays false its control is cleared instead of showing a value. For example,
            // a shared list holding Bold and FontType but no Size ends with hasFont true and
            // hasSize false, so the size box goes blank.
            var hasFont = false;

            //默认置空
            CurrentTextSetting.Bold = false;
            CurrentTextSetting.Italic = false;
            CurrentTextSetting.Underline = false;
            CurrentTextSetting.Strike = false;
            CurrentTextSetting.Shadow = false;
            CurrentTextSetting.Sup = false;
            CurrentTextSetting.Sub = false;
            // The font name starts at the default and WordArtType at None. CharacterSpacing and
            // FontDepth are not reset here, so they keep the values from the previous refresh
            // unless a Kerning or Depth tag overwrites them.
            CurrentTextSetting.FontFamilyName = Text3DSetting.FontName;
            CurrentTextSetting.WordArtType = WordArtType.None;

            if (richTagList != null)
            {
                var outlineColor = (Color32)Text3DSetting.OutlineColor;

                for (var i = 0; i < richTagList.Count; i++)
                {
                    var info = richTagList[i];

                    switch (info.tagType)
                    {
                        // An OutlineColor tag leaves the settings unchanged here;
                        // GetSelectTextColor reads it when the color dialog opens.
                        case RichTextTagType.OutlineColor:
                            break;
                        case RichTextTagType.Size:
                            float f;
                            // Size, kerning and depth tags hold numeric strings, and a value that
                            // fails to parse is ignored. For Size that leaves hasSize false, so
                            // the size control ends up blank.
                            if (float.TryParse(info.tagValue, out f))
                            {
                                CurrentTextSetting.Size = f;
                                hasSize = true;
                            }

                            break;
                        case RichTextTagType.FontType:
                            hasFont = true;
                            // Stored font names are converted to the current-language display
                            // name, which is the form the dropdown and input compare against.
                            CurrentTextSetting.FontFamilyName = FlyingText.ConvertToCurrentLanaguageFontName(info.tagValue);
                            break;
                        case RichTextTagType.Bold:
                            CurrentTextSetting.Bold = true;
                            break;
                        case RichTextTagType.Italic:
                            CurrentTextSetting.Italic = true;
                            break;
                        case RichTextTagType.Underline:
                            CurrentTextSetting.Underline = true;
                            break;
                        case RichTextTagType.Strike:
                            CurrentTextSetting.Strike = true;
                            break;
                        case RichTextTagType.Kerning:
                            float kerningValue;
                            if (float.TryParse(info.tagValue, out kerningValue))
                            {
                                CurrentTextSetting.CharacterSpacing = kerningValue;
                            }
                            break;
                        case RichTextTagType.Shadow:
                            CurrentTextSetting.Shadow = true;
                            break;
                        case RichTextTagType.Sup:
                            CurrentTextSetting.Sup = true;
                            break;
                        case RichTextTagType.Sub:
                            CurrentTextSetting.Sub = true;
                            break;
                        case RichTextTagType.Depth:
                            float layoutOffset;
                            if (float.TryParse(info.tagValue, out layoutOffset))
                            {
                                CurrentTextSetting.FontDepth = layoutOffset;
                            }
                            break;
                        case RichTextTagType.WordArtType:
                            int wordArtType;
                            // The word-art tag holds an integer string that is cast to
                            // WordArtType.
                            if (int.TryParse(info.tagValue, out wordArtType))
                            {
                                CurrentTextSetting.WordArtType = (WordArtType)wordArtType;
                            }
                            break;
                    }
                }
            }
            else/* 没有整个层相同的富文本 */
            {
                // Without a shared tag list (also the case when nothing is selected), the defaults
                // from Text3DSetting are shown rather than blank controls.
                hasFont = true;
                CurrentTextSetting.FontFamilyName = Text3DSetting.FontName;
                hasSize = true;
                CurrentTextSetting.Size = Text3DSetting.FontSize;
            }

            // 加粗 倾斜 下划线 中划线 阴影 状态
            SelectButton(_btnBold, CurrentTextSetting.Bold);
            SelectButton(_btnItalic, CurrentTextSetting.Italic);
            SelectButton(_btnUnderline, CurrentTextSetting.Underline);
            SelectButton(_btnStrike, CurrentTextSetting.Strike);
            SelectButton(_btnShadow, CurrentTextSetting.Shadow);

            //字体颜色状态
            if (_imgFontColor != null)
            {
                // The swatch shows the static _curColor, the last color committed through the
                // color dialog, not a color read from the selection.
                _imgFontColor.color = _curColor;
            }

            //字体大小状态
            _dropdownFontSize.onValueChanged.RemoveListener(OnTextFontSizeDropdownValueChange);
            // All size-control listeners are detached while RealValue and text are set, so showing
            // the selection's size neither applies it to the text again nor runs the input's row
            // highlighting.
            _dropdownFontSize.RemoveValueChangeListener();
            _inputFontSize.onValueChanged.RemoveListener(OnInputFieldFontSizeValueChange);

            if (hasSize)
            {
                // The row is found by matching the size's string form against FontSizeEnum
                // descriptions; for example, 12f gives "12", which selects the row labelled 12.
                _dropdownFontSize.RealValue = EnumUtility.GetIndexByDescription<FontSizeEnum>(CurrentTextSetting.Size.ToString());
                _inputFontSize.text = CurrentTextSetting.Size.ToString();
            }
            else
            {
                // -1 leaves no row selected and Size is zeroed, so a later commit of any size from
                // 1 to 1200 compares as different and is applied.
                _dropdownFontSize.RealValue = -1;
                CurrentTextSetting.Size = 0f;
                _inputFontSize.text = string.Empty;
            }

            _dropdownFontSize.onValueChanged.AddListener(OnTextFontSizeDropdownValueChange);
            _dropdownFontSize.AddValueChangeListener();
            _inputFontSize.onValueChanged.AddListener(OnInputFieldFontSizeValueChange);

            //字体类型状态
            _dropdownFontType.onValueChanged.RemoveListener(OnTextFontStyleDropdownValueChange);
            // Same detach, set and reattach pattern for the font controls.
            _dropdownFontType.RemoveValueChangeListener();
            _inputFontType.onValueChanged.RemoveListener(OnInputFieldFontStyleValueChange);

            if (hasFont)
            {
                _dropdownFontType.EnableSaveRecentFontStyle = false;        //读取时不记录

                // GetFont with the current-language name yields the row through indexInList; a
                // name it cannot find gives -1 and no row.
                var fontInfo = FlyingText.GetFont(CurrentTextSetting.FontFamilyName, true);
                _dropdownFontType.RealValue = fontInfo == null ? -1 : fontInfo.indexInList;

                _dropdownFontType.EnableSaveRecentFontStyle = true;
                _inputFontType.text = CurrentTextSetting.FontFamilyName;
            }
            else
            {
                // Recent-choice saving is off while RealValue is set and back on afterwards, so
                // syncing never adds to the recent-font list. The name is cleared so any typed
                // font counts as a change on commit.
                _dropdownFontType.EnableSaveRecentFontStyle = false;
                _dropdownFontType.RealValue = -1;
                CurrentTextSetting.FontFamilyName = string.Empty;
                _dropdownFontType.EnableSaveRecentFontStyle = true;
                _inputFontType.text = string.Empty;
            }

            _dropdownFontType.onValueChanged.AddListener(OnTextFontStyleDropdownValueChange);
            _dropdownFontType.AddValueChangeListener();
            _inputFontType.onValueChanged.AddListener(OnInputFieldFontStyleValueChange);

            //字符间距
            if (_dropdownKerning != null)
            {
                // The choose listener is detached so that setting the row does not apply the
                // kerning back to the text.
                _dropdownKerning.RemoveChooseValueListener(OnKerningValueChanged);
                // The pixel spacing is converted back to points and bucketed by thresholds that
                // sit between the point values ConvertCharacterSpacing produces (-3, -1.5, 0, 3,
                // 6). For example, -1.5 is above -2.9 and at most -1.4, so it gives CloseTogether;
                // 4 passes every bound and gives VeryLoose.
                var kerningValue = SylaTec.LO.ParagraphUnitConverter.PixelToPound(CurrentTextSetting.CharacterSpacing);

                if (kerningValue <= -2.9f)
                {
                    _dropdownKerning.value = (int)CharacterSpacingType.VeryTight;
                }
                else if (kerningValue <= -1.4f)
                {
                    _dropdownKerning.value = (int)CharacterSpacingType.CloseTogether;
                }
                else if (kerningValue <= 0.1f)
                {
                    _dropdownKerning.value = (int)CharacterSpacingType.Rule;
                }
                else if (kerningValue <= 3.1f)
                {
                    _dropdownKerning.value = (int)CharacterSpacingType.Sparse;
                }
                else
                {
                    _dropdownKerning.value = (int)CharacterSpacingType.VeryLoose;
                }

                _dropdownKerning.AddChooseValueListener(OnKerningValueChanged);
            }

            //大小写转换
            if (_dropdownChangeCase != null)
            {
                // Every case listener is removed while RealValue is set to -1, so no row shows as
                // chosen. With the same-value listener bound again afterwards, picking any row
                // always runs the conversion.
                _dropdownChangeCase.onPreview.RemoveListener(OnPreviewChangeCase);
                _dropdownChangeCase.onCancelPreview.RemoveListener(OnCancelPreviewChangeCase);
                _dropdownChangeCase.RemoveChooseValueListener(OnChangeCaseValueChanged);
                _dropdownChangeCase.RemoveNonValueChangedListener(OnChangeCaseValueChanged);
                _dropdownChangeCase.RealValue = -1;
                _dropdownChangeCase.onPreview.AddListener(OnPreviewChangeCase);
                _dropdownChangeCase.onCancelPreview.AddListener(OnCancelPreviewChangeCase);
                _dropdownChangeCase.AddChooseValueListener(OnChangeCaseValueChanged);
                _dropdownChangeCase.AddNonValueChangedListener(OnChangeCaseValueChanged);
            }
        }

        /// <summary>
        /// 按钮效果-增大字号
        /// </summary>
        public void OnIncreaseFontSize()
        {
            // Passes the literal "True" as the Size value instead of a number, so how far the size
            // grows is left to RichText.RichEffect; the change is recorded for undo.
            ProfilerLog.StartRecord("文本-增加字号");
            SetRichEffect(RichTextTagType.Size, "True", true);
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.TextPanel_TextAdd]);
            ProfilerLog.EndRecord();
        }

        /// <summary>
        /// 按钮效果-减少字号
        /// </summary>
        public void OnDecreaseFontSize()
        {
            ProfilerLog.StartRecord("文本-减少字号");
            // Same path as increase, with the literal "False".
            SetRichEffect(RichTextTagType.Size, "False", true);
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.TextPanel_TextDec]);
            ProfilerLog.EndRecord();
        }

        /// <summary>
        /// 按钮效果-切换加粗
        /// </summary>
        public void OnBtnBold()
        {
            ProfilerLog.StartRecord("文本-加粗");
            // SetToggleRichEffect decides on or off from the first character's state alone.
            SetToggleRichEffect(RichTextTagType.Bold);
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.TextPanel_TexBold]);
            ProfilerLog.EndRecord();
        }

        /// <summary>
        /// 按钮效果-切换倾斜
        /// </summary>
        public void OnBtnItalic()
        {
            ProfilerLog.StartRecord("文本-斜体");
            SetToggleRichEffect(RichTextTagType.Italic);
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.TextPanel_TexItalic]);
            ProfilerLog.EndRecord();
        }

        /// <summary>
        /// 按钮效果-切换下划线
        /// </summary>
        public void OnBtnUnderline()
        {
            ProfilerLog.StartRecord("文本-下划线");
            SetToggleRichEffect(RichTextTagType.Underline);
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.TextPanel_TextUnderline]);
            ProfilerLog.EndRecord();
        }

        /// <summary>
        /// 按钮效果-切换中划线
        /// </summary>
        public void OnBtnStrike()
        {
            ProfilerLog.StartRecord("文本-中划线");
            SetToggleRichEffect(RichTextTagType.Strike);
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.TextPanel_TextStrike]);
            ProfilerLog.EndRecord();
        }

        /// <summary>
        /// 按钮效果-切换阴影
        /// </summary>
        public void OnBtnShadow()
        {
            ProfilerLog.StartRecord("文本-阴影");
            SetToggleRichEffect(RichTextTagType.Shadow);
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.TextPanel_TextShadow]);
            ProfilerLog.EndRecord();
        }

        /// <summary>
        /// 按钮效果-清除格式
        /// </summary>
        public void OnBtnClearStyle()
        {
            ProfilerLog.StartRecord("文本-清除格式");
            // Clearing formatting always records undo, and reports None as the tag type when it
            // ends.
            var container = DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText();
            UndoRedoItemTextModify undoRedo;
            OnStartChangeTextProperty(container, true, out undoRedo);

            // While a 3D text input has focus, only the selected range of each focused input is
            // cleared. Otherwise every selected ItemText is cleared over its full length.
            if (Text3DInputUtility.Instance.isFocus)
            {
                for (var i = 0; i < container.Count; i++)
                {
                    var itemTexts = container.ElementAt(i).Value;

                    for (var j = 0; j < itemTexts.Count; j++)
                    {
                        var itemText = itemTexts[j];

                        if (itemText == null)
                        {
                            continue;
                        }

                        var input = itemText.Root?.GetComponent<FlyingText3DInput>();

                        if (input != null && input.IsFocus)
                        {
                            // 本质上，无特殊富文本的部分时不存储任何富文本内容，在此上的变动是没意义的。这个处理的主要目的是为了保存回退所用。
                            ResetAllRichEffect(ParagraphHelper.GetRangeCharInfos(input.ParagraphInfo, input.selectionAnchorPosition, input.selectionFocusPosition));
                        }
                    }
                }
            }
            else
            {
                for (var i = 0; i < container.Count; i++)
                {
                    var itemTexts = container.ElementAt(i).Value;

                    for (var j = 0; j < itemTexts.Count; j++)
                    {
                        var itemText = itemTexts[j];

                        if (itemText == null)
                        {
                            continue;
                        }
                        // Object-level rich info is reset to its defaults before each character's
                        // info, so styles set on the whole item are removed as well.
                        itemText.RichInfo.SetDefautValue();
                        ResetAllRichEffect(ParagraphHelper.GetRangeCharInfos(itemText.ParagraphInfo, 0,itemText.Text.Length));
                    }
                }
            }

            OnEndChangeTextProperty(RichTextTagType.None, container, undoRedo);
            // onClearTextStyle is raised after OnEndChangeTextProperty has registered undo and
            // refreshed the panel.
            Text3DUtility.onClearTextStyle?.Invoke();
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.TextPanel_TextClearStyle]);
            ProfilerLog.EndRecord();
        }

        /// <summary>
        /// 下拉框效果-切换文字方向
        /// </summary>
        /// <param name="value">value</param>
        public void OnFontDirectionValueChanged(int value)
        {
            // The int is the dropdown row, cast directly to TextDirection, which relies on the row
            // order set in OnInitialise.
            ProfilerLog.StartRecord("文本-文字方向改变-" + (TextDirection)value);
            var container = DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText();
            UndoRedoItemTextModify undoRedo;
            OnStartChangeTextProperty(container, true, out undoRedo);

            // With a focused 3D input, only that input's direction is set; the loop over all
            // selected items runs only outside edit mode.
            if (Text3DInputUtility.Instance.isFocus)
            {
                Text3DInputUtility.Instance.input.textDirection = (TextDirection)value;
            }
            else
            {
                for (var i = 0; i < container.Count; i++)
                {
                    var itemTexts = container.ElementAt(i).Value;

                    for (var j = 0; j < itemTexts.Count; j++)
                    {
                        var itemText = itemTexts[j];

                        if (itemText == null)
                        {
                            continue;
                        }

                        itemText.TextDirection = (TextDirection)value;
                    }
                }
            }

            // Direction is not a rich tag, so Unknow is passed as the tag type.
            OnEndChangeTextProperty(RichTextTagType.Unknow, container, undoRedo);

            // The statistic reads the dropdown's current row rather than the value argument.
            if (_dropdownTextDirection.value == (int)TextDirection.Horizontal)
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.TextPanel_TextHorizon]);
            }
            else
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.TextPanel_TextCrossWizse]);
            }

            ProfilerLog.EndRecord();
        }

        private void OnCreateFontDirectionPanel(int index)
        {
            // Only logs a statistic when the direction panel is created.
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.TextPanel_TextDirection]);
        }

        private void OnPreviewFontDirection(int index)
        {
            // Takes the snapshot first, then applies the direction to the text without undo;
            // OnCancelPreviewFontDirection restores this snapshot. _isPreview stays true until
            // then, so refreshes are skipped in the meantime.
            _isPreview = true;
            _tempRecordInfo = TextPreviewHelper.RecordPreviewText();
            var container = DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText();

            if (Text3DInputUtility.Instance.isFocus)
            {
                Text3DInputUtility.Instance.input.textDirection = (TextDirection)index;
            }
            else
            {
                for (var i = 0; i < container.Count; i++)
                {
                    var itemTexts = container.ElementAt(i).Value;

                    for (var j = 0; j < itemTexts.Count; j++)
                    {
                        var itemText = itemTexts[j];

                        if (itemText == null)
                        {
                            continue;
                        }

                        itemText.TextDirection = (TextDirection)index;
                    }
                }
            }

            // Lays out the changed items again and adjusts their borders without going through
            // OnEndChangeTextProperty, so no undo is recorded and no tag change is reported.
            DependencyInjection.Container.Resolve<TextSelection>().UpdateItemTextConainterAndAutoAdjustBorder(container);
        }

        private void OnCancelPreviewFontDirection(int index)
        {
            // 预览回退
            TextPreviewHelper.RestorePreviewText(_tempRecordInfo);
            _isPreview = false;
        }

        /// <summary>
        /// 下拉框效果-切换字符间距
        /// </summary>
        /// <param name="value">value</param>
        public void OnKerningValueChanged(int value)
        {
            ProfilerLog.StartRecord("文本-字间距");
            // The chosen row becomes a pixel spacing, which is stored in CurrentTextSetting and
            // applied as a Kerning tag with undo; for example, VeryLoose gives PoundToPixel(6).
            CurrentTextSetting.CharacterSpacing = ConvertCharacterSpacing((CharacterSpacingType)value);
            SetRichEffect(RichTextTagType.Kerning, CurrentTextSetting.CharacterSpacing.ToString(), true);
            var kerningValue = new Dictionary<string, string> { { "KerningValue", ((CharacterSpacingType)value).ToString() } };
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.TextPanel_TextKerning], kerningValue);
            ProfilerLog.EndRecord();
        }

        private void OnPreviewKerning(int value)
        {
            // The kerning preview applies the spacing without undo and restores the snapshot on
            // cancel. Unlike the font, size, direction and case previews, it does not set
            // _isPreview.
            _tempRecordInfo = TextPreviewHelper.RecordPreviewText();
            CurrentTextSetting.CharacterSpacing = ConvertCharacterSpacing((CharacterSpacingType)value);
            SetRichEffect(RichTextTagType.Kerning, CurrentTextSetting.CharacterSpacing.ToString(), false);
        }

        private void OnCancelPreviewKerning(int value)
        {
            TextPreviewHelper.RestorePreviewText(_tempRecordInfo);
        }

        /// <summary>
        /// 按钮效果-改变文字颜色
        /// </summary>
        private void OnFontSetFontColor()
        {
            // Skipped when the pointer-down handler found the dialog already open, so pressing the
            // arrow again does not reopen it.
            if (_isMouseDownColor == false)
            {
                // StartOperation is raised and a snapshot taken before the dialog opens, since
                // dialog edits are applied live and a cancel restores this snapshot.
                CallStartOperation();
                _tempRecordInfo = TextPreviewHelper.RecordPreviewText();
                // GetWorldCorners fills bottom-left, top-left, top-right and bottom-right in that
                // order, so pic[0] is the button's bottom-left corner. It is converted to screen
                // space with the UI camera to place the dialog.
                Vector3[] pic = new Vector3[4];
                (_btnFonColor.transform as RectTransform).GetWorldCorners(pic);
                Vector2 position = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, pic[0]);
                // The color shared by the selection is passed as both the original and the current
                // color.
                var originInfo = GetSelectTextColor();
                DlgColorEdit.ShowColorEditPanel(position, null, originInfo, originInfo, OnSetFontColor);
            }
        }

        private void OnClickSetFontColor()
        {
            // Replays the remembered _curColor as a final Set with the Color type, through the
            // same handler the dialog calls.
            OnSetFontColor(DlgColorEdit.State.Set, new EditColorInfo(CommonColorInfoType.Color, _curColor));
        }

        void OnMouseDownColor(PointerEventData eventData)
        {
            // Records whether the color dialog was already open when the arrow was pressed.
            var dlgColorPanel = UIManager.Instance.GetExistDlg<DlgColorEdit>();
            _isMouseDownColor = dlgColorPanel != null;
        }

        void OnMouseUpColor(PointerEventData eventData)
        {
            // The reset waits for the end of the frame because the button's click fires after
            // pointer up; clearing the flag now would let OnFontSetFontColor see false and reopen
            // the dialog.
            Task.CreateTask(WaitResetColor(), true);
        }

        IEnumerator WaitResetColor()
        {
            yield return new WaitForEndOfFrame();
            _isMouseDownColor = false;
        }

        private void OnSetFontColor(DlgColorEdit.State state, EditColorInfo info)
        {
            // Either cancel state rolls the text back to the snapshot taken when the dialog
            // opened.
            if (state == DlgColorEdit.State.Cancel || state == DlgColorEdit.State.CancelAndClosePanel)
            {
                TextPreviewHelper.RestorePreviewText(_tempRecordInfo);
            }
            else
            {
                // Only Set is a commit; other states are live previews from the dialog and are
                // applied without undo.
                var isSet = state == DlgColorEdit.State.Set;

                if (isSet)
                {
                    ProfilerLog.StartRecord("文本-设置颜色-" + info.infoType);
                    // The preview is rolled back first, so the undo record for the final change
                    // starts from the text as it was before the dialog opened.
                    TextPreviewHelper.RestorePreviewText(_tempRecordInfo, false);
                    Dictionary<string, string> textClr = new Dictionary<string, string> { { "TextColorVaue", info.infoValue.ToString() } };
                    // _curColor is static, so it outlives this panel, and the main color button
                    // re-applies it.
                    _curColor = info.infoValue;
                    StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.TextPanel_TextColorSet], textClr);
                }

                switch (info.infoType)
                {
                    // A plain Color info writes no tag here; only Alpha and Gradient infos change
                    // the text.
                    case CommonColorInfoType.Color:
                        break;
                    case CommonColorInfoType.Alpha:
                    case CommonColorInfoType.Gradient:
                        // Alpha and gradient infos set WordArtType to 5 and write the encoded
                        // color as the OutlineColor tag. The WordArtType change is never recorded
                        // for undo, and the color is recorded only on Set.
                        SetRichEffect(RichTextTagType.WordArtType, 5.ToString(), false);
                        SetRichEffect(RichTextTagType.OutlineColor, ColorTool.EncodeColor(info.infoValue), state == DlgColorEdit.State.Set);
                        break;
                    default:
                        break;
                }

                if (isSet)
                {
                    ProfilerLog.EndRecord();
                }
            }

            // Set and CancelAndClosePanel end the session: the snapshot is dropped and
            // EndOperation is raised. Plain Cancel keeps both, so the dialog can go on previewing
            // against the same snapshot.
            if (state == DlgColorEdit.State.Set || state == DlgColorEdit.State.CancelAndClosePanel)
            {
                _tempRecordInfo = null;
                CallEndOperation();
            }
        }

        /// <summary>
        /// 下拉框效果-编辑字母大小写转换
        /// </summary>
        /// <param name="value">value.</param>
        public void OnChangeCaseValueChanged(int value)
        {
            // Case conversion rewrites the characters themselves; the change is recorded with undo
            // and reported as a Case tag change.
            ProfilerLog.StartRecord("文本-大小写转换-" + value);
            var container = DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText();
            UndoRedoItemTextModify undoRedo;
            OnStartChangeTextProperty(container, true, out undoRedo);

            Text3DUtility.SetCaseValue((RichTextChangeCaseType)value, container);

            OnEndChangeTextProperty(RichTextTagType.Case, container, undoRedo);
            var chooseOne = new Dictionary<string, string> { { "CaseValue", ((RichTextChangeCaseType)value).ToString() } };
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.TextPanel_TextCaseSet], chooseOne);
            ProfilerLog.EndRecord();
        }

        private void OnPreviewChangeCase(int value)
        {
            // Same preview pattern as direction: take a snapshot, convert without undo and lay out
            // again; cancel restores the snapshot and clears _isPreview.
            _isPreview = true;
            _tempRecordInfo = TextPreviewHelper.RecordPreviewText();
            var container = DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText();

            Text3DUtility.SetCaseValue((RichTextChangeCaseType)value, container);

            DependencyInjection.Container.Resolve<TextSelection>().UpdateItemTextConainterAndAutoAdjustBorder(container);
        }

        private void OnCancelPreviewChangeCase(int value)
        {
            TextPreviewHelper.RestorePreviewText(_tempRecordInfo);
            _isPreview = false;
        }

        public void SetTextStyle(string fontName, bool recodeChange)
        {
            // recodeChange both turns on undo in SetRichEffect and decides whether the profiler
            // span is opened, so previews pass false.
            if (recodeChange)
            {
                ProfilerLog.StartRecord("文本-设置字体-" + fontName);
            }

            SetRichEffect(RichTextTagType.FontType, fontName, recodeChange);

            if (recodeChange)
            {
                ProfilerLog.EndRecord();
            }
        }

        private void OnTextFontStyleDropdownValueChange(int value)
        {
            // A committed choice ends any preview and clears _isDropdownOpening.
            _isPreview = false;
            _isDropdownOpening = false;
            // The row text is the font name. It is stored before being applied, so later commits
            // and refreshes compare against it.
            CurrentTextSetting.FontFamilyName = _dropdownFontType.options[value].text;
            SetTextStyle(CurrentTextSetting.FontFamilyName, true);
            var chooseTrueType = new Dictionary<string, string> { { "TextName", CurrentTextSetting.FontFamilyName } };
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.TextPanel_TextChoose], chooseTrueType);
        }

        private void OnTextFontStyleDropdownPreview(int value)
        {
            // Preview: take a snapshot, then apply the hovered font without undo; cancel restores
            // the snapshot.
            _isPreview = true;
            _tempRecordInfo = TextPreviewHelper.RecordPreviewText();
            SetTextStyle(_dropdownFontType.options[value].text, false);
        }

        private void OnCancelTextFontStyleDropdownPreview(int value)
        {
            TextPreviewHelper.RestorePreviewText(_tempRecordInfo);
            _isPreview = false;
        }

        private void OnTextFontStyleDropdownListShow()
        {
            // While the list is open, the input and the dropdown get their own top-sorted canvases
            // so they draw and take clicks above the list. The input is focused so the user can
            // type at once.
            CallStartOperation();
            AddSortingLayerComp(_inputFontType.transform);
            AddSortingLayerComp(_dropdownFontType.transform);
            _inputFontType?.ActivateInputField();
        }

        private void OnTextFontStylePrevOpenList()
        {
            // With an empty input, as when the selection has no single font, no row is
            // pre-selected when the list opens.
            if (_inputFontType.text == string.Empty)
            {
                _dropdownFontType.ClearSelect();
            }
        }

        private void OnTextFontStyleDropdownListHide()
        {
            // Hiding ends any preview, removes the sorting canvases, drops UI focus and raises
            // EndOperation, which pairs with the StartOperation raised on show.
            _isPreview = false;
            RemoveSortingLayerComp(_inputFontType.transform);
            RemoveSortingLayerComp(_dropdownFontType.transform);
            EventSystem.current.SetSelectedGameObject(null);
            CallEndOperation();
        }

        /// <summary>
        /// 字型输入框 - 输入中
        /// </summary>
        /// <param name="curText">当前值</param>
        private void OnInputFieldFontStyleValueChange(string curText)
        {
            // Autocomplete runs only when the text grew. On deletion _preInputText just follows
            // the text, so backspacing over a completed suffix does not complete it again.
            if (curText.Length > _preInputText.Length)
            {
                // 根据输入内容在fontStyleOptions中匹配
                MatchItem(curText);
            }
            else
            {
                _preInputText = curText;
            }
        }

        /// <summary>
        /// 字型输入框 - 输入结束提交内容
        /// </summary>
        /// <param name="commitText">提交的内容</param>
        private void OnInputFieldFontStyleCommit(string commitText)
        {
            // The highlight is reset, then the commit is skipped while the dropdown reports the
            // pointer on an item toggle, leaving the choice to the dropdown's value change.
            _dropdownFontType.ResetItemHighLightToNormal();
            if (_dropdownFontType.IsOnEnterDropDownItemToggle)
            {
                return;
            }

            // Only exact names from _fontStyleOptions are applied; this test is case-sensitive,
            // unlike the autocomplete match.
            if (_fontStyleOptions.Contains(commitText))
            {
                // The font is applied with undo only when it differs from the current one; an
                // unchanged name still syncs the dropdown row.
                var isDiff = commitText != CurrentTextSetting.FontFamilyName;

                if (isDiff)
                {
                    CurrentTextSetting.FontFamilyName = commitText;
                    SetTextStyle(CurrentTextSetting.FontFamilyName, true);
                }

                // The dropdown's listener is detached, so setting the row does not apply the font
                // a second time.
                _dropdownFontType.onValueChanged.RemoveListener(OnTextFontStyleDropdownValueChange);
                _dropdownFontType.value = FlyingText.GetFont(CurrentTextSetting.FontFamilyName, true).indexInList;

                if (isDiff)
                {
                    // Only a real change is added to the recent-font list.
                    _dropdownFontType.SaveRecentChoise(_dropdownFontType.value, false);
                }

                _dropdownFontType.onValueChanged.AddListener(OnTextFontStyleDropdownValueChange);
            }
            else if (commitText == string.Empty)
            {

                //恢复resetInputFont;
                if (CurrentTextSetting.FontFamilyName == string.Empty)
                {
                    return;
                }

                // An empty commit applies the current font again, with undo, and when no single
                // font is known it does nothing. Both exits return before _preInputText and
                // IsInputing are reset below.
                SetTextStyle(CurrentTextSetting.FontFamilyName, true);
                return;
            }
            else
            {
                // An unknown name shows a toast, and RefreshPanel puts the selection's font back
                // into the input.
                DlgToast.ShowToast(MultiLanguageDef.COMMON_TEXTFONT_TIPS);
                RefreshPanel();
            }

            // _preInputText is cleared so the next typing session autocompletes from its first
            // character.
            _preInputText = string.Empty;
            // IsInputing stays true until the end of this frame, so code running later in the same
            // frame still sees the input as active.
            Task.CreateTask(WaitDisableInputing(), true);

            // A commit made in a frame where Enter, keypad Enter or Escape went down also closes
            // the list.
            if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Escape))
            {
                _dropdownFontType.Hide();
            }

            // UI focus is released unless the EventSystem is already in the middle of a selection
            // change, where calling SetSelectedGameObject again is rejected.
            if (EventSystem.current != null && !EventSystem.current.alreadySelecting)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
        }

        private void OnPointerEnterTextFontTypeInput(PointerEventData eventData)
        {
            // The caret cursor is pushed only for an interactable field, and the exit handler pops
            // it under the same condition.
            if (_inputFontType.interactable)
            {
                SetInputFieldCursor(true);
            }
        }

        private void OnPointerDownTextFontTypeInput(PointerEventData eventData)
        {
            // Pressing in the field marks input as active before any key is typed.
            _isInputing = true;
        }

        private void OnPointerExitTextFontTypeInput(PointerEventData eventData)
        {
            if (_inputFontType.interactable)
            {
                SetInputFieldCursor(false);
            }
             
        }

        private IEnumerator WaitDisableInputing()
        {
            yield return new WaitForEndOfFrame();
            _isInputing = false;
        }
        #endregion

        #region Method -- private

        private void AddSortingLayerComp(Transform trans)
        {
            // Overrides sorting with order 30000 so this subtree draws above canvases with a lower
            // order; GetOrAddComponent keeps a repeated call from adding duplicates.
            var canvas = trans.GetOrAddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingOrder = 30000;

            // A nested canvas needs its own GraphicRaycaster to keep receiving pointer events.
            trans.GetOrAddComponent<GraphicRaycaster>();
        }

        private void RemoveSortingLayerComp(Transform trans)
        {
            // The raycaster is destroyed before the Canvas because GraphicRaycaster requires a
            // Canvas on the same object.
            Destroy(trans.GetComponent<GraphicRaycaster>());
            Destroy(trans.GetComponent<Canvas>());
        }

        /// <summary>
        /// 设置input上的鼠标样式
        /// </summary>
        public void SetInputFieldCursor(bool isTrue)
        {
            if (isTrue)
            {
                // Priority 50 ranks this cursor against other queued cursors in CursorManager, and
                // the entry is bound to this panel's GameObject.
                CursorManager.Enqueue(new CursorInfo()
                {
                    cursorStyle = CursorStyle.Input_V,
                    bindObj = gameObject,
                    priority = 50
                });
            }
            else
            {
                // Removes the queued entry by its style.
                CursorManager.Dequeue(CursorStyle.Input_V);
            }

        }

        /// <summary>
        /// 根据输入内容在fontStyleOptions中匹配
        /// </summary>
        /// <param name="currText"></param>
        private void MatchItem(string currText)
        {
            // An empty prefix would match every option, so it is ignored.
            if (currText == string.Empty)
            {
                return;
            }

            // The typed text is escaped, anchored at the start and matched ignoring case, so "ab"
            // matches "Abc" and "ABD" but not "Cab".
            var mstr = "^" + Regex.Escape(currText);
            var matchString = new Regex(mstr, RegexOptions.IgnoreCase);
            var matchList = new List<string>();

            for (var i = 0; i < _fontStyleOptions.Count; i++)
            {
                if (matchString.IsMatch(_fontStyleOptions[i]))
                {
                    matchList.Add(_fontStyleOptions[i]);
                }
            }

            // The first match in list order wins.
            if (matchList.Count > 0)
            {
                // _preInputText gets the typed prefix, not the completed name. The next keystroke
                // replaces the selected suffix, so the text is one character longer than the
                // prefix and matching runs again.
                _preInputText = currText;

                // The completed text is set with the listener detached, so this assignment does
                // not re-enter MatchItem.
                _inputFontType.onValueChanged.RemoveListener(OnInputFieldFontStyleValueChange);
                _inputFontType.text = matchList[0];
                _inputFontType.onValueChanged.AddListener(OnInputFieldFontStyleValueChange);
                // The anchor goes to the end and the focus after the typed prefix, which selects
                // the completed suffix. For "ab" completed to "Abcd", positions 4 and 2 select
                // "cd", so the next typed character replaces it.
                _inputFontType.selectionAnchorPosition = _inputFontType.text.Length;
                _inputFontType.selectionFocusPosition = currText.Length;

                // The matching dropdown row is highlighted; with no match the highlight is
                // cleared.
                _dropdownFontType.ResetItemHighLightToNormal();
                _dropdownFontType.SetShowCurFontStyleInputValue(matchList[0]);
            }
            else
            {
                _dropdownFontType.ResetItemHighLightToNormal();
                _dropdownFontType.curHighlightIndex = -1;
            }
        }

        /// <summary>
        /// 设置字体文字
        /// </summary>
        /// <param name="size">文字大小</param>
        public void SetTextSize(float size, bool recodeChange)
        {
            // size.ToString() is sent as the Size tag value. When recodeChange is true, the input
            // box is also updated, with its listener detached.
            if (recodeChange)
            {
                ProfilerLog.StartRecord("文本-设置字号-" + size);
            }

            SetRichEffect(RichTextTagType.Size, size.ToString(), recodeChange);

            if (recodeChange)
            {
                _inputFontSize.onValueChanged.RemoveListener(OnInputFieldFontSizeValueChange);
                _inputFontSize.text = size.ToString();
                _inputFontSize.onValueChanged.AddListener(OnInputFieldFontSizeValueChange);

                // The size-choose statistic is skipped while _isDropdownOpening is set.
                if (!_isDropdownOpening)
                {
                    var chooseFontSize = new Dictionary<string, string> { { "TextSize", size.ToString() } };
                    StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.TextPanel_TextSizeChoose], chooseFontSize);
                }

                ProfilerLog.EndRecord();
            }
        }

        private void OnTextFontSizeDropdownValueChange(int value)
        {
            _isPreview = false;
            _isDropdownOpening = false;

            // The row index is cast to FontSizeEnum and its description parsed; if parsing fails,
            // size stays 0 and 0 is applied.
            float size = 0;
            string sizeString = EnumUtility.GetDescription((FontSizeEnum)value);
            float.TryParse(sizeString, out size);
            CurrentTextSetting.Size = size;

            SetTextSize(CurrentTextSetting.Size, true);
        }

        private void OnTextFontSizeDropdownPreview(int value)
        {
            // Preview as with fonts: take a snapshot, apply without undo, and cancel restores it.
            _isPreview = true;
            _tempRecordInfo = TextPreviewHelper.RecordPreviewText();
            float size = 0;
            string sizeString = EnumUtility.GetDescription((FontSizeEnum)value);
            float.TryParse(sizeString, out size);
            CurrentTextSetting.Size = size;
            SetTextSize(CurrentTextSetting.Size, false);
        }

        private void OnCancelTextFontSizeDropdownPreview(int value)
        {
            TextPreviewHelper.RestorePreviewText(_tempRecordInfo);
            _isPreview = false;
        }

        private void OnTextFontSizeDropdownListShow()
        {
            // Same raise-and-focus handling as the font list.
            CallStartOperation();
            AddSortingLayerComp(_inputFontSize.transform);
            AddSortingLayerComp(_dropdownFontSize.transform);
            _inputFontSize?.ActivateInputField();
        }

        private void OnFontSizePrevOpenList()
        {
            // No row is pre-selected when the box is empty or holds a size that is not a preset
            // label, such as 13.5.
            if (_inputFontSize.text == string.Empty || !_fontSizeOptions.Contains(_inputFontSize.text))
            {
                _dropdownFontSize.ClearSelect();
            }
        }

        private void OnTextFontSizeDropdownListHide()
        {
            _isPreview = false;
            RemoveSortingLayerComp(_inputFontSize.transform);
            RemoveSortingLayerComp(_dropdownFontSize.transform);
            EventSystem.current.SetSelectedGameObject(null);
            CallEndOperation();
        }

        private void OnFontSizeDropdownOpen(PointerEventData data)
        {
            // _isDropdownOpening stays true until a size or font row is chosen; until then,
            // On3DTextValueChanged skips its refresh.
            OnOpenDropdown(data);
            _isDropdownOpening = true;
        }

        private void OnOpenDropdown(PointerEventData data)
        {
            CallStartOperation();
        }

        /// <summary>
        /// 字号输入框 - 输入结束提交内容
        /// </summary>
        /// <param name="commitText">提交的内容</param>
        private void OnInputFieldFontSizeCommit(string commitText)
        {
            // The highlight is reset, and the commit is skipped while the dropdown reports the
            // pointer on an item toggle, as in the font commit.
            _dropdownFontSize.ResetItemHighLightToNormal();
            if (_dropdownFontSize.IsOnEnterDropDownItemToggle)
            {
                return;
            }

            // Accepts an optional minus, digits, an optional dot and more digits: "12", "12.",
            // "12.34" and "-3" pass, while ".5" and "1e3" do not.
            var matchString = new Regex(@"^[-]?\d+[.]?\d*$");

            if (matchString.IsMatch(commitText))
            {
                float size = 0;
                float.TryParse(commitText, out size);

                // Rounds to one decimal only when a digit follows the dot, so "12.34" becomes
                // 12.3, while "12." has nothing after the dot and is applied as 12.
                if (commitText.Contains(".") && commitText.Length - commitText.IndexOf(".") > 1)
                {
                    size = (float)Math.Round(size, 1);
                }

                // 是否符合范围
                if (size >= 1 && size <= 1200)
                {
                    // Only sizes from 1 to 1200 inclusive reach here; for example, "0.5" or "-3"
                    // fall outside and RefreshPanel restores the selection's size. The dropdown
                    // listener is detached around the change.
                    _dropdownFontSize.onValueChanged.RemoveListener(OnTextFontSizeDropdownValueChange);

                    // Applied with undo only when it differs from the stored size.
                    if (size != CurrentTextSetting.Size)
                    {
                        CurrentTextSetting.Size = size;
                        SetTextSize(CurrentTextSetting.Size, true);
                    }

                    _dropdownFontSize.onValueChanged.AddListener(OnTextFontSizeDropdownValueChange);
                }
                else
                {
                    RefreshPanel();
                }
            }
            else
            {
                RefreshPanel();
            }

            // As with fonts, IsInputing is cleared at the end of the frame, and Enter or Escape
            // closes the list.
            Task.CreateTask(WaitDisableInputing(), true);

            if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Escape))
            {
                _dropdownFontSize.Hide();
            }
        }

        /// <summary>
        /// 字号输入框 - 输入中
        /// </summary>
        /// <param name="value">值</param>
        private void OnInputFieldFontSizeValueChange(string value)
        {
            // A value equal to a preset label highlights that row.
            if (_fontSizeOptions.Contains(value))
            {
                _dropdownFontSize.ResetItemHighLightToNormal();
                _dropdownFontSize.SetShowCurFontSizeInputValue(value);
            }
            else
            {
                _dropdownFontSize.ResetItemHighLightToNormal();
                _dropdownFontType.curHighlightIndex = -1;
            }
        }

        private void OnInputFieldFontSizeValueEnd(string value)
        {
            // Logs every finished size edit, including rejected text.
            var fontSize = new Dictionary<string, string> { { "TextSize", value.ToString() } };
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.TextPanel_TextSizeInput], fontSize);
        }

        private void OnFocusFontSizeInput()
        {
        }

        private void OnPointerEnterTextFontSizeInput(PointerEventData eventData)
        {
            if (_inputFontSize.interactable)
            {
                SetInputFieldCursor(true);
            }
        }

        private void OnPointerDownTextFontSizeInput(PointerEventData eventData)
        {
            _isInputing = true;
        }

        private void OnPointerExitTextFontSizeInput(PointerEventData eventData)
        {
            if (_inputFontSize.interactable)
            {
                SetInputFieldCursor(false);
            }

        }

        private void OnEnterEditText()
        {
            // Entering edit mode, caret moves and selection changes each sync the controls at
            // once.
            RefreshPanel();
        }

        private void OnEndEditText()
        {
            // Ending the edit refreshes at the end of the frame instead of at once.
            StartCoroutine(DelayRefreshPanel());
        }

        private void OnTextCaretPositionChange(int caretPosition)
        {
            RefreshPanel();
        }

        private void OnTextSelectChange(int anchorPosition, int focusPosition)
        {
            RefreshPanel();
        }

        private void On3DTextValueChanged(Transform textTrans, string text)
        {
            // Text changes while the size dropdown is opening do not refresh the panel.
            if (!_isDropdownOpening)
            {
                RefreshPanel();
            }
        }

        private void OnFormSelectCellChange(FormItemDrag.SelectedItemCellData cellData)
        {
            // A change of selected form cell also re-syncs the panel.
            RefreshPanel();
        }

        /// <summary>
        /// 触发开始操作
        /// </summary>
        private void CallStartOperation()
        {
            // Either callback may be unset, and then nothing is raised.
            if (StartOperation != null)
            {
                StartOperation();
            }
        }

        /// <summary>
        /// 触发结束操作
        /// </summary>
        private void CallEndOperation()
        {
            if (EndOperation != null)
            {
                EndOperation();
            }
        }

        #endregion

        #region 省代码

        /// <summary>
        /// 设置富文本效果
        /// </summary>
        /// <param name="tagType">富文本类型</param>
        /// <param name="tagValue">值</param>
        /// <param name="recordChange">是否注册</param>
        private void SetRichEffect(RichTextTagType tagType, string tagValue, bool recordChange)
        {
            // Shared path for tag edits: collect the selection, open an undo record only when
            // recordChange is true, let RichText apply the tag, then finish through
            // OnEndChangeTextProperty. Previews pass false and are undone by restoring their
            // snapshot instead.
            var container = DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText();
            UndoRedoItemTextModify undoRedo;
            OnStartChangeTextProperty(container, recordChange, out undoRedo);

            DependencyInjection.Container.Resolve<RichText>().RichEffect(container, tagType, tagValue);

            OnEndChangeTextProperty(tagType, container, undoRedo);
        }

        private void SetToggleRichEffect(RichTextTagType tagType)
        {
            var container = DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText();
            UndoRedoItemTextModify undoRedo;
            OnStartChangeTextProperty(container, true, out undoRedo);

            // The toggle is decided by the first character alone. If it carries the tag with value
            // "True", the tag is removed from the whole selection; otherwise "True" is set on all
            // of it. So a selection that starts bold and ends plain becomes fully plain.
            if (Text3DUtility.MultiItemTextFirstCharHasRichValue(container, tagType, "True"))
            {
                DependencyInjection.Container.Resolve<RichText>().ResetRichEffect(container, tagType);
            }
            else
            {
                DependencyInjection.Container.Resolve<RichText>().RichEffect(container, tagType, "True");
            }

            OnEndChangeTextProperty(tagType, container, undoRedo);
        }

        private void OnStartChangeTextProperty(Dictionary<BaseInstance, List<ItemText>> editItemTexts, bool recodeChange, out UndoRedoItemTextModify undoRedo)
        {
            // undoRedo stays null unless recording, and OnEndChangeTextProperty uses that null to
            // skip the refresh and registration.
            undoRedo = null;

            if (recodeChange)
            {
                undoRedo = new UndoRedoItemTextModify();
                // The record captures the state before the change, so StartRecord has to run
                // before any edit.
                undoRedo.StartRecord(editItemTexts);
            }
        }

        private void OnEndChangeTextProperty(RichTextTagType tagType, Dictionary<BaseInstance, List<ItemText>> editItemTexts, UndoRedoItemTextModify undoRedo)
        {
            // The tag change is reported and layouts updated whether or not undo is recorded.
            Text3DUtility.SetFormTagChange(tagType, editItemTexts);
            DependencyInjection.Container.Resolve<TextSelection>().UpdateItemTextConainterAndAutoAdjustBorder(editItemTexts);

            if (undoRedo != null)
            {
                // The panel is refreshed before EndRecord. A record that IsVaild rejects is
                // dropped; otherwise it is registered and, when a file is open, its current page
                // is snapshotted.
                RefreshPanel();
                undoRedo.EndRecord();

                if (undoRedo.IsVaild())
                {
                    UndoRedoManager.Instance.AddOperation(undoRedo);

                    if (FileManager.Instance.CurrentFile != null)
                    {
                        SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.CurrentPage);
                    }
                }
            }
        }

        private Color32 GetSelectTextColor()
        {
            // Returns the first OutlineColor tag shared by the whole selection, parsed from hex;
            // without one, a fixed fallback color is returned.
            var tagList = Text3DUtility.GetMultiItemTextSameRichTag(DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText());

            for (int i = 0; i < tagList.Count; i++)
            {
                if (tagList[i].tagType == RichTextTagType.OutlineColor)
                {
                    return ColorTool.HexToColor(tagList[i].tagValue);
                }
            }

            return new Color32(1, 2, 3, 255);
        }

        /// <summary>
        /// 重置字符富文本
        /// </summary>
        /// <param name="charInfos">信息列表</param>
        private static void ResetAllRichEffect(List<CharInfo> charInfos)
        {
            // Null is accepted and leaves nothing to reset.
            if (charInfos != null)
            {
                for (var i = 0; i < charInfos.Count; i++)
                {
                    charInfos[i].ResetRichInfo();
                }
            }
        }

        /// <summary>
        /// 转化字符间距
        /// </summary>
        /// <param name="type">字符类型</param>
        /// <returns>字符实际间距</returns>
        private static float ConvertCharacterSpacing(CharacterSpacingType type)
        {
            // Rows map to point spacings of -3, -1.5, 3 and 6 converted to pixels, and Rule or any
            // other value gives 0. DealTextEffect's thresholds map these back to rows.
            switch (type)
            {
                case CharacterSpacingType.VeryTight:
                    return SylaTec.LO.ParagraphUnitConverter.PoundToPixel(-3f);
                case CharacterSpacingType.CloseTogether:
                    return SylaTec.LO.ParagraphUnitConverter.PoundToPixel(-1.5f);
                case CharacterSpacingType.Sparse:
                    return SylaTec.LO.ParagraphUnitConverter.PoundToPixel(3f);
                case CharacterSpacingType.VeryLoose:
                    return SylaTec.LO.ParagraphUnitConverter.PoundToPixel(6f);
            }

            return 0;
        }
     
        public void SelectButton(Button button, bool select)
        {
            // Shared by all toggle-style buttons; both helpers ignore a null button.
            if (select)
            {
                SelectButton(button);
            }
            else
            {
                DeSelectButton(button);
            }
        }

        private void SelectButton(Button button)
        {
            if (button != null)
            {
                // Buttons without ChangeSelectableSprite show selection by tinting their target
                // graphic; the others swap sprites and show an optional child named Frame.
                var changeSelectableSprite = button.GetComponent<ChangeSelectableSprite>();

                if (changeSelectableSprite == null)
                {
                    button.targetGraphic.color = new Color32(200, 255, 255, 255);
                }
                else
                {
                    changeSelectableSprite.Change();

                    var frame = button.transform.FindDeepChild("Frame");
                    if (frame != null)
                    {
                        frame.gameObject.SetActive(true);
                    }
                }
            }
        }

        private void DeSelectButton(Button button)
        {
            if (button != null)
            {
                var changeSelectableSprite = button.GetComponent<ChangeSelectableSprite>();

                if (changeSelectableSprite == null)
                {
                    // Deselecting reverses SelectButton: a white tint, or the sprite restored and
                    // Frame hidden.
                    button.targetGraphic.color = Color.white;
                }
                else
                {
                    changeSelectableSprite.Restore();

                    var frame = button.transform.FindDeepChild("Frame");
                    if (frame != null)
                    {
                        frame.gameObject.SetActive(false);
                    }
                }
            }
        }

        private void ResetRichTag(RichTextTagType tagType, bool recordChange)
        {
            var container = DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText();
            UndoRedoItemTextModify undoRedo;
            OnStartChangeTextProperty(container, recordChange, out undoRedo);

            if (Text3DInputUtility.Instance.isFocus)
            {
                for (var i = 0; i < container.Count; i++)
                {
                    var itemTexts = container.ElementAt(i).Value;

                    for (var j = 0; j < itemTexts.Count; j++)
                    {
                        var itemText = itemTexts[j];

                        if (itemText == null)
                        {
                            continue;
                        }

                        var input = itemText.Root?.GetComponent<FlyingText3DInput>();

                        if (input != null && input.IsFocus)
                        {
                            // 本质上，无特殊富文本的部分时不存储任何富文本内容，在此上的变动是没意义的。这个处理的主要目的是为了保存回退所用。
                            SelectionRichEffect.ResetRichTag(ParagraphHelper.GetRangeCharInfos(input.ParagraphInfo, input.selectionAnchorPosition, input.selectionFocusPosition), tagType);
                        }
                    }
                }
            }
            else
            {
                for (var i = 0; i < container.Count; i++)
                {
                    var itemTexts = container.ElementAt(i).Value;

                    for (var j = 0; j < itemTexts.Count; j++)
                    {
                        var itemText = itemTexts[j];

                        if (itemText == null)
                        {
                            continue;
                        }

                        SelectionRichEffect.ResetRichTag(ParagraphHelper.GetRangeCharInfos(itemText.ParagraphInfo, 0, itemText.Text.Length), tagType);
                    }
                }
            }

            OnEndChangeTextProperty(tagType, container, undoRedo);
        }

        #endregion

        #region Method -- SupportFunc

        void InteractableAll(List<TextMenuBarSupport> supports)
        {
            // The font and size features each gate both the dropdown and its input, and clear the
            // input when unsupported, so no stale value stays visible.
            if (SupportFunc(supports, TextMenuBarSupport.Font))
            {
                Interactable(_dropdownFontType, true);
                Interactable(_inputFontType, true);
            }
            else
            {
                Interactable(_dropdownFontType, false);
                Interactable(_inputFontType, false);
                _inputFontType.text = "";
            }

            if (SupportFunc(supports, TextMenuBarSupport.size))
            {
                Interactable(_dropdownFontSize, true);
                Interactable(_inputFontSize, true);
                Interactable(_btnIncreaseFontSize, true);
                Interactable(_btnDecreaseFontSize, true);
            }
            else
            {
                Interactable(_dropdownFontSize, false);
                Interactable(_inputFontSize, false);
                Interactable(_btnIncreaseFontSize, false);
                Interactable(_btnDecreaseFontSize, false);
                _inputFontSize.text = "";
            }

            // Each remaining control maps to one feature flag; both color buttons share Color.
            Interactable(_dropdownTextDirection, SupportFunc(supports, TextMenuBarSupport.Direction));
            Interactable(_dropdownKerning, SupportFunc(supports, TextMenuBarSupport.Kerning));
            Interactable(_dropdownChangeCase, SupportFunc(supports, TextMenuBarSupport.Case));
            Interactable(_btnBold, SupportFunc(supports, TextMenuBarSupport.Bold));
            Interactable(_btnItalic, SupportFunc(supports, TextMenuBarSupport.Italic));
            Interactable(_btnShadow, SupportFunc(supports, TextMenuBarSupport.Shadow));
            Interactable(_btnUnderline, SupportFunc(supports, TextMenuBarSupport.Underline));
            Interactable(_btnStrike, SupportFunc(supports, TextMenuBarSupport.Strike));
            Interactable(_btnClearStyle, SupportFunc(supports, TextMenuBarSupport.ClearStyle));
            Interactable(_btnFonColor, SupportFunc(supports, TextMenuBarSupport.Color));
            Interactable(_btnArrowFontColor, SupportFunc(supports, TextMenuBarSupport.Color));
        }

        bool SupportFunc(List<TextMenuBarSupport> supports, TextMenuBarSupport func)
        {
            // A null list supports nothing, so every control is disabled.
            if(supports == null)
            {
                return false;
            }

            return supports.Contains(func);
        }

        #endregion


        protected override void InteractableAll(bool interactable)
        {
            // Applies one state to all controls and always blanks both inputs, even when enabling
            // them.
            base.InteractableAll(interactable);

            Interactable(_dropdownFontType, interactable);
            Interactable(_inputFontType, interactable);
            Interactable(_dropdownFontSize, interactable);
            Interactable(_inputFontSize, interactable);
            Interactable(_dropdownTextDirection, interactable);
            Interactable(_dropdownKerning, interactable);
            Interactable(_dropdownChangeCase, interactable);
            Interactable(_btnIncreaseFontSize, interactable);
            Interactable(_btnDecreaseFontSize, interactable);
            Interactable(_btnBold, interactable);
            Interactable(_btnItalic, interactable);
            Interactable(_btnShadow, interactable);
            Interactable(_btnUnderline, interactable);
            Interactable(_btnStrike, interactable);
            Interactable(_btnClearStyle, interactable);
            Interactable(_btnFonColor, interactable);
            Interactable(_btnArrowFontColor, interactable);

            _inputFontType.text = "";
            _inputFontSize.text = "";
        }

        protected override void SetLanguage()
        {
            base.SetLanguage();

            // Tooltips are added only when every control was found; a single missing control skips
            // them all.
            if (_dropdownFontType == null || _dropdownFontSize == null || _btnIncreaseFontSize == null || _btnDecreaseFontSize == null || _dropdownTextDirection == null
          || _btnBold == null || _btnItalic == null || _btnUnderline == null || _btnStrike == null || _btnShadow == null || _btnClearStyle == null || _btnFonColor == null
            || _dropdownKerning == null || _dropdownChangeCase == null || _btnArrowFontColor == null)
            {
                return;
            }

            MouseHoverTip.AddMouseHoverTip(_dropdownFontType.gameObject, MultiLanguageDef.TIP_UITextFontStyle, TextAnchor.MiddleLeft, false);
            MouseHoverTip.AddMouseHoverTip(_dropdownFontSize.gameObject, MultiLanguageDef.TIP_UITextFontSize, TextAnchor.MiddleLeft, false);
            MouseHoverTip.AddMouseHoverTip(_btnIncreaseFontSize.gameObject, MultiLanguageDef.TIP_BtnIncreaseFontSize, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_btnDecreaseFontSize.gameObject, MultiLanguageDef.TIP_BtnDecreaseFontSize, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_dropdownTextDirection.gameObject, MultiLanguageDef.TIP_DropdownFontDirection, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_btnBold.gameObject, MultiLanguageDef.TIP_BtnBold, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_btnItalic.gameObject, MultiLanguageDef.TIP_BtnItalic, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_btnUnderline.gameObject, MultiLanguageDef.TIP_BtnUnderline, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_btnStrike.gameObject, MultiLanguageDef.TIP_BtnStrike, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_btnShadow.gameObject, MultiLanguageDef.TIP_BtnShadow, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_btnClearStyle.gameObject, MultiLanguageDef.TIP_BtnClearStyle, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_btnFonColor.gameObject, MultiLanguageDef.TIP_SelectColor, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_btnArrowFontColor.gameObject, MultiLanguageDef.TIP_SelectColor, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_dropdownKerning.gameObject, MultiLanguageDef.TIP_DropdownKerning, TextAnchor.MiddleLeft, false);
            MouseHoverTip.AddMouseHoverTip(_dropdownChangeCase.gameObject, MultiLanguageDef.TIP_DropdownChangeCase, TextAnchor.MiddleLeft, false);
        }

    }
}
