/*
 * Adds text-editing behaviour to a focusable scene item whose content is made of ItemText blocks.
 * Keyboard shortcuts and context-menu entries lead to formatting handlers, and these mostly follow
 * one pattern: collect the edited ItemText map from TextSelection, open an UndoRedoItemTextModify
 * with OnStartRecord, change characters or paragraphs through RichText, Text3DUtility or direct
 * field writes, then close with OnEndRecord, which refreshes containers, stores the undo step and
 * snapshots the current page. Cut, paste, delete and select-all each branch on
 * Text3DInputUtility.Instance.isFocus; copy and the item count do the same. With the input focused
 * they act on selected characters; otherwise they act on whole items or fall back to FocusItem.
 * Copied ranges are rebuilt as Paragraph lists by GetRangeParagraphAndChars and written to both
 * ClipboardManager and TextClipboard.
 */
using Autofac;
using Autofac.Core;
using DG.Tweening;
using PriviZo.Clipboard;
using PriviZo.DataProvider;
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.InputEvent;
using PriviZo.PPTFile;
using PriviZo.Statistic;
using PriviZo.UndoRedo;
using GalroRo;
using EltaTix.UndoRedoOperations;
using SylaTec;
using Newtonsoft.Json;
using SmashPlayer;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EltaTix
{
    /// <summary>
    /// Overrides FocusItem's clipboard, count, delete and select-all handlers so that text handling
    /// comes first, and keeps the base behaviour as the fallback whenever the text path returns
    /// false or does not apply.
    /// </summary>
    internal class FocusItemText : FocusItem
	{		
		/// <summary>
		/// Runs the base listener first, then sends shortcut presses to the formatting handlers.
		/// There are two separate if/else-if chains. Within each chain only the first matching
		/// shortcut fires, but one event can trigger one action from each chain, for example a
		/// style toggle and a font-size change. Each action that fires is followed by a
		/// StatisticEvent whose data is looked up in statisticData by the matching
		/// StatisticEventType.
		/// </summary>
		protected override void OnKeyboardEventListener(PriviZo.InputEvent.KeyboardManager.ResonseInfo eventinfo)
        {
            base.OnKeyboardEventListener(eventinfo);

            if (eventinfo != null)
            {
                // First chain: bold, italic, underline, the four paragraph alignments and
                // letter-case cycling. The order here decides which one wins if several shortcuts
                // report as pressed.
                if(ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Bold , eventinfo))
                {
                    OnBlod();
                    PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_B]);
                }
                else if(ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Italics , eventinfo))
                {
                    OnItalic();
                    PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_I]);
                }
                else if(ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.UnderLine , eventinfo))
                {
                    OnUnderline();
                    PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_U]);
                }
                else if(ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.ParagraphLeft , eventinfo))
                {
                    OnLeftAlign();
                    PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_L]);
                }
                else if(ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.ParagraphCenter , eventinfo))
                {
                    OnMiddleAlign();
                    PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_E]);
                }
                else if(ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.ParagraphRight , eventinfo))
                {
                    OnRightAlign();
                    PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_R]);
                }
                else if(ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.ParagraphAlignment , eventinfo))
                {
                    OnBlockAlign();
                    PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_J]);
                }
                else if(ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.ChangeLetterCase , eventinfo))
                {
                    OnCaseSize();
                    PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Shift_F3]);
                }

                // Second chain, checked whatever the first chain did: shrinking and growing the
                // font size, superscript, subscript and clearing all formatting.
                if(ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.ShrinkFontSize , eventinfo))
                {
                    OnDecreaseFontSize();
                    PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_Min_WordSize]);
                }
                else if(ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.ExpandFontSize , eventinfo))
                {
                    OnIncreaseFontSize();
                    PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_Add_WordSize]);
                }
                else if(ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.SuperscriptFormat , eventinfo))
                {
                    OnSuperscript();
                    PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_Shift_Add]);
                }
                else if(ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.SubscriptFormat , eventinfo))
                {
                    OnSubscript();
                    PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_Equals]);
                }
                else if(ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.ClearFormat , eventinfo))
                {
                    ClearStyle();
                    PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_Space]);
                }
            }
        }
        //文字组合框复制文字，原对象复制对象
        public override void OnCopy()
        {
            // CopyEditText writes to the clipboards only when the selection is non-empty. So while
            // editing with a bare caret this copy does nothing, and the base copy is not used
            // either.
            if (Text3DInputUtility.Instance.isFocus)
            {
                CopyEditText();
            }
            else
            {
                base.OnCopy();
            }
        }

        public override void OnCut()
        {
            // The selection is copied first and then removed through DeleteAndSendValueChange.
            // Deleting first would leave nothing selected to copy.
            if (Text3DInputUtility.Instance.isFocus)
            {
                CopyEditText();
                Text3DInputUtility.Instance.input.DeleteAndSendValueChange();
            }
            else
            {
                base.OnCut();
            }
        }

		public override int GetCount()
        {
            // While editing, this returns the number of paragraphs that a copy of the selection
            // would produce, and 0 when anchor equals focus. For example, a selection that runs
            // from inside one paragraph into the next gives 2. Outside editing it uses the base
            // count.
            if (Text3DInputUtility.Instance.isFocus)
            {
                int count = 0;
                FlyingText3DInput inputTextInfo = Text3DInputUtility.Instance.input;
                if(inputTextInfo.selectionAnchorPosition != inputTextInfo.selectionFocusPosition)
                {
                    List<Paragraph> copyParagraphCache = GetRangeParagraphAndChars(inputTextInfo.ParagraphInfo, inputTextInfo.selectionAnchorPosition, inputTextInfo.selectionFocusPosition);

                    if (copyParagraphCache != null)
                    {
                        count = copyParagraphCache.Count;
                    }
                }
                return count;
            }
            else
            {
                return base.GetCount();
            }
        }

        public override void OnPaste()
        {
            // Tries the text paste that fits the current mode and falls back to the base paste
            // only when that returns false. This happens, for example, when the clipboard holds
            // several entries, a non-text entry or an empty plain string.
            bool isSuccessed = false;
            if (Text3DInputUtility.Instance.isFocus)
            {
                isSuccessed = PasteEditText();
            }
            else
            {
                isSuccessed = PasteNoneEditText();
            }
            if(!isSuccessed)
            {
                base.OnPaste();
            }
        }

        protected override void OnDelete()
        {
            // While editing, the base delete is skipped entirely, so this handler never removes
            // the item during text input.
            if (!Text3DInputUtility.Instance.isFocus)
            {
                base.OnDelete();
            }
        }

        protected override void OnSelectAll()
        {
            // While editing, select-all applies to the characters of the FlyingText3DInput found
            // among this item's children instead of to the items handled by the base class.
            if (Text3DInputUtility.Instance.isFocus)
            {
                GetComponentInChildren<FlyingText3DInput>().SelectAll();
            }
            else
            {
                base.OnSelectAll();
            }
        }

        /// <summary>
        /// 粘贴到文本框
        /// </summary>
        /// <returns></returns>
        public bool PasteNoneEditText()
        {
            // Replaces the whole content of one text box without entering edit mode. It goes ahead
            // only when TextSelection reports exactly one container holding exactly one ItemText,
            // and the clipboard holds exactly one entry of type ClipboardTextData or
            // ClipboardPasteTextRichData. Anything else returns false, so OnPaste falls back to
            // the base paste. The guard below returns false while editing, so that case is left to
            // PasteEditText.
            if(Text3DInputUtility.Instance.isFocus)
            {
                return false;
            }
            bool isSuccessed = false;
            Dictionary<BaseInstance, List<ItemText>> editItemTexts = Autofac.ResolutionExtensions.Resolve<TextSelection>(Autofac.DependencyInjection.Container).CollectEditItemText();

            if (editItemTexts != null && editItemTexts.Count == 1)
            {
                var item = editItemTexts.ElementAt(0);
                if (item.Value.Count == 1)
                {
                    var contentList = ClipboardManager.Instance.GetClipboardContent();
                    if (contentList != null && contentList.Count == 1)
                    {
                        if (contentList[0] is ClipboardTextData || contentList[0] is ClipboardPasteTextRichData)
                        {
                            // TextClipboard supplies either plain text with a null paragraph list,
                            // or a paragraph list. The paragraph list wins when present.
                            TextClipboard.GetClipboard(out string tempText, out List<Paragraph> tempParagraph);
                            if (tempParagraph == null)
                            {
                                if (!string.IsNullOrEmpty(tempText))
                                {
                                    // The undo record is opened before ReplaceText and closed
                                    // after the container update, so the recorded step covers both
                                    // the content change and the adjusted border.
                                    UndoRedoOperations.UndoRedoItemTextModify undoRedo = OnStartRecord(editItemTexts);
                                    ItemText.ReplaceText(tempText, item.Value[0].itemDataText);
                                    Autofac.ResolutionExtensions.Resolve<TextSelection>(Autofac.DependencyInjection.Container).UpdateItemTextConainterAndAutoAdjustBorder(editItemTexts);
                                    OnEndRecord(undoRedo);
                                    isSuccessed = true;
                                }
                            }
                            else
                            {
                                UndoRedoOperations.UndoRedoItemTextModify undoRedo = OnStartRecord(editItemTexts);
                                ItemText.ReplaceText(tempParagraph, item.Value[0].itemDataText);
                                Autofac.ResolutionExtensions.Resolve<TextSelection>(Autofac.DependencyInjection.Container).UpdateItemTextConainterAndAutoAdjustBorder(editItemTexts);
                                OnEndRecord(undoRedo);
                                isSuccessed = true;
                            }
                        }
                    }
                }
            }
            return isSuccessed;
        }
        /// <summary>
        /// 只粘贴一段
        /// </summary>
        /// <returns></returns>
        protected bool PasteEditText()
        {
            // Inserts clipboard content into the active FlyingText3DInput through Append. It uses
            // the same clipboard checks as PasteNoneEditText: exactly one entry of a text type, a
            // paragraph list preferred over plain text, and an empty plain string treated as
            // failure. The undo record wraps only the Append call and uses the edited ItemText map
            // collected at that moment.
            bool isSuccessed = false;
            var contentList = ClipboardManager.Instance.GetClipboardContent();
            if (contentList != null && contentList.Count == 1)
            {
                if (contentList[0] is ClipboardTextData || contentList[0] is ClipboardPasteTextRichData)
                {
                    TextClipboard.GetClipboard(out string tempText , out List<Paragraph> tempParagraph);
                    if(tempParagraph == null)
                    {
                        if (!string.IsNullOrEmpty(tempText))
                        {
                            UndoRedoOperations.UndoRedoItemTextModify undoRedo = OnStartRecord(Autofac.ResolutionExtensions.Resolve<TextSelection>(Autofac.DependencyInjection.Container).CollectEditItemText());
                            Text3DInputUtility.Instance.input.Append(tempText);
                            OnEndRecord(undoRedo);
                            isSuccessed = true;
                        }
                    }
                    else
                    {
                        UndoRedoOperations.UndoRedoItemTextModify undoRedo = OnStartRecord(Autofac.ResolutionExtensions.Resolve<TextSelection>(Autofac.DependencyInjection.Container).CollectEditItemText());
                        Text3DInputUtility.Instance.input.Append(tempParagraph);
                        OnEndRecord(undoRedo);
                        isSuccessed = true;
                    }
                }
                else
                {
                    isSuccessed = false;
                }
            }
            else
            {
                isSuccessed = false;
            }
            return isSuccessed;
        }


        /// <summary>
        /// Context-menu entry points that run the same handlers as the keyboard, so both routes
        /// share the focus checks, fallbacks and undo recording.
        /// </summary>
        public void CopyForContextMenu()
        {
            OnCopy();
        }
        public void CutForContextMenu()
        {
            OnCut();
        }
        public void PasteForContextMenu()
        {
            OnPaste();
        }
        public void DeleteForContextMenu()
        {
            OnDelete();
        }

        /// <summary>
        /// Copies the current character selection while editing. Nothing happens when anchor equals
        /// focus or the rebuilt paragraph list is empty. The same paragraphs are stored in two
        /// places. One is a ClipboardPasteTextRichData entry in ClipboardManager, whose type the
        /// paste methods check. The other is TextClipboard, together with the plain text from
        /// ParagraphHelper.GetText, which is what those paste methods read back.
        /// </summary>
        protected void CopyEditText()
        {
            FlyingText3DInput inputTextInfo = Text3DInputUtility.Instance.input;
            if (inputTextInfo.selectionAnchorPosition != inputTextInfo.selectionFocusPosition)
            {
                List<Paragraph> copyParagraphCache = GetRangeParagraphAndChars(inputTextInfo.ParagraphInfo, inputTextInfo.selectionAnchorPosition, inputTextInfo.selectionFocusPosition);

                if (copyParagraphCache != null && copyParagraphCache.Count > 0)
                {
                    ClipboardManager.Instance.Add(new List<object> {  new ClipboardPasteTextRichData(copyParagraphCache) });
                    TextClipboard.SetClipboard(ParagraphHelper.GetText(copyParagraphCache), copyParagraphCache);
                }
            }
        }


        /// <summary>
        /// Bold, italic and underline all go through SetToggleRichEffect. It removes the effect
        /// when the first selected character already has it and applies it otherwise.
        /// </summary>
        private void OnBlod()
        {
            SetToggleRichEffect(RichTextTagType.Bold);
        }

        private void OnItalic()
        {
            SetToggleRichEffect(RichTextTagType.Italic);
        }

        private void OnUnderline()
        {
            SetToggleRichEffect(RichTextTagType.Underline);
        }

        /// <summary>
        /// Toggles subscript on the selection and records nothing when no paragraph is selected.
        /// The decision reads only the first character across the edited items. If that character
        /// has Sub set to "True", the whole selection gets "False"; otherwise it gets "True". So a
        /// mixed selection whose first character is plain becomes fully subscript. Unlike
        /// SetToggleRichEffect, the effect is turned off by writing "False" rather than by
        /// resetting the tag.
        /// </summary>
        private void OnSubscript()
        {
            var editItemTexts = Autofac.ResolutionExtensions.Resolve<TextSelection>(Autofac.DependencyInjection.Container).CollectEditItemText();
            List<Paragraph> paragraphList = ParagraphUtility.GetSelectParagraph(editItemTexts.Values.ToList());
            if (paragraphList.Count > 0)
            {
                UndoRedoItemTextModify undoRedo = OnStartRecord(editItemTexts);
                if (Text3DUtility.MultiItemTextFirstCharHasRichValue(editItemTexts, RichTextTagType.Sub, "True"))
                {
                    //如果是脚标就取消效果
                    Autofac.ResolutionExtensions.Resolve<RichText>(Autofac.DependencyInjection.Container).RichEffect(editItemTexts, RichTextTagType.Sub, "False");
                }
                else
                {
                    Autofac.ResolutionExtensions.Resolve<RichText>(Autofac.DependencyInjection.Container).RichEffect(editItemTexts, RichTextTagType.Sub, "True");
                }
                OnEndRecord(RichTextTagType.Sub, editItemTexts, undoRedo);
            }
        }

        /// <summary>
        /// The same toggle as OnSubscript, for the Sup tag. It requires a non-empty list of
        /// selected paragraphs and is decided by the first selected character only.
        /// </summary>
        private void OnSuperscript()
        {
            var editItemTexts = Autofac.ResolutionExtensions.Resolve<TextSelection>(Autofac.DependencyInjection.Container).CollectEditItemText();
            List<Paragraph> paragraphList = ParagraphUtility.GetSelectParagraph(editItemTexts.Values.ToList());
            if (paragraphList.Count > 0)
            {
                UndoRedoItemTextModify undoRedo = OnStartRecord(editItemTexts);
                if (Text3DUtility.MultiItemTextFirstCharHasRichValue(editItemTexts, RichTextTagType.Sup, "True"))
                {
                    //如果是上标就取消效果
                    Autofac.ResolutionExtensions.Resolve<RichText>(Autofac.DependencyInjection.Container).RichEffect(editItemTexts, RichTextTagType.Sup, "False");
                }
                else
                {
                    Autofac.ResolutionExtensions.Resolve<RichText>(Autofac.DependencyInjection.Container).RichEffect(editItemTexts, RichTextTagType.Sup, "True");
                }
                OnEndRecord(RichTextTagType.Sup, editItemTexts, undoRedo);
            }
        }


        /// <summary>
        /// The four alignment handlers differ only in the Justify value they pass to SetAlign.
        /// </summary>
        private void OnLeftAlign()
        {
            SetAlign(Justify.Left);
        }

        private void OnRightAlign()
        {
            SetAlign(Justify.Right );
        }

        private void OnMiddleAlign()
        {
            SetAlign(Justify.Center);
        }

        private void OnBlockAlign()
        {
            SetAlign(Justify.Block);
        }

        /// <summary>
        /// Cycles the letter case of the selection. While editing, the text examined is the input's
        /// selected text; otherwise it is the joined Text of every edited ItemText. CheckCase then
        /// picks the target. All-lowercase "hello" becomes SentenceInitialUpper and all-uppercase
        /// "HELLO" becomes SentenceLower. Mixed text becomes SentenceUpper when its first character
        /// is 'A' to 'Z', as in "Hello", and SentenceInitialUpper otherwise, as in "hELLO". Text
        /// without any ASCII letter, such as "123", changes nothing and opens no undo record.
        /// </summary>
        private void OnCaseSize()
        {
            Dictionary<BaseInstance, List<ItemText>> editItemTexts = Autofac.ResolutionExtensions.Resolve<TextSelection>(Autofac.DependencyInjection.Container).CollectEditItemText();
            string str = string.Empty;
            if (Text3DInputUtility.Instance.isFocus)
            {
                str = Text3DInputUtility.Instance.input.selectText;
            }
            else
            {
                
                // Item texts are joined with no separator. CheckCase looks only at ASCII letters
                // and at the first character, so the boundaries between items play no part.
                var sb = new System.Text.StringBuilder();
                for (int i = 0; i < editItemTexts.Count; i++)
                {
                    var item = editItemTexts.ElementAt(i);
                    for (int j = 0; j < item.Value.Count; j++)
                    {
                        sb.Append(item.Value[j].Text);
                    }
                }
                
                str = sb.ToString();
            }

            if (CheckCase(str, out bool onlyLowerCase, out bool onlyUperCase))
            {
                UndoRedoOperations.UndoRedoItemTextModify undoRedo = null;
                undoRedo = OnStartRecord(editItemTexts);
                if (onlyLowerCase)
                {
                    Text3DUtility.SetCaseValue(RichTextChangeCaseType.SentenceInitialUpper, editItemTexts);
                }
                else if (onlyUperCase)
                {
                    Text3DUtility.SetCaseValue(RichTextChangeCaseType.SentenceLower, editItemTexts);
                }
                else
                {
                    // For mixed case only the first character decides. A first character that is
                    // not a letter, such as a digit, counts as not uppercase.
                    if (str.Length > 0 && str[0] >= 'A' && str[0] <= 'Z')
                    {
                        Text3DUtility.SetCaseValue(RichTextChangeCaseType.SentenceUpper, editItemTexts);
                    }
                    else
                    {
                        Text3DUtility.SetCaseValue(RichTextChangeCaseType.SentenceInitialUpper, editItemTexts);
                    }
                }

                OnEndRecord(RichTextTagType.Case, editItemTexts, undoRedo);
            }
        }

        private void OnIncreaseFontSize()
        {
            SetSize(true);
        }

        private void OnDecreaseFontSize()
        {
            SetSize(false);
        }

        /// <summary>
        /// Grows or shrinks the font size by passing "True" or "False" as the Size tag value to
        /// RichEffect; no amount is passed from here. Nothing is recorded when no paragraph is
        /// selected.
        /// </summary>
        private void SetSize(bool addSize)
        {

            Dictionary<BaseInstance, List<ItemText>> editItemTexts = Autofac.ResolutionExtensions.Resolve<TextSelection>(Autofac.DependencyInjection.Container).CollectEditItemText();
            List<Paragraph> paragraphList = ParagraphUtility.GetSelectParagraph(editItemTexts.Values.ToList());
            if (paragraphList.Count > 0)
            {
                UndoRedoOperations.UndoRedoItemTextModify undoRedo = OnStartRecord(editItemTexts);
                Autofac.ResolutionExtensions.Resolve<RichText>(Autofac.DependencyInjection.Container).RichEffect(editItemTexts, RichTextTagType.Size, addSize ? "True" : "False");
                OnEndRecord(RichTextTagType.Size, editItemTexts, undoRedo);
            }
        }

        /// <summary>
        /// Toggles a boolean style over every edited item. When the first selected character has
        /// tagType set to "True", ResetRichEffect clears the tag on the selection; otherwise
        /// RichEffect sets it to "True". Unlike the script, size and alignment handlers there is no
        /// check for selected paragraphs, so an undo record is opened even with nothing selected.
        /// OnEndRecord stores that record only if IsVaild returns true.
        /// </summary>
        private void SetToggleRichEffect(RichTextTagType tagType)
        {
            var editItemTexts = Autofac.ResolutionExtensions.Resolve<TextSelection>(Autofac.DependencyInjection.Container).CollectEditItemText();
            UndoRedoOperations.UndoRedoItemTextModify undoRedo = OnStartRecord(editItemTexts);
            if (Text3DUtility.MultiItemTextFirstCharHasRichValue(editItemTexts, tagType , "True"))
            {
                Autofac.ResolutionExtensions.Resolve<RichText>(Autofac.DependencyInjection.Container).ResetRichEffect(editItemTexts, tagType);
            }
            else
            {
                Autofac.ResolutionExtensions.Resolve<RichText>(Autofac.DependencyInjection.Container).RichEffect(editItemTexts, tagType, "True");
            }
            Text3DUtility.SetFormTagChange(tagType, editItemTexts);

            OnEndRecord(tagType, editItemTexts, undoRedo);
        }

        /// <summary>
        /// Writes justify directly onto each selected Paragraph instead of going through RichText,
        /// then records the step under the Align tag. Nothing is recorded when no paragraph is
        /// selected.
        /// </summary>
        private void SetAlign(Justify justify)
        {
            Dictionary<BaseInstance, List<ItemText>> editItemTexts = Autofac.ResolutionExtensions.Resolve<TextSelection>(Autofac.DependencyInjection.Container).CollectEditItemText();
            List<Paragraph> paragraphList = ParagraphUtility.GetSelectParagraph(editItemTexts.Values.ToList());
            if (paragraphList.Count > 0)
            {
                UndoRedoOperations.UndoRedoItemTextModify undoRedo = OnStartRecord(editItemTexts);
                for (int i = 0; i < paragraphList.Count; i++)
                {
                    paragraphList[i].justify = justify;
                }
                OnEndRecord(RichTextTagType.Align, editItemTexts, undoRedo);
            }
        }

        /// <summary>
        /// Removes formatting and closes the step with RichTextTagType.None. While editing, only
        /// inputs whose IsFocus is true are touched, and only the characters between their anchor
        /// and focus positions are reset. Outside editing, every edited ItemText has its item-level
        /// RichInfo set to defaults, and every character from 0 to Text.Length is reset. Null
        /// entries in the lists are skipped on both paths. The onClearTextStyle callback runs after
        /// the undo step has been stored.
        /// </summary>
        protected virtual void ClearStyle()
        {
            Dictionary<BaseInstance, List<ItemText>> editItemTexts = Autofac.ResolutionExtensions.Resolve<TextSelection>(Autofac.DependencyInjection.Container).CollectEditItemText();
            UndoRedoOperations.UndoRedoItemTextModify undoRedo = OnStartRecord(editItemTexts);
            if (Text3DInputUtility.Instance.isFocus)
            {
                for (int i = 0; i < editItemTexts.Count; i++)
                {
                    List<ItemText> items = editItemTexts.ElementAt(i).Value;
                    for (int j = 0; j < items.Count; j++)
                    {
                        ItemText itemText = items[j];
                        if (itemText == null)
                        {
                            continue;
                        }
                        // Root may be null, and a root may lack a FlyingText3DInput, so both are
                        // checked before the selection is read.
                        FlyingText3DInput input = itemText.Root?.GetComponent<FlyingText3DInput>();
                        if (input != null && input.IsFocus)
                        {
                            ResetAllRichEffect(ParagraphHelper.GetRangeCharInfos(input.ParagraphInfo, input.selectionAnchorPosition, input.selectionFocusPosition));
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < editItemTexts.Count; i++)
                {
                    List<ItemText> items = editItemTexts.ElementAt(i).Value;
                    for (int j = 0; j < items.Count; j++)
                    {
                        ItemText itemText = items[j];
                        if (itemText == null)
                        {
                            continue;
                        }
                        itemText.RichInfo.SetDefautValue();
                        ResetAllRichEffect(ParagraphHelper.GetRangeCharInfos(itemText.ParagraphInfo, 0 , itemText.Text.Length));
                    }
                }
            }
            OnEndRecord(RichTextTagType.None, editItemTexts, undoRedo);
            Text3DUtility.onClearTextStyle();
        }

        /// <summary>
        /// Resets the rich information of each given character. A null list is ignored.
        /// </summary>
        protected void ResetAllRichEffect(List<CharInfo> charInfos)
        {
            if (charInfos != null)
            {
                for (int i = 0; i < charInfos.Count; i++)
                {
                    charInfos[i].ResetRichInfo();
                }
            }
        }

        /// <summary>
        /// Creates a modify operation and captures the edited items before anything changes. Every
        /// formatting and paste path calls this before mutating text and later passes the returned
        /// object to one of the OnEndRecord overloads, which adds it to UndoRedoManager when
        /// IsVaild returns true.
        /// </summary>
        protected UndoRedoOperations.UndoRedoItemTextModify OnStartRecord(Dictionary<BaseInstance, List<ItemText>> editItemTexts)
        {
            UndoRedoOperations.UndoRedoItemTextModify undoRedo = new UndoRedoOperations.UndoRedoItemTextModify();
            undoRedo.StartRecord(editItemTexts);
            return undoRedo;
        }

        /// <summary>
        /// The lighter closing step used by the paste paths. It ends the record and, only when
        /// IsVaild returns true, adds it to UndoRedoManager and snapshots the current page. It
        /// neither refreshes containers nor raises onShortcutKeyTextChange. PasteNoneEditText
        /// refreshes containers itself before calling it.
        /// </summary>
        protected void OnEndRecord(UndoRedoOperations.UndoRedoItemTextModify undoRedo)
        {
            {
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

        /// <summary>
        /// 根据组合框换行判断当且的段落是否被整行被选择
        /// 通过这个可以判断复制的段落方式是用\n连接在一起复制的还是字符串切割后复制的
        /// </summary>
        /// <param name="paragraphInfos"></param>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        /// <returns></returns>
        private List<Paragraph> GetRangeParagraphAndChars(List<Paragraph> paragraphInfos, int startIndex, int endIndex)
        {
            // Builds a copy of the characters between startIndex and endIndex. When the range
            // spans more than one paragraph, or covers one paragraph whole, each touched paragraph
            // is cloned and trimmed, so its paragraph settings travel with the text. Otherwise the
            // characters are wrapped in one new paragraph that uses the default justify and line
            // spacing from Text3DSetting and no numbering, so a partial copy carries no paragraph
            // formatting. Either way, the result's numbering is then refreshed by
            // ParagraphHelper.UpdateTextNumber.
            List<Paragraph> copyParagraphCache = new List<Paragraph>();
            if(!IsValid(paragraphInfos, ref startIndex, ref endIndex))
            {
                return copyParagraphCache;
            }
            else
            {
                // Anchor and focus can arrive in either order. Swapping them makes every range
                // below run forwards.
                if (startIndex > endIndex)
                {
                    int temp = startIndex;
                    startIndex = endIndex;
                    endIndex = temp;
                }
                List<Paragraph> paragraphs = ParagraphHelper.GetRangeParagraphInfos(paragraphInfos, startIndex, endIndex);

                // A range counts as whole paragraphs when the helper returns more than one
                // paragraph, or one paragraph whose length matches the selection. For a paragraph
                // ending in '\n' the newline may be left out: "abc\n" has charCount 4, and
                // selecting 0 to 3 gives 4 <= 3 - 0 + 1, so it is copied as a paragraph. Without a
                // trailing newline the lengths must match exactly, so "abc" needs the range 0 to
                // 3.
                bool isRichText = paragraphs.Count > 1;
                if(!isRichText)
                {
                    if(paragraphs.Count == 1)
                    {
                        if(paragraphs[0].charCount > 0)
                        {
                            if (paragraphs[0].charInfos[paragraphs[0].charCount - 1].charStr == '\n')
                            {
                                isRichText = paragraphs[0].charCount <= endIndex - startIndex + 1;
                            }
                            else
                            {
                                isRichText = paragraphs[0].charCount == endIndex - startIndex;
                            }
                        }
                    }
                    
                }
                // Walks all paragraphs keeping a running character total; tempCount is the offset
                // where the current paragraph starts. The paragraph containing startIndex is cut
                // from startIndex - tempCount to its end or to endIndex, whichever comes first.
                // Later paragraphs are copied whole while the running total stays below endIndex.
                // The paragraph where the total reaches endIndex is cut at endIndex - tempCount
                // and ends the loop. Example: paragraphs "abc\n" and "def" with range 2 to 6 give
                // "c\n" (2 to 4) and "de" (0 to 6 - 4 = 2).
                if(isRichText)
                {
                    bool isCopy = false;
                    int count = 0;

                    for (int i = 0; i < paragraphInfos.Count; i++)
                    {
                        Paragraph paragraph = paragraphInfos[i];
                        int tempCount = count;

                        count += paragraph.charCount;
                        if (isCopy)
                        {
                            if (count < endIndex)
                            {
                                Paragraph copyParagraph = paragraph.Clone() as Paragraph;
                                copyParagraphCache.Add(copyParagraph);
                            }
                            else
                            {
                                Paragraph copyParagraph = paragraph.Clone() as Paragraph;
                                List<CharInfo> charInfos = new List<CharInfo>();
                                int lastIndex = endIndex - tempCount;
                                for (int j = 0; j < lastIndex; j++)
                                {
                                    charInfos.Add(copyParagraph.charInfos[j]);
                                }
                                copyParagraph.charInfos = charInfos;
                                copyParagraphCache.Add(copyParagraph);
                                isCopy = false;
                                break;
                            }
                        }
                        else
                        {
                            if(startIndex < count)
                            {
                                isCopy = true;
                                int from = startIndex - tempCount;
                                int to = paragraph.charCount ;
                                if(endIndex - tempCount < paragraph.charCount)
                                {
                                    to = endIndex - tempCount;
                                }
                                Paragraph copyParagraph = paragraph.Clone() as Paragraph;
                                List<CharInfo> charInfos = new List<CharInfo>();
                                for (int j = from; j < to; j++)
                                {
                                    charInfos.Add(copyParagraph.charInfos[j]);
                                }
                                copyParagraph.charInfos = charInfos;
                                copyParagraphCache.Add(copyParagraph);
                            }
                        }
                    }
                }
                else
                {
                    // In a partial single-paragraph copy, each character is replaced by its
                    // Clone() result before being placed in the new paragraph.
                    var rangeChar = ParagraphHelper.GetRangeCharInfos(paragraphInfos, startIndex, endIndex);
                    Paragraph p = new Paragraph();
                    p.index = 0;
                    p.justify = Text3DSetting.Justify;
                    p.lineSpacing = Text3DSetting.LineSpacing;
                    p.textNumberInfo.NumberType = TextNumberType.None;
                    p.charInfos = CloneCharInfo(rangeChar);
                    copyParagraphCache.Add(p);
                }

                ParagraphHelper.UpdateTextNumber(copyParagraphCache);

                return copyParagraphCache;
            }
        }
        

        /// <summary>
        /// Returns false only for a null paragraph list, which GetRangeParagraphAndChars turns into
        /// an empty result. Otherwise it adjusts the indices in place through the ref parameters
        /// and returns true.
        /// </summary>
        private bool IsValid(List<Paragraph> paragraphInfos, ref int startIndex, ref int endIndex)
        {
            if (paragraphInfos == null)
            {
                return false;
            }
            else
            {
                //点击不选择文字时，会出现选择其中的角标为0的字符，因此加上这句话强制从0开始
                if (startIndex < 0)
                {
                    startIndex = 0;
                }
                if (endIndex < 0)
                {
                    endIndex = 0;
                }
                return true;
            }
        }


        /// <summary>
        /// Copies element by element into a list presized to the source count. An empty source
        /// gives an empty list.
        /// </summary>
        private List<CharInfo> CloneCharInfo(List<CharInfo> charInfos)
        {
            List<CharInfo> result = new List<CharInfo>(charInfos.Count);
            for (int i = 0; i < charInfos.Count; i++)
            {
                result.Add(charInfos[i].Clone() as CharInfo);
            }
            return result;
        }

        /// <summary>
        /// 文字超出文本框时，需要调用更新容器方法
        /// </summary>
        /// <param name="tagType"></param>
        /// <param name="editItemTexts"></param>
        /// <param name="undoRedo"></param>
        protected void OnEndRecord(RichTextTagType tagType, Dictionary<BaseInstance, List<ItemText>> editItemTexts, UndoRedoOperations.UndoRedoItemTextModify undoRedo)
        {
            // The closing step used by the formatting handlers, and the order matters. The form
            // tag state is updated first, containers and borders are refreshed next, and only then
            // is EndRecord called, so the record ends after the containers have been adjusted. The
            // operation is stored only when IsVaild returns true. The page snapshot and the
            // onShortcutKeyTextChange callback still run whenever a current file or a listener
            // exists.
            Text3DUtility.SetFormTagChange(tagType, editItemTexts);

            Autofac.ResolutionExtensions.Resolve<TextSelection>(Autofac.DependencyInjection.Container).UpdateItemTextConainterAndAutoAdjustBorder(editItemTexts);
            undoRedo.EndRecord();
            if (undoRedo.IsVaild())
            {
                UndoRedoManager.Instance.AddOperation(undoRedo);
            }
            if (FileManager.Instance.CurrentFile != null)
            {
                SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.CurrentPage);
            }
            if (Text3DUtility.onShortcutKeyTextChange != null)
            {
                Text3DUtility.onShortcutKeyTextChange();
            }
        }

        /// <summary>
        /// 微软标准字母大小写切换功能：
        /// 1、句首字母大写
        /// 2、小写
        /// 3、句首字母大写
        /// 4、全部大写
        /// 循环切换
        /// </summary>
        /// <returns></returns>
        private bool CheckCase(string str, out bool onlyLowerCase, out bool onlyUperCase)
        {
            // Scans for ASCII letters only. Characters outside 'A' to 'Z' and 'a' to 'z', such as
            // digits or accented letters, affect neither flag. Both flags start true, each letter
            // clears the opposite flag, and the loop stops as soon as both are false. Example:
            // "aB" clears onlyUperCase at 'a' and onlyLowerCase at 'B', then returns true with
            // both flags false. With no ASCII letter, including null or empty input, both flags
            // are forced to false and the result is false.
            onlyLowerCase = true;
            onlyUperCase = true;
            bool hasLowerOrUper = false;
            if (!string.IsNullOrEmpty(str))
            {
                for (int i = 0; i < str.Length; i++)
                {
                    if (str[i] >= 'A' && str[i] <= 'Z')
                    {
                        onlyLowerCase = false;
                        hasLowerOrUper = true;
                    }
                    else if (str[i] >= 'a' && str[i] <= 'z')
                    {
                        onlyUperCase = false;
                        hasLowerOrUper = true;
                    }
                    if (!onlyLowerCase && !onlyUperCase)
                    {
                        break;
                    }
                }
            }
            if (!hasLowerOrUper)
            {
                onlyLowerCase = false;
                onlyUperCase = false;
            }

            return hasLowerOrUper;
        }

    }
}
