/*
 * Routes Unity pointer and drag events on one cell of a form to that form's FormItemDrag
 * component, which holds a rectangular cell selection. Each handler first asks FormEventManager
 * which object is picked under the pointer. A null pick drops the event. A pick that is some other
 * object hands the event to that object's MouseEventHandler, and down, up and enter also reset the
 * selection to an empty -1 range. Otherwise a press starts a one-cell selection, entering a cell
 * while dragging stretches its end corner, and release and drag events pass to FormItemDrag.
 * Nothing happens until ParentFormItem is set and its ItemForm is non-null.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using PriviZo.Form.Drag;

namespace PriviZo.Form
{
    /// <summary>
    /// Receives EventSystem callbacks for the object it is attached to. It keeps no selection state
    /// itself: everything it reads or changes lives on the parent FormItem, its form and that
    /// form's FormItemDrag.
    /// </summary>
    public class FormItemEventListener : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IDragHandler, IEndDragHandler, IBeginDragHandler
    {
        #region handler basic

        private bool _isClicked = false;

        /// <summary>
        /// Backing field for ParentFormItem. It is null until assigned, and every handler returns
        /// without effect while it is null.
        /// </summary>
        private FormItem _formItem;

        public FormItem ParentFormItem
        {
            get { return _formItem; }
            set { _formItem = value; }
        }

        #endregion

        #region IClick implement

        public void OnPointerClick(PointerEventData eventData)
        {

        }
        #endregion

        #region IDown implement
        public void OnPointerDown(PointerEventData eventData)
        {
            if (_formItem != null)
            {
                if (_formItem.ItemForm != null)
                {
                    // Asks the event manager which object is picked under the pointer. The cell
                    // handles the press itself only when that pick is a form or this form's own
                    // model.
                    GameObject pickGameObject = PriviZo.Form.Events.FormEventManager.Instance.InvokePickSelectObjectEvent();
                    if (pickGameObject == null) return;
                    // Either condition keeps the press here: a pick tagged as a form, or a pick
                    // whose name equals this form's model name. Otherwise another object was hit,
                    // so the selection is cleared and the press is forwarded.
                    if (pickGameObject.tag != FormStrDef.TAG_FORM && pickGameObject.name != _formItem.ItemForm.TransModel.gameObject.name)
                    {
                        // isSelected false with all four corners at -1 is the empty selection used
                        // by every clearing branch in this class.
                        FormItemDrag.SelectedItemCellData endedSelectedItemCellData = new FormItemDrag.SelectedItemCellData();
                        endedSelectedItemCellData.isRightBtnDown = false;
                        endedSelectedItemCellData.isSelected = false;
                        endedSelectedItemCellData.startCol = -1;
                        endedSelectedItemCellData.startRow = -1;
                        endedSelectedItemCellData.endCol = -1;
                        endedSelectedItemCellData.endRow = -1;
                        // Unity's bool conversion on a component is false when the component is
                        // missing or destroyed, so clearing is skipped in that case.
                        if (_formItem.ItemForm.FormItemDrag)
                        {
                            _formItem.ItemForm.FormItemDrag.SetSelectedCellData(endedSelectedItemCellData);
                        }
                        // The picked object may have no MouseEventHandler. In that case the press
                        // is swallowed after the selection has been cleared.
                        var otherEventHandler = pickGameObject.transform.GetComponent<MouseEventHandler>();
                        if (otherEventHandler != null)
                        {
                            otherEventHandler.OnPointerDownPrecisely(eventData);
                        }
                        return;
                    }
                    // Deactivates the floating text input only when it is editing a different
                    // cell's text. A press on the cell whose text is being edited leaves the
                    // editor active.
                    if (FormModule.Instance.FlyingTextInput != null && FormModule.Instance.EditItemText != _formItem.itemFormCell.itemText)
                    {
                        // 使得编辑了文字的立牌停止编辑文字
                        // 否则运动立牌时还会更新文字编辑器框框的位置, 出现问题,以下写法能使得文字编辑框固定
                        FormModule.Instance.FlyingTextInput.DeactivateInputField();
                    }
                    // 判断是否左键按住拖动选择范围后右击菜单按钮
                    bool isFormItemMenuBtnClick = false;
                    // A right press inside an existing selection counts as a menu click, so the
                    // selection must survive it instead of being reset to this single cell.
                    if (_formItem.ItemForm.FormItemDrag.SelectedCellData.isSelected &&
                            eventData.button == PointerEventData.InputButton.Right)
                    {
                        // The start and end corners can be in any order because a drag can go in
                        // any direction, and min/max put them in order. Example: start col 5 row 2
                        // and end col 1 row 4 give cols 1..5 and rows 2..4, so a right press on
                        // col 3 row 3 is a menu click.
                        int minCol = System.Math.Min(_formItem.ItemForm.FormItemDrag.SelectedCellData.startCol, _formItem.ItemForm.FormItemDrag.SelectedCellData.endCol);
                        int minRow = System.Math.Min(_formItem.ItemForm.FormItemDrag.SelectedCellData.startRow, _formItem.ItemForm.FormItemDrag.SelectedCellData.endRow);
                        int maxCol = System.Math.Max(_formItem.ItemForm.FormItemDrag.SelectedCellData.startCol, _formItem.ItemForm.FormItemDrag.SelectedCellData.endCol);
                        int maxRow = System.Math.Max(_formItem.ItemForm.FormItemDrag.SelectedCellData.startRow, _formItem.ItemForm.FormItemDrag.SelectedCellData.endRow);
                        if (minCol <= _formItem.ColumnId && _formItem.ColumnId <= maxCol
                            && minRow <= _formItem.RowId && _formItem.RowId <= maxRow)
                        {
                            isFormItemMenuBtnClick = true;
                        }
                    }
                    // Any left press, and a right press outside the selection, restarts the
                    // selection as the single cell under the pointer, with start equal to end.
                    if (!isFormItemMenuBtnClick)
                    {
                        _formItem.IsLeftButtonDown = true; // 左键置为最新按下状态
                        FormItemDrag.SelectedItemCellData newSelectedItemCellData = new FormItemDrag.SelectedItemCellData();
                        newSelectedItemCellData.isRightBtnDown = false;
                        newSelectedItemCellData.isSelected = true;
                        newSelectedItemCellData.startCol = _formItem.ColumnId;
                        newSelectedItemCellData.startRow = _formItem.RowId;
                        newSelectedItemCellData.endCol = _formItem.ColumnId;
                        newSelectedItemCellData.endRow = _formItem.RowId;
                        if (_formItem.ItemForm.FormItemDrag) {
                            // The old selection is read before it is overwritten, and it is handed
                            // to FormItemDrag.OnPointerDown together with the event.
                            FormItemDrag.SelectedItemCellData oldSelectedItemCellData = _formItem.ItemForm.FormItemDrag.SelectedCellData;
                            _formItem.ItemForm.FormItemDrag.SetSelectedCellData(newSelectedItemCellData);
                            _formItem.ItemForm.FormItemDrag.OnPointerDown(eventData, oldSelectedItemCellData);
                        }
                    }
                    {
                        // Runs for every press that reaches this point, whether it is a menu click
                        // or not. It switches interactableDrag off on the form currently selected
                        // in FormDisplayManager, and nothing in this class switches it back on.
                        ItemFormComp currentSelectFormItem = FormDisplayManager.Instance.CurrentSelect;
                        if (currentSelectFormItem != null && currentSelectFormItem.TransModel != null)
                        {
                            FormMouseEventHandler formMouseEventHandler = currentSelectFormItem.TransModel.gameObject.GetComponent<FormMouseEventHandler>();
                            if (formMouseEventHandler != null)
                            {
                                formMouseEventHandler.interactableDrag = false; // 使得当前立牌暂时不能拖动
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region IUp implement
        /// <summary>
        /// Uses the same pick test as OnPointerDown. A release over another object clears the
        /// selection and is forwarded to that object; otherwise the release goes to FormItemDrag.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            if (_formItem != null)
            {
                if (_formItem.ItemForm != null)
                {
                    GameObject pickGameObject = PriviZo.Form.Events.FormEventManager.Instance.InvokePickSelectObjectEvent();
                    if (pickGameObject == null) return;
                    if (pickGameObject.tag != FormStrDef.TAG_FORM && pickGameObject.name != _formItem.ItemForm.TransModel.gameObject.name)
                    {
                        // 清除, 因为pickGameObject.transform.GetComponent<MouseEventHandler>()有时候为空!!!
                        FormItemDrag.SelectedItemCellData endedSelectedItemCellData = new FormItemDrag.SelectedItemCellData();
                        endedSelectedItemCellData.isRightBtnDown = false;
                        endedSelectedItemCellData.isSelected = false;
                        endedSelectedItemCellData.startCol = -1;
                        endedSelectedItemCellData.startRow = -1;
                        endedSelectedItemCellData.endCol = -1;
                        endedSelectedItemCellData.endRow = -1;
                        if (_formItem.ItemForm.FormItemDrag)
                        {
                            _formItem.ItemForm.FormItemDrag.SetSelectedCellData(endedSelectedItemCellData);
                        }

                        var otherEventHandler = pickGameObject.transform.GetComponent<MouseEventHandler>();
                        if (otherEventHandler != null)
                        {
                            otherEventHandler.OnPointerUpPrecisely(eventData);
                        }
                        return;
                    }
                    if (_formItem.ItemForm.FormItemDrag)
                    {
                        _formItem.ItemForm.FormItemDrag.OnPointerUp(eventData);
                    }
                }
            }
        }
        #endregion

        #region IEnter implement
        /// <summary>
        /// Records this cell as the form's hover cell before any early return, so hover tracking
        /// stays current even while gizmos move or rotate the form.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (_formItem != null)
            {
                if (_formItem.ItemForm != null)
                {
                    _formItem.ItemForm.CurrentMouseHoverFormItem = _formItem;
                    FormItemDrag itemDrag = _formItem.ItemForm.FormItemDrag;
                    // Leaves the selection untouched while the gizmos drag this form or
                    // FormItemDrag reports a rotation.
                    if (FormDisplayManager.Instance.CurrentGizmosDrag.IsFormDragging(_formItem.ItemForm) || (itemDrag != null && itemDrag.IsOnGizmosXYZRotated))
                        return; // 直立正在拖动时, 仍然需要获取普通立牌的编辑工具, 其他情况限制之
                    GameObject pickGameObject = PriviZo.Form.Events.FormEventManager.Instance.InvokePickSelectObjectEvent();
                    if (pickGameObject == null) return;
                    // Unlike the other handlers, this test compares only the name and ignores the
                    // form tag. Entering while the pick is any object other than this form's model
                    // clears the selection.
                    if (pickGameObject.name != _formItem.ItemForm.TransModel.gameObject.name)
                    {
                        FormItemDrag.SelectedItemCellData endedSelectedItemCellData = new FormItemDrag.SelectedItemCellData();
                        endedSelectedItemCellData.isRightBtnDown = false;
                        endedSelectedItemCellData.isSelected = false;
                        endedSelectedItemCellData.startCol = -1;
                        endedSelectedItemCellData.startRow = -1;
                        endedSelectedItemCellData.endCol = -1;
                        endedSelectedItemCellData.endRow = -1;
                        if (_formItem.ItemForm.FormItemDrag)
                        {
                            _formItem.ItemForm.FormItemDrag.SetSelectedCellData(endedSelectedItemCellData);
                        }
                        return;
                    }
                    // While a drag is in progress, entering a cell moves the selection's end
                    // corner to that cell and keeps the start corner, and the last* fields keep
                    // the previous rectangle. Example: a drag from col 1 row 1 entering col 3 row
                    // 2 gives start 1,1 and end 3,2.
                    if (eventData.dragging)
                    {
                        _formItem.IsDragingAndSelected = eventData.dragging;
                        FormItemDrag.SelectedItemCellData newSelectedItemCellData = new FormItemDrag.SelectedItemCellData();
                        newSelectedItemCellData.lastStartRow = _formItem.ItemForm.FormItemDrag.SelectedCellData.startRow;
                        newSelectedItemCellData.lastStartCol = _formItem.ItemForm.FormItemDrag.SelectedCellData.startCol;
                        newSelectedItemCellData.lastEndRow = _formItem.ItemForm.FormItemDrag.SelectedCellData.endRow;
                        newSelectedItemCellData.lastEndCol = _formItem.ItemForm.FormItemDrag.SelectedCellData.endCol;
                        newSelectedItemCellData.isRightBtnDown = false; // 左键按下时会发生
                        newSelectedItemCellData.isSelected = true;
                        newSelectedItemCellData.startCol = _formItem.ItemForm.FormItemDrag.SelectedCellData.startCol;
                        newSelectedItemCellData.startRow = _formItem.ItemForm.FormItemDrag.SelectedCellData.startRow;
                        newSelectedItemCellData.endCol = _formItem.ColumnId;
                        newSelectedItemCellData.endRow = _formItem.RowId;
                        _formItem.ItemForm.FormItemDrag.SetSelectedCellData(newSelectedItemCellData);
                    }
                }
            }
        }
        #endregion

        #region IExit implement
        /// <summary>
        /// Clears the hover cell. It updates IsDragingAndSelected only when the form's border is
        /// showing, and it never changes the selection itself.
        /// </summary>
        public void OnPointerExit(PointerEventData eventData)
        {
            if (_formItem != null)
            {
                if (_formItem.ItemForm != null)
                {
                    _formItem.ItemForm.CurrentMouseHoverFormItem = null;
                    FormItemDrag itemDrag = _formItem.ItemForm.FormItemDrag;
                    // Same gizmo guard as OnPointerEnter. While the form is being moved or
                    // rotated, the exit is ignored apart from clearing the hover cell.
                    if (FormDisplayManager.Instance.CurrentGizmosDrag.IsFormDragging(_formItem.ItemForm) || (itemDrag != null && itemDrag.IsOnGizmosXYZRotated)) 
                        return; // 直立正在拖动时, 仍然需要获取普通立牌的编辑工具, 其他情况限制之
                    if (_formItem.ItemForm.FormOutBorder != null)
                    {
                        if (_formItem.ItemForm.FormOutBorder.IsShowBorder)
                            _formItem.IsDragingAndSelected = eventData.dragging; // 通知离开,退出
                    }
                }
            }
        }
        #endregion

        #region IDrag implement
        #region one time
        /// <summary>
        /// The three drag handlers forward to another picked object without clearing the selection,
        /// unlike down, up and enter. Otherwise they pass the event to FormItemDrag.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (_formItem != null)
            {
                if (_formItem.ItemForm != null)
                {
                    GameObject pickGameObject = PriviZo.Form.Events.FormEventManager.Instance.InvokePickSelectObjectEvent();
                    if (pickGameObject == null) return;
                    // Same pick test as the pointer handlers: only a form-tagged pick, or this
                    // form's own model, lets FormItemDrag receive the drag start.
                    if (pickGameObject.tag != FormStrDef.TAG_FORM &&
                        pickGameObject.name != _formItem.ItemForm.TransModel.gameObject.name)
                    {
                        var otherEventHandler = pickGameObject.transform.GetComponent<MouseEventHandler>();
                        if (otherEventHandler != null)
                        {
                            otherEventHandler.OnBeginDragPrecisely(eventData);
                        }
                        return;
                    }
                    if (eventData.button == PointerEventData.InputButton.Left)
                    {
                    }
                    if (_formItem.ItemForm.FormItemDrag)
                    {
                        _formItem.ItemForm.FormItemDrag.OnBeginDrag(eventData);
                    }
                }
            }
        }
        #endregion

        #region the last time
        /// <summary>
        /// Ends the drag on FormItemDrag, or on the picked object's handler when another object is
        /// under the pointer.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            if (_formItem != null)
            {
                if (_formItem.ItemForm != null)
                {
                    GameObject pickGameObject = PriviZo.Form.Events.FormEventManager.Instance.InvokePickSelectObjectEvent();
                    if (pickGameObject == null) return;
                    if (pickGameObject.tag != FormStrDef.TAG_FORM &&
                        pickGameObject.name != _formItem.ItemForm.TransModel.gameObject.name)
                    {
                        var otherEventHandler = pickGameObject.transform.GetComponent<MouseEventHandler>();
                        if (otherEventHandler != null)
                        {
                            otherEventHandler.OnEndDragPrecisely(eventData);
                        }
                        return;
                    }
                    if (eventData.button == PointerEventData.InputButton.Left)
                    {
                    }
                    if (_formItem.ItemForm.FormItemDrag)
                    {
                        _formItem.ItemForm.FormItemDrag.OnEndDrag(eventData);
                    }
                }
            }
        }
        #endregion

        #region begin and ending
        /// <summary>
        /// Called for each pointer move during a drag. Each call repeats the pick query, so a drag
        /// can switch between this form and another object from one move to the next.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (_formItem != null)
            {
                if (_formItem.ItemForm != null)
                {
                    GameObject pickGameObject = PriviZo.Form.Events.FormEventManager.Instance.InvokePickSelectObjectEvent();
                    if (pickGameObject == null) return;
                    if (pickGameObject.tag != FormStrDef.TAG_FORM &&
                        pickGameObject.name != _formItem.ItemForm.TransModel.gameObject.name)
                    {
                        var otherEventHandler = pickGameObject.transform.GetComponent<MouseEventHandler>();
                        if (otherEventHandler != null)
                        {
                            otherEventHandler.OnDragPrecisely(eventData);
                        }
                        return;
                    }
                    if (eventData.button == PointerEventData.InputButton.Left)
                    {
                    }
                    if (_formItem.ItemForm.FormItemDrag)
                    {
                        _formItem.ItemForm.FormItemDrag.OnDrag(eventData);
                    }
                }
            }
        }
        #endregion
        #endregion
    }
}
