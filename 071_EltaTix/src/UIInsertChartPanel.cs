/*
 * Runs a modal dialog for choosing a chart template to insert. On entry it wires three tab toggles
 * for histogram, line and pie charts, builds a pool of six hidden template items, and asks
 * ChartManager for histogram templates. The reply comes through a callback that subscribes for one
 * call and fills the pool. Switching tabs recolours the labels and requests that chart type's
 * templates in the same way. The dialog registers with the modal proxy while open and closes
 * itself when the editor state enters Play.
 */
using System.Collections.Generic;
using ND3DPPTCommon;
using SylaTec;
using PriviZo.ThreeDChart;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using CameraManager = SylaTec.CameraManager;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlginsertchartpanel.ab")]
    public class UIInsertChartPanel : DlgModelBase,IModal
    {
        /// <summary>
        /// Label colour for tabs that are switched off; switched-on tabs use white.
        /// </summary>
        Color blue = PriviZo.ThreeDChart.MathfHelper.ParseHexstringToColor("#368AC0FF");
        List<ChartTemplate> _currTemplateList;
        /// <summary>
        /// Starts as Histogram to match the initial load, so switching the histogram tab on again
        /// does not reload it.
        /// </summary>
        ChartType _currShowType = ChartType.Histogram;
        Toggle _histogramToggle;
        Toggle _lineToggle;
        Toggle _pieToggle;
        Text _histogramToggleText;
        Text _lineToggleText;
        Text _pieToggleText;
        GameObject _chartTemplateContent;
        List<GameObject> _templateItemsList;
        List<GameObject> _pageButtonsList;
        GameObject _templateItemPrefab;
        /// <summary>
        /// The number of pooled item slots, which is also the number of templates per page.
        /// </summary>
        const int _pageItemCount = 6;
        protected override void OnEnter()
        {
            base.OnEnter();
            IsAutoClose = true; 
            // Init runs on every entry, so toggle listeners and item lists are rebuilt each time
            // the dialog opens.
            Init();
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;
            RegisterModal();
        }

        protected override void OnExit()
        {
            base.OnExit();
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
            UnregisterModal(); 
        }

        private void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
            // Only the move into Play does anything: it closes the dialog.
            switch (e.CurState)
            {
                case FSMStateEnum.None:
                    break;
                case FSMStateEnum.Play:
                    UIManager.Instance.Close(this);
                    break;
                case FSMStateEnum.Edit:
                    break;
            }

        }
        public bool Init()
        {
            _templateItemsList = new List<GameObject>();
            _pageButtonsList = new List<GameObject>();

            _chartTemplateContent = transform.Find("ChartTemplate/ChartTemplateContent").gameObject;
            _histogramToggle = transform.Find("TabContent/HistogramToggle").GetComponent<Toggle>();
            // Removing old listeners first keeps a repeated Init from stacking duplicate handlers
            // on the same toggle.
            _histogramToggle?.onValueChanged.RemoveAllListeners();
            _histogramToggle?.onValueChanged.AddListener((bool isOn)=> { OnToggleClick(isOn, ChartType.Histogram); });

            _lineToggle = transform.Find("TabContent/LineToggle").GetComponent<Toggle>();
            _lineToggle?.onValueChanged.RemoveAllListeners();
            _lineToggle?.onValueChanged.AddListener((bool isOn) => { OnToggleClick(isOn, ChartType.Line); });

            _pieToggle = transform.Find("TabContent/PieToggle").GetComponent<Toggle>();
            _pieToggle?.onValueChanged.RemoveAllListeners();
            _pieToggle?.onValueChanged.AddListener((bool isOn) => { OnToggleClick(isOn, ChartType.Pie); });

            _histogramToggleText = transform.Find("TabContent/HistogramToggle/HistogramToggleTitle").GetComponent<Text>();
            _lineToggleText = transform.Find("TabContent/LineToggle/LineToggleTitle").GetComponent<Text>();
            _pieToggleText = transform.Find("TabContent/PieToggle/PieToggleTitle").GetComponent<Text>();

            // A manifest path under streaming assets is passed only when
            // ScreenResolutionHelper.ManifestPath is non-empty; otherwise an empty string is
            // passed.
            _templateItemPrefab = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(ChartEditControl.Instance.ABPath, "ChartTemplateItem", false, string.IsNullOrEmpty(ScreenResolutionHelper.ManifestPath) ? string.Empty : System.IO.Path.Combine(Application.streamingAssetsPath,ScreenResolutionHelper.ManifestPath));

            // Must follow the prefab load and the content lookup, because new items are
            // instantiated under _chartTemplateContent.
            CreateTemplateItems();
            LoadChartTemplate(ChartType.Histogram);
            return true;
        }

        public void LoadChartTemplate(ChartType type)
        {
            // Subscribing before the request means a reply delivered during the call itself is
            // still handled.
            ChartManager.Instance.LoadChartTemplateCallBack += ParseChartTemplateData;
            ChartManager.Instance.LoadChartTemplate(type);
        }

        public void ParseChartTemplateData(List<ChartTemplate> templateList, ChartType type)
        {
            // The handler removes itself first, so each subscription handles exactly one reply.
            ChartManager.Instance.LoadChartTemplateCallBack -= ParseChartTemplateData;
            _currTemplateList = templateList;
            int m_pageNumber = (templateList.Count - 1) / _pageItemCount + 1;
            SetListData(0, templateList);
        }

        public void SetPosByRect(RectTransform rect)
        {
            // GetWorldCorners fills corners[0] with the rect's bottom-left corner, and that point
            // is converted to screen pixels.
            Vector3[] corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            Vector3 topLef = UnityEngine.RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera,corners[0]);
            topLef.x = Mathf.RoundToInt(topLef.x);
            // Turns a bottom-origin screen y into an offset down from the top: with a 1080-pixel
            // screen, y 700 becomes -380.
            topLef.y = Mathf.RoundToInt(topLef.y)- Screen.height;
            (transform as RectTransform).anchoredPosition = topLef;
        }

        /// <summary>
        /// When a tab goes off, its label turns blue. When a tab other than the one shown goes on,
        /// its label turns white and its templates load; switching on the tab already shown does
        /// nothing.
        /// </summary>
        public void OnToggleClick(bool isOn, ChartType chartType)
        {
            if (!isOn)
            {
                switch (chartType)
                {
                    case ChartType.Histogram:
                        _histogramToggleText.color = blue;
                        break;
                    case ChartType.Line:
                        _lineToggleText.color = blue;
                        break;
                    case ChartType.Pie:
                        _pieToggleText.color = blue;
                        break;
                }
            }

            if (isOn && _currShowType != chartType)
            {
                switch (chartType)
                {
                    case ChartType.Histogram:
                        _histogramToggleText.color = Color.white;
                        break;
                    case ChartType.Line:
                        _lineToggleText.color = Color.white;
                        break;
                    case ChartType.Pie:
                        _pieToggleText.color = Color.white;
                        break;
                }
                LoadChartTemplate(chartType);
                _currShowType = chartType;
            }
        }

        void CreateTemplateItems()
        {
            // Items are created only when the pool is empty. Each starts inactive and already
            // knows this panel.
            if (_templateItemsList.Count == 0)
            {
                for (int i = 0; i < _pageItemCount; i++)
                {
                    _templateItemsList.Add(CreateTemplateItem());
                }
            }
        }

        GameObject CreateTemplateItem()
        {
            GameObject go = Instantiate(_templateItemPrefab, _chartTemplateContent.transform);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            go.SetActive(false);
            go.AddComponent<UIChartTemplateItem>().InitInsertPanelItem(this);
            return go;
        }
        void SetListData(int page, List<ChartTemplate> chartTemplate)
        {
            int index = page * _pageItemCount;
            int endIndex = page * _pageItemCount + _pageItemCount;

            // With 4 templates on page 0, slots 0 to 3 show templates 0 to 3 and slots 4 and 5 are
            // hidden.
            for (int i = 0; i < _pageItemCount; i++)
            {
                if (index + i < chartTemplate.Count)
                {
                    // A slot whose object has been destroyed is rebuilt before use.
                    if (_templateItemsList[i] == null)
                    {
                        _templateItemsList[i] = CreateTemplateItem();
                    }
                    _templateItemsList[i].SetActive(true);
                    if (_templateItemsList[i].GetComponent<UIChartTemplateItem>() == null)
                    {
                        _templateItemsList[i].AddComponent<UIChartTemplateItem>();
                    }
                    _templateItemsList[i].GetComponent<UIChartTemplateItem>().SetItem(chartTemplate[i]);
                }
                else
                {
                    _templateItemsList[i].SetActive(false);
                }
            }
            // Tips are renumbered after the slots are filled.
            SetLanguage();
        }

        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }

        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }

        protected override void SetLanguage()
        {
            base.SetLanguage();

            for (int i = 0; i < _templateItemsList.Count; i++)
            {
                UIChartTemplateItem item = _templateItemsList[i].GetComponent<UIChartTemplateItem>();
                if (item!=null)
                {
                    // Tips are numbered by slot position, starting at 1.
                    item.SetTip(i + 1);
                }
            }
        }
    }
}
