/*
 * Shows a 10×10 grid of cells for picking a table size and previews that table on the current
 * page. On enter it clones a hidden prefab into 100 FormEditItem cells and wires each cell's
 * enter, exit and click callbacks. Hovering a cell highlights every cell from index (0,0) up to
 * it, rewrites the title and resizes one preview form, which is created on the page on first use
 * and kept in _itemForm. A click commits that form and clears _itemForm. OnExit removes any
 * preview still held, restores the saved cell height and drops the state-transition handler.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using BaseData = PriviZo.DataProvider.BaseData;
using PriviZo.Form;
using GalroRo;
using SylaTec;
using MultiLanguage;
using Autofac;

namespace EltaTix
{
    /// <summary>
    /// 表格编辑窗口
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgformedit.ab")]
    class DlgFormEdit : DlgModelBase, IModal
    {
        /// <summary>
        /// Alpha is 0, so a cell in its normal state shows no highlight at all.
        /// </summary>
        private static Color NormalColor = new Color(1, 1f, 1, 0);
        private static Color HoverColor = new Color(0.4921875f, 0.8046875f, 0.95686f, 0.5f);
        private static Color PressColor = new Color(0.4921875f, 0.8046875f, 0.95686f, 0.75f);

        /// <summary>
        /// The grid is RowNum rows by ColumnNum columns, so OnEnter builds 100 cells.
        /// </summary>
        private const int RowNum = 10;
        private const int ColumnNum = 10;

        /// <summary>
        /// Every cell, added row by row; SetItemsColor finds cells by their stored column and row
        /// indices, not by their position in this list.
        /// </summary>
        private List<FormEditItem> _itemList = new List<FormEditItem>();
        private RectTransform _containerRT;
        private Text _txtTitle;
        private Transform _itemPrefab;

        /// <summary>
        /// The preview form on the current page. It is null until the first hover, and it is set
        /// back to null after a click so that OnExit does not remove a committed table.
        /// </summary>
        ItemFormComp _itemForm = null;

        /// <summary>
        /// FormSetting.CellHeight as it was on enter. OnExit writes it back, so any change to that
        /// global value while the dialog is open does not outlast the dialog.
        /// </summary>
        private float _tempFormCellHeight;
        protected override void OnEnter()
        {
            base.OnEnter();
            IsAutoClose = true;

            _tempFormCellHeight = FormSetting.CellHeight;

            _containerRT = transform.Find("Container") as RectTransform;
            _txtTitle = _containerRT.Find("Title/Text").GetComponent<Text>();
            _txtTitle.text = MultiLanguageDef.Title_Form_Insert;
            _itemPrefab = _containerRT.Find("Content/ItemPrefab");
            // The prefab is only a template; each clone is activated on its own below.
            _itemPrefab.gameObject.SetActive(false);

            Button btnInsert = _containerRT.Find("Button").GetComponent<Button>();
            btnInsert.onClick.AddListener(OnCustomInsert);
            Text txtInsert = btnInsert.transform.Find("Text").GetComponent<Text>();
            txtInsert.text = MultiLanguageDef.InsertTableEdit_InsertTitle;

            // i is the row and j the column, and SetData takes the column first.
            for (int i = 0; i < RowNum; ++i)
            {
                for (int j = 0; j < ColumnNum; ++j)
                {
                    GameObject itemGO = GameObject.Instantiate(_itemPrefab.gameObject);
                    itemGO.gameObject.SetActive(true);
                    // Passing false keeps the prefab's local layout values when the clone joins
                    // the grid's parent.
                    itemGO.transform.SetParent(_itemPrefab.parent, false);
                    FormEditItem formEditItem = itemGO.AddComponent<FormEditItem>();
                    formEditItem.SetData(j, i);
                    formEditItem.onMouseEnter = OnMouseEnterItem;
                    formEditItem.onMouseExit = OnMouseExitItem;
                    formEditItem.onMouseClick = OnMouseClickItem;
                    _itemList.Add(formEditItem);
                }
            }

            // Paired with the unsubscribe in OnExit; any state transition closes the dialog.
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;

            RegisterModal();
        }

        protected override void OnExit()
        {
            base.OnExit();
            FormSetting.CellHeight = _tempFormCellHeight;

            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;

            FormDisplayManager.Instance.IsPreView = false;

            // A preview is still held here only when the dialog closes without a click. It was
            // already added to the page, so it has to be removed from there and the page snapshot
            // refreshed.
            if (_itemForm != null && FileManager.Instance != null && FileManager.Instance.CurrentFile != null)
            {
                FileManager fileMgr = FileManager.Instance;
                PriviZo.PPTFile.FileInstance fileInstance = FileManager.Instance.CurrentFile;
                PriviZo.PPTPage.PageInstance pageInstance = FileManager.Instance.CurrentFile.CurrentPage;
                List<BaseData.BaseInstance> lstItems = new List<BaseData.BaseInstance>();
                lstItems.Add(_itemForm);
                fileMgr.RemoveItem(fileInstance, pageInstance, lstItems);
                RefreshSnapshot();
            }

            UnregisterModal();
        }

        public void SetAnchorPosition(Vector2 anchorPosition)
        {
            // Each coordinate is rounded to the nearest whole number, e.g. (12.6, -3.4) becomes
            // (13, -3).
            anchorPosition.x = Mathf.RoundToInt(anchorPosition.x);
            anchorPosition.y = Mathf.RoundToInt(anchorPosition.y);
            _containerRT.anchoredPosition = anchorPosition;
        }

        /// <summary>
        /// 自定义新建
        /// </summary>
        private void OnCustomInsert()
        {
            // Closing first runs OnExit, which removes any preview before the custom insert dialog
            // opens.
            CloseSelf();
            UIManager.Instance.Open<DlgFormInsert>();
        }

        private void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
            CloseSelf();
        }

        #region ItemFuncs

        private void OnMouseEnterItem(int columnIndex, int rowIndex)
        {
            SetItemsColor(columnIndex, rowIndex, HoverColor);
            // Indices are zero-based, so 1 is added to each. "X" gets the row count and "Y" the
            // column count; hovering column 2, row 4 gives X = 5 and Y = 3.
            _txtTitle.text = MultiLanguageManager.Instance.GetStringByID("InsertTable_numberTitle").Replace("X", (rowIndex + 1).ToString()).Replace("Y", (columnIndex + 1).ToString());
            RefreshForm(columnIndex + 1, rowIndex + 1);
            RefreshSnapshot();
        }

        private void OnMouseExitItem(int columnIndex, int rowIndex)
        {
            SetItemsColor(columnIndex, rowIndex, NormalColor);
            _txtTitle.text = MultiLanguageDef.Title_Form_Insert;
            // Shrinks the preview to 0×0 rather than removing it, so the next hover reuses the
            // same form.
            RefreshForm(0, 0);
            RefreshSnapshot();
        }

        /// <summary>
        /// If no page exists, _itemForm stays null, nothing is added and the dialog still closes.
        /// </summary>
        private void OnMouseClickItem(int columnIndex, int rowIndex)
        {
            SetItemsColor(columnIndex, rowIndex, PressColor);
            RefreshForm(columnIndex + 1, rowIndex + 1);
            if (_itemForm != null)
            {
                FormOperation.RegistWidthHeight(_itemForm, _itemForm.FormColumnCount, _itemForm.FormRowCount);
                _itemForm.UpdateCollider();
                _itemForm.SyncData();
                // Records the addition of the committed form through the resolved
                // ArtificialOperationItem.
                DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnAddItem(GalroRo.FileManager.Instance.CurrentFile, GalroRo.FileManager.Instance.CurrentFile.CurrentPage, this._itemForm);

                RefreshSnapshot();
                FormOperation.SelectFirstCell(_itemForm);
            }
            // Clearing the reference before CloseSelf stops OnExit from removing the table just
            // committed.
            _itemForm = null;
            CloseSelf();
        }

        /// <summary>
        /// The two passes split the grid. Cells inside the rectangle from (0,0) get the given color
        /// and all others are reset; for (2,1), the 6 cells in columns 0–2 and rows 0–1 are colored
        /// and the other 94 return to NormalColor.
        /// </summary>
        private void SetItemsColor(int columnIndex, int rowIndex, Color color)
        {
            IEnumerable<FormEditItem> items = _itemList.Where(a => a.ColumnIndex <= columnIndex && a.RowIndex <= rowIndex);
            foreach (var item in items)
            {
                item.SetColor(color);
            }

            items = _itemList.Where(a => a.ColumnIndex > columnIndex || a.RowIndex > rowIndex);
            foreach (var item in items)
            {
                item.SetColor(NormalColor);
            }
        }

        /// <summary>
        /// 刷新表格
        /// </summary>
        private void RefreshForm(int columnNum, int rowNum)
        {
            if (_itemForm == null)
            {
                _itemForm = CreateFormInScene();
            }
            // Preview mode stays on while the dialog is open; OnExit turns it off.
            FormDisplayManager.Instance.IsPreView = true;
            FormDisplayManager.Instance.RefreshColumnRow(_itemForm, columnNum, rowNum);

        }

        /// <summary>
        /// 在当前页创建预览表格
        /// </summary>
        private ItemFormComp CreateFormInScene()
        {
            // Returns null when there is no current file or page.
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                // Starts with 0 columns, 0 rows and empty lists; RefreshColumnRow gives it its
                // actual size later.
                ItemDataForm item = new ItemDataForm()
                {
                    Width = FormSetting.FormWidth,
                    FormColumnCount = 0,
                    FormRowCount = 0,
                    ColumnWidthList = new List<float>(),
                    RowHeightList = new List<float>(),
                    LimitHeightForStr = new List<float>(),
                    VerticalContentDataList = new List<VerticalContentData>()
                };
                ItemFormComp itemFormComp = new ItemFormComp(item);
                // The form is added to the page at once, which is why OnExit must remove an
                // uncommitted preview.
                FileManager.Instance.AddItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, itemFormComp);

                ItemHelper.AdaptionPosition(itemFormComp, FileManager.Instance.CurrentFile.CurrentPage.ListItems);

                FormOperation.AdjustFormSize(itemFormComp);

                // Sets x to minus half the form width and y to 200, and keeps z; with a form width
                // of 800, x is -400.
                itemFormComp.TransModel.localPosition = new Vector3(-FormSetting.FormWidth * 0.5f, 200, itemFormComp.TransModel.localPosition.z);

                return itemFormComp;
            }
            return null;
        }

        private void CloseSelf()
        {
            UIManager.Instance.Close(this);
        }

        /// <summary>
        /// 快照
        /// </summary>
        private void RefreshSnapshot()
        {
            // Snapshots the current page after each preview change, commit or removal.
            SylaTec.SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.CurrentPage);
        }

        #endregion

        #region BaseInterfaceFuncs

        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }

        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }

        #endregion
    }
}
