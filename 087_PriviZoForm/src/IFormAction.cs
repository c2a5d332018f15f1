/*
 * Declares the editing operations on a table: inserting rows and columns in a given direction,
 * deleting rows, columns or the whole table, and setting colour, texture, opacity and format. It
 * also asks whether the mouse is on the border.
 */
using System.Collections.Generic;
using PriviZo.Form;
using UnityEngine;

namespace PriviZo.Form
{
internal interface IFormAction
{
    void InsertRow(FormInsertDirection direction);
    void InsertColumn(FormInsertDirection direction);
    void DeleteRow();
    void DeleteColumn();
    void DeleteTable();
    void SetItemColor(ItemFormComp itemForm, Color color, bool isClear = false);
    void SetMultiFormColor(List<ItemFormComp> list, Color color, bool isClear = false);
    void SetItemTexture(Texture2D tex);
    /// <summary>
    /// Judging by the parameter names, the two flags control whether the opacity change is recorded
    /// and whether this is the first record.
    /// </summary>
    void SetItemOpacity(float value, bool needRecord = false, bool isFirstRecord = false);
    void SetFormFormat(int formatId);
    bool IsMouseOnFormBorder();
}
}
