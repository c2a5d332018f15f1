/*
 * Tracks a rectangular cell selection on a table object and draws selection masks while the
 * pointer drags across cells. The pointer methods are driven by external calls rather than by
 * Unity interfaces, and they forward each step to the MouseEventHandler on the selected form.
 * State is shared through singletons. FormModule.Instance.CurrentSelectedItemForm and
 * FormDisplayManager.Instance.CurrentSelect name the active table, and
 * TableCursorDrag.Instance.IsDragging blocks cell dragging while a parting line is dragged. The
 * expected order is OnPointerDown, which makes this table current, then OnBeginDrag, which arms
 * _isDragging, then OnDrag and OnEndDrag, which redraw masks only while armed, and finally
 * OnPointerUp.
 */
using System;
using System.Collections.Generic;
using PriviZo.FlyingText3D;
using UnityEngine;
using UnityEngine.EventSystems;
using PriviZo.Form.Events;

namespace PriviZo.Form.Drag
{
    public class FormItemDrag : MonoBehaviour
    {
        /// <summary>
        /// CalcDragQuadrant as written returns eQuadrantNone for every input, so none of the other
        /// values are produced in this class.
        /// </summary>
        public enum eQuadrant
        {
            eQuadrantNone = 0,
            eQuadrantFirst,
            eQuadrantSecend,
            eQuadrantThird,
            eQuadrantForth
        }

        /// <summary>
        /// Selection rectangle in 1-based row and column numbers, as the mask loops subtract 1
        /// before indexing. Start and end are the two corners in drag order and are not sorted, and
        /// -1 marks a cleared field. The last* fields are compared with start/end in
        /// OnMouseDownForm to detect a changed selection.
        /// </summary>
        public struct SelectedItemCellData
        {
            /// <summary>
            /// Forced to false by OnPointerDown, ResetSelectedCellData and ClearSelectedData.
            /// </summary>
            public bool isRightBtnDown;
            /// <summary>
            /// Gates both the mask drawing in OnDrag/OnEndDrag and the single-cell text input
            /// opened by FormMouseEventHandler.
            /// </summary>
            public bool isSelected;
            public int startRow;
            public int startCol;
            public int endRow;
            public int endCol;
            public int lastStartRow;
            public int lastStartCol;
            public int lastEndRow;
            public int lastEndCol;
        }

        public bool IsDragging
        {
            get { return _isDragging; }
            set { _isDragging = value; }
        }

        private bool _isDragging = false;

        /// <summary>
        /// The setter stores the struct without raising the selection-change event; use
        /// SetSelectedCellData when listeners must be told. Because the getter returns a copy,
        /// changing a field on the returned value does not change the stored selection.
        /// </summary>
        public SelectedItemCellData SelectedCellData
        {
            get { return _selectedCellData; }
            set { _selectedCellData = value; }
        }

        /// <summary>
        /// The table this component belongs to, set by ParseToItemForm; OnPointerDown makes it
        /// FormDisplayManager's current selection, so ParseToItemForm must run first.
        /// </summary>
        private ItemFormComp _form = null;

        private SelectedItemCellData _selectedCellData;

        /// <summary>
        /// Set by OnBeginDrag when this object carries a FormMouseEventHandler; while it is true,
        /// OnDrag disables the selected form's handler again on every call.
        /// </summary>
        public bool _isTextSelected = false;

        // 正在显示Gizmos，是否XYZ旋转状态
        public bool IsOnGizmosXYZRotated { get; set; }

        /// <summary>
        /// Stores the selection before raising the event, so a listener that reads SelectedCellData
        /// back gets the new value.
        /// </summary>
        internal void SetSelectedCellData(SelectedItemCellData data)
        {
            _selectedCellData = data;

            FormEventManager.Instance.InvokeSelectCellChangeEvent(data);
        }

        public void ParseToItemForm(ItemFormComp form)
        {
            _form = form;
        }

        /// <summary>
        /// Drops only the two flags and keeps the coordinates, unlike ClearSelectedData.
        /// </summary>
        public void ResetSelectedCellData()
        {
            _selectedCellData.isRightBtnDown = false;
            _selectedCellData.isSelected = false;
        }


        private void SetPosition(Vector3 pos, bool isDrag = false)
        {
        }

        private void OnRenderObject()
        {
        }
        public eQuadrant CalcDragQuadrant(int minRow, int minCol, int maxRow, int maxCol)
        {
            eQuadrant result = eQuadrant.eQuadrantNone;

            return result;
        }

        /// <summary>
        /// Starts a cell drag: clears the selection unless the drag began on the selected form's
        /// model or on 3D text, forwards the begin event, then resets every cell's drag flag and
        /// mask.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            // A parting-line drag owns the pointer, so cell selection ignores the gesture.
            if (TableCursorDrag.Instance.IsDragging)
                return;

            _isTextSelected = false;

            if (FormModule.Instance.CurrentSelectedItemForm == null)
                return;

            // 如果以拖动拖动的不是父节点，则清楚所有选中状态
           var gameObjectName=  FormModule.Instance.CurrentSelectedItemForm.TransModel.gameObject.name;
            // Dragging from any other object that is not tagged as 3D text clears all selection
            // state. For example, this happens when the object's name differs from the selected
            // form's model.
            if (gameObjectName !=
                         gameObject.name && gameObject.tag != FormStrDef.TAG_TEXT3D)
            {
                // 清除所有选择状态
                FormEventManager.Instance.InvokeClearSelectionEvent();
            }

            if (FormModule.Instance.CurrentSelectedItemForm == null)
                return;
            // 关闭点击事件
            FormMouseEventHandler handler = gameObject.GetComponent<FormMouseEventHandler>();
            // Finding a FormMouseEventHandler here means the drag began on the form object itself.
            // Its click handling is switched off, and _isTextSelected tells OnDrag to keep it off.
            if (handler != null)
            {
                handler.enabled = false;
                _isTextSelected = true;
            }

            bool isFormMesh = false;
            // isFormMesh is true when the hit came through a raycaster whose Camera is not the
            // main camera, or when the hit object is tagged as a form. It is false when no object
            // was hit.
            if (eventData.pointerCurrentRaycast.module != null)
            {
                if (eventData.pointerCurrentRaycast.gameObject != null)
                {
                    isFormMesh = eventData.pointerCurrentRaycast.module.GetComponent<Camera>() !=
                                 FormDisplayManager.Instance.MainCamera ||
                                 eventData.pointerCurrentRaycast.gameObject.tag == FormStrDef.TAG_FORM;
                }
                else
                {
                    isFormMesh = false;
                }
            }

            if (isFormMesh)
            {
                MouseEventHandler formComp
                    = FormModule.Instance.CurrentSelectedItemForm.TransModel.GetComponent<MouseEventHandler>();
                if (formComp != null)
                    formComp.OnBeginDragPrecisely(eventData);
            }

            ItemFormComp form = FormDisplayManager.Instance.CurrentSelect;
            if (form != null)
            {
                FormMouseEventHandler mouseHandler = form.TransModel.gameObject.GetComponent<FormMouseEventHandler>();
                if (mouseHandler != null)
                    mouseHandler.enabled = false;
                // Arms the mask redraw in OnDrag and OnEndDrag; OnEndDrag and OnPointerUp disarm
                // it.
                _isDragging = true;

                // Walks every cell, indexing columns first and then rows. This requires
                // VerticalContentList to hold at least FormColumnCount entries and each
                // FormItemList to hold at least FormRowCount. Only active cells have their masks
                // hidden.
                for (int col = 0; col < FormDisplayManager.Instance.CurrentSelect.FormColumnCount; col++)
                {
                    VerticalContent vc = FormDisplayManager.Instance.CurrentSelect.VerticalContentList[col];
                    for (int row = 0; row < FormDisplayManager.Instance.CurrentSelect.FormRowCount; row++)
                    {
                        var item = vc.FormItemList[row];

                        item.IsDragingAndSelected = false;
                        if (item.CurrentTrans.gameObject.activeSelf)
                        {
                            item.SetItemMaskDisplay(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Redraws the selection masks for the current rectangle on each drag step and forwards the
        /// step to the selected form's MouseEventHandler.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
           
            if (TableCursorDrag.Instance.IsDragging)
                return;

            if (FormModule.Instance.CurrentSelectedItemForm == null)
                return;

            if (_isTextSelected)
            {
                FormMouseEventHandler handler =
                    FormModule.Instance.CurrentSelectedItemForm.TransModel.GetComponent<FormMouseEventHandler>();
                if (handler != null)
                    handler.enabled = false;
            }

            bool isFormMesh = false;
            if (eventData.pointerCurrentRaycast.module != null)
            {
                if (eventData.pointerCurrentRaycast.gameObject != null)
                {
                    isFormMesh = eventData.pointerCurrentRaycast.module.GetComponent<Camera>() !=
                                 FormDisplayManager.Instance.MainCamera ||
                                 eventData.pointerCurrentRaycast.gameObject.tag == FormStrDef.TAG_FORM;
                }
                else
                {
                    isFormMesh = false;
                }
            }

            if (isFormMesh)
            {
                MouseEventHandler formComp
                    = FormModule.Instance.CurrentSelectedItemForm.TransModel.GetComponent<MouseEventHandler>();
                if (formComp != null)
                    formComp.OnDragPrecisely(eventData);
            }

            ItemFormComp form = FormDisplayManager.Instance.CurrentSelect;
            if (form != null)
            {
                if (_isDragging)
                {
                    // Hides every mask first and then masks only the current rectangle, so cells
                    // that fall outside a shrinking selection lose their mask.
                    for (int col = 0; col < FormDisplayManager.Instance.CurrentSelect.FormColumnCount; col++)
                    {
                        VerticalContent vc = FormDisplayManager.Instance.CurrentSelect.VerticalContentList[col];
                        for (int row = 0; row < FormDisplayManager.Instance.CurrentSelect.FormRowCount; row++)
                        {
                            var item = vc.FormItemList[row];
                            if (item.CurrentTrans.gameObject.activeSelf)
                            {
                                item.SetItemMaskDisplay(false);
                            }
                        }
                    }

                    // Normalises the corners. For example, startCol 4 with endCol 2 gives start_x
                    // 2 and end_x 4, and the same is done for rows.
                    int start_x = Math.Min(SelectedCellData.startCol, SelectedCellData.endCol);
                    int start_y = Math.Min(SelectedCellData.startRow, SelectedCellData.endRow);
                    int end_x = Math.Max(SelectedCellData.startCol, SelectedCellData.endCol);
                    int end_y = Math.Max(SelectedCellData.startRow, SelectedCellData.endRow);

                    if (SelectedCellData.isSelected)
                    {
                        FormMouseEventHandler mouseHandler =
                            form.TransModel.gameObject.GetComponent<FormMouseEventHandler>();
                        if (mouseHandler != null)
                        {
                            // Once the selection spans more than one cell, any open 3D text input
                            // is closed.
                            if (SelectedCellData.startRow != SelectedCellData.endRow ||
                                SelectedCellData.startCol != SelectedCellData.endCol)
                            {
                                if (FormModule.Instance.FlyingTextInput != null)
                                    FormModule.Instance.FlyingTextInput
                                        .DeactivateInputField();
                            }
                        }

                        // A single-cell selection draws no mask and leaves the cell editable.
                        if (SelectedCellData.startCol != SelectedCellData.endCol ||
                            SelectedCellData.startRow != SelectedCellData.endRow)
                        {
                            // Converts 1-based numbers to list indexes. With start_x 2 and end_x
                            // 4, col runs 1, 2, 3. A corner of 0 or -1 yields negative indexes,
                            // which are skipped.
                            for (int col = start_x - 1; col < end_x; col++)
                            {
                                if (col < 0)
                                    continue;

                                VerticalContent vc = FormDisplayManager.Instance.CurrentSelect.VerticalContentList[col];
                                if (vc != null)
                                    for (int row = start_y - 1; row < end_y; row++)
                                    {
                                        if (row < 0)
                                            continue;
                                        var item = vc.FormItemList[row];
                                        if (item != null)
                                        {
                                            // A cell whose FatheCol and FatherRow are both 0 is
                                            // masked on its own. Any other cell makes
                                            // GetFatherItem's item mask all of its child items, so
                                            // the whole group is covered even where it extends
                                            // past the rectangle.
                                            if (item.cellData.FatheCol == 0 && item.cellData.FatherRow == 0)
                                            {
                                                item.SetItemMaskDisplay(true);
                                                item.DeactivateInput();
                                            }
                                            else
                                            {
                                                var fajhterItem = item.GetFatherItem();
                                                if (fajhterItem != null)
                                                {
                                                    List<FormItem> childItems =
                                                        fajhterItem.GetAllChildItem();
                                                    if (childItems.Count > 0)
                                                    {
                                                        for (int i = 0; i < childItems.Count; i++)
                                                        {
                                                            FormItem childItem = childItems[i];
                                                            if (childItem != null)
                                                            {
                                                                childItem.SetItemMaskDisplay(true);
                                                                childItem.DeactivateInput();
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
            }
        }
          

        /// <summary>
        /// Performs the same final mask redraw as OnDrag and forwards the end event. It then leaves
        /// the table's handler disabled and disarms _isDragging.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            if (TableCursorDrag.Instance.IsDragging)
                return;

            if (FormModule.Instance.CurrentSelectedItemForm == null)
                return;

            bool isFormMesh = false;
            if (eventData.pointerCurrentRaycast.module != null)
            {
                if (eventData.pointerCurrentRaycast.gameObject != null)
                {
                    isFormMesh = eventData.pointerCurrentRaycast.module.GetComponent<Camera>() !=
                                 FormDisplayManager.Instance.MainCamera ||
                                 eventData.pointerCurrentRaycast.gameObject.tag == FormStrDef.TAG_FORM;
                }
                else
                {
                    isFormMesh = false;
                }
            }

            if (isFormMesh)
            {
                MouseEventHandler formComp
                    = FormModule.Instance.CurrentSelectedItemForm.TransModel.GetComponent<MouseEventHandler>();
                if (formComp != null)
                    formComp.OnEndDragPrecisely(eventData);
            }

            ItemFormComp form = FormDisplayManager.Instance.CurrentSelect;
            if (form != null)
            {
                if (_isDragging)
                {
                    for (int col = 0; col < FormDisplayManager.Instance.CurrentSelect.FormColumnCount; col++)
                    {
                        VerticalContent vc = FormDisplayManager.Instance.CurrentSelect.VerticalContentList[col];
                        for (int row = 0; row < FormDisplayManager.Instance.CurrentSelect.FormRowCount; row++)
                        {
                            var item = vc.FormItemList[row];
                            if (item.CurrentTrans.gameObject.activeSelf)
                            {
                                item.SetItemMaskDisplay(false);
                            }
                        }
                    }

                    int start_x = Math.Min(SelectedCellData.startCol, SelectedCellData.endCol);
                    int start_y = Math.Min(SelectedCellData.startRow, SelectedCellData.endRow);
                    int end_x = Math.Max(SelectedCellData.startCol, SelectedCellData.endCol);
                    int end_y = Math.Max(SelectedCellData.startRow, SelectedCellData.endRow);

                    if (SelectedCellData.isSelected)
                    {
                        FormMouseEventHandler mouseHandler =
                            form.TransModel.gameObject.GetComponent<FormMouseEventHandler>();
                        if (mouseHandler != null)
                        {
                            if (SelectedCellData.startRow != SelectedCellData.endRow ||
                                SelectedCellData.startCol != SelectedCellData.endCol)
                            {
                                if (FormModule.Instance.FlyingTextInput != null)
                                    FormModule.Instance.FlyingTextInput
                                        .DeactivateInputField();
                            }
                        }

                        if (SelectedCellData.startCol != SelectedCellData.endCol ||
                            SelectedCellData.startRow != SelectedCellData.endRow)
                        {
                            for (int col = start_x - 1; col < end_x; col++)
                            {
                                if (col < 0)
                                    continue;

                                VerticalContent vc = FormDisplayManager.Instance.CurrentSelect.VerticalContentList[col];
                                if (vc != null)
                                    for (int row = start_y - 1; row < end_y; row++)
                                    {
                                        if (row < 0)
                                            continue;
                                        var item = vc.FormItemList[row];
                                        if (item != null)
                                        {
                                            if (item.cellData.FatheCol == 0 && item.cellData.FatherRow == 0)
                                            {
                                                item.SetItemMaskDisplay(true);
                                                item.DeactivateInput();
                                            }
                                            else
                                            {
                                                var fajhterItem = item.GetFatherItem();
                                                if (fajhterItem != null)
                                                {
                                                    List<FormItem> childItems =
                                                        fajhterItem.GetAllChildItem();
                                                    if (childItems.Count > 0)
                                                    {
                                                        for (int i = 0; i < childItems.Count; i++)
                                                        {
                                                            FormItem childItem = childItems[i];
                                                            if (childItem != null)
                                                            {
                                                                childItem.SetItemMaskDisplay(true);
                                                                childItem.DeactivateInput();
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
            }

            // After this, OnDrag skips mask drawing until the next OnBeginDrag arms _isDragging
            // again.
            if (form != null)
            {
                FormMouseEventHandler mouseHandler = form.TransModel.gameObject.GetComponent<FormMouseEventHandler>();
                if (mouseHandler != null)
                    mouseHandler.enabled = false;
                _isDragging = false;
            }
        }

        /// <summary>
        /// Ends any cell drag before checking for a selected form, so _isDragging is cleared even
        /// when the method returns early.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            _isDragging = false;

            if (FormModule.Instance.CurrentSelectedItemForm == null)
            {
                return;
            }

            bool isFormMesh = false;
            if (eventData.pointerCurrentRaycast.module != null)
            {
                if (eventData.pointerCurrentRaycast.gameObject != null)
                {
                    isFormMesh = eventData.pointerCurrentRaycast.module.GetComponent<Camera>() !=
                                 FormDisplayManager.Instance.MainCamera ||
                                 eventData.pointerCurrentRaycast.gameObject.tag == FormStrDef.TAG_FORM;
                }
                else
                {
                    isFormMesh = false;
                }
            }

            // A release over the form is forwarded directly. Otherwise the current table's handler
            // is enabled only for the OnPointerUpPrecisely call and then disabled again.
            if (isFormMesh)
            {
                MouseEventHandler formComp
                    = FormModule.Instance.CurrentSelectedItemForm.TransModel.GetComponent<FormMouseEventHandler>();
                if (formComp != null)
                    formComp.OnPointerUpPrecisely(eventData);
            }
            else
            {
                ItemFormComp form = FormDisplayManager.Instance.CurrentSelect;
                if (form != null)
                {
                    FormMouseEventHandler mouseHandler =
                        form.TransModel.gameObject.GetComponent<FormMouseEventHandler>();
                    if (mouseHandler != null)
                    {
                        mouseHandler.enabled = true;
                        mouseHandler.OnPointerUpPrecisely(eventData);
                        mouseHandler.enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Makes this table current, forwards the press to a non-form root's handler, and hides all
        /// masks. It then hands oldSelected to OnMouseDownForm, which uses it as the anchor for a
        /// shift-click extension.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData, SelectedItemCellData oldSelected)
        {
            FormDisplayManager.Instance.CurrentSelect = _form;


            ItemFormComp selectedForm = FormModule.Instance.CurrentSelectedItemForm;
            if (selectedForm != null)
            {
                if (selectedForm.Root != null)
                {
                    // A root tagged as a form is skipped here, because OnMouseDownForm below
                    // handles form presses.
                    if (!FormModule.Instance.CurrentSelectedItemForm.Root.CompareTag(FormStrDef.TAG_FORM))
                    {
                        MouseEventHandler formComp
                            = FormModule.Instance.CurrentSelectedItemForm.Root.GetComponent<MouseEventHandler>();
                        if (formComp != null)
                            formComp.OnPointerDownPrecisely(eventData);
                    }
                }
            }

            // Every mask is hidden on a new press, so the next drag starts from an unmasked table.
            FormDisplayManager.Instance.ShowAllFormItemMask(false);
            _selectedCellData.isRightBtnDown = false;

            ItemFormComp form = FormDisplayManager.Instance.CurrentSelect;
            if (form != null)
            {
                FormMouseEventHandler mouseHandler = form.TransModel.gameObject.GetComponent<FormMouseEventHandler>();
                if (mouseHandler != null)
                {
                    // The handler is enabled just for OnMouseDownForm and is left disabled
                    // afterwards.
                    mouseHandler.enabled = true;
                    mouseHandler.OnMouseDownForm(oldSelected);
                    mouseHandler.enabled = false;
                }
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {

        }


        /// <summary>
        /// Sets every coordinate to -1. Start then equals end, so the mask loops draw nothing, and
        /// the text-input coroutine rejects row and column values that are 0 or below.
        /// </summary>
        public void ClearSelectedData()
        {
            _selectedCellData.isRightBtnDown = false;
            _selectedCellData.isSelected = false;
            _selectedCellData.lastStartRow = -1;
            _selectedCellData.lastStartCol = -1;
            _selectedCellData.lastEndRow = -1;
            _selectedCellData.lastEndCol = -1;
            _selectedCellData.startRow = -1;
            _selectedCellData.startCol = -1;
            _selectedCellData.endCol = -1;
            _selectedCellData.endRow = -1;
        }
    }
}
