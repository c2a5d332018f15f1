/*
 * Turns KeyDown events seen in OnGUI into text input. A typed string goes to onInputString
 * subscribers at most once per frame, and only when no IME composition is in progress. A printable
 * key may then also start an edit of the focused object, unless the keyboard is hung up, a 3D text
 * input already has focus, or the state is Play. For a focused form, a multi-cell selection
 * collapses to its top-left cell, that cell is cleared and the key is handed to its text input.
 * For a focused text item, the input is opened and the key is passed on.
 */
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;
using UnityEngine;
using PriviZo.Form;
using PriviZo.Form.Drag;
using SylaTec;
using GalroRo;

namespace EltaTix
{
    /// <summary>
    /// 监听键盘输入
    /// </summary>
    class ListenTextKeyboard : MonoSingleton<ListenTextKeyboard>
    {
        /// <summary>
        /// 输入回调
        /// </summary>
        public System.Action<string> onInputString;

        public void Init()
        {
        }

        private void OnGUI()
        {
            if (Event.current.type == EventType.KeyDown)
            {
                //监听文本输入
                if (Input.inputString.Length > 0 && Input.compositionString.Length == 0)
                {
                    // OnGUI can run several times per frame while Input.inputString holds one
                    // string per frame, so the frame check keeps the same string from being sent
                    // twice.
                    if (!_inputFrameCount.Equals(Time.frameCount))
                    {
                        _inputFrameCount = Time.frameCount;
                        onInputString?.Invoke(Input.inputString);
                    }
                }

                // While the keyboard is hung up, the dispatch above still runs but no edit is
                // started.
                if (KeyboardInputControl.Instance.isHangUpKeyboard)
                {
                    return;
                }

                // Carry on only for a non-empty typed string, with no Enter pressed this frame and
                // no arrow key held; Ctrl+M always ends here.
                if (!(!string.IsNullOrEmpty(Input.inputString) && !Input.GetKeyDown(KeyCode.Return) &&
                    !Input.GetKeyDown(KeyCode.KeypadEnter) && !Input.GetKey(KeyCode.LeftArrow) &&
                    !Input.GetKey(KeyCode.RightArrow) && !Input.GetKey(KeyCode.UpArrow) && !Input.GetKey(KeyCode.DownArrow))
                    || (Input.GetKey(KeyCode.M) && (Input.GetKey(KeyCode.LeftControl)||Input.GetKey(KeyCode.RightControl))))
                {
                    return;
                }

                if(Text3DInputUtility.Instance.isFocus || PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                {
                    return; 
                }

                // Only form focus and text focus start an edit; any other focus drops the key.
                if (FocusControl.Instance.CurrentFocus is FocusItemForm)
                {
                    //文字输入对象获取
                    if (!string.IsNullOrEmpty(Input.inputString))
                    {
                        FocusItemForm itemForm = FocusControl.Instance.CurrentFocus as FocusItemForm;
                        ItemFormComp itemFormComp = GalroRo.FileManager.Instance.GetItem(itemForm.gameObject) as ItemFormComp;
                        if (itemFormComp != null && itemFormComp.FormItemDrag != null)
                        {
                            FormItemDrag.SelectedItemCellData cellData = itemFormComp.FormItemDrag.SelectedCellData;
                            // Only a selection spanning more than one cell is handled; a single
                            // selected cell does nothing here.
                            if (cellData.isSelected && (Mathf.Abs(cellData.startCol - cellData.endCol) > 0
                                    || Mathf.Abs(cellData.startRow - cellData.endRow) > 0))
                            {
                                // Rows and columns are 1-based, and both minima must be at least
                                // 1. For example, a selection from column 3, row 2 to column 1,
                                // row 4 collapses to column 1, row 2.
                                int startCol = Mathf.Min(cellData.startCol, cellData.endCol);
                                int startRow = Mathf.Min(cellData.startRow, cellData.endRow);
                                if (startCol > 0 && startRow > 0)
                                {
                                    cellData.endCol = cellData.startCol = startCol;
                                    cellData.endRow = cellData.startRow = startRow;

                                    itemFormComp.FormItemDrag.SelectedCellData = cellData;
                                    FormDisplayManager.Instance.ShowFormSelectBehaviour(itemFormComp);

                                    // The checks use >= because the lists are indexed with
                                    // startCol - 1 and startRow - 1.
                                    if (itemFormComp.VerticalContentList.Count >= startCol)
                                    {
                                        VerticalContent verticalContent = itemFormComp.VerticalContentList[startCol - 1];
                                        if (verticalContent.FormItemList.Count >= startRow)
                                        {
                                            //输入
                                            FormItem formItem = verticalContent.FormItemList[startRow - 1];
                                            // Clearing the paragraphs first makes the typed key
                                            // replace the cell's old text.
                                            formItem.itemFormCell.itemText.ParagraphInfo.Clear();
                                            FormDisplayManager.Instance.ShowTextInput(formItem);

                                            FlyingText3DInput input = formItem.itemFormCell.itemText.Root?.GetComponent<FlyingText3DInput>();
                                            if (input != null && input.IsFocus)
                                            {
                                                // Forwarding the current event makes the key that
                                                // started the edit the cell's first input.
                                                input.ProcessEvent(Event.current);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (FocusControl.Instance.CurrentFocus is FocusItemText)
                {
                    FocusItemText focus = FocusControl.Instance.CurrentFocus as FocusItemText;
                    ItemText itemText = GalroRo.FileManager.Instance.GetItem(focus.gameObject) as ItemText;
                    if (itemText != null)
                    {
                        //进入编辑状态
                        FlyingText3DInput input = Text3DInputUtility.Instance.ShowInput<FlyingText3DInput>(itemText);
                        if (input != null)
                        {
                            // After MoveTextEnd, the forwarded event delivers the key that opened
                            // the editor to the input.
                            input.MoveTextEnd(false);
                            input.ProcessEvent(Event.current);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Frame of the last onInputString dispatch; it is 0 before any dispatch.
        /// </summary>
        int _inputFrameCount = 0;
    }

}
