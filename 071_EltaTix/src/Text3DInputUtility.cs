/*
 * Tracks the one active 3D text input and the text item it edits, re-raises the input's caret,
 * selection and value events to outside listeners, and wraps keyboard and drag-in edits in undo
 * records. The pending record lives in _inputUndoRedo: StartRecord creates it only when it is
 * null, so overlapping starts share one record, and EndRecord commits it only if it is valid, then
 * clears it. OnEndEdit closes a session. It drops the event subscriptions, writes the input's
 * paragraphs back into the item, destroys the input component, snapshots the page and then fires
 * the edit-end listeners. Dragging a selection out of the input cuts those characters into a new
 * text item, recorded as a single undo step.
 */
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Autofac;
using PriviZo.Statistic;
using PriviZo.UndoRedo;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using EltaTix.UndoRedoOperations;
using SylaTec;
using SylaTec.UndoRedoOperations;
using GalroRo;
using PriviZo.ThreeDChart;
using EffectBackGround;
using PriviZo.ActionComponent;
using PriviZo.Snapshot;
using CameraManager = SylaTec.CameraManager;
using MathfHelper = PriviZo.FlyingText3D.MathfHelper;

namespace EltaTix
{
    internal partial class Text3DInputUtility
    {
        /// <summary>
        /// Shared instance, built on the first read of Instance and kept for the life of the
        /// process.
        /// </summary>
        private static Text3DInputUtility _instance;
        /// <summary>
        /// Guards only the creation of _instance.
        /// </summary>
        private static object locker = new object();
        public static Text3DInputUtility Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists. The inner check stops
                // two threads that both passed the outer check from each building an instance.
                if (_instance == null)
                {
                    lock (locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new Text3DInputUtility();
                        }
                    }
                }
                return _instance;
            }
        }
        
        /// <summary>
        /// Marker passed through the key-press statistic callback in place of a real key.
        /// OnStatisticKeyPress compares against it to log the double-click event.
        /// </summary>
        private const KeyCode DoubleClickKeyCode = (KeyCode)999;
        
        /// <summary>
        /// Input component of the current session, or null when nothing is being edited. OnEndEdit
        /// destroys it and sets this back to null.
        /// </summary>
        private FlyingText3DInput _input = null;
        //记录最后编辑的文本对象
        private ItemText _itemText = null;
        /// <summary>
        /// Undo record for the edit in progress, or null between records. StartRecord creates it,
        /// and EndRecord commits and clears it.
        /// </summary>
        private UndoRedoItemTextModify _inputUndoRedo = null;
        /// <summary>
        /// These events belong to the singleton rather than to any input, so listeners added
        /// through the Add methods stay registered across edit sessions.
        /// </summary>
        FlyingText3DInput.OnCaretPositionChange _caretPositionChangeAction = new FlyingText3DInput.OnCaretPositionChange();
        FlyingText3DInput.OnSelectChange _selectChangeAction = new FlyingText3DInput.OnSelectChange();
        FlyingText3DInput.OnValueChange _valueChangeAction = new FlyingText3DInput.OnValueChange();
        UnityEvent _enterEditAction = new UnityEvent();
        UnityEvent _editEndAction = new UnityEvent();

        /// <summary>
        /// Border state saved by RefreshAdjustRecordInfo and handed to AdjustTextBorder on the next
        /// value change while border adjustment is deferred.
        /// </summary>
        TextSelection.TextAdjustBorder _tempAdjustBorder = new TextSelection.TextAdjustBorder();

        public bool isFocus
        {
            get
            {
                // With no input, nothing is focused.
                if (_input == null) return false;
                return _input.IsFocus;
            }
        }

        public FlyingText3DInput input
        {
            get
            {
                return _input;
            }
        }

        public ItemText itemText
        {
            get { return _itemText; }
        }

        public void DeactivateInput()
        {
            // Does nothing when no input has focus. The selection, state-transition and
            // action-playback handlers all end their work here.
            if (isFocus)
            {
                input.DeactivateInputField();
            }
        }

        void OnEndEdit(string text)
        {
            // Subscriptions are removed first, so that selection, state, focus, playback and reset
            // events no longer reach a session that is being torn down.
            ItemSelection itemSelection = DependencyInjection.Container.Resolve<ItemSelection>();
            itemSelection.onSelectedItemsChanged -= OnSelectedItemsChange;
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
            FocusControl.Instance.OnFocusChanged -= OnFocusChanged;
            ActionModuleEvent.OnReadPlayActionEvent.RemoveListener(OnReadPlayActionEvent);
            ResetItemManager.Instance.OnResetItemCompleted -= Instance_OnResetItemCompleted;
            // Removes the mouse-cursor component from the edited item's root, if it has one.
            if (_itemText != null && _itemText.Root != null)
            {
                var mouseCursor = _itemText.Root.GetComponent<Text3DInputMouseCursor>();
                if (mouseCursor != null)
                {
                    GameObject.Destroy(mouseCursor);
                }
            }


            if (_input != null)
            {
                // The input's paragraphs are copied into the item, and its plain text is rebuilt
                // from them, before the input is destroyed and cleared. This is the only place
                // where the edited content is written back here.
                if (_itemText != null)
                {
                    _itemText.ParagraphInfo = _input.ParagraphInfo;
                    _itemText.Text = ParagraphHelper.GetText(_itemText.ParagraphInfo);
                }

                GameObject.Destroy(_input);
            }

            //如果没有输入任何内容使用空文本对象，在创建文本后重新设置为空
            if (_itemText != null && string.IsNullOrEmpty(_itemText.Text) && _itemText.itemDataText.effectBackTypeEnum != (int)EffectBackGround.EffectBackTypeEnum.None)
            {
                // Applies only to empty text on an item with a background effect. The tip string
                // becomes the text and the paragraph list is emptied. TextInfo is then parsed from
                // the item, its paragraphs assembled, and the result applied and redrawn.
                itemText.Text = MultiLanguageDef.STR_INPUT_TIP;//文本内容设置为提示语
                itemText.ParagraphInfo = new List<Paragraph>();
                TextInfo textInfo = TextInfo.ParseTextInfo(itemText);
                TextDataConversionUtility.AssembleParagraphs(ref textInfo);
                itemText.SetTextInfo(textInfo);
                itemText.UpdateText();
            }

            // After the item is taken out of the shadow manager's un-shadow list, all session
            // fields are cleared, so isFocus reads false from here on.
            BasicOperation.MonoSingletonBase<ItemShadowManager>.Instance.RemoveUnShadowItem(_itemText);
            _itemText = null;
            _input = null;
            _inputUndoRedo = null;
            RemoveSnapshotListener();
            // An immediate page snapshot is taken only when a file is open.
            if (FileManager.Instance.CurrentFile != null)
            {
                SnapshotHelper.SnapshotPageImmediately(FileManager.Instance.CurrentFile.CurrentPage);
            }
            // Edit-end listeners run last, after the state is cleared, so they see itemText as
            // null and isFocus as false.
            _editEndAction.Invoke();
        }

        void Instance_OnResetItemCompleted(List<ResetItemCompletedArgs> args)
        {
            // One ItemText among the reset items is enough. RefreshAdjustRecordInfo reads only the
            // edited item, so the loop stops at the first match.
            for (int i = 0; i < args.Count; i++)
            {
                ResetItemCompletedArgs info = args[i];
                if(info != null && info.Item != null && info.Item is ItemText)
                {
                    RefreshAdjustRecordInfo();
                    break;
                }
            }
        }

        void OnCaretPositionChange(int caretPosition)
        {
            // Passes the input's caret index straight through to outside listeners.
            _caretPositionChangeAction.Invoke(caretPosition);
        }

        void OnSelectChange(int anchorPosition, int focusPosition)
        {
            // Passes anchor and focus positions through unchanged. Either order can arrive.
            _selectChangeAction.Invoke(anchorPosition, focusPosition);
        }

        //统计文本操作行为
        void OnStatisticMove(int direc, bool shift, bool ctrl)
        {
            // Judging by the event names, direc 0 to 3 are left, right, up and down, and any other
            // value logs nothing. Left and right have an event for every Shift and Ctrl
            // combination.
            if (direc == 0)
            {
                if (shift && !ctrl)
                {
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Shift_Left]);
                }
                else if (shift && ctrl)
                {
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_CtrlShift_Left]);
                }
                else if (!shift && ctrl)
                {
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_Left]);
                }
                else if (!shift && !ctrl)
                {
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Left]);
                }
            }
            else if (direc == 1)
            {
                if (shift && !ctrl)
                {
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Shift_Right]);
                }
                else if (shift && ctrl)
                {
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_CtrlShift_Right]);
                }
                else if (!shift && ctrl)
                {
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_Right]);
                }
                else if (!shift && !ctrl)
                {
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Right]);
                }
            }
            else if (direc == 2)
            {
                if (shift && !ctrl)
                {
                    // Shift+Up and Shift+Down share one event and are told apart by the
                    // OperateType entry. Ctrl+Shift with up or down matches no branch and logs
                    // nothing.
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    dic.Add("OperateType", "up");
                    StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Shift_UpDown], dic);
                }
                else if (!shift && !ctrl)
                {
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Up]);
                }
                else if (!shift && ctrl)
                {
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_Up]);
                }
            }
            else if (direc == 3)
            {
                if (shift && !ctrl)
                {
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    dic.Add("OperateType", "down");
                    StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Shift_UpDown], dic);
                }
                else if (!shift && !ctrl)
                {
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Down]);
                }
                else if (!shift && ctrl)
                {
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_Down]);
                }
            }
        }

        void OnStatisticKeyPress(KeyCode keyCode, bool shift, bool ctrl)
        {
            // Logs at most one event per key press. Combinations not listed here, such as Shift+A
            // or Ctrl+Shift+End, are not logged. Keypad Enter returns early on purpose, following
            // the existing comment.
            if (keyCode == KeyCode.Escape && !shift && !ctrl)
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Text_Esc]);
            }
            else if (keyCode == KeyCode.KeypadEnter && !shift && !ctrl)
            {//回车暂时不统计
                return;
            }
            else if ((keyCode == KeyCode.A && !shift) && ctrl)
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Text_Ctrl_A]);
            }
            else if(keyCode == DoubleClickKeyCode && !shift && !ctrl)
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Text_DoubleClick]);
            }
            else if (keyCode == KeyCode.End && !shift && !ctrl)
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_End]);
            }
            else if (keyCode == KeyCode.Home && !shift && !ctrl)
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Home]);
            }
            else if ((keyCode == KeyCode.End && !shift) && ctrl)
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_End]);
            }
            else if ((keyCode == KeyCode.Home && !shift) && ctrl)
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_Home]);
            }
            else if (keyCode == KeyCode.Backspace && !shift && !ctrl)
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Backspace]);
            }
            else if ((keyCode == KeyCode.Backspace && !shift) && ctrl)
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_Backspace]);
            }
            else if (keyCode == KeyCode.Delete && !shift && !ctrl)
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Delete]);
            }
            else if ((keyCode == KeyCode.Delete && !shift) && ctrl)
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_Delete]);
            }
        }

        void OnValueChange(Transform transform, string text)
        {
            // When no item is being edited, only the outside listeners are notified.
            if(_itemText != null)
            {
                // The item's size and text layout are taken from the input on every change, so the
                // item always mirrors the current input.
                _itemText.Width = _input.textWidth;
                _itemText.Height = _input.textHeight;
                _itemText.SetTextInfo(TextInfo.ParseTextInfo(_input));

                // When the item can auto-adjust its border but the setting for adjusting during
                // input is off, the saved _tempAdjustBorder is applied here. It is then recorded
                // again, so the next change is measured against the adjusted state.
                if (Text3DUtility.IsCanAutoAdjustBorder(_itemText) && !Text3DSetting.InputAutoAdjustBorder)
                {
                    Dictionary<ItemText, TextSelection.TextAdjustBorder> dictInfo = new Dictionary<ItemText, TextSelection.TextAdjustBorder>();
                    dictInfo[_itemText] = _tempAdjustBorder;
                    DependencyInjection.Container.Resolve<TextSelection>().AdjustTextBorder(dictInfo);
                    RefreshAdjustRecordInfo();
                }
                // Lets the text-background dialog update after the item has changed.
                DlgTextBackground.OnEndUpdate(_itemText);
            }
            _valueChangeAction.Invoke(transform, text);
        }

        public void RefreshAdjustRecordInfo()
        {
            // Records only under the same condition that OnValueChange uses to apply the record,
            // and only while an input has focus.
            if (isFocus && Text3DUtility.IsCanAutoAdjustBorder(_itemText) && !Text3DSetting.InputAutoAdjustBorder)
                _tempAdjustBorder = TextSelection.CalcItemAdjustBorderInfo(_itemText);
        }

        private bool OnStartKeyboardInput()
        {
            // Keyboard input is refused while any modal dialog is open, that is, while the count
            // is nonzero. In that case no undo record is started and false is returned.
            bool ret = ModalProxy.Instance.Count == 0;
            if(ret)
            {
                StartRecord();
            }
            return ret;
        }

        void OnEndKeyboardInput()
        {
            // Commits whatever StartRecord opened for this keyboard input.
            EndRecord();
        }

        private void OnMouseEvent(bool isDown, int button)
        {
            if (PublicSettingManager.Instance.PublicSettingModel.EnableShortcutToolBySelect)
            {
                // Acts only on release of button 0, and only when the press was not on UI and no
                // word was being dragged.
                if (!isDown && button == 0 && _input != null && !_input.MouseDownIsClickUI && !_input.IsDragingWord)
                {
                    bool isShow = true;
                    List<BaseInstance> items = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
                    // When the only selected item is a chart whose intelligent-edit component is
                    // not editing its title, the shortcut tool stays hidden.
                    if(items != null && items.Count == 1 && items[0] is ItemChart)
                    {
                        ChartIntelligentEdit edit = items[0].Root.GetComponent<ChartIntelligentEdit>();
                        if(edit != null && !edit.isEditTitle)
                        {
                            isShow = false;
                        }
                    }
                    if (isShow && ModuleUIManager.Instance.IsItemActive("TextInputMouseEvent"))
                    {
                        // The tool opens at once when text is selected. Otherwise it opens only if
                        // at least 2 seconds have passed since the previous click. For example, a
                        // previous click at 7.5 s and a release at 10.0 s gives 2.5, so it opens.
                        // A previous click at 9.0 s gives 1.0, so it does not.
                        if (_input.hasSelection)
                        {
                            UIManager.Instance.Open<DlgTextShortcutTool>();
                        }
                        else if(Time.realtimeSinceStartup - _input.PrevClickTime >= 2.0f)
                        {
                            UIManager.Instance.Open<DlgTextShortcutTool>();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the same list it receives, changed in place. Null passes through untouched.
        /// </summary>
        private List<CharInfo> OnInputChar(List<CharInfo> chars)
        {
            if (chars != null)
            {
                //修改了formtext默认输入字体
                if (input is PriviZo.Form.FormText3DInput)
                {
                    var info = FlyingText.GetFont(PriviZo.Form.FormSetting.DefaultFont, true);
                    if (info != null)
                    {
                        bool isFind = false;
                        string fontFamilyName = "Calibri";
                        for (int i = 0; i < chars.Count; i++)
                        {
                            if (chars[i].charType == CharType.Char)
                            {
                                // A character code below 256 in any of the default font's family
                                // names switches to the fixed font name. A code of 256 or above in
                                // the fixed font switches to the default font's display name. For
                                // example, 'A' (65) typed in the default font moves to the fixed
                                // font, while a character at code 20013 typed in the fixed font
                                // moves to the default font.
                                if (info.allFullName.ContainsValue(chars[i].fontFamilyName))
                                {
                                    if (chars[i].charStr < 256)
                                    {
                                        chars[i].fontFamilyName = fontFamilyName;
                                        isFind = true;
                                    }
                                }
                                else if (chars[i].fontFamilyName == fontFamilyName)
                                {
                                    if (chars[i].charStr >= 256)
                                    {
                                        chars[i].fontFamilyName = info.displayName;
                                        isFind = true;
                                    }
                                }
                            }
                        }
                        // When any character was changed, the font-type rich tag is dropped from
                        // the input. Otherwise the tag could put back the font just replaced.
                        if (isFind)
                        {
                            input.RemoveInputRichTag(RichTextTagType.FontType);
                        }
                    }
                }
            }
            return chars;
        }

        void OnDragInStart()
        {
            // A drop from outside opens an undo record the same way keyboard input does.
            StartRecord();
        }

        void OnDragInEnd(bool valueChange)
        {
            // When nothing changed, no commit happens and _inputUndoRedo stays pending. The next
            // StartRecord then reuses it instead of creating a new one.
            if(valueChange)
            {
                EndRecord();
            }
        }

        void OnDragStringOut(string oldSelectText, int oldSelectAnchor, int oldSelectFocus)
        {
            // Cuts the selected characters out of the edited text and turns them into a new text
            // item. Before anything changes, the state of every edited item is recorded for undo.
            Dictionary<BaseInstance, List<ItemText>> itemtexts = DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText();
            UndoRedoItemTextModify itemUndoRedo = new UndoRedoItemTextModify();
            itemUndoRedo.StartRecord(itemtexts);
            // Sorts the range so that anchor is at most focus. A selection made backwards is
            // handled the same as a forward one.
            if (oldSelectAnchor > oldSelectFocus)
            {
                int temp = oldSelectAnchor;
                oldSelectAnchor = oldSelectFocus;
                oldSelectFocus = temp;
            }

            List<Paragraph> _pointerInfo = _input.ParagraphInfo;
            List<Paragraph> outParagraphs = new List<Paragraph>();
            bool start = false;
            int charCount = 0;
            // startValue is the absolute index of a paragraph's first character, and charCount the
            // index just past its last one. Take paragraphs of 5 and 4 characters with a selection
            // from 3 to 7. The first paragraph (0 to 5) starts the copy: its clone keeps offsets 3
            // onward and the original keeps 0 to 3. The second paragraph (5 to 9) reaches focus 7:
            // its clone keeps offsets 0 to 2 and the original loses them.
            for (int i = 0; i < _pointerInfo.Count; i++)
            {
                Paragraph pointerParagraph = _pointerInfo[i];
                int startValue = charCount;
                charCount += pointerParagraph.charCount;
                if (start)//开始复制后面的段落
                {
                    Paragraph outParagraph = (Paragraph)pointerParagraph.Clone();
                    // A later paragraph is included only up to focus. When focus falls exactly on
                    // its start, nothing from it is taken.
                    if (charCount >= oldSelectFocus)//落点不在该段，已复制完毕
                    {
                        //更新上一段落的end位置
                        if(startValue < oldSelectFocus)
                        {
                            outParagraph.DeleteCharInfo(oldSelectFocus - startValue, outParagraph.charCount);
                            pointerParagraph.DeleteCharInfo(0, oldSelectFocus - startValue);
                            outParagraphs.Add(outParagraph);
                        }

                        start = false;
                        break;
                    }
                    else
                    {
                        // A paragraph lying wholly inside the selection is emptied in the source,
                        // and its whole clone is added to the output.
                        pointerParagraph.DeleteCharInfo(0, pointerParagraph.charCount);
                        outParagraphs.Add(outParagraph);
                    }
                }
                else//搜索复制起始段落
                {
                    if (oldSelectAnchor < charCount)
                    {
                        start = true;
                        Paragraph outParagraph = (Paragraph)pointerParagraph.Clone();
                        if (oldSelectFocus >= charCount)//落点不在当前段
                        {
                            outParagraph.DeleteCharInfo(0, oldSelectAnchor - startValue);
                            pointerParagraph.DeleteCharInfo(oldSelectAnchor - startValue, pointerParagraph.charCount);
                        }
                        else //落点在当前段（同1个段）
                        {
                            // Anchor and focus fall in the same paragraph. The clone is cut at the
                            // end first and then at the start, so the start offset is still valid
                            // when the second cut is made. The original then loses just the span
                            // between them.
                            outParagraph.DeleteCharInfo(oldSelectFocus - startValue, outParagraph.charCount);
                            outParagraph.DeleteCharInfo(0, oldSelectAnchor - startValue);
                            pointerParagraph.DeleteCharInfo(oldSelectAnchor - startValue, oldSelectFocus - startValue);
                        }
                        outParagraphs.Add(outParagraph);
                    }

                }
            }
            // Paragraphs emptied by the cut are removed, neighbours are merged and numbering is
            // refreshed. After that, the caret collapses to the old anchor.
            ParagraphHelper.RemoveUnUseParagraph(_pointerInfo);
            ParagraphHelper.AutoMergeParagraph(_pointerInfo);
            ParagraphHelper.UpdateTextNumber(_pointerInfo);
            _input.selectionAnchorPosition = _input.selectionFocusPosition = oldSelectAnchor;

            // With unlimited line width, the extent along the text direction is zeroed: height for
            // vertical text, width otherwise.
            if(_input.textInfo.isInfinityLineWidth)
            {
                if (FlyingText.IsVertical(_input.textInfo.textDirection))
                {
                    _input.textInfo.height = 0;
                }
                else
                {
                    _input.textInfo.width = 0;
                }
            }
            
            _input.SendOnValueChangedAndUpdateLabel();
            // The source's undo record is closed only after the input has pushed out its new
            // value.
            itemUndoRedo.EndRecord();
            itemUndoRedo.CanGetRedoEditItem = false;

            // The new item is built from the cut paragraphs, using the source input's text
            // settings.
            ItemText cloneItemText = Text3DUtility.CreateTextByTight(oldSelectText, outParagraphs, TextInfo.ParseTextInfo(_input));
            Vector3 pagePos = FileManager.Instance.CurrentFile.CurrentPage.Root.transform.TransformPoint(Vector3.zero);
            Camera camera = CameraManager.MainCamera;
            Vector3 cameraEndPos = Vector3.zero;
            // A point is found from the camera's position and forward direction and the page
            // origin. Its distance from the page origin is the depth at which the new item is
            // placed under the mouse.
            MathfHelper.CalPlaneLineIntersectPoint(camera.transform.forward, camera.transform.position, camera.transform.forward, pagePos, out cameraEndPos);
            // 获取相机距离下层物体插入的长度
            float lineLength = Vector3.Distance(pagePos, cameraEndPos);
            Text3DUtility.LocationBySelectBox(cloneItemText.Root.transform, Input.mousePosition, lineLength);
            // The item is nudged against the page's existing items, then its data is synced.
            ItemHelper.AdaptionPosition(cloneItemText, FileManager.Instance.CurrentFile.CurrentPage.ListItems);
            cloneItemText.SyncData();

            UndoRedoItemAdd itemAdd = new UndoRedoItemAdd(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, new List<BaseInstance>() { cloneItemText });
            List<UndoRedoOperation> operations = new List<UndoRedoOperation>();
            operations.Add(itemUndoRedo);
            operations.Add(itemAdd);
            // The source edit and the item addition form one undo step, so a single undo both
            // restores the cut text and removes the new item.
            UndoRedoMultiOperations multiOperations = new UndoRedoMultiOperations(operations);
            UndoRedoManager.Instance.AddOperation(multiOperations);
            DependencyInjection.Container.Resolve<ItemSelection>().Select(new List<BaseInstance>() { cloneItemText });

            DependencyInjection.Container.Resolve<ArtificialOperationItem>().InvokeAddItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, new List<BaseInstance>() { cloneItemText });

            // The new item is selected and announced as added, then opened for editing with the
            // caret moved to the end of its text.
            FlyingText3DInput controller = ShowInput<FlyingText3DInput>(cloneItemText);
            if (controller != null)
            {
                controller.MoveTextEnd(false);
            }
            if (FileManager.Instance != null && FileManager.Instance.CurrentFile != null)
            {
                SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.CurrentPage);
            }
        }

        public void AddCaretPositionChangeListener(UnityAction<int> action)
        {
            // Removing before adding keeps one registration per action, so repeated calls do not
            // make it fire twice. Every Add method below works the same way.
            RemoveCaretPositionChangeListener(action);
            _caretPositionChangeAction.AddListener(action);
        }

        public void RemoveCaretPositionChangeListener(UnityAction<int> action)
        {
            _caretPositionChangeAction.RemoveListener(action);
        }

        public void AddSelectChangeListener(UnityAction<int, int> action)
        {
            RemoveSelectChangeListener(action);
            _selectChangeAction.AddListener(action);
        }

        public void RemoveSelectChangeListener(UnityAction<int, int> action)
        {
            _selectChangeAction.RemoveListener(action);
        }

        public void AddValueChangeListener(UnityAction<Transform, string> action)
        {
            RemoveValueChangeListener(action);
            _valueChangeAction.AddListener(action);
        }

        public void RemoveValueChangeListener(UnityAction<Transform, string> action)
        {
            _valueChangeAction.RemoveListener(action);
        }

        public void AddEnterEditListener(UnityAction action)
        {
            RemoveEnterEditListener(action);
            _enterEditAction.AddListener(action);
        }

        public void RemoveEnterEditListener(UnityAction action)
        {
            _enterEditAction.RemoveListener(action);
        }

        public void AddEditEndListener(UnityAction action)
        {
            RemoveEditEndListener(action);
            _editEndAction.AddListener(action);
        }

        public void RemoveEditEndListener(UnityAction action)
        {
            _editEndAction.RemoveListener(action);
        }

        void OnSelectedItemsChange(List<BaseInstance> items)
        {
            // The session stays active only when the edited item is the single selected item. A
            // null or empty selection also deactivates it.
            if (items == null || items.Count != 1 || !items.Contains(itemText))
            {
                DeactivateInput();
            }
        }

        void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
            DeactivateInput();
        }

        void OnFocusChanged(object sender, UIFocusChangedEventArgs e)
        {
            if (isFocus)
            {
                // Keeps the paused state in step with UI focus. It is set on every focus change
                // while the input has focus.
                input.isPauseInput = IsNeedPauseInput(e.CurrentFocus);
            }
        }

        private void OnReadPlayActionEvent(ActionData arg0)
        {
            DeactivateInput();
        }

        private bool IsNeedPauseInput(IFocusable focus)
        {
            // Input pauses when focus moves to anything other than a text item. A null focus
            // resumes it.
            return focus != null && !(focus is FocusItemText);
        }

        private void OnSnapshotStart(object sender, SnapshotEventArgs e)
        {
            // The selection highlight is hidden before a snapshot and shown again afterwards, so
            // the captured page image does not include it.
            if(isFocus && input.hasSelection)
            {
                input.SetHighlightActive(false);
            }
        }

        private void OnSnapshotComplete(object sender, SnapshotEventArgs e)
        {
            if (isFocus && input.hasSelection)
            {
                input.SetHighlightActive(true);
            }
        }

        private void AddSnapshotListener()
        {
            // Paired with RemoveSnapshotListener, which OnEndEdit calls.
            SnapshotManager.Instance.OnSnapshotStart += OnSnapshotStart;
            SnapshotManager.Instance.OnSnapshotCompeleted += OnSnapshotComplete;
        }

        private void RemoveSnapshotListener()
        {
            SnapshotManager.Instance.OnSnapshotStart -= OnSnapshotStart;
            SnapshotManager.Instance.OnSnapshotCompeleted -= OnSnapshotComplete;
        }

        private void StartRecord()
        {
            // Only one record is open at a time. A second start before EndRecord joins the record
            // already open.
            if (_inputUndoRedo == null)
            {
                _inputUndoRedo = new UndoRedoItemTextModify();
                _inputUndoRedo.StartRecord(DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText());
            }
        }

        private void EndRecord()
        {
            if (_inputUndoRedo != null)
            {
                _inputUndoRedo.EndRecord();
                // Only records that report a change reach the undo stack and cause a page
                // snapshot. The field is cleared in either case, so the next edit starts a fresh
                // record.
                if (_inputUndoRedo.IsVaild())
                {
                    UndoRedoManager.Instance.AddOperation(_inputUndoRedo);
                    if(FileManager.Instance.CurrentFile != null)
                    {
                        SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.CurrentPage);
                    }
                }
                _inputUndoRedo = null;
            }
        }
    }
}
