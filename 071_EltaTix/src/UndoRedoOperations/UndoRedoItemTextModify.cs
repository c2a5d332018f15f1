/*
 * Records and restores the text content of a set of items so that a text edit can be undone and
 * redone. StartRecord takes a map from each edited item to its ItemText objects and snapshots
 * every text, with caret and cell-selection state, before the edit; EndRecord snapshots the same
 * map after it. Undo and Redo first re-key snapshots whose text object no longer has a Root onto a
 * rebuilt replacement, then write the chosen snapshot back. They reopen an input field where the
 * snapshot was taken mid-typing, refresh the text containers and repaint the cell-selection masks
 * of any form items.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D;
using GalroRo;
using System.Linq;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.ThreeDChart;
using PriviZo.Form;
using PriviZo.Form.Drag;
using Autofac;
using PriviZo.UndoRedo;
using SylaTec.UndoRedoOperations;
using PriviZo.MediaComponent;

namespace EltaTix.UndoRedoOperations
{
    /// <summary>
    /// Both snapshot dictionaries are keyed by ItemText, so each distinct text object is recorded
    /// at most once per snapshot even if it appears in several lists.
    /// </summary>
    public class UndoRedoItemTextModify : UndoRedoOperation, IUndoRedoItemOperation
    {
        /// <summary>
        /// Builds a new list from the keys of the recorded map on each call, so callers can change
        /// the returned list without affecting this operation; it is null before StartRecord and
        /// after Destory.
        /// </summary>
        public List<BaseInstance> ItemInstances
        {
            get
            {
                if (_items == null)
                {
                    return null;
                }

                return _items.Keys.ToList();
            }
        }

        /// <summary>
        /// The items touched by undo are always the same items that were recorded, regardless of
        /// CanGetRedoEditItem.
        /// </summary>
        public List<BaseInstance> UndoEditItems
        {
            get
            {
                return ItemInstances;
            }
        }

        /// <summary>
        /// Returns null instead of the recorded items when CanGetRedoEditItem has been set to
        /// false, so callers can suppress the redo item list.
        /// </summary>
        public List<BaseInstance> RedoEditItems
        {
            get
            {
                if (CanGetRedoEditItem)
                {
                    return ItemInstances;
                }

                return null;
            }
        }

        /// <summary>
        /// Defaults to true, so RedoEditItems returns the recorded items unless a caller turns this
        /// off.
        /// </summary>
        public bool CanGetRedoEditItem
        {
            get
            {
                return this._canGetRedoEditItem;
            }
            set
            {
                _canGetRedoEditItem = value;
            }
        }

        /// <summary>
        /// Keeps a reference to the caller's dictionary rather than a copy; FindLossItemText can
        /// later replace a list inside it. Nothing is snapshotted when the map is null or empty.
        /// </summary>
        public void StartRecord(Dictionary<BaseInstance, List<ItemText>> items)
        {
            _items = items;
            if (IsVaild())
            {
                Record(ref _startRecordItemInfos);
            }
        }

        /// <summary>
        /// Reuses the map given to StartRecord, so it must be called after StartRecord and after
        /// the edit has been applied.
        /// </summary>
        public void EndRecord()
        {
            if (IsVaild())
                Record(ref _endRecordItemInfos);
        }

        /// <summary>
        /// A null or empty map makes Undo and Redo skip restoring the snapshots, and this is also
        /// the state after Destory.
        /// </summary>
        public bool IsVaild()
        {
            return _items != null && _items.Count > 0;
        }

        /// <summary>
        /// Lost text objects are re-keyed before the end snapshot is applied, so the restore writes
        /// into live objects.
        /// </summary>
        public override void Redo()
        {
            base.Redo();

            if (IsVaild())
            {
                FindLossItemText();
                SetUndoRedoData(ref _endRecordItemInfos);
            }
        }

        /// <summary>
        /// Restores the snapshot taken by StartRecord, after the same re-keying step that Redo
        /// performs.
        /// </summary>
        public override void Undo()
        {
            base.Undo();
            if (IsVaild())
            {
                FindLossItemText();
                SetUndoRedoData(ref _startRecordItemInfos);
            }
        }

        /// <summary>
        /// Dropping the map makes IsVaild false, so any later Undo or Redo only runs the base
        /// behaviour.
        /// </summary>
        public override void Destory()
        {
            base.Destory();
            _items = null;
            _startRecordItemInfos = null;
            _endRecordItemInfos = null;
        }

        /// <summary>
        /// Replaces the target dictionary with a new one; null entries in an item's text list are
        /// skipped.
        /// </summary>
        private void Record(ref Dictionary<ItemText, RecordInfo> recordItemInfo)
        {
            recordItemInfo = new Dictionary<ItemText, RecordInfo>();
            for (int i = 0; i < _items.Count; ++i)
            {
                var pair = _items.ElementAt(i);
                // Syncs the owning item's data before any of its texts are read, so the snapshot
                // parses current itemDataText.
                pair.Key.SyncData();
                var itemTextList = pair.Value;
                for (int j = 0; j < itemTextList.Count; ++j)
                {
                    var itemText = itemTextList[j];
                    if (itemText != null)
                    {
                        // Starts from a new default selection so items without a form drag
                        // component still carry a value.
                        FormItemDrag.SelectedItemCellData selectedCellData = new FormItemDrag.SelectedItemCellData();
                        if (pair.Key is ItemFormComp itemForm)
                        {
                            if (itemForm.FormItemDrag != null)
                                selectedCellData = itemForm.FormItemDrag.SelectedCellData;
                        }
                        // Defaults mean "not a title edit" and no legend; they are only
                        // overwritten when the chart has a ChartIntelligentEdit that is currently
                        // holding a text.
                        var isEditTitle = false;
                        var legendIndex = -1;
                        if (pair.Key is ItemChart chart)
                        {
                            var chartIntelligentEdit = chart.Root.GetComponent<ChartIntelligentEdit>();
                            if (chartIntelligentEdit != null && chartIntelligentEdit.itemText != null)
                            {
                                isEditTitle = chartIntelligentEdit.isEditTitle;
                                legendIndex = chartIntelligentEdit.legendIndex;
                            }
                        }
                        var input = itemText.Root?.GetComponent<FlyingText3DInput>();
                        // A focused input means the user was typing, so the input's concrete type
                        // and its selection anchor and focus are kept to reopen the same kind of
                        // input and restore the caret later.
                        if (input != null && input.IsFocus)
                        {
                            // The parsed TextInfo is cloned, so the record holds its own object
                            // rather than the parsed instance.
                            recordItemInfo[itemText] = new RecordInfo()
                            {
                                textInfo = (TextInfo)TextInfo.ParseTextInfo(itemText.itemDataText).Clone(),
                                inputType = input.GetType(),
                                inputing = true,
                                selectAnchor = input.selectionAnchorPosition,
                                selectFocus = input.selectionFocusPosition,
                                selectedCellData = selectedCellData,
                                isEditTitle = isEditTitle,
                                legendIndex = legendIndex,
                            };
                        }
                        else
                        {
                            // Without an active input only the text, the cell selection and the
                            // chart flags are stored; inputType stays null and the selection
                            // positions stay 0.
                            recordItemInfo[itemText] = new RecordInfo()
                            {
                                textInfo = (TextInfo)TextInfo.ParseTextInfo(itemText.itemDataText).Clone(),
                                inputing = false,
                                selectedCellData = selectedCellData,
                                isEditTitle = isEditTitle,
                                legendIndex = legendIndex,
                            };
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies one snapshot: it sorts the items into border-adjust groups, writes each recorded
        /// text back, and then refreshes containers and form masks. A null snapshot makes it do
        /// nothing.
        /// </summary>
        private void SetUndoRedoData(ref Dictionary<ItemText, RecordInfo> recordItemInfo)
        {
            if (recordItemInfo != null)
            {
                // Text items go into the first group only when Text3DUtility allows border
                // auto-adjust, and they go into the second group otherwise. Every non-text item,
                // such as a form or chart, goes into the first group.
                var itemTexts = new Dictionary<BaseInstance, List<ItemText>>();
                var itemTextsNotAutoAdjust = new Dictionary<BaseInstance, List<ItemText>>();
                for (int i = 0; i < _items.Count; ++i)
                {
                    var pair = _items.ElementAt(i);
                    if (pair.Key is ItemText)
                    {
                        var itemText = pair.Key as ItemText;
                        if (Text3DUtility.IsCanAutoAdjustBorder(itemText))
                        {
                            itemTexts[pair.Key] = pair.Value;
                        }
                        else
                        {
                            itemTextsNotAutoAdjust[pair.Key] = pair.Value;
                        }
                    }
                    else
                    {
                        itemTexts[pair.Key] = pair.Value;
                    }
                }
                for (int i = 0; i < recordItemInfo.Count; ++i)
                {
                    var pair = recordItemInfo.ElementAt(i);
                    if (pair.Key != null)
                    {
                        // The input is reopened only if typing was recorded and the text object is
                        // still active in the hierarchy; otherwise the else branch closes any
                        // focused input and just sets the text.
                        if (pair.Value.inputing && pair.Key.Root != null && pair.Key.Root.activeInHierarchy)
                        {
                            var input = pair.Key.Root?.GetComponent<FlyingText3DInput>();
                            // When no input exists, one is created to match the recorded input
                            // type. A FormText3DInput is reopened for form cells. Otherwise the
                            // chart's own editor is used if the first recorded item is a chart
                            // that has one, and a plain FlyingText3DInput is opened in every other
                            // case.
                            if (input == null)
                            {
                                if (pair.Value.inputType == typeof(FormText3DInput))
                                {
                                    var formInput = Text3DInputUtility.Instance.ShowInput<FormText3DInput>(pair.Key);
                                    formInput.itemText = pair.Key;
                                    input = formInput;
                                }
                                else
                                {
                                    var item = _items.ElementAt(0).Key;
                                    if (item is ItemChart)
                                    {
                                        var itemChart = _items.ElementAt(0).Key as ItemChart;
                                        var chartIntelligentEdit = itemChart.Root.GetComponent<ChartIntelligentEdit>();
                                        if (chartIntelligentEdit == null)
                                            input = Text3DInputUtility.Instance.ShowInput<FlyingText3DInput>(pair.Key);
                                        else
                                        {
                                            // The chart editor opens its input on the text's
                                            // transform and returns it, so it takes the place of a
                                            // generic ShowInput.
                                            input = chartIntelligentEdit.OnEditText(pair.Key.Root.transform);
                                        }
                                    }
                                    else
                                        input = Text3DInputUtility.Instance.ShowInput<FlyingText3DInput>(pair.Key);
                                }
                            }
                            else if (!input.IsFocus)
                            {
                                // An existing input that has lost focus is re-enabled so the text
                                // and selection set below take effect in it.
                                input.enabled = true;
                            }
                            var recordInfo = pair.Value;
                            // Cloning again means the stored record is never handed to the input
                            // or the item, so repeated undo and redo keep starting from the same
                            // snapshot.
                            var info = (TextInfo)recordInfo.textInfo.Clone();
                            input.SetTextObjectInfo(info, false);
                            pair.Key.SetTextInfo(info);
                            input.RefreshTextString();
                            // The caret is restored after RefreshTextString, so the refresh does
                            // not replace the recorded selection.
                            input.selectionFocusPosition = pair.Value.selectFocus;
                            input.selectionAnchorPosition = pair.Value.selectAnchor;
                        }
                        else
                        {
                            // When the snapshot was not taken while typing, a focused input is
                            // deactivated first, so the editor does not keep showing text that the
                            // snapshot replaces.
                            var input = pair.Key.Root?.GetComponent<FlyingText3DInput>();
                            if (input != null && input.IsFocus)
                            {
                                input.DeactivateInputField();
                            }
                            var recordInfo = pair.Value;
                            pair.Key.SetTextInfo((TextInfo)recordInfo.textInfo.Clone());
                        }
                    }
                    // Runs for every record, even one with a null key, to put back the form cell
                    // selection that was saved with it.
                    UpdateItemFromSelectedCellData(pair);
                }
                // TextSelection comes from the dependency container; the two groups built above
                // are refreshed separately so only the first one gets border auto-adjust.
                var textSelection = Autofac.DependencyInjection.Container.Resolve<TextSelection>();
                textSelection.UpdateItemTextConainterAndAutoAdjustBorder(itemTexts);
                textSelection.UpdateItemTextConainter(itemTextsNotAutoAdjust);
                // Form masks are repainted last, after UpdateItemFromSelectedCellData has put the
                // recorded selections back.
                for (int i = 0; i < _items.Count; ++i)
                {
                    var pair = _items.ElementAt(i);
                    if (pair.Key is ItemFormComp)
                    {
                        UpateFromCellSelectBehaviour(pair.Key as ItemFormComp);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the form item whose text list contains this record's ItemText and assigns the
        /// recorded selection to its drag component. Each form stops at its first match, and
        /// non-form items are ignored.
        /// </summary>
        private void UpdateItemFromSelectedCellData(KeyValuePair<ItemText, RecordInfo> item)
        {
            for (int j = 0; j < _items.Count; ++j)
            {
                var pair = _items.ElementAt(j);
                if (pair.Key is ItemFormComp)
                {
                    var itemTexts = pair.Value;
                    for (int n = 0; n < itemTexts.Count; ++n)
                    {
                        if (itemTexts[n] == item.Key)
                        {
                            var itemForm = pair.Key as ItemFormComp;
                            if (itemForm.FormItemDrag != null)
                                itemForm.FormItemDrag.SelectedCellData = item.Value.selectedCellData;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the start snapshot is scanned. A key whose Root is null is replaced in both the
        /// start and end snapshots by the object FindLossItemText(pair) returns, and the record
        /// stays unchanged.
        /// </summary>
        private void FindLossItemText()
        {
            for (int i = 0; i < _startRecordItemInfos.Count; ++i)
            {
                var pair = _startRecordItemInfos.ElementAt(i);
                if (pair.Key != null)
                {
                    if (pair.Key.Root == null)
                    {
                        var itemText = FindLossItemText(pair);
                        if (itemText != null)
                        {
                            // The record is removed and added again under the replacement key,
                            // because a dictionary key cannot be changed in place.
                            var recordInfo = _startRecordItemInfos[pair.Key];
                            _startRecordItemInfos.Remove(pair.Key);
                            _startRecordItemInfos.Add(itemText, recordInfo);

                            recordInfo = _endRecordItemInfos[pair.Key];
                            _endRecordItemInfos.Remove(pair.Key);
                            _endRecordItemInfos.Add(itemText, recordInfo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks for a live replacement for a text object that has lost its Root. It returns the
        /// first one found or null, and for form cells it also replaces the object inside the
        /// recorded map.
        /// </summary>
        private ItemText FindLossItemText(KeyValuePair<ItemText, RecordInfo> item)
        {
            for (int j = 0; j < _items.Count; ++j)
            {
                var pair = _items.ElementAt(j);
                if (pair.Key is ItemFormComp)
                {
                    ItemText targetText = null;
                    var itemTexts = pair.Value;
                    for (int n = 0; n < itemTexts.Count; ++n)
                    {
                        if (itemTexts[n] == item.Key)
                        {
                            targetText = item.Key;
                            break;
                        }
                    }
                    if (targetText != null)
                    {
                        var itemForm = pair.Key as ItemFormComp;
                        // ColID and RowId are 1-based. For example, ColID 3 and RowId 2 select
                        // VerticalContentList[2] and then FormItemList[1]; 0 or any value past the
                        // count gives no replacement.
                        if (targetText.ColID > 0 && targetText.ColID <= itemForm.VerticalContentList.Count)
                        {
                            var verticalContent = itemForm.VerticalContentList[targetText.ColID - 1];
                            if (verticalContent != null)
                            {
                                if (targetText.RowId > 0 && targetText.RowId <= verticalContent.FormItemList.Count)
                                {
                                    var item_ = verticalContent.FormItemList[targetText.RowId - 1];
                                    if (item_.itemFormCell.itemText != null)
                                    {
                                        // The new cell text is put at the old object's position in
                                        // a copied list, which is then stored back into the map,
                                        // so the list order stays the same.
                                        var itemTextList = itemTexts.ToList();
                                        var index = itemTextList.IndexOf(item.Key);
                                        if (index >= 0)
                                        {
                                            itemTextList.RemoveAt(index);
                                            itemTextList.Insert(index, item_.itemFormCell.itemText);
                                            _items[pair.Key] = itemTextList;
                                        }
                                        // The cell text is returned even when the old object was
                                        // not found in the list, as long as the cell has a text.
                                        return item_.itemFormCell.itemText;
                                    }
                                }
                            }
                        }
                    }
                }
                else if(pair.Key is ItemChart)
                {
                    var itemChart = pair.Key as ItemChart;
                    var chartIntelligentEdit = itemChart.Root.GetComponentInChildren<ChartIntelligentEdit>();
                    if (chartIntelligentEdit != null)
                    {
                        // Only chart title edits are rebuilt; for any other chart text no
                        // replacement is made.
                        if (item.Value.isEditTitle)
                        {
                            if (itemChart.Root.transform.childCount > 0)
                            {
                                // The title is looked up under the chart root's first child, and
                                // the new ItemText is bound to the first child of the Title node.
                                var titleNode = ChartUtility.GetNode("Title", itemChart.Root.transform.GetChild(0));
                                if (titleNode != null && titleNode.childCount > 0)
                                {
                                    // The text is built from the chart's stored title and attached
                                    // to the existing title model, and then UpdateText(false) is
                                    // called on it.
                                    var itemText = new ItemText(itemChart.ChartInfo.chartTitle.title);
                                    var childTransModel = titleNode.GetChild(0);
                                    itemText.TransModel = childTransModel;
                                    itemText.Root = childTransModel.gameObject;
                                    itemText.UpdateText(false);
                                    return itemText;
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Lights the mask of each form cell inside the current selection and clears all others. It
        /// reads the drag component's selection, or a new default one when there is none.
        /// </summary>
        private void UpateFromCellSelectBehaviour(ItemFormComp itemForm)
        {
            FormItemDrag.SelectedItemCellData selectedCellData = itemForm.FormItemDrag == null ? new FormItemDrag.SelectedItemCellData() : itemForm.FormItemDrag.SelectedCellData;
            // Swaps start and end by addition and subtraction so that start is not greater than
            // end. For example, start 5 and end 2 give start 7, then end 7-5... no: end = 7-2 = 5,
            // then start = 7-5 = 2.
            if (selectedCellData.startRow > selectedCellData.endRow)
            {
                selectedCellData.startRow += selectedCellData.endRow;
                selectedCellData.endRow = selectedCellData.startRow - selectedCellData.endRow;
                selectedCellData.startRow = selectedCellData.startRow - selectedCellData.endRow;
            }

            if (selectedCellData.startCol > selectedCellData.endCol)
            {
                selectedCellData.startCol += selectedCellData.endCol;
                selectedCellData.endCol = selectedCellData.startCol - selectedCellData.endCol;
                selectedCellData.startCol = selectedCellData.startCol - selectedCellData.endCol;
            }

            // A selection covering a single cell counts as no range, so every mask is cleared in
            // that case.
            bool equalSelect = (selectedCellData.startCol == selectedCellData.endCol) && (selectedCellData.startRow == selectedCellData.endRow);

            for (int j = 0; j < itemForm.VerticalContentList.Count; ++j)
            {
                var formItems = itemForm.VerticalContentList[j].FormItemList;
                for (int n = 0; n < formItems.Count; ++n)
                {
                    // Column j+1 and row n+1 are the 1-based cell coordinates compared against the
                    // selection; for example, with columns 2 to 3 and rows 1 to 2, the cell at j=1
                    // and n=0 gets alpha 1.
                    if (!equalSelect && j + 1 >= selectedCellData.startCol && j + 1 <= selectedCellData.endCol && n + 1 >= selectedCellData.startRow && n + 1 <= selectedCellData.endRow)
                    {
                        formItems[n].ItemMaskAlpha.alpha = 1;
                    }
                    else
                    {
                        formItems[n].ItemMaskAlpha.alpha = 0f;
                    }
                }
            }
        }

        /// <summary>
        /// One snapshot entry per text object. inputType and the selection positions are only set
        /// when the text was being typed into.
        /// </summary>
        struct RecordInfo
        {
            public TextInfo textInfo;
            public bool inputing;
            public Type inputType;
            public int selectAnchor;
            public int selectFocus;
            public FormItemDrag.SelectedItemCellData selectedCellData;
            public bool isEditTitle;
            /// <summary>
            /// -1 unless the chart's ChartIntelligentEdit was holding a text when the snapshot was
            /// taken.
            /// </summary>
            public int legendIndex;
        }

        /// <summary>
        /// Maps each edited item to its text objects. It is shared by both snapshots and by the
        /// restore and re-key steps.
        /// </summary>
        Dictionary<BaseInstance, List<ItemText>> _items = null;
        /// <summary>
        /// Snapshots filled by Record from StartRecord and EndRecord; FindLossItemText may re-key
        /// entries in both.
        /// </summary>
        Dictionary<ItemText, RecordInfo> _startRecordItemInfos = null;
        Dictionary<ItemText, RecordInfo> _endRecordItemInfos = null;

        /// <summary>
        /// Backing field for CanGetRedoEditItem.
        /// </summary>
        bool _canGetRedoEditItem = true;
    }
}
