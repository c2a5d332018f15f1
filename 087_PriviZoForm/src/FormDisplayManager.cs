/*
 * Lays out and redraws the cells and grid lines of table forms, and tracks which forms are
 * selected, behind one lazily created shared instance. UpdateData keeps each form's per-column
 * cell data and displayed cell items in step with its column and row counts, and places every item
 * from running sums of column widths and row heights. It then places pooled line objects for the
 * outer border and for the inner boundaries, leaving out boundaries inside merged cells. Row
 * heights are the larger of the stored row height and a text-driven limit, so text edits go
 * through ChangeCellHeight, which updates that limit and calls ReCalcFormPosition; that reruns the
 * layout and shifts the form so a chosen corner keeps its place. Preview mode replaces per-form
 * sizes with FormSetting defaults, and the gizmo drag calls are passed to one FormDragBase.
 */
using DG.Tweening;
using PriviZo.Form.Drag;
using PriviZo.Form.Events;
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.Form
{
    /// <summary>  
    /// 表格展示数据管理者  
    /// </summary>  
    public class FormDisplayManager
    {
        /// <summary>
        /// Stays null until Instance is first read, and is then created once and reused for the
        /// rest of the run.
        /// </summary>
        private static FormDisplayManager _instance;
        /// <summary>
        /// When true, GetCellWidth and GetCellHeight ignore the form's own width and height lists
        /// and use the FormSetting defaults.
        /// </summary>
        private bool _isPreView = false; //是否预览模式  
        /// <summary>
        /// Assigned once in the private constructor and readonly, so every gizmo and form-drag call
        /// below reaches this same FormDragBase object.
        /// </summary>
        private readonly FormDragBase _currentGizmosDrag; //Gizmos拖动管理者  
        private ItemFormComp _currentSelect; //当前选中的form  
        /// <summary>
        /// Set by ShowTextInput; On3DTextValueChanged only reacts to text changes whose transform
        /// matches this cell's text.
        /// </summary>
        public FormItem CurrentEditeCell;
        /// <summary>
        /// Cache behind MainCamera; it stays null until the getter first needs a camera or a caller
        /// sets one.
        /// </summary>
        private Camera _mainCamera;


        public  static FormDisplayManager Instance
        {
            // The first read creates the instance through the private constructor; later reads
            // return the same object.
            get { return _instance ?? (_instance = new FormDisplayManager()); }
        }

        public bool IsPreView
        {
            get { return _isPreView; }
            set { _isPreView = value; }
        }
        /// <summary>  
        /// 当前选中的form，只表示当前选中的，不代表正在编辑的  
        /// </summary>  
        public ItemFormComp CurrentSelect
        {
            get { return _currentSelect; }
            set
            {
                // The old form's masks and inputs are cleared only when moving from one non-null
                // form to a different non-null form; setting null, or setting the same form again,
                // leaves the old form's cells as they are.
                if (_currentSelect != null && value != null && _currentSelect != value)
                    ClearFormSelectBehaviour(_currentSelect);
                _currentSelect = value;
            }
        }

        /// <summary>  
        /// 当前正在编辑的item form  
        /// </summary>  
        public ItemFormComp CurrentEditeForm
        {
            // Read from FormModule on every access and never stored here, so it can differ from
            // CurrentSelect.
            get { return FormModule.Instance.CurrentSelectedItemForm; }
        }

        /// <summary>
        /// Filled by AddCurrentSelectedList; the constructor gives it an empty list so the foreach
        /// there can run on first use.
        /// </summary>
        public List<ItemFormComp> CurrentSelectedList
        {
            get;
            set;
        }

        public FormDragBase CurrentGizmosDrag
        {
            get { return _currentGizmosDrag; }
        }

        public Camera MainCamera
        {
            get
            {
                // Unity's overloaded null check is also true for a destroyed camera, so a
                // destroyed or missing cached camera is looked up again through Camera.main.
                if (_mainCamera == null)
                    _mainCamera = Camera.main;
                return _mainCamera;
            }
            set { _mainCamera = value; }
        }

 
        /// <summary>
        /// Private, so Instance is the only way to get an object of this class.
        /// </summary>
        private FormDisplayManager()
        {
            _currentGizmosDrag = new FormDragBase();
            // The auto-property starts out null, so this check is what gives the selection list
            // its first empty value.
            if (CurrentSelectedList == null)
            {
                CurrentSelectedList = new List<ItemFormComp>();
            }
        }

        #region Gizmos拖动操作  

        /// <summary>  
        /// Gizmos开始拖动事件  
        /// </summary>  
        public void GizmosDragBegin(Transform trans, Vector3 mousePosition, GizmoOperateDirection curScaleBallIndex)
        {
            // GizmosDragBegin, GizmosOnDrag, GizmosOnEndDrag and OnEndFormDrag all go to the same
            // FormDragBase object, so a begin, its drags and its end act on one shared object.
            if (_currentGizmosDrag != null)
                _currentGizmosDrag.BeginDrag(trans, mousePosition, curScaleBallIndex);
        }

        /// <summary>  
        /// Gizmos拖动过程  
        /// </summary>  
        /// <param name="mousePosition"></param>  
        /// <param name="curScaleBallIndex"></param>  
        public void GizmosOnDrag(Vector3 mousePosition, GizmoOperateDirection curScaleBallIndex, Vector3 panelCrossPoint, Vector3 scaleTargetPosition, GizmoOperateDirection dir,
                                        Vector3 upDireciton, Vector3 dragDirection, GizmoOperateDirection reverseGizmoOperateDirection, Vector3 upDireciton2, Vector3 dragDirection2, GizmoOperateDirection reverseGizmoOperateDirection2)
        {
            // All eleven arguments are passed on in the same order without change.
            if (_currentGizmosDrag != null)
                _currentGizmosDrag.OnDrag(mousePosition, curScaleBallIndex, panelCrossPoint, scaleTargetPosition, dir, upDireciton, dragDirection, reverseGizmoOperateDirection, upDireciton2, dragDirection2, reverseGizmoOperateDirection2);
        }

        /// <summary>  
        /// Gizmos拖动结束  
        /// </summary>  
        /// <param name="curScaleBallIndex"></param>  
        public void GizmosOnEndDrag(GizmoOperateDirection curScaleBallIndex)
        {
            if (_currentGizmosDrag != null)
                _currentGizmosDrag.OnEndDrag(curScaleBallIndex);
        }

        /// <summary>  
        /// form缩放拖动结束  
        /// </summary>  
        public void OnEndFormDrag(GizmoOperateDirection curScaleBallIndex, Vector2 scales, ItemFormComp form)
        {
            if (_currentGizmosDrag != null)
                _currentGizmosDrag.OnEndFormDrag(curScaleBallIndex, scales, form);
        }

        #endregion

        /// <summary>  
        /// 预览模式下创建一个预览的form  
        /// </summary>  
        [System.Obsolete("Please don't use this.")]
        public void OnCreateForm()
        {
            // Marked obsolete. It clears the current selection through the event manager, enters
            // preview mode, builds a form with zero rows at the default width, selects it, raises
            // the page-parse event, and then moves the form left by half the default width and up
            // by the edit height setting.
            FormEventManager.Instance.InvokeClearSelectionEvent();
            IsPreView = true;
            //创建一个Item并显示  
            ItemFormComp comp = new ItemFormComp();
            //形态预览按钮需要0行  
            comp.itemDataForm.Height = 0;
            // With a height of zero the layout loop creates no rows, so only columns exist until a
            // row count is set.
            comp.itemDataForm.Width = FormSetting.FormWidth;

            // Going through the property lets its setter clear the masks of any form that was
            // selected before.
            CurrentSelect = comp;
            if (FormEventManager.Instance.PageParseItemEvent != null)
                FormEventManager.Instance.PageParseItemEvent.Invoke(comp, true);

            //设置表格位置为居中显示  
            comp.TransModel.localPosition = new Vector3(comp.TransModel.localPosition.x - FormSetting.FormWidth / 2f,
                comp.TransModel.localPosition.y + FormConfig.EDIT_Height_SETTING, comp.TransModel.localPosition.z);
        }

        /// <summary>  
        /// 更新表格的显示数据  
        /// </summary>  
        /// <param name="mItemForm">表格</param>  
        /// <param name="isChangeFormat">是否是改变样式，如果是改变样式，则清空单元格的样式配置</param>  
        /// <param name="isClear">是否需要清空改列</param>  
        public void UpdateFormDisplay(ItemFormComp mItemForm, bool isChangeFormat, bool isClear)
        {
            // Thin wrapper: it passes both flags to UpdateData unchanged.
            UpdateData(mItemForm, isChangeFormat, isClear);
        }

        /// <summary>  
        /// 更新form数据  
        /// </summary>  
        public void UpdateData(ItemFormComp mItemForm, bool isChangeFormat, bool isClear)
        {
            // x adds up column widths and ends as the table width; y goes back to 0 for each
            // column and adds up that column's row heights, so at the end it holds the full table
            // height, or 0 when there are no columns.
            float x = 0;
            float y = 0;
            VerticalContent vc;
            VerticalContentData vcd;
            // These starting values are overwritten inside the loop before they are read.
            float cellWidth = FormSetting.MinCellWidth;
            float cellHeight = FormSetting.CellHeight;
            //清除多余列  
            if (isClear)
            {
                // Extra columns are cleared from the highest index down but stay in the list. With
                // 5 columns built and a count of 3, i runs 5 and then 4, clearing indexes 4 and 3.
                if (mItemForm.VerticalContentList.Count > mItemForm.FormColumnCount)
                {
                    for (int i = mItemForm.VerticalContentList.Count; i > mItemForm.FormColumnCount; i--)
                    {
                        mItemForm.VerticalContentList[i - 1].ClearUp();
                    }
                }
            }

            // Both the data list and the displayed list grow on demand, so after this loop each
            // holds at least FormColumnCount entries, and existing entries are reused by index.
            for (int j = 0; j < mItemForm.FormColumnCount; j++)
            {
                if (mItemForm.itemDataForm.VerticalContentDataList.Count > j)
                {
                    vcd = mItemForm.itemDataForm.VerticalContentDataList[j];
                }
                else
                {
                    vcd = new VerticalContentData();
                    mItemForm.itemDataForm.VerticalContentDataList.Add(vcd);
                }

                if (mItemForm.VerticalContentList.Count > j)
                {
                    vc = mItemForm.VerticalContentList[j];
                }
                else
                {
                    vc = new VerticalContent();
                    mItemForm.VerticalContentList.Add(vc);
                }

                // Column numbers given to the view are 1-based, while j is 0-based.
                vc.ColNum = j + 1;
                cellWidth = GetCellWidth(mItemForm, j);
                // x is advanced before the rows are placed, so x - cellWidth is this column's left
                // edge.
                x += cellWidth;
                // y restarts for each column because every column runs through the same row
                // heights.
                y = 0f;

                for (int k = 0; k < mItemForm.FormRowCount; k++)
                {
                    // y is advanced before the item is registered, so -y is the lower edge of the
                    // cell. With widths 100 and 120 and row heights 30 and 40, the cell in column
                    // 2, row 2 gets x = 220 - 120 = 100 and y = -70.
                    cellHeight = GetCellHeight(mItemForm, k);
                    y += cellHeight;
                    CellData cd;

                    // Cell data for a row is created on demand, so a newly added row gets a
                    // default CellData before it is drawn.
                    if (vcd.FormCellDataList.Count > k)
                    {
                        cd = vcd.FormCellDataList[k];
                    }
                    else
                    {
                        cd = new CellData();
                        vcd.FormCellDataList.Add(cd);
                    }

                    FormItem item;

                    if (vc.FormItemList.Count > k)
                    {
                        item = vc.FormItemList[k];
                    }
                    else
                    {
                        // A new displayed cell is bound to this form as it is built; existing
                        // items are reused by index.
                        item = new FormItem(mItemForm);
                        vc.FormItemList.Add(item);
                    }

                    //解决格式刷问题  
                    if (isChangeFormat)
                    {
                        //仅设置必要的属性，单元格的其他属性不需要忽略，因为不会有影响  
                        cd.Filling.fillingType = FillingType.Color;
                        // Only when the format flag is set does each visited cell lose its stored
                        // bold, italic and colour flags and get an opaque colour fill.
                        cd.Filling.alpha = 1;
                        cd.IsSetTextBoldFormat = false;
                        cd.IsSetTextItalicFormat = false;
                        cd.IsSetTextColor = false;
                    }

                    //cd表示单元格数据，item表示格子中显示的3dItem  
                    item.RegistData(x - cellWidth, -y, j + 1, k + 1);
                }

                //清除多余行  
                if (vc.FormItemList.Count > mItemForm.FormRowCount && isClear)
                {
                    // Runs from the last item down to the row count, clearing each extra item
                    // while leaving it in the list.
                    for (int i = vc.FormItemList.Count; i > mItemForm.FormRowCount; i--)
                    {
                        if (vc.FormItemList.Count >= i)
                        {
                            vc.FormItemList[i - 1].ClearUp();
                        }
                    }
                }
            }

            // TableSize must be set before the outer border lines are placed, because
            // ChangeOuterPartingLineState reads it.
            mItemForm.TableSize = new Vector2(x, y);

            // A form with no columns or no rows gets its four border lines switched off. Otherwise
            // they are placed around TableSize.
            if (mItemForm.FormColumnCount == 0 || mItemForm.FormRowCount == 0)
            {
                //没有行列数要影藏表格  
                ChangeOuterPartingLineState(mItemForm, false);
            }
            else
            {
                //显示表格  
                ChangeOuterPartingLineState(mItemForm, true);
            }

            //更新纵线  
            UpdateVerticalPartingLine(mItemForm);
            //横线更新  
            UpdateHorizontalPartingLine(mItemForm);
        }

        /// <summary>
        /// Draws the inner vertical lines. For each boundary on the right of column j (the last
        /// column is skipped), it gathers runs of consecutive rows whose cell in column j neither
        /// spans extra columns nor is covered by a merge, and draws one line per run. Line objects
        /// come from vertPartingLines in order and are reused; any left over are hidden at the end.
        /// </summary>
        private void UpdateVerticalPartingLine(ItemFormComp mItemForm)
        {
            // Despite its name this is a horizontal offset: the sum of widths of columns 0 to j,
            // which is the x of the boundary being drawn.
            float tmpTotalHeight = 0;
            int index = 0;
            VerticalContentData vcd;
            Color partingLineColor = (Color)mItemForm.Style.IntervalColumnPartLineColor;

            int j, endRow;
            for (j = 0; j < mItemForm.FormColumnCount - 1; j++)
            {
                //一共判断多少列  
                tmpTotalHeight += GetCellWidth(mItemForm, j);
                vcd = mItemForm.itemDataForm.VerticalContentDataList[j];
                List<IntRangeInfo> rangeList = new List<IntRangeInfo>();
                // -1 marks an empty run; the first row that qualifies starts a run.
                IntRangeInfo rangeInfo = new IntRangeInfo(-1, -1);

                //这里只是计算纵向分割线，不需要把每一个格子都绘制纵向分割线，只需要绘制头格子纵向分割线，就等于可以做到横向合并操作  
                //所要的结果是求得某一列的请他没有合并单元格的最大连续范围的区间  
                for (endRow = 0; endRow < mItemForm.FormRowCount; endRow++)
                {
                    // FatheCol is read as 0 for a cell that no merge covers, and ContiansAddColumn
                    // is 0 for a cell that spans no extra columns; a boundary line is drawn only
                    // where both hold.
                    if (vcd.FormCellDataList[endRow].ContiansAddColumn == 0 &&
                    vcd.FormCellDataList[endRow].FatheCol == 0)
                    {
                        if (rangeInfo.startIndex == -1)
                        {
                            rangeInfo.startIndex = endRow;
                            rangeInfo.endIndex = endRow;
                        }
                        else
                        {
                            // A qualifying row right after the run extends it; after a gap, the
                            // finished run is stored and a new run starts here. With qualifying
                            // rows 0, 1, 3 and 4 the runs are [0,1] and [3,4].
                            if (rangeInfo.endIndex + 1 == endRow)
                            {
                                rangeInfo.endIndex = endRow;
                            }
                            else
                            {
                                rangeList.Add(rangeInfo);
                                rangeInfo = new IntRangeInfo(endRow, endRow);
                            }
                        }
                    }
                }

                //如果最后一个没有被添加进去  
                if (rangeInfo.startIndex != -1)
                {
                    // The last open run is never stored inside the loop, so it is added here.
                    rangeList.Add(rangeInfo);
                }

                //完成一列分割线的绘制  
                for (int i = 0; i < rangeList.Count; ++i)
                {
                    rangeInfo = rangeList[i];

                    //计算出指定区域的高度  
                    float tmpHeight = 0;

                    for (int m = rangeInfo.startIndex; m <= rangeInfo.endIndex; m++)
                    {
                        tmpHeight += GetCellHeight(mItemForm, m);
                    }

                    // tmpY adds the heights of the rows above the run to the run's own height,
                    // which gives the run's lower edge. With row heights 30, 40 and 50 and run
                    // [1,2], the line is 90 high and sits at y = -120.
                    float tmpY = tmpHeight;

                    for (int k = 0; k < rangeInfo.startIndex; k++)
                    {
                        tmpY += GetCellHeight(mItemForm, k);
                    }

                    MonPartingLine ml = null;

                    // Line objects are reused by index. A destroyed entry (Unity null) is removed
                    // from the list and a new line is appended at the end in its place.
                    if (index < mItemForm.vertPartingLines.Count)
                    {
                        ml = mItemForm.vertPartingLines[index];

                        if (ml == null)
                        {
                            mItemForm.vertPartingLines.RemoveAt(index);
                        }
                        else
                        {
                            ml.gameObject.SetActive(true);
                        }
                    }

                    if (ml == null)
                    {
                        ml = CreatePartingLine(mItemForm, FormConfig.VertLine);
                        mItemForm.vertPartingLines.Add(ml);
                    }

                    // RowId and ColumnId are 1-based and name the first row of the run and the
                    // column to the left of the line.
                    ml.RowId = rangeInfo.startIndex + 1;
                    ml.ColumnId = j + 1;
                    ml.PartingLineType = PartingLineType.Column;
                    ml.transform.SetParent(mItemForm.PartingLineGrid, false);
                    ml.Img.color = partingLineColor;
                    ml.mRectTransform.sizeDelta = new Vector2(mItemForm.Style.NormalPartLineWidth, tmpHeight);
                    // Shifted left by half the line width around the column boundary, and both
                    // coordinates are rounded to whole units.
                    ml.mRectTransform.anchoredPosition = new Vector2(Mathf.RoundToInt(tmpTotalHeight - mItemForm.Style.NormalPartLineWidth * 0.5f),
                     Mathf.RoundToInt(-tmpY));
                    index++;
                }
            }

            // Lines beyond those used in this pass are hidden rather than destroyed, so a later
            // pass can show them again.
            for (int m = index; m < mItemForm.vertPartingLines.Count; ++m)
            {
                mItemForm.vertPartingLines[m].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Draws the inner horizontal lines in the same way as the vertical pass, but per row
        /// boundary: for each row i except the last, it finds runs of consecutive columns whose
        /// cell in row i neither spans extra rows nor is covered by a merge. The run that starts at
        /// column 0 under the first row can use the separate big-line pool when
        /// FirstRowPartingLineIsBigSize is set.
        /// </summary>
        private void UpdateHorizontalPartingLine(ItemFormComp mItemForm)
        {
            // Sum of row heights up to and including row i, which is the y of the boundary below
            // that row.
            float tmpTotalHeight = 0;
            int index = 0;
            int index2 = 0;

            VerticalContentData vcd;

            int i, endRow;

            for (i = 0; i < mItemForm.FormRowCount - 1; i++)
            {
                tmpTotalHeight += GetCellHeight(mItemForm, i);

                List<IntRangeInfo> rangeList = new List<IntRangeInfo>();
                IntRangeInfo rangeInfo = new IntRangeInfo(-1, -1);

                // Despite its name, endRow steps through columns here.
                for (endRow = 0; endRow < mItemForm.FormColumnCount; endRow++)
                {
                    vcd = mItemForm.itemDataForm.VerticalContentDataList[endRow];

                    if (vcd.FormCellDataList[i].ContiansAddRow == 0 &&
                        vcd.FormCellDataList[i].FatherRow == 0)
                    {
                        if (rangeInfo.startIndex == -1)
                        {
                            rangeInfo.startIndex = endRow;
                            rangeInfo.endIndex = endRow;
                        }
                        else
                        {
                            if (rangeInfo.endIndex + 1 == endRow)
                            {
                                rangeInfo.endIndex = endRow;
                            }
                            else
                            {
                                rangeList.Add(rangeInfo);
                                rangeInfo = new IntRangeInfo(endRow, endRow);
                            }
                        }
                    }
                }

                if (rangeInfo.startIndex != -1)
                {
                    rangeList.Add(rangeInfo);
                }

                for (int j = 0; j < rangeList.Count; ++j)
                {
                    rangeInfo = rangeList[j];
                    float tmpWidth = 0;

                    for (int k = rangeInfo.startIndex; k <= rangeInfo.endIndex; k++)
                    {
                        tmpWidth += GetCellWidth(mItemForm, k);
                    }

                    float tmpX = 0;

                    for (int m = 0; m < rangeInfo.startIndex; m++)
                    {
                        tmpX += GetCellWidth(mItemForm, m);
                    }

                    // Only the run that begins at column 0 in row 0 counts as a title line; other
                    // runs on that boundary use the normal pool and style.
                    bool isFirstRowBigSize = i == 0 && rangeInfo.startIndex == 0 && mItemForm.FirstRowPartingLineIsBigSize;
                    MonPartingLine ml = null;


                    // The two pools have separate counters (index2 for big lines, index for normal
                    // ones), so reusing lines in one never moves the other.
                    if (isFirstRowBigSize)
                    {
                        if (index2 < mItemForm.horiBigPartingLines.Count)
                        {
                            ml = mItemForm.horiBigPartingLines[index2];

                            if (ml == null)
                            {
                                mItemForm.horiBigPartingLines.RemoveAt(index2);
                            }
                            else
                            {
                                ml.gameObject.SetActive(true);
                            }
                        }

                        if (ml == null)
                        {
                            ml = CreatePartingLine(mItemForm, FormConfig.HoriLine);
                            mItemForm.horiBigPartingLines.Add(ml);
                        }
                    }
                    else
                    {
                        if (index < mItemForm.horiPartingLines.Count)
                        {
                            ml = mItemForm.horiPartingLines[index];

                            if (ml == null)
                            {
                                mItemForm.horiPartingLines.RemoveAt(index);
                            }
                            else
                            {
                                ml.gameObject.SetActive(true);
                            }
                        }

                        if (ml == null)
                        {
                            ml = CreatePartingLine(mItemForm, FormConfig.HoriLine);
                            mItemForm.horiPartingLines.Add(ml);
                        }
                    }

                    Color partingLineColor;
                    float width;

                    // Title lines take the title colour and the big width; all other horizontal
                    // lines take the row colour and the normal width.
                    if (isFirstRowBigSize)
                    {
                        partingLineColor = (Color)mItemForm.Style.IitleRowPartLineColor;
                        width = mItemForm.Style.BigPartLineWidth;
                    }
                    else
                    {
                        partingLineColor = (Color)mItemForm.Style.IntervalRowPartLineColor;
                        width = mItemForm.Style.NormalPartLineWidth;
                    }

                    ml.RowId = i + 1;
                    ml.ColumnId = rangeInfo.startIndex + 1;
                    ml.PartingLineType = PartingLineType.Row;
                    ml.transform.SetParent(mItemForm.PartingLineGrid, false);
                    ml.Img.color = partingLineColor;
                    ml.mRectTransform.sizeDelta = new Vector2(tmpWidth, width);
                    // The line's width is the summed width of its columns, and its y is pushed
                    // down by half the line thickness around the row boundary, rounded to whole
                    // units.
                    ml.mRectTransform.anchoredPosition = new Vector2(Mathf.RoundToInt(tmpX), Mathf.RoundToInt(-tmpTotalHeight - width * 0.5f));

                    if (isFirstRowBigSize)
                    {
                        index2++;
                    }
                    else
                    {
                        index++;
                    }
                }
            }

            //把没使用的隐藏掉  
            for (int m = index; m < mItemForm.horiPartingLines.Count; ++m)
            {
                // Lines beyond those used in this pass are hidden in both pools.
                mItemForm.horiPartingLines[m].gameObject.SetActive(false);
            }

            for (i = index2; i < mItemForm.horiBigPartingLines.Count; ++i)
            {
                mItemForm.horiBigPartingLines[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Takes a 0-based row index. In preview it returns the default cell height; otherwise it
        /// returns the real height of that row.
        /// </summary>
        private float GetCellHeight(ItemFormComp mItemForm, int rowIndex)
        {
            float cellHeight;

            if (IsPreView)
            {
                cellHeight = FormSetting.CellHeight;
            }
            else
            {
                // GetRealCellHeight takes a 1-based row id, so one is added.
                cellHeight = GetRealCellHeight(mItemForm, rowIndex + 1);
            }

            return cellHeight;
        }

        private float GetCellWidth(ItemFormComp mItemForm, int columnIndex)
        {
            float cellWidth;

            // In preview every column has the same width: the default form width split by the
            // column count, raised to the minimum cell width if smaller. With a form width of 600
            // and 4 columns that gives 150 per column.
            if (IsPreView)
            {
                cellWidth = FormSetting.FormWidth / mItemForm.FormColumnCount;

                if (cellWidth < FormSetting.MinCellWidth)
                {
                    cellWidth = FormSetting.MinCellWidth;
                }
            }
            else
            {
                // Outside preview the stored width list is read by 0-based index, so it needs at
                // least as many entries as there are columns.
                cellWidth = mItemForm.itemDataForm.ColumnWidthList[columnIndex];
            }

            return cellWidth;
        }

        /// <summary>  
        /// 获取item对象  
        /// </summary>  
        [System.Obsolete("Please don't use this.")]
        public ItemText GetFormItemText(ItemFormComp mItemForm, int col, int row)
        {
            // Marked obsolete. col and row are 1-based, and the item is read straight from the
            // displayed lists with no range check.
            return mItemForm.VerticalContentList[col - 1].FormItemList[row - 1].itemFormCell.itemText;
        }

        /// <summary>
        /// Builds a new line object from the prefab, adding a MonPartingLine if it has none, puts
        /// it on the form layer under the form's line grid with unit scale and no rotation, and
        /// hooks it to the form's enter, exit, begin-drag and end-drag handlers. Each call adds
        /// these handlers to the new object only.
        /// </summary>
        public MonPartingLine CreatePartingLine(ItemFormComp mItemForm, GameObject prefab)
        {
            GameObject obj = GameObject.Instantiate(prefab) as GameObject;
            MonPartingLine monPartingLine = obj.GetComponent<MonPartingLine>();

            if (monPartingLine == null)
                monPartingLine = obj.AddComponent<MonPartingLine>();

            //创建的时候给分割线指定Layer和缩放值  
            obj.gameObject.layer = FormLayerID.LayerForm;
            obj.transform.SetParent(mItemForm.PartingLineGrid, false);
            obj.transform.localScale = Vector3.one;
            obj.transform.localRotation = Quaternion.identity;

            monPartingLine.CurrentItemForm = mItemForm;
            monPartingLine.onEnterAction += mItemForm.OnEnterPartingLine;
            monPartingLine.onExitAction += mItemForm.OnExitPartingLine;
            monPartingLine.onBeginDragAction += mItemForm.OnBeginDragPartingLine;
            monPartingLine.onEndDragAction += mItemForm.OnEndDragPartingLine;
            return monPartingLine;
        }

        /// <summary>  
        /// 改变表格外边框分割线的显示状态  
        /// </summary>  
        /// <param name="mItemForm"></param>  
        /// <param name="isHide"></param>  
        public void ChangeOuterPartingLineState(ItemFormComp mItemForm, bool isHide)
        {
            // Passing true places and shows the four border lines; passing false hides them.
            if (isHide)
            {
                // The left and right lines are as tall as the table, reach down to -TableSize.y,
                // and are shifted by half the border width around x = 0 and x = TableSize.x.
                mItemForm.LeftPartingLine.mRectTransform.anchoredPosition = new Vector2(-mItemForm.Style.BorderPartLineWidth / 2,
                    -mItemForm.TableSize.y);
                mItemForm.LeftPartingLine.mRectTransform.sizeDelta = new Vector2(mItemForm.Style.BorderPartLineWidth,
                    mItemForm.TableSize.y);
                mItemForm.LeftPartingLine.gameObject.SetActive(true);
                mItemForm.LeftPartingLine.Img.color = (Color)mItemForm.Style.ColumnBorderPartLineColor;

                mItemForm.RightPartingLine.mRectTransform.anchoredPosition = new Vector2(mItemForm.TableSize.x - mItemForm.Style.BorderPartLineWidth / 2,
                    -mItemForm.TableSize.y);
                mItemForm.RightPartingLine.mRectTransform.sizeDelta = new Vector2(mItemForm.Style.BorderPartLineWidth,
                    mItemForm.TableSize.y);
                mItemForm.RightPartingLine.gameObject.SetActive(true);
                mItemForm.RightPartingLine.Img.color = (Color)mItemForm.Style.ColumnBorderPartLineColor;
                // The right line's ColumnId is the number of stored column widths, and the bottom
                // line's RowId is the number of stored row heights, so both name the last column
                // or row.
                mItemForm.RightPartingLine.ColumnId = mItemForm.itemDataForm.ColumnWidthList.Count;

                // The top and bottom lines start half a border width to the left and are one
                // border width longer than the table, so they cover the corners where they meet
                // the side lines.
                mItemForm.TopPartingLine.mRectTransform.anchoredPosition = new Vector2(-mItemForm.Style.BorderPartLineWidth *
                0.5f, -mItemForm.Style.BorderPartLineWidth / 2);
                mItemForm.TopPartingLine.mRectTransform.sizeDelta = new Vector2(mItemForm.TableSize.x +
                    mItemForm.Style.BorderPartLineWidth, mItemForm.Style.BorderPartLineWidth);
                mItemForm.TopPartingLine.gameObject.SetActive(true);
                mItemForm.TopPartingLine.Img.color = (Color)mItemForm.Style.RowBorderPartLineColor;

                mItemForm.BottomPartingLine.mRectTransform.anchoredPosition = new Vector2(-mItemForm.Style.BorderPartLineWidth *
                    0.5f, -mItemForm.TableSize.y - mItemForm.Style.BorderPartLineWidth / 2);
                mItemForm.BottomPartingLine.mRectTransform.sizeDelta = new Vector2(mItemForm.TableSize.x +
                    mItemForm.Style.BorderPartLineWidth, mItemForm.Style.BorderPartLineWidth);

                mItemForm.BottomPartingLine.gameObject.SetActive(true);
                mItemForm.BottomPartingLine.Img.color = (Color)mItemForm.Style.RowBorderPartLineColor;
                mItemForm.BottomPartingLine.RowId = mItemForm.itemDataForm.RowHeightList.Count;
            }
            else
            {
                mItemForm.LeftPartingLine.gameObject.SetActive(false);
                mItemForm.RightPartingLine.gameObject.SetActive(false);
                mItemForm.TopPartingLine.gameObject.SetActive(false);
                mItemForm.BottomPartingLine.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Takes a 1-based row id and returns the larger of the stored row height and the text
        /// limit for that row. A row stored as 30 with a limit of 45 is drawn 45 high.
        /// </summary>
        public float GetRealCellHeight(ItemFormComp itemForm, int rowID)
        {
            return Mathf.Max(itemForm.itemDataForm.RowHeightList[rowID - 1], itemForm.itemDataForm.LimitHeightForStr[rowID - 1]);
        }

        /// <summary>  
        /// 把选中form添加到选中列表中  
        /// </summary>  
        public bool AddCurrentSelectedList(ItemFormComp form)
        {
            // Forms count as the same when their model GameObjects share a name. The method
            // returns true when a match was already listed and nothing was added, and false when
            // the form was added.
            bool isExist = false;

            foreach (ItemFormComp comp in CurrentSelectedList)
            {
                //先判断在不在  
                if (form.TransModel.gameObject.name == comp.TransModel.gameObject.name)
                {
                    isExist = true;
                    break;
                }
            }

            if (!isExist)
            {
                CurrentSelectedList.Add(form);
            }

            return isExist;
        }

        /// <summary>  
        /// 设置当前选中的form的item蒙版的选中状态  
        /// </summary>  
        /// <param name="flag"></param>  
        public void ShowAllFormItemMask(bool flag)
        {
            // Sets the mask on every active cell of the current selection; inactive cells keep
            // their state.
            if (CurrentSelect == null) return;

            for (int i = 0; i < CurrentSelect.VerticalContentList.Count; i++)
            {
                VerticalContent vc = CurrentSelect.VerticalContentList[i];

                for (int j = 0; j < vc.FormItemList.Count; j++)
                {
                    FormItem item = vc.FormItemList[j];

                    if (item.CurrentTrans.gameObject.activeSelf)
                    {
                        item.SetItemMaskDisplay(flag);
                    }
                }
            }
        }

        /// <summary>  
        /// 清楚选中状态的格子  
        /// </summary>  
        public void ClearFormSelectBehaviour(ItemFormComp form)
        {
            // Hides the mask and turns off input on each active cell; inactive cells are skipped.
            // A null form is ignored.
            if (form == null) return;

            for (int i = 0; i < form.VerticalContentList.Count; i++)
            {
                VerticalContent vc = form.VerticalContentList[i];

                for (int j = 0; j < vc.FormItemList.Count; j++)
                {
                    FormItem item = vc.FormItemList[j];

                    if (item.CurrentTrans.gameObject.activeSelf)
                    {
                        item.SetItemMaskDisplay(false);
                        item.DeactivateInput();
                    }
                }
            }
        }

        /// <summary>  
        /// 显示选中状态的格子  
        /// 格式刷里面需要用item的当前列行区分选中状态  
        /// </summary>  
        public void ShowFormSelectBehaviour(ItemFormComp form)
        {
            if (form == null) return;

            // The selected range is stored as a start and end that may be in either order, so min
            // and max are taken before the test.
            var selectedCellData = form.FormItemDrag.SelectedCellData;

            if (selectedCellData.isSelected)
            {
                int minCol = Mathf.Min(selectedCellData.startCol, selectedCellData.endCol);
                int maxCol = Mathf.Max(selectedCellData.startCol, selectedCellData.endCol);
                int minRow = Mathf.Min(selectedCellData.startRow, selectedCellData.endRow);
                int maxRow = Mathf.Max(selectedCellData.startRow, selectedCellData.endRow);

                for (int i = 0; i < form.VerticalContentList.Count; ++i)
                {
                    VerticalContent vc = form.VerticalContentList[i];

                    for (int j = 0; j < vc.FormItemList.Count; ++j)
                    {
                        FormItem item = vc.FormItemList[j];

                        if (item.CurrentTrans.gameObject.activeSelf)
                        {
                            // The selection bounds are 1-based and the loop indexes are 0-based.
                            // For columns selected from 3 to 2, minCol is 2 and maxCol is 3, so
                            // list indexes 1 and 2 show the mask.
                            item.SetItemMaskDisplay(i >= minCol - 1 && i < maxCol && j >= minRow - 1 && j < maxRow);
                            item.DeactivateInput();
                        }
                    }
                }
            }
            else
            {
                // With no active range selection, every active cell has its mask hidden and its
                // input turned off.
                for (int i = 0; i < form.VerticalContentList.Count; ++i)
                {
                    VerticalContent vc = form.VerticalContentList[i];

                    for (int j = 0; j < vc.FormItemList.Count; ++j)
                    {
                        FormItem item = vc.FormItemList[j];

                        if (item.CurrentTrans.gameObject.activeSelf)
                        {
                            item.SetItemMaskDisplay(false);
                            item.DeactivateInput();
                        }
                    }
                }
            }
        }

        /// <summary>  
        /// 显示文本输入  
        /// </summary>  
        /// <param name="item"></param>  
        #region 之前的代码  
        public void ShowTextInput(FormItem item)
        {
            // Marks this cell as the one being edited, sets the caret colour for its row when the
            // form has a mouse handler, subscribes the text-change handler, and raises the
            // show-input event with the cell's text and the current page.
            CurrentEditeCell = item;

            var editeFormObj = item.ItemForm.TransModel.gameObject.GetComponent<FormMouseEventHandler>();

            if (editeFormObj != null)
            {
                editeFormObj.ChangeCareColor(item.ItemForm, item.RowId);
            }

            FormEventManager.Instance.On3DTextValueChangedEvent += On3DTextValueChanged;
            if (FormEventManager.Instance.ShowTextInputEvent != null)
                FormEventManager.Instance.ShowTextInputEvent(item.itemFormCell.itemText, FormModule.Instance.CurrentPageIndex, true);

            // The edited cell's own mask is hidden while its text is being typed.
            FlyingText3DInput.NeedChangeColor = false;
            item.SetItemMaskDisplay(false);
        }

        /// <summary>  
        /// 文本内容改变时，如果是自动撑高的文本，则重新计算所在行的高度  
        /// </summary>  
        /// <param name="textTrans"></param>  
        private void On3DTextValueChanged(Transform textTrans, string text)
        {
            // Changes are ignored when no form is being edited, or when the changed transform is
            // not the edited cell's text.
            if (FormModule.Instance.CurrentSelectedItemForm == null) return;

            if (CurrentEditeCell != null && CurrentEditeCell.itemFormCell.itemText.TransModel == textTrans)
            {
                ItemFormComp itemForm = CurrentEditeCell.ItemForm;
                ItemText item = CurrentEditeCell.itemFormCell.itemText;

                // Only text in wrap-without-adaption mode changes row height. The needed height is
                // the measured text height plus the vertical padding.
                if (item.TextAdaption == TextAdaption.NoAdaptionButWrapText)
                {
                    var textObjectInfo = item.TransModel.GetComponentInChildren<TextObjectInfo>();
                    float tmpHeight = textObjectInfo.realHeight + textObjectInfo.padding.Vertical;
                    //只是处理自动撑高的不会有颜色覆盖的问题  
                    CurrentEditeCell.itemFormCell.noAttributeChange = true;
                    // noAttributeChange is set around the height change and cleared after it, so
                    // it covers only the relayout started here.
                    ChangeCellHeight(itemForm, CurrentEditeCell, tmpHeight);
                    CurrentEditeCell.itemFormCell.noAttributeChange = false;
                    // After the relayout, the text goes back to the cell's local origin.
                    item.LocalPosition = Vector3.zero;
                }
            }
        }

        /// <summary>  
        /// 改变表格某行高度  
        /// </summary>  
        /// <param name="itemForm"></param>  
        /// <param name="formItem"></param>  
        /// <param name="height"></param>  
        public void ChangeCellHeight(ItemFormComp itemForm, FormItem formItem, float height)
        {
            // Any height whose integer part is 32 is set to exactly 32, so 32.7 becomes 32, and
            // small changes within that range end at the equality check below.
            if ((int)height == 32)
                height = 32;

            // If the cell's text height is unchanged, the row is not recomputed.
            if (formItem.cellData.CellTextHeight == height)
                return;

            formItem.cellData.CellTextHeight = height;
            float tmpY = itemForm.itemDataForm.RowHeightList[formItem.RowId - 1];
            float tmpHeight = 0f;

            // The row's text limit becomes the tallest text height among all cells in that row. If
            // that limit is unchanged, the form is not laid out again; otherwise it is laid out
            // again with the upper-left corner held in place.
            for (int i = 0; i < itemForm.FormColumnCount; i++)
            {
                CellData cd = itemForm.VerticalContentDataList[i].FormCellDataList[formItem.RowId - 1];

                if (tmpHeight < cd.CellTextHeight)
                {
                    tmpHeight = cd.CellTextHeight;
                }
            }


            if (itemForm.itemDataForm.LimitHeightForStr[formItem.RowId - 1] == tmpHeight)
                return;

            itemForm.itemDataForm.LimitHeightForStr[formItem.RowId - 1] = tmpHeight;
            ReCalcFormPosition(itemForm, eFixedFormCorner.eFixedUpperLeft, false, false);
        }

        /// <summary>  
        /// 重新计算表格位置  
        /// </summary>  
        /// <param name="mItemForm"></param>  
        /// <param name="conrner"></param>  
        /// <param name="isChangeFormat"></param>  
        /// <param name="isClear"></param>  
        public void ReCalcFormPosition(ItemFormComp mItemForm, eFixedFormCorner conrner, bool isChangeFormat = false, bool isClear = false)
        {
            // Lays out the form again and then moves it by half of any change in size, so that the
            // given corner stays in place. The flags are passed to UpdateData. A null form is
            // ignored.
            if (mItemForm == null) return;

            if (mItemForm.TransModel == null)
            {
                Debug.LogError("mItemForm.TransModel");
            }

            var rectTransform = mItemForm.TransModel as RectTransform;

            // The size is read before and after the layout, and only a change bigger than
            // Mathf.Approximately's tolerance moves the form.
            var originalSize = rectTransform.sizeDelta;
            //更新表格数据  
            UpdateFormDisplay(mItemForm, isChangeFormat, isClear);
            var newSize = rectTransform.sizeDelta;
            var deltaHeight = newSize.y - originalSize.y;
            var deltaWidth = newSize.x - originalSize.x;

            //当宽或者高度改变了才会修改位置  
            if (!Mathf.Approximately(deltaWidth, 0) || !Mathf.Approximately(deltaHeight, 0))
            {
                // Each case moves the position by half of the change, pointed away from the fixed
                // corner. With the upper-left corner fixed, a form that grows 40 wide and 20 high
                // moves by (+20, -10).
                switch (conrner)
                {
                    case eFixedFormCorner.eFixedUpperLeft:
                        rectTransform.anchoredPosition += new Vector2(deltaWidth * 0.5f, -deltaHeight * 0.5f);
                        break;

                    case eFixedFormCorner.eFixedUpperRight:
                        rectTransform.anchoredPosition += new Vector2(-deltaWidth * 0.5f, -deltaHeight * 0.5f);
                        break;

                    case eFixedFormCorner.eFixedLowerRight:
                        rectTransform.anchoredPosition += new Vector2(-deltaWidth * 0.5f, deltaHeight * 0.5f);
                        break;

                    case eFixedFormCorner.eFixedLowerLeft:
                        rectTransform.anchoredPosition += new Vector2(deltaWidth * 0.5f, deltaHeight * 0.5f);
                        break;

                    // eFixedNone and any other value keep the position, so the form changes size
                    // about its current position.
                    case eFixedFormCorner.eFixedNone:
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>  
        ///刷新行列数。包括当前Cell的订正。  
        /// </summary>  
        /// <param name="mItemForm"></param>  
        /// <param name="columnCount"></param>  
        /// <param name="rowCount"></param>  
        public void RefreshColumnRow(ItemFormComp mItemForm, int columnCount, int rowCount)
        {
            // When the counts match the current ones, nothing happens. Otherwise the counts are
            // stored and the form is laid out with isClear set, so extra columns and rows are
            // cleared, while the upper-left corner stays in place.
            if (mItemForm == null) return;

            if (columnCount == mItemForm.FormColumnCount && rowCount == mItemForm.FormRowCount)
                return;

            mItemForm.FormColumnCount = columnCount;
            mItemForm.FormRowCount = rowCount;
            ReCalcFormPosition(mItemForm, eFixedFormCorner.eFixedUpperLeft, false, true);
        }

        /// <summary>
        /// Replaces the stored sizes: every column gets the default form width split by the column
        /// count (at least the minimum width), every row gets the default cell height, and each
        /// row's text limit goes back to 0. The form is not laid out again here.
        /// </summary>
        public void RegistWidthHeight(ItemFormComp mItemForm, int columnCount, int rowCount)
        {
            float w = FormSetting.FormWidth / columnCount;

            if (w < FormSetting.MinCellWidth)
                w = FormSetting.MinCellWidth;

            mItemForm.itemDataForm.ColumnWidthList.Clear();

            for (int i = 0; i < columnCount; i++)
            {
                mItemForm.itemDataForm.ColumnWidthList.Add(w);
            }

            mItemForm.itemDataForm.RowHeightList.Clear();
            mItemForm.itemDataForm.LimitHeightForStr.Clear();

            for (int i = 0; i < rowCount; i++)
            {
                mItemForm.itemDataForm.RowHeightList.Add(FormSetting.CellHeight);
                mItemForm.itemDataForm.LimitHeightForStr.Add(0);
            }
        }

        /// <summary>  
        /// 以表格的形式重新刷新表格，这里只需要缩放。是固定返回的。  
        /// </summary>  
        /// <param name="itemForm"></param>  
        /// <param name="size"></param>  
        public void RefreshSize(ItemFormComp itemForm, Vector2 size, bool isPartingLine = true)
        {
            // Scales the form to a target size using TableSize from the last layout. Each column
            // keeps its share of the width, so widths 100 and 200 in a 300 table scaled to 450
            // become 150 and 300, raised to the minimum width if smaller.
            float tmpWidth = 0f;
            float tmpHeight = 0f;

            for (int i = 0; i < itemForm.FormColumnCount; i++)
            {
                tmpWidth = itemForm.itemDataForm.ColumnWidthList[i] / itemForm.TableSize.x * size.x;

                if (tmpWidth < FormSetting.MinCellWidth)
                {
                    tmpWidth = FormSetting.MinCellWidth;
                }

                itemForm.itemDataForm.ColumnWidthList[i] = tmpWidth;
            }

            // Text limits are measured again after the new widths are stored, because text height
            // depends on column width.
            RefCellTextHeight(itemForm);

            for (int i = 0; i < itemForm.FormRowCount; i++)
            {
                // Rows are scaled by their share of the height, then raised to the row's text
                // limit and to the default cell height, so text never ends up clipped by the
                // scale.
                tmpHeight = itemForm.itemDataForm.RowHeightList[i] / itemForm.TableSize.y * size.y;

                if (itemForm.itemDataForm.LimitHeightForStr.Count > i && tmpHeight < itemForm.itemDataForm.LimitHeightForStr[i])
                {
                    tmpHeight = itemForm.itemDataForm.LimitHeightForStr[i];
                }

                if (tmpHeight < FormSetting.CellHeight)
                {
                    tmpHeight = FormSetting.CellHeight;
                }

                itemForm.itemDataForm.RowHeightList[i] = tmpHeight;
            }

            // The form is laid out again with both flags off, and unlike ReCalcFormPosition its
            // position is left as it is.
            UpdateFormDisplay(itemForm, false, false);
        }

        /// <summary>  
        /// 刷新每行高度  
        /// </summary>  
        /// <param name="itemForm"></param>  
        public void RefCellTextHeight(ItemFormComp itemForm)
        {
            // For each row, the text limit becomes the largest text height among that row's cells,
            // so LimitHeightForStr needs an entry for every row.
            float tmpHeight = 0;
            float height = 0;

            for (int i = 0; i < itemForm.FormRowCount; i++)
            {
                tmpHeight = 0;

                for (int j = 0; j < itemForm.FormColumnCount; j++)
                {
                    height = GetCurrentCellTextHeight(itemForm, j + 1, i + 1);

                    if (tmpHeight < height)
                    {
                        tmpHeight = height;
                    }
                }

                itemForm.itemDataForm.LimitHeightForStr[i] = tmpHeight;
            }
        }

        /// <summary>  
        /// 刷新内容刷新与单元格  
        /// </summary>  
        public float GetCurrentCellTextHeight(ItemFormComp itemForm, int colId, int rowId)
        {
            // colId and rowId are 1-based. For a cell spanning extra columns, the widths of the
            // following columns are added, so a cell in column 2 that spans 2 more columns
            // measures its text across the widths of columns 2, 3 and 4.
            CellData cd = itemForm.VerticalContentDataList[colId - 1].FormCellDataList[rowId - 1];
            float cellWidth = itemForm.itemDataForm.ColumnWidthList[colId - 1];

            if (cd.ContiansAddColumn > 0)
            {
                for (int i = colId; i < colId + cd.ContiansAddColumn; i++)
                {
                    cellWidth += itemForm.itemDataForm.ColumnWidthList[i];
                }
            }

            float height = FormSetting.CellHeight;

            // A cell covered by a merge has no text of its own. If it is in the last row of its
            // owner's span, it stores what the owner's text still needs after the rows above it.
            // An owner in row 2 spanning 2 more rows with text 150 high and rows 2 and 3 at 40 and
            // 50 leaves 60 for row 4. Any other covered cell stores the default cell height.
            if (cd.FatherRow != 0)
            {
                //如果当前单元格被合并掉，修改前求被合并掉的大小应该是单元格的两倍  
                CellData cd2 = itemForm.VerticalContentDataList[cd.FatheCol - 1].FormCellDataList[cd.FatherRow - 1];

                if (cd.FatherRow + cd2.ContiansAddRow == rowId)
                {
                    float tmpHeight = cd2.CellTextHeight;

                    for (int i = cd.FatherRow; i < rowId; i++)
                    {
                        tmpHeight -= GetRealCellHeight(itemForm, i);
                    }

                    cd.CellTextHeight = tmpHeight;
                }
                else
                {
                    // In both covered cases the value returned is the default cell height, while
                    // the stored CellTextHeight may hold the amount left for the last row.
                    cd.CellTextHeight = height;
                }
            }
            else
            {
                // A cell that is not covered measures its text at its full spanned width. When the
                // text direction value is not 0, the larger of the old stored height and the
                // measured one is kept.
                height = cd.CellFillStr.GetCellHeight(cellWidth);

                if ((int)cd.CellFillStr.Text.TextDirection != 0)
                {
                    height = Mathf.Max(cd.CellTextHeight, height);
                }

                cd.CellTextHeight = height;
            }

            return height;
        }

        /// <summary>  
        /// 设置当前选中item的文本为非特殊格式  
        /// </summary>  
        [System.Obsolete("Please don't use this.")]
        public void SetSelectText()
        {
            // Marked obsolete. It clears the bold, italic and colour flags over the selected range
            // of the form being edited, and a covered cell sends the change to the cell that owns
            // its merge.
            ItemFormComp itemForm = FormModule.Instance.CurrentSelectedItemForm;

            if (itemForm == null) return;

            var selectedCellData = itemForm.FormItemDrag.SelectedCellData;

            if (selectedCellData.isSelected)
            {
                //最小列  
                int minCol = selectedCellData.startCol > selectedCellData.endCol ? selectedCellData.endCol : selectedCellData.startCol;

                //最大列  
                int maxCol = minCol == selectedCellData.startCol ? selectedCellData.endCol : selectedCellData.startCol;

                //最小行  
                int minRow = selectedCellData.startRow > selectedCellData.endRow ? selectedCellData.endRow : selectedCellData.startRow;

                //最大行  
                int maxRow = minRow == selectedCellData.startRow ? selectedCellData.endRow : selectedCellData.startRow;

                // The bounds are 1-based, so the loops run from min-1 to max-1 over the 0-based
                // lists.
                for (int i = minCol - 1; i < maxCol; i++)
                {
                    VerticalContentData vcd = itemForm.VerticalContentDataList[i];

                    for (int j = minRow - 1; j < maxRow; j++)
                    {
                        CellData cd = vcd.FormCellDataList[j];

                        if (cd.FatherRow != 0)
                        {
                            CellData cellData = itemForm.VerticalContentDataList[cd.FatheCol - 1].FormCellDataList[cd.FatherRow - 1];
                            cellData.IsSetTextBoldFormat = false;
                            cellData.IsSetTextItalicFormat = false;
                            cellData.IsSetTextColor = false;
                        }
                        else
                        {
                            cd.IsSetTextBoldFormat = false;
                            cd.IsSetTextItalicFormat = false;
                            cd.IsSetTextColor = false;
                        }
                    }
                }
            }
        }

        /// <summary>  
        /// 添加选中的表格并显示表格的外边框  
        /// </summary>  
        /// <param name="form"></param>  
        public void AddFormToSelectedListAndShowBorder(ItemFormComp form)
        {
            // The border is shown even if the form was already in the selected list.
            if (form == null) return;

            //把选中的form进行记录列表管理  
            AddCurrentSelectedList(form);
            //显示表格的外边框  
            form.FormOutBorder.ShowOutBoder(true);
        }

        /// <summary>  
        /// 创建表格  
        /// </summary>  
        [System.Obsolete("Please don't use this.")]
        public void ClickCreateForm(bool isMovrBtn, int _columnCount = 0, int _rowCount = 0)
        {
            // Marked obsolete. It works only when a form is selected: it may first change the
            // column and row counts, then resets the stored widths and heights, raises the
            // add-form event, leaves preview mode, and updates the collider. Half a second later
            // it opens text input on the first cell.
            if (CurrentSelect != null)
            {
                if (isMovrBtn)
                {
                    RefreshColumnRow(CurrentSelect, _columnCount, _rowCount);
                }

                // This runs after RefreshColumnRow's layout, so that layout still used the old
                // width and height lists.
                RegistWidthHeight(CurrentSelect, _columnCount, _rowCount);

                if (FormEventManager.Instance.AddItemFormEvent != null)
                {
                    FormEventManager.Instance.AddItemFormEvent(Instance.CurrentSelect);
                }

                IsPreView = false;
                CurrentSelect.UpdateCollider();
                //创建表格的时候默认进入输入文本  
                VerticalContent vc = CurrentSelect.VerticalContentList[0];
                FormItem item = vc.FormItemList[0];

                if (item != null)
                {
                    if (FormEventManager.Instance.SetIsInputingEvent != null)
                    {
                        FormEventManager.Instance.SetIsInputingEvent(false);
                    }

                    // DOTween's DelayedCall waits 0.5 seconds before opening text input on the
                    // first cell, and the lambda keeps that cell item until then.
                    DOVirtual.DelayedCall(0.5f, () =>
                    {
                        Instance.ShowTextInput(item);
                    });
                }
            }
        }

        /// <summary>  
        /// 修改表格  
        /// </summary>  
        [System.Obsolete("Please don't use this.")]
        public void ChanceCreate()
        {
            if (CurrentSelect != null)
            {
            }
        }
        #endregion

        /// <summary>
        /// Tells ReCalcFormPosition which corner to keep in place when a form changes size.
        /// eFixedNone leaves the position as it is.
        /// </summary>
        public enum eFixedFormCorner
        {
            eFixedNone,
            eFixedUpperLeft,
            eFixedUpperRight,
            eFixedLowerRight,
            eFixedLowerLeft
        }
    }
}
