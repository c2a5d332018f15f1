/*
 * Drives a two-tab popup that lists download tasks from HttpDownloadBigFileManager. One tab shows
 * tasks still in progress, with progress, speed, remaining time and per-item pause, resume, retry
 * and delete controls. The other shows finished items with insert, open and delete actions.
 * OnEnter binds the prefab fields, loads row templates, subscribes to the manager's progress and
 * status events and selects the first tab, whose toggle handler rebuilds that tab's rows. Both
 * tabs group items by calendar day through ArrangeLoadingData or ArrangeData and keep
 * identifier-keyed node maps, which the event handlers use to update or remove one row without a
 * full rebuild. Delete and retry confirmations are separate popups whose callbacks come back here
 * with an object array holding the item and its node.
 */
using DG.Tweening;
using ND3DPPTCommon.Extension;
using EltaTix.ResourcesCenterData;
using PriviZo;
using PriviZo.DataProvider.BaseData;
using PriviZo.InputEvent;
using PriviZo.Network.ContentManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.EventSystems;
using EltaTix;
using SylaTec;
using SylaTec.LO;

namespace EltaTix
{
    /// <summary>
    /// The attribute names the asset bundle and prefab for this dialog. AutoSetField in OnEnter
    /// resolves every TransformBind field below against that prefab, so those fields stay null
    /// until OnEnter has run.
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/resourcecenter.ab", ResName = "DownloadList.prefab")]
    public class DownloadListView : DlgModelBase
    {
        /// <summary>
        /// Height given to every day header except the first. In a full build the first header
        /// keeps its prefab height; after a single finished-row deletion it is set to 20.
        /// </summary>
        private const float TimeNodeHeight = 34.0f;
        [TransformBind("Root/Tab/Downloading")]
        Toggle _downloadingToggle;
        [TransformBind("Root/Tab/Downloaded")]
        Toggle _downloadedToggle;
        /// <summary>
        /// Bound to the same path as _downloadingToggle, so the label text and the toggle sit on
        /// one GameObject; the hover handlers and toggle listeners recolor this text.
        /// </summary>
        [TransformBind("Root/Tab/Downloading")]
        Text _downloadingText;
        [TransformBind("Root/Tab/Downloaded")]
        Text _downloadedText;

        [TransformBind("Root/TabPage/DownloadingPage")]
        RectTransform _downloadingPage;
        [TransformBind("Root/TabPage/DownloadedPage")]
        RectTransform _downloadedPage;
        /// <summary>
        /// Scroll content parents for the two lists. Each tab rebuild destroys all their children
        /// and refills them with day headers and rows.
        /// </summary>
        [TransformBind("Root/TabPage/DownloadingPage/DownloadingList/Viewport/Content")]
        Transform _downloadingTr;
        [TransformBind("Root/TabPage/DownloadedPage/DownloadedList/Viewport/Content")]
        Transform _downloadedTr;
        [TransformBind("Root/TabPage/DownloadingPage/EmptyTips")]
        Transform _downloadingEmptyTips;
        [TransformBind("Root/TabPage/DownloadedPage/EmptyTips")]
        Transform _downloadedEmptyTips;

        [TransformBind("Root/TabPage/DownloadingPage/Bottom/ResumeAllBtn")]
        Button _resumeAllBtn;
        [TransformBind("Root/TabPage/DownloadingPage/Bottom/PauseAllBtn")]
        Button _pauseAllBtn;
        [TransformBind("Root/TabPage/DownloadingPage/Bottom/DeleteAllBtn")]
        Button _delAllDownloadingBtn;
        [TransformBind("Root/TabPage/DownloadedPage/Bottom/DeleteAllBtn")]
        Button _delAllDownloadedBtn;

        /// <summary>
        /// OnEnter adds a DelItemPanel component to this object at runtime; the panel confirms
        /// delete-all on the downloading tab.
        /// </summary>
        [TransformBind("DelItemPanel")]
        RectTransform _delItemPanelObj;
        DelItemPanel _delAllItemPanel;
        /// <summary>
        /// Gets a DelLoadedPanel component at runtime, which confirms delete-all on the finished
        /// tab.
        /// </summary>
        [TransformBind("DelLoadedPanel")]
        RectTransform _delLoadedPanelRect;
        DelLoadedPanel _delLoadedPanel;

        [TransformBind("PauseTips")]
        RectTransform _pauseBtnTipRect;
        /// <summary>
        /// Both are set in OnEnter. Every tooltip and popup placement uses them to turn a button's
        /// world position into this view's local coordinates.
        /// </summary>
        Camera _uiCamera;
        RectTransform _rect;

        [TransformBind("OpenTips")]
        RectTransform _openTipsRect;
        [TransformBind("PauseTips/Text")]
        Text _pauseBtnTipText;

        [TransformBind("DownFailTips")]
        RectTransform _downFailTipsRect;

        /// <summary>
        /// Grouped snapshots, newest group first. Each entry pairs the time of the newest item in
        /// one calendar day with that day's items.
        /// </summary>
        List<KeyValuePair<DateTime, List<DownloadObjectItem>>> _downloadingList;
        List<KeyValuePair<DateTime, List<DownloadObjectItem>>> _downloadedList;

        /// <summary>
        /// Maps each finished-tab group key to its day header object, so a deletion can find and
        /// destroy headers whose day has no items left.
        /// </summary>
        Dictionary<DateTime, GameObject> _downloadedTimeTip = new Dictionary<DateTime, GameObject>();

        /// <summary>
        /// Prefab templates loaded by InitTemplate. Rows and headers are Instantiate copies of
        /// these, and AudioTumbItemTemp only supplies its RawImage texture as the audio thumbnail.
        /// </summary>
        GameObject _downloadingItemTemp;
        GameObject _downloadedItemTemp;
        GameObject _downloadTimeSplitTemp;
        GameObject AudioTumbItemTemp;

        /// <summary>
        /// Holds references to one downloading row's child widgets. The constructor finds them by
        /// fixed child paths, so the DownloadingItem prefab must contain every path or GetComponent
        /// is called on a null Find result.
        /// </summary>
        class DownloadingNode
        {
            public Transform root;
            public RawImage thumImg;
            public Text titleTxt;
            public Text sizeText;
            public Text speedText;
            public Text timeText;
            public Slider progressBar;
            /// <summary>
            /// Three alternative fill rects. SetupDownloadingItem shows one of them and makes it
            /// the slider's fillRect, chosen by the item's status.
            /// </summary>
            public RectTransform blueFill;
            public RectTransform yellowFill;
            public RectTransform redFill;
            public Button pauseBtn;
            public Button resumeBtn;
            public Button retryBtn;
            public Button deleteBtn;
            public Image pausingImg;

            public DownloadingNode(Transform transform)
            {
                root = transform;
                thumImg = transform.Find("ThumPanel/ThumImg").GetComponent<RawImage>();
                titleTxt = transform.Find("InfoPanel/Title").GetComponent<Text>();
                sizeText = transform.Find("InfoPanel/Size").GetComponent<Text>();
                speedText = transform.Find("InfoPanel/Speed").GetComponent<Text>();
                timeText = transform.Find("InfoPanel/Time").GetComponent<Text>();
                progressBar = transform.Find("InfoPanel/Progress").GetComponent<Slider>();
                blueFill = transform.Find("InfoPanel/Progress/Fill Area/Fill_Blue").GetComponent<RectTransform>();
                yellowFill = transform.Find("InfoPanel/Progress/Fill Area/Fill_Yellow").GetComponent<RectTransform>();
                redFill = transform.Find("InfoPanel/Progress/Fill Area/Fill_Red").GetComponent<RectTransform>();
                pauseBtn = transform.Find("OptPanel/PauseBtn").GetComponent<Button>();
                resumeBtn = transform.Find("OptPanel/ResumeBtn").GetComponent<Button>();
                retryBtn = transform.Find("OptPanel/RetryBtn").GetComponent<Button>();
                deleteBtn = transform.Find("OptPanel/DeleteBtn").GetComponent<Button>();
                pausingImg = transform.Find("OptPanel/PausingImg").GetComponent<Image>();
            }
        }

        /// <summary>
        /// Same lookup scheme for a finished row. fileIsExist starts true and records whether the
        /// saved file was found when the row was last set up or checked.
        /// </summary>
        class DownloadedNode
        {
            public Transform root;
            public RawImage thumImg;
            public Text titleTxt;
            /// <summary>
            /// Child text of the title. It is filled with dashes to draw a strike-through when the
            /// saved file is gone.
            /// </summary>
            public Text deltitleTxt;
            public Text sizeText;
            public Button insertBtn;
            public Button openBtn;
            public Button deleteBtn;
            public bool fileIsExist = true;

            public DownloadedNode(Transform transform)
            {
                root = transform;
                thumImg = transform.Find("ThumPanel/ThumImg").GetComponent<RawImage>();
                titleTxt = transform.Find("InfoPanel/Title").GetComponent<Text>();
                deltitleTxt = transform.Find("InfoPanel/Title/delTitle").GetComponent<Text>();
                sizeText = transform.Find("InfoPanel/Size").GetComponent<Text>();
                insertBtn = transform.Find("InfoPanel/InsertBtn").GetComponent<Button>();
                openBtn = transform.Find("InfoPanel/OpenBtn").GetComponent<Button>();
                deleteBtn = transform.Find("InfoPanel/DeleteBtn").GetComponent<Button>();
            }
        }

        /// <summary>
        /// Rows keyed by item identifier, so progress and status events can reach a row directly.
        /// Each map is cleared on every rebuild of its tab.
        /// </summary>
        Dictionary<string, DownloadingNode> _downloadingNodes = new Dictionary<string, DownloadingNode>();
        Dictionary<string, DownloadedNode> _downloadedNodes = new Dictionary<string, DownloadedNode>();

        /// <summary>
        /// A click on this object is ignored by AutoCloseSelf; it is assigned from outside this
        /// class.
        /// </summary>
        [HideInInspector]
        public GameObject BtnDownLoadObj;

        /// <summary>
        /// Setting a toggle on fires the onValueChanged handler registered in OnEnter, which swaps
        /// the pages and rebuilds the chosen tab.
        /// </summary>
        public void SwithTab(bool isDownloading)
        {
            if (isDownloading)
            {
                _downloadingToggle.isOn = true;
            }
            else
            {
                _downloadedToggle.isOn = true;
            }
        }

        /// <summary>
        /// Hover handlers for the downloading tab label. Entering highlights the label only when
        /// the tab is not selected. Leaving keeps the highlight if the tab is selected and turns
        /// the label white otherwise, so a selected tab never loses its color.
        /// </summary>
        void OnDownloadingEnter(PointerEventData eventData)
        {
            if (_downloadingToggle.isOn)
                return;
            _downloadingText.color = new Color(248f / 255, 187f / 255, 67f / 255, 1.0f);
        }

        void OnDownloadingExit(PointerEventData eventData)
        {
            if (_downloadingToggle.isOn)
            {
                _downloadingText.color = new Color(248f / 255, 187f / 255, 67f / 255, 1.0f);
            }
            else
                _downloadingText.color = Color.white;
        }

        /// <summary>
        /// Same hover pair for the finished tab label, with the same rule.
        /// </summary>
        void OnDownloadedEnter(PointerEventData eventData)
        {
            if (_downloadedToggle.isOn)
                return;
            _downloadedText.color = new Color(248f / 255, 187f / 255, 67f / 255, 1.0f);
        }

        void OnDownloadedExit(PointerEventData eventData)
        {
            if (_downloadedToggle.isOn)
            {
                _downloadedText.color = new Color(248f / 255, 187f / 255, 67f / 255, 1.0f);
            }
            else
                _downloadedText.color = Color.white;
        }

        /// <summary>
        /// The order of steps matters. AutoSetField must run first because every later step uses
        /// the bound fields. The toggle listeners must be registered before the toggle is set on,
        /// so that the initial selection builds the downloading list.
        /// </summary>
        protected override void OnEnter()
        {
            base.OnEnter();
            this.AutoSetField(transform);

            // An existing ItemEventControl is reused, and its delegates are assigned rather than
            // added, so entering the view again does not stack hover handlers.
            var ie = _downloadingText.gameObject.GetComponent<ItemEventControl>();
            if (ie == null)
            {
                ie = _downloadingText.gameObject.AddComponent<ItemEventControl>();
            }
            ie.onPointerEnter = OnDownloadingEnter;
            ie.onPointerExit = OnDownloadingExit;

            var ie2 = _downloadedText.gameObject.GetComponent<ItemEventControl>();
            if (ie2 == null)
            {
                ie2 = _downloadedText.gameObject.AddComponent<ItemEventControl>();
            }
            ie2.onPointerEnter = OnDownloadedEnter;
            ie2.onPointerExit = OnDownloadedExit;


            // Each confirmation panel gets its component and callback only while its field is
            // still null. DelItemCallBack and DelLoadednItemCallBack are therefore subscribed
            // once, however often the view opens.
            if (_delAllItemPanel == null)
            {
                _delItemPanelObj.transform.AddComponent<DelItemPanel>();
                _delAllItemPanel = _delItemPanelObj.GetComponent<DelItemPanel>();
                _delAllItemPanel.Callback += DelItemCallBack;
            }
            _delAllItemPanel.gameObject.SetActive(false);

            if (_delLoadedPanel==null)
            {
                _delLoadedPanelRect.transform.AddComponent<DelLoadedPanel>();
                _delLoadedPanel = _delLoadedPanelRect.GetComponent<DelLoadedPanel>();
                _delLoadedPanel.Callback += DelLoadednItemCallBack;
            }
            _delLoadedPanel.gameObject.SetActive(false);

            _uiCamera = CameraManager.UICamera;
            _rect = this.transform.GetComponent<RectTransform>();

            // Lets the base class close this view on outside clicks; AutoCloseSelf filters which
            // clicks count.
            IsAutoClose = true;

            InitTemplate();

            // Progress and status events update rows in place. OnExit removes these two listeners.
            HttpDownloadBigFileManager.Instance.OnProgressChangeEvent.AddListener(OnItemProgressChanged);
            HttpDownloadBigFileManager.Instance.OnObjectStatusChangeEvent.AddListener(OnItemStatusChanged);

            _resumeAllBtn.onClick.AddListener(OnResumeAllBtnClick);
            _pauseAllBtn.onClick.AddListener(OnPauseAllBtnClick);
            _delAllDownloadingBtn.onClick.AddListener(OnDeleteAllDownloadingBtnClick);
            _delAllDownloadedBtn.onClick.AddListener(OnDeleteAllDownloadedBtnClick);

            _pauseBtnTipRect.gameObject.SetActive(false);

            _downFailTipsRect.gameObject.SetActive(false);
            _openTipsRect.gameObject.SetActive(false);
            // Tab switch handler. Selecting a tab recolors both labels and rebuilds the tab from
            // the manager's current list. Deselecting only turns that tab's own label white.
            _downloadingToggle.onValueChanged.AddListener(x=>
            {
                if (x)
                {
                    _downloadingText.color =new Color(248f / 255, 187f / 255, 67f / 255, 1.0f);
                    _downloadedText.color = Color.white;
                    OnDownloadingTab();
                }
                else
                    _downloadingText.color = Color.white;

            });
            _downloadedToggle.onValueChanged.AddListener(x =>
            {
                if (x)
                {
                    _downloadingText.color = Color.white;
                    _downloadedText.color = new Color(248f / 255, 187f / 255, 67f / 255, 1.0f); ;
                    OnDownloadedTab();
                }
                else
                    _downloadedText.color = Color.white;
            });
            // Assigning isOn raises onValueChanged only when the value actually changes; a change
            // runs OnDownloadingTab through the listener above.
            _downloadingToggle.isOn = true;

            // Sets the highlight color directly as well, so the label is highlighted even when the
            // toggle was already on and no change event fired.
            _downloadingText.color =new Color(248f / 255, 187f / 255, 67f / 255, 1.0f);

            // Removing before adding keeps OnDownloadListCountChanged registered once across
            // repeated OnEnter calls. A UnityEvent calls a listener once for each AddListener.
            HttpDownloadBigFileManager.Instance.OnObjectStatusChangeEvent.RemoveListener(OnDownloadListCountChanged);
            HttpDownloadBigFileManager.Instance.OnObjectStatusChangeEvent.AddListener(OnDownloadListCountChanged);

        }

        /// <summary>
        /// A click on BtnDownLoadObj is swallowed here. Any other target, or a null target, goes on
        /// to the base auto-close logic.
        /// </summary>
        protected override void AutoCloseSelf(MouseManager.ResonseInfo eventinfo)
        {
            if (eventinfo.objTarget != null && eventinfo.objTarget.gameObject == BtnDownLoadObj)
                return;

            base.AutoCloseSelf(eventinfo);
        }

        /// <summary>
        /// Hides all floating tips and detaches the row update listeners, so progress and status
        /// events stop touching this view's rows after it closes.
        /// </summary>
        protected override void OnExit()
        {
            base.OnExit();
            _pauseBtnTipRect.gameObject.SetActive(false);

            _downFailTipsRect.gameObject.SetActive(false);
            _openTipsRect.gameObject.SetActive(false);

            HttpDownloadBigFileManager.Instance.OnProgressChangeEvent.RemoveListener(OnItemProgressChanged);
            HttpDownloadBigFileManager.Instance.OnObjectStatusChangeEvent.RemoveListener(OnItemStatusChanged);
        }

        /// <summary>
        /// 恢复所有下载
        /// </summary>
        void OnResumeAllBtnClick()
        {
            // The buttons are swapped at once, before the manager acts: after a resume-all, only
            // pause-all is offered.
            _resumeAllBtn.gameObject.SetActive(false);
            _pauseAllBtn.gameObject.SetActive(true);
            HttpDownloadBigFileManager.Instance.UnPauseAll();
        }

        /// <summary>
        /// 暂停所有下载
        /// </summary>
        void OnPauseAllBtnClick()
        {
            // Counterpart of resume-all: it shows resume-all, hides pause-all, then pauses every
            // task in the manager.
            _resumeAllBtn.gameObject.SetActive(true);
            _pauseAllBtn.gameObject.SetActive(false);
            HttpDownloadBigFileManager.Instance.PauseAll();
        }

        void OnDeleteAllDownloadingBtnClick()
        {
            // A null payload with the all flag set makes the panel's callback, DelItemCallBack,
            // take its delete-everything branch.
            _delAllItemPanel.Register(null, true);
        }

        void OnDeleteAllDownloadedBtnClick()
        {
            // Same pattern for finished items: the panel's callback reaches the isDelAll branch of
            // DelLoadednItemCallBack.
            _delLoadedPanel.Register(null, true);
        }

        /// <summary>
        /// Runs on every status change, for any item, and keeps the downloading tab's bottom bar in
        /// step with the manager's list. With no tasks left, it hides all three batch buttons,
        /// shows the empty tip and clears the remaining rows. Otherwise pause-all shows when at
        /// least one task is actively downloading, and resume-all shows when none is.
        /// </summary>
        void OnDownloadListCountChanged(DownloadObjectItem item)
        {
            if (HttpDownloadBigFileManager.Instance.DownloadingList.Count <= 0)
            {
                _resumeAllBtn.gameObject.SetActive(false);
                _pauseAllBtn.gameObject.SetActive(false);
                _delAllDownloadingBtn.gameObject.SetActive(false);
                _downloadingEmptyTips.gameObject.SetActive(true);
                ClearListChildren(_downloadingTr);
                return;
            }
            var ishasDownloading = HasDownloading();

            _resumeAllBtn.gameObject.SetActive(!ishasDownloading);
            _pauseAllBtn.gameObject.SetActive(ishasDownloading);
            _delAllDownloadingBtn.gameObject.SetActive(true);
            _downloadingEmptyTips.gameObject.SetActive(false);

        }

        /// <summary>
        /// Groups finished items by calendar day, measured from today. Items are copied and sorted
        /// newest FinishTime first. A new group starts whenever the day offset changes; preDay
        /// starts at int.MaxValue so the first item always opens a group, and each group's key is
        /// the FinishTime of its newest item. Example: finish times today 10:00, today 08:00 and
        /// yesterday 20:00 give offsets 0, 0 and 1. That makes two groups: today 10:00 with two
        /// items and yesterday 20:00 with one. An empty input returns an empty list.
        /// </summary>
        List<KeyValuePair<DateTime, List<DownloadObjectItem>>> ArrangeData(List<DownloadObjectItem> orginList)
        {
            var sortedList = new List<KeyValuePair<DateTime, List<DownloadObjectItem>>>();
            // Sorting a copy leaves the order of the manager's list untouched.
            List<DownloadObjectItem> tmp = new List<DownloadObjectItem>(orginList);
            tmp.Sort((DownloadObjectItem left, DownloadObjectItem right) =>
            {
                return right.FinishTime.CompareTo(left.FinishTime);
            });
            DateTime dateTimeNow = DateTime.Now;
            var dt = new List<DownloadObjectItem>();
            int preDay = int.MaxValue;
            foreach (var item in tmp)
            {
                if ((dateTimeNow.Date - item.FinishTime.Date).Days != preDay)
                {
                    preDay = (dateTimeNow.Date - item.FinishTime.Date).Days;
                    dt = new List<DownloadObjectItem>();
                    sortedList.Add(new KeyValuePair<DateTime, List<DownloadObjectItem>>(item.FinishTime, dt));
                }
                dt.Add(item);
            }
            return sortedList;
        }

        /// <summary>
        /// Same day grouping as ArrangeData, but keyed and sorted on StartTime, so downloading
        /// groups follow when each task started.
        /// </summary>
        List<KeyValuePair<DateTime, List<DownloadObjectItem>>> ArrangeLoadingData(List<DownloadObjectItem> orginList)
        {
            var sortedList = new List<KeyValuePair<DateTime, List<DownloadObjectItem>>>();
            List<DownloadObjectItem> tmp = new List<DownloadObjectItem>(orginList);
            tmp.Sort((DownloadObjectItem left, DownloadObjectItem right) =>
            {
                return right.StartTime.CompareTo(left.StartTime);
            });
            DateTime dateTimeNow = DateTime.Now;
            var dt = new List<DownloadObjectItem>();
            int preDay = int.MaxValue;
            foreach (var item in tmp)
            {
                if ((dateTimeNow.Date - item.StartTime.Date).Days != preDay)
                {
                    preDay = (dateTimeNow.Date - item.StartTime.Date).Days;
                    dt = new List<DownloadObjectItem>();
                    sortedList.Add(new KeyValuePair<DateTime, List<DownloadObjectItem>>(item.StartTime, dt));
                }
                dt.Add(item);
            }
            return sortedList;
        }

        /// <summary>
        /// Walks the children from last to first. Unity's Destroy is deferred until after the
        /// current update loop, so the old objects stay children until then while new rows are
        /// appended after them.
        /// </summary>
        void ClearListChildren(Transform parent)
        {
            for (int i = parent.childCount - 1; i > -1; i--)
            {
                Destroy(parent.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Rebuilds the downloading page from scratch. It clears the node map and the rows, then
        /// for each day group adds a header showing the group's date, followed by one row per item.
        /// </summary>
        void OnDownloadingTab()
        {
            _downloadingPage.gameObject.SetActive(true);
            _downloadedPage.gameObject.SetActive(false);

            //正在下载的任务
            _downloadingList = ArrangeLoadingData(HttpDownloadBigFileManager.Instance.DownloadingList);

            _downloadingNodes.Clear();
            ClearListChildren(_downloadingTr);
            foreach (var group in _downloadingList)
            {
                //创建分组标题
                var go = Instantiate(_downloadTimeSplitTemp);
                go.transform.SetParent(_downloadingTr, false);

                go.GetComponent<Text>().text = StrHelper.GenDateStr(group.Key);

                foreach (var item in group.Value)
                {
                    GameObject go2 = Instantiate(_downloadingItemTemp);
                    go2.transform.SetParent(_downloadingTr, false);
                    DownloadingNode node = new DownloadingNode(go2.transform);
                    // Dictionary.Add throws on a repeated key, so identifiers in the manager's
                    // downloading list must be unique. The finished tab guards the same case with
                    // ContainsKey instead.
                    _downloadingNodes.Add(item.identifier, node);

                    SetupDownloadingItem(item, node);
                }
            }


            // The bottom bar follows the same rule as OnDownloadListCountChanged. Pause-all shows
            // when any task is downloading and resume-all when none is, and delete-all shows
            // whenever there are groups.
            if (_downloadingList.Count > 0)
            {
                var isHasDownloading = HasDownloading();
                _pauseAllBtn.gameObject.SetActive(isHasDownloading);
                _resumeAllBtn.gameObject.SetActive(!isHasDownloading);

                _delAllDownloadingBtn.gameObject.SetActive(true);
                _downloadingEmptyTips.gameObject.SetActive(false);
            }
            else
            {
                _pauseAllBtn.gameObject.SetActive(false);
                _resumeAllBtn.gameObject.SetActive(false);
                _delAllDownloadingBtn.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Returns true as soon as one task in the manager's live downloading list has status
        /// Downloading. It returns false for an empty list, or when every task is paused, waiting
        /// or failed.
        /// </summary>
        bool HasDownloading()
        {
            bool ishasDownloading = false;
            var _tmplist = HttpDownloadBigFileManager.Instance.DownloadingList;
            for (int i = 0; i < _tmplist.Count; i++)
            {
                if (_tmplist[i].downloadStatus == DownloadStatus.Downloading)
                {
                    ishasDownloading = true;
                    break;
                }
            }
            return ishasDownloading;
        }

        #region 已下载
        /// <summary>
        /// Rebuilds the finished page. It resets the node map and the header map, destroys the
        /// rows, then recreates headers and rows from the day groups.
        /// </summary>
        void OnDownloadedTab()
        {
            _downloadingPage.gameObject.SetActive(false);
            _downloadedPage.gameObject.SetActive(true);

            //已下载的任务
            _downloadedList = ArrangeData(HttpDownloadBigFileManager.Instance.DownloadedList);

            _downloadedNodes.Clear();
            _downloadedTimeTip.Clear();
            ClearListChildren(_downloadedTr);
            foreach (var group in _downloadedList)
            {
                // 创建分组标题
                var go = Instantiate(_downloadTimeSplitTemp);
                go.transform.SetParent(_downloadedTr, false);
                go.GetComponent<Text>().text = StrHelper.GenDateStr(group.Key);

                // The header is recorded under its group key so that later deletions can find and
                // remove it.
                _downloadedTimeTip[group.Key] = go;

                // Every header after the first gets TimeNodeHeight; the first keeps its prefab
                // height.
                if (_downloadedTimeTip.Count>1)
                {
                    (go.transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, TimeNodeHeight);
                }

                foreach (var item in group.Value)
                {
                    // An identifier that already has a row is skipped, so a duplicate in the
                    // finished list yields one row, placed in the first group that contains it.
                    if (!_downloadedNodes.ContainsKey(item.identifier))
                    {
                        GameObject go2 = Instantiate(_downloadedItemTemp);
                        go2.transform.SetParent(_downloadedTr, false);
                        DownloadedNode node = new DownloadedNode(go2.transform);
                        _downloadedNodes.Add(item.identifier, node);

                        SetupDownloadedItem(item, node);
                    }
                }
            }

            RefreshDownloadedPanel(_downloadedList);
        }

        /// <summary>
        /// Shows the empty tip for a null or empty list and the delete-all button otherwise; the
        /// two are always opposite.
        /// </summary>
        private void RefreshDownloadedPanel(List<KeyValuePair<DateTime, List<DownloadObjectItem>>> list)
        {
            var bNotEmpty = (list != null && list.Count > 0) ? true : false;
            _downloadedEmptyTips.gameObject.SetActive(!bNotEmpty);
            _delAllDownloadedBtn.gameObject.SetActive(bNotEmpty);
        }

        /// <summary>
        /// Called on every OnEnter. RCUtil.LoadAsset loads each template by file name; the
        /// templates are only instantiated, never shown directly.
        /// </summary>
        void InitTemplate()
        {
            _downloadingItemTemp = RCUtil.LoadAsset<GameObject>("DownloadingItem.prefab");
            _downloadedItemTemp = RCUtil.LoadAsset<GameObject>("DownloadedItem.prefab");
            _downloadTimeSplitTemp = RCUtil.LoadAsset<GameObject>("DownloadTimeSplit.prefab");
            AudioTumbItemTemp = RCUtil.LoadAsset<GameObject>("AudioTumb.prefab");
        }

        /// <summary>
        /// Renders one downloading row and is safe to call repeatedly on the same node, as
        /// OnItemStatusChanged does. It first hides every fill, every button and the pausing image,
        /// and clears the click listeners of delete, pause, resume and retry. It then enables one
        /// state: Downloading shows the blue fill and pause button, Pause the yellow fill and
        /// resume button, Error the red fill and retry button. Wait shows the yellow fill and
        /// pausing image with no action button. Any other status leaves all of them hidden.
        /// </summary>
        void SetupDownloadingItem(DownloadObjectItem item, DownloadingNode node)
        {
            node.titleTxt.text = StrHelper.CutString(item.TitleName, 12);

            node.progressBar.value = item.totalProgress;
            // The downloaded size is estimated as total length times the progress fraction. For
            // example, a 200 MB total at progress 0.25 puts 50 MB worth of bytes before the slash
            // and 200 MB after it.
            node.sizeText.text = StrHelper.GenSizeStr(item.TotalDownloadLength() * item.totalProgress) + "/" + StrHelper.GenSizeStr(item.TotalDownloadLength());
            node.speedText.text = GenSpeedStr(item);
            node.timeText.text = GenTimeStr(item);
            node.deleteBtn.onClick.RemoveAllListeners();
            node.deleteBtn.onClick.AddListener(() => { DeleteItem(item, node); });

            // EventTriggerListener delegates are assigned, not added, so a repeated setup replaces
            // the hover handlers rather than stacking them.
            EventTriggerListener.Get(node.deleteBtn.gameObject).onEnter = OnDeleteBtnHover;
            EventTriggerListener.Get(node.deleteBtn.gameObject).onExit = OnPauseTipClose;
            // Audio items use the template texture as their thumbnail; every other category loads
            // its cover URL asynchronously.
            if (item.subCategory == "Audio")
            {
                node.thumImg.texture = AudioTumbItemTemp.GetComponent<RawImage>().texture;
            }
            else
            {
                SetupThumImage(item.coverUrl, node.thumImg);
            }

            node.blueFill.gameObject.SetActive(false);
            node.yellowFill.gameObject.SetActive(false);
            node.redFill.gameObject.SetActive(false);

            node.pauseBtn.gameObject.SetActive(false);
            node.resumeBtn.gameObject.SetActive(false);
            node.retryBtn.gameObject.SetActive(false);
            node.pausingImg.gameObject.SetActive(false);

            node.pauseBtn.onClick.RemoveAllListeners();
            node.resumeBtn.onClick.RemoveAllListeners();
            node.retryBtn.onClick.RemoveAllListeners();

            EventTriggerListener.Get(node.pauseBtn.gameObject).onEnter = OnPauseBtnHover;
            EventTriggerListener.Get(node.pauseBtn.gameObject).onExit = OnPauseTipClose;
            EventTriggerListener.Get(node.resumeBtn.gameObject).onEnter = OnResumeBtnHover;
            EventTriggerListener.Get(node.resumeBtn.gameObject).onExit = OnPauseTipClose;
            EventTriggerListener.Get(node.retryBtn.gameObject).onEnter = OnRetryBtnHover;
            EventTriggerListener.Get(node.retryBtn.gameObject).onExit = OnRretryBtnExit;

            if (item.downloadStatus == global::PriviZo.Network.ContentManager.DownloadStatus.Downloading)
            {
                //下载中
                node.speedText.color = new Color(0.6392157f, 0.6392157f, 0.6392157f);
                node.progressBar.fillRect = node.blueFill;
                node.blueFill.gameObject.SetActive(true);
                node.pauseBtn.gameObject.SetActive(true);
                // Listeners were cleared above, so each button holds only the handler for the
                // current state. Clicking hides the hover tip before acting.
                node.pauseBtn.onClick.AddListener(() =>
                {
                    _pauseBtnTipRect.gameObject.SetActive(false);
                    PauseItem(item, node);
                });
            }
            else if (item.downloadStatus == global::PriviZo.Network.ContentManager.DownloadStatus.Pause)
            {
                //暂停
                node.speedText.color = Color.red;
                node.progressBar.fillRect = node.yellowFill;
                node.yellowFill.gameObject.SetActive(true);
                node.resumeBtn.gameObject.SetActive(true);
                node.resumeBtn.onClick.AddListener(() =>
                {
                    _pauseBtnTipRect.gameObject.SetActive(false);
                    ResumeItem(item, node);
                });
            }
            else if (item.downloadStatus == global::PriviZo.Network.ContentManager.DownloadStatus.Error)
            {
                //失败
                node.speedText.color = Color.red;
                node.progressBar.fillRect = node.redFill;
                node.redFill.gameObject.SetActive(true);
                node.retryBtn.gameObject.SetActive(true);
                node.retryBtn.onClick.AddListener(() =>
                {
                    RetryItem(item, node);
                });
            }
            else if (item.downloadStatus == global::PriviZo.Network.ContentManager.DownloadStatus.Wait)
            {
                node.speedText.color = Color.red;
                node.progressBar.fillRect = node.yellowFill;
                node.yellowFill.gameObject.SetActive(true);
                node.pausingImg.gameObject.SetActive(true);
            }

        }

        /// <summary>
        /// Places the shared text tooltip next to a hovered button. The button's world position
        /// goes to screen space through the UI camera, then into this view's local space. It is
        /// offset 15 units right and 2 down before the tooltip is shown.
        /// </summary>
        void ShowPauseTips(GameObject go)
        {
            var pos = RectTransformUtility.WorldToScreenPoint(_uiCamera, go.transform.position);
            var pos2 = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_rect, pos, _uiCamera, out pos2);
            pos2 = new Vector2(pos2.x + 15, pos2.y - 2);
            _pauseBtnTipRect.anchoredPosition = pos2;
            _pauseBtnTipRect.gameObject.SetActive(true);
        }

        /// <summary>
        /// The delete, pause, resume and insert hovers share one tooltip and differ only in the
        /// label written before ShowPauseTips.
        /// </summary>
        void OnDeleteBtnHover(GameObject go)
        {
            _pauseBtnTipText.text = "删除";
            ShowPauseTips(go);
        }

        /// <summary>
        /// Exit handler shared by those buttons; it hides the shared tooltip.
        /// </summary>
        void OnPauseTipClose(GameObject go)
        {
            _pauseBtnTipRect.gameObject.SetActive(false);
        }

        void OnPauseBtnHover(GameObject go)
        {
            _pauseBtnTipText.text = "暂停";
            ShowPauseTips(go);
        }

        void OnResumeBtnHover(GameObject go)
        {
            _pauseBtnTipText.text = "下载";
            ShowPauseTips(go);
        }

        /// <summary>
        /// Retry hover uses a separate failure tooltip. The placement math is the same, but the
        /// offset is 4 units down, and the open tooltip is hidden so only one tip shows.
        /// </summary>
        void OnRetryBtnHover(GameObject go)
        {
            var pos = RectTransformUtility.WorldToScreenPoint(_uiCamera, go.transform.position);
            var pos2 = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_rect, pos, _uiCamera, out pos2);
            pos2 = new Vector2(pos2.x + 15, pos2.y - 4);
            _downFailTipsRect.anchoredPosition = pos2;
            _downFailTipsRect.gameObject.SetActive(true);
            _openTipsRect.gameObject.SetActive(false);
        }

        void OnRretryBtnExit(GameObject go)
        {
            _downFailTipsRect.gameObject.SetActive(false);
        }

        /// <summary>
        /// Progress event handler. Only identifiers present in _downloadingNodes are updated;
        /// events for items with no row are ignored. Speed and remaining time are recomputed on
        /// each event from the item's last snapshot.
        /// </summary>
        void OnItemProgressChanged(string identifier, DownloadObjectItem item)
        {
            DownloadingNode node;
            if (_downloadingNodes.TryGetValue(identifier, out node))
            {
                node.progressBar.value = item.totalProgress;
                node.sizeText.text = StrHelper.GenSizeStr(item.TotalDownloadLength() * item.totalProgress) + "/" + StrHelper.GenSizeStr(item.TotalDownloadLength());
                node.speedText.text = GenSpeedStr(item);
                node.timeText.text = GenTimeStr(item);
            }
        }

        /// <summary>
        /// Status event handler. A Complete item loses its downloading row and its map entry, and
        /// all floating tips are hidden. Any other status redraws the row in place through
        /// SetupDownloadingItem. When the finished tab is showing, a completion also rebuilds that
        /// tab so the new item appears.
        /// </summary>
        void OnItemStatusChanged(DownloadObjectItem newItem)
        {
            DownloadingNode node;
            if (_downloadingNodes.TryGetValue(newItem.identifier, out node))
            {
                if (newItem.downloadStatus == DownloadStatus.Complete)
                {
                    _downFailTipsRect.gameObject.SetActive(false);
                    _pauseBtnTipRect.gameObject.SetActive(false);
                    _openTipsRect.gameObject.SetActive(false);
                    //已下载完成，刷新状态以及刷新已下载页面
                    Destroy(node.root.gameObject);
                    _downloadingNodes.Remove(newItem.identifier);
                }
                else
                {
                    //单个节点刷新
                    SetupDownloadingItem(newItem, node);
                }
            }
            if (newItem.downloadStatus == DownloadStatus.Complete && _downloadedToggle.isOn)
            {
                OnDownloadedTab();
            }
        }

        /// <summary>
        /// Pause, resume and retry each hide all three floating tips and hand the item to the
        /// manager. None of them touches the row; it is redrawn only when a status event reaches
        /// OnItemStatusChanged.
        /// </summary>
        void PauseItem(DownloadObjectItem item, DownloadingNode node)
        {
            Debug.LogFormat("###PauseItem:{0}", item.itemName);
            _downFailTipsRect.gameObject.SetActive(false);
            _pauseBtnTipRect.gameObject.SetActive(false);
            _openTipsRect.gameObject.SetActive(false);
            HttpDownloadBigFileManager.Instance.PauseObject(item);
        }

        void ResumeItem(DownloadObjectItem item, DownloadingNode node)
        {
            Debug.LogFormat("###ResumeItem:{0}", item.itemName);
            _downFailTipsRect.gameObject.SetActive(false);
            _pauseBtnTipRect.gameObject.SetActive(false);
            _openTipsRect.gameObject.SetActive(false);
            HttpDownloadBigFileManager.Instance.UnPauseObject(item);
        }

        void RetryItem(DownloadObjectItem item, DownloadingNode node)
        {
            Debug.LogFormat("###RetryItem:{0}", item.itemName);
            _downFailTipsRect.gameObject.SetActive(false);
            _pauseBtnTipRect.gameObject.SetActive(false);
            _openTipsRect.gameObject.SetActive(false);
            HttpDownloadBigFileManager.Instance.RestartObject(item);
        }

        /// <summary>
        /// Opens a DelItemTips confirmation, parented to this view and placed right of and below
        /// the row's delete button, rounded to whole units. The item and node are registered as the
        /// payload that DelItemCallBack reads back from objs[0] and objs[1].
        /// </summary>
        void DeleteItem(DownloadObjectItem item, DownloadingNode node)
        {
            _openTipsRect.gameObject.SetActive(false);
            _pauseBtnTipRect.gameObject.SetActive(false);
            //确认删除框
            DelItemTips dt = UIManager.Instance.Open<DelItemTips>();
            dt.Callback += DelItemCallBack;
            dt.transform.SetParent(this.transform, false);
            var pos = RectTransformUtility.WorldToScreenPoint(_uiCamera, node.deleteBtn.transform.position);
            var pos2 = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_rect, pos, _uiCamera, out pos2);
            pos2 = new Vector2(Mathf.RoundToInt(pos2.x + 15), Mathf.RoundToInt(pos2.y - 4));
            dt.Rect.anchoredPosition = pos2;
            dt.Register(new object[] { item, node }, false);
        }

        /// <summary>
        /// Handles confirmations from both the single-item tip and the delete-all panel. Delete-all
        /// empties the manager's downloading list and destroys every row. The single case expects
        /// objs to hold the item first and its DownloadingNode second.
        /// </summary>
        void DelItemCallBack(object[] objs, bool isDelAll)
        {
            if (isDelAll)
            {
                HttpDownloadBigFileManager.Instance.RemoveAllDownloadingObject();
                ClearListChildren(_downloadingTr);
            }
            else
            {
                var item = (DownloadObjectItem)objs[0];
                var node = (DownloadingNode)objs[1];

                // A task that has already reached Complete is skipped, leaving the manager's lists
                // and the row untouched.
                if(item.downloadStatus==DownloadStatus.Complete)
                    return;

                HttpDownloadBigFileManager.Instance.RemoveDownloadingObject(item);
                Destroy(node.root.gameObject);
            }

        }
        #endregion

        /// <summary>
        /// Renders a finished row. LessonPlan items get no insert button; every other category gets
        /// one.
        /// </summary>
        void SetupDownloadedItem(DownloadObjectItem item, DownloadedNode node)
        {
            node.titleTxt.text = StrHelper.CutString(item.TitleName, 12);

            // fileSavePath must have at least one entry, and only index 0 is checked on disk. A
            // missing file greys the title, clears fileIsExist and draws the dash strike-through.
            var path = item.fileSavePath[0];
            var bIsExsit = File.Exists(path);
            if (bIsExsit)
            {
                node.titleTxt.color = Color.white;
                node.deltitleTxt.text = string.Empty;
                node.fileIsExist = true;
            }
            else
            {
                node.titleTxt.color = new Color(0.5529412f, 0.5568628f, 0.5568628f, 1f);
                node.fileIsExist = false;
                node.deltitleTxt.text = "—";
                // Strike-through length: per is the width of one dash and pre the width of the
                // title. The loop adds dashes until the count reaches their rounded ratio. A
                // 120-unit title with a 10-unit dash gives 12 dashes; a ratio below 1.5 leaves the
                // single dash.
                var per = node.deltitleTxt.preferredWidth;
                Debug.Log(per);
                var pre = node.titleTxt.preferredWidth;
                Debug.Log(pre);
                var wordCount = (int)Mathf.Round(pre / per);
                Debug.Log(wordCount);
                for (int n = 1; n < wordCount; n++)
                {
                    node.deltitleTxt.text += "—";
                }
            }
            node.sizeText.text = "大小：" + StrHelper.GenSizeStr(item.TotalDownloadLength());

            if (item.subCategory == "LessonPlan")
            {
                node.insertBtn.gameObject.SetActive(false);
            }
            else
            {
                node.insertBtn.gameObject.SetActive(true);
                node.insertBtn.onClick.AddListener(() =>
                {
                    _pauseBtnTipRect.gameObject.SetActive(false);
                    InsertItem(item, node);
                });
            }
            node.openBtn.onClick.AddListener(() =>
            {
                _pauseBtnTipRect.gameObject.SetActive(false);
                OpenItem(item, node);
            });
            node.deleteBtn.onClick.AddListener(() =>
            {
                _pauseBtnTipRect.gameObject.SetActive(false);
                DeleteItem(item, node);
            });

            if (item.subCategory == "Audio")
            {
                node.thumImg.texture = AudioTumbItemTemp.GetComponent<RawImage>().texture;
            }
            else
            {
                SetupThumImage(item.coverUrl, node.thumImg);
            }
            // Open has its own tooltip object and its own exit handler, while insert and delete
            // share the text tooltip.
            EventTriggerListener.Get(node.insertBtn.gameObject).onEnter = OnLoadedInsertBtnHover;
            EventTriggerListener.Get(node.insertBtn.gameObject).onExit = OnPauseTipClose;
            EventTriggerListener.Get(node.openBtn.gameObject).onEnter = OnLoadedopenBtnHover;
            EventTriggerListener.Get(node.openBtn.gameObject).onExit = OnLoadedopenBtnExit;
            EventTriggerListener.Get(node.deleteBtn.gameObject).onEnter = OnDeleteBtnHover;
            EventTriggerListener.Get(node.deleteBtn.gameObject).onExit = OnPauseTipClose;
        }

        void OnLoadedInsertBtnHover(GameObject go)
        {
            _pauseBtnTipText.text = "插入";
            ShowPauseTips(go);
        }
        /// <summary>
        /// Places the open tooltip the same way as ShowPauseTips, with coordinates rounded to whole
        /// units. It hides the other two tips so only this one is visible.
        /// </summary>
        void OnLoadedopenBtnHover(GameObject go)
        {
            //显示提示语
            var pos = RectTransformUtility.WorldToScreenPoint(_uiCamera, go.transform.position);
            var pos2 = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_rect, pos, _uiCamera, out pos2);
            pos2 = new Vector2(Mathf.RoundToInt(pos2.x + 15), Mathf.RoundToInt(pos2.y - 2));
            _openTipsRect.anchoredPosition = pos2;
            _openTipsRect.gameObject.SetActive(true);
            _downFailTipsRect.gameObject.SetActive(false);
            _pauseBtnTipRect.gameObject.SetActive(false);
        }
        void OnLoadedopenBtnExit(GameObject go)
        {
            _openTipsRect.gameObject.SetActive(false);
            _downFailTipsRect.gameObject.SetActive(false);
            _pauseBtnTipRect.gameObject.SetActive(false);
        }

        /// <summary>
        /// Hands a finished item to the insert helper for its category, after checking the file
        /// again. If either the cached fileIsExist flag or a fresh File.Exists check fails, the
        /// missing-file tip opens instead. The local path comes from
        /// ResourcesCenterDataMgr.LoadFile, and categories not listed in the switch do nothing.
        /// </summary>
        void InsertItem(DownloadObjectItem item, DownloadedNode node)
        {
            var path = item.fileSavePath[0];
            var bIsExsit = File.Exists(path);
            if (!node.fileIsExist || !bIsExsit)
            {
                //打开提示框
                OpenfileIsDelTips(item, node, node.insertBtn.transform);

            }
            else
            {
                var filePath = ResourcesCenterDataMgr.Instance.LoadFile(item.subCategory, item.identifier, "", 0);
                switch (item.subCategory)
                {
                    case "Image":
                        new InsertItemImage().Insert(filePath, (Action<int, BaseInstance>)null);
                        break;
                    case "Video":
                        new InsertItemVideo().Insert(filePath);
                        break;
                    case "Audio":
                        new InsertItemAudio().Insert(filePath);
                        break;
                    case "Animation":
                        // Animation and both exercise categories use InsertItemCef sized 560 by
                        // 400. The exercise categories pass the file's directory through
                        // NdrUtil.Url instead of the file itself.
                        var ii = new InsertItemCef();
                        ii.SetCefWidth(560);
                        ii.SetCefHeight(400);
                        ii.Insert(filePath, (Action<int, BaseInstance>)null);
                        break;
                    case "ThreeModel":
                        new InsertItemModel().Insert(filePath, (Action<int, BaseInstance>)null);
                        break;
                    case "BaseExercises":
                        {
                            string soundName = Path.GetDirectoryName(filePath);
                            string newUrl = NdrUtil.Url(soundName, 74);
                            var ii2 = new InsertItemCef();
                            ii2.SetCefWidth(560);
                            ii2.SetCefHeight(400);
                            ii2.Insert(newUrl, (Action<int, BaseInstance>)null);
                        }
                        break;
                    case "ColorfulExercises":
                        {
                            string soundName = Path.GetDirectoryName(filePath);
                            string newUrl = NdrUtil.Url(soundName, 74);
                            var ii3 = new InsertItemCef();
                            ii3.SetCefWidth(560);
                            ii3.SetCefHeight(400);
                            ii3.Insert(newUrl, (Action<int, BaseInstance>)null);
                        }
                        break;
                    case "Course":
                        // Course files go to LOParseManager with the true flag instead of to an
                        // insert helper.
                        LOParseManager.Instance.StartParse(filePath, true);
                        break;
                    // For EBook, every file in the folder that holds filePath is inserted as an
                    // image, and RCUtil.AddPage runs before each insert. Insert order follows the
                    // order GetFiles returns, and a missing file inserts nothing.
                    case "EBook":
                        {
                            var fileInfo = new System.IO.FileInfo(filePath);
                            if (fileInfo.Exists)
                            {
                                string path2 = fileInfo.Directory.FullName;
                                DirectoryInfo theFolder = new DirectoryInfo(path2);
                                var tt = theFolder.GetFiles();
                                for (int i = 0; i < tt.Length; i++)
                                {
                                    var file = tt[i];
                                    RCUtil.AddPage();
                                    var p = file.FullName;
                                    Debug.LogFormat("path:{0}", p);
                                    new InsertItemImage().Insert(p, (Action<int, BaseInstance>)null);
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Opens Windows Explorer on the folder that holds the first saved file; the path is
        /// wrapped in quotes so spaces stay in one argument. A missing file shows the missing-file
        /// tip, anchored at the open button, instead.
        /// </summary>
        void OpenItem(DownloadObjectItem item, DownloadedNode node)
        {
            var path = item.fileSavePath[0];
            var bIsExsit = File.Exists(path);
            if (!node.fileIsExist || !bIsExsit)
            {
                //打开提示框
                OpenfileIsDelTips(item, node, node.openBtn.transform);
            }
            else
            {
                var fullPath = PathUtil.GetFileParentPath(item.fileSavePath[0]);
                System.Diagnostics.Process.Start("explorer.exe", "\"" + fullPath + "\"");
            }
        }

        /// <summary>
        /// Marks the row as missing if it was not already, with the same strike-through as
        /// SetupDownloadedItem. Because of the fileIsExist check, the dashes are drawn only once
        /// even if this runs again. It then opens an ItemFileDelTips popup 17 units left and 6 down
        /// from targetTrans, whose retry callback reaches RetryLoadCallback with the item and node.
        /// </summary>
        void OpenfileIsDelTips(DownloadObjectItem item, DownloadedNode node, Transform targetTrans)
        {
            if (node.fileIsExist)
            {
                node.titleTxt.color = new Color(0.5529412f, 0.5568628f, 0.5568628f, 1f);
                node.fileIsExist = false;
                node.deltitleTxt.text = "—";
                var per = node.deltitleTxt.preferredWidth;
                Debug.Log(per);
                var pre = node.titleTxt.preferredWidth;
                Debug.Log(pre);
                var wordCount = (int)Mathf.Round(pre / per);
                Debug.Log(wordCount);
                for (int n = 1; n < wordCount; n++)
                {
                    node.deltitleTxt.text += "—";
                }
            }
            ItemFileDelTips dt = UIManager.Instance.Open<ItemFileDelTips>();
            dt.RetryLoadCallback += RetryLoadCallback;
            dt.transform.SetParent(this.transform, false);
            var pos = RectTransformUtility.WorldToScreenPoint(_uiCamera, targetTrans.position);
            var pos2 = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_rect, pos, _uiCamera, out pos2);
            pos2 = new Vector2((pos2.x - 17), (pos2.y - 6));
            dt.Rect.anchoredPosition = pos2;
            dt.Register(new object[] { item, node }, false);

        }

        /// <summary>
        /// Finished-row delete. The DelLoadedItemTips popup can either delete, through
        /// DelLoadednItemCallBack, or download again, through RetryLoadCallback; both receive the
        /// item and node as payload.
        /// </summary>
        void DeleteItem(DownloadObjectItem item, DownloadedNode node)
        {
            Debug.LogFormat("###DeleteItem:{0}", item.itemName);
            DelLoadedItemTips dt = UIManager.Instance.Open<DelLoadedItemTips>();
            dt.Callback += DelLoadednItemCallBack;
            dt.RetryLoadCallback += RetryLoadCallback;
            dt.transform.SetParent(this.transform, false);
            var pos = RectTransformUtility.WorldToScreenPoint(_uiCamera, node.deleteBtn.transform.position);
            var pos2 = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_rect, pos, _uiCamera, out pos2);
            pos2 = new Vector2((Mathf.RoundToInt(pos2.x - 17)), (Mathf.RoundToInt(pos2.y - 6)));
            dt.Rect.anchoredPosition = pos2;
            dt.Register(new object[] { item, node }, false);
        }

        /// <summary>
        /// Downloads a finished item again. The manager moves the item back to its downloading
        /// list, and LoadObjects queues it at low priority with all its stored fields. The finished
        /// row is then removed through DelLoadednItemCallBack, with isTogon true and the all flag
        /// false.
        /// </summary>
        void RetryLoadCallback(object[] objs)
        {
            var item = (DownloadObjectItem)objs[0];
            var node = (DownloadedNode)objs[1];
            //从den下载清单移动到ding下载清单
            HttpDownloadBigFileManager.Instance.RestartDownloadedToDownLoading(item);

            //重新下载
            HttpDownloadBigFileManager.Instance.LoadObjects(item.TitleName,item.itemName, item.identifier, item.url, item.fileSavePath
            , DownloadPriority.Low, item.coverUrl, item.subCategory, item.formatType, item.customParam, item.tip,ResourcesCenterDataMgr.IsIgnoreDownloaded(item.subCategory));

            //删除下载好的节点
            DelLoadednItemCallBack(new object[] { item, node }, true , false);
            // Only the grouped data is recomputed here; the downloading rows on screen are not
            // rebuilt.
            _downloadingList = ArrangeLoadingData(HttpDownloadBigFileManager.Instance.DownloadingList);
        }

        /// <summary>
        /// Deletes finished items. The all branch empties the manager's downloaded list with
        /// isTogon, destroys every row and header, and regroups. The single branch removes one item
        /// and its row, regroups, drops headers whose day has no group left, and resizes the
        /// headers that remain.
        /// </summary>
        void DelLoadednItemCallBack(object[] objs, bool isTogon, bool isDelAll)
        {
            if (isDelAll)
            {
                HttpDownloadBigFileManager.Instance.RemoveAllDownloadedObject(isTogon);
                ClearListChildren(_downloadedTr);
                _downloadedTimeTip.Clear();
                _downloadedList = ArrangeData(HttpDownloadBigFileManager.Instance.DownloadedList);

            }
            else
            {
                var item = (DownloadObjectItem)objs[0];
                var node = (DownloadedNode)objs[1];
                HttpDownloadBigFileManager.Instance.RemoveDwonloadedObject(item, isTogon);
                Destroy(node.root.gameObject);

                _downloadedList = ArrangeData(HttpDownloadBigFileManager.Instance.DownloadedList);

                //根据所在组有无该元素的节点是否为空刷新节点布局
                for (int n = _downloadedTimeTip.Count - 1; n >= 0; n--)
                {
                    // The loop runs from the end because it removes map entries while indexing
                    // with ElementAt.
                    var kv = _downloadedTimeTip.ElementAt(n);
                    var found = false;
                    if (_downloadedList != null)
                    {
                        for (int i = 0; i < _downloadedList.Count; i++)
                        {
                            // Headers are matched by date only, because a group's key is the
                            // FinishTime of its newest item and changes when that item is deleted.
                            // Deleting today's 10:00 item leaves a group keyed 08:00, which still
                            // matches the header stored under 10:00.
                            if (_downloadedList[i].Key.Date == kv.Key.Date)
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                    if (!found)
                    {
                        Destroy(kv.Value);
                        _downloadedTimeTip.Remove(kv.Key);
                    }
                }
                for (int n = 0; n < _downloadedTimeTip.Count; n++)
                {
                    var kv = _downloadedTimeTip.ElementAt(n);
                    // The header at position 0 in the map's enumeration gets height 20, and every
                    // other header gets TimeNodeHeight.
                    if (n == 0)
                    {
                        (kv.Value.transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 20);
                    }
                    else
                    {
                        (kv.Value.transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, TimeNodeHeight);
                    }
                }
            }
            // Runs for both branches, so the empty tip and the delete-all button match the
            // regrouped list.
            RefreshDownloadedPanel(_downloadedList);

        }

        /// <summary>
        /// The thumbnail loads asynchronously; the callback only assigns whatever texture it
        /// receives.
        /// </summary>
        void SetupThumImage(string url, RawImage rawImage)
        {
            ResourcesCenterDataMgr.Instance.LoadThumbnail(
                url,
                t2d =>
                {
                    rawImage.texture = t2d;
                });
        }

        /// <summary>
        /// Returns milliseconds since the Unix epoch. The epoch is converted to local time so it
        /// can be subtracted from local DateTime.Now, and the difference is rounded away from zero.
        /// </summary>
        public long GetTimeStamp()
        {
            System.DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1, 0, 0, 0, 0));
            long timeStamp = (long)Math.Round((DateTime.Now - startTime).TotalMilliseconds, MidpointRounding.AwayFromZero); //获取相差的毫秒数
            return timeStamp;

        }

        /// <summary>
        /// Speed text for a row. For a downloading item, it takes the bytes gained since the last
        /// snapshot, CurrentDownLoadLen minus lastTotalLength floored at 0. It divides them by the
        /// milliseconds since lastUpdateDateTime, read as a Windows file time, and scales to bytes
        /// per second. The unit is the largest of GB, MB or KB that the integer quotient reaches.
        /// Example: 2,097,152 bytes over 1000 ms gives 2097152, which divided by 1048576 is 2,
        /// shown as 2.00 with MB/s. A rate of 1.5 MB truncates to 1.00.
        /// </summary>
        string GenSpeedStr(DownloadObjectItem item)
        {
            if (item.downloadStatus == DownloadStatus.Downloading)
            {
                var tp = TimeSpan.FromTicks(DateTime.Now.Ticks - DateTime.FromFileTime(item.lastUpdateDateTime).Ticks);
                var mscd = Math.Round(tp.TotalMilliseconds, MidpointRounding.AwayFromZero);
                // A gap of zero milliseconds would divide by zero, so a fixed zero reading is
                // returned instead.
                if (mscd == 0)
                    return string.Format("{0:F2}GB/s", 0);
                var mb = Math.Max(item.CurrentDownLoadLen() - item.lastTotalLength, 0);
                var speed = Mathf.RoundToInt((float)mb / (float)mscd * 1000);
                int gb = 0;
                if ((gb = speed / 1073741824) > 0)
                    return string.Format("{0:F2}GB/s", gb);
                if ((gb = speed / 1048576) > 0)
                    return string.Format("{0:F2}MB/s", gb);
                if ((gb = speed / 1024) > 0)
                {
                    gb = speed / 1024;
                    return string.Format("{0:F2}KB/s", gb);
                }
                // A zero rate while downloading shows the waiting label. Other statuses map to
                // fixed labels, and any status not listed also falls back to waiting.
                if (speed > 0)
                    return string.Format("{0:F2}B/s", speed);
                return "等待中";
            }
            if (item.downloadStatus == DownloadStatus.Error)
                return "下载异常";
            if (item.downloadStatus == DownloadStatus.Wait)
                return "等待中";

            if (item.downloadStatus == DownloadStatus.Pause)
                return "已暂停";

            return "等待中";
        }
        /// <summary>
        /// Remaining-time text, in whole seconds: bytes left, floored at 0, divided by the same
        /// per-second rate GenSpeedStr computes. When no time has passed since the snapshot, the
        /// rate defaults to 1024 bytes per second, and a zero rate gives the unknown-time label.
        /// </summary>
        string GenTimeStr(DownloadObjectItem item)
        {
            var remainLength = Math.Max(item.TotalDownloadLength() - item.CurrentDownLoadLen(), 0);
            long mb = 1024;
            int t = 0;
            var tp = TimeSpan.FromTicks(DateTime.Now.Ticks - DateTime.FromFileTime(item.lastUpdateDateTime).Ticks);
            var mscd = Math.Round(tp.TotalMilliseconds, MidpointRounding.AwayFromZero);

            if (mscd > 0)
            {
                var mb2 = Math.Max(item.CurrentDownLoadLen() - item.lastTotalLength, 0);
                mb = Mathf.RoundToInt((float)mb2 / (float)mscd * 1000);
            }
            if (mb == 0)
            {
                return "剩余时间:未知";
            }
            // Example: 3,000,000 bytes left at 1000 bytes per second gives t = 3000.
            t = Mathf.RoundToInt((float)remainLength / (float)mb);
            int h = 0;
            int min = 0;
            int s = 0;
            // Splits the seconds into hours, minutes and seconds. t = 3725 gives 1 hour, 2 minutes
            // and 5 seconds; t = 3000 gives 50 minutes and 0 seconds.
            if (t >= 3600)
            {
                h = t / 3600;
                min = t % 3600 / 60;
                s = t % 3600 % 60;
                return string.Format("剩余时间:{0}小时{1}分{2}秒", h, min, s);
            }
            else if (t >= 60 && t < 3600)
            {
                min = t / 60;
                s = t % 60;
                return string.Format("剩余时间:{0}分{1}秒", min, s);
            }
            else
            {
                return string.Format("剩余时间:{0}秒", t);
            }
        }
    }
}
