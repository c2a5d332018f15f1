/*
 * Drives a paragraph toolbar for selected 3D text in Unity, covering alignment, bullets,
 * numbering, line spacing and indent. Every refresh resolves TextSelection from the container and
 * collects the edited ItemTexts. It then sets each button's interactable and highlighted state
 * from the supported functions and from the values the selected paragraphs share. Each action gets
 * the selected paragraphs, optionally opens an undo record in OnStartChangeTextProperty, edits
 * Paragraph fields, and closes with OnEndChangeTextProperty, which refreshes the text boxes and,
 * when recording, commits undo and snapshots the page. Dropdown dialogs preview against a shared
 * snapshot that is restored before each apply.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using ND3DPPTCommon;
using GalroRo;
using EltaTix.UndoRedoOperations;
using SylaTec;
using SylaTec.LO;
using PriviZo.DataProvider.BaseData;
using static PriviZo.Form.Drag.FormItemDrag;
using PriviZo.Form.Events;
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.Statistic;
using PriviZo.UndoRedo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ParagraphUnitConverter = SylaTec.LO.ParagraphUnitConverter;

namespace EltaTix
{
    /// <summary>
    /// Overrides OnInitialise, OnEnable, OnDisable, RefreshPanel, InteractableAll and SetLanguage
    /// from MenuBarBase. It keeps no copy of the selection: every refresh and every action reads
    /// the selection again from TextSelection.
    /// </summary>
    internal sealed class ParagraphMenuBar : MenuBarBase
    {
        /// <summary>
        /// The three RectTransforms are cached from the dropdown-opening buttons and handed to
        /// DlgTextNumber and DlgLineSpacing as the panel anchor. Each stays null when its button
        /// was not found, since it is assigned only inside the null check in OnInitialise.
        /// </summary>
        private RectTransform    _moreMarkBtnRT;
        private RectTransform    _moreIdentifierBtnRT;
        private RectTransform    _lineSpacingBtnRT;
        /// <summary>
        /// Buttons are resolved by hierarchy path in OnInitialise and may be null. SelectButton and
        /// DeSelectButton skip a null button, and SetLanguage adds no hover tips at all when any
        /// one of them is null.
        /// </summary>
        private Button           _btnAlignLeft;
        private Button           _btnAlignMiddle;
        private Button           _btnAlignRight;
        private Button           _btnAlignBlock;
        private Button           _btnAlignStretch;
        private Button           _btnMarks;
        private Button           _btnMoreMark;  
        private Button           _btnIdentifier;
        private Button           _btnMoreIdentifier;
        private Button           _btnLineSpacing;
        private Button           _btnDecreaseIndent;
        private Button           _btnIncreaseIndent;
        
        /// <summary>
        /// Set on pointer-down of the bullet dropdown button when a DlgTextNumber exists and this
        /// bar opened it for bullets. OnMoreTextMark then skips opening, so a press made while that
        /// dialog is showing does not open it again. WaitResetMark clears it only at end of frame
        /// after pointer-up, so the click raised for the same press still reads it.
        /// </summary>
        private bool _isMouseDownCloseMark = false;
        /// <summary>
        /// True from opening the bullet dialog until that dialog's onExitAction runs. It separates
        /// a DlgTextNumber opened from the bullet button from one opened from the numbering button,
        /// because both use the same dialog type.
        /// </summary>
        private bool _isShowMarkDlg = false;
        
        /// <summary>
        /// Same pair of flags as the bullet ones, used for the numbering dropdown button and the
        /// DlgTextNumber it opens.
        /// </summary>
        private bool _isMouseDownCloseIdentifier = false;
        private bool _isShowIdentifierDlg = false;

        /// <summary>
        /// Unlike the numbering flags, this has no companion show flag: it is true whenever any
        /// DlgLineSpacing exists at pointer-down.
        /// </summary>
        private bool _isMouseDownLineSpacing = false;
        
        /// <summary>
        /// Snapshot from TextPreviewHelper.RecordPreviewText, taken when a bullet, numbering or
        /// line-spacing dialog opens. Every dialog callback restores from it before applying, so
        /// successive previews start from the pre-dialog text instead of stacking. It is dropped on
        /// Set, on CancelAndClosePanel and in OnDisable. All three dialogs share it, so opening one
        /// replaces another's snapshot.
        /// </summary>
        private List<TextPreviewHelper.RecordInfo> _tempRecordInfo = null;
        
        protected override void OnInitialise()
        {
            // Base initialisation runs first, then each button is bound to its click handler by
            // path. The bullet dropdown, numbering dropdown and line-spacing buttons also get
            // pointer-down and pointer-up listeners and a cached RectTransform, but only when the
            // button was found.
            base.OnInitialise();
            // 获取 UI 元素
            _btnAlignLeft      = BindButton("Top/BtnAlignLeft", OnAlignLeft);
            _btnAlignMiddle    = BindButton("Top/BtnAlignMiddle", OnAlignMiddle);
            _btnAlignRight     = BindButton("Top/BtnAlignRight", OnAlignRight);
            _btnAlignBlock     = BindButton("Top/BtnAlignBlock", OnAlignBlock);
            _btnAlignStretch   = BindButton("Top/BtnAlignStretch", OnAlignStretch);
            _btnMarks          = BindButton("Top/Marks/BtnMarks", OnTextMark);
            _btnMoreMark       = BindButton("Top/Marks/BtnMore", OnMoreTextMark);
            if (_btnMoreMark != null)
            {
                _moreMarkBtnRT = _btnMoreMark.transform as RectTransform;
                PointerDownEventListener.Get(_btnMoreMark.gameObject).AddListener(OnMouseDownMoreTextMark);
                PointerUpEventListener.Get(_btnMoreMark.gameObject).AddListener(OnMouseUpMoreTextMark);
            }
            _btnIdentifier        = BindButton("Top/Identifier/BtnIdentifier", OnTextNumber);
            _btnMoreIdentifier    = BindButton("Top/Identifier/BtnMore", OnMoreTextNumber);
            if (null != _btnMoreIdentifier)
            {
                _moreIdentifierBtnRT  = _btnMoreIdentifier.transform as RectTransform;
                PointerDownEventListener.Get(_moreIdentifierBtnRT.gameObject).AddListener(OnMouseDownMoreTextIdentifier);
                PointerUpEventListener.Get(_moreIdentifierBtnRT.gameObject).AddListener(OnMouseUpMoreTextIdentifier);
            }
            _btnLineSpacing = BindButton("Top/Rowspacing/BtnRowspacing", OnLineSpacing);
            if (_btnLineSpacing != null)
            {
                _lineSpacingBtnRT = _btnLineSpacing.transform as RectTransform;
                PointerDownEventListener.Get(_btnLineSpacing.gameObject).AddListener(OnMouseDonwLineSpacing);
                PointerUpEventListener.Get(_btnLineSpacing.gameObject).AddListener(OnMouseUpLineSpacing);
            }
            _btnDecreaseIndent = BindButton("Top/BtnDecreaseIndent", OnDecreaseIndent);
            _btnIncreaseIndent = BindButton("Top/BtnIncreaseIndent", OnIncreaseIndent);
        }

        protected override void OnEnable()
        {
            // Each listener added here is removed in OnDisable with the same handler. Most of them
            // just call RefreshPanel, so the button states follow caret, selection, value, form
            // cell, shortcut and paragraph dialog changes. RefreshPanel is also called directly so
            // the bar is current as soon as it is shown.
            base.OnEnable();
            //监听文本编辑完成
            Text3DInputUtility.Instance.AddEnterEditListener(OnEnterEditText);
            Text3DInputUtility.Instance.AddEditEndListener(OnEndEditText);
            Text3DInputUtility.Instance.AddCaretPositionChangeListener(OnTextCaretPositionChange);
            Text3DInputUtility.Instance.AddSelectChangeListener(OnTextSelectChange);
            Text3DInputUtility.Instance.AddValueChangeListener(On3DTextValueChanged);
            FormEventManager.Instance.AddSelectCellChangeListener(OnFormSelectCellChange);
            RefreshPanel();
            Text3DUtility.onShortcutKeyTextChange += OnShortcutKeyTextChange;
            Text3DUtility.onDlgParagraphTextChange += OnDlgParagraphTextChange;
        }
        
        protected override void OnDisable()
        {
            base.OnDisable();
            //移除监听
            Text3DInputUtility.Instance.RemoveEnterEditListener(OnEnterEditText);
            Text3DInputUtility.Instance.RemoveEditEndListener(OnEndEditText);
            Text3DInputUtility.Instance.RemoveCaretPositionChangeListener(OnTextCaretPositionChange);
            Text3DInputUtility.Instance.RemoveSelectChangeListener(OnTextSelectChange);
            Text3DInputUtility.Instance.RemoveValueChangeListener(On3DTextValueChanged);
            FormEventManager.Instance.RemoverSelectCellChangeListener(OnFormSelectCellChange);

            // Drops any pending preview snapshot; the next dialog opened records a new one.
            _tempRecordInfo = null;
            
            Text3DUtility.onShortcutKeyTextChange -= OnShortcutKeyTextChange;
            Text3DUtility.onDlgParagraphTextChange -= OnDlgParagraphTextChange;
        }
        
        /// <summary>
        /// Waits until the end of the current frame before refreshing, so the panel reads the
        /// selection after the rest of that frame's updates. Only the edit-end event uses it.
        /// </summary>
        private IEnumerator DelayRefreshPanel()
        {
            yield return new WaitForEndOfFrame();
            RefreshPanel();
        }
        
        /// <summary>
        /// 刷新面板
        /// </summary>
        protected override void RefreshPanel()
        {
            //判断选中的3D文本
            Dictionary<BaseInstance, List<ItemText>> editItemTexts = DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText();
            // TextSelection is resolved from the dependency container on every refresh, so the
            // panel never works from a stale selection. supports lists which functions the
            // selected text allows.
            List<TextMenuBarSupport> supports = Text3DUtility.GetMenuBarSupportFunc(editItemTexts);
            // An empty selection calls the override, which also passes false to the base class. A
            // non-empty one calls the private overload, which sets only this bar's twelve buttons
            // from supports and does not call the base version.
            if (0 == editItemTexts.Count)
                InteractableAll(false);
            else
            {
                InteractableAll(supports);
            }
            // Highlighting still runs for an empty selection. The align lookup then yields the -1
            // sentinel, the number type is None and the indent range is
            // int.MinValue..int.MaxValue, so nothing is highlighted and both indent buttons get
            // false.
            DealTextEffect(editItemTexts, supports);
        }
        
        /// <summary>
        /// 快捷键引起的3D文本属性变化
        /// </summary>
        private void OnShortcutKeyTextChange()
        {
            RefreshPanel();
        }
        
        private void OnDlgParagraphTextChange()
        {
            RefreshPanel();
        }

        /// <summary>
        /// 处理选中的3D文本属性
        /// </summary>
        /// <param name="editItemTexts"></param>
        /// <param name="supports"></param>
        private void DealTextEffect(Dictionary<BaseInstance, List<ItemText>> editItemTexts, List<TextMenuBarSupport> supports)
        {
            //文本对齐
            Justify align = GetSelectTextAlign(editItemTexts);
            // align holds the one alignment shared by every selected paragraph, or the -1 sentinel
            // when they differ or none is selected. So at most one of the five buttons lights up,
            // and only if the selection supports that alignment.
            SelectButton(_btnAlignLeft,     align == Justify.Left    && SupportFunc(supports, TextMenuBarSupport.LeftAlign));
            SelectButton(_btnAlignMiddle,   align == Justify.Center  && SupportFunc(supports, TextMenuBarSupport.CenterAlign));
            SelectButton(_btnAlignRight,    align == Justify.Right   && SupportFunc(supports, TextMenuBarSupport.RightAlign));
            SelectButton(_btnAlignBlock,    align == Justify.Block   && SupportFunc(supports, TextMenuBarSupport.BlockAlign));
            SelectButton(_btnAlignStretch,  align == Justify.Stretch && SupportFunc(supports, TextMenuBarSupport.StretchAlign));
            //项目编号
            TextNumberType numberType = GetSelectTextNumberType();
            // Bullet and numbering buttons are each highlighted as a pair (main button and its
            // dropdown) from the type shared by all selected paragraphs. A mixed selection yields
            // None, which belongs to neither group.
            SelectButton(_btnMarks,           IsMarks(numberType)      && SupportFunc(supports, TextMenuBarSupport.ItemMark));
            SelectButton(_btnMoreMark,        IsMarks(numberType)      && SupportFunc(supports, TextMenuBarSupport.ItemMark));
            SelectButton(_btnIdentifier,      IsIdentifier(numberType) && SupportFunc(supports, TextMenuBarSupport.ItemIdentifier));
            SelectButton(_btnMoreIdentifier,  IsIdentifier(numberType) && SupportFunc(supports, TextMenuBarSupport.ItemIdentifier));
            //缩进
            GetSelectTextIndex(editItemTexts, out int minIndex, out int maxIndex);
            // Decrease is enabled only when the lowest selected list level is above 0, and
            // increase only while the highest is below 8. For levels {0, 2}, decrease is off and
            // increase is on. Both also need the matching support flag.
            Interactable(_btnDecreaseIndent,  minIndex > 0           && SupportFunc(supports, TextMenuBarSupport.DecreaseIndent));
            Interactable(_btnIncreaseIndent,  maxIndex < 8           && SupportFunc(supports, TextMenuBarSupport.IncreaseIndent));
        }

        /// <summary>
        /// 全部能否交互
        /// </summary>
        /// <param name="interactable"></param>
        protected override void InteractableAll(bool interactable)
        {
            // Passes the flag on to the base class as well; RefreshPanel uses this version only
            // for an empty selection.
            base.InteractableAll(interactable);
            Interactable(_btnAlignLeft,     interactable);
            Interactable(_btnAlignMiddle,   interactable);
            Interactable(_btnAlignRight,    interactable);
            Interactable(_btnAlignBlock,    interactable);
            Interactable(_btnAlignStretch,  interactable);
            Interactable(_btnMarks,         interactable);
            Interactable(_btnMoreMark,      interactable);
            Interactable(_btnIdentifier,    interactable);
            Interactable(_btnMoreIdentifier,interactable);
            Interactable(_btnLineSpacing,   interactable);
            Interactable(_btnDecreaseIndent,interactable);
            Interactable(_btnIncreaseIndent,interactable);
        }

        private void InteractableAll(List<TextMenuBarSupport> supports)
        {
            // Each button's interactable state is just whether its function appears in supports.
            // The bullet and numbering dropdowns share the flag of their main button.
            Interactable(_btnAlignLeft,      SupportFunc(supports, TextMenuBarSupport.LeftAlign));
            Interactable(_btnAlignMiddle,    SupportFunc(supports, TextMenuBarSupport.CenterAlign));
            Interactable(_btnAlignRight,     SupportFunc(supports, TextMenuBarSupport.RightAlign));
            Interactable(_btnAlignBlock,     SupportFunc(supports, TextMenuBarSupport.BlockAlign));
            Interactable(_btnAlignStretch,   SupportFunc(supports, TextMenuBarSupport.StretchAlign));
            Interactable(_btnMarks,          SupportFunc(supports, TextMenuBarSupport.ItemMark));
            Interactable(_btnMoreMark,       SupportFunc(supports, TextMenuBarSupport.ItemMark));
            Interactable(_btnIdentifier,     SupportFunc(supports, TextMenuBarSupport.ItemIdentifier));
            Interactable(_btnMoreIdentifier, SupportFunc(supports, TextMenuBarSupport.ItemIdentifier));
            Interactable(_btnLineSpacing,    SupportFunc(supports, TextMenuBarSupport.LineSpacing));
            Interactable(_btnDecreaseIndent, SupportFunc(supports, TextMenuBarSupport.DecreaseIndent));
            Interactable(_btnIncreaseIndent, SupportFunc(supports, TextMenuBarSupport.IncreaseIndent));
        }

        private bool SupportFunc(List<TextMenuBarSupport> supports, TextMenuBarSupport func)
        {
            // A null supports list counts as no function supported, so every button that depends
            // on it is disabled instead of throwing.
            return null != supports && supports.Contains(func);
        }
        
        /// <summary>
        /// 左对齐
        /// </summary>
        private void OnAlignLeft()
        {
            // Each alignment handler wraps SetAlign in a profiler record and then raises its own
            // statistic event; SetAlign does the actual work.
            ProfilerLog.StartRecord("文本-左对齐");
            SetAlign(Justify.Left);
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.TextPanel_LeftAlign]);
            ProfilerLog.EndRecord();
        }

        /// <summary>
        /// 居中对齐
        /// </summary>
        private void OnAlignMiddle()
        {
            ProfilerLog.StartRecord("文本-居中对齐");
            SetAlign(Justify.Center);
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.TextPanel_CenterAlign]);
            ProfilerLog.EndRecord();
        }

        /// <summary>
        /// 右对齐
        /// </summary>
        private void OnAlignRight()
        {
            ProfilerLog.StartRecord("文本-右对齐");
            SetAlign(Justify.Right);
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.TextPanel_RightAlign]);
            ProfilerLog.EndRecord();
        }

        /// <summary>
        /// 两端对齐
        /// </summary>
        private void OnAlignBlock()
        {
            ProfilerLog.StartRecord("文本-两端对齐");
            SetAlign(Justify.Block);
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.TextPanel_BlockAlign]);
            ProfilerLog.EndRecord();
        }

        /// <summary>
        /// 分散对齐
        /// </summary>
        private void OnAlignStretch()
        {
            ProfilerLog.StartRecord("文本-分散对齐");
            SetAlign(Justify.Stretch);
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.TextPanel_StretchAlign]);
            ProfilerLog.EndRecord();
        }

        /// <summary>
        /// 设置对齐
        /// </summary>
        /// <param name="justify"></param>
        private void SetAlign(Justify justify)
        {
            //找到对应的3D文本框
            Dictionary<BaseInstance, List<ItemText>> editItemTexts = DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText();
            // Groups the selected paragraphs by the ItemText that owns them, so the whole-text
            // check below can compare counts per text box.
            Dictionary<ItemText, List<Paragraph>> selectParagraphs = ParagraphUtility.GetSelectParagraphByItem2(editItemTexts.Values.ToList());
            // With no selected paragraph, nothing is changed and no undo record is started.
            if (0 < selectParagraphs.Count)
            {
                OnStartChangeTextProperty(editItemTexts, true, out UndoRedoItemTextModify undoRedo);
                //设置所有选中段落的对齐方式
                foreach (var pair in selectParagraphs)
                {
                    // Every selected paragraph gets the new alignment, and one undo record spans
                    // all text boxes.
                    for (int i = 0; i < pair.Value.Count; ++i)
                    {
                        pair.Value[i].justify = justify;
                    }
                    //判断是否整个段落都选中，如果整段文本都选中，将对齐记录在段落扩展数据上
                    if (pair.Key.ParagraphInfo.Count == pair.Value.Count)
                    {
                        // Runs only when the selected count equals the text box's paragraph count.
                        // With 3 paragraphs and 2 selected, only the paragraphs change; with 3 of
                        // 3, the alignment is also written to the ItemText's ParagraphExtend.
                        pair.Key.ParagraphExtend.justify = justify;
                    }
                }
                OnEndChangeTextProperty(editItemTexts, undoRedo);
            }
        }

        /// <summary>
        /// 设置项目编号
        /// </summary>
        private void OnTextMark()
        {
            // Acts as a toggle. If every selected paragraph already has a bullet type, bullets are
            // removed; otherwise the Symbol bullet is applied.
            if (IsMarks(GetSelectTextNumberType()))
            {
                // A selection mixing two bullet types reads as None, so a press on it applies
                // Symbol to all of them rather than clearing them.
                SetTextNumber(TextNumberType.None, true);
            }
            else
            {
                SetTextNumber(TextNumberType.Symbol, true);
            }
        }

        /// <summary>
        /// Opens the bullet dialog unless this press was found to close it. The snapshot is taken
        /// before opening, so any preview the dialog applies can be rolled back through
        /// OnSetMoreTextNumber.
        /// </summary>
        private void OnMoreTextMark()
        {
            if (!_isMouseDownCloseMark)
            {
                _tempRecordInfo = TextPreviewHelper.RecordPreviewText();
                DlgTextNumber dlgTextNumber = UIManager.Instance.Open<DlgTextNumber>();
                // true selects the bullet panel (OnMoreTextNumber passes false for numbering). The
                // shared type of the selection, None when mixed, is passed along, and
                // OnSetMoreTextNumber receives every callback.
                dlgTextNumber.ShowTextNumberPanel(_moreMarkBtnRT, true, GetSelectTextNumberType(), OnSetMoreTextNumber);
                _isShowMarkDlg = true;
                dlgTextNumber.onExitAction += d =>
                {
                    _isShowMarkDlg = false;
                };
            }
        }
        
        private void OnMouseDownMoreTextMark(PointerEventData eventData)
        {
            // True only if a DlgTextNumber exists and it was opened from the bullet button. When
            // the open dialog came from the numbering button, pressing here still opens the bullet
            // panel.
            _isMouseDownCloseMark = null != UIManager.Instance.GetExistDlg<DlgTextNumber>() && _isShowMarkDlg;
        }

        private void OnMouseUpMoreTextMark(PointerEventData eventData)
        {
            // Resets through a coroutine at end of frame rather than immediately, so the click
            // event for this press still sees the flag set on pointer-down.
            Task.CreateTask(WaitResetMark(), true);
        }

        private IEnumerator WaitResetMark()
        {
            yield return new WaitForEndOfFrame();
            _isMouseDownCloseMark = false;
        }

        private void OnTextNumber()
        {
            // Acts as a toggle, like OnTextMark. The default numbering type applied is
            // LowercaseRightParenthesis.
            if (IsIdentifier(GetSelectTextNumberType()))
            {
                SetTextNumber(TextNumberType.None, true);
            }
            else
            {
                // As with bullets, a selection mixing two numbering types reads as None and gets
                // LowercaseRightParenthesis.
                SetTextNumber(TextNumberType.LowercaseRightParenthesis, true);
            }
        }

        private void OnMoreTextNumber()
        {
            // Same guard and snapshot as the bullet dropdown, with false selecting the numbering
            // panel and the same OnSetMoreTextNumber callback.
            if (!_isMouseDownCloseIdentifier)
            {
                _tempRecordInfo = TextPreviewHelper.RecordPreviewText();
                DlgTextNumber dlgTextNumber = UIManager.Instance.Open<DlgTextNumber>();
                dlgTextNumber.ShowTextNumberPanel(_moreIdentifierBtnRT, false, GetSelectTextNumberType(), OnSetMoreTextNumber);
                _isShowIdentifierDlg = true;
                dlgTextNumber.onExitAction += d =>
                {
                    _isShowIdentifierDlg = false;
                };
            }
        }
        
        private void OnMouseDownMoreTextIdentifier(PointerEventData eventData)
        {
            // Mirrors OnMouseDownMoreTextMark, but checks the numbering show flag instead.
            _isMouseDownCloseIdentifier = null != UIManager.Instance.GetExistDlg<DlgTextNumber>() && _isShowIdentifierDlg;
        }

        private void OnMouseUpMoreTextIdentifier(PointerEventData eventData)
        {
            Task.CreateTask(WaitResetIdentifier(), true);
        }

        private IEnumerator WaitResetIdentifier()
        {
            yield return new WaitForEndOfFrame();
            _isMouseDownCloseIdentifier = false;
        }
        
        /// <summary>
        /// Handles every dialog callback. Cancel restores the snapshot and keeps it.
        /// CancelAndClosePanel restores it and drops it. Set restores, applies the type with undo
        /// recording, and drops it. Any other state restores, applies the type without recording,
        /// and keeps the snapshot for the next preview.
        /// </summary>
        private void OnSetMoreTextNumber(TextNumberType numberType, DlgTextNumber.State state)
        {
            if (state == DlgTextNumber.State.Cancel || state == DlgTextNumber.State.CancelAndClosePanel)
            {
                //恢复预览之前的
                TextPreviewHelper.RestorePreviewText(_tempRecordInfo, true);
            }
            else
            {
                //恢复3D文本框预览之前的
                TextPreviewHelper.RestorePreviewText(_tempRecordInfo, false);
                // The type is applied to the restored text, so each preview replaces the previous
                // one rather than adding to it; only Set records undo and profiling.
                SetTextNumber(numberType, state == DlgTextNumber.State.Set);
            }
            if (state == DlgTextNumber.State.Set || state == DlgTextNumber.State.CancelAndClosePanel)
            {
                _tempRecordInfo = null;
            }
        }
        
        /// <summary>
        /// 设置项目编码
        /// </summary>
        /// <param name="numberType"></param>
        /// <param name="recodeChange"></param>
        private void SetTextNumber(TextNumberType numberType, bool recodeChange)
        {
            // recodeChange is false for dialog previews. That skips the profiler record, the undo
            // record and the panel refresh done in OnEndChangeTextProperty.
            if (recodeChange)
            {
                ProfilerLog.StartRecord("文本-项目符号-" + numberType);
            }
            
            //找到对应的3D文本框
            Dictionary<BaseInstance, List<ItemText>> editItemTexts = DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText();
            // The same list of text-box lists is reused for grouping paragraphs, counting all
            // paragraphs and refreshing the number display.
            List<List<ItemText>> itemTexts = editItemTexts.Values.ToList();
            Dictionary<ItemText, List<Paragraph>> selectParagraphs = ParagraphUtility.GetSelectParagraphByItem2(itemTexts);
            if (0 < selectParagraphs.Count)
            {
                OnStartChangeTextProperty(editItemTexts, recodeChange, out UndoRedoItemTextModify undoRedo);
                
                //设置所有选中段落的编码类型，如果备选段落跨段落，项目编号的优先级：最小段落中设置的阿拉伯数字大于最大段落
                //如果用户希望最大段落的阿拉伯数字生效，需要先设置最大段落的，然后从最大段落往最小段落设置
                foreach (var pair in selectParagraphs)
                {
                    //表示可以delete的ItemText
                    if (pair.Value.Count == 0)
                        continue;
                    // minIndex and maxIndex track the lowest and highest paragraph index in this
                    // text box's selection, so the sync below starts from the first paragraph
                    // outside the selected range.
                    int minIndex = int.MaxValue;
                    int maxIndex = int.MinValue;
                    for (int i = 0; i < pair.Value.Count; ++i)
                    {
                        pair.Value[i].textNumberInfo.NumberType = numberType;  //设置选中段落的紧凑格式
                        pair.Value[i].paragraphExtend.numberType = numberType; //将编码格式记录到段落扩展信息用于切换编号组件时段落信息保持一致
                        
                        if (numberType != TextNumberType.None)    //如果设置了编码，悬挂/首行缩进失效
                        {
                            pair.Value[i].paragraphExtend.specialFormatType = SpecialFormat.None;
                            //如果折叠了编辑列表层级，重置
                            if (pair.Value[i].textNumberInfo.ListLevel == 0)
                            {
                                // For a paragraph at list level 0, setting any number type resets
                                // both paddingLeft and measurementsValue to the same fixed value.
                                // Paragraphs at higher levels keep their padding.
                                pair.Value[i].paragraphExtend.paddingLeft = pair.Value[i].paragraphExtend.measurementsValue = 26.9287f;
                            }
                        }
                        
                        if (pair.Value[i].index < minIndex)
                        {
                            minIndex = pair.Value[i].index;
                        }
                        if (pair.Value[i].index > maxIndex)
                        {
                            maxIndex = pair.Value[i].index;
                        }
                    }
                    // Walks the selection from last to first, calling the sync with the whole
                    // selection's range for each numbered paragraph. The first selected paragraph
                    // is handled last, so its type and symbol overwrite what later ones wrote into
                    // neighbouring paragraphs.
                    for (int i = pair.Value.Count - 1; i >= 0; --i)
                    {
                        TextNumber textNumber = pair.Value[i].textNumberInfo;
                        //如果段落没有编号，（有编号不会影响上级编号，只会影响下级编号或同级编号）继续
                        if (!textNumber.IsProjectNumberFunc() || textNumber.NumberType == TextNumberType.None)
                            continue;
                        //传递下级编号或同级编号
                        SyncSameListLevelTextNumber(textNumber, pair.Key, minIndex, maxIndex);
                    }
                }
                //如果设置的段落属于所有段落，同步下数据到itemText的段落扩展上，为了清除或重置默认样式记录的编号信息
                int sum = 0;
                // Adds up the paragraph counts of every text box; a text box whose ParagraphInfo
                // is null adds nothing.
                for (int i = 0; i < itemTexts.Count; ++i)
                {
                    for (int j = 0; j < itemTexts[i].Count; ++j)
                    {
                        if (null != itemTexts[i][j].ParagraphInfo)
                        {
                            sum += itemTexts[i][j].ParagraphInfo.Count;
                        }
                    }
                }
                // Compares that total with the selected paragraphs across all text boxes. With
                // text boxes of 3 and 2 paragraphs and all 5 selected, every ItemText's
                // ParagraphExtend gets the new type; with 4 selected, none does.
                if (sum == selectParagraphs.Values.Sum(p => p.Count))
                {
                    for (int i = 0; i < itemTexts.Count; ++i)
                    {
                        for (int j = 0; j < itemTexts[i].Count; ++j)
                        {
                            itemTexts[i][j].ParagraphExtend.numberType = numberType;
                        }
                    }
                }
                //更新编号显示
                UpdateTextNumber(itemTexts);
                // Numbers are recomputed before this call, so the container refresh and the end of
                // the undo record both come after the updated display.
                OnEndChangeTextProperty(editItemTexts, undoRedo);
            }
            if (recodeChange)
            {
                ProfilerLog.EndRecord();
            }
        }

        /// <summary>
        /// Same reopen guard and snapshot as the numbering dropdowns. The dialog gets the spacing
        /// shared by the selection, or 0 when it is mixed or empty.
        /// </summary>
        private void OnLineSpacing()
        {
            if (!_isMouseDownLineSpacing)
            {
                _tempRecordInfo = TextPreviewHelper.RecordPreviewText();
                DlgLineSpacing dlg = UIManager.Instance.Open<DlgLineSpacing>();
                dlg.ShowLineSpacingPanel(_lineSpacingBtnRT, GetSelectTextLineSpacing(), OnTextLineSpacingChnage);
            }
        }

        private void OnMouseDonwLineSpacing(PointerEventData eventData)
        {
            // Any existing DlgLineSpacing at pointer-down suppresses the next open, since no flag
            // records which button opened it.
            _isMouseDownLineSpacing = null != UIManager.Instance.GetExistDlg<DlgLineSpacing>();
        }

        private void OnMouseUpLineSpacing(PointerEventData eventData)
        {
            Task.CreateTask(WaitResetLineSpacing(), true);
        }

        private IEnumerator WaitResetLineSpacing()
        {
            yield return new WaitForEndOfFrame();
            _isMouseDownLineSpacing = false;
        }
        
        /// <summary>
        /// Follows the same state handling as OnSetMoreTextNumber. Both cancel states restore the
        /// snapshot; Set and preview states restore and then apply; only Set and
        /// CancelAndClosePanel clear the snapshot.
        /// </summary>
        private void OnTextLineSpacingChnage(float lineSpacing, DlgLineSpacing.State state)
        {
            if (state == DlgLineSpacing.State.Cancel || state == DlgLineSpacing.State.CancelAndClosePanel)
            {
                //恢复3D文本框预览之前的
                TextPreviewHelper.RestorePreviewText(_tempRecordInfo, true);
            }
            else
            {
                bool            isSetEvent = state == DlgLineSpacing.State.Set;
                if (isSetEvent)
                {
                    ProfilerLog.StartRecord("文本-设置行间距-" + lineSpacing);
                }
                
                //恢复3D文本框预览之前的
                TextPreviewHelper.RestorePreviewText(_tempRecordInfo, false);
                //获取选中文本框的所有收应段落
                Dictionary<BaseInstance, List<ItemText>> editItemTexts = DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText();
                // Uses the flat list of selected paragraphs, because line spacing is written per
                // paragraph with no whole-text-box check.
                List<Paragraph>                         selectParagraphs = ParagraphUtility.GetSelectParagraph(editItemTexts.Values.ToList());
                if (0 < selectParagraphs.Count)
                {
                    OnStartChangeTextProperty(editItemTexts, state == DlgLineSpacing.State.Set, out UndoRedoItemTextModify undoRedo);
                    LineSpacingFormat format = LineSpacingFormat.None;
                    // Known ratios are tagged with a format through Mathf.Approximately, which
                    // tolerates small float error. Any other value, including 1.0 or 1.2, keeps
                    // LineSpacingFormat.None, while the number itself is still stored.
                    if (Mathf.Approximately(lineSpacing, 1.5f))
                        format = LineSpacingFormat.Ratio_1_5;
                    else if (Mathf.Approximately(lineSpacing, 2))
                        format = LineSpacingFormat.Ratio_2_0;
                    else if (Mathf.Approximately(lineSpacing, 2.5f))
                        format = LineSpacingFormat.Ratio_2_5;
                    else if (Mathf.Approximately(lineSpacing, 3))
                        format = LineSpacingFormat.Ratio_3_0;
                    for (int i = 0; i < selectParagraphs.Count; ++i)
                    {
                        // The spacing goes to both the paragraph and its extend data; the format
                        // goes to the extend data only.
                        selectParagraphs[i].lineSpacing = selectParagraphs[i].paragraphExtend.lineSpacing = lineSpacing;
                        selectParagraphs[i].paragraphExtend.lineSpacingFormat = format;
                    }
                    OnEndChangeTextProperty(editItemTexts, undoRedo);
                }
                
                if (isSetEvent)
                {
                    ProfilerLog.EndRecord();
                }
            }
            if (state == DlgLineSpacing.State.Set || state == DlgLineSpacing.State.CancelAndClosePanel)
            {
                _tempRecordInfo = null;
            }
        }

        /// <summary>
        /// 减低缩进
        /// </summary>
        private void OnDecreaseIndent()
        {
            ProfilerLog.StartRecord("文本-减低列表级别");
            // The step is 1.27 centimetres converted to pixels. Only its sign matters for the list
            // level, which moves by exactly one either way.
            SetIndent(-ParagraphUnitConverter.CentimeterToPixel(1.27f));
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.TextPanel_DecreaseIndent]);
            ProfilerLog.EndRecord();
        }

        /// <summary>
        /// 增加缩进
        /// </summary>
        private void OnIncreaseIndent()
        {
            ProfilerLog.StartRecord("文本-增加列表级别");
            SetIndent(ParagraphUnitConverter.CentimeterToPixel(1.27f));
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.TextPanel_IncreaseIndent]);
            ProfilerLog.EndRecord();
        }

        /// <summary>
        /// 设置选中段落落的缩进
        /// </summary>
        /// <param name="indentValue"></param>
        private void SetIndent(float indentValue)
        {
            //找到对应的3D文本框
            Dictionary<BaseInstance, List<ItemText>> editItemTexts = DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText();
            // Groups the selected paragraphs by text box as SetAlign does; with nothing selected,
            // no undo record starts.
            Dictionary<ItemText, List<Paragraph>> selectParagraphs = ParagraphUtility.GetSelectParagraphByItem2(editItemTexts.Values.ToList());
            if (0 < selectParagraphs.Count)
            {
                OnStartChangeTextProperty(editItemTexts, true, out UndoRedoItemTextModify undoRedo);
                //设置所有选中段落的缩进
                foreach (var pair in selectParagraphs)
                {
                    //表示可以delete的ItemText
                    if(pair.Value.Count == 0)
                        continue;
                    int minIndex = int.MaxValue;
                    int maxIndex = int.MinValue;
                    for (int i = 0; i < pair.Value.Count; ++i)
                    {
                        // Level and padding move together, and if either drops below 0, both are
                        // clamped to 0. A paragraph at level 0 that is decreased reaches level -1,
                        // so its level and padding both become 0.
                        if(indentValue < 0) pair.Value[i].textNumberInfo.ListLevel--;
                        else pair.Value[i].textNumberInfo.ListLevel++;
                        pair.Value[i].paragraphExtend.paddingLeft += indentValue;
                        if (pair.Value[i].paragraphExtend.paddingLeft < 0 ||
                            pair.Value[i].textNumberInfo.ListLevel < 0)
                        {
                            pair.Value[i].paragraphExtend.paddingLeft = 0;
                            pair.Value[i].textNumberInfo.ListLevel = 0;
                        }
                        if (pair.Value[i].index < minIndex)
                        {
                            minIndex = pair.Value[i].index;
                        }
                        if (pair.Value[i].index > maxIndex)
                        {
                            maxIndex = pair.Value[i].index;
                        }
                    }
                    // Walks every paragraph from maxIndex down to minIndex by position in
                    // ParagraphInfo, including unselected ones inside that range. It re-derives
                    // the number style of each numbered one at its new level.
                    for (int i = maxIndex; i >= minIndex; --i)
                    {
                        TextNumber textNumber = pair.Key.ParagraphInfo[i].textNumberInfo;
                        //如果段落没有编号，继续
                        if(!textNumber.IsProjectNumberFunc() || textNumber.NumberType == TextNumberType.None)
                            continue;
                        //跨层级同步编号
                        bool isSync = false;
                        // Looks forward from just after the range for the nearest paragraph at the
                        // same level. The first such paragraph ends the search; if it is numbered,
                        // its type and symbol are copied and spread downward from it. A paragraph
                        // at another level also ends the search, unless this one is at level 0.
                        for (int j = maxIndex + 1; j < pair.Key.ParagraphInfo.Count; j++)
                        {
                            TextNumber otherTextNumber = pair.Key.ParagraphInfo[j].textNumberInfo;
                            if (textNumber.ListLevel == otherTextNumber.ListLevel)
                            {
                                if (otherTextNumber.IsProjectNumberFunc())
                                {
                                    textNumber.NumberType = otherTextNumber.NumberType;
                                    textNumber.SymbolChar = otherTextNumber.SymbolChar;
                                    isSync = true;
                                    // Passing 0 as the lower bound makes the upward pass start
                                    // below index 0, so only paragraphs after j are synced.
                                    SyncSameListLevelTextNumber(textNumber, pair.Key, 0, j);
                                }
                                break;
                            }
                            if (textNumber.ListLevel != 0)
                            {
                                break;
                            }
                        }
                        if(!isSync)
                        {
                            // Runs only when the forward search copied nothing. It looks backward
                            // from just before the range by the same rules and, on a match, syncs
                            // upward from j. ParagraphInfo.Count as the upper bound means no
                            // downward pass runs.
                            for (int j = minIndex - 1; j >= 0; j--)
                            {
                                TextNumber otherTextNumber = pair.Key.ParagraphInfo[j].textNumberInfo;
                                if (textNumber.ListLevel == otherTextNumber.ListLevel)
                                {
                                    if (otherTextNumber.IsProjectNumberFunc())
                                    {
                                        textNumber.NumberType = otherTextNumber.NumberType;
                                        textNumber.SymbolChar = otherTextNumber.SymbolChar;
                                        SyncSameListLevelTextNumber(textNumber, pair.Key, j, pair.Key.ParagraphInfo.Count);
                                    }
                                    break;
                                }
                                if (textNumber.ListLevel != 0)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                OnEndChangeTextProperty(editItemTexts, undoRedo);
            }
        }

        /// <summary>
        /// 编号格式跨段落同步
        /// </summary>
        /// <param name="textNumber"></param>
        /// <param name="itemText"></param>
        /// <param name="minParagraphIndex">被监测段落最小位置（当前编号所在段落的最小位置）</param>
        /// <param name="maxParagraphIndex">被监测段落最大位置（当前编号所在段落的最大位置）</param>
        private void SyncSameListLevelTextNumber(TextNumber textNumber, ItemText itemText, int minParagraphIndex, int maxParagraphIndex)
        {
            //向下同步
            for (int i = maxParagraphIndex + 1; i < itemText.ParagraphInfo.Count; ++i)
            {
                // Spreads textNumber's type and symbol downward from after maxParagraphIndex, then
                // upward from before minParagraphIndex. Same-level numbered paragraphs take the
                // values, and the first same-level unnumbered one stops that direction. Another
                // level stops it too, unless textNumber is at level 0. Example: levels [1, 1, 2,
                // 1] with the source at index 0 and max 0 update index 1 and stop at index 2,
                // leaving index 3 alone.
                TextNumber otherTextNumber = itemText.ParagraphInfo[i].textNumberInfo;
                if (textNumber.ListLevel == otherTextNumber.ListLevel)
                {
                    if (otherTextNumber.IsProjectNumberFunc())
                    {
                        otherTextNumber.NumberType = textNumber.NumberType;
                        otherTextNumber.SymbolChar = textNumber.SymbolChar;
                    }
                    else
                    {
                        //阿拉伯数字中断同步
                        break;
                    }
                }
                else if (textNumber.ListLevel != 0)
                {
                    break;
                }
            }
            //向上同步
            for (int i = minParagraphIndex - 1; i >= 0; --i)
            {
                // The upward pass ends with return rather than break; it is the last step, so the
                // effect is the same.
                TextNumber otherTextNumber = itemText.ParagraphInfo[i].textNumberInfo;
                if (textNumber.ListLevel == otherTextNumber.ListLevel)
                {
                    if (otherTextNumber.IsProjectNumberFunc())
                    {
                        otherTextNumber.NumberType = textNumber.NumberType;
                        otherTextNumber.SymbolChar = textNumber.SymbolChar;
                    }
                    else
                    {
                        //阿拉伯数字中断同步
                        return;
                    }
                }
                else if (textNumber.ListLevel != 0)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// 开始修改文本属性
        /// </summary>
        /// <param name="editItemTexts"></param>
        /// <param name="recodeChange">是否记属性改变</param>
        /// <param name="undoRedo">输出参数，记录修改属性的相关信息用于撤销恢复</param>
        private void OnStartChangeTextProperty(Dictionary<BaseInstance, List<ItemText>> editItemTexts, bool recodeChange,
            out UndoRedoItemTextModify undoRedo)
        {
            // undoRedo stays null when not recording, and OnEndChangeTextProperty then skips the
            // panel refresh, the undo entry and the page snapshot. Callers run this before
            // changing any paragraph and OnEndChangeTextProperty after, so the record spans the
            // whole change.
            undoRedo = null;
            if (recodeChange)
            {
                undoRedo = new UndoRedoItemTextModify();
                undoRedo.StartRecord(editItemTexts);
            }
        }
        
        /// <summary>
        /// 结束修改文本属性
        /// </summary>
        /// <param name="editItemTexts"></param>
        /// <param name="undoRedo"></param>
        private void OnEndChangeTextProperty(Dictionary<BaseInstance, List<ItemText>> editItemTexts, UndoRedoItemTextModify undoRedo)
        {
            //刷新选中的文本
            DependencyInjection.Container.Resolve<TextSelection>().UpdateItemTextConainterAndAutoAdjustBorder(editItemTexts);
            //记录修改属性
            if (null != undoRedo)
            {
                // The refresh, EndRecord and the undo entry happen only for recorded changes. A
                // record for which IsVaild is false is not added, and the page snapshot is taken
                // only when a file is open.
                RefreshPanel();
                undoRedo.EndRecord();
                if (undoRedo.IsVaild())
                {
                    UndoRedoManager.Instance.AddOperation(undoRedo);
                    if (null != FileManager.Instance.CurrentFile)
                    {
                        SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.CurrentPage);
                    }
                }
            }
        }

        /// <summary>
        /// 开始编辑文本
        /// </summary>
        private void OnEnterEditText()
        {
            RefreshPanel();
        }
        
        /// <summary>
        /// 结束编辑文本
        /// </summary>
        private void OnEndEditText()
        {
            // Edit end defers the refresh to end of frame through DelayRefreshPanel, while the
            // other events refresh at once.
            StartCoroutine(DelayRefreshPanel());
        }
        
        /// <summary>
        /// 3d文本框中的光标改变
        /// </summary>
        /// <param name="caretPosition"></param>
        private void OnTextCaretPositionChange(int caretPosition)
        {
            RefreshPanel();
        }
        
        /// <summary>
        /// 3d文本框中的选中区间改变
        /// </summary>
        /// <param name="anchorPosition"></param>
        /// <param name="focusPosition"></param>
        private void OnTextSelectChange(int anchorPosition, int focusPosition)
        {
            RefreshPanel();
        }
        
        /// <summary>
        /// 3d文本的RichText属性改变
        /// </summary>
        /// <param name="textTrans"></param>
        /// <param name="text"></param>
        private void On3DTextValueChanged(Transform textTrans, string text)
        {
            RefreshPanel();
        }

        private void OnFormSelectCellChange(SelectedItemCellData cellData)
        {
            RefreshPanel();
        }
        
        /// <summary>
        /// 获取选中文本的行间距
        /// </summary>
        /// <returns></returns>
        private float GetSelectTextLineSpacing()
        {
            // Returns the spacing shared by all selected paragraphs, or 0 when they differ or none
            // is selected: [1.5, 1.5] gives 1.5, and [1.5, 2] gives 0. The comparison is exact,
            // unlike the Mathf.Approximately mapping used when setting.
            float lineSpacing = 0;
            //获取此时属性获取集中模式的渲染参数
            List<Paragraph> paragraphs = ParagraphUtility.GetSelectParagraph(DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText().Values.ToList());
            for (int i = 0; i < paragraphs.Count; ++i)
            {
                if (0 == i)
                {
                    lineSpacing = paragraphs[i].lineSpacing;
                }
                else
                {
                    if (lineSpacing != paragraphs[i].lineSpacing)
                    {
                        lineSpacing = 0;
                        break;
                    }
                }
            }
            return lineSpacing;
        }

        /// <summary>
        /// 获取选中文本的对齐方式
        /// </summary>
        /// <param name="editItemTexts"></param>
        /// <returns></returns>
        private Justify GetSelectTextAlign(Dictionary<BaseInstance, List<ItemText>> editItemTexts)
        {
            // Same pattern as the spacing lookup, with the -1 cast as the mixed-or-empty result.
            // It takes the selection from the caller, so RefreshPanel resolves it once for both
            // alignment and indent.
            Justify align = (Justify)(-1);
            //获取此时属性获取集中模式的渲染参数
            List<Paragraph> paragraphs = ParagraphUtility.GetSelectParagraph(editItemTexts.Values.ToList());
            for (int i = 0; i < paragraphs.Count; ++i)
            {
                if (0 == i)
                {
                    align = paragraphs[i].justify;
                }
                else
                {
                    if (align != paragraphs[i].justify)
                    {
                        align = (Justify)(-1);
                        break;
                    }
                }
            }
            return align;
        }

        /// <summary>
        /// 获取选中段落的缩进
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        private void GetSelectTextIndex(Dictionary<BaseInstance, List<ItemText>> editItemTexts, out int min, out int max)
        {
            // Computes the lowest and highest list level in the selection. With no paragraph, the
            // bounds are swapped to int.MinValue and int.MaxValue, so DealTextEffect's checks (min
            // > 0, max < 8) both fail.
            min = int.MaxValue;
            max = int.MinValue;
            //获取此时属性获取集中模式的渲染参数
            List<Paragraph> paragraphs = ParagraphUtility.GetSelectParagraph(editItemTexts.Values.ToList());
            if(0 == paragraphs.Count)
            {
                min = int.MinValue;
                max = int.MaxValue;
            }
            for (int i = 0; i < paragraphs.Count; ++i)
            {
                if (paragraphs[i].textNumberInfo.ListLevel < min)
                {
                    min = paragraphs[i].textNumberInfo.ListLevel;
                }
                if (paragraphs[i].textNumberInfo.ListLevel > max)
                {
                    max = paragraphs[i].textNumberInfo.ListLevel;
                }
            }
        }

        /// <summary>
        /// 获取选中段落的项目编号
        /// </summary>
        /// <returns></returns>
        private TextNumberType GetSelectTextNumberType()
        {
            // Returns the number type shared by the selection, or None when it is mixed or empty.
            // Unlike the align lookup, it resolves the selection itself, since click handlers call
            // it too.
            TextNumberType type = TextNumberType.None;
            //获取此时属性获取集中模式的渲染参数
            Dictionary<BaseInstance, List<ItemText>> editItemTexts = DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText();
            List<Paragraph> paragraphs = ParagraphUtility.GetSelectParagraph(editItemTexts.Values.ToList());
            for (int i = 0; i < paragraphs.Count; ++i)
            {
                if (0 == i)
                {
                    type = paragraphs[i].textNumberInfo.NumberType;
                }
                else
                {
                    if (type != paragraphs[i].textNumberInfo.NumberType)
                    {
                        type = TextNumberType.None;
                        break;
                    }
                }
            }
            return type;
        }
        
        /// <summary>
        /// 四个标记符号
        /// </summary>
        /// <param name="numberType"></param>
        /// <returns></returns>
        public bool IsMarks(TextNumberType numberType)
        {
            // Eight types count as bullets here; OnTextMark's toggle and the bullet highlight both
            // use this set.
            switch (numberType)
            {
                case TextNumberType.FillBigCircle:
                case TextNumberType.FillSquare:
                case TextNumberType.FillDiamond:
                case TextNumberType.HollowSquare:
                case TextNumberType.Mark:
                case TextNumberType.Arrow:
                case TextNumberType.FillCircle:
                case TextNumberType.Symbol:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 标识符  1. a. A.
        /// </summary>
        /// <param name="numberType"></param>
        /// <returns></returns>
        public bool IsIdentifier(TextNumberType numberType)
        {
            // Seven types count as numbering. A type in neither set, such as None, highlights
            // neither group.
            switch (numberType)
            {
                case TextNumberType.NormalNumber:
                case TextNumberType.CircleNumber:
                case TextNumberType.RomanNumeral:
                case TextNumberType.Capital:
                case TextNumberType.LowercaseRightParenthesis:
                case TextNumberType.Lowercase:
                case TextNumberType.ChineseNumerals:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 更新段落编码显示
        /// </summary>
        private void UpdateTextNumber(List<List<ItemText>> itemTexts)
        {
            // A null list does nothing. For each text box whose root has a focused
            // FlyingText3DInput, numbers are recomputed on the input's ParagraphInfo; otherwise
            // they are recomputed on the ItemText's own. A null Root takes the second path.
            if (null != itemTexts)
            {
                for (int i = 0; i < itemTexts.Count; ++i)
                {
                    List<ItemText> items = itemTexts[i];
                    for (int j = 0; j < items.Count; ++j)
                    {
                        var itemText = items[j];
                        FlyingText3DInput flyingText3DInput = itemText.Root?.GetComponent<FlyingText3DInput>();
                        if (flyingText3DInput != null && flyingText3DInput.IsFocus)
                        {
                            ParagraphHelper.UpdateTextNumber(flyingText3DInput.ParagraphInfo);
                        }
                        else
                        {
                            ParagraphHelper.UpdateTextNumber(itemText.ParagraphInfo);
                        }
                    }
                }
            }
        }

        #region UI Function
        /// <summary>
        /// DealTextEffect calls this to switch a button between its highlighted and normal look.
        /// </summary>
        public void SelectButton(Button button, bool select)
        {
            if(select)  SelectButton(button);
            else DeSelectButton(button);
        }

        private void SelectButton(Button button)
        {
            //选中
            if (button != null)
            {
                // A button without ChangeSelectableSprite is highlighted by tinting its target
                // graphic. One with it swaps sprites and shows a descendant named Frame, if there
                // is one; DeSelectButton undoes each path.
                ChangeSelectableSprite changeSelectableSprite = button.GetComponent<ChangeSelectableSprite>();
                //表示使用color颜色变化
                if (changeSelectableSprite == null)
                {
                    //使用默认的color颜色
                    button.targetGraphic.color = new Color32(200, 255, 255, 255);
                }
                else
                {
                    //使用Transition贴图变化
                    changeSelectableSprite.Change();
                    var f = button.transform.FindDeepChild("Frame", true);
                    if (f != null) f.gameObject.SetActive(true);
                }
            }
        }

        private void DeSelectButton(Button button)
        {
            if (button != null)
            {
                //表示使用color颜色变化
                ChangeSelectableSprite changeSelectableSprite = button.GetComponent<ChangeSelectableSprite>();
                // Resets the tint to white, or restores the sprite and hides the Frame child,
                // matching the way SelectButton highlighted it.
                if (changeSelectableSprite == null)
                {
                    //使用默认的color颜色
                    button.targetGraphic.color = Color.white;
                }
                else
                {
                    //使用Transition贴图变化
                    changeSelectableSprite.Restore();
                    var f = button.transform.FindDeepChild("Frame", true);
                    if (f != null) f.gameObject.SetActive(false);
                }
            }
        }
        #endregion

        protected override void SetLanguage()
        {
            base.SetLanguage();
            // Hover tips are added all or nothing: one missing button skips all twelve. The two
            // dropdown buttons reuse the tip of their main button.
            if (_btnAlignLeft == null || _btnAlignMiddle == null || _btnAlignRight == null || _btnAlignBlock == null
                || _btnAlignStretch == null || _btnMarks == null || _btnMoreMark == null || _btnIdentifier == null
                || _btnMoreIdentifier == null || _btnLineSpacing == null || _btnDecreaseIndent == null
                || _btnIncreaseIndent == null)
            {
                return;
            }
            MouseHoverTip.AddMouseHoverTip(_btnAlignLeft.gameObject, MultiLanguageDef.TIP_BtnAlignLeft, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_btnAlignMiddle.gameObject, MultiLanguageDef.TIP_BtnAlignMiddle, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_btnAlignRight.gameObject, MultiLanguageDef.TIP_BtnAlignRight, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_btnAlignBlock.gameObject, MultiLanguageDef.TIP_BtnAlignBlock, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_btnAlignStretch.gameObject, MultiLanguageDef.TIP_BtnAlignStretch, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_btnMarks.gameObject, MultiLanguageDef.TIP_Marks, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_btnMoreMark.gameObject, MultiLanguageDef.TIP_Marks, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_btnIdentifier.gameObject, MultiLanguageDef.TIP_Identifier, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_btnMoreIdentifier.gameObject, MultiLanguageDef.TIP_Identifier, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_btnLineSpacing.gameObject, MultiLanguageDef.TIP_Rowspacing, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_btnDecreaseIndent.gameObject, MultiLanguageDef.TIP_BtnDecreaseIndent, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_btnIncreaseIndent.gameObject, MultiLanguageDef.TIP_BtnIncreaseIndent, TextAnchor.MiddleLeft, true);
        }
    }
}
