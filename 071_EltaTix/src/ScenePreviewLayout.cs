/*
 * Shows scene previews as a paged grid. SetDataList wraps each SceneData, selects the first, and
 * resets a sibling PageControlBar to page 1. Page size is two entries per grid row that fits the
 * current height. RefreshData copies the current page's slice into a growing pool of
 * ScenePreviewItem objects and hides the surplus. Clicking a card changes SelectedData, which
 * flags the entry, raises OnSelectedChangedAction and redraws the page. A height change recomputes
 * the page size and moves to the page holding the selected entry when that entry was visible.
 */
using System;
using System.Collections.Generic;
using SylaTec;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    [RequireComponent(typeof(GridLayoutGroup))]
    public class ScenePreviewLayout : UIBehaviour
    {
        public SylaTec.SceneData SelectSceneData => _selectedData?.SceneData;

        public ScenePreviewData SelectedData
        {
            get { return _selectedData; }
            protected set
            {
                // Only a real change clears the old flag, sets the new one and raises the event;
                // the event passes null when the selection is cleared.
                if (_selectedData != value)
                {
                    if (_selectedData != null) _selectedData.Selected = false;
                    _selectedData = value;
                    if (_selectedData != null) _selectedData.Selected = true;
                    OnSelectedChangedAction?.Invoke(_selectedData?.SceneData);
                }
            }
        }

        public event Action<SylaTec.SceneData> OnSelectedChangedAction;

        /// <summary>
        /// Entries per page; starts at 10 and is recomputed from the height by CalculateItemCount.
        /// </summary>
        private int                _itemCount = 10;
        private PageControlBar     _pageControlBar;
        private RectTransform      _itemRectTransform;
        private GridLayoutGroup    _gridLayoutGroup;
        private int                _recordTopPadding;
        private RectTransform      _rectTransform;

        private readonly List<ScenePreviewData> _dataList =
            new List<ScenePreviewData>();

        private readonly List<ScenePreviewItem> _itemList =
            new List<ScenePreviewItem>();

        private ScenePreviewData _selectedData;

        protected override void Awake()
        {
            base.Awake();
            _pageControlBar       = transform.parent.Find("PageControlBar").AddComponent<PageControlBar>();
            _pageControlBar.OnPageChanged += OnPageChangedEvent;
            _gridLayoutGroup       = GetComponent<GridLayoutGroup>();
            // The original top padding is kept so that SetTopPadding adds to it instead of
            // stacking repeated offsets.
            _recordTopPadding      = _gridLayoutGroup.padding.top;
            _rectTransform         = GetComponent<RectTransform>();

            _itemRectTransform     = TransformHelper.FindComponent<RectTransform>(transform, "ItemPrefab");
            // The template itself becomes the first pooled item and is shown like the others.
            AddScenePreviewItemComp(_itemRectTransform);
        }

        protected override void OnDestroy()
        {
            _pageControlBar        = null;
            base.OnDestroy();
        }

        public void SetTopPadding(int top)
        {
            _gridLayoutGroup.padding.top = _recordTopPadding + top;

            CalculateItemCount(_rectTransform.rect.height);
        }

        public void SetDataList(List<SylaTec.SceneData> list)
        {
            _dataList.Clear();
            if (list != null && list.Count != 0)
            {
                list.ForEach((sceneData) => _dataList.Add(new ScenePreviewData() { SceneData = sceneData }));

                if (_dataList.Count > 0)
                {
                    // Each call wraps new objects, so the first entry is always a new selection
                    // and raises the change event.
                    SelectedData                    = _dataList[0];
                }
            }
            else
            {
                SelectedData                        = null;
            }

            // The integer division rounds the page count up: 25 entries at 8 per page give 24/8+1
            // = 4 pages. An empty list gives (-1)/8+1 = 1, because C# truncates toward zero.
            int pageCount                           = (_dataList.Count - 1) / _itemCount + 1;
            _pageControlBar.Reset(pageCount, 1);

            RefreshData();
        }

        public void SetPageControlBarActive(bool active)
        {
            _pageControlBar?.gameObject?.SetActive(active);
        }

        private void OnPageChangedEvent(int pageNum)
        {
            RefreshData(pageNum);
        }

        public void RefreshData()
        {
            RefreshData(_pageControlBar.CurPageNum);
        }

        private void RefreshData(int pageNum)
        {
            List<ScenePreviewData> list = null;
            // Pages are numbered from 1. With 25 entries at 8 per page, page 4 starts at 24 and
            // takes one entry. A page past the data, or page 0, yields null and hides every item.
            if (pageNum > 0)
            {
                int begin                               = (pageNum - 1) * _itemCount;
                if (begin < _dataList.Count)
                {
                    int count                           = Mathf.Min(_dataList.Count - begin, _itemCount);
                    list                                = _dataList.GetRange(begin, count);
                }
            }
            RefreshData(list);
        }

        private void RefreshData(List<ScenePreviewData> datas)
        {
            //1. 根据数据规模，决定item显示个数
            int datasCount                            = datas?.Count ?? 0;

            int delta                                 = datasCount - _itemList.Count;
            // Items are only created, never destroyed; surplus items are deactivated below.
            if (delta > 0)
            {
                for (int j = 0; j < delta; j++)
                {
                    var newItem                       = UnityEngine.Object.Instantiate(_itemRectTransform);
                    newItem.SetParent(transform, false);
                    AddScenePreviewItemComp(newItem);
                }
            }

            //2. 刷新所有数据
            for (int i = 0; i < _itemList.Count; i++)
            {
                var item                              = _itemList[i];
                if (i < datasCount)
                {
                    item.gameObject.SetActive(true);
                    if (null != datas)
                    {
                        item.SetData(datas[i]);
                    }
                }
                else
                {
                    item.gameObject.SetActive(false);
                }
            }
        }

        private void AddScenePreviewItemComp(Transform tr)
        {
            var comp = tr.GetOrAddComponent<ScenePreviewItem>();
            // Removing first stops the handler from being attached twice if the same item is added
            // again.
            comp.OnSelectedAction -= OnSelectedActionEvent;
            comp.OnSelectedAction += OnSelectedActionEvent;
            _itemList.Add(comp);
        }

        protected void OnSelectedActionEvent(ScenePreviewData data)
        {
            SelectedData                          = data;
            // Redrawing the page lets each visible item update its selection frame.
            RefreshData();
        }

        public void OnWindowSizeChangedEvent(RectTransform.Axis axis, float curValue, float newValue)
        {
            if (axis == RectTransform.Axis.Vertical)
            {
                float curHeight                     = _rectTransform.rect.height;
                float newHeight                     = curHeight + (newValue - curValue);
                _rectTransform.SetSizeWithCurrentAnchors(axis, newHeight);

                CalculateItemCount(newHeight);

                int pageCount                       = (_dataList.Count - 1) / _itemCount + 1;
                // Checks whether the selected entry is on the visible page. If so, the new page
                // comes from its index, e.g. index 13 at 8 per page gives 13/8+1 = 2; otherwise
                // the current page is kept, capped at the new page count.
                var activeItem                      = _itemList.Find((item) => item.gameObject.activeSelf && item.GetData() == SelectedData);

                if (activeItem != null)
                {
                    int curDataIndex                = _dataList.IndexOf(SelectedData);
                    int pageIndex                   = curDataIndex / _itemCount + 1;
                    _pageControlBar.Reset(pageCount, pageIndex);
                }
                else
                {
                    _pageControlBar.Reset(pageCount, Math.Min(pageCount, _pageControlBar.CurPageNum));
                }

                RefreshData();
            }
        }

        /// <summary>
        /// 计算预览item个数
        /// </summary>
        private void CalculateItemCount(float curHeight)
        {
            // Rows that fit, times two. For example, height 600, paddings of 20 and 20, cell
            // height 120 and spacing 10 give 560/130 = 4 rows, so 8 entries.
            _itemCount = 2 * (int) ((curHeight - _gridLayoutGroup.padding.top - _gridLayoutGroup.padding.bottom) / (_gridLayoutGroup.cellSize.y + _gridLayoutGroup.spacing.y));

            if (_itemCount <= 0)
            {
                //最小两行
                _itemCount = 2;
            }
        }
    }
}
