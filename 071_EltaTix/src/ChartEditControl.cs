/*
 * Coordinates editing of the selected chart. It hooks chart and selection events so the chart edit
 * dialog stays in sync, and applies template, title, color and table changes to the currently
 * selected ItemChart. Each edit is wrapped by OnStartChangeChart and OnEndChangeChart, which
 * record the chart before and after and hand the record to UndoRedoManager only when it reports
 * IsVaild. Mouse down and mouse up share _dragChartUndoRedo, so a drag becomes one undo step.
 * Template previews share _previewRecord and oldChartInfo, so a preview then a commit yields one
 * record, and RevertPreview reapplies the saved template.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Events;

using PriviZo.ThreeDChart;
using PriviZo.DataProvider.BaseData;
using GalroRo;
using MultiLanguage;
using PriviZo.UndoRedo;
using PriviZo.FlyingText3D;
using PriviZo.Statistic;
using SylaTec;
using Autofac;
using UnityEngine.EventSystems;
using MathfHelper = PriviZo.ThreeDChart.MathfHelper;

namespace EltaTix
{
    public class ChartEditControl
    {
        /// <summary>
        /// Started by OnMouseDownEvent and finished by OnMouseUpEvent, so everything changed
        /// between press and release is undone as one operation.
        /// </summary>
        private UndoRedoItemChart _dragChartUndoRedo = null;
        /// <summary>
        /// Record begun by a preview (isPreview 1). A later commit on the same chart closes this
        /// record instead of its own, so undo returns to the state before the preview.
        /// </summary>
        private UndoRedoItemChart _previewRecord = null;

        private static ChartEditControl instance = null;
        private static object locker = new object();

        /// <summary>
        /// Lazily created with double-checked locking. The constructor is public, so separately
        /// constructed instances keep their own state and event subscriptions.
        /// </summary>
        public static ChartEditControl Instance 
        { 
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new ChartEditControl();
                        }
                    }
                }
                return instance; 
            } 
        }

        private List<ItemChart> _chartList = new List<ItemChart>();
        private bool _haveChart = false;
        private bool _isOpenedPPT = true;
        private bool _isChart3D = true;

        public string ChartTemplatePath = "ThirdPlugins/3DChart/ChartTemplate.json";
        public string ChartColorPath = "ThirdPlugins/3DChart/ChartColor.json";

        public List<ItemChart> ChartList
        {
            get { return _chartList; }
            set { _chartList = value; }
        }

        public ChartEditControl() { }

        public bool HaveChart///判断当前幻灯片是否存在图表
        {
            get { return _haveChart; }
            set { _haveChart = value; }
        }
        public bool IsOpenedPPT  ///判断是否打开PPT
        {
            get { return _isOpenedPPT; }
            set { _isOpenedPPT = value; }
        }
        public bool IsChart3D ///调整到图表3D
        {
            get { return _isChart3D; }
            set { _isChart3D = value; }
        }
        /// <summary>
        /// Bundle path under StreamingAssetsPath. When AddDirExtension is non-empty it is appended
        /// to the directory name, e.g. suffix S turns ".../3DPPTEditor/uichart.ab" into
        /// ".../3DPPTEditorS/uichart.ab".
        /// </summary>
        public string ABPath
        {
            get
            {
               String splitString = SylaTec.ScreenResolutionHelper.AddDirExtension;
               String path = System.IO.Path.Combine(AppManager.Instance.StreamingAssetsPath + "/ThirdPlugins/3DPPTEditor/", "uichart.ab");
                if (!String.IsNullOrEmpty(splitString))
                {
                    path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(path) + splitString , System.IO.Path.GetFileName(path));
                }
                return path;
            }
        }
        /// <summary>
        /// Re-read from ItemSelection on every access. With one selected item it is that item cast
        /// to ItemChart. With several it is the last selected item if that is a chart. In every
        /// other case, including an empty or null selection, it is null.
        /// </summary>
        public ItemChart CurrItemChart
        {
            get
            {
                List<BaseInstance> selectedInstances = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
                if (selectedInstances != null && selectedInstances.Count == 1)
                {
                    return selectedInstances[0] as ItemChart;//当前选中的为图表
                }
                else if (selectedInstances != null && selectedInstances.Count > 0)
                {
                    if ((selectedInstances[selectedInstances.Count - 1] as ItemChart) != null)
                    {
                        return selectedInstances[selectedInstances.Count - 1] as ItemChart;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Only the selection handler is removed before being added, so repeated Init calls do not
        /// duplicate it. The other handlers are added again on each call.
        /// </summary>
        public void Init()
        {
            ChartEvents.Instance.OnMouseDownEvent += OnMouseDownEvent;
            ChartEvents.Instance.OnMouseUpEvent += OnMouseUpEvent;
            ChartEvents.Instance.OnDataColumnRightMenu += OnDataColumnRightMenu;
            ChartEvents.Instance.OnParseTo += OnParseTo;
            ChartEvents.Instance.OnShowStartMenuBar += OnShowStartMenuBar;
            ChartEvents.Instance.OnPushFocusChartDataColumn += OnPushFocusChartDataColumn;
            ChartEvents.Instance.OnPushFocusText3D += OnPushFocusText3D;
            ChartEvents.Instance.SetChartData += SetChartData;
            ChartEvents.Instance.SetChartCell += SetChartCell;
            ChartEvents.Instance.OnUpdateUIData += OnUpdateUIData;
            DependencyInjection.Container.Resolve<ItemSelection>().onSelectedItemsChanged -= OnSelectedItemsChange;
            DependencyInjection.Container.Resolve<ItemSelection>().onSelectedItemsChanged += OnSelectedItemsChange;
            MultiLanguageManager.Instance.OnLanguageChanged += Instance_OnLanguageChanged;
        }

        /// <summary>
        /// Updates the static default chart title text to the newly selected language.
        /// </summary>
        private void Instance_OnLanguageChanged(object sender, EventArgs e)
        {
            ChartConfig.ChartTitle = MultiLanguageDef.ChartEdit_ChartTitle;
        }

        /// <summary>
        /// Pushes the newly current chart into the edit dialog if it is open. When no chart is
        /// selected, null is passed.
        /// </summary>
        private void OnSelectedItemsChange(List<BaseInstance> obj)
        {
            UIChartEdit ui = UIManager.Instance.GetExistDlg<UIChartEdit>() as UIChartEdit;
            ui?.SetChartData(CurrItemChart);
        }

        /// <summary>
        /// Assigning null drops every subscriber of each listed ChartEvents delegate, not only this
        /// instance's handler.
        /// </summary>
        public void Release()
        {
            ChartEvents.Instance.OnMouseDownEvent = null;
            ChartEvents.Instance.OnDataColumnRightMenu = null;
            ChartEvents.Instance.OnParseTo = null;
            ChartEvents.Instance.OnShowStartMenuBar = null;
            ChartEvents.Instance.OnPushFocusChartDataColumn = null;
            ChartEvents.Instance.OnPushFocusText3D = null;
            ChartEvents.Instance.SetChartData = null;
            ChartEvents.Instance.SetChartCell = null;
            ChartEvents.Instance.OnUpdateUIData = null;
            MultiLanguageManager.Instance.OnLanguageChanged -= Instance_OnLanguageChanged;
        }

        /// <summary>
        /// Starts the drag record for whichever chart is selected at press time. If nothing is
        /// selected, the record is null and mouse up adds nothing.
        /// </summary>
        private bool OnMouseDownEvent(Transform trans)
        {
            _dragChartUndoRedo = OnStartChangeChart(CurrItemChart);
            return false;
        }

        /// <summary>
        /// isLParent is ignored. The record started on mouse down is closed against the currently
        /// selected chart.
        /// </summary>
        private void OnMouseUpEvent(bool isLParent)
        {
            OnEndChangeChart(CurrItemChart,_dragChartUndoRedo);
        }

        /// <summary>
        /// Reloads the dialog's table from the chart, if the dialog exists.
        /// </summary>
        public void OnUpdateUIData()
        {
            UIChartEdit ui = UIManager.Instance.GetExistDlg<UIChartEdit>() as UIChartEdit;
            ui?.ChartTable.SetDataByItemChart();
        }

        private void SetChartData(ItemChart chart)
        {
            UIChartEdit ui = UIManager.Instance.GetExistDlg<UIChartEdit>() as UIChartEdit;
            ui?.SetChartData(chart);
        }

        /// <summary>
        /// selectCell is not used. A cell that is not a ChartTableCell arrives at the dialog as
        /// null.
        /// </summary>
        private void SetChartCell(IChartTableCell cell, bool selectCell)
        {
            UIChartEdit ui = UIManager.Instance.GetExistDlg<UIChartEdit>() as UIChartEdit;
            ui?.SetCurrSelectedChartItem(cell as ChartTableCell);
        }

        private void OnRecord(ChartInfo oldInfo, ChartInfo info)
        {

        }

        private void OnDataColumnRightMenu(ChartType type, int row, int column)
        {
            
        }

        private void OnShowStartMenuBar()
        {
            
        }

        private void OnPushFocusChartDataColumn()
        {
            
        }

        private void OnPushFocusText3D()
        {
            
        }

        private void OnPopFocusChartDataColumn()
        {
            
        }

        private void OnParseTo(Transform trans)
        {
            
        }

        /// <summary>
        /// Chart type and sub-index captured before a preview, used by RevertPreview to reapply
        /// them.
        /// </summary>
        ChartTemplate oldChartInfo = null;
        /// <summary>
        /// isPreview 0 commits and adds an undo entry, 1 applies a preview and remembers the old
        /// template, and 2 (used by RevertPreview) applies without adding any undo entry. Nothing
        /// happens when no chart is selected.
        /// </summary>
        public void ChangeChartTemplate(ChartTemplate chartTemplate,int isPreview = 0)
        {
            if (CurrItemChart!=null)
            {
                ChartInfo oldInfo = CurrItemChart.ChartInfo;
                // Blocks only one case: turning a non-pie chart into a pie while its table has
                // more than two columns. For example, a bar chart with 3 columns cannot become a
                // pie, while one with 2 columns can. A pie to pie change is always allowed.
                if ((chartTemplate.chartType != ChartType.Pie || (chartTemplate.chartType == ChartType.Pie && oldInfo.chartType == ChartType.Pie))
                    || !(oldInfo.table.columnCount > 2))
                {
                    UndoRedoItemChart ur = OnStartChangeChart(CurrItemChart);
                    if (isPreview == 1)
                    {
                        // Stores the current type and childChartIndex before they are overwritten
                        // below.
                        oldChartInfo = new ChartTemplate();
                        oldChartInfo.chartType = CurrItemChart.ChartInfo.chartType;
                        oldChartInfo.chartId = CurrItemChart.ChartInfo.childChartIndex;
                        _previewRecord = ur;
                    }
                    // Pie to pie with a new subtype: Normal sets the inner radius to 0, and
                    // Padding sets it to 20% of the outer radius, e.g. outer 100 gives inner 20.
                    // Other subtypes keep the existing inner radius.
                    if (CurrItemChart.ChartInfo.chartType == ChartType.Pie && CurrItemChart.ChartInfo.chartType == chartTemplate.chartType)
                    {
                        PieChartType typeOld = (PieChartType)CurrItemChart.ChartInfo.childChartIndex;
                        PieChartType typeNew = (PieChartType)chartTemplate.chartId;
                        if (typeOld != typeNew)
                        {
                            if (typeNew == PieChartType.NormalPieChartType)
                            {
                                CurrItemChart.ChartInfo.innerCircleRadius = 0;
                            }
                            else if(typeNew==PieChartType.PaddingPieChartType)
                            {
                                CurrItemChart.ChartInfo.innerCircleRadius = CurrItemChart.ChartInfo.outerCircleRadius *0.2f;
                            }
                        }                     
                    }
                    else if(chartTemplate.chartType==ChartType.Pie)
                    {
                        // Entering pie from another type sizes the outer radius to half the chart
                        // width, e.g. width 400 gives outer 200 and, for Padding, inner 40.
                        CurrItemChart.ChartInfo.outerCircleRadius = CurrItemChart.ChartInfo.width * 0.5f;
                        PieChartType typeNew = (PieChartType)chartTemplate.chartId;
                        if (typeNew == PieChartType.NormalPieChartType)
                        {
                            CurrItemChart.ChartInfo.innerCircleRadius = 0;
                        }
                        else if (typeNew == PieChartType.PaddingPieChartType)
                        {
                            CurrItemChart.ChartInfo.innerCircleRadius = CurrItemChart.ChartInfo.outerCircleRadius * 0.2f;
                        }
                    }
                    // Written only after the radius logic above, which needs the old type.
                    CurrItemChart.ChartInfo.chartType = chartTemplate.chartType;
                    CurrItemChart.ChartInfo.childChartIndex = chartTemplate.chartId;
                    if (CurrItemChart.ChartInfo.chartType == ChartType.Pie)
                    {
                        // A pie needs one material per row except one. Missing ones are appended
                        // with default colors, e.g. rowCount 5 with 3 materials adds one at index
                        // 3. Extra materials are left in place.
                        for(int i = oldInfo.materials.Count; i < oldInfo.table.rowCount - 1; i++)
                        {
                            ChartMaterialInfo info = new ChartMaterialInfo();
                            info.materialType = ChartMaterialType.Color;
                            info.color1 = ChartUtility.DataColumnSolidColor(i);
                            oldInfo.materials.Add(info);
                        }
                    }
                    // The old model is deleted before UpdateChart so geometry of the previous type
                    // does not remain.
                    CurrItemChart.DeleteChartModel();
                    CurrItemChart.UpdateChart();
                    SetChartData(CurrItemChart);
                    if (isPreview == 0)
                    {
                        // Reusing the preview record discards the record just started in this
                        // call, so the undo entry spans from before the preview to now.
                        if (_previewRecord != null && _previewRecord.ItemChart == CurrItemChart)
                        {
                            ur = _previewRecord;
                            _previewRecord = null;
                        }
                        OnEndChangeChart(CurrItemChart, ur);
                        // The page snapshot is refreshed only when a file is open.
                        if(FileManager.Instance.CurrentFile!=null)
                          SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.CurrentPage);
                    }                      
                }                  
            }                
        }

        /// <summary>
        /// Passing 2 restores the saved type without adding an undo entry. _previewRecord is
        /// cleared even when no preview was saved.
        /// </summary>
        public void RevertPreview()
        {
            if (oldChartInfo != null)
            {
                this.ChangeChartTemplate(oldChartInfo, 2);
                oldChartInfo = null;
            }
            _previewRecord = null;
        }

        /// <summary>
        /// A visible title keeps its formatting and only its text is replaced. A hidden title is
        /// switched on and rebuilt as centered text at the configured font size. The statistic
        /// event is sent even when no chart is selected.
        /// </summary>
        public void OnEndEditChartTitle(string title)
        {
            ItemChart itemChart = Instance.CurrItemChart;

            if (itemChart != null)
            {
                UndoRedoItemChart ur = OnStartChangeChart(CurrItemChart);

                TextInfo text = new TextInfo();
                if (itemChart.ChartInfo.chartTitle.isShow)
                {
                    text.text = itemChart.ChartInfo.chartTitle.title.Text;
                    text.richInfo = itemChart.ChartInfo.chartTitle.title.RichInfo;
                    text.backColor = itemChart.ChartInfo.chartTitle.title.BackColor;
                    text.hasBackColor = itemChart.ChartInfo.chartTitle.title.HasBackColor;

                    text.textWidth = itemChart.ChartInfo.chartTitle.title.Width;
                    text.textHeight = itemChart.ChartInfo.chartTitle.title.Height;
                    text.textDirection = itemChart.ChartInfo.chartTitle.title.TextDirection;

                    text.paragraphInfo = itemChart.ChartInfo.chartTitle.title.ParagraphInfo;
                    text.paragraphExtend = itemChart.ChartInfo.chartTitle.title.ParagraphExtend;

                    text.padding = itemChart.ChartInfo.chartTitle.title.Padding;
                    text.verticalAlign = itemChart.ChartInfo.chartTitle.title.VerticalAlign;
                    text.maxWidth = itemChart.ChartInfo.chartTitle.title.MaxWidth;
                    text.textAdaption = itemChart.ChartInfo.chartTitle.title.TextAdaption;
                    text.minSize = itemChart.ChartInfo.chartTitle.title.MinSize;
                    text.columnCount = itemChart.ChartInfo.chartTitle.title.ColumnCount;
                    text.columnInterval = itemChart.ChartInfo.chartTitle.title.ColumnInterval;
                    text.isInfinityLineWidth = itemChart.ChartInfo.chartTitle.title.IsInfinityLineWidth;

                    text.localPosition= itemChart.ChartInfo.chartTitle.title.LocalPosition;
                }
                else
                {
                    itemChart.ChartInfo.chartTitle.isShow = true;
                    text = ChartUtility.GetTextInfo(itemChart.ChartInfo.chartTitle.fontSize,itemChart.ChartInfo.chartTitle.title.Text, Justify.Center);
                }
                // Reuses the justify from the TextInfo chosen above, so a visible title keeps its
                // alignment.
                text = ChartUtility.ParseText(title,text, text.paragraphExtend.justify);

                itemChart.ChartInfo.chartTitle.title.CopyFrom(text);
                itemChart.UpdateChart();
                OnEndChangeChart(CurrItemChart,ur);
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_ChartEditMenu_ReviseChartName]);
        }

        /// <summary>
        /// Adds no undo record of its own, so callers wrap it. The pooled material for mat under
        /// this chart's id is deleted before mat's fields change.
        /// </summary>
        public void SetChartItemMaterial(ChartMaterialInfo mat, ColorItem chartColorItem)
        {
            if (CurrItemChart != null)
            {
                ChartMaterialPool.Delete(CurrItemChart.ChartInfo.chartId, mat);
                mat.materialType = (ChartMaterialType)chartColorItem.ChartColor.colorType;
                switch (mat.materialType)
                {
                    case ChartMaterialType.Color:
                        // A solid color sets both color fields to the same value.
                        mat.color1 = (Color32)MathfHelper.ParseHexstringToColor(chartColorItem.ChartColor.colorData);
                        mat.color2 = (Color32)MathfHelper.ParseHexstringToColor(chartColorItem.ChartColor.colorData);
                        break;
                    case ChartMaterialType.Gradient:
                        // Gradient data is split on commas into texture, first color and second
                        // color. Fewer than three parts throws IndexOutOfRangeException.
                        string[] arrysTexture2 = chartColorItem.ChartColor.colorData.Split(',');
                        mat.texture = arrysTexture2[0];
                        mat.color1 = (Color32)MathfHelper.ParseHexstringToColor(arrysTexture2[1]);
                        mat.color2 = (Color32)MathfHelper.ParseHexstringToColor(arrysTexture2[2]);
                        break;
                    case ChartMaterialType.Texture:
                        // Texture data only replaces the texture name, and the colors keep their
                        // previous values.
                        mat.texture = chartColorItem.ChartColor.colorData;
                        break;
                    default:
                        break;
                }
                CurrItemChart.UpdateChart();
            }
        }

        /// <summary>
        /// matIndex is 1-based here: 1 edits materials[0], and 0 throws.
        /// </summary>
        public void SetChartItemColor(ColorItem chartColorItem,int matIndex)
        {
            if (CurrItemChart != null)
            {
                UndoRedoItemChart ur = OnStartChangeChart(CurrItemChart);
                ChartMaterialInfo mat = CurrItemChart.ChartInfo.materials[matIndex-1];
                SetChartItemMaterial(mat, chartColorItem);
                OnEndChangeChart(CurrItemChart, ur);
            }
        }

        /// <summary>
        /// matIndex is 0-based here. The type, colors and texture of that material are copied onto
        /// every material, including itself. All pooled materials for the chart id are deleted
        /// first.
        /// </summary>
        public void SetAllChartItemColor(ItemChart currItemChart,int matIndex)
        {
            if (currItemChart != null)
            {
                UndoRedoItemChart ur = OnStartChangeChart(currItemChart);

                ChartMaterialPool.Delete(currItemChart.ChartInfo.chartId);
                ChartMaterialInfo mat = currItemChart.ChartInfo.materials[matIndex];
                for (int i = 0; i < currItemChart.ChartInfo.materials.Count; i++)
                {
                    currItemChart.ChartInfo.materials[i].materialType = mat.materialType;
                    currItemChart.ChartInfo.materials[i].color1 = mat.color1;
                    currItemChart.ChartInfo.materials[i].color2 = mat.color2;
                    currItemChart.ChartInfo.materials[i].texture = mat.texture;
                }
                currItemChart.UpdateChart();
                OnEndChangeChart(currItemChart, ur);
            }
        }

        /// <summary>
        /// rowData must be non-empty, because the column count is taken from its first row. The
        /// chart model is not rebuilt here, only the data and the undo record.
        /// </summary>
        public void ChangeTableInfo(ItemChart itemChart,List<ChartTableRow> rowData)
        {
            if (itemChart != null)
            {
                UndoRedoItemChart ur = OnStartChangeChart(itemChart);
                ChartInfo info = itemChart.ChartInfo;
                info.table.Rows.Clear();
                info.table.rowCount = rowData.Count;
                info.table.columnCount = rowData[0].RowItems.Count;
                info.table.Rows = rowData;
                // Non-pie charts need one material per column except one, and pies one per row
                // except one. For example, a bar chart with 4 columns needs 3 materials, so
                // materials 3 and 4 of 5 are removed from the pool and the list.
                int length = info.chartType != ChartType.Pie ? info.table.columnCount - 1 : info.table.rowCount - 1 ;
                for (int i = info.materials.Count; i < length; i++)
                {
                    ChartMaterialInfo mat = new ChartMaterialInfo();
                    mat.materialType = ChartMaterialType.Color;
                    mat.color1 = ChartUtility.DataColumnSolidColor(i);
                    info.materials.Add(mat);
                }
                while(length< info.materials.Count)
                {
                    ChartMaterialPool.Delete(info.chartId, info.materials[length]);
                    info.materials.RemoveAt(length);
                }
                OnEndChangeChart(itemChart, ur);
            }
        }
        /// <summary>
        /// Temporary chart shown by ShowChartPreview and destroyed by HiddenChartPreview.
        /// </summary>
        ItemChart _previewCtemChart = null;
        /// <summary>
        /// Builds a 400 by 300 by 10 chart from the template under the current page root, at zero
        /// position and unit scale. It needs an open file and is not recorded for undo.
        /// </summary>
        public void ShowChartPreview(ChartTemplate _template)
        {
            ItemDataChart data = new ItemDataChart();
            data.SetChartInfo(_template);
            data.Width = 400;
            data.Height = 300;
            data.Depth = 10;
            _previewCtemChart = new ItemChart(data);
            _previewCtemChart.IsImage = false;
            _previewCtemChart.Create(FileManager.Instance.CurrentFile.CurrentPage.Root, null);
            _previewCtemChart.Root.transform.localPosition = Vector3.zero;
            _previewCtemChart.Root.transform.localScale = Vector3.one;
            _previewCtemChart.Root.transform.localEulerAngles = data.LocalRotation;
        }
        /// <summary>
        /// The field keeps pointing at the destroyed chart afterwards.
        /// </summary>
        public void HiddenChartPreview()
        {
            if(_previewCtemChart!=null)
            _previewCtemChart.Destroy();
        }

        /// <summary>
        /// Returns null for a null chart. OnEndChangeChart treats a null record as nothing to add.
        /// </summary>
        private UndoRedoItemChart OnStartChangeChart(ItemChart itemChart)
        {
            UndoRedoItemChart ur = null;
            if (itemChart != null)
            {
                ur = new UndoRedoItemChart();
                ur.StartRecord(itemChart);
            }
            return ur;
        }
        /// <summary>
        /// The record is queued for undo only when IsVaild passes after EndRecord.
        /// </summary>
        private void OnEndChangeChart(ItemChart itmeChart, UndoRedoItemChart undoRedo)
        {
            if (undoRedo != null)
            {
                undoRedo.EndRecord(itmeChart);
                if (undoRedo.IsVaild())
                {
                    UndoRedoManager.Instance.AddOperation(undoRedo);
                }
            }
        }
    }
}
