/*
 * Makes keyboard navigation, clipboard, delete and style clearing work on the selected cells of
 * one selected table, on top of the plain text handling of the base class. Arrow keys either move
 * a one-cell selection box, wrapping at row and column edges, or, with Shift, move the selection's
 * end corner. When the box covers one cell, that cell's text input is shown. Copy and cut turn a
 * multi-cell selection into a standalone table built by CreateItemDataForm, and paste writes a
 * copied table or text back into the selected cells. Cell edits are wrapped in start/end undo
 * records, followed by recomputing text heights and repositioning the table with its upper-left
 * corner fixed. A caret listener, registered in OnEnable, stamps the frame number so that MoveCell
 * ignores arrow moves in a frame where the text caret already moved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Autofac;
using EltaTix;
using SylaTec;
using PriviZo;
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.Form;
using PriviZo.Form.Drag;
using PriviZo.InputEvent;

namespace EltaTix
{
/// <summary>
/// 表格模型可操作的行为集合
/// </summary>
internal class FocusItemForm : FocusItemText
{
    /// <summary>
    /// Unity frame number of the most recent caret position change in the 3D text input. It is
    /// written only by OnInputTextCaretPositonChange and read by MoveCell, which ignores arrow
    /// moves while Time.frameCount still equals this value.
    /// </summary>
    int _inputCaretChangeFrameCount = 0;


    /// <summary>
    /// Paired with OnDisable, which removes the same handler, so the caret listener is attached
    /// only while this component is enabled.
    /// </summary>
    void OnEnable()
    {
        Text3DInputUtility.Instance.AddCaretPositionChangeListener(OnInputTextCaretPositonChange);
    }

    void OnDisable()
    {
        Text3DInputUtility.Instance.RemoveCaretPositionChangeListener(OnInputTextCaretPositonChange);
    }

    /// <summary>
    /// 选中单元格移动背景框
    /// </summary>
    protected override void OnKeyboardEventListener(KeyboardManager.ResonseInfo eventinfo)
    {
        // The base handler runs first on every event, so the table navigation below is layered on
        // top of the inherited text key handling.
        base.OnKeyboardEventListener(eventinfo);
        if (null == eventinfo)
        {
            return;
        }
        // Two-key chords are a modifier plus an arrow. Shift is handled on key-down only. Ctrl
        // steps one column on both key-down and held-key repeat (isKeyPress).
        if (eventinfo.keys.Count == 2)
        {
            if (eventinfo.isKeyDown)
            {
                // Shift+arrow changes only the end corner of the cell selection, while the start
                // corner stays as the anchor. The isKeyPress branch below has no Shift case.
                if (HasShift(eventinfo))
                {
                    if (eventinfo.keys.Contains(KeyCode.UpArrow))
                    {
                        ExpansionSelectCell(0, - 1);
                    }
                    else if (eventinfo.keys.Contains(KeyCode.DownArrow))
                    {
                        ExpansionSelectCell(0,  1);
                    }
                    else if(eventinfo.keys.Contains(KeyCode.LeftArrow))
                    {
                        ExpansionSelectCell(  - 1, 0);
                    }
                    else if(eventinfo.keys.Contains(KeyCode.RightArrow))
                    {
                        ExpansionSelectCell(1, 0);
                    }
                }
                else if (HasCtrl(eventinfo))
                {
                    // With Ctrl, Up behaves like Left and Down behaves like Right, so Ctrl+arrow
                    // never moves vertically.
                    if(eventinfo.keys.Contains(KeyCode.UpArrow) || eventinfo.keys.Contains(KeyCode.LeftArrow))
                    {
                        MoveCell( - 1, 0);
                    }
                    else if(eventinfo.keys.Contains(KeyCode.DownArrow) || eventinfo.keys.Contains(KeyCode.RightArrow))
                    {
                        MoveCell(1, 0);
                    }
                }
            }
            else if (eventinfo.isKeyPress)
            {
                // This repeats the Ctrl mapping for held keys, so holding Ctrl+arrow keeps
                // stepping across columns.
                if (HasCtrl(eventinfo))
                {
                    if (eventinfo.keys.Contains(KeyCode.UpArrow) || eventinfo.keys.Contains(KeyCode.LeftArrow))
                    {
                        MoveCell(- 1, 0);
                    }
                    else if (eventinfo.keys.Contains(KeyCode.DownArrow) || eventinfo.keys.Contains(KeyCode.RightArrow))
                    {
                        MoveCell(1, 0);
                    }
                }
            }
        }
        else if (eventinfo.keys.Count == 1)
        {
            // A lone arrow moves the box one cell on both the first press and repeats. Up and Down
            // change the row, and Left and Right change the column.
            if (eventinfo.isKeyDown || eventinfo.isKeyPress)
            {
                if(eventinfo.keys.Contains(KeyCode.UpArrow))
                {
                    MoveCell(0, - 1);
                }
                else if(eventinfo.keys.Contains(KeyCode.DownArrow))
                {
                    MoveCell(0, 1);
                }
                else if(eventinfo.keys.Contains(KeyCode.LeftArrow))
                {
                    MoveCell(- 1, 0);
                }
                else if(eventinfo.keys.Contains(KeyCode.RightArrow))
                {
                    MoveCell(1, 0);
                }
            }
        }
    }

    /// <summary>
    /// While the 3D input has focus, only the edited text is copied. Otherwise, a single selected
    /// table with selected cells copies either that one cell's text object or, for several cells, a
    /// new table built from the selection. Every other case falls back to the default CopyItems.
    /// </summary>
    public override void OnCopy()
    {
        if (Text3DInputUtility.Instance.isFocus)
        {
            CopyEditText();
        }
        else
        {
            // The current selection is resolved from the container on every call, so it reflects
            // the selection at the moment of the command.
            List<BaseInstance> selectItems = Autofac.DependencyInjection.Container.Resolve<SylaTec.ItemSelection>().GetSelectedItems();
            if (null != selectItems)
            {
                if (selectItems.Count == 1)
                {
                    // The `as` cast yields null for items that are not tables, which sends them
                    // down the ordinary object copy path.
                    ItemFormComp itemformcomp = selectItems[0] as ItemFormComp;
                    if (null == itemformcomp)
                    {
                        ClipboardCopy.Instance.CopyItems();
                    }
                    else
                    {
                        // With no selected cells, the table is copied like any other object.
                        List<FormItem> formItemList = itemformcomp.GetSelectedFormItemList();
                        if (null == formItemList || formItemList.Count == 0)
                        {
                            ClipboardCopy.Instance.CopyItems();
                        }
                        else
                        {
                            if(formItemList.Count == 1)
                            {
                                // One cell copies only its text object, not a one-cell table.
                                ClipboardCopy.Instance.CopyItems(new List<BaseInstance> { formItemList[0].itemFormCell.itemText });
                            }
                            else if(formItemList.Count > 1)
                            {
                                // Several cells become a detached ItemDataForm holding the
                                // selected block, grown to include the cells CreateItemDataForm
                                // pulls in. It is wrapped in a new ItemFormComp because CopyItems
                                // takes BaseInstance objects. If CreateItemDataForm returns null,
                                // nothing is copied.
                                ItemDataForm itemDataForm = CreateItemDataForm(itemformcomp);
                                if(null != itemDataForm)
                                {
                                    ItemFormComp itemFormComp = new ItemFormComp(itemDataForm);
                                    ClipboardCopy.Instance.CopyItems(new List<BaseInstance> { itemFormComp });
                                }
                            }
                        }
                    }
                }
                else
                {
                    ClipboardCopy.Instance.CopyItems();
                }
            }
        }
    }

    /// <summary>
    /// Branches the same way as OnCopy. For table cells, however, it copies and then empties them
    /// itself inside one undo record instead of calling CutItems, so the table object stays and
    /// only the cell contents go.
    /// </summary>
    public override void OnCut()
    {
        if (Text3DInputUtility.Instance.isFocus)
        {
            // While editing, cut is a copy followed by a delete of the input's selection, in that
            // order so the text is captured before it is removed.
            CopyEditText();
            Text3DInputUtility.Instance.input.DeleteAndSendValueChange();
        }
        else
        {
            List<BaseInstance> selectItems = Autofac.DependencyInjection.Container.Resolve<SylaTec.ItemSelection>().GetSelectedItems();
            if (null != selectItems)
            {
                if (selectItems.Count == 1)
                {
                    ItemFormComp itemformcomp = selectItems[0] as ItemFormComp;
                    if (null == itemformcomp)
                    {
                        ClipboardCopy.Instance.CutItems();
                    }
                    else
                    {
                        List<FormItem> formItemList = itemformcomp.GetSelectedFormItemList();
                        if (null == formItemList || formItemList.Count == 0)
                        {
                            ClipboardCopy.Instance.CutItems();
                        }
                        else
                        {
                            // The undo record is opened before any cell is cleared and closed
                            // after the layout calls, so one record spans the whole cut.
                            var undoRedoRecord = FormOperation.StartRecord(new List<ItemFormComp>() { itemformcomp });
                            // Unlike OnCopy, any count above one takes the table-building branch
                            // here.
                            if(formItemList.Count == 1)
                            {
                                ClipboardCopy.Instance.CopyItems(new List<BaseInstance> { formItemList[0].itemFormCell.itemText });
                            }
                            else
                            {
                                ItemDataForm itemDataForm = CreateItemDataForm(itemformcomp);
                                if(null != itemDataForm)
                                {
                                    ItemFormComp itemFormComp = new ItemFormComp(itemDataForm);
                                    ClipboardCopy.Instance.CopyItems(new List<BaseInstance> { itemFormComp });
                                }
                            }
                            // Clearing happens after the copy so the clipboard already holds the
                            // contents. The text heights and table position are then recomputed
                            // because the cell contents changed.
                            formItemList.ForEach(x => x.ClearItemFormCellData());
                            FormDisplayManager.Instance.RefCellTextHeight(itemformcomp);
                            FormDisplayManager.Instance.ReCalcFormPosition(itemformcomp, FormDisplayManager.eFixedFormCorner.eFixedUpperLeft, false, false);
                            FormOperation.EndRecord(undoRedoRecord);
                        }
                    }
                }
                else
                {
                    ClipboardCopy.Instance.CutItems();
                }
            }
        }
    }

    /// <summary>
    /// Dispatches on a single clipboard entry. Plain or rich text, or more than one selected
    /// object, goes through the base paste and then marks the selected cells' IsSet flags. A copied
    /// text item goes into the focused input or replaces every selected cell's text. A copied table
    /// is written cell by cell from the selection's top-left cell, growing the target table when
    /// needed. Clipboards with zero or several entries, and any other content type, use the base
    /// paste.
    /// </summary>
    public override void OnPaste()
    {
        var pasteContent = PriviZo.Clipboard.ClipboardManager.Instance.GetClipboardContent();
        var selectItems = Autofac.DependencyInjection.Container.Resolve<SylaTec.ItemSelection>().GetSelectedItems();
        if (null != selectItems && null!=pasteContent && pasteContent.Count == 1)
        {
            // Text content, and any paste while more than one object is selected, is left to the
            // inherited paste rather than handled per cell here.
            if (selectItems.Count > 1 || pasteContent[0] is PriviZo.Clipboard.ClipboardTextData || pasteContent[0] is ClipboardPasteTextRichData)
            {
                //粘贴文本文件，转成富文本
                base.OnPaste();
                // After the base paste, all three IsSet flags are turned on for every selected
                // cell of every selected table. This is the opposite of the ItemDataText branch
                // below, which clears them.
                SetSelectFormCellRichChange();
            }
            else if(pasteContent[0] is ItemDataText)
            {
                if (Text3DInputUtility.Instance.isFocus)
                {
                    // The undo record is taken from the texts being edited before Append changes
                    // them.
                    var undoRedoRecord = OnStartRecord(DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText());
                    ItemDataText sourceItem = pasteContent[0] as ItemDataText;
                    // The source paragraphs go through CloneListParagraph before their characters
                    // are taken. The range 0 to int.MaxValue is an open-ended request starting at
                    // the first character.
                    List<Paragraph> sourceParagraphInfo = ParagraphHelper.CloneListParagraph(sourceItem.ParagraphInfo);

                    Text3DInputUtility.Instance.input.Append(ParagraphHelper.GetRangeCharInfos(sourceParagraphInfo,0,int.MaxValue));
                    OnEndRecord(undoRedoRecord);
                }
                else
                {
                    // Without input focus, the text item replaces each selected cell's paragraphs.
                    // The three IsSet flags are cleared first for each of those cells.
                    ItemFormComp oldItemForm = selectItems[0] as ItemFormComp;
                    if (null != oldItemForm)
                    {
                        List<FormItem> items = oldItemForm.GetSelectedFormItemList();

                        if (null != items && items.Count > 0)
                        {
                            var undoRedoRecord = OnStartRecord(DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText());
                            ItemDataText sourceItem = pasteContent[0] as ItemDataText;
                            for (int i = 0; i < items.Count; ++i)
                            {
                                // Each cell gets its own CloneListParagraph call rather than one
                                // shared result.
                                CellData cellData = items[i].cellData;
                                cellData.IsSetTextBoldFormat = false;
                                cellData.IsSetTextItalicFormat = false;
                                cellData.IsSetTextColor = false;
                                cellData.CellFillStr.Text.ParagraphInfo = ParagraphHelper.CloneListParagraph(sourceItem.ParagraphInfo);
                            }
                            // Layout order after changing cell text: recompute text heights,
                            // reposition with the upper-left corner fixed, then redraw the
                            // selection box. The undo record is closed last.
                            FormDisplayManager.Instance.RefCellTextHeight(oldItemForm);
                            FormDisplayManager.Instance.ReCalcFormPosition(oldItemForm, FormDisplayManager.eFixedFormCorner.eFixedUpperLeft, false, false);
                            FormDisplayManager.Instance.ShowFormSelectBehaviour(oldItemForm);
                            OnEndRecord(undoRedoRecord);
                        }
                    }
                    
                }
            }
            else if (pasteContent[0] is ItemDataForm)
            {
                // When the first selected item is not a table, this branch does nothing at all.
                ItemFormComp itemFormComp = selectItems[0] as ItemFormComp;
                if (null != itemFormComp)
                {
                    FormItemDrag.SelectedItemCellData selectedItemCellData = itemFormComp.FormItemDrag.SelectedCellData;
                    // Without a cell selection, the table is pasted as an object by the base
                    // class.
                    if (selectedItemCellData.isSelected)
                    {
                        ItemDataForm itemDataForm = pasteContent[0] as ItemDataForm;

                        //计算选择区域的所需行列，计算出选择区域的行列：（最小行，最小列）
                        int startCol = (selectedItemCellData.startCol >= selectedItemCellData.endCol ? selectedItemCellData.endCol : (selectedItemCellData.startCol));
                        int endCol = (startCol == selectedItemCellData.endCol ? selectedItemCellData.startCol : selectedItemCellData.endCol);
                        int startRow = (selectedItemCellData.startRow >= selectedItemCellData.endRow ? selectedItemCellData.endRow : (selectedItemCellData.startRow));
                        int endRow = (startRow == selectedItemCellData.endRow ? selectedItemCellData.startRow : (selectedItemCellData.endRow));
                        //如果剩余的行列不够插入新的粘贴行列，则插入
                        FormOperation formOperation = new FormOperation();
                        // The input field is deactivated before rows or columns are inserted.
                        formOperation.DeactivateInputField();
                        // Grows the table when the pasted block would run past the last row,
                        // counting from endRow. Example: a one-cell selection at row 4 of a 5-row
                        // table and a 3-row clipboard give 5 < 3 + 3. So 3 + 4 - 5 - 1 = 1 row is
                        // inserted under row 4, and rows 4 to 6 exist for the paste.
                        if (itemFormComp.FormRowCount < (itemDataForm.FormRowCount + (endRow - 1)))
                        {
                            formOperation.InsertMoreRow(itemFormComp, endRow + 1, itemDataForm.FormRowCount + endRow - itemFormComp.FormRowCount - 1, endRow, FormInsertDirection.UnderSide, false);
                        }
                        // Same arithmetic for columns. A 2-column clipboard at column 5 of a
                        // 5-column table inserts 2 + 5 - 5 - 1 = 1 column on the right. New
                        // columns take the width of column endCol, which is index endCol - 1 in
                        // the 0-based width list.
                        if (itemFormComp.FormColumnCount < (itemDataForm.FormColumnCount + (endCol - 1)))
                        {
                            formOperation.InsertMoreCol(itemFormComp, endCol + 1, itemFormComp.itemDataForm.ColumnWidthList[endCol - 1], itemDataForm.FormColumnCount + endCol - itemFormComp.FormColumnCount - 1, endCol, FormInsertDirection.Right, false);
                        }
                        //设置选择区域
                        endCol = startCol + itemDataForm.FormColumnCount - 1;
                        endRow = startRow + itemDataForm.FormRowCount - 1;
                        FormItemDrag.SelectedItemCellData sd = new FormItemDrag.SelectedItemCellData()
                        {
                            isRightBtnDown = false,
                            isSelected = true,
                            startCol = startCol,
                            startRow = startRow,
                            endCol = endCol,
                            endRow = endRow
                        };
                        itemFormComp.FormItemDrag.SelectedCellData = sd;
                        // The undo record is opened after the insertions and the selection reset,
                        // just before the cell loop.
                        var undoRedoRecord = OnStartRecord(DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText());
                        // i walks target columns (0-based) while icount walks clipboard columns
                        // from 0, and j and jcount do the same for rows. VerticalContentDataList
                        // is indexed by column and each FormCellDataList by row.
                        for (int i = (startCol - 1), icount = 0; i < endCol; ++i, ++icount)
                        {
                            for (int j = (startRow - 1), jcount = 0; j < endRow; ++j, ++jcount)
                            {
                                CellData selfCellData = itemFormComp.VerticalContentDataList[i].FormCellDataList[j];
                                CellData copyCellData = itemDataForm.VerticalContentDataList[icount].FormCellDataList[jcount];
                                // Styling below is applied to the result of Clone, not to the
                                // clipboard cell's own Text object.
                                ItemDataText cloneCopyCellData = ((BaseData)copyCellData.CellFillStr.Text).Clone() as ItemDataText;

                                // 取复制来的 cuCellData 的吧，有可能3D窗口是修改2D行列数据更新上来的格子内容，而格子没更新样式，可能没加粗，斜体，颜色等
                                // 格子是优先按CellData的属性显示的。需要根据格子自己的样式属性去刷一遍
                                if (j == 0)
                                {
                                    // This block runs when j == 0, meaning the first row of the
                                    // target table, whatever clipboard row lands there. For flags
                                    // that are not set, bold and colour come from the clipboard
                                    // table's title-row style.
                                    if (!copyCellData.IsSetTextBoldFormat)
                                    {
                                        SelectionRichEffect.SetSelectionRichEffect(cloneCopyCellData.ParagraphInfo, RichTextTagType.Bold, itemDataForm.Style.TitleRowTextIsBold.ToString(), 0, cloneCopyCellData.Text.Length);
                                    }
                                    if (!copyCellData.IsSetTextItalicFormat)
                                    {
                                        // Italic is forced to "false" whenever the clipboard cell
                                        // has no explicit italic flag, in both the title and the
                                        // other rows.
                                        SelectionRichEffect.SetSelectionRichEffect(cloneCopyCellData.ParagraphInfo, RichTextTagType.Italic, "false", 0, cloneCopyCellData.Text.Length);
                                    }
                                    if (!copyCellData.IsSetTextColor)
                                    {
                                        SelectionRichEffect.SetSelectionRichEffect(cloneCopyCellData.ParagraphInfo, RichTextTagType.Color, SylaTec.ColorTool.EncodeColor(itemDataForm.Style.TitleRowTextColor), 0, cloneCopyCellData.Text.Length);
                                    }
                                }
                                else
                                {
                                    // Rows below the first use the OtherRow style values for bold
                                    // and colour.
                                    if (!copyCellData.IsSetTextBoldFormat)
                                    {
                                        SelectionRichEffect.SetSelectionRichEffect(cloneCopyCellData.ParagraphInfo, RichTextTagType.Bold, itemDataForm.Style.OtherRowTextIsBold.ToString(), 0, cloneCopyCellData.Text.Length);
                                    }
                                    if (!copyCellData.IsSetTextItalicFormat)
                                    {
                                        SelectionRichEffect.SetSelectionRichEffect(cloneCopyCellData.ParagraphInfo, RichTextTagType.Italic, "false", 0, cloneCopyCellData.Text.Length);
                                    }
                                    if (!copyCellData.IsSetTextColor)
                                    {
                                        SelectionRichEffect.SetSelectionRichEffect(cloneCopyCellData.ParagraphInfo, RichTextTagType.Color, SylaTec.ColorTool.EncodeColor(itemDataForm.Style.OtherRowTextColor), 0, cloneCopyCellData.Text.Length);
                                    }
                                }
                                // The target cell takes over the clipboard cell's IsSet flags. Its
                                // text is replaced from TextInfo.ParseTextInfo of the restyled
                                // clone.
                                selfCellData.IsSetTextBoldFormat = copyCellData.IsSetTextBoldFormat;
                                selfCellData.IsSetTextItalicFormat = copyCellData.IsSetTextItalicFormat;
                                selfCellData.IsSetTextColor = copyCellData.IsSetTextColor;
                                selfCellData.CellFillStr.Text.CopyFrom(TextInfo.ParseTextInfo(cloneCopyCellData));//第一次创建，填充文本显示
                            }
                        }

                        // Same layout sequence as the text paste: heights, upper-left-fixed
                        // repositioning, selection redraw, then the undo record is closed.
                        FormDisplayManager.Instance.RefCellTextHeight(itemFormComp);
                        FormDisplayManager.Instance.ReCalcFormPosition(itemFormComp, FormDisplayManager.eFixedFormCorner.eFixedUpperLeft, false, false);
                        FormDisplayManager.Instance.ShowFormSelectBehaviour(itemFormComp);
                        OnEndRecord(undoRedoRecord);
                    }
                    else
                    {
                        // A table on the clipboard with no cell selection in the target is pasted
                        // as a whole object.
                        base.OnPaste();
                    }
                }
            }
            else
            {
                base.OnPaste();
            }
        }
        else
        {
            base.OnPaste();
        }
    }

    /// <summary>
    /// Acts only when the 3D text input is not focused. With focus, neither this code nor the base
    /// deletion runs. When exactly one object is being edited and it has a cell selection, its
    /// collected texts are emptied in place under an undo record. Otherwise the base deletion runs.
    /// </summary>
    protected override void OnDelete()
    {
        if (!Text3DInputUtility.Instance.isFocus)
        {
            bool isProceeded = false;

            //处理单表格内对象内容的删除
            var savedRes = DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText(); 
            // savedRes maps each edited object to its list of text items. Only a single-entry
            // result is treated as cell content deletion.
            if (savedRes.Count == 1)
            {
                var savedItemForm = savedRes.ElementAt(0).Key as ItemFormComp;
                FormItemDrag.SelectedItemCellData sd = savedItemForm.FormItemDrag.SelectedCellData;
                if (sd.isSelected)
                {
                    if (null != savedRes && savedRes.Count > 0)
                    {
                        var undoRedoRecord = OnStartRecord(savedRes);
                        //设置单表格的对象选中文本内容删除（先设置到TextSelection，然后会更新编辑的图形）
                        foreach (var itemPair in savedRes)
                        {
                            // Each text loses both its ParagraphInfo and its Text string. Entries
                            // whose list is null are skipped.
                            if (null != itemPair.Value)
                                itemPair.Value.ForEach(x => { 
                                    x.itemDataText.ParagraphInfo.Clear(); x.Text = string.Empty; });
                        }
                        DependencyInjection.Container.Resolve<TextSelection>().UpdateItemTextConainter(savedRes);
                        OnEndRecord(undoRedoRecord);
                        // Setting isProceeded keeps the base deletion from also running on the
                        // same selection.
                        isProceeded = true;
                    }
                }
            }
            if (!isProceeded)
            {
                base.OnDelete();
            }
        }
    }

    /// <summary>
    /// Moves only the end corner of the single selected table's cell selection by the given step
    /// and clamps it to 1..column count and 1..row count, keeping the start corner as the anchor.
    /// Example: start (2,2), end (3,2) in a 3-column table with Shift+Right gives endCol 4, which
    /// is clamped back to 3. When the rectangle collapses to one cell, that cell's text input is
    /// shown.
    /// </summary>
    void ExpansionSelectCell(int addColumn, int addRow)
    {
        List<BaseInstance> selectItems = Autofac.DependencyInjection.Container.Resolve<SylaTec.ItemSelection>().GetSelectedItems();
        if (null != selectItems)
        {
            if (selectItems.Count == 1)
            {
                ItemFormComp itemFormComp = selectItems[0] as ItemFormComp;
                if (null != itemFormComp && null != itemFormComp.FormItemDrag)
                {
                    FormItemDrag.SelectedItemCellData sd = itemFormComp.FormItemDrag.SelectedCellData;
                    sd.endCol += addColumn;
                    sd.endRow += addRow;
                    sd.endCol = UnityEngine.Mathf.Max(1, sd.endCol);
                    sd.endCol = UnityEngine.Mathf.Min(itemFormComp.FormColumnCount, sd.endCol);
                    sd.endRow = UnityEngine.Mathf.Max(1, sd.endRow);
                    sd.endRow = UnityEngine.Mathf.Min(itemFormComp.FormRowCount, sd.endRow);
                    itemFormComp.FormItemDrag.SelectedCellData = sd;
                    FormDisplayManager.Instance.ShowFormSelectBehaviour(itemFormComp);

                    // A one-cell rectangle can result from shrinking the selection back onto its
                    // anchor, for example Shift+Left from end (3,2) to (2,2).
                    if (sd.startCol == sd.endCol && sd.startRow == sd.endRow)
                    {
                        // The bounds checks guard the 1-based to 0-based conversion. Columns index
                        // VerticalContentList, then rows index that column's FormItemList.
                        if (itemFormComp.VerticalContentList.Count >= sd.startCol && sd.startCol > 0)
                        {
                            VerticalContent verticalContent = itemFormComp.VerticalContentList[sd.startCol-1];
                            if (verticalContent.FormItemList.Count >= sd.startRow && sd.startRow > 0)
                            {
                                FormDisplayManager.Instance.ShowTextInput(verticalContent.FormItemList[sd.startRow-1]);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves the single selected table's cell box one step and always collapses it to one cell.
    /// When that one cell is being edited, the step is left to the caret unless the caret already
    /// sits at the edge in that direction. Right and Left wrap across rows, Down and Up wrap across
    /// columns. At the table's outer corners the position is clamped and nothing changes.
    /// </summary>
    void MoveCell(int addColumn, int addRow)
    {
        //如果这一帧执行过修改光标位置的逻辑，则不接受上下左右键移动前景框的逻辑，避免文本选中光标时连续按上下键导致前景框和文本选中同时上或下的bug
        if(_inputCaretChangeFrameCount == Time.frameCount)
        {
            return;
        }
        List<BaseInstance> selectItems = Autofac.DependencyInjection.Container.Resolve<SylaTec.ItemSelection>().GetSelectedItems();
        if (null != selectItems)
        {
            if (selectItems.Count == 1)
            {
                ItemFormComp itemFormComp = selectItems[0] as ItemFormComp;
                if (null != itemFormComp && null != itemFormComp.FormItemDrag)
                {
                    if (itemFormComp.FormItemDrag.SelectedCellData.isSelected)
                    {
                        FormItemDrag.SelectedItemCellData sd = itemFormComp.FormItemDrag.SelectedCellData;

                        //不在编辑区域，直接移动
                        bool isMoving = true;
                        //前景框和文本都是高亮，则需要处理文本输入光标的移动
                        int oldColumn = sd.startCol;
                        int oldRow = sd.startRow;
                        // Caret checks apply only to a one-cell box. A multi-cell box always
                        // moves.
                        if (sd.startCol == sd.endCol && sd.startRow == sd.endRow)
                        {
                            //单个文本框才有文本输入种特迹
                            if (Text3DInputUtility.Instance.isFocus)
                            {
                                var input = Text3DInputUtility.Instance.input;
                                //有文本组的选中，则不移动前景框，该方法只处理文本输入光标的上下左右移动
                                if (input.hasSelection)
                                {
                                    isMoving = false;
                                }
                                else
                                {
                                    //处理文本输入光标前移或后移到边界时，方向键需要同时移动前景框
                                    if (addColumn > 0)
                                    {
                                        // Right moves the box only when the anchor sits after the
                                        // last character, as with text "abc" and anchor 3. Left
                                        // moves it only when the anchor is at 0.
                                        isMoving = input.selectionAnchorPosition == input.text.Length;
                                    }
                                    else if (addColumn < 0)
                                    {
                                        isMoving = input.selectionAnchorPosition == 0;
                                    }
                                    //处理文本输入光标上移或下移到边界时，方向键需要同时移动前景框
                                    if (addRow > 0)
                                    {
                                        isMoving = (input.textInfo.lineInfos.Count == 0 || input.CaretWordInfo.lineIndex == input.textInfo.lineInfos.Count - 1);
                                    }
                                    else if (addRow < 0)
                                    {
                                        isMoving = input.CaretWordInfo.lineIndex == 0;
                                    }
                                }
                            }
                        }
                        if (isMoving)
                        {
                            // Min/max normalisation makes the step start from the right edge of a
                            // multi-cell box. Right and Down start after its far edge, Left and Up
                            // before its near edge. The other axis keeps the top row or left
                            // column.
                            int selectedStartCol = Mathf.Min(sd.startCol, sd.endCol);
                            int selectedEndCol = Mathf.Max(sd.startCol, sd.endCol);
                            int selectedStartRow = Mathf.Min(sd.startRow, sd.endRow);
                            int selectedEndRow = Mathf.Max(sd.startRow, sd.endRow);
                            bool checkFocus = false;
                            int tempSelectedStartCol = selectedStartCol;
                            int tempSelectedStartRow = selectedStartRow;
                            if (addColumn > 0)
                            {
                                // Wraps to the start of the next row. Example in a table of 3
                                // columns by 4 rows: a box at column 3, row 2 with Right gives
                                // column 4 > 3 and row 2 < 4, so it moves to column 1 of row 3. On
                                // row 4 no wrap happens; column 4 is later clamped to 3, and the
                                // box stays put.
                                tempSelectedStartCol = selectedEndCol + addColumn;
                                if (tempSelectedStartCol > itemFormComp.FormColumnCount && tempSelectedStartRow < itemFormComp.FormRowCount)
                                {
                                    tempSelectedStartCol = 1;
                                    ++tempSelectedStartRow;
                                }
                                // checkFocus can only become true for Right and Down steps. It
                                // controls the caret reset after the move.
                                checkFocus = tempSelectedStartRow <= itemFormComp.FormRowCount;
                            }
                            else if (addColumn < 0)
                            {
                                // Left from column 1 wraps to the last column of the previous row,
                                // unless the box is already on row 1.
                                tempSelectedStartCol = selectedStartCol + addColumn;
                                if (tempSelectedStartCol < 1 && tempSelectedStartRow > 1)
                                {
                                    tempSelectedStartCol = itemFormComp.FormColumnCount;
                                    --tempSelectedStartRow;
                                }
                            }
                            if (addRow > 0)
                            {
                                // Down works column-wise. Past the last row it wraps to row 1 of
                                // the next column, unless the box is already in the last column.
                                tempSelectedStartRow = selectedEndRow + addRow;
                                if (tempSelectedStartRow > itemFormComp.FormRowCount && tempSelectedStartCol < itemFormComp.FormColumnCount)
                                {
                                    tempSelectedStartRow = 1;
                                    ++tempSelectedStartCol;
                                }
                                checkFocus = tempSelectedStartCol <= itemFormComp.FormColumnCount;
                            }
                            else if (addRow < 0)
                            {
                                // Up from row 1 wraps to the last row of the previous column,
                                // unless the box is already in column 1.
                                tempSelectedStartRow = selectedStartRow + addRow;
                                if (tempSelectedStartRow < 1 && tempSelectedStartCol > 1)
                                {
                                    tempSelectedStartRow = itemFormComp.FormRowCount;
                                    --tempSelectedStartCol;
                                }
                            }
                            // Final clamp into 1..count on both axes. Start and end are then set
                            // equal, so the box collapses to a single cell.
                            tempSelectedStartCol = UnityEngine.Mathf.Max(1, tempSelectedStartCol);
                            tempSelectedStartCol = UnityEngine.Mathf.Min(itemFormComp.FormColumnCount, tempSelectedStartCol);
                            sd.endCol = sd.startCol = tempSelectedStartCol;
                            tempSelectedStartRow = UnityEngine.Mathf.Max(1, tempSelectedStartRow);
                            tempSelectedStartRow = UnityEngine.Mathf.Min(itemFormComp.FormRowCount, tempSelectedStartRow);
                            sd.endRow = sd.startRow = tempSelectedStartRow;
                            itemFormComp.FormItemDrag.SelectedCellData = sd;
                            // oldColumn and oldRow hold the unnormalised start corner, so the
                            // redraw and text input happen only if that corner changed. A clamped
                            // move at the edge does nothing visible.
                            if (oldColumn != sd.startCol || oldRow != sd.startRow)
                            {
                                FormDisplayManager.Instance.ShowFormSelectBehaviour(itemFormComp);
                                if (sd.startCol == sd.endCol && sd.startRow == sd.endRow)
                                {
                                    if (itemFormComp.VerticalContentList.Count >= sd.startCol && sd.startCol > 0)
                                    {
                                        VerticalContent verticalContent = itemFormComp.VerticalContentList[sd.startCol - 1];
                                        if (verticalContent.FormItemList.Count >= sd.startRow && sd.startRow > 0)
                                        {
                                            FormDisplayManager.Instance.ShowTextInput(verticalContent.FormItemList[sd.startRow - 1]);
                                            // Only after a Right or Down move into a focused cell
                                            // is the input string refreshed and the caret sent to
                                            // the start of the text.
                                            if(checkFocus && Text3DInputUtility.Instance.isFocus)
                                            {
                                                //解决最后一列输入文本后，抬头行增广文本导致入射光标位置变化问题
                                                Text3DInputUtility.Instance.input.RefreshTextString();
                                                Text3DInputUtility.Instance.input.MoveTextStart(false);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Turns on the bold, italic and colour IsSet flags for every selected cell of every selected
    /// table. Non-table items and tables without selected cells are skipped. OnPaste calls this
    /// after the base text paste.
    /// </summary>
    private void SetSelectFormCellRichChange()
    {
        List<BaseInstance> selectItems = Autofac.DependencyInjection.Container.Resolve<SylaTec.ItemSelection>().GetSelectedItems();
        if (null != selectItems)
        {
            for (int i = 0; i < selectItems.Count; ++i)
            {
                ItemFormComp itemFormComp = selectItems[i] as ItemFormComp;
                if (null != itemFormComp)
                {
                    List<FormItem> items = itemFormComp.GetSelectedFormItemList();

                    if (null != items && items.Count > 0)
                    {
                        for (int j = 0; j < items.Count; ++j)
                        {
                            items[j].cellData.IsSetTextBoldFormat = true;
                            items[j].cellData.IsSetTextItalicFormat = true;
                            items[j].cellData.IsSetTextColor = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resets text styling inside one undo record, opened before any change and closed with
    /// RichTextTagType.None. While an input has focus, only the selected character range of focused
    /// inputs is reset; otherwise whole texts are reset. Table cells return to the table style's
    /// title-row or other-row values, with row 1 as the title row. Other texts use
    /// ResetAllRichEffect. onClearTextStyle is invoked at the end.
    /// </summary>
    protected override void ClearStyle()
    {
        var savedRes = DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText();
        var undoRedoRecord = OnStartRecord(savedRes);

        //被文本输入组件编辑
        if (Text3DInputUtility.Instance.isFocus)
        {
            for (int i = 0; i < savedRes.Count; i++)
            {
                var currkv = savedRes.ElementAt(i);
                if (currkv.Key is ItemFormComp)
                {
                    var itemForm = currkv.Key as ItemFormComp;
                    //以格子为单位处理，因为每个格子需要特殊处理
                    List<FormItem> items = itemForm.GetSelectedFormItemList();
                    if (null != items && items.Count > 0)
                    {
                        foreach (var fi in items)
                        {
                            bool isSelectTitle = fi.RowId == 1;

                            // Several cells may be selected, but only cells whose own
                            // FlyingText3DInput reports focus are changed. The range runs from the
                            // selection anchor to the focus position.
                            FlyingText3DInput flyingText3DInput = fi.itemFormCell.itemText.Root?.GetComponent<FlyingText3DInput>();
                            if (flyingText3DInput != null && flyingText3DInput.IsFocus)
                            {
                                var input = flyingText3DInput;

                                ResetFormTextRichEffect(ParagraphHelper.GetRangeCharInfos(input.ParagraphInfo, input.selectionAnchorPosition, input.selectionFocusPosition), isSelectTitle, itemForm.Style);
                            }
                        }
                    }
                }
                else
                {
                    var itemTexts = currkv.Value;
                    for (int j = 0; j < itemTexts.Count; j++)
                    {
                        var currTextItemText = itemTexts[j];
                        if (currTextItemText == null)
                        {
                            continue;
                        }

                        // Non-table texts get the same focus test. Null entries in the list are
                        // skipped first.
                        FlyingText3DInput flyingText3DInput = currTextItemText.Root?.GetComponent<FlyingText3DInput>();
                        if (flyingText3DInput != null && flyingText3DInput.IsFocus)
                        {
                            var input = flyingText3DInput;

                            ResetAllRichEffect(ParagraphHelper.GetRangeCharInfos(input.ParagraphInfo, input.selectionAnchorPosition, input.selectionFocusPosition));
                        }
                    }
                }
            }
        }

        else
        {
            //单个修改
            foreach (var kv in savedRes)
            {
                if (kv.Key is ItemFormComp)
                {
                    var itemForm = kv.Key as ItemFormComp;
                    //以格子为单位处理，因为每个格子需要特殊处理
                    List<FormItem> items = itemForm.GetSelectedFormItemList();
                    if (null != items && items.Count > 0)
                    {
                        foreach (var fi in items)
                        {
                            var ft = fi.itemFormCell.itemText;

                            // Without focus, every selected cell is reset over its whole text,
                            // with RowId 1 treated as the title row.
                            ResetFormTextRichEffect(ParagraphHelper.GetRangeCharInfos(ft.ParagraphInfo, 0, ft.Text.Length), fi.RowId == 1, itemForm.Style);
                        }
                    }
                }
                else
                {
                    var itemTexts = kv.Value;

                    //多个
                    for (int j = 0; j < itemTexts.Count; j++)
                    {
                        var curritemText = itemTexts[j];
                        if (curritemText == null)
                        {
                            continue;
                        }
                        //以整个文本为对象赋值
                        curritemText.RichInfo.SetDefautValue();
                        ResetAllRichEffect(ParagraphHelper.GetRangeCharInfos(curritemText.ParagraphInfo, 0, curritemText.Text.Length));
                    }
                }
            }
        }

        // The record is closed with the same savedRes that was collected before any change.
        OnEndRecord(RichTextTagType.None, savedRes, undoRedoRecord);
        Text3DUtility.onClearTextStyle?.Invoke();
    }

    /// <summary>
    /// Rewrites every character in the list to the table's default look: rich info reset, the
    /// default font size, and a font chosen by character code. Codes below 256 get "Calibri", and
    /// higher codes get FormSetting.DefaultFont. Bold and fill colour then come from the form
    /// style, using the title-row values when isTitleRow is true. A null list is ignored.
    /// </summary>
    private void ResetFormTextRichEffect(List<CharInfo> charInfos, bool isTitleRow,FormStyle formStyle)
    {
        if(charInfos!=null)
        {
            for (int i = 0; i < charInfos.Count; i++)
            {
                var charInfo = charInfos[i];
                charInfo.ResetRichInfo();
                charInfo.size = FormSetting.DefaultFontSize;
                if(charInfo.charStr < 256)
                {
                    charInfo.fontFamilyName = "Calibri";
                }
                else
                {
                    charInfo.fontFamilyName = FormSetting.DefaultFont;
                }
                if(isTitleRow)
                {
                    charInfo.isBold = formStyle.TitleRowTextIsBold;
                    charInfo.richInfo.textFilling.color = formStyle.TitleRowTextColor;
                }
                else
                {
                    charInfo.isBold = formStyle.OtherRowTextIsBold;
                    charInfo.richInfo.textFilling.color = formStyle.OtherRowTextColor;
                }
            }
        }
    }

    /// <summary>
    /// Builds a standalone ItemDataForm from a table's selected cell rectangle. Returns null when
    /// the table is null or no cells are selected. The rectangle is normalised and then grown by
    /// the FatherRow/FatheCol and ContiansAddRow/ContiansAddColumn values of its cells. Column
    /// widths, row heights, LimitHeightForStr entries, a Style clone and Clone results of the cells
    /// are copied for the grown block.
    /// </summary>
    private ItemDataForm CreateItemDataForm(ItemFormComp oldItemForm)
    {
        if (null != oldItemForm)
        {
            FormItemDrag.SelectedItemCellData sd = oldItemForm.FormItemDrag.SelectedCellData;
            if (sd.isSelected)
            {
                int startCol = (sd.startCol >= sd.endCol ? sd.endCol : (sd.startCol));
                int endCol = (startCol == sd.endCol ? sd.startCol : (sd.endCol));
                int startRow = (sd.startRow >= sd.endRow ? sd.endRow : (sd.startRow));
                int endRow = (startRow == sd.endRow ? sd.startRow : (sd.endRow));

                int topCol = startCol;
                int topRow = startRow;
                int bottomCol = endCol;
                int bottomRow = endRow;
                //选择范围包含了表格
                for (int i = (startCol-1); i < endCol; ++i)
                {
                    for (int j = (startRow-1); j < endRow; ++j)
                    {
                        CellData cellData = oldItemForm.VerticalContentDataList[i].FormCellDataList[j];
                        // A nonzero FatherRow smaller than topRow moves the block's top up to it,
                        // and zero is ignored. FatheCol does the same for the left edge.
                        if(cellData.FatherRow != 0)
                        {
                            if (topRow > cellData.FatherRow)
                            {
                                topRow = cellData.FatherRow;
                            }
                        }
                        if(cellData.FatheCol != 0)
                        {
                            if (topCol > cellData.FatheCol)
                            {
                                topCol = cellData.FatheCol;
                            }
                        }
                        // j and i are 0-based, so j + 1 is the 1-based row. A cell at row 3 (j =
                        // 2) with ContiansAddRow 2 gives 2 + 2 + 1 = 5 and pushes bottomRow to 5
                        // if it was lower. Columns work the same way with i.
                        if (cellData.ContiansAddRow != 0)
                        {
                            if (cellData.ContiansAddRow+j+1 > bottomRow)
                            {
                                bottomRow = cellData.ContiansAddRow + j +1;
                            }
                        }
                        if (cellData.ContiansAddColumn != 0)
                        {
                            if (cellData.ContiansAddColumn+i+1 > bottomCol)
                            {
                                bottomCol = cellData.ContiansAddColumn + i +1;
                            }
                        }
                    }
                }
                // These offsets rebase the cloned cells' FatherRow and FatheCol into the new
                // block's coordinates. For example, topRow 3 gives topRowDiff 2, so a FatherRow of
                // 4 becomes 2.
                int topColDiff = topCol - 1;
                int topRowDiff = topRow - 1;

                ItemDataForm itemDataForm = new ItemDataForm();
                itemDataForm.Style = oldItemForm.itemDataForm.Style.Clone() as FormStyle;

                // Column-major copy: one VerticalContentData per source column, filled with that
                // column's cells for every row in the block.
                for (int i = (topCol - 1); i < bottomCol; ++i)
                {
                    itemDataForm.ColumnWidthList.Add(oldItemForm.itemDataForm.ColumnWidthList[i]);

                    VerticalContentData verticalContentData = new VerticalContentData();
                    itemDataForm.VerticalContentDataList.Add(verticalContentData);
                    for (int j = (topRow-1); j < bottomRow; ++j)
                    {
                        // Row heights and LimitHeightForStr are per row, so they are collected
                        // only on the first column pass rather than once per column.
                        if (i == (topCol - 1))
                        {
                            itemDataForm.RowHeightList.Add(oldItemForm.itemDataForm.RowHeightList[j]);
                            itemDataForm.LimitHeightForStr.Add(oldItemForm.itemDataForm.LimitHeightForStr[j]);
                        }

                        CellData cloneCellData = oldItemForm.itemDataForm.VerticalContentDataList[i].FormCellDataList[j].Clone() as CellData;
                        if (cloneCellData.FatherRow != 0)
                        {
                            cloneCellData.FatherRow -= topRowDiff;
                        }
                        if (cloneCellData.FatheCol != 0)
                        {
                            cloneCellData.FatheCol -= topColDiff;
                        }   
                        verticalContentData.FormCellDataList.Add(cloneCellData);
                    }
                }

                // The counts come from the copied list lengths, so they match the grown block, not
                // the original selection.
                itemDataForm.FormRowCount = itemDataForm.RowHeightList.Count;
                itemDataForm.FormColumnCount = itemDataForm.ColumnWidthList.Count;
                return itemDataForm;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns true when either the left or the right Shift key is part of the chord.
    /// </summary>
    private bool HasShift(KeyboardManager.ResonseInfo eventinfo)
    {
        if(eventinfo.keys.Contains(KeyCode.RightShift) || eventinfo.keys.Contains(KeyCode.LeftShift))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Returns true when either the left or the right Control key is part of the chord.
    /// </summary>
    private bool HasCtrl(KeyboardManager.ResonseInfo eventinfo)
    {
        if(eventinfo.keys.Contains(KeyCode.LeftControl) || eventinfo.keys.Contains(KeyCode.RightControl))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// The position argument is ignored. The handler only stamps the current frame for MoveCell's
    /// same-frame check.
    /// </summary>
    private void OnInputTextCaretPositonChange(int position)
    {
        _inputCaretChangeFrameCount = Time.frameCount;
    }
}
}
