/*
 * Provides a menu bar that edits the fill and the transparency of the selected form items.
 * Clicking either button opens a DlgFormFilling or DlgSlider dialog placed under the button and
 * seeded from the summary built by GetFormSelectFillingData. The dialog callbacks preview changes
 * through FormOperation and call StartRecord on the first change of a session. Cancel copies the
 * recorded form data back into the items, while commit passes the record to EndRecord.
 * Pointer-down and pointer-up listeners set flags that stop the button from reopening a dialog
 * that is already open. Selection changes refresh the percent label and whether the buttons are
 * enabled.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using PriviZo.Form;
using PriviZo.Form.Events;
using ND3DPPTCommon;
using SylaTec;
using EltaTix.UndoRedoOperations;
using PriviZo.Form.Drag;
using EltaTix.UI;

namespace EltaTix
{
    class FormSettingMenuBar : MenuBarBase
    {
        /// <summary>
        /// The Set methods on this instance receive only the new value and never the target items.
        /// </summary>
        private FormOperation _formOperation = new FormOperation();
        /// <summary>
        /// Holds the record from the latest StartRecord. Cancel restores forms from its
        /// StartRecordInfo, and commit hands it to EndRecord. It stays null until the first
        /// preview.
        /// </summary>
        private UndoRedoItemFormModify _undoRedo = null;
        /// <summary>
        /// Both the fill flow and the transparency flow share this flag. It is true from the first
        /// preview or slider change until cancel or commit, so StartRecord runs once per session.
        /// </summary>
        private bool _isPreview = false;

        private Button _btnFilling;
        private Button _btnTransparency;

        /// <summary>
        /// These flags are true when a pointer-down on the button found its dialog already open.
        /// The click that follows then returns without opening the dialog again.
        /// </summary>
        private bool _isMouseDownFilling = false;
        private bool _isMouseDownTransparency = false;
        //文本
        private Text _txtPercent;

        protected override void OnInitialise()
        {
            base.OnInitialise();
            // Either button can be null. For that reason the pointer listeners are attached only
            // after a null check.
            _btnFilling = BindButton("BtnChangeColor", OnChangeFilling);
            if (_btnFilling != null)
            {
                PointerDownEventListener.Get(_btnFilling.gameObject).AddListener(OnMouseDownFilling);
                PointerUpEventListener.Get(_btnFilling.gameObject).AddListener(OnMouseUpFilling);
            }
            _btnTransparency = BindButton("BtnChangeAlpha", OnChangeTransparency);
            if (_btnTransparency != null)
            {
                PointerDownEventListener.Get(_btnTransparency.gameObject).AddListener(OnMouseDownTransparency);
                PointerUpEventListener.Get(_btnTransparency.gameObject).AddListener(OnMouseUpTransparency);
            }

            _txtPercent = transform.Find("BtnChangeAlpha/TxtPercent").GetComponent<Text>();
        }

        protected override void SetLanguage()
        {
            base.SetLanguage();

            MouseHoverTip.AddMouseHoverTip(_btnFilling.gameObject, MultiLanguageDef.TIP_BtnChangeColor, TextAnchor.MiddleLeft, true);
            MouseHoverTip.AddMouseHoverTip(_btnTransparency.gameObject, MultiLanguageDef.TIP_BtnChangeAlpha, TextAnchor.MiddleLeft, true);
        }
        protected override void OnEnable()
        {
            base.OnEnable();
            // The listener is removed in OnDisable, so the panel reacts to cell selection only
            // while it is enabled.
            FormEventManager.Instance.AddSelectCellChangeListener(OnFormSelectCellChange);
            // Refreshing on enable picks up any selection change that happened while the panel was
            // disabled.
            RefreshPanel();
        }
        protected override void OnDisable()
        {
            base.OnDisable();
            FormEventManager.Instance.RemoverSelectCellChangeListener(OnFormSelectCellChange);
        }

        protected override void RefreshPanel()
        {
            base.RefreshPanel();
            UpdateTransparencyTip();
            ItemFormComp[] items = GetSelectedItems();
            // The buttons are enabled only when at least one form item is selected.
            InteractableAll(items != null && items.Length > 0);
        }


        #region 改变填充类型
        private void OnChangeFilling()
        {
            if (_isMouseDownFilling)
                return;

            // corners[0] is the bottom-left corner in world space. After conversion to screen
            // space, Screen.height is subtracted. For example, y = 900 on a 1080-pixel screen
            // becomes -180, which is the dialog position measured down from the top.
            Vector3[] corners = new Vector3[4];
            (_btnFilling.transform as RectTransform).GetWorldCorners(corners);
            Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[0]);
            screenPos.y -= Screen.height;

            //打开面板
            var dlg = UIManager.Instance.Open<DlgFormFilling>();
            if (dlg != null)
            {
                dlg.onPreview = OnPreviewFilling;
                dlg.onCancelPreview = OnCancelPreviewFilling;
                dlg.onSelect = OnSetFilling;
                // The callbacks are assigned before Set, and the dialog starts from the fill
                // summary of the current selection.
                dlg.Set(screenPos, GetFormSelectFillingData());
            }
        }
        private void OnMouseDownFilling(PointerEventData eventData)
        {
            _isMouseDownFilling = UIManager.Instance.GetExistDlg<DlgFormFilling>() != null;
        }
        private void OnMouseUpFilling(PointerEventData eventData)
        {
            // The reset waits until the end of the frame. The button click handled in the same
            // frame therefore still sees the flag.
            Task.CreateTask(WaitResetFilling(), true);
        }
        private IEnumerator WaitResetFilling()
        {
            yield return new WaitForEndOfFrame();
            _isMouseDownFilling = false;
        }
        /// <summary>
        /// Gathers the Filling of the relevant cells and reduces them to one value. When nothing is
        /// gathered, the result is FillingType.None with alpha 1.
        /// </summary>
        private DlgFormFilling.FillingData GetFormSelectFillingData()
        {
            DlgFormFilling.FillingData data = new DlgFormFilling.FillingData();
            data.fillType = FillingType.None;
            data.alpha = 1f;

            List<Filling> fillList = new List<Filling>();
            var selectedItems = GetSelectedItems();
            if (selectedItems != null)
            {
                // With several items selected, every cell of every item is gathered.
                if (selectedItems.Length > 1)
                {
                    //多个Item，获取它们填充第一个Cell的值
                    for (int i = 0; i < selectedItems.Length; i++)
                    {
                        for (int j = 0; j < selectedItems[i].FormColumnCount; j++)
                        {
                            for (int k = 0; k < selectedItems[i].FormRowCount; k++)
                            {
                                var item = selectedItems[i].VerticalContentList[j].FormItemList[k];
                                // A non-zero FatherRow makes the cell stand for its 1-based
                                // parent. For example, FatheCol 2 and FatherRow 3 read
                                // VerticalContentList[1].FormItemList[2].
                                if (item.cellData.FatherRow != 0)
                                {
                                    item = selectedItems[i].VerticalContentList[item.cellData.FatheCol-1].FormItemList[item.cellData.FatherRow-1];
                                }
                                fillList.Add(item.cellData.Filling);
                            }
                        }
                    }
                }
                else if (selectedItems.Length == 1)
                {   //单个Item
                    var item = selectedItems[0];
                    if (item.FormItemDrag != null)
                    {
                        var selected = item.FormItemDrag.SelectedCellData;
                        if (selected.isSelected)
                        {   //Form中使用了多个Cell
                            // These lines order the drag bounds so that start is never above end.
                            // For example, startCol 4 and endCol 2 become 2 and 4.
                            int startCol = selected.startCol > selected.endCol ? selected.endCol : selected.startCol;
                            int endCol = startCol == selected.startCol ? selected.endCol : selected.startCol;
                            int startRow = selected.startRow > selected.endRow ? selected.endRow : selected.startRow;
                            int endRow = startRow == selected.startRow ? selected.endRow : selected.startRow;
                            // The bounds are 1-based. A zero bound means no cell, and then nothing
                            // is gathered.
                            if (startRow > 0 && startCol > 0)
                            {
                                // Columns 2 to 4 map to indices 1, 2 and 3, because the upper
                                // bound is exclusive after the -1 shift.
                                for (int i = startCol - 1; i < endCol; i++)
                                {
                                    for (int j = startRow - 1; j < endRow; j++)
                                    {
                                        var formItem = item.VerticalContentList[i].FormItemList[j];
                                        if (formItem.cellData.FatherRow != 0)
                                        {
                                            formItem = item.VerticalContentList[formItem.cellData.FatheCol-1].FormItemList[formItem.cellData.FatherRow-1];
                                        }
                                        fillList.Add(formItem.cellData.Filling);
                                    }
                                }
                            }
                        }
                        else
                        {   //Form中使用了单个Cell
                            // Without a drag selection every cell is read directly, with no
                            // redirect to a parent cell.
                            for (int i = 0; i < item.FormColumnCount; i++)
                            {
                                for (int j = 0; j < item.FormRowCount; j++)
                                {
                                    var formItem = item.VerticalContentList[i].FormItemList[j];
                                    fillList.Add(formItem.cellData.Filling);
                                }
                            }
                        }
                    }

                }
            }

            // The first fill is the reference. Any differing type or value turns the result into
            // None, for example two Color fills of red and blue. The colour check ignores the
            // alpha channel. The alpha always comes from the first cell and is never compared.
            if (fillList.Count > 0)
            {   //将每个Form中的Cell填充值进行比较，得出最终填充值
                data.fillType = fillList[0].fillingType;
                data.color = fillList[0].color;
                data.gradient = fillList[0].gradientColor;
                data.texture = fillList[0].texture;
                data.alpha = fillList[0].alpha;
                for (int i = 1; i < fillList.Count; i++)
                {
                    var fill = fillList[i];
                    if (data.fillType != fill.fillingType)
                    {
                        data.fillType = FillingType.None;
                        break;
                    }
                    bool equal = true;
                    switch (data.fillType)
                    {
                        case FillingType.None:
                            break;
                        case FillingType.Color:
                            equal = data.color.r == fill.color.r && data.color.g == fill.color.g && data.color.b == fill.color.b;
                            break;
                        case FillingType.Gradient:
                            equal = data.gradient.Equal(fill.gradientColor);
                            break;
                        case FillingType.Texture:
                            equal = data.texture.Equal(fill.texture);
                            break;
                    }
                    if (!equal)
                    {
                        data.fillType = FillingType.None;
                        break;
                    }
                }

            }


            return data;
        }

        private void OnPreviewFilling(DlgFormFilling.FillingData data)
        {
            if (!_isPreview)
            {
                _isPreview = true;
                StartRecord();
            }

            // Cell highlight masks stay hidden while previewing. Cancel and commit show them
            // again.
            ShowCellHighlight(false);
            switch (data.fillType)
            {
                case FillingType.None:
                    break;
                case FillingType.Color:
                    _formOperation.SetFormCellColor(data.color);
                    break;
                case FillingType.Gradient: //渐变
                    _formOperation.SetFormCellGradient(data.gradient);
                    break;
                case FillingType.Texture: //贴图
                    _formOperation.SetFormCellTexture(data.texture);
                    break;
            }
        }
        /// <summary>
        /// Reverts a preview. A clone of each recorded ItemDataForm is copied into the live item,
        /// so the record's own copy is not handed over. Then text height and position are
        /// recalculated with the upper-left corner held fixed.
        /// </summary>
        private void OnCancelPreviewFilling(DlgFormFilling.FillingData data)
        {
            _isPreview = false;
            ShowCellHighlight(true);
            if (_undoRedo != null && _undoRedo.StartRecordInfo.formItem != null)
            {
                for (int i = 0; i < _undoRedo.StartRecordInfo.formItem.Count; i++)
                {   //undo还原数据
                    var dataForm = _undoRedo.StartRecordInfo.formData[i].Clone() as ItemDataForm;
                    Tools.CopyField(dataForm, _undoRedo.StartRecordInfo.formItem[i].itemDataForm);
                    //undo还原显示
                    FormDisplayManager.Instance.RefCellTextHeight(_undoRedo.StartRecordInfo.formItem[i]);
                    FormDisplayManager.Instance.ReCalcFormPosition(_undoRedo.StartRecordInfo.formItem[i], FormDisplayManager.eFixedFormCorner.eFixedUpperLeft, false, true);
                }
            }
        }
        /// <summary>
        /// Commits the previewed fill. The record opened by the first preview is closed so that the
        /// change becomes one undo step.
        /// </summary>
        private void OnSetFilling(DlgFormFilling.FillingData data)
        {
            _isPreview = false;
            ShowCellHighlight(true);
            FormOperation.EndRecord(_undoRedo);
        }
        #endregion


        #region 改变透明度
        void OnChangeTransparency()
        {
            if (_isMouseDownTransparency)
                return;

            Vector3[] corners = new Vector3[4];
            (_btnTransparency.transform as RectTransform).GetWorldCorners(corners);
            Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[0]);
            screenPos.y -= Screen.height;

            //打开面板
            var dlg = UIManager.Instance.Open<DlgSlider>();
            if (dlg != null)
            {
                dlg.onValueChange = OnTransparencyChange;
                dlg.onValueChangeEnd = OnTransparencyChangeEnd;
                // The slider works in transparency, which is 1 - alpha. For example, an alpha of
                // 0.25 opens the slider at 0.75.
                dlg.Set(1 - GetFormSelectFillingData().alpha, screenPos);
            }
        }
        private void OnMouseDownTransparency(PointerEventData eventData)
        {
            _isMouseDownTransparency = UIManager.Instance.GetExistDlg<DlgSlider>() != null;
        }
        private void OnMouseUpTransparency(PointerEventData eventData)
        {
            Task.CreateTask(WaitResetTransparency(), true);
        }
        private IEnumerator WaitResetTransparency()
        {
            yield return new WaitForEndOfFrame();
            _isMouseDownTransparency = false;
        }
        //更新百分比的显示
        private void UpdateTransparencyTip()
        {
            var data = GetFormSelectFillingData();
            float alpha = data.alpha;
            // The label shows transparency as a percentage. For example, an alpha of 0.25 shows as
            // 75%.
            _txtPercent.text = Mathf.RoundToInt((1 - alpha) * 100) + "%";
        }


        /// <summary>
        /// Each slider move applies opacity 1 - value as a preview and updates the label. The first
        /// move of a session also starts the undo record.
        /// </summary>
        private void OnTransparencyChange(float value)
        {
            if (!_isPreview)
            {
                _isPreview = true;
                StartRecord();
            }
            ShowCellHighlight(false);
            _formOperation.SetItemOpacity(1 - value);
            UpdateTransparencyTip();
        }
        /// <summary>
        /// The final slider value is applied once more before the record is closed.
        /// </summary>
        private void OnTransparencyChangeEnd(float value)
        {
            _isPreview = false;
            ShowCellHighlight(true);
            _formOperation.SetItemOpacity(1 - value);
            UpdateTransparencyTip();
            FormOperation.EndRecord(_undoRedo);
        }
        #endregion

        /// <summary>
        /// 设置Cell高亮蒙版是否显示
        /// </summary>
        private void ShowCellHighlight(bool show)
        {
            // While the 3D text input has focus, the masks are left as they are.
            if (Text3DInputUtility.Instance.isFocus)
                return;
            var items = GetSelectedItems();
            // Masks are toggled only when a single form item is selected and it has more than one
            // selected cell.
            if (items != null && items.Length == 1)
            {
                var fromItems = items[0].GetSelectedFormItemList();
                if (fromItems != null && fromItems.Count > 1)
                {
                    fromItems.ForEach(x => x.SetItemMaskDisplay(show));
                }
            }
        }
        private void StartRecord()
        {
            // Only items whose itemDataForm is marked IsRealItem are recorded.
            _undoRedo = FormOperation.StartRecord(GetSelectedItems().Where(x => x.itemDataForm.IsRealItem).ToList());
        }

        private void OnFormSelectCellChange(FormItemDrag.SelectedItemCellData cellData)
        {
            RefreshPanel();
        }


        /// <summary>
        /// Filters the current selection down to ItemFormComp. It returns null rather than an empty
        /// array when nothing, or no form, is selected, which is why callers check for null.
        /// </summary>
        private ItemFormComp[] GetSelectedItems()
        {
            ItemFormComp[] items = null;
            var objs = Autofac.DependencyInjection.Container.Resolve<SylaTec.ItemSelection>().GetSelectedItems();
            if (objs != null)
            {
                var formItems = objs.Where(x => x is ItemFormComp).ToArray();
                if (formItems.Length > 0)
                {
                    items = new ItemFormComp[formItems.Length];
                    for (int i = 0; i < formItems.Length; ++i)
                    {
                        items[i] = formItems[i] as ItemFormComp;
                    }
                }
            }
            return items;
        }
    }
}
