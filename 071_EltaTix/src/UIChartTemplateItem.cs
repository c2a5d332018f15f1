/*
 * Drives one chart template tile used to insert a new chart or restyle the selected one, including
 * hover previews. Awake binds whichever named buttons exist, and SetItem supplies the template and
 * thumbnail. Insert builds a fixed-size chart on the current page, opens the chart edit UI when
 * enabled and records a statistic. Change applies the template to ChartEditControl's current
 * chart. Previews come in two kinds: a delayed insert preview run as a cancellable task, and an
 * immediate temporary restyle tracked by _isPreviewOpen. HiddenChartPreview undoes both.
 */
using System.Collections;
using System.Collections.Generic;
using ND3DPPTCommon;
using UnityEngine;
using UnityEngine.UI;
using Autofac;
using AIAssistant;
using System;
using SylaTec;
using PriviZo.DataProvider.BaseData;
using PriviZo.ThreeDChart;
using PriviZo.Statistic;

namespace EltaTix
{
    /// <summary>
    /// 图表插入面板模板界面
    /// </summary>
    public class UIChartTemplateItem : MonoBehaviour
    {
        private RawImage _image;
        private Button _insertBtn;
        private Button _changeTemplateBtn;
        private ButtonAdvanced _previewBtn;
        private ButtonAdvanced _previewBgBtn;

        /// <summary>
        /// Set by SetItem; the click, hover and statistic code all read it.
        /// </summary>
        private ChartTemplate _template;
        /// <summary>
        /// True only after ShowChangeChartPreview has applied a temporary template to the current
        /// chart; HiddenChartPreview uses it to decide whether RevertPreview must run.
        /// </summary>
        private bool _isPreviewOpen;
        private UIInsertChartPanel _insertChartPanel;
        /// <summary>
        /// Pending delayed insert preview; it is stopped before a new one starts, on hide and on
        /// insert, so a late preview cannot appear after the pointer left.
        /// </summary>
        private Task _previewTask;
        private Text textInsert;
        private Text textChange;
        private Text textPreview;

        public ButtonAdvanced ChangeTemplateBgBtn { get { return _changeTemplateBgBtn; } }
        private ButtonAdvanced _changeTemplateBgBtn;
        /// <summary>
        /// Every child lookup is optional; a missing child leaves its button and text fields null
        /// and its handlers unbound.
        /// </summary>
        private void Awake()
        {
            _image = this.GetComponentInChildren<RawImage>();
            var tr = AppUtility.FindDeepChild(gameObject, "InsertBtn");
            if (tr)
            {
                _insertBtn = tr.GetComponent<Button>();
                _insertBtn.onClick.AddListener(OnInsertBtnClick);
                textInsert = _insertBtn.GetComponentInChildren<Text>();
            }

            var trBtn = AppUtility.FindDeepChild(gameObject, "ChangeBtn");
            if (trBtn)
            {
                _changeTemplateBtn = trBtn.GetComponent<Button>();
                _changeTemplateBtn.onClick.AddListener(OnChangeTemplateBtnClick);
                textChange = trBtn.GetComponentInChildren<Text>();
            }

            var trPriewBtn = AppUtility.FindDeepChild(gameObject, "PreviewBtn");
            if (trPriewBtn)
            {
                _previewBtn = trPriewBtn.GetComponent<ButtonAdvanced>();
                _previewBtn.onClick.AddListener(OnClickChangeChartPriew);
                textPreview = _previewBtn.GetComponentInChildren<Text>();
                // Leaving the preview button undoes the temporary restyle its click applied.
                _previewBtn.onPointerExit.AddListener((a) =>
                {
                    HiddenChartPreview();
                });

            }

            Transform chartTemplateImg = AppUtility.FindDeepChild(gameObject, "ChartTemplateImg");
            if (chartTemplateImg)
            {
                _previewBgBtn = chartTemplateImg.GetComponent<ButtonAdvanced>();
                // Hover over the thumbnail starts the delayed insert preview; exit cancels the
                // task and hides it.
                _previewBgBtn.onPointerEnter.AddListener(ShowCreateChartPreview);
                _previewBgBtn.onPointerExit.AddListener(HiddenChartPreview);
            }

            var changeTemplateBgBtn = AppUtility.FindDeepChild(gameObject, "ChangeTemplateBgBtn");
            if (changeTemplateBgBtn)
            {
                this._changeTemplateBgBtn = changeTemplateBgBtn.GetComponent<ButtonAdvanced>();
                // Unlike the thumbnail hover, this shows the change preview immediately, with no
                // delay.
                this._changeTemplateBgBtn.onPointerEnter.AddListener(delegate (UnityEngine.EventSystems.PointerEventData a) { ShowChangeChartPreview(); });
                this._changeTemplateBgBtn.onPointerExit.AddListener(HiddenChartPreview);
            }
            // Unity names prefab instances with a "(Clone)" suffix, so a StyleItem instance uses
            // its own ButtonAdvanced instead, overwriting any child found above. Hover previews
            // and click commits the template. Renaming the instance skips this.
            if (this.gameObject.name == "StyleItem(Clone)")
            {
                this._changeTemplateBgBtn = this.gameObject.GetComponent<ButtonAdvanced>();
                this._changeTemplateBgBtn.onPointerEnter.AddListener(delegate (UnityEngine.EventSystems.PointerEventData a) { ShowChangeChartPreview(); });
                this._changeTemplateBgBtn.onClick.AddListener(OnChangeTemplateBtnClick);
                this._changeTemplateBgBtn.onPointerExit.AddListener(HiddenChartPreview);
            }

        }

        public void InitInsertPanelItem(UIInsertChartPanel insertChartPanel)
        {
            _insertChartPanel = insertChartPanel;
        }
        /// <summary>
        /// StartCoroutine needs this GameObject to be active.
        /// </summary>
        public void SetItem(ChartTemplate template)
        {
            _template = template;
            StartCoroutine(SetImage(template.thumbPath));
        }

        /// <summary>
        /// Loading is synchronous and happens before the only yield, so the texture is already
        /// assigned when SetItem returns.
        /// </summary>
        IEnumerator SetImage(string path)
        {
            // Empty when no manifest path is configured; otherwise it is resolved under
            // StreamingAssets, e.g. "m/x.manifest" becomes streamingAssetsPath/m/x.manifest.
            string manifestPath = string.IsNullOrEmpty(ScreenResolutionHelper.ManifestPath) ? string.Empty : System.IO.Path.Combine(Application.streamingAssetsPath, ScreenResolutionHelper.ManifestPath); // assetbundle manifest 路径
            Texture2D tex = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Texture2D>(ChartEditControl.Instance.ABPath, path, false, manifestPath);
            _image.texture = tex;
            yield return null;
        }
        private void OnInsertBtnClick()
        {
            // Cancel and hide before inserting so a pending delayed preview cannot show over the
            // new chart.
            if (_previewTask != null)
            {
                _previewTask.Stop();
            }
            HiddenChartPreview();
            InsertChart();

            // 关闭插入图表面板
            UIManager.Instance.Close<UIInsertChartPanel>();
            // ConvertChartType reads _template, so the statistic is sent only when a template is
            // set.
            if (_template != null)
            {
                Dictionary<string, string> data = new Dictionary<string, string>();
                string chartType = ConvertChartType((int)_template.chartType);
                data.Add("ChartType", $"{chartType}");
                StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_InsertChart], data);
            }
        }

        /// <summary>
        /// Uses a fixed 400 × 300 × 10 size, adds the chart to the current file's current page,
        /// then passes the same file, page and item to the resolved ArtificialOperationItem.
        /// </summary>
        private void InsertChart()
        {
            ItemDataChart chartData = new ItemDataChart();
            chartData.SetChartInfo(_template);
            chartData.Width = 400f;
            chartData.Height = 300f;
            chartData.Depth = 10f;

            ItemChart item = new ItemChart(chartData);
            item.IsImage = false;
            GalroRo.FileManager.Instance.AddItem(GalroRo.FileManager.Instance.CurrentFile, GalroRo.FileManager.Instance.CurrentFile.CurrentPage, item);

            var op = Autofac.DependencyInjection.Container.Resolve<ArtificialOperationItem>();
            op.OnAddItem(GalroRo.FileManager.Instance.CurrentFile, GalroRo.FileManager.Instance.CurrentFile.CurrentPage, item);

            // 显示图表编辑界面
            DlgMain dlgMain = UIManager.Instance.GetExistDlg<DlgMain>();
            
            // The edit panel opens in the main dialog's right container only when the UIChartEdit
            // module is enabled.
            if (ModuleUIManager.Instance.IsItemActive("UIChartEdit"))
            {
                UIChartEdit chartEditPanel = UIManager.Instance.Open<UIChartEdit>();
                dlgMain.ShowInRightContainer(chartEditPanel);
            }

            // 显示图表编辑菜单栏
            if (ModuleUIManager.Instance.IsItemActive("ChartMenuBar"))
            {
                // The `as` cast and null-conditional calls make a missing dialog or a different
                // bar type a no-op.
                FormatMenuBar bar = dlgMain?.OnSwitchToMenuBar(typeof(FormatMenuBar)) as FormatMenuBar;
                bar?.ShowChildMenuBar<ChartMenuBar>();
            }
        }

        private void OnChangeTemplateBtnClick()
        {
            // Without a current chart the click does nothing.
            if (ChartEditControl.Instance.CurrItemChart != null)
            {
                ChartInfo info = ChartEditControl.Instance.CurrItemChart.ChartInfo;
                //转换到pie需提示可能丢失数据
                if (_template.chartType == ChartType.Pie
                    && info.chartType != ChartType.Pie
                    && info.table.columnCount > 2)
                {
                    // The alert only offers Yes and the method returns, so a switch from non-pie
                    // to pie is refused when the table has more than two columns, e.g. 3 columns.
                    // The literal "\\n" sequences in the message become real line breaks.
                    DlgAlertBox.Show(DlgAlertBox.AlertType.Yes, $"{MultiLanguageDef.COMMON_NOTIFY}", $"{MultiLanguageDef.CHART_SWITCH_TYPE}".Replace("\\n", "\n"));
                    return;
                }
                // Clearing the flag first means a later pointer exit will not revert the template
                // committed on the next line.
                _isPreviewOpen = false;
                ChartEditControl.Instance.ChangeChartTemplate(_template);
                if (_template != null)
                {
                    Dictionary<string, string> data = new Dictionary<string, string>();
                    string chartType = ConvertChartType((int)_template.chartType);
                    data.Add("ChartType", $"{chartType}");
                    StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_ChartEditMenu_ChangeTemplateType], data);
                }
            }
        }

        /// <summary>
        /// Shows the temporary restyle on click, then logs the preview statistic with the
        /// template's type label.
        /// </summary>
        private void OnClickChangeChartPriew()
        {
            ShowChangeChartPreview();

            if (_template != null)
            {
                Dictionary<string, string> data = new Dictionary<string, string>();
                string chartType = ConvertChartType((int)_template.chartType);
                data.Add("ChartType", $"{chartType}");
                StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_ChartEditMenu_PreviewTemplate], data);
            }

        }

        /// <summary>
        /// Clears any earlier preview first, so only one temporary restyle exists. The call with
        /// argument 1 is the one HiddenChartPreview later undoes through RevertPreview.
        /// </summary>
        private void ShowChangeChartPreview()
        {
            HiddenChartPreview();

            if (ChartEditControl.Instance.CurrItemChart == null)
            {
                return;
            }

            ChartEditControl.Instance.ChangeChartTemplate(_template, 1);
            _isPreviewOpen = true;
        }

        /// <summary>
        /// Maps _template.chartType to a fixed label for histogram, line and pie; any other type
        /// yields an empty string.
        /// </summary>
        private string ConvertChartType(int chartType)
        {
            string chartStr = string.Empty;
            
            if(_template.chartType == ChartType.Histogram)
            {
                chartStr = "3D柱状图";
            }
            if (_template.chartType == ChartType.Line)
            {
                chartStr = "3D折线图";
            }
            if (_template.chartType == ChartType.Pie)
            {
                chartStr = "3D饼图";
            }
            
            return chartStr;
        }

        /// <summary>
        /// Restarting the task on each enter makes the 0.25 s delay count from the latest hover.
        /// </summary>
        private void ShowCreateChartPreview(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (_previewTask != null)
            {
                _previewTask.Stop();
            }

            _previewTask = ND3DPPTCommon.Task.CreateTask(WaitForShowChartPreviewItem());
        }

        IEnumerator WaitForShowChartPreviewItem()
        {
            // A pointer that leaves within 0.25 s stops the task first, so no insert preview
            // appears.
            yield return new WaitForSeconds(0.25f);
            ChartEditControl.Instance.ShowChartPreview(_template);
        }

        /// <summary>
        /// Can be called when nothing is shown. It reverts only a restyle that was applied, always
        /// stops the pending task and hides the insert preview, then clears the flag.
        /// </summary>
        private void HiddenChartPreview()
        {
            if (_isPreviewOpen)
            {
                ChartEditControl.Instance.RevertPreview();
            }

            if (_previewTask != null)
            {
                _previewTask.Stop();
            }

            ChartEditControl.Instance.HiddenChartPreview();
            _isPreviewOpen = false;
        }

        /// <summary>
        /// Overload that matches the pointer event listener signature.
        /// </summary>
        private void HiddenChartPreview(UnityEngine.EventSystems.PointerEventData eventData)
        {
            HiddenChartPreview();
        }

        public void SetSelected()
        {
        }

        /// <summary>
        /// The tip key is TIP_BtnInsertChart with the index appended, e.g. index 2 appends "2";
        /// nothing is added when there is no insert button.
        /// </summary>
        public void SetTip(int index)
        {
            string tip = MultiLanguageDef.TIP_BtnInsertChart+index;
            if (_insertBtn != null)
            {
                MouseHoverTip.AddMouseHoverTip(_insertBtn.gameObject, tip, TextAnchor.MiddleLeft);
            }
        }
    }
}
