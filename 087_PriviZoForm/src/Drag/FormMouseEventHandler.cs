/*
 * Extends MouseEventHandler with table behaviour on pointer press and release. A press decides
 * whether to extend the selection with shift, show the multi-cell selection UI, or open 3D text
 * input on a single cell. The text input is opened by a coroutine that waits until the end of the
 * frame and then reads FormItemDrag's selection. It also sets the 3D text caret to the inverse of
 * the cell colour. FormItemDrag keeps this component disabled between calls, so drag updates
 * forwarded here are ignored while it is disabled.
 */
using System.Collections;
using PriviZo.Form;
using PriviZo.Form.Drag;
using PriviZo.FlyingText3D;
using UnityEngine;
using UnityEngine.EventSystems;
using PriviZo.Form.Events;

namespace PriviZo.Form.Drag
{
public class FormMouseEventHandler : MouseEventHandler
{
    /// <summary>
    /// Inverts the colour of the selected start row, or of row -1 when nothing is selected, to use
    /// as the caret colour. With a null drag nothing is changed.
    /// </summary>
    private void ChangeCareColor(FormItemDrag drag, ItemFormComp form)
    {
        if (drag != null)
        {
            int startRow = -1;
            if (drag.SelectedCellData.isSelected)
            {
                startRow = drag.SelectedCellData.startRow;
            }

            FlyingText3DInput.NeedChangeColor = true;
            Color32 color = form.GetCellColor(startRow);
            // Each channel is inverted and alpha is forced opaque. For example, a cell colour of
            // (200, 50, 0) gives a caret of (55, 205, 255, 255).
            FlyingText3DInput.CaretShowColor = new Color32((byte)(255 - color.r), (byte)(255 - color.g),
                (byte)(255 - color.b), 255);
        }
    }

    public void ChangeCareColor(ItemFormComp form, int id)
    {
        FlyingText3DInput.NeedChangeColor = true;
        Color32 color = form.GetCellColor(id);
        FlyingText3DInput.CaretShowColor = new Color32((byte)(255 - color.r), (byte)(255 - color.g),
            (byte)(255 - color.b), 255);
    }

    /// <summary>
    /// Stopping coroutines first keeps a pending WaitOneFrameShowTextInputForm from reopening input
    /// after it has been closed.
    /// </summary>
    public void DeactivateInputField()
    {
        StopAllCoroutines();
        if (FormModule.Instance.IsInputing)
            FormModule.Instance.FlyingTextInput.DeactivateInputField();
    }

    /// <summary>
    /// The cell that last had text input opened by WaitOneFrameShowTextInputForm.
    /// </summary>
    public FormItem curInputedTextItem = null;

    /// <summary>
    /// Opens text input on a single selected cell. The form and its FormItemDrag are captured
    /// before the wait, and the selection is read only after the end of the frame.
    /// </summary>
    IEnumerator WaitOneFrameShowTextInputForm()
    {
        ItemFormComp form = FormModule.Instance.CurrentSelectedItemForm;
        FormItemDrag drag = form.TransModel.GetComponent<FormItemDrag>();
        yield return new WaitForEndOfFrame();
        if (form != null)
        {
            if (form.TransModel != null)
            {
                if (drag != null)
                {
                    int row = -1;
                    int col = -1;
                    if (drag.SelectedCellData.isSelected)
                    {
                        if (drag.SelectedCellData.startRow != drag.SelectedCellData.endRow ||
                            drag.SelectedCellData.startCol != drag.SelectedCellData.endCol)
                        {
                            row = -1;
                            col = -1;
                        }
                        else
                        {
                            row = drag.SelectedCellData.startRow;
                            col = drag.SelectedCellData.startCol;
                        }

                        // Row and column are 1-based. A multi-cell selection leaves them at -1, so
                        // this check fails and no input opens.
                        if (row > 0 && row <= form.FormRowCount && col > 0 && col <= form.FormColumnCount)
                        {
                            VerticalContent vc = form.VerticalContentList[col - 1];
                            FormItem item = vc.FormItemList[row - 1];

                            // Input is shown only when the cell's text differs from FormModule's
                            // current edit text, so the same cell is not reopened.
                            if (FormModule.Instance.EditItemText != item.itemFormCell.itemText)
                                FormDisplayManager.Instance.ShowTextInput(item);

                            if (FormEventManager.Instance.SetIsInputingEvent != null)
                                FormEventManager.Instance.SetIsInputingEvent(true);
                            curInputedTextItem = item;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles a press on a table. It recolours the caret and, if the selection moved, raises
    /// SetIsInputingEvent(false) and closes any open input. It then either extends the selection
    /// with shift or queues text input.
    /// </summary>
    public void OnMouseDownForm(FormItemDrag.SelectedItemCellData oldSelected)
    {
        mouseEventType = MouseEventType.Down;
        ItemFormComp selectFrom = FormModule.Instance.CurrentSelectedItemForm;
        if (selectFrom == null||selectFrom.Root==null)
            return;

        FormItemDrag drag = selectFrom.Root.GetComponent<FormItemDrag>();
        ChangeCareColor(drag, selectFrom);
        if(drag ==null)
            return;
        FormItemDrag.SelectedItemCellData _tempSelectedData = drag.SelectedCellData;
        if (FormModule.Instance.CurrentSelectedItemForm != null)
        {
            if (selectFrom != null)
            {
                if (_tempSelectedData.isSelected)
                {
                    // A selection that differs from its last* corners means the editing target
                    // changed.
                    if (_tempSelectedData.startRow != _tempSelectedData.lastStartRow ||
                        _tempSelectedData.startCol != _tempSelectedData.lastStartCol ||
                        _tempSelectedData.endRow != _tempSelectedData.lastEndRow ||
                        _tempSelectedData.endCol != _tempSelectedData.lastEndCol)
                    {
                        if (FormEventManager.Instance.SetIsInputingEvent != null)
                            FormEventManager.Instance.SetIsInputingEvent(false);
                    }
                }
            }

            if (FormModule.Instance.IsInputing)
            {
                FormModule.Instance.FlyingTextInput.DeactivateInputField();
            }
                

            // Only a handler on an object tagged as a form performs selection and input.
            if (gameObject.CompareTag(FormStrDef.TAG_FORM))
            {
                bool isControlPress = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
                bool isShiftPress = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
                // Shift without control keeps the current end corner and moves the start to
                // oldSelected's start, so the rectangle runs from the old anchor to the new click.
                if (!isControlPress && isShiftPress)
                {
                    _tempSelectedData.startCol = oldSelected.startCol;
                    _tempSelectedData.startRow = oldSelected.startRow;
                    _tempSelectedData.isSelected = true;
                    drag.SetSelectedCellData(_tempSelectedData);
                    if (_tempSelectedData.startCol == _tempSelectedData.endCol &&
                        _tempSelectedData.startRow == _tempSelectedData.endRow)
                    {
                        StartCoroutine(WaitOneFrameShowTextInputForm());
                    }
                    else
                    {
                        FormDisplayManager.Instance.ShowFormSelectBehaviour(FormModule.Instance
                            .CurrentSelectedItemForm);
                    }
                }
                else
                {
                    StartCoroutine(WaitOneFrameShowTextInputForm());
                }
            }
        }
    }

    private void OnMouseOver()
    {
        mouseEventType = MouseEventType.Hover;
    }

    /// <summary>
    /// Drag updates pass to the base class only while this component is enabled and
    /// interactableDrag is set.
    /// </summary>
    internal override void OnDragPrecisely(PointerEventData eventData)
    {
        if (enabled && interactableDrag)
            base.OnDragPrecisely(eventData);
    }

    /// <summary>
    /// Turns off caret recolouring and re-allows drag forwarding, ready for the next gesture.
    /// </summary>
    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);

        FlyingText3DInput.NeedChangeColor = false;
        interactableDrag = true;
    }
}
}
