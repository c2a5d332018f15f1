/*
 * Drives a menu-bar panel that pages through chart style templates for the currently selected
 * chart, seven per page. On enable it reads the selected chart's type and child index, jumps to
 * the page holding that index, and builds template items by cloning a hidden prefab into the
 * default style group. The Up and Down buttons move one page at a time and, at a catalog's edge,
 * cross into the neighbouring ChartType value. More opens a full list dialog beside the group and
 * hides the main panel. Each page change destroys the previous items, rebuilds them and re-applies
 * hover tips.
 */
using Autofac;
using SylaTec;
using PriviZo.DataProvider.BaseData;
using PriviZo.ThreeDChart;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using CameraManager = SylaTec.CameraManager;

namespace EltaTix
{
    sealed partial class ChartMenuBar : MenuBarBase
    {
        /// <summary>
        /// Templates shown per page: page n covers template indices n*7 to n*7+6, so child index 9
        /// lands on page 1.
        /// </summary>
        private const int PAGE_ITEM_COUNT = 7;
        #region Fields

        /// <summary>
        /// Items built for the page currently shown; ClearItems destroys them and ShowPage replaces
        /// the list.
        /// </summary>
        private List<UIChartTemplateItem> _chartTypeItems = new List<UIChartTemplateItem>();
        private bool _isShowingLinePage = false;
        /// <summary>
        /// Zero-based page within _currPageChartType; ShowPage sets it together with the catalog.
        /// </summary>
        private int _currTypePageIndex = 0;

        #region Define Fields
        private Button _btnUp;
        private Button _btnDown;
        private Button _btnMore;
        /// <summary>
        /// 折线图默认样式区域
        /// </summary>
        private RectTransform _defaultStyleGroup;
        /// <summary>
        /// ChartType whose templates the visible page lists; it can differ from _currChartType
        /// after paging across catalogs.
        /// </summary>
        private ChartType _currPageChartType;
        /// <summary>
        /// Type and child index of the selected chart, captured in OnEnable; when nothing is
        /// selected they keep their previous values.
        /// </summary>
        private ChartType _currChartType;
        private int _currChartTypeChildIndex;
        /// <summary>
        /// Template object found under the group and deactivated; CreateItem clones it for each
        /// visible template.
        /// </summary>
        private GameObject _styleItemPrefab;
        private RecordChartInfo _recordInfo;
        private CanvasGroup _canvasGroup;
        Transform _mainPanel;
        #endregion
        #endregion
        #region Overide Functions
        protected override void OnInitialise()
        {
            base.OnInitialise();
            //加载重置
            GameObject ui = LoadABGameObject(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/resetitemmenubar.ab"));
            if (ui != null)
            {
                // Passing false for worldPositionStays keeps the loaded UI's local layout values
                // relative to this panel.
                ui.transform.SetParent(transform, false);
                ui.AddComponent<ResetItemMenuBar>().ShowSplit(false);
            }

            _defaultStyleGroup = transform.FindDeepChildComponent<RectTransform>("DefaultStyleGroup");
            _styleItemPrefab = _defaultStyleGroup.FindDeepChild("StyleItem").gameObject;
            // The template itself is hidden so only its clones appear in the group.
            _styleItemPrefab.gameObject.SetActive(false);

            // This panel is passed to the list dialog in OnMorePage and hidden while that dialog
            // is open.
            _mainPanel = transform.Find("ChangeStyle/StylePart");
            //绑定
            //翻页按键
            _btnUp = BindButton("ChangeStyle/StylePart/TurnPage/BtnUp", OnUpPage);
            _btnDown = BindButton("ChangeStyle/StylePart/TurnPage/BtnDown", OnDownPage);
            _btnMore = BindButton("ChangeStyle/StylePart/TurnPage/BtnMore", OnMorePage);

            _canvasGroup = this.GetComponent<CanvasGroup>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // The page index is reset here, but InitDefaultStyleGroup recomputes it from the child
            // index just below.
            _currTypePageIndex = 0;
            ItemChart ic = GetCurrentItemChart();
            // With no chart selected, the previous type and index are reused, so the page shown is
            // whatever was last recorded.
            if (ic != null)
            {
                _currChartType = ic.ChartInfo.chartType;
                _currChartTypeChildIndex = ic.ChartInfo.childChartIndex;
            }
            InitDefaultStyleGroup();
            RefreshPanel();
        }

        protected override void SetLanguage()
        {
            base.SetLanguage();
            // Tips go only to the first two items, and only when the page has at least two; this
            // also runs after every page rebuild through ShowPage.
            if (_chartTypeItems.Count >= 2)
            {
                MouseHoverTip.AddMouseHoverTip(_chartTypeItems[0].gameObject, MultiLanguageDef.TIP_StyleItem1);
                MouseHoverTip.AddMouseHoverTip(_chartTypeItems[1].gameObject, MultiLanguageDef.TIP_StyleItem2);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        protected override void RefreshPanel()
        {
            // All controls are enabled only when GetCurrentItemChart finds a chart; otherwise the
            // whole bar is made non-interactable.
            ItemChart currentChart = GetCurrentItemChart();
            if (currentChart != null)
            {
                InteractableAll(true);
                RefreshUIByItem(currentChart);
            }
            else
            {
                InteractableAll(false);
            }
        }

        public void RefreshUIByItem(ItemChart item)
        {
        }

        protected override void InteractableAll(bool interactable)
        {
            base.InteractableAll(interactable);
            // CanvasGroup.interactable also switches every selectable beneath this object,
            // including the page buttons.
            _canvasGroup.interactable = interactable;
        }
        #endregion

        private void InitDefaultStyleGroup()
        {
            // Integer division picks the page holding the selected template, e.g. child index 15
            // gives page 2, which covers items 14 to 20.
            _currTypePageIndex = _currChartTypeChildIndex / PAGE_ITEM_COUNT;
            ShowPage(_currChartType, _currTypePageIndex);
        }


        private UIChartTemplateItem CreateItem(ChartTemplate chartTemplate)
        {
            // The clone is activated because the prefab was deactivated in OnInitialise; parenting
            // without keeping the world position lets the group's layout place it.
            GameObject go = GameObject.Instantiate(_styleItemPrefab);
            go.SetActive(true);
            go.transform.SetParent(_defaultStyleGroup, false);
            UIChartTemplateItem uiItem = go.AddComponent<UIChartTemplateItem>();
            uiItem.SetItem(chartTemplate);
            return uiItem;
        }

        private ItemChart GetCurrentItemChart()
        {
            // The selection is resolved from the dependency container on each call, so the result
            // follows the live selection.
            List<BaseInstance> selectedItemList = Autofac.DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            // A single selection returns that item if it is a chart, else null; a multi-selection
            // returns the last item only when it is a chart, e.g. [text, chart] gives the chart
            // but [chart, text] gives null.
            if (selectedItemList != null && selectedItemList.Count == 1)
            {
                return selectedItemList[0] as ItemChart;
            }
            else
            {
                if (selectedItemList != null && selectedItemList.Count > 0)
                {
                    if (selectedItemList[selectedItemList.Count - 1] is ItemChart)
                    {
                        return selectedItemList[selectedItemList.Count - 1] as ItemChart;
                    }
                }
            }
            return null;
        }


        #region 组件响应

        private void OnUpPage()
        {
            ChartType pageCatalog;
            int pageNo;
            // Inside a catalog this goes back one page; on page 0 it steps to the preceding
            // ChartType value and opens the page given by count / 7, e.g. 15 templates give page
            // 2.
            if (_currTypePageIndex > 0)
            {
                pageCatalog = _currPageChartType;
                pageNo = _currTypePageIndex - 1;
            }
            else
            {
                pageCatalog = _currPageChartType - 1;
                int count = ChartManager.Instance.ChartTypeData[pageCatalog].Count;
                pageNo = count / PAGE_ITEM_COUNT;
            }
            ShowPage(pageCatalog, pageNo);
        }

        private void OnDownPage()
        {
            int count = ChartManager.Instance.ChartTypeData[_currPageChartType].Count;
            int pageTotal = count / PAGE_ITEM_COUNT;
            ChartType pageCatalog;
            int pageNo;
            // pageTotal is count / 7, so with 15 templates Down moves from page 1 to page 2, and
            // from page 2 to page 0 of the next ChartType value.
            if (_currTypePageIndex >= pageTotal)
            {
                pageCatalog = _currPageChartType + 1;
                pageNo = 0;
            }
            else
            {
                pageNo = _currTypePageIndex + 1;
                pageCatalog = _currPageChartType;
            }
            ShowPage(pageCatalog, pageNo);
        }

        private void OnMorePage()
        {
            ItemChart item = GetCurrentItemChart();
            if (item != null)
            {
                //获取"默认样式"组件，计算弹出的位置
                Vector3[] defaultRtCorners = new Vector3[4];
                // Corner index 1 from GetWorldCorners is the group's top-left; it is converted to
                // screen space with the UI camera to place the dialog.
                _defaultStyleGroup.GetWorldCorners(defaultRtCorners);
                Vector3 showRightTopPos = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, defaultRtCorners[1]);
                //弹出折线图其它样式列表
                DlgChartTypeList listDlg = UIManager.Instance.Open<DlgChartTypeList>();
                if (listDlg != null)
                {
                    // The dialog receives the whole template table, the selected chart's type and
                    // child index, and the main panel object; the panel is hidden only when the
                    // dialog actually opened.
                    listDlg.ShowChartList(showRightTopPos, ChartManager.Instance.ChartTypeData, item.ChartInfo.chartType, item.ChartInfo.childChartIndex, _mainPanel.gameObject);
                    _mainPanel.gameObject.SetActive(false);
                }
            }
        }
        #endregion

        #region other
        void ShowPage(ChartType chartType, int pageIndex)
        {
            //先清空
            ClearItems();

            _currPageChartType = chartType;
            _currTypePageIndex = pageIndex;
            // ShowPage is the point where catalog and page are updated together; the start index
            // is page*7, so page 1 starts at template 7.
            int startIndex = _currTypePageIndex * PAGE_ITEM_COUNT;
            _chartTypeItems = CreateItems(ChartManager.Instance.ChartTypeData[_currPageChartType], startIndex);

            // Button states depend on the new catalog and page, so they are refreshed after the
            // state fields change.
            RefreshUpDown(_currPageChartType, _currTypePageIndex);

            // Hover tips are bound to the fresh items, because the old ones were destroyed.
            SetLanguage();
        }

        private List<UIChartTemplateItem> CreateItems(List<ChartTemplate> templatelist, int startIndex)
        {
            List<UIChartTemplateItem> itemList = new List<UIChartTemplateItem>();
            // Indices past the catalog's end are skipped, so the last page can hold fewer than
            // seven items, or none.
            int pageEndChildIndex = startIndex + PAGE_ITEM_COUNT;
            for (int i = startIndex; i < pageEndChildIndex; i++)
            {
                if (i < templatelist.Count)
                {
                    UIChartTemplateItem uIChart = CreateItem(templatelist[i]);
                    itemList.Add(uIChart);
                }
            }
            return itemList;
        }


        private void ClearItems()
        {
            for (int i = 0; i < _chartTypeItems.Count; i++)
            {
                // Destroy takes effect at the end of the frame, while Clear empties the list at
                // once so no stale references remain.
                GameObject.Destroy(_chartTypeItems[i].gameObject);
            }

            _chartTypeItems.Clear();
        }


        private void RefreshUpDown(ChartType chartType, int pageIndex)
        {
            int maxBarPageIndex = ChartManager.Instance.ChartTypeData[ChartType.Histogram].Count / PAGE_ITEM_COUNT;

            //根据现在的page刷新up和down按钮
            if (chartType == ChartType.Line && pageIndex == 0)
            {
                // Up is disabled only on page 0 of the Line catalog; any other page or catalog
                // keeps it enabled.
                Interactable(_btnUp, false);
            }
            else
            {
                Interactable(_btnUp, true);
            }

            if (chartType == ChartType.Pie && pageIndex >= maxBarPageIndex)
            {
                Interactable(_btnDown, false);
            }
            else
            {
                Interactable(_btnDown, true);
            }
        }
        #endregion
    }
}
