/*
 * Shows a modal popup that lists chart templates grouped by chart type. Each group is a cloned
 * title and a cloned group container placed under "Container". OnEnter must run first, because it
 * finds the hidden templates that CreateGroup and CreateItem clone. ShowChartList clears the old
 * groups, builds one group per type, marks the current template as selected and makes every item
 * close the dialog when clicked. _chartTemplateLists tracks the live groups so ClearAllItems can
 * destroy them.
 */
using System.Collections.Generic;
using DG.Tweening;
using SylaTec;
using PriviZo.ThreeDChart;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/uichart.ab", ResName = "DlgChartList")]
    public class DlgChartTypeList : DlgModelBase,IModal
    {
       
        /// <summary>
        /// Holds the cloned title and group objects for one chart type, plus the item components
        /// created inside that group.
        /// </summary>
        class ChartItemList
        {
            public GameObject Title;
            public GameObject Group;
            public List<UIChartTemplateItem> itemLists=new List<UIChartTemplateItem>();
        }

        private GameObject _groupPrefab;
        private GameObject _titlePrefab;
        private GameObject _itemPrefab;

        private RectTransform _containerRT;

        private GameObject _stylePanel;

        /// <summary>
        /// Holds one entry per chart type currently shown and is emptied by ClearAllItems before
        /// each rebuild.
        /// </summary>
        Dictionary<ChartType, ChartItemList> _chartTemplateLists = new Dictionary<ChartType, ChartItemList>();

        protected override void OnEnter()
        {
            base.OnEnter();
            IsAutoClose = true;
            _containerRT = transform.Find("Container") as RectTransform;
            _groupPrefab = _containerRT.Find("Group").gameObject;
            _titlePrefab = _containerRT.Find("GroupTitle").gameObject;
            // The item template is looked up on the dialog itself, not under the container, so its
            // clones are parented explicitly in CreateItem.
            _itemPrefab = transform.Find("StyleItem").gameObject;
            // The templates stay hidden so that only the active clones appear in the list.
            _groupPrefab.SetActive(false);
            _titlePrefab.SetActive(false);
            _itemPrefab.SetActive(false);
            RegisterModal();
        }
        
        protected override void OnExit()
        {
            base.OnExit();
            // Shows again the panel stored by ShowChartList; the null-conditional skips this when
            // no panel was stored.
            _stylePanel?.SetActive(true);
            UnregisterModal();
        }

        
        
        private UIChartTemplateItem CreateItem(ChartType chartType)
        {
            // Creates the group if it is missing. ShowChartList always creates the group first, so
            // there the item is just added to the existing group.
            if (!_chartTemplateLists.ContainsKey(chartType))
            {
                CreateGroup(chartType);
            }
            
            var item =  GameObject.Instantiate(_itemPrefab, _chartTemplateLists[chartType].Group.transform);
            item.SetActive(true);
            return item.GetOrAddComponent<UIChartTemplateItem>();
        }

        private void CreateGroup(ChartType chartType)
        {
            var titleGo = GameObject.Instantiate(_titlePrefab, _containerRT);
            var groupGo = GameObject.Instantiate(_groupPrefab, _containerRT);
            titleGo.SetActive(true);
            groupGo.SetActive(true);
            var title = titleGo.GetComponentInChildren<Text>();
   
            var str=GetChartTypeName(chartType);
            title.text = str;
            var chartItemList = new ChartItemList();
            chartItemList.Title = titleGo;
            chartItemList.Group = groupGo;
            // Dictionary.Add throws if the type already has a group, so ClearAllItems must run
            // before the same type is created again.
            _chartTemplateLists.Add(chartType,chartItemList);
        }

        public void ShowChartList(Vector2 anchorPosition,Dictionary<ChartType, List<ChartTemplate>> chartTypeData,ChartType chartType,int selectId,GameObject stylePanel)
        {
            _stylePanel = stylePanel;
            ClearAllItems();
            _containerRT.anchoredPosition = anchorPosition;
            // Walks the first three ChartType values by integer cast. chartTypeData must hold a
            // list for each of them, or the indexer throws KeyNotFoundException.
            for (int i = 0; i < 3; i++)
            {
                var ctype = (ChartType) i;
                CreateGroup(ctype);
                var chartTemplates = chartTypeData[ctype];
                for (int j = 0; j < chartTemplates.Count; j++)
                {
                    var item = CreateItem(ctype);
                    _chartTemplateLists[ctype].itemLists.Add(item);
                    item.SetItem(chartTemplates[j]);
                    // Choosing any template closes this dialog through UIManager.
                    item.ChangeTemplateBgBtn.onClick.AddListener(() =>
                    {
                        UIManager.Instance.Close<DlgChartTypeList>();
                    });
                    // Only the item whose type equals chartType and whose chartId equals selectId
                    // is highlighted. For example, Pie with selectId 5 marks just the Pie template
                    // whose id is 5.
                    if (ctype == chartType && selectId == chartTemplates[j].chartId)
                    {
                        item.SetSelected();
                    }
                }
            }

            
        }

        void ClearAllItems()
        {
            foreach (var list in _chartTemplateLists)
            {
                // Destroying a group also removes its item children, so itemLists needs no
                // separate cleanup.
                GameObject.Destroy(list.Value.Title);
                GameObject.Destroy(list.Value.Group);
            }
            
            _chartTemplateLists.Clear();
        }

        private string GetChartTypeName(ChartType chartType)
        {
            switch(chartType)
            {
                case ChartType.Histogram:
                {
                    return MultiLanguageDef.Chart_3D_Column;
                }
                case ChartType.Pie:
                {
                    return MultiLanguageDef.Chart_3D_PieChart;
                }
                case ChartType.Line:
                {
                    return MultiLanguageDef.Chart_3D_Line_Chart;
                }
                
            }
            // Fixed fallback label for any type other than the three handled cases.
            return "无";
        }
        
        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }

        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }
    }
 }
