/*
 * Shows the available transition effects as a row of item buttons, tracks which one is selected,
 * and enables or greys its controls. OnInitialise finds the child controls by path, resolves
 * CustomTransitionManager, takes its default transition as the selection and builds the group list
 * from config. RefreshTransitionItems creates the item views once, orders or filters the playable
 * transitions, and ShowTransitionItem shows a window of them that starts at the current effect.
 * Clicking an item stores it in _selectItemData, raises OnSelectTransitionItemEvent and
 * re-highlights. _itemList, _groupList, _currentGroup and _selectItemData are shared by every
 * refresh method.
 */
using System.Collections.Generic;
using System.Linq;
using MultiLanguage;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using SylaTec;
using GalroRo;
using Autofac;
using Event = UnityEngine.Event;
using PriviZo.Statistic;

namespace EltaTix
{
    public sealed class SwitchEffectMenuBar : MenuBarBase
    {
        /// <summary>
        /// Null means the list is not filtered by group. SetTransitionGroup or RefreshCurrentGroup
        /// set it, and RefreshItemList() clears it.
        /// </summary>
        private TransitionGroup _currentGroup = null;
        /// <summary>
        /// Compared by reference when highlighting. Null means no item is highlighted, and
        /// RefreshItemList(false) sets it to null.
        /// </summary>
        private TransitionData _selectItemData = null;
        private CustomTransitionManager _customTransitionManager;

        private Transform _tranPanel;
        private Button _btnArrowMore;
        private Button _btnEffect;
        private Button _btnArrow;
        private Text _textEffect;
        private GameObject _itemPrefab = null;
        private GridLayoutGroup _contentGroup;
        /// <summary>
        /// Built once by InitTransitionList, one view per CurrTransitionDatas entry. Later
        /// refreshes reuse the views through SetData, and RefreshItemList() destroys them.
        /// </summary>
        private List<TransitionItem> _itemList = new List<TransitionItem>();
        /// <summary>
        /// Holds only the config groups whose key appears in the Tags of at least one current
        /// transition.
        /// </summary>
        private List<TransitionGroup> _groupList = new List<TransitionGroup>();
        /// <summary>
        /// Raised after _selectItemData changes and before the highlight is redrawn.
        /// </summary>
        public UnityAction OnSelectTransitionItemEvent;

        public TransitionData SelectItemData { get => _selectItemData; set => _selectItemData = value; }
        public CustomTransitionManager TransitionManager => _customTransitionManager;

        /// <summary>
        /// Controls are looked up first because RefreshEffectOptions and SetLanguage null-check
        /// them. The manager is resolved before InitGroup, which reads its config and transition
        /// list.
        /// </summary>
        protected override void OnInitialise()
        {
            base.OnInitialise();
            _tranPanel = transform.Find("SwitchEffectContainer/Top/SwitchListPanel");
            _contentGroup = _tranPanel.Find("SwitchContainer/Viewport/Content").GetComponent<GridLayoutGroup>();
            _itemPrefab = _tranPanel.Find("SwitchContainer/Viewport/Content/ItemPrefab").gameObject;
            _itemPrefab.SetActive(false);
            _btnArrowMore = _tranPanel.Find("OperationContainer/BtnArrowMore").GetComponent<Button>();//arrow
            // The extend component's onClick returns the dialog that OnArrowMoreClickEvent opens.
            var btnExt = _btnArrowMore.gameObject.AddComponent<ButtonExtendPanel>();
            btnExt.onClick = OnArrowMoreClickEvent;
            _btnArrowMore.interactable = HavePage();

            _btnEffect = transform.Find("EffectOptions/EffectBtn").GetComponent<Button>();
            _btnEffect.onClick.AddListener(OnEffectOptionsClickEvent);
            _btnEffect.interactable = HavePage();
            _textEffect = transform.Find("EffectOptions/EffectBtn/Text").GetComponent<Text>();
            _textEffect.color = HavePage() ? new Color32(255, 255, 255, 255) : new Color32(71, 71, 71, 255);
            _btnArrow = transform.Find("EffectOptions/EffectBtn/Text/Arrow").GetComponent<Button>();
            _btnArrow.interactable = HavePage();

            _customTransitionManager = DependencyInjection.Container.Resolve<CustomTransitionManager>();
            _selectItemData = _customTransitionManager.CurrDefaultTransition;
            InitGroup();
            // This leaves the effect button, its arrow and its label disabled and grey, whatever
            // HavePage returned above. The whole EffectOptions node is then hidden.
            RefreshEffectOptions(false);
            transform.Find("EffectOptions").gameObject?.SetActive(false);
            // Makes the bar's width follow its preferred width as items are shown or hidden.
            gameObject.AddComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        }

        protected override void SetLanguage()
        {
            base.SetLanguage();
            // Skips the text and tooltip while the controls have not been found yet.
            if (_btnEffect != null && _textEffect != null)
            {
                _textEffect.text = MultiLanguageDef.SwitchMenuBar_EffectOptions;
                MouseHoverTip.AddMouseHoverTip(_btnEffect.gameObject, MultiLanguageDef.SwitchMenuBar_EffectBtn, TextAnchor.MiddleLeft, true);
            }
        }

        private bool HavePage()
        {
            // True only when a file is open and it has at least one page.
            return FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.PageCount > 0;
        }

        public void SetTransitionGroup(TransitionGroup transitionGroup)
        {
            _currentGroup = transitionGroup;
        }

        private void InitGroup()
        {
            // Cleared so that calls from RefreshItemList() do not add the same groups twice.
            if (_groupList.Count > 0)
            {
                _groupList.Clear();
            }
            // A group is kept when some transition's Tags contain the dictionary key.
            // RefreshCurrentGroup and the filter in RefreshTransitionItems match on
            // GroupLanguageKey instead.
            var data = _customTransitionManager.ReadConfig<Dictionary<string, TransitionGroup>>("TransitionGroup");
            if (data == null)
            {
                // If the config is missing, the group list stays empty and the current group is
                // not recomputed.
                LogHelper.Log("Can't get TransitionGroup file.", LogHelper.LogType.Error);
                return;
            }
            foreach (var item in data)
            {
                if (_customTransitionManager.CurrTransitionDatas.Count(x => x.Tags.Contains(item.Key)) > 0)
                {
                    _groupList.Add(item.Value);
                }
            }

            // Picks the group that holds the initial selection, so the first refresh is filtered
            // to that group.
            if (_selectItemData != null)
            {
                RefreshCurrentGroup(_selectItemData);
            }
        }
        private void InitTransitionList()
        {
            // Later calls do nothing until RefreshItemList() empties the list. ShowTransitionItem
            // indexes these views by position in the shown list, so that list must not be longer
            // than the item count.
            if (_itemList.Count == 0)
            {
                if (_customTransitionManager.CurrTransitionDatas != null)
                {
                    for (int i = 0; i < _customTransitionManager.CurrTransitionDatas.Count; i++)
                    {
                        var effectItem = GameObject.Instantiate(_itemPrefab);
                        // Passing false keeps the prefab's local layout values and leaves
                        // placement to the grid.
                        effectItem.transform.SetParent(_itemPrefab.transform.parent, false);
                        effectItem.SetActive(true);
                        var item = effectItem.AddComponent<TransitionItem>();
                        item.SetData(_customTransitionManager.CurrTransitionDatas[i]);
                        item.onSelect.AddListener(OnSelectTransitionItem);
                        _itemList.Add(item);
                    }
                }
            }
        }

        private void OnSelectTransitionItem(TransitionData data)
        {
            _selectItemData = data;
            OnSelectTransitionItemEvent?.Invoke();
            RefreshHighlightItem();
        }

        /// <summary>
        /// Only active items are updated. Hidden items keep their old highlight until
        /// ShowTransitionItem shows them and calls this again.
        /// </summary>
        private void RefreshHighlightItem()
        {
            for (int i = 0; i < _itemList.Count; i++)
            {
                if (_itemList[i].gameObject.activeSelf)
                {
                    _itemList[i].Highhight(_selectItemData != null && _itemList[i].Data == _selectItemData);
                    _itemList[i].HightText(_selectItemData != null && _itemList[i].Data == _selectItemData);
                }
            }
        }

        /// <summary>
        /// Counts how many grid cells fit across the content width, rounding half away from zero.
        /// For example, a width of 500 with a cell of 90 and spacing of 10 gives 5, and a width of
        /// 450 gives 4.5, which rounds to 5.
        /// </summary>
        private int GetShowItemCount()
        {
            int count = 0;
            float baseWidth = (_contentGroup.transform as RectTransform).rect.width;
            float addWidth = _contentGroup.cellSize.x + _contentGroup.spacing.x;
            if (_contentGroup != null)
                count = (int)System.Math.Round((baseWidth / addWidth), 0, System.MidpointRounding.AwayFromZero);
            return count;
        }

        /// <summary>
        /// Starts the visible window at the current effect and fills it backwards when it falls
        /// short. With 10 entries, the current effect at index 7 and room for 5, it hides 0–6 and
        /// shows 7–9 (num is 3). Then addCount is 2, so it shows 5–6 and hides 0–4. If the effect
        /// is not found, findIndex stays 0 and everything is shown. If findIndex minus addCount is
        /// below zero, no backfill happens.
        /// </summary>
        private void ShowTransitionItem(List<TransitionData> showTransitionData)
        {
            int curEffectID = GetCurrentEffectID();
            var showItemCount = GetShowItemCount();
            int findIndex = 0;
            int num = 0;
            for (int i = 0; i < showTransitionData.Count; i++)
            {
                if (curEffectID == showTransitionData[i].EffectID)
                {
                    findIndex = i;
                    break;
                }
            }

            for (int i = 0; i < findIndex; i++)
            {
                _itemList[i].gameObject.SetActive(false);
            }

            for (int i = findIndex; i < showTransitionData.Count; i++)
            {
                _itemList[i].gameObject.SetActive(true);
                _itemList[i].SetData(showTransitionData[i]);
                num++;
            }

            if (num < showItemCount)
            {
                var addCount = showItemCount - num;
                if (findIndex - addCount >= 0)
                {
                    for (int i = findIndex - addCount; i < findIndex; i++)
                    {
                        _itemList[i].gameObject.SetActive(true);
                        _itemList[i].SetData(showTransitionData[i]);
                    }
                    for (int i = 0; i < findIndex - addCount; i++)
                    {
                        _itemList[i].gameObject.SetActive(false);
                    }
                }
            }

            // Hides the views beyond the shown list, which exist when the list is filtered or
            // shorter.
            for (int i = showTransitionData.Count; i < _itemList.Count; i++)
            {
                _itemList[i].gameObject.SetActive(false);
            }

            RefreshHighlightItem();
        }

        /// <summary>
        /// Reuses an open dialog or opens a new one. It hands the dialog this bar and the panel
        /// transform for positioning, then records the click statistic.
        /// </summary>
        private DlgBase OnArrowMoreClickEvent()
        {
            var dlg = UIManager.Instance.GetExistDlg<DlgMoreTransition>();
            if (dlg == null)
                dlg = UIManager.Instance.Open<DlgMoreTransition>();
            
            dlg.InitMenuBar(this);
            dlg.InitRect(_tranPanel);
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Switch_More_Effect_Click]);
            return dlg;
        }

        private void OnEffectOptionsClickEvent()
        {
            Debug.LogError("OnEffectOptionsClickEvent");
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Switch_Effect_Option_Click]);
        }
        
        public int GetCurrentEffectID()
        {
            // SwitchEffectManager is resolved from the container on every call.
            var currEffectID =  DependencyInjection.Container.Resolve<SwitchEffectManager>().GetCurrentEffectID();
            return currEffectID;
        }

        /// <summary>
        /// True enables the controls and makes the label white; false disables them and makes the
        /// label dark grey.
        /// </summary>
        public void RefreshEffectOptions(bool isRefresh)
        {
            if (_btnEffect != null)
            {
                _btnEffect.interactable = isRefresh;
            }
            if (_btnArrow != null)
                _btnArrow.interactable = isRefresh;

            if (_textEffect != null)
                _textEffect.color = isRefresh ? new Color32(255, 255, 255, 255) : new Color32(71, 71, 71, 255);
        }

        /// <summary>
        /// Switches the arrow and every item between interactable and not. Disabling also drops the
        /// selection and clears the highlight.
        /// </summary>
        public void RefreshItemList(bool isRefresh)
        {
            if (_btnArrowMore != null)
            {
                _btnArrowMore.interactable = isRefresh;
            }
              
            if (_itemList.Count > 0)
            {
                for (int i = 0; i < _itemList.Count; i++)
                {
                    _itemList[i].SetBtnIsInteractable(isRefresh);
                }
            }

            if (!isRefresh)
            {
                SelectItemData = null;
                RefreshHighlightItem();
            }
        }

        /// <summary>
        /// With a group set, it shows the transitions tagged with the group's key in their source
        /// order. Without one, the default transition comes first (matched by EffectID), then the
        /// isNew ones by ShowIndex, then the rest ordered by their localized theme text.
        /// </summary>
        public void RefreshTransitionItems()
        {
            InitTransitionList();
            var showTransitionData = TransitionPlayControl.Instance.GetCurrTransitionDatas();
            if (showTransitionData != null)
            {
                List<TransitionData> showTransitionList = null;
                if (_currentGroup != null)
                {
                    showTransitionList = showTransitionData.Where(x => x.Tags.Contains(_currentGroup.GroupLanguageKey)).ToList();
                }
                else
                {
                    var normalList = new List<TransitionData>();
                    normalList.AddRange(showTransitionData.Where(x => {
                        // The default transition is fetched again for every element that is
                        // tested.
                        var defaultData = TransitionPlayControl.Instance.GetCurrDefaultTransition();
                        return defaultData != null && x.EffectID == defaultData.EffectID;
                    }));
                    var showChinaseList = showTransitionData.Where(x => x.isNew).ToList();
                    showChinaseList.Sort((x, y) => x.ShowIndex.CompareTo(y.ShowIndex));
                    showChinaseList.ForEach(x => {
                        // Stops the default transition from being added twice when it is also
                        // flagged new.
                        if (!normalList.Contains(x))
                        {
                            normalList.Add(x);
                        }
                    });

                    var sortChineseList = new List<SortByChinese>();
                    var tempSortTransiton = new Dictionary<SortByChinese, TransitionData>();
                    showTransitionData.ForEach(x => {
                        if (!normalList.Contains(x))
                        {
                            // Each wrapper is a new object and is used as a dictionary key, so two
                            // transitions with the same localized name still map to separate
                            // entries.
                            var tempData = new SortByChinese { Name = MultiLanguageManager.Instance.GetStringByID(x.ThemeText) };
                            sortChineseList.Add(tempData);
                            tempSortTransiton[tempData] = x;
                        }
                    });
                    // The order comes from SortByChinese's own comparison over the localized
                    // names.
                    sortChineseList.Sort();
                    sortChineseList.ForEach(x => {normalList.Add(tempSortTransiton[x]);});
                    showTransitionList = normalList;
                }
                ShowTransitionItem(showTransitionList);
            }
        }

        /// <summary>
        /// Destroys all item views and rebuilds the groups so the next RefreshTransitionItems
        /// recreates them. _currentGroup is cleared after InitGroup, so any group InitGroup picked
        /// is dropped. An empty list changes nothing.
        /// </summary>
        public void RefreshItemList()
        {
            if (_itemList.Count > 0)
            {
                for (int i = 0; i < _itemList.Count; i++)
                {
                    Destroy(_itemList[i].gameObject);
                }
                _itemList.Clear();
                InitGroup();
                _currentGroup = null;
            }
            
        }

        /// <summary>
        /// Takes the first group, in _groupList order, whose key is in data's Tags. If none
        /// matches, _currentGroup is unchanged, and data must not be null.
        /// </summary>
        public void RefreshCurrentGroup(TransitionData data)
        {
            if (_groupList.Count > 0)
            {
                for (int i = 0; i < _groupList.Count; i++)
                {
                    if (data.Tags.Contains(_groupList[i].GroupLanguageKey))
                    {
                        _currentGroup = _groupList[i];
                        break;
                    }
                }
            }
        }

        public void RefreshUndoRedoItem()
        {
            // The current effect ID is passed as the page index. The transition it returns becomes
            // the selection before the list is rebuilt and re-highlighted.
            var pageIndex = GetCurrentEffectID();
            var defaultTransion = DependencyInjection.Container.Resolve<SwitchEffectManager>().GetCurPageTransition(pageIndex);
            SelectItemData = defaultTransion;
            RefreshTransitionItems();
        }
    }
}
