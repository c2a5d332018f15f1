/*
 * Creates a table from a typed row and column count. Each count has an input field and up/down
 * buttons with ButtonPressTimeClock, whose onTimingClock events step the value within 1..25.
 * Ending an edit clamps the typed value, and each change updates which step buttons can be
 * pressed. Confirming closes the dialog, then parses and clamps both counts, adds an empty form to
 * the current page, sizes it through a preview refresh, and then registers, records and selects
 * it. FormSetting.CellHeight is saved on enter and restored on exit.
 */
using UnityEngine;
using UnityEngine.UI;
using PriviZo.DataProvider;
using PriviZo.Form;
using ND3DPPTCommon;
using GalroRo;
using SylaTec;
using Autofac;

namespace EltaTix
{
    /// <summary>
    /// 表格输入窗口
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgforminsert.ab")]
    class DlgFormInsert : DlgModelBase
    {
        /// <summary>
        /// The 3×3 default shown when the dialog opens.
        /// </summary>
        private const int RowNum = 3;
        private const int ColumnNum = 3;

        /// <summary>
        /// Every count is kept in the range 1..25 by the buttons, by end-edit and by OnCreateForm.
        /// </summary>
        private const int MinNum = 1;
        private const int MaxNum = 25;

        private InputField _inputRow;
        private Text _txtRow;
        private ButtonPressTimeClock _btnRowUpClock;    //RowUp  
        private ButtonPressTimeClock _btnRowDownClock; //RowDown

        private InputField _inputColumn;
        private Text _txtColumn;
        private ButtonPressTimeClock _btnColumnUpClock; //ColumnUp
        private ButtonPressTimeClock _btnColumnDownClock; //ColumnDown

        private float _tempFormCellHeight;

        protected override void OnEnter()
        {
            base.OnEnter();

            // Restored in OnExit, so a change to this global value during creation does not last
            // past the dialog.
            _tempFormCellHeight = FormSetting.CellHeight;

            Transform trsContainer = transform.Find("Container");
            trsContainer.AddComponent<UIMiddleCenterAdapter>();

            Button btnClose = trsContainer.Find("BtnClose").GetComponent<Button>();
            btnClose.onClick.AddListener(OnCloseSelf);

            Transform btnRowUp = trsContainer.Find("InputGroup/RowInputField/BtnUp");
            _btnRowUpClock = btnRowUp.AddComponent<ButtonPressTimeClock>();
            _btnRowUpClock.onTimingClock.AddListener(OnRowUp);

            Transform btnRowDown = trsContainer.Find("InputGroup/RowInputField/BtnDown");
            _btnRowDownClock = btnRowDown.AddComponent<ButtonPressTimeClock>();
            _btnRowDownClock.onTimingClock.AddListener(OnRowDown);

            _inputRow = trsContainer.Find("InputGroup/RowInputField").GetComponent<InputField>();
            _inputRow.onValueChanged.AddListener(OnRowInputValueChange);
            _inputRow.onEndEdit.AddListener(OnRowInputEnd);
            // Setting text raises onValueChanged, which runs RefreshRowButton. The step buttons
            // are therefore created above before this default is written.
            _inputRow.text = RowNum.ToString();
            _txtRow = trsContainer.Find("InputGroup/TxtRow").GetComponent<Text>();

            Transform btnColumnUp = trsContainer.Find("InputGroup/ColumnInputField/BtnUp");
            _btnColumnUpClock = btnColumnUp.AddComponent<ButtonPressTimeClock>();
            _btnColumnUpClock.onTimingClock.AddListener(OnColumnUp);

            Transform btnColumnDown = trsContainer.Find("InputGroup/ColumnInputField/BtnDown");
            _btnColumnDownClock = btnColumnDown.AddComponent<ButtonPressTimeClock>();
            _btnColumnDownClock.onTimingClock.AddListener(OnColumnDown);

            _inputColumn = trsContainer.Find("InputGroup/ColumnInputField").GetComponent<InputField>();
            _inputColumn.onValueChanged.AddListener(OnColumnInputValueChange);
            _inputColumn.onEndEdit.AddListener(OnColumnInputEnd);
            _inputColumn.text = ColumnNum.ToString();
            _txtColumn = trsContainer.Find("InputGroup/TxtColumn").GetComponent<Text>();

            Button btnCancel = trsContainer.Find("BtnCancel").GetComponent<Button>();
            btnCancel.onClick.AddListener(OnCloseSelf);

            Button btnSure = trsContainer.Find("BtnSure").GetComponent<Button>();
            btnSure.onClick.AddListener(OnCreateForm);

            // Called last because the override measures _txtRow and _txtColumn and moves the input
            // fields, which must be assigned by now.
            SetLanguage();
        }

        protected override void OnExit()
        {
            base.OnExit();
            FormSetting.CellHeight = _tempFormCellHeight;
        }

        protected override void SetLanguage()
        {
            base.SetLanguage();

            // Takes the wider of the two labels, subtracts 68 and halves the result. Labels then
            // move left and inputs move right by that amount; widths 100 and 120 give (120 − 68) /
            // 2 = 26. A widest label under 68 gives a negative offset and moves the two sides
            // toward each other. Each call shifts from the current positions.
            float offSetX = _txtRow.preferredWidth > _txtColumn.preferredWidth ? _txtRow.preferredWidth : _txtColumn.preferredWidth;
            offSetX -= 68;
            offSetX /= 2;
            _txtRow.rectTransform.localPosition -= new Vector3(offSetX, 0, 0);
            _txtColumn.rectTransform.localPosition -= new Vector3(offSetX, 0, 0);
            _inputRow.transform.localPosition += new Vector3(offSetX, 0, 0);
            _inputColumn.transform.localPosition += new Vector3(offSetX, 0, 0);
        }

        #region Row

        private void OnRowUp()
        {
            int value;
            // Text that is not a number, or a value already at 25, is left as it is; the button
            // state is refreshed either way.
            if (int.TryParse(_inputRow.text, out value) && value < MaxNum)
            {
                // Writing the text also raises onValueChanged, so RefreshRowButton runs twice
                // here.
                _inputRow.text = ++value+"";
            }
            RefreshRowButton();
        }

        private void OnRowDown()
        {
            int value;
            if (int.TryParse(_inputRow.text, out value) && value > MinNum)
            {
                _inputRow.text = --value+"";
            }
            RefreshRowButton();
        }

        private void OnRowInputValueChange(string text)
        {
            RefreshRowButton();
        }

        private void OnRowInputEnd(string text)
        {
            int value;
            // A failed parse leaves 0, which the clamp turns into 1; "abc" becomes 1 and "40"
            // becomes 25.
            int.TryParse(text, out value);
            value = Mathf.Clamp(value, MinNum, MaxNum);
            // The value-change listener is removed while the clamped text is written and
            // RefreshRowButton is called once explicitly after.
            _inputRow.onValueChanged.RemoveListener(OnRowInputValueChange);
            _inputRow.text = value.ToString();
            _inputRow.onValueChanged.AddListener(OnRowInputValueChange);

            RefreshRowButton();
        }

        private void RefreshRowButton()
        {
            int value;
            // While the text does not parse, for example when it is empty during typing, both
            // buttons keep their previous state.
            if (int.TryParse(_inputRow.text, out value))
            {
                _btnRowUpClock.interactable = value < MaxNum;
                _btnRowDownClock.interactable = value > MinNum;
            }
        }

        #endregion

        #region Column

        /// <summary>
        /// The column handlers follow the same steps and limits as the row handlers.
        /// </summary>
        private void OnColumnUp()
        {
            int value;
            if (int.TryParse(_inputColumn.text, out value) && value < MaxNum)
            {
                _inputColumn.text = ++value+"";
            }

            RefreshColumnButton();
        }

        private void OnColumnDown()
        {
            int value;
            if (int.TryParse(_inputColumn.text, out value) && value > MinNum)
            {
                _inputColumn.text = --value+"";
            }

            RefreshColumnButton();
        }

        private void OnColumnInputValueChange(string text)
        {
            RefreshColumnButton();
        }

        private void OnColumnInputEnd(string text)
        {
            int value;
            // An unparsable entry becomes 0 and then clamps to 1.
            int.TryParse(text, out value);
            value = Mathf.Clamp(value, MinNum, MaxNum);
            _inputColumn.onValueChanged.RemoveListener(OnColumnInputValueChange);
            _inputColumn.text = value.ToString();
            _inputColumn.onValueChanged.AddListener(OnColumnInputValueChange);

            RefreshColumnButton();
        }

        private void RefreshColumnButton()
        {
            int value;
            if (int.TryParse(_inputColumn.text, out value))
            {
                _btnColumnUpClock.interactable = value < MaxNum;
                _btnColumnDownClock.interactable = value > MinNum;
            }
        }

        #endregion

        /// <summary>
        /// The dialog closes first; the input fields can still be read afterwards because their
        /// references are kept.
        /// </summary>
        private void OnCreateForm()
        {
            OnCloseSelf();

            int row;
            int.TryParse(_inputRow.text, out row);
            int column;
            int.TryParse(_inputColumn.text, out column);
            
            row = Mathf.Clamp(row, MinNum, MaxNum);
            column = Mathf.Clamp(column, MinNum, MaxNum);
            // Starts at 0×0 with empty lists; RefreshColumnRow sets the counts and sizes.
            ItemDataForm item = new ItemDataForm()
            {
                Width = FormSetting.FormWidth,
                FormColumnCount = 0,
                FormRowCount = 0,
                ColumnWidthList = new System.Collections.Generic.List<float>(),
                RowHeightList = new System.Collections.Generic.List<float>(),
                LimitHeightForStr = new System.Collections.Generic.List<float>(),
                VerticalContentDataList = new System.Collections.Generic.List<VerticalContentData>()
            };
            ItemFormComp itemFormComp = new ItemFormComp(item);
            FileManager.Instance.AddItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, itemFormComp);

            ItemHelper.AdaptionPosition(itemFormComp, FileManager.Instance.CurrentFile.CurrentPage.ListItems);

            // Preview mode is on only around AdjustFormSize and RefreshColumnRow, then turned off,
            // so the finished form is left in normal display.
            FormDisplayManager.Instance.IsPreView = true;
            FormOperation.AdjustFormSize(itemFormComp);
            FormDisplayManager.Instance.RefreshColumnRow(itemFormComp, column, row);
            FormDisplayManager.Instance.IsPreView = false;

            // Comes after the refresh because it reads the column and row counts that the refresh
            // set.
            FormOperation.RegistWidthHeight(itemFormComp, itemFormComp.FormColumnCount, itemFormComp.FormRowCount);
            itemFormComp.UpdateCollider();
            // Places the form at x = 0, y = 0 and keeps its z.
            itemFormComp.TransModel.localPosition = new Vector3(0, 0, itemFormComp.TransModel.localPosition.z);

            // Records the addition through the resolved ArtificialOperationItem before the first
            // cell is selected.
            Autofac.DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnAddItem(GalroRo.FileManager.Instance.CurrentFile, GalroRo.FileManager.Instance.CurrentFile.CurrentPage, itemFormComp);

            FormOperation.SelectFirstCell(itemFormComp);
        }

        private void OnCloseSelf()
        {
            UIManager.Instance.Close(this);
        }
    }
}
