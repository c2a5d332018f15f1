/*
 * Runs a modal paragraph-format dialog for the text items currently being edited. It reads one
 * merged paragraph setting from the selection, shows it in alignment, indentation and spacing
 * controls, and writes the edited values back to the selected paragraphs. OnEnter must bind the
 * controls (CompoentRegister) before the setter dictionaries wrap them, and those dictionaries
 * must exist before RefreshPanel loads values into them. Every control handler goes through a
 * setter keyed by OptionType and records that option in _changeValueOption, which also enables OK.
 * On OK, SaveParagraphSetup converts centimetre, pound and multiple values to pixels, and
 * SetParagraphExtend copies only the recorded options onto each paragraph inside one undo record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using GalroRo;
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.UndoRedo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SylaTec;
using LO = SylaTec.LO;
using Text = UnityEngine.UI.Text;
using PriviZo.DataProvider.BaseData;
using Autofac;
using EltaTix.UndoRedoOperations;

namespace EltaTix
{
    /// <summary>
    /// 段落
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgparagraph.ab")]
    public class DlgParagraph : DlgModelBase,IModal
    {
        #region 成员变量

        //界面组件
        private RectTransform _containerRT;
        /// <summary>
        /// Starts disabled in CompoentRegister and is enabled by SetOptionValueChange on the first
        /// recorded change, so OK cannot be pressed before any option is touched.
        /// </summary>
        private Button _btnOK;
        private Button _btnCancel;
        private Button _btnClose;

        /// <summary>
        /// Height in pixels of one line at single spacing. SaveParagraphSetup multiplies a multiple
        /// by it to get pixels, and LoadParagraphSetup divides pixels by it to get a multiple.
        /// LoadParagraphSetup replaces this Text3DSetting default with
        /// CurrentTextSetting.LineSpacing.
        /// </summary>
        private float _lineSpcacePixelVal = Text3DSetting.LineSpacing;

        //通用设置 dropdown
        private Dropdown _alignType;

        //缩进 inputfield 加减按钮
        private InputField _indentBeforeLine;
        private Button _btnIndentAdd;
        private Button _btnIndentSub;
        /// <summary>
        /// Special-format dropdown. Index 0 (or -1) leaves the Measurements box disabled and empty;
        /// other indices enable it.
        /// </summary>
        private Dropdown _specialFormat;
        private InputField _measurements;
        private Button _btnMeasurementsAdd;
        private Button _btnMeasurementsSub;

        //间隔 inputfield 加减按钮
        private InputField _spacingBeforePara;
        private Button _btnSpacingBeforeParaAdd;
        private Button _btnSpacingBeforeParaSub;
        private InputField _spacingAfterPara;
        private Button _btnSpacingAfterParaAdd;
        private Button _btnSpacingAfterParaSub;
        /// <summary>
        /// Row-spacing dropdown with five entries in this order: single, one-and-a-half, double,
        /// fixed value, multiple (see SetLanguage). Indices 3 and 4 are the only ones that make the
        /// SetupValue box editable.
        /// </summary>
        private Dropdown _rowSpacing;
        /// <summary>
        /// Shared value box for the row-spacing choice. It holds pounds when the dropdown is on
        /// fixed value and a line multiple when it is on multiple; the RowSpacing handler swaps its
        /// range and unit.
        /// </summary>
        private InputField _setupValue;
        private Button _btnSetupValueAdd;
        private Button _btnSetupValueSub;

        //语言键值
        private Text _txtTitle;
        private Text _txtSetupCommonTitle;
        private Text _txtSetupCommonOption;
        private Text _txtSetupIndentationTitle;
        private Text _txtSetupIndentationOption0;
        private Text _txtSetupIndentationOption1;
        private Text _txtSetupIndentationOption2;
        private Text _txtSetupSpacingTitle;
        private Text _txtSetupSpacingOption0;
        private Text _txtSetupSpacingOption1;
        private Text _txtSetupSpacingOption2;
        private Text _txtSetupSpacingOption3;
        private Text _txtBtnOk;
        private Text _txtBtnCancel;

        //非语言属性
        private int _cacheIndex = 0; //缓存上次选择
        private float _cacheFixedValue = 0f; // 固定值缓存值
        private float _cacheMultiple = 3f; //多倍行距缓存值

        //定义枚举类型
        enum OptionType
        {
            /// <summary>
            /// These keys are shared by _dictDropdowns (AllignType, SpecialFormat, RowSpacing),
            /// _dictInputs (the other five) and _changeValueOption.
            /// </summary>
            AllignType,
            IndentBeforeText,
            SpecialFormat,
            Measurements,
            SpacingBeforePara,
            SpacingAfterPara,
            RowSpacing,
            SetupValue
        }

        //输入框类
        private Dictionary<OptionType, InputFieldSetter> _dictInputs = new Dictionary<OptionType, InputFieldSetter>();

        //下拉列表类
        private Dictionary<OptionType, DropdownSetter> _dictDropdowns = new Dictionary<OptionType, DropdownSetter>();

        //用于记录值改变的集合
        private List<OptionType> _changeValueOption = new List<OptionType>();

        #endregion


        #region 生命周期函数

        /// <summary>
        /// Order matters here. The setters wrap the controls found by CompoentRegister,
        /// RefreshPanel indexes the setter dictionaries, and SetLanguage ends by rebuilding the
        /// input setters, so it can only run after the controls and dictionaries exist.
        /// </summary>
        protected override void OnEnter()
        {
            CompoentRegister();
            AttributeSetterRegister();
            RefreshPanel();

            RegisterModal();
            SetLanguage();
        }

        /// <summary>
        /// Returns every dropdown setter to index 0 and resets every input setter, then releases
        /// the modal registration taken in OnEnter.
        /// </summary>
        protected override void OnExit()
        {
            //还原dropdown
            foreach (var item in _dictDropdowns)
            {
                item.Value.value = 0;
            }
            //还原 inputfield
             foreach (var item in _dictInputs)
            {
                item.Value.Reset();
            }
            UnregisterModal();
        }

        #endregion

        #region 数据刷新、保存函数定义
        //根据文本是否有选择内容刷新面板
        private void RefreshPanel()
        {
            // The selection is resolved from the DI container each time, so the panel reflects
            // whatever text items are being edited when the dialog opens.
            var editTextItemDict = DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText();
            var paragraphListProcessed = ParagraphUtility.GetSelectParagraphByItem(editTextItemDict.Values.ToList());
            // CompareParagraphItemListParam reduces the selected paragraphs to one paragraph whose
            // paragraphExtend is shown. LoadParagraphSetup returns early if that extend is null,
            // which leaves the controls in their reset state.
            var paragrph = ParagraphUtility.CompareParagraphItemListParam(paragraphListProcessed);
            LoadParagraphSetup(paragrph.paragraphExtend);


        }

        //属性控件注册 dropdown 仅一次性注册  inputfield 默认-1 本地化后 重新注册
        private void AttributeSetterRegister()
        {
            // The alignment dropdown has no value-change callback; its setter only stores the
            // chosen index for SaveParagraphSetup.
            _dictDropdowns.Add(OptionType.AllignType,new DropdownSetter()
            {
                value = 0,
                dropdown = _alignType
            });
            // Both helpers are also called from SetLanguage. Each one either adds or overwrites
            // its input setters, and adds its dropdown setters only once.
            LineTextAttributeSetter();
            LineAttributeSetter();
        }

        private void LineTextAttributeSetter()
        {
            if (_dictInputs != null)
            {
                if (!_dictInputs.ContainsKey(OptionType.IndentBeforeText))
                {
                    // Indent before text is edited in centimetres, with range 0 to 142.24 and step
                    // 0.1; SaveParagraphSetup converts it to pixels.
                    _dictInputs.Add(OptionType.IndentBeforeText, new InputFieldSetter(_indentBeforeLine, 0, 142.24f, 0.1f, MultiLanguageDef.Paragraph_CM, _btnIndentAdd, _btnIndentSub));
                }
                else
                {
                    _dictInputs[OptionType.IndentBeforeText] =  new InputFieldSetter(_indentBeforeLine, 0, 142.24f, 0.1f, MultiLanguageDef.Paragraph_CM, _btnIndentAdd, _btnIndentSub);
                }

                // This dropdown setter is added only once, so its callback survives
                // re-registration. The callback looks up the Measurements setter when it fires
                // rather than here, so it sees the replacement created below.
                if (!_dictDropdowns.ContainsKey(OptionType.SpecialFormat))
                {
                    _dictDropdowns.Add(OptionType.SpecialFormat, new DropdownSetter()
                    {
                        value = 0,
                        dropdown = _specialFormat,
                        OnValueChangeEvent = index =>
                        {
                            InputFieldSetter setter;
                            _dictInputs.TryGetValue(OptionType.Measurements, out setter);
                            // Index -1 is treated like 0 (no special format): the measurement box
                            // is disabled and emptied. Any other index enables the box and seeds
                            // 1.27 when no positive measurement exists. For example, a value of 0
                            // or -1 becomes 1.27 cm, while 2.0 is kept.
                            if (index == 0 || index == -1)
                            {
                                setter.interactable = false;
                                setter.input.text = string.Empty;
                      
                            }
                            else
                            {
                                setter.interactable = true;
                                setter.SetValue(setter.value <= 0 ? 1.27f : setter.value);
                      
                            }
                        } 
                    });
                }
                if (!_dictInputs.ContainsKey(OptionType.Measurements))
                {
                    // Measurements uses the same centimetre range and step as the indent.
                    _dictInputs.Add(OptionType.Measurements, new InputFieldSetter(_measurements, 0, 142.24f, 0.1f, MultiLanguageDef.Paragraph_CM , _btnMeasurementsAdd, _btnMeasurementsSub));
                }
                else
                {
                    _dictInputs[OptionType.Measurements] = new InputFieldSetter(_measurements, 0, 142.24f, 0.1f, MultiLanguageDef.Paragraph_CM, _btnMeasurementsAdd, _btnMeasurementsSub);
                }
            }
        }

        private void LineAttributeSetter()
        {
            if (_dictInputs != null)
            {
                if (!_dictInputs.ContainsKey(OptionType.SpacingBeforePara))
                {
                    // Spacing before and after a paragraph is edited in pounds (Paragraph_LB),
                    // with range 0 to 1584 and step 6, and is converted with PoundToPixel on save.
                    _dictInputs.Add(OptionType.SpacingBeforePara,new InputFieldSetter(_spacingBeforePara, 0f, 1584f, 6, MultiLanguageDef.Paragraph_LB, _btnSpacingBeforeParaAdd, _btnSpacingBeforeParaSub));
                }
                else
                {
                    _dictInputs[OptionType.SpacingBeforePara] = new InputFieldSetter(_spacingBeforePara, 0f, 1584f, 6, MultiLanguageDef.Paragraph_LB, _btnSpacingBeforeParaAdd, _btnSpacingBeforeParaSub);
                }
                if (!_dictInputs.ContainsKey(OptionType.SpacingAfterPara))
                {
                    _dictInputs.Add(OptionType.SpacingAfterPara,new InputFieldSetter(_spacingAfterPara, 0, 1584f, 6, MultiLanguageDef.Paragraph_LB, _btnSpacingAfterParaAdd, _btnSpacingAfterParaSub));
                }
                else
                {
                    _dictInputs[OptionType.SpacingAfterPara] = new InputFieldSetter(_spacingAfterPara, 0, 1584f, 6, MultiLanguageDef.Paragraph_LB, _btnSpacingAfterParaAdd, _btnSpacingAfterParaSub);
                }
                if (!_dictDropdowns.ContainsKey(OptionType.RowSpacing))
                {
                    _dictDropdowns.Add(OptionType.RowSpacing, new DropdownSetter()
                    {
                        value = 0,
                        dropdown = _rowSpacing,
                        OnValueChangeEvent = (index) =>
                        {
                            // First the value in the shared SetupValue box is saved into the cache
                            // of the mode being left; then the box is reconfigured for the new
                            // mode. Example: on fixed value with 18 in the box, choosing multiple
                            // stores 18 in _cacheFixedValue and shows _cacheMultiple (3 by
                            // default); choosing fixed again restores 18.
                            InputFieldSetter setter;
                            _dictInputs.TryGetValue(OptionType.SetupValue,out setter);
                            if (_cacheIndex == 3)
                            {
                                _cacheFixedValue = setter.value;
                            } 
                            else if (_cacheIndex == 4)
                            {
                                _cacheMultiple = setter.value;
                            }

                            if (index == 3)
                            {
                                setter.minVal = 0;
                                setter.maxVal = 1584f;
                                setter.incVal = 1;
                                setter.unit = MultiLanguageDef.Paragraph_LB;
                                setter.SetValue(_cacheFixedValue);
                                setter.interactable = true;
                            }
                            else if (index == 4)
                            {
                                setter.minVal = 0;
                                setter.maxVal = 9.99f;
                                setter.incVal = 0.5f;
                                setter.unit = String.Empty;
                                setter.SetValue(_cacheMultiple);
                                setter.interactable = true;
                            }
                            else
                            {
                                // Preset entries write the multiple straight into setter.value (1,
                                // 1.5 or 2) and lock the box. SaveParagraphSetup multiplies this
                                // value by the single-line height, so the presets depend on it
                                // being set here.
                                if (index == 0) setter.value = 1;
                                else if (index == 1) setter.value = 1.5f;
                                else if (index == 2) setter.value = 2;
                                setter.interactable = false;
                            }

                            // Recorded last, so the next change knows which cache the box's value
                            // belongs to.
                            _cacheIndex = index;
                        } 
                    });
                }
                // SetupValue is created only once, with an empty range and unit. The RowSpacing
                // handler supplies the range, step and unit when fixed or multiple is chosen.
                // SetLanguage never replaces this setter, so that configuration survives
                // re-registration.
                if (!_dictInputs.ContainsKey(OptionType.SetupValue))
                {
                    _dictInputs.Add(OptionType.SetupValue, new InputFieldSetter(_setupValue, 0, 0, 0, "", _btnSetupValueAdd, _btnSetupValueSub));
                }
            }
        }




        #endregion

        #region 组件注册函数定义

        /// <summary>
        /// Looks up every control by its hierarchy path under the dialog root and wires its events.
        /// Each input gets an end-edit handler plus BtnAdd/BtnSub children that step it, and all
        /// handlers feed into the setter dictionaries by OptionType. The Text references are only
        /// stored here; SetLanguage fills them.
        /// </summary>
        private void CompoentRegister()
        {
            var trans = transform;

            _containerRT = trans.Find("Container") as RectTransform;
            // The container is recentred on every entry, which undoes any previous title drag.
            // FormBounce and CanvasGroup are added to it only when it has neither component.
            _containerRT.anchoredPosition = Vector2.zero;
            if (_containerRT != null && _containerRT.GetComponent<FormBounce>() == null && _containerRT.GetComponent<CanvasGroup>() == null)
            {
                _containerRT.gameObject.AddComponent<FormBounce>();
                _containerRT.gameObject.AddComponent<CanvasGroup>();
            }
            if (trans.GetComponent<FormBounce>() == null)
            {
                gameObject.AddComponent<FormBounce>();
            }
            var titleTf = trans.Find("Container/Title");
            // Dragging the title bar moves the container through OnDragTitle.
            DragEventListener.Get(titleTf.gameObject).AddListener(OnDragTitle);

            var btnCloseTf = trans.FindDeepChildComponent<Button>("Container/Title/BtnClose");
            _btnClose = btnCloseTf as Button;
            _btnClose.onClick.AddListener(OnCloseDialog);

            var btnOkTf = trans.FindDeepChildComponent<Button>("Container/BottomBar/BtnOk");
            _btnOK = btnOkTf as Button;
            _btnOK.onClick.AddListener(OnOKClick);
            _btnOK.interactable = false;
            _btnCancel = trans.FindDeepChildComponent<Button>("Container/BottomBar/BtnCancel");
            _btnCancel.onClick.AddListener(OnCloseDialog);

            //通用设置
            var alignTypeTf = trans.FindDeepChildComponent<Dropdown>("Container/SetupPanel/Common/Options/Option1/Dropdown");
            _alignType = alignTypeTf as Dropdown;
            _alignType.onValueChanged.AddListener(val => { OnDropdownValueChange(OptionType.AllignType, val); });

            var indentBeforeLineTf = trans.FindDeepChildComponent<InputField>("Container/SetupPanel/Indentation/Options/Option0/InputField");
            _indentBeforeLine = indentBeforeLineTf as InputField;
            _indentBeforeLine.onEndEdit.AddListener(input => { OnInputFieldInputEnd(OptionType.IndentBeforeText, input); });
            var btnIndentAddTf = _indentBeforeLine.transform.FindDeepChildComponent<Button>("BtnAdd");
            _btnIndentAdd = btnIndentAddTf as Button;
            _btnIndentAdd.onClick.AddListener(() => { OnIncClick(OptionType.IndentBeforeText, true); });
            var btnIndentSubTf = _indentBeforeLine.transform.FindDeepChildComponent<Button>("BtnSub");
            _btnIndentSub = btnIndentSubTf as Button;
            _btnIndentSub.onClick.AddListener(() => { OnIncClick(OptionType.IndentBeforeText, false); });

            var specTypeTf = trans.FindDeepChildComponent<Dropdown>("Container/SetupPanel/Indentation/Options/Option1/Dropdown");
            _specialFormat = specTypeTf as Dropdown;
            _specialFormat.onValueChanged.AddListener(val => { OnDropdownValueChange(OptionType.SpecialFormat, val); });
            var measurementsTf = trans.FindDeepChildComponent<InputField>("Container/SetupPanel/Indentation/Options/Option2/InputField");
            _measurements = measurementsTf as InputField;
            _measurements.onEndEdit.AddListener(input => { OnInputFieldInputEnd(OptionType.Measurements, input); });
            var btnMeasurementsAddTf = _measurements.transform.FindDeepChildComponent<Button>("BtnAdd");
            _btnMeasurementsAdd = btnMeasurementsAddTf as Button;
            _btnMeasurementsAdd.onClick.AddListener(() => { OnIncClick(OptionType.Measurements, true); });
            var btnMeasurementsSubTf = _measurements.transform.FindDeepChildComponent<Button>("BtnSub");
            _btnMeasurementsSub = btnMeasurementsSubTf as Button;
            _btnMeasurementsSub.onClick.AddListener(() => { OnIncClick(OptionType.Measurements, false); });

            var spacingBeforeParaTf = trans.FindDeepChildComponent<InputField>("Container/SetupPanel/Spacing/Options/Option0/InputField");
            _spacingBeforePara = spacingBeforeParaTf as InputField;
            _spacingBeforePara.onEndEdit.AddListener(input => { OnInputFieldInputEnd(OptionType.SpacingBeforePara, input); });
            var btnSpacingBeforeParaAddTf = _spacingBeforePara.transform.FindDeepChildComponent<Button>("BtnAdd");
            _btnSpacingBeforeParaAdd = btnSpacingBeforeParaAddTf as Button;
            _btnSpacingBeforeParaAdd.onClick.AddListener(() => { OnIncClick(OptionType.SpacingBeforePara, true); });
            var btnSpacingBeforeParaSubTf = _spacingBeforePara.transform.FindDeepChildComponent<Button>("BtnSub");
            _btnSpacingBeforeParaSub = btnSpacingBeforeParaSubTf as Button;
            _btnSpacingBeforeParaSub.onClick.AddListener(() => { OnIncClick(OptionType.SpacingBeforePara, false); });

            // After-paragraph spacing lives under Option3, while the setup value box is Option2;
            // this matches the label order set in SetLanguage.
            var spacingAfterParaTf = trans.FindDeepChildComponent<InputField>("Container/SetupPanel/Spacing/Options/Option3/InputField");
            _spacingAfterPara = spacingAfterParaTf as InputField;
            _spacingAfterPara.onEndEdit.AddListener(input => { OnInputFieldInputEnd(OptionType.SpacingAfterPara, input); });
            var btnSpacingAfterParaAddTf = _spacingAfterPara.transform.FindDeepChildComponent<Button>("BtnAdd");
            _btnSpacingAfterParaAdd = btnSpacingAfterParaAddTf as Button;
            _btnSpacingAfterParaAdd.onClick.AddListener(() => { OnIncClick(OptionType.SpacingAfterPara, true); });
            var btnSpacingAfterParaSubTf = _spacingAfterPara.transform.FindDeepChildComponent<Button>("BtnSub");
            _btnSpacingAfterParaSub = btnSpacingAfterParaSubTf as Button;
            _btnSpacingAfterParaSub.onClick.AddListener(() => { OnIncClick(OptionType.SpacingAfterPara, false); });

            var rowSpacingTf = trans.FindDeepChildComponent<Dropdown>("Container/SetupPanel/Spacing/Options/Option1/Dropdown");
            _rowSpacing = rowSpacingTf as Dropdown;
            _rowSpacing.onValueChanged.AddListener(val => { OnDropdownValueChange(OptionType.RowSpacing, val); });
            var setupValueTf = trans.FindDeepChildComponent<InputField>("Container/SetupPanel/Spacing/Options/Option2/InputField");
            _setupValue = setupValueTf as InputField;
            _setupValue.onEndEdit.AddListener(input => { OnInputFieldInputEnd(OptionType.SetupValue, input); });
            var btnSetupValueAddTf = _setupValue.transform.FindDeepChildComponent<Button>("BtnAdd");
            _btnSetupValueAdd = btnSetupValueAddTf as Button;
            _btnSetupValueAdd.onClick.AddListener(() => { OnIncClick(OptionType.SetupValue, true); });
            var btnSetupValueSubTf = _setupValue.transform.FindDeepChildComponent<Button>("BtnSub");
            _btnSetupValueSub = btnSetupValueSubTf as Button;
            _btnSetupValueSub.onClick.AddListener(() => { OnIncClick(OptionType.SetupValue, false); });

            var txtTitleTf = trans.FindDeepChildComponent<Text>("Container/Title/Text");
            _txtTitle = txtTitleTf as Text;

            var txtSetupCommonTitleTf = trans.FindDeepChildComponent<Text>("Container/SetupPanel/Common/Image/Title");
            _txtSetupCommonTitle = txtSetupCommonTitleTf as Text;
            var txtSetupCommonOptionTf = trans.FindDeepChildComponent<Text>("Container/SetupPanel/Common/Options/Option1/Label");
            _txtSetupCommonOption = txtSetupCommonOptionTf as Text;
            var txtSetupIndentationTitleTf = trans.FindDeepChildComponent<Text>("Container/SetupPanel/Indentation/Image/Title");
            _txtSetupIndentationTitle = txtSetupIndentationTitleTf as Text;
            var txtSetupIndentationOption0Tf = trans.FindDeepChildComponent<Text>("Container/SetupPanel/Indentation/Options/Option0/Label");
            _txtSetupIndentationOption0 = txtSetupIndentationOption0Tf as Text;
            var txtSetupIndentationOption1Tf = trans.FindDeepChildComponent<Text>("Container/SetupPanel/Indentation/Options/Option1/Label");
            _txtSetupIndentationOption1 = txtSetupIndentationOption1Tf as Text;
            var txtSetupIndentationOption2Tf = trans.FindDeepChildComponent<Text>("Container/SetupPanel/Indentation/Options/Option2/Label");
            _txtSetupIndentationOption2 = txtSetupIndentationOption2Tf as Text;

            var txtSetupSpacingTitleTf = trans.FindDeepChildComponent<Text>("Container/SetupPanel/Spacing/Image/Title");
            _txtSetupSpacingTitle = txtSetupSpacingTitleTf as Text;
            var txtSetupSpacingOption0Tf = trans.FindDeepChildComponent<Text>("Container/SetupPanel/Spacing/Options/Option0/Label");
            _txtSetupSpacingOption0 = txtSetupSpacingOption0Tf as Text;
            var txtSetupSpacingOption1Tf = trans.FindDeepChildComponent<Text>("Container/SetupPanel/Spacing/Options/Option1/Label");
            _txtSetupSpacingOption1 = txtSetupSpacingOption1Tf as Text;
            var txtSetupSpacingOption2Tf = trans.FindDeepChildComponent<Text>("Container/SetupPanel/Spacing/Options/Option2/Label");
            _txtSetupSpacingOption2 = txtSetupSpacingOption2Tf as Text;
            var txtSetupSpacingOption3Tf = trans.FindDeepChildComponent<Text>("Container/SetupPanel/Spacing/Options/Option3/Label");
            _txtSetupSpacingOption3 = txtSetupSpacingOption3Tf as Text;

            var txtBtnOkTf = trans.FindDeepChildComponent<Text>("Container/BottomBar/BtnOk/Text");
            _txtBtnOk = txtBtnOkTf as Text;
            var txtBtnCancel = trans.FindDeepChildComponent<Text>("Container/BottomBar/BtnCancel/Text");
            _txtBtnCancel = txtBtnCancel as Text;
        }

        #endregion

        #region 组件交互、动画、特效方法

        /// <summary>
        /// Saving comes before closing. SaveParagraphSetup returns without touching the text when
        /// nothing was recorded as changed.
        /// </summary>
        private void OnOKClick()
        {
            SaveParagraphSetup();
            OnCloseDialog();
        }

        private void OnCloseDialog()
        {
            // Cancel and the title close button call this directly, so nothing is saved on those
            // paths.
            UIManager.Instance.Close(this);
        }

        //下拉列表 oncharge
        private void OnDropdownValueChange(OptionType type, int value)
        {
            // Stores the new index in the setter; the SpecialFormat and RowSpacing setters carry
            // the callbacks shown in the registration methods. The option is marked changed even
            // when no setter is found.
            DropdownSetter setter;
            _dictDropdowns.TryGetValue(type, out setter);
            if (setter != null)
            {
                setter.SetValue(value);
            }

            SetOptionValueChange(type);

        }

        //输入框 onendedit
        private void OnInputFieldInputEnd(OptionType type, string input)
        {
            InputFieldSetter setter = null;
            _dictInputs.TryGetValue(type, out setter);
            if (setter != null)
            {


                // The previous value is kept unless the text yields a number inside [minVal,
                // maxVal]. A plain number is tried first; if parsing throws, the trailing unit
                // text is cut off and parsing is retried, so a number followed by the unit is
                // accepted. Convert.ToDecimal follows the current culture's number format.
                // Example: for a 0–1584 box holding 6, entering 2000 parses but is out of range,
                // so 6 is written back.
                var val = setter.value;
                try
                {
                    var inputVal = (float)System.Convert.ToDecimal(input);
                    if (inputVal >= setter.minVal && inputVal <= setter.maxVal)
                        val = inputVal;
                }
                catch
                {
                    try
                    {
                        // If the text is shorter than the unit, Substring throws and the catch
                        // below restores the old value.
                        var inputText = input.Substring(0, input.Length - setter.unit.Length);
                        var inputVal = (float)System.Convert.ToDecimal(inputText);
                        if (inputVal >= setter.minVal && inputVal <= setter.maxVal)
                            val = inputVal;
                    }
                    catch
                    {
                        val = setter.value; // 恢复原值
                    }
                }

                setter.SetValue(val);

            }

            // The option is marked changed even when the entry was rejected and the old value
            // restored.
            SetOptionValueChange(type);

        }

        //按钮++,--  oncharge
        private void OnIncClick(OptionType type, bool isAdd)
        {
            InputFieldSetter setter = null;
            _dictInputs.TryGetValue(type, out setter);
            if (setter != null)
            {
                // A negative value is treated as 0 before stepping. For example, add on a 6-step
                // box holding -1 gives 6, not 5.
                var val = setter.value < 0 ? 0 : setter.value;
                var newValue = isAdd ? val + setter.incVal : val - setter.incVal;
                setter.SetValue(newValue);
            }

            SetOptionValueChange(type);

        }

        /// <summary>
        /// Pushes one ParagraphExtend into the controls, converting pixels to the unit each box
        /// shows: centimetres for indent and measurement, pounds for paragraph spacing and fixed
        /// line spacing, and a plain multiple for multiple line spacing.
        /// </summary>
        public void LoadParagraphSetup(ParagraphExtend paragrphExtend)
        {
            if (paragrphExtend == null)
                return;

            _lineSpcacePixelVal = CurrentTextSetting.LineSpacing;
            // 对齐方式
            var justify = (int)paragrphExtend.justify;

            // 左缩进
            var leftPadding = paragrphExtend.paddingLeft;

            // 特殊格式
            var specialFormat = paragrphExtend.specialFormatType;

            // 度量值
            var specialPadding = paragrphExtend.measurementsValue;

            // 对象前间距
            var paragraphSpacingBeforePixelVal = paragrphExtend.beforeParagraphLineSpacing;
            // 对象后间距
            var paragraphSpacingAfterPixelVal = paragrphExtend.afterParagraphLineSpacing;

            // 行距相关
            var lineSpacingPixelVal = paragrphExtend.lineSpacing;
            var rowSpacingIndex = paragrphExtend.lineSpacingFormat;

            // These are the row-spacing cache defaults before the stored format is applied. Fixed
            // value starts at 1.2 times the largest font size (a size of 20 gives 24) and multiple
            // starts at 3, so switching modes in the dropdown always has a starting value.
            _cacheFixedValue = paragrphExtend.maxFontSize * 1.2f;
            _cacheIndex = 0;
            _cacheMultiple = 3;

            // 通用设置
            _dictDropdowns[OptionType.AllignType].SetValue(justify);

            // 缩进
            _dictInputs[OptionType.IndentBeforeText].SetInitValue(LO.ParagraphUnitConverter.PixelToCentimeter(leftPadding));
            _dictDropdowns[OptionType.SpecialFormat].SetValue((int)specialFormat);
            // A measurement is loaded only for format types other than None and Null (no special format). For
            // those two types the Measurements box keeps its reset state.
            if (specialFormat != SpecialFormat.None && specialFormat != SpecialFormat.Null)
            {
                _dictInputs[OptionType.Measurements].SetInitValue(LO.ParagraphUnitConverter.PixelToCentimeter(specialPadding));
            }

            // 间距
            _dictInputs[OptionType.SpacingBeforePara].SetInitValue(LO.ParagraphUnitConverter.PixelToPound(paragraphSpacingBeforePixelVal));
            _dictInputs[OptionType.SpacingAfterPara].SetInitValue(LO.ParagraphUnitConverter.PixelToPound(paragraphSpacingAfterPixelVal));
            // Maps the stored LineSpacingFormat to the five-entry row-spacing dropdown. Ratio_Mulit
            // shows as "multiple" (4), format 5 (FixedValue, also an imported at-least height) shows as "fixed" (3),
            // and any other format uses its own integer as the index. SaveParagraphSetup applies
            // the inverse mapping, 3→5 and 4→6.
            var rowSpacingIndexVal = rowSpacingIndex == LineSpacingFormat.Ratio_Mulit ? 4 : (int)rowSpacingIndex == 5 ? 3 : (int)rowSpacingIndex;
            // 设置下拉菜单值行距菜单
            _dictDropdowns[OptionType.RowSpacing].SetValue(rowSpacingIndexVal);
            // Only the fixed and multiple formats load a SetupValue here; the preset formats leave
            // the box as it is.
            if (rowSpacingIndexVal == 3)
            { // 固定值
                _cacheIndex = 3;
                _cacheFixedValue = lineSpacingPixelVal;
                _dictInputs[OptionType.SetupValue].SetInitValue(LO.ParagraphUnitConverter.PixelToPound(_cacheFixedValue));
            }
            else if (rowSpacingIndexVal == 4)
            { // 多倍行距
                _cacheIndex = 4;
                // The multiple is the stored pixel spacing divided by the single-line height; for
                // example, 48 px over 32 px gives 1.5. A stored 0 falls back to 3 instead of
                // showing 0.
                _cacheMultiple = lineSpacingPixelVal == 0 ? 3 : lineSpacingPixelVal / _lineSpcacePixelVal;
                _dictInputs[OptionType.SetupValue].SetInitValue(_cacheMultiple);
            }

            // Clearing last makes the freshly loaded values count as unchanged, including any
            // marks raised by control events while the values above were set. Only later edits are
            // therefore saved.
            _changeValueOption.Clear();
        }



        /// <summary>
        /// Builds one ParagraphExtend from all controls, but SetParagraphExtend copies only the
        /// fields whose options were recorded, so untouched fields in it are never applied.
        /// </summary>
        private void SaveParagraphSetup()
        {
            if (_changeValueOption.Count == 0)
            {
                return;
            }
            // 通用设置
            var justify = _dictDropdowns[OptionType.AllignType].value;  //（对其方式的）下拉菜单

            // 缩进
            var leftPadding = _dictInputs[OptionType.IndentBeforeText].value < 0 ? _dictInputs[OptionType.IndentBeforeText].value : LO.ParagraphUnitConverter.CentimeterToPixel(_dictInputs[OptionType.IndentBeforeText].value); //文本之前 input
            var specialFormat = _dictDropdowns[OptionType.SpecialFormat].value; //（特殊格式）下拉菜单
            // With no special format (index 0), the measurement is forced to 0 whatever the box
            // holds.
            var specialPadding = specialFormat == 0 ? 0 : LO.ParagraphUnitConverter.CentimeterToPixel(_dictInputs[OptionType.Measurements].value); //度量值 input

            // 间距
            var paragraphSpacingBeforePadding = _dictInputs[OptionType.SpacingBeforePara].value < 0 ? _dictInputs[OptionType.SpacingBeforePara].value : LO.ParagraphUnitConverter.PoundToPixel(_dictInputs[OptionType.SpacingBeforePara].value); // 对象前间距 input
            var paragraphSpacingAfterPadding = _dictInputs[OptionType.SpacingAfterPara].value < 0 ? _dictInputs[OptionType.SpacingAfterPara].value : LO.ParagraphUnitConverter.PoundToPixel(_dictInputs[OptionType.SpacingAfterPara].value); // 对象后间距 input
            var selectIndex = _dictDropdowns[OptionType.RowSpacing].value; // 行距菜单 dropdown

            var oriSelectIndex = selectIndex;

            // This is the inverse of the mapping in LoadParagraphSetup: dropdown 3 (fixed) becomes
            // format 5, 4 (multiple) becomes format 6, and 0 to 2 pass through unchanged.
            selectIndex = oriSelectIndex == 3 ? 5 : oriSelectIndex == 4 ? 6 : selectIndex;
            var val = _dictInputs[OptionType.SetupValue].value; //设置值 input
      
            // Format 5 reads the box as pounds. Every other format reads it as a multiple of the
            // single-line height; for example, 1.5 with a 30 px line gives 45 px.
            var lineSpacing = selectIndex == 5 ? LO.ParagraphUnitConverter.PoundToPixel(val) : _lineSpcacePixelVal * val;

            // A multiple equal to 1, 1.5, 2 or 2.5 is stored with format 0, 1, 2 or 3 instead of
            // 6. The pixel spacing was already computed above and is not changed by this step.
            // Example: 1.5 on a 30 px line saves format 1 with 45 px.
            if (oriSelectIndex == 4)
            {
                if (val == 1)
                {
                    selectIndex = 0;
                }
                else if (val == 1.5f)
                {
                    selectIndex = 1;
                }
                else if (val == 2)
                {
                    selectIndex = 2;
                }
                else if (val == 2.5f)
                {
                    selectIndex = 3;
                }
    
            }
           
            // Logs the computed values before they are applied.
            LogHelper.Log("当前值：对齐方式：" + justify);
            LogHelper.Log("文本之前：" + leftPadding + ", 特殊格式：" + specialFormat + ", 度量值：" + specialPadding);
            LogHelper.Log("段前:" + paragraphSpacingBeforePadding + ", 段后：" + paragraphSpacingAfterPadding + ", 行距：" + selectIndex + ", 设置值:" + lineSpacing);


            var paragraphExtend = new ParagraphExtend();
            paragraphExtend.justify = (Justify) justify;
            paragraphExtend.paddingLeft = leftPadding;
            paragraphExtend.specialFormatType = (SpecialFormat)specialFormat;
            paragraphExtend.measurementsValue = specialPadding;
            paragraphExtend.beforeParagraphLineSpacing = paragraphSpacingBeforePadding;
            paragraphExtend.afterParagraphLineSpacing = paragraphSpacingAfterPadding;
            paragraphExtend.lineSpacingFormat = (LineSpacingFormat)selectIndex;
            paragraphExtend.lineSpacing = lineSpacing;

            SetParagraphExtend(paragraphExtend);
        }
        /// <summary>
        /// Applies the recorded options of the given extend to each selected paragraph's own
        /// paragraphExtend. Options that were not recorded keep each paragraph's existing value, so
        /// a mixed selection is overwritten only where the user edited. The selection is
        /// re-collected here, and an empty paragraph list returns before any undo record is
        /// started.
        /// </summary>
        private void SetParagraphExtend(ParagraphExtend paragrphExtend)
        {
            var editTextItemDict = DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText();
            var paragraphList = ParagraphUtility.GetSelectParagraph(editTextItemDict.Values.ToList());

            if (paragraphList.Count <= 0)
                return;

            UndoRedoItemTextModify undoRedo;
            // Recording starts before any paragraph is modified, so the undo step captures the old
            // state.
            OnStartChangeTextProperty(editTextItemDict, true, out undoRedo);

            for (int i = 0; i < paragraphList.Count; i++)
            {
                Paragraph paragraph = paragraphList[i];
                if (OptionIsValueChanged(OptionType.AllignType))
                {
                    paragraph.paragraphExtend.justify = paragrphExtend.justify; //改变 对其方式
                }

                if (OptionIsValueChanged(OptionType.IndentBeforeText))
                {
                    paragraph.paragraphExtend.paddingLeft = paragrphExtend.paddingLeft;
                }
                if (OptionIsValueChanged(OptionType.SpecialFormat))
                {
                    paragraph.paragraphExtend.specialFormatType = paragrphExtend.specialFormatType;

                    // 默认度量值
                    paragraph.paragraphExtend.measurementsValue = paragrphExtend.measurementsValue; ;
                }
                if (OptionIsValueChanged(OptionType.Measurements))
                {
                    paragraph.paragraphExtend.measurementsValue = paragrphExtend.measurementsValue; //度量值
                }
                if (OptionIsValueChanged(OptionType.SpacingBeforePara))
                {
                    paragraph.paragraphExtend.beforeParagraphLineSpacing = paragrphExtend.beforeParagraphLineSpacing; //段前
                }
                if (OptionIsValueChanged(OptionType.SpacingAfterPara))
                {
                    paragraph.paragraphExtend.afterParagraphLineSpacing = paragrphExtend.afterParagraphLineSpacing; //段后

                }
                // Line-spacing format and value are written together because the value's meaning
                // depends on the format. Editing either the dropdown or the box writes both.
                if (OptionIsValueChanged(OptionType.RowSpacing) || OptionIsValueChanged(OptionType.SetupValue))
                {
                    paragraph.paragraphExtend.lineSpacingFormat = paragrphExtend.lineSpacingFormat; //行距格式
                    paragraph.paragraphExtend.lineSpacing = paragrphExtend.lineSpacing; //行距值
                }

            }
            // Called after the loop, so containers are updated and the undo record is closed once
            // for the whole selection.
            OnEndChangeTextProperty(editTextItemDict, undoRedo);

        }

        #region
        /// <summary>
        /// With recodeChange false, no undo record is created and undoRedo stays null, which
        /// OnEndChangeTextProperty treats as nothing to register.
        /// </summary>
        private void OnStartChangeTextProperty(Dictionary<BaseInstance, List<ItemText>> editItemTexts, bool recodeChange, out UndoRedoItemTextModify undoRedo)
        {
            undoRedo = null;
            if (recodeChange)
            {
                undoRedo = new UndoRedoItemTextModify();
                undoRedo.StartRecord(editItemTexts);
            }

        }

        private void OnEndChangeTextProperty(Dictionary<BaseInstance, List<ItemText>> editItemTexts, UndoRedoItemTextModify undoRedo)
        {
            // Containers and borders are updated whether or not an undo record exists. Only a
            // record reported valid after EndRecord is pushed to the undo stack, followed by a
            // page snapshot when a file is open and then the onDlgParagraphTextChange callback;
            // otherwise none of these happen.
            DependencyInjection.Container.Resolve<TextSelection>().UpdateItemTextConainterAndAutoAdjustBorder(editItemTexts);
            if (undoRedo != null)
            {
                undoRedo.EndRecord();
                if (undoRedo.IsVaild())
                {
                    UndoRedoManager.Instance.AddOperation(undoRedo);
                    if (FileManager.Instance.CurrentFile != null)
                    {
                        SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.CurrentPage);
                    }
                    if (Text3DUtility.onDlgParagraphTextChange != null)
                    {
                        Text3DUtility.onDlgParagraphTextChange();
                    }
                }
            }
        }

        #endregion

        #endregion

        #region 语言函数定义

        /// <summary>
        /// Writes the localized labels and dropdown option texts. Option texts are replaced only
        /// when each dropdown has the expected count (5, 3 and 5). The caption is reassigned
        /// because changing an option's text does not update the caption already shown.
        /// </summary>
        protected override void SetLanguage()
        {
            base.SetLanguage();

            _txtTitle.text = MultiLanguageDef.Common_Paragraph;
            _txtSetupCommonTitle.text = MultiLanguageDef.Paragraph_Common;
            _txtSetupCommonOption.text = MultiLanguageDef.Paragraph_Alignment + ":";
            _txtSetupIndentationTitle.text = MultiLanguageDef.Paragraph_Indentation;
            _txtSetupIndentationOption0.text = MultiLanguageDef.Paragraph_BeforeText + ":";
            _txtSetupIndentationOption1.text = MultiLanguageDef.Paragraph_SpecailFormat + ":";
            _txtSetupIndentationOption2.text = MultiLanguageDef.Paragraph_Metric + ":";
            _txtSetupSpacingTitle.text = MultiLanguageDef.Paragraph_Spacing;
            _txtSetupSpacingOption0.text = MultiLanguageDef.Paragraph_Before + ":";
            _txtSetupSpacingOption1.text = MultiLanguageDef.Paragraph_LineSpacing + ":";
            _txtSetupSpacingOption2.text = MultiLanguageDef.Paragraph_Setting + ":";
            _txtSetupSpacingOption3.text = MultiLanguageDef.Paragraph_After + ":";
            _txtBtnOk.text = MultiLanguageDef.Common_Confirm;
            _txtBtnCancel.text = MultiLanguageDef.Common_Cancel;

            if (_alignType.options.Count == 5)
            {
                // This option order defines the indices cast to Justify on save: left, right,
                // both, center, scattered.
                _alignType.options[0].text = MultiLanguageDef.Paragraph_AlignLeft;
                _alignType.options[1].text = MultiLanguageDef.Paragraph_AlignRight;
                _alignType.options[2].text = MultiLanguageDef.Paragraph_AlignBoth;
                _alignType.options[3].text = MultiLanguageDef.Paragraph_Center;
                _alignType.options[4].text = MultiLanguageDef.Paragraph_Scattered;
                _alignType.captionText.text = _alignType.options[_alignType.value].text;
            }

            if (_specialFormat.options.Count == 3)
            {
                _specialFormat.options[0].text = MultiLanguageDef.Paragraph_No;
                _specialFormat.options[1].text = MultiLanguageDef.Paragraph_IndentationFirstLine;
                _specialFormat.options[2].text = MultiLanguageDef.Paragraph_HangingIndentation;
                _specialFormat.captionText.text = _specialFormat.options[_specialFormat.value].text;
            }
            if (_rowSpacing.options.Count == 5)
            {
                // The RowSpacing handler, LoadParagraphSetup and SaveParagraphSetup rely on these
                // indices 0 to 4: 3 is fixed value and 4 is multiple.
                _rowSpacing.options[0].text = MultiLanguageDef.Paragraph_SingleRowSpacing;
                _rowSpacing.options[1].text = MultiLanguageDef.Paragraph_OneHalfLineSpacing;
                _rowSpacing.options[2].text = MultiLanguageDef.Paragraph_DoubleLineSpacing;
                _rowSpacing.options[3].text = MultiLanguageDef.Paragraph_FixedValue;
                _rowSpacing.options[4].text = MultiLanguageDef.Paragraph_MultiLineSpacing;
                _rowSpacing.captionText.text = _rowSpacing.options[_rowSpacing.value].text;
            }

            // Titles are resized after their text changes, so the background fits the new
            // language.
            AutoUpdateTitle(_txtSetupCommonTitle);
            AutoUpdateTitle(_txtSetupIndentationTitle);
            AutoUpdateTitle(_txtSetupSpacingTitle);

            //重新注册  _dictInputs
            LineTextAttributeSetter();
            // Rebuilds the input setters after localization, which replaces the four fixed-range
            // input setters with new instances.
            LineAttributeSetter();

        }
        #endregion

        #region 辅助函数定义

        //动态调整title背景框大小
        private const float width_Title = 16f;
        //动态调整title背景框大小
        private void AutoUpdateTitle(Text titleText)
        {
            if (titleText != null)
            {
                var parentRectTrans = titleText.transform.parent.GetComponent<RectTransform>();
                if (parentRectTrans != null)
                {

                    // Width is the text's preferred width, raised by 1 only when it is exactly an
                    // odd whole number, plus 16 of padding. For example, 73 gives 90, 72 gives 88,
                    // and 72.5 gives 88.5 because 72.5 % 2 is 0.5. The height is kept.
                    parentRectTrans.sizeDelta = new Vector2((titleText.preferredWidth % 2 == 1 ? titleText.preferredWidth + 1 : titleText.preferredWidth) + width_Title, parentRectTrans.sizeDelta.y);
                }
            }

        }

        #endregion

        #region MonoBehavior回调

        //标题拖拽回调
        private void OnDragTitle(PointerEventData eventData)
        {
            // Adds the pointer's frame delta to the container's anchored position; the offset is
            // cleared the next time CompoentRegister runs.
            _containerRT.anchoredPosition += eventData.delta;
        }

        #endregion

        #region 模态接口
        public void RegisterModal()
        {
            // Paired with UnregisterModal, which OnExit calls.
            ModalProxy.Instance.RegisterModal(this);
        }

        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }
        #endregion


        #region 成员方法
        private void SetOptionValueChange(OptionType type)
        {
            // Each option is recorded once; duplicates are ignored. Any newly recorded option sets
            // OK to interactable.
            if (!_changeValueOption.Contains(type))
            {
                _changeValueOption.Add(type);
                if (_btnOK != null)
                {
                    _btnOK.interactable = true;
                }
            }
        }

        private bool OptionIsValueChanged(OptionType type)
        { 
            // Read by SetParagraphExtend to decide which fields to copy.
            return _changeValueOption.Contains(type);
        }
        #endregion
    }

}
