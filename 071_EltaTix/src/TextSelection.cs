/*
 * Gathers the ItemText objects behind the current selection, grouped by their owning instance, and
 * pushes edited text back into each kind of owner. CollectEditItemText takes the item selection
 * first, then notes, then narrow notes, using only the first source that is not null. After text
 * has been edited, UpdateItemTextConainter refreshes each owner in the way its type needs. The
 * auto-adjust variant first records, for each standalone ItemText, where one edge of its box lies,
 * and after the refresh it moves the box so that edge returns to that spot. SyncTextData writes
 * dynamic-number text into item data without re-applying it.
 */
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Autofac.Core;
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.Form;
using SylaTec;
using PriviZo.ThreeDChart;
using PriviZo.DynamicNumber;
using UnityEngine;

namespace EltaTix
{
    [RegisterAttribute(Singleton = true)]
    class TextSelection
    {
        /// <summary>
        /// A snapshot taken before an edit. It holds the world scale, the world direction of the
        /// edge to keep fixed, the world point at the middle of that edge, and whether the x
        /// half-size (isHori true) or the y half-size gives the distance from the center to that
        /// edge.
        /// </summary>
        public struct TextAdjustBorder
        {
            public Vector3 lossyScale;
            public Vector3 directionUp;
            public Vector3 directionUpperCenter;
            public bool isHori;
        }
        /// <summary>
        /// Precedence follows the null checks alone. A non-null item selection wins even when the
        /// list is empty, and in that case selected notes are not collected.
        /// </summary>
        public Dictionary<BaseInstance, List<ItemText>> CollectEditItemText()
        {
            Dictionary<BaseInstance, List<ItemText>> collect = new Dictionary<BaseInstance, List<ItemText>>();
             List<BaseInstance> selectedItems = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            var selectedNote = DependencyInjection.Container.Resolve<NoteModel>().GetSelectedNote();
            var selectedNoteNarrow = DependencyInjection.Container.Resolve<NoteNarrowModel>().GetSelectedNote();
            if (selectedItems != null)
            {

                for (int i = 0; i < selectedItems.Count; i++)
                {
                    // A plain text item maps to a one-element list holding itself.
                    if (selectedItems[i] is ItemText)
                    {
                        List<ItemText> selected = new List<ItemText>();
                        selected.Add(selectedItems[i] as ItemText);
                        collect[selectedItems[i]] = selected;
                    }
                    else if (selectedItems[i] is ItemFormComp)
                    {
                        var itemForm = selectedItems[i] as ItemFormComp;
                        if (itemForm != null)
                        {
                            // Selected cells contribute their own texts. With no cell selected,
                            // every cell is taken, column by column. For example, a form with 2
                            // columns and 3 rows yields 6 texts, in the order column 0 rows 0 to
                            // 2, then column 1 rows 0 to 2.
                            List<FormItem> selectedFormItem = itemForm.GetSelectedFormItemList();
                            if (selectedFormItem != null && selectedFormItem.Count > 0)
                            {
                                List<ItemText> selected = new List<ItemText>();
                                foreach (FormItem formItem in selectedFormItem)
                                {
                                    selected.Add(formItem.itemFormCell.itemText);
                                }

                                if (selected.Count > 0)
                                    collect[itemForm] = selected;
                            }
                            else
                            {
                                List<ItemText> selected = new List<ItemText>();
                                for (int col = 0; col < itemForm.itemDataForm.FormColumnCount; col++)
                                {
                                    for (int row = 0; row < itemForm.itemDataForm.FormRowCount; row++)
                                    {
                                        selected.Add(itemForm.VerticalContentList[col].FormItemList[row].itemFormCell.itemText);
                                    }
                                }
                                collect[itemForm] = selected;
                            }
                        }
                    }
                    else if (selectedItems[i] is ItemChart)
                    {
                        var itemChart = selectedItems[i] as ItemChart;
                        // A chart contributes only the text held by the ChartIntelligentEdit
                        // component on its root. A chart without that component, or without that
                        // text, gets no entry at all.
                        var intelligentEdit = itemChart.Root.GetComponent<ChartIntelligentEdit>();
                        if (intelligentEdit != null && intelligentEdit.itemText != null)
                        {
                            collect[selectedItems[i]] = new List<ItemText>() { intelligentEdit.itemText };
                        }
                    }
                    else if (selectedItems[i] is ItemDynamicNumber)
                    {
                        // The dynamic number is converted into a separate ItemText. Edits go to
                        // that object, and SyncTextData or UpdateItemTextConainter later parse it
                        // back into the number's data.
                        collect[selectedItems[i]] = new List<ItemText>() { DynamicNumberUtility.ConvertToItemText(selectedItems[i] as ItemDynamicNumber) };
                    }
                }
            }
            else if (selectedNote != null)
            {
                for (int i = 0; i < selectedNote.Count; i++)
                {
                    // Entries that are not NoteModel are skipped. Assigning by key means a note
                    // listed twice ends up with one entry.
                    if (selectedNote[i] is NoteModel)
                    {
                        NoteModel note = selectedNote[i] as NoteModel;
                        if (note != null && note.noteHelper != null)
                        {
                            List<ItemText> selected = new List<ItemText>();
                            selected.Add(note.noteHelper.itemText);
                            if(collect.ContainsKey(note))
                            {
                                collect[note] = selected;
                            }
                            else
                            {
                                collect.Add(note, selected);
                            }
                        }
                    }
                }
            }
            else if (selectedNoteNarrow != null)
            {
                for (int i = 0; i < selectedNoteNarrow.Count; i++)
                {
                    // Mirrors the NoteModel branch for narrow notes.
                    if (selectedNoteNarrow[i] is NoteNarrowModel)
                    {
                        NoteNarrowModel note = selectedNoteNarrow[i] as NoteNarrowModel;
                        if (note != null)
                        {
                            List<ItemText> selected = new List<ItemText>();
                            selected.Add(note.noteHelper.itemText);
                            if (collect.ContainsKey(note))
                            {
                                collect[note] = selected;
                            }
                            else
                            {
                                collect.Add(note, selected);
                            }
                        }
                    }
                }
            }
            return collect;
        }

        /// <summary>
        /// Dispatches on the owner's runtime type. Keys of any other type are ignored. The order
        /// follows the dictionary's enumeration.
        /// </summary>
        public void UpdateItemTextConainter(Dictionary<BaseInstance, List<ItemText>> items)
        {
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    var itm = items.ElementAt(i);
                    var baseIns = itm.Key;
                    if (baseIns is ItemText)
                    {
                        UpdateText(baseIns as ItemText);
                    }
                    else if (baseIns is ItemFormComp)
                    {
                        var itemForm = (baseIns as ItemFormComp);
                        // Only real form items are refreshed. Cell text heights are recomputed
                        // first, so the repositioning that follows works from the new sizes and
                        // keeps the lower-left corner fixed. Focused inputs in selected cells then
                        // get their value-change event raised again, so their editors reflect the
                        // new text.
                        if (itemForm.itemDataForm.IsRealItem)
                        {
                            FormDisplayManager.Instance.RefCellTextHeight(itemForm);
                            FormDisplayManager.Instance.ReCalcFormPosition(itemForm, FormDisplayManager.eFixedFormCorner.eFixedLowerLeft);
                            var tChangedChartForms = itemForm.GetSelectedFormItemList();
                            if (tChangedChartForms != null && tChangedChartForms.Count > 0)
                            {
                                foreach (FormItem formItem in tChangedChartForms)
                                {
                                    var formInput = formItem.itemFormCell.itemText.Root?.GetComponent<FlyingText3DInput>();
                                    if (formInput != null && formInput.IsFocus)
                                    {
                                        formInput.onValueChange.Invoke(formInput.GetComponentInChildren<TextObjectInfo>()?.transform, formInput.text);
                                    }
                                }
                            }
                        }
                    }
                    else if (baseIns is ItemChart)
                    {
                        var itemChart = (baseIns as ItemChart);
                        // The chart is rebuilt first, so that a focused input regenerates its
                        // highlight against the new layout.
                        itemChart.UpdateChart();
                        var input = itemChart.Root?.GetComponentInChildren<FlyingText3DInput>();
                        if (input != null && input.IsFocus)
                        {
                            input.GenerateHightlight();
                        }
                    }                 
                    else if (baseIns is ItemDynamicNumber)
                    {
                        // Only the first ItemText of the list is parsed. Its paragraph info is
                        // cleared before SetItemData applies the data to the display.
                        if (itm.Value != null && itm.Value.Count > 0)
                        {
                            var itemDynamicNum = (baseIns as ItemDynamicNumber);
                            itemDynamicNum.ItemData.numberData.textInfo = TextInfo.ParseTextInfo(itm.Value[0]);
                            itemDynamicNum.ItemData.numberData.textInfo.paragraphInfo = null;
                            itemDynamicNum.SetItemData(itemDynamicNum.ItemData);
                            
                        }
                    }
                    else if (baseIns is NoteModel)
                    {
                        var noteModel = (baseIns as NoteModel);
                        var itemTexts = items[baseIns];

                        // For each text that has no characters, this looks up the character info
                        // at the note's last caret position. If none is found and the caret is at
                        // 0 or at the end of the text, a default CharInfo is added to the returned
                        // list. For example, an empty note with LastCurPos 0 meets both
                        // conditions.
                        for (int iItemText = 0; iItemText < itemTexts.Count; iItemText++)
                        {
                            var curText = ParagraphHelper.GetText(itemTexts[iItemText].ParagraphInfo);

                            var charInfos = ParagraphHelper.GetRangeCharInfos(itemTexts[iItemText].ParagraphInfo, 0, curText.Length);
                            if (charInfos.Count == 0)
                            {
                                var curCharInfo = ParagraphHelper.GetCaretCharInfo(itemTexts[iItemText].ParagraphInfo, noteModel.LastCurPos);
                                if (curCharInfo == null && (noteModel.LastCurPos == 0 || noteModel.LastCurPos == curText.Length))
                                {
                                    curCharInfo = new CharInfo();
                                    charInfos.Add(curCharInfo);
                                }
                            }
                        }
                        // The note string is rebuilt only after the text loop. GetNote reports
                        // italics through its out parameter, RefreshRichTag applies it, and
                        // RefreshText shows the result.
                        noteModel.ActivateInputField();
                        var isItalic = false;
                        var tStr = noteModel.noteHelper.GetNote(out isItalic, noteModel);
                        tStr = noteModel.RefreshRichTag(tStr, isItalic);
                        noteModel.RefreshText(tStr);
                    }
                    else if (baseIns is NoteNarrowModel)
                    {
                        // Same steps as the NoteModel branch, applied to a narrow note.
                        var noteModel = (baseIns as NoteNarrowModel);
                        var itemTexts = items[baseIns];

                        for (int iItemText = 0; iItemText < itemTexts.Count; iItemText++)
                        {
                            var curText = ParagraphHelper.GetText(itemTexts[iItemText].ParagraphInfo);

                            var charInfos = ParagraphHelper.GetRangeCharInfos(itemTexts[iItemText].ParagraphInfo, 0, curText.Length);
                            if (charInfos.Count == 0)
                            {
                                var curCharInfo = ParagraphHelper.GetCaretCharInfo(itemTexts[iItemText].ParagraphInfo, noteModel.LastCurPos);
                                if (curCharInfo == null && (noteModel.LastCurPos == 0 || noteModel.LastCurPos == curText.Length))
                                {
                                    curCharInfo = new CharInfo();
                                    charInfos.Add(curCharInfo);
                                }
                            }
                        }
                        noteModel.ActivateInputField();
                        var isItalic = false;
                        var tStr = noteModel.noteHelper.GetNote(out isItalic, noteModel);
                        tStr = noteModel.RefreshRichTag(tStr, isItalic);
                        noteModel.RefreshText(tStr);
                    }
                }
            }
        }

        public void UpdateItemTextConainterAndAutoAdjustBorder(Dictionary<BaseInstance, List<ItemText>> items)
        {
            // 更新 item text-box 前 收集自动调整文本框边界的需要数据
            var adjustBorderInfos = CollectAdjustBorderInfo(items);
            // This order is required. The update changes the collider size, so a snapshot taken
            // afterwards would record the edge at its new place, and the adjustment would not move
            // anything.
            UpdateItemTextConainter(items);
            AdjustTextBorder(adjustBorderInfos);
        }

        //计算文本编辑之后，要调整文本大小所需要的数据，此方法应该在文本编辑生效（更新之前）之前被调用。
        public Dictionary<ItemText, TextAdjustBorder> CollectAdjustBorderInfo(Dictionary<BaseInstance, List<ItemText>> items)
        {
            // Only keys that are ItemText get a snapshot. Forms, charts, dynamic numbers and notes
            // are never moved by AdjustTextBorder.
            Dictionary<ItemText, TextAdjustBorder> textAdjustBorders = new Dictionary<ItemText, TextAdjustBorder>();
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    var itm = items.ElementAt(i);
                    var baseIns = itm.Key;
                    if (baseIns is ItemText)
                    {
                        var itemText = baseIns as ItemText;
                        var adjustInfo = CalcItemAdjustBorderInfo(itemText);
                        textAdjustBorders[itemText] = adjustInfo;
                    }
                }
            }
            return textAdjustBorders;
        }

        /// <summary>
        /// Performs the same parse as the dynamic-number branch of UpdateItemTextConainter but
        /// skips SetItemData. The item data changes while the display stays as it is.
        /// </summary>
        public void SyncTextData(Dictionary<BaseInstance, List<ItemText>> items)
        {
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    var itm = items.ElementAt(i);
                    var baseIns = itm.Key;
                    if (baseIns is ItemDynamicNumber)
                    {
                        if (itm.Value != null && itm.Value.Count > 0)
                        {
                            var itemDynamicNum = (baseIns as ItemDynamicNumber);
                            itemDynamicNum.ItemData.numberData.textInfo = TextInfo.ParseTextInfo(itm.Value[0]);
                            itemDynamicNum.ItemData.numberData.textInfo.paragraphInfo = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A focused input updates its own label and raises its change event. An unfocused text is
        /// updated directly through UpdateText(false).
        /// </summary>
        private static void UpdateText(ItemText itemText)
        {
            if (itemText != null)
            {
                var input = itemText.Root?.GetComponent<FlyingText3DInput>();
                if (input != null && input.IsFocus)
                {
                    input.SendOnValueChangedAndUpdateLabel();
                }
                else
                {
                    itemText.UpdateText(false);
                }
            }
        }

        /// <summary>
        /// The size of the local collider is scaled per axis by lossyScale and halved. The edge
        /// direction depends on TextDirection. Horizontal text and any unlisted direction use local
        /// up with the y half-size. Rotate90, Rotate270 and Accumulation use local right with the x
        /// half-size. Vertical uses local left with the x half-size. For example, a size of
        /// (4,2,0.1) with scale (0.5,0.5,1) gives a half-size of (1,0.5,0.05), so horizontal text
        /// gets center + up × 0.5.
        /// </summary>
        public static TextAdjustBorder CalcItemAdjustBorderInfo(ItemText itemText)
        {
            BoxCollider boxCollider = itemText.TransModel.GetComponent<BoxCollider>();
            Vector3 boundsCenter = boxCollider.bounds.center;
            Vector3 boundsSize = boxCollider.size;
            Vector3 scale = itemText.TransModel.lossyScale;

            Vector3 bSize = boundsSize;
            bSize.x *= scale.x;
            bSize.y *= scale.y;
            bSize.z *= scale.z;
            Vector3 halfBSize = bSize * 0.5f;

            Vector3 directionUp;
            // isHori only picks which half-size measures the distance to the edge. It is false for
            // Horizontal text and true for the rotated and vertical directions.
            bool isHori = true;
            switch (itemText.TextDirection)
            {
                case TextDirection.Horizontal:
                    directionUp = itemText.TransModel.TransformDirection(Vector3.up);
                    isHori = false;
                    break;
                case TextDirection.Rotate90:
                case TextDirection.Rotate270:
                case TextDirection.Accumulation:
                    directionUp = itemText.TransModel.TransformDirection(Vector3.right);
                    isHori = true;
                    break;
                case TextDirection.Vertical:
                    directionUp = itemText.TransModel.TransformDirection(Vector3.left);
                    isHori = true;
                    break;
                default:
                    directionUp = itemText.TransModel.TransformDirection(Vector3.up);
                    isHori = false;
                    break;
            }

            Vector3 directionUpperCenter = directionUp * (isHori ? halfBSize.x : halfBSize.y)
                + boundsCenter;

            return new TextAdjustBorder() { lossyScale = scale, directionUp = directionUp, directionUpperCenter = directionUpperCenter, isHori = isHori };
        }

        /// <summary>
        /// For each text that allows auto adjustment, the edge point is recomputed from the new
        /// collider size and center, but with the scale and direction from the snapshot. The gap
        /// from the new point back to the old one is converted with the text transform's
        /// InverseTransformVector. Its z part is dropped, so the text only moves within its own
        /// plane. For example, if horizontal text grows from height 1 to 1.6 around the same
        /// center, the edge rises by 0.3 and the text is moved 0.3 back along that direction.
        /// </summary>
        public void AdjustTextBorder(Dictionary<ItemText, TextAdjustBorder> ajustBorderInfos)
        {
            foreach (var pair in ajustBorderInfos)
            {
                if (Text3DUtility.IsCanAutoAdjustBorder(pair.Key))
                {
                    BoxCollider boxCollider = pair.Key.TransModel.GetComponent<BoxCollider>();
                    Vector3 boundsCenter = boxCollider.bounds.center;
                    Vector3 boundsSize = boxCollider.size;
                    Vector3 scale = pair.Value.lossyScale;

                    Vector3 bSize = boundsSize;
                    bSize.x *= scale.x;
                    bSize.y *= scale.y;
                    bSize.z *= scale.z;
                    Vector3 halfBSize = bSize * 0.5f;

                    Vector3 meUpperCenter = pair.Value.directionUp * (pair.Value.isHori ? halfBSize.x : halfBSize.y)
                        + boundsCenter;

                    var offset = pair.Key.TransModel.InverseTransformVector(pair.Value.directionUpperCenter - meUpperCenter);
                    offset.z = 0;
                    pair.Key.TransModel.localPosition += offset;
                }
            }
        }
    }
}
