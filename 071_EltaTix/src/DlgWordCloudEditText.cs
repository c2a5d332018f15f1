/*
 * Runs a pop-up table editor for a word cloud's word list, one row per word plus a trailing blank
 * row for typing a new word, capped at 50 rows. SetData installs the word cloud's own undo/redo
 * stack in place of the global one and binds the rows; each row edit is committed one frame later
 * as an undo operation and the table is rebuilt. Closing the dialog by Apply, by close or by its
 * hide animation restores the previous undo/redo stack and keeps the dialog's stack on the word
 * cloud for the next session. Listeners learn the outcome through onApplyText or onNoApplyText,
 * both given the word cloud and the live word list.
 */
using ND3DPPTCommon;
using GalroRo;
using SylaTec;
using EltaTix.UndoRedoOperations;
using PriviZo;
using PriviZo.FlyingText3D;
using PriviZo.InputEvent;
using PriviZo.Statistic;
using PriviZo.UndoRedo;
using PriviZo.WordCloud;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using MultiLanguage;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgwordcloudedittext.ab")]
    public sealed class DlgWordCloudEditText : DlgOpenAnimaiton
    {
        /// <summary>
        /// Listeners receive the edited word cloud and the dialog's live word list, which is the
        /// same list object the dialog keeps editing, not a copy.
        /// </summary>
        public class EditTextEvent : UnityEvent<ItemWordCloud, List<WordCloudText>> { }
        private EditTextEvent _onApplyText = new EditTextEvent();
        private EditTextEvent _onNoApply = new EditTextEvent();
        /// <summary>
        /// Row cap for the table. RefreshPanel stops adding the blank input row once this many
        /// words exist, and the last of the 50 rows gets a pointer-down listener that shows the
        /// limit tip.
        /// </summary>
        private const int MAX_ROW_COUNT = 50;
        private RectTransform _titleRT;
        private RectTransform _bottomRT;
        private RectTransform _tableTitleRT;
        private Button _btnUndo;
        private Button _btnRedo;
        private Button _btnApplay;
        private ScrollRect _scrollRect;
        private RectTransform _itemRootRT;
        private GameObject _itemPrefab;//行预制对象
        /// <summary>
        /// Live word list being edited. After RefreshPanel it holds only real words; the blank
        /// placeholder row has no entry here.
        /// </summary>
        private List<WordCloudText> _wordCloudItems = null;//记录原样
        /// <summary>
        /// Row components, kept parallel to _wordCloudItems by index, plus one extra row for the
        /// blank placeholder when there is room.
        /// </summary>
        private List<WordCloudEditTextItem> _editTextItems = null;

        private ItemWordCloud _editWordCloud;

        /// <summary>
        /// Undo/redo stack and its mapping object that were current before SetData swapped in this
        /// dialog's stack; RestoreUndoRedo puts them back.
        /// </summary>
        private UndoRedoStack _tempUndoRedoStack = null;
        private object _tempMappingObject = null;
        /// <summary>
        /// True while this dialog's stack is installed and its undo/redo event handlers are
        /// subscribed; it keeps SetData from swapping twice and RestoreUndoRedo from restoring
        /// twice.
        /// </summary>
        private bool _isReplaceUndoRedo = false;
        /// <summary>
        /// Snapshot of the word list as of the last recorded change, used as the before-state of
        /// the next undo operation.
        /// </summary>
        private List<WordCloudText> _previewRecord = null;

        /// <summary>
        /// Set by OnApply before the hide animation so the hide override does not also raise
        /// onNoApplyText.
        /// </summary>
        private bool _isApply = false;
        //编辑文本的应用事件
        public EditTextEvent onApplyText
        {
            get { return _onApplyText; }
            set { _onApplyText = value; }
        }
        public EditTextEvent onNoApplyText
        {
            get { return _onNoApply; }
            set { _onNoApply = value; }
        }
        protected override void OnEnter()
        {
            // The child lookups below depend on the prefab's hierarchy names; a renamed node would
            // leave a field null.
            base.OnEnter();
            //启用自动关闭的功能
            this.IsAutoClose = true;
            _isApply = false;
            Transform viewRT = _containerRT.Find("Content");

            _titleRT = viewRT.Find("Title") as RectTransform;
            _btnUndo = _titleRT.FindDeepChildComponent<Button>("BtnUndo", true);
            _btnUndo.onClick.AddListener(OnUndo);
            MouseHoverTip.AddMouseHoverTip(_btnUndo.gameObject, MultiLanguageManager.Instance.GetStringByID("DLgWordCloud_EditTextTip_Undo"), TextAnchor.MiddleLeft, true);

            _btnRedo = _titleRT.FindDeepChildComponent<Button>("BtnRedo", true);
            _btnRedo.onClick.AddListener(OnRedo);
            MouseHoverTip.AddMouseHoverTip(_btnRedo.gameObject, MultiLanguageManager.Instance.GetStringByID("DLgWordCloud_EditTextTip_Redo"), TextAnchor.MiddleLeft, true);

            //UI升级设置, 关闭面板
            Button btnClose = _titleRT.FindDeepChildComponent<Button>("BtnClose", true);
            btnClose.onClick.AddListener(OnClosePanel);

            _tableTitleRT = viewRT.FindDeepChildComponent<RectTransform>("Form/Title", true);

            _scrollRect = viewRT.FindDeepChildComponent<ScrollRect>("Form/Body", true);

            _itemRootRT = viewRT.FindDeepChildComponent<RectTransform>("Form/Body/Viewport/Content/", true);

            _itemPrefab = _itemRootRT.Find("Row").gameObject;
            // The template row is hidden and only cloned by CreateEditTextItem; it stays under the
            // content root but is never bound to data.
            _itemPrefab.SetActive(false);

            _bottomRT = viewRT.Find("Bottom") as RectTransform;
            _btnApplay = _bottomRT.FindDeepChildComponent<Button>("BtnApply", true);
            _btnApplay.onClick.AddListener(OnApply);
            MouseHoverTip.AddMouseHoverTip(_btnApplay.gameObject, MultiLanguageDef.Common_Apply, UnityEngine.TextAnchor.MiddleLeft, true);

            // Unsubscribed again in OnExit, so the dialog reacts to presentation state only while
            // it is open.
            PPTStateManager.Instance.OnStateTransitionChanged += Instance_OnStateTransitionChanged;
        }
        protected override void OnExit()
        {
            base.OnExit();
            PPTStateManager.Instance.OnStateTransitionChanged -= Instance_OnStateTransitionChanged;
            RestoreUndoRedo();
            DlgTip.CloseTip();
        }

        private void Instance_OnStateTransitionChanged(object sender, StateTransitionEventArgs e)
        {
            // Entering Play closes the dialog; Edit and None leave it open.
            switch (e.CurState)
            {
                case FSMStateEnum.Edit:
                case FSMStateEnum.None:
                    break;
                case FSMStateEnum.Play:
                    UIManager.Instance.Close(this);
                    break;
            }
        }

        /// <summary>
        /// 设置 word cloud 的
        /// </summary>
        /// <param name="editWordCloud"></param>
        /// <param name="anchorPosition"></param>
        /// <param name="items"></param>
        public void SetData(ItemWordCloud editWordCloud, Vector2 anchorPosition, List<WordCloudText> items, bool showAnimation)
        {
            // A call that arrives while the dialog is animating closed is ignored, so a closing
            // dialog never swaps the undo stack back in.
            if (this.IsPlayingHideAnimation())
            {
                return;
            }
            _editWordCloud = editWordCloud;
            // Rounded to whole pixels before positioning the container.
            anchorPosition.x = Mathf.RoundToInt(anchorPosition.x);
            anchorPosition.y = Mathf.RoundToInt(anchorPosition.y);
            _containerRT.anchoredPosition = anchorPosition;
            // Swaps the undo/redo stack only once per session: a second SetData while the dialog
            // is open just rebinds the data. The word cloud's tempObj holds the stack from its
            // previous session, so its history resumes; otherwise a new empty stack is used.
            if (!_isReplaceUndoRedo)
            {
                _tempUndoRedoStack = UndoRedoManager.Instance.GetCurrentUndoRedoStack();
                _tempMappingObject = UndoRedoManager.Instance.GetStackMappingObject(_tempUndoRedoStack);
                UndoRedoStack currentStack = _editWordCloud.tempObj is UndoRedoStack ? _editWordCloud.tempObj as UndoRedoStack : new UndoRedoStack();
                UndoRedoManager.Instance.SetCurrentUndoRedoStack(this, currentStack);
                UndoRedoManager.Instance.OnOperationAdded += this.OnOperationAdded;
                UndoRedoManager.Instance.OnOperationClear += this.OnOperationClear;
                UndoRedoManager.Instance.OnRedoCompeleted += this.OnRedoCompeleted;
                UndoRedoManager.Instance.OnUndoCompeleted += this.OnUndoCompeleted;
                _isReplaceUndoRedo = true;
                RefreshUndoRedoButtonInteractable();
            }

            if (items == null)
            {
                items = new List<WordCloudText>();
            }
            // The caller's list is kept by reference, so row edits change that list directly.
            // Passing Count appends the blank input row at the end.
            _wordCloudItems = items;
            RefreshPanel(_wordCloudItems.Count, false);
            if (showAnimation)
            {
                PlayShowAnimation();
            }

            // The baseline snapshot must be taken after binding so the first recorded edit has the
            // original words as its before-state.
            RecordPreview();
        }

        /// <summary>
        /// Rebinds all rows to _wordCloudItems with a blank placeholder inserted at blankItemIndex,
        /// reusing existing row objects by position and creating or destroying rows to match.
        /// Example: 3 words shown earlier in 5 rows gives 4 entries with the blank; rows 0-3 are
        /// reused and row 4 is destroyed.
        /// </summary>
        private void RefreshPanel(int blankItemIndex, bool scrollToEnd)
        {
            int blankItemIndexOf = -1;
            // The placeholder goes in only for a valid position and only while fewer than 50 rows
            // would result; with 50 words there is no blank row.
            if (blankItemIndex >= 0 && blankItemIndex <= _wordCloudItems.Count && blankItemIndex < MAX_ROW_COUNT)
            {
                blankItemIndexOf = blankItemIndex;
                // The placeholder starts at the default 3D text font size, so a word typed into it
                // begins with that size.
                _wordCloudItems.Insert(blankItemIndex, new WordCloudText() { size = Text3DSetting.FontSize });
            }

            WordCloudEditTextItem[] cloneEditTextItems = null;
            if (_editTextItems != null && _editTextItems.Count > 0)
            {
                cloneEditTextItems = _editTextItems.ToArray();
                _editTextItems.Clear();
            }
            if (_editTextItems == null)
            {
                _editTextItems = new List<WordCloudEditTextItem>();
            }
            for (int i = 0; i < _wordCloudItems.Count; i++)
            {
                WordCloudEditTextItem item;
                if (cloneEditTextItems != null && i < cloneEditTextItems.Length)
                {
                    item = cloneEditTextItems[i];
                }
                else
                {
                    item = CreateEditTextItem();
                }
                item.SetData(i, _wordCloudItems[i]);
                item.SetInteractable(i != MAX_ROW_COUNT);
                // Handlers are assigned rather than added, so repeated refreshes of a reused row
                // do not stack duplicate callbacks.
                item.onChange = this.OnEditTextItemChange;
                item.onEndNonValueChange = this.OnEditTextItemChange;
                _editTextItems.Add(item);
            }
            //去除空白占位词
            if (blankItemIndexOf >= 0)
            {
                // The placeholder was needed only to bind its row; taking it out keeps the data
                // list free of empty words, which is why an edit on that row later shows up with
                // IndexOf -1.
                _wordCloudItems.RemoveAt(blankItemIndexOf);
            }
            if (cloneEditTextItems != null)
            {
                for (int i = _editTextItems.Count; i < cloneEditTextItems.Length; i++)
                {
                    GameObject.Destroy(cloneEditTextItems[i].gameObject);
                }
            }
            // At the row cap, clicks on the last row's inputs show the limit tip. Remove-then-add
            // keeps exactly one listener on rows that are reused across refreshes.
            if (_editTextItems.Count == MAX_ROW_COUNT)
            {
                WordCloudEditTextItem item = _editTextItems[49];
                PointerDownEventListener.Get(item.inputWords.gameObject).RemoveListener(OnClickLastCanNotEditItem);
                PointerDownEventListener.Get(item.inputWords.gameObject).AddListener(OnClickLastCanNotEditItem);
                PointerDownEventListener.Get(item.dropdownFontSize.gameObject).RemoveListener(OnClickLastCanNotEditItem);
                PointerDownEventListener.Get(item.dropdownFontSize.gameObject).AddListener(OnClickLastCanNotEditItem);
                PointerDownEventListener.Get(item.inputFontSize.gameObject).RemoveListener(OnClickLastCanNotEditItem);
                PointerDownEventListener.Get(item.inputFontSize.gameObject).AddListener(OnClickLastCanNotEditItem);
            }
            if (scrollToEnd)
            {
                // The layout is rebuilt first so the content height already includes new rows;
                // otherwise setting the position to 0 (bottom) would scroll to the old end.
                LayoutRebuilder.ForceRebuildLayoutImmediate(_scrollRect.content);
                _scrollRect.verticalNormalizedPosition = 0;
            }
            SetPanelHeight();
        }

        private void RemoveItem(List<WordCloudText> items, int removeIndex)
        {
            if (removeIndex >= 0 && removeIndex < items.Count)
            {
                items.RemoveAt(removeIndex);
            }
        }
        private void SetPanelHeight()
        {
            float panelHeight = CalcPanelHeight();
            _containerRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, panelHeight);
        }
        private float CalcPanelHeight()
        {
            // The dialog grows with the row count up to 10 visible rows; beyond that the body
            // scrolls. The +2 and +1 add fixed pixel gaps to the header and to each row.
            const int MAX_DISPLAY_COUNT = 10;
            float height = this._titleRT.rect.height;
            height += this._tableTitleRT.rect.height + 2;
            int itemCount = Mathf.Min(MAX_DISPLAY_COUNT, this._editTextItems.Count);
            // Example: 3 rows with a preferred height of 30 add 3 * 31 = 93; 25 rows add only 10 *
            // 31 = 310.
            height += itemCount * (this._itemPrefab.GetComponent<LayoutElement>().preferredHeight + 1);
            height += this._bottomRT.rect.height;
            return height;
        }

        private WordCloudEditTextItem CreateEditTextItem()
        {
            GameObject newObject = GameObject.Instantiate(this._itemPrefab);
            if (newObject == null)
            {
                Debug.LogError(" ## Uni Output ## cls:DlgWordCloudEditText func:CreateEditTextItem info: create prefab failed ! ");
            }

            newObject.SetActive(true);
            // Passing false keeps the template's local layout values rather than its world
            // position when parenting under the content root.
            newObject.transform.SetParent(this._itemRootRT, false);

            WordCloudEditTextItem editTextItem = newObject.AddComponent<WordCloudEditTextItem>();
            if (editTextItem == null)
            {
                Debug.LogError(" ## Uni Output ## cls:DlgWordCloudEditText func:CreateEditTextItem info: add WordCloudEditTextItem failed ! ");
            }

            return editTextItem;
        }

        private void OnUndo()
        {
            // Row input is deactivated before the list is replaced, so no field keeps editing a
            // row that the undo rebinds.
            DeactiveInput();
            UndoRedoManager.Instance.Undo();
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("OperateType", "后退");
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_3DTextEditMenu_UndoRedo], dic);
        }
        private void OnRedo()
        {
            DeactiveInput();
            UndoRedoManager.Instance.Redo();
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("OperateType", "前进");
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_3DTextEditMenu_UndoRedo], dic);
        }
        private void DeactiveInput()
        {
            if (_editTextItems != null)
            {
                for (int i = 0; i < _editTextItems.Count; i++)
                {
                    _editTextItems[i].DeactiveInput();
                }
            }
        }
        private void OnClosePanel()
        {
            //使用动画进行关闭
            this.PlayHideAnimation();
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_3DTextEditMenu_Close]);
        }

        private void OnApply()
        {
            // Must be set before PlayHideAnimation, which checks it to decide whether to raise
            // onNoApplyText.
            _isApply = true;
            PlayHideAnimation();
            // Raised after the hide animation has already restored the previous undo/redo stack,
            // so listeners record their own operations there and not in the dialog's stack.
            this.onApplyText.Invoke(this._editWordCloud, this._wordCloudItems);
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_3DTextEditMenu_ApplyTextSet]);
        }

        private void OnEditTextItemNonChange(int index, WordCloudEditTextItem.EditTextItemInfo item)
        {
            FocusNextWord(item, _wordCloudItems.IndexOf(item.wordCloudText), Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2));
        }
        private void OnEditTextItemChange(int index, WordCloudEditTextItem.EditTextItemInfo item)
        {
            StartCoroutine(DealyEditTextItemChange(index, item));
        }

        /// <summary>
        /// Commits a row edit one frame late. Key and mouse-down states are read first because
        /// GetKeyDown and GetMouseButtonDown are true only in the frame of the press, and the
        /// end-of-frame wait lets focus move to any row the user clicked.
        /// </summary>
        private IEnumerator DealyEditTextItemChange(int index, WordCloudEditTextItem.EditTextItemInfo item)
        {
            bool isPressEnter = Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2);
            bool leftMouseButtonDown = Input.GetMouseButtonDown(0);
            bool mouseInApplyButton = RectTransformUtility.RectangleContainsScreenPoint(_btnApplay.transform as RectTransform, Input.mousePosition, CameraManager.UICamera);
            yield return new UnityEngine.WaitForEndOfFrame();
            // -1 means the edited text is the blank placeholder's, which is not in the list;
            // otherwise it is the word's current position.
            int indexOf = _wordCloudItems.IndexOf(item.wordCloudText);
            bool isCanFocusNextWord = true;
            for (int i = 0; i < _editTextItems.Count; i++)
            {
                // If another row's word input has taken focus, the user clicked there, so the
                // dialog does not move focus itself.
                if (_editTextItems[i].inputWords.isFocused && i != indexOf)
                {
                    isCanFocusNextWord = false;
                    break;
                }
            }
            if (indexOf >= 0)
            {
                bool scrollToEnd = false;
                if (item.isTextChange)
                {
                    var undoRedo = StartRecordChange();
                    if (string.IsNullOrEmpty(item.wordCloudText.text))
                    {
                        // Clearing an existing word's text deletes that word; the deletion is part
                        // of the same recorded operation.
                        _wordCloudItems.RemoveAt(indexOf);
                    }
                    else
                    {
                        if (isCanFocusNextWord && indexOf + 1 == _wordCloudItems.Count)
                        {
                            scrollToEnd = true;
                        }
                    }
                    EndRecordChange(undoRedo);
                }
                else
                {
                    // Changes other than text, such as font size, are still recorded as an undo
                    // operation.
                    var undoRedo = StartRecordChange();
                    EndRecordChange(undoRedo);
                }
                RefreshPanel(_wordCloudItems.Count, scrollToEnd);
            }
            else
            {
                bool scrollToEnd = false;
                var undoRedo = StartRecordChange();
                // A typed placeholder becomes a real word at its row index. Example: words [A, B]
                // with the blank in row 2; typing C inserts at 2, gives [A, B, C], and scrolls to
                // the end since 2 + 1 == 3.
                _wordCloudItems.Insert(index, item.wordCloudText);
                if (item.isTextChange)
                {
                    scrollToEnd = index + 1 == _wordCloudItems.Count;
                }
                EndRecordChange(undoRedo);
                // The rebuild adds a new blank row after the last word.
                RefreshPanel(_wordCloudItems.Count, scrollToEnd);
            }

            if (isCanFocusNextWord)
            {
                FocusNextWord(item, indexOf, isPressEnter);
            }

            // A left click on Apply both ended the edit and pressed the button, so Apply runs
            // here, after the edit has been committed and recorded.
            if (mouseInApplyButton && leftMouseButtonDown)
            {
                OnApply();
            }
        }

        /// <summary>
        /// Moves focus after Enter or a click ended a text edit. The target row comes from where
        /// the word ends up. If it was removed, the same index now holds the next word; if it
        /// stayed put or was newly inserted, the next row is used. Example: C inserted at 2 with
        /// indexOf -1 gives 2 + 1 = 3, the new blank row.
        /// </summary>
        private void FocusNextWord(WordCloudEditTextItem.EditTextItemInfo item, int indexOf, bool isPressEnter)
        {
            if (item.isTextChange && isPressEnter)
            {
                int newIndexOf = _wordCloudItems.IndexOf(item.wordCloudText);
                if (newIndexOf == -1)
                {
                    newIndexOf = indexOf;
                }
                else if (newIndexOf == indexOf)
                {
                    newIndexOf = newIndexOf + 1;
                }
                else if (indexOf == -1)
                {
                    newIndexOf = newIndexOf + 1;
                }
                if (newIndexOf > -1 && newIndexOf < _editTextItems.Count)
                {
                    // Focus is not taken while any row's font-size input is focused.
                    if (_editTextItems.Count(a => a.IsFocusInputSize()) <= 0)
                    {
                        _editTextItems[newIndexOf].FocusInputWord();
                        ScrollToTargetItem(newIndexOf);
                    }
                }

                // With 50 words there is no blank row to move to, so the limit tip is shown
                // instead.
                if (_wordCloudItems.Count >= 50 && newIndexOf >= _editTextItems.Count)
                {
                    ShowLastCanNotEditTip();
                }

            }
        }
        /// <summary>
        /// Scrolls the fewest whole rows needed to bring a row into view, treating the content's
        /// local y as the distance scrolled from the top. Nothing happens when content and viewport
        /// heights are equal, which also keeps the divisions by their difference from dividing by
        /// zero.
        /// </summary>
        private void ScrollToTargetItem(int newIndexOf)
        {
            if (newIndexOf >= 0 && newIndexOf < _editTextItems.Count)
            {
                float contentHeight = _scrollRect.content.rect.height;
                float viewportHeight = _scrollRect.viewport.rect.height;
                if (contentHeight != viewportHeight)
                {
                    float itemVerticalSpace = 0;
                    VerticalLayoutGroup vGroup = _scrollRect.content.GetComponent<VerticalLayoutGroup>();
                    if (vGroup != null)
                    {
                        itemVerticalSpace = vGroup.spacing;
                    }
                    float itemHeight = 0;
                    LayoutElement ele = _editTextItems[newIndexOf].GetComponent<LayoutElement>();
                    if (ele == null)
                    {
                        itemHeight = (_editTextItems[newIndexOf].transform as RectTransform).rect.height;
                    }
                    else
                    {
                        itemHeight = ele.preferredHeight;
                    }
                    float itemRealHeight = itemHeight + itemVerticalSpace;
                    // Row top and bottom offsets from the content top. Example: height 30, spacing
                    // 1, row 12 gives 372 to 402.
                    float itemPositionMin = newIndexOf * itemRealHeight;
                    float itemPositionMax = itemPositionMin + itemHeight;
                    if (itemPositionMin < _scrollRect.content.transform.localPosition.y)
                    {
                        float destHideSpace = _scrollRect.content.transform.localPosition.y - itemPositionMin;
                        // Rounded up to whole row steps, so rows stay aligned to the viewport
                        // edge.
                        destHideSpace = Mathf.CeilToInt(destHideSpace / itemRealHeight) * itemRealHeight;
                        float normalizedPosition = 1 - (_scrollRect.content.transform.localPosition.y - destHideSpace) / (contentHeight - viewportHeight);
                        if (normalizedPosition > 1)
                        {
                            normalizedPosition = 1;
                        }
                        _scrollRect.verticalNormalizedPosition = normalizedPosition;
                    }
                    else if (itemPositionMax > _scrollRect.content.transform.localPosition.y + viewportHeight)
                    {
                        // Example: at scroll 0 with a 310 viewport, bottom 402 is hidden by 92,
                        // rounded to 93; with content 1000 the position becomes 1 - 93 / 690 ≈
                        // 0.865.
                        float hidedHeight = itemPositionMax - (_scrollRect.content.transform.localPosition.y + viewportHeight);
                        hidedHeight = Mathf.CeilToInt(hidedHeight / itemRealHeight) * itemRealHeight;
                        float normalizedPosition = 1 - (_scrollRect.content.transform.localPosition.y + hidedHeight) / (contentHeight - viewportHeight);
                        // Clamped because the rounding can overshoot past the bottom.
                        if (normalizedPosition < 0)
                        {
                            normalizedPosition = 0;
                        }
                        _scrollRect.verticalNormalizedPosition = normalizedPosition;
                    }
                }
            }
        }

        private void OnClickLastCanNotEditItem(PointerEventData eventData)
        {
            // The tip is shown unless the clicked row's word input already has focus.
            var isShow = true;
            if (eventData.pointerEnter != null)
            {
                var item = eventData.pointerEnter.GetComponentInParent<WordCloudEditTextItem>();
                if (item != null)
                {
                    isShow = !item.inputWords.isFocused;
                }
            }
            if (isShow)
            {
                ShowLastCanNotEditTip();
            }
        }
        private void ShowLastCanNotEditTip()
        {
            Vector3[] worldCorners = new Vector3[4];
            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right in that order,
            // so 0 and 3 are the bottom edge; the tip sits 36 pixels above its midpoint in screen
            // space.
            _containerRT.GetWorldCorners(worldCorners);
            Vector2 lowerLeftPoint = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, worldCorners[0]);
            Vector2 lowerRightPoint = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, worldCorners[3]);
            Vector2 tipPosition = (lowerLeftPoint + lowerRightPoint) * 0.5f + new Vector2(0f, 36f);
            DlgTip.ShowTip("最多输入50个字词", 3f, tipPosition);
        }
        
        private UndoRedoWordCloudEditText StartRecordChange()
        {
            var record = new UndoRedoWordCloudEditText();
            // The before-state is the last snapshot rather than the live list, because the live
            // list may already hold the edit.
            record.StartRecord(_previewRecord);
            return record;
        }

        private void EndRecordChange(UndoRedoWordCloudEditText undoRedo)
        {
            // The operation is pushed onto the current stack, which is the dialog's own while it
            // is open; the snapshot is refreshed so the next operation starts from this state.
            if (undoRedo != null)
            {
                undoRedo.EndRecord(_wordCloudItems);
                UndoRedoManager.Instance.AddOperation(undoRedo);
                RecordPreview();
            }
        }

        /// <summary>
        /// 记录预览效果
        /// </summary>
        private void RecordPreview()
        {
            _previewRecord = WordCloudMenuBar.CloneText(_wordCloudItems);
        }

        /// <summary>
        /// Takes a non-null list as the new live list, rebinds the rows with a trailing blank, and
        /// resets the snapshot so the next edit is recorded against this restored state. A null
        /// list changes nothing.
        /// </summary>
        public void OnDoUndo(List<WordCloudText> data)
        {
            if (data != null)
            {
                _wordCloudItems = data;
                RefreshPanel(_wordCloudItems.Count, false);
                RecordPreview();
            }
        }

        /// <summary>
        /// Same as OnDoUndo, for a list restored by redo.
        /// </summary>
        public void OnDoRedo(List<WordCloudText> data)
        {
            if (data != null)
            {
                _wordCloudItems = data;
                RefreshPanel(_wordCloudItems.Count, false);
                RecordPreview();
            }
        }
        /// <summary>
        /// Reached from both PlayHideAnimation and OnExit; the flag makes the second call do
        /// nothing.
        /// </summary>
        private void RestoreUndoRedo()
        {
            if (_isReplaceUndoRedo)
            {
                UndoRedoManager.Instance.ClearStackMappingObjectByMappingObject(this);
                UndoRedoManager.Instance.OnOperationAdded -= this.OnOperationAdded;
                UndoRedoManager.Instance.OnOperationClear -= this.OnOperationClear;
                UndoRedoManager.Instance.OnRedoCompeleted -= this.OnRedoCompeleted;
                UndoRedoManager.Instance.OnUndoCompeleted -= this.OnUndoCompeleted;
                // The dialog's stack is stored on the word cloud before the previous stack is
                // reinstalled, so SetData can hand it back next time.
                _editWordCloud.tempObj = UndoRedoManager.Instance.GetCurrentUndoRedoStack();
                if (_tempUndoRedoStack != null && _tempMappingObject != null)
                {
                    UndoRedoManager.Instance.SetCurrentUndoRedoStack(_tempMappingObject, _tempUndoRedoStack);
                    _tempUndoRedoStack = null;
                    _tempMappingObject = null;
                }
                _isReplaceUndoRedo = false;
            }
        }
        private void OnOperationAdded(object sender, UndoRedoOpeationAddEventArgs arg)
        {
            var mobj = UndoRedoManager.Instance.GetStackMappingObject(arg.Stack);
            // Only operations on stacks mapped to an object of this dialog's type refresh the
            // buttons.
            if (mobj.GetType() == this.GetType())
            {
                // Button state is updated through the main-thread queue, since these events may be
                // raised off Unity's main thread.
                Loom.QueueOnMainThread(() =>
                {
                    RefreshUndoRedoButtonInteractable();
                });
            }
        }
        private void OnRedoCompeleted(object sender, RedoEventArgs arg)
        {
            var mobj = UndoRedoManager.Instance.GetStackMappingObject(arg.Stack);
            if (mobj.GetType() == this.GetType())
            {
                Loom.QueueOnMainThread(() =>
                {
                    RefreshUndoRedoButtonInteractable();
                });
            }
        }

        private void OnUndoCompeleted(object sender, UndoEventArgs arg)
        {
            var mobj = UndoRedoManager.Instance.GetStackMappingObject(arg.Stack);
            if (mobj.GetType() == this.GetType())
            {
                Loom.QueueOnMainThread(() =>
                {
                    RefreshUndoRedoButtonInteractable();
                });
            }
        }
        private void OnOperationClear(object sender, EventArgs arg)
        {
            // Clearing has no stack to filter by, so every clear refreshes the buttons.
            Loom.QueueOnMainThread(() =>
            {
                RefreshUndoRedoButtonInteractable();
            });
        }

        private void RefreshUndoRedoButtonInteractable()
        {
            // Counts are read from the manager's current stack, which is the dialog's own while it
            // is swapped in.
            _btnUndo.interactable = UndoRedoManager.Instance.GetUndoCount() > 0;
            _btnRedo.interactable = UndoRedoManager.Instance.GetRedoCount() > 0;
        }

        public override void GotFocus()
        {
            base.GotFocus();

            // Undo and redo shortcuts reach this dialog only while it has focus; LostFocus removes
            // the registration.
            KeyboardInputControl.Instance.AddResponseKeyboardTarget(this.gameObject, OnKeyboardEventListener);
        }

        public override void LostFocus()
        {
            base.LostFocus();

            KeyboardInputControl.Instance.RemoveResponseKeyboardTarget(this.gameObject);
        }

        private void OnKeyboardEventListener(KeyboardManager.ResonseInfo eventinfo)
        {
            if (eventinfo != null)
            {
                // If both shortcuts match the same event, undo runs and redo does not.
                if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Undo, eventinfo))
                {
                    OnUndo();
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Redo, eventinfo))
                {
                    OnRedo();
                }
            }
        }

        protected override void AutoCloseSelf(PriviZo.InputEvent.MouseManager.ResonseInfo eventinfo)
        {
            // A click whose target object is named Blocker does not auto-close the dialog; other
            // outside clicks go to the base auto-close.
            if (eventinfo.objTarget != null && eventinfo.objTarget.name == "Blocker")
            {
                return;
            }
            base.AutoCloseSelf(eventinfo);
        }
        /// <summary>
        /// Every closing path through the hide animation raises onNoApplyText unless Apply ran,
        /// restores the previous undo/redo stack and closes the limit tip before the animation
        /// starts.
        /// </summary>
        protected override void PlayHideAnimation()
        {
            if (!_isApply)
            {
                this.onNoApplyText.Invoke(this._editWordCloud, this._wordCloudItems);
            }
            RestoreUndoRedo();
            DlgTip.CloseTip();
            base.PlayHideAnimation();
        }
    }
}
