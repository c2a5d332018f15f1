/*
 * Shows scene previews in a pooled, horizontally scrolling list paged by a sibling PageControlBar.
 * SetDataList keeps one entry selected and rebuilds one normalized scroll position per page of
 * ten. A page change jumps the scroll straight to that page's position.
 */
using System.Collections.Generic;
using SylaTec;
using UnityEngine;

namespace EltaTix
{
    public sealed class ScenePreviewList : SelectedLoopList<ScenePreviewItem, ScenePreviewData>
    {
        private PageControlBar _pageControlBar; 
        private readonly List<float> _posList = new List<float>();      // 定点坐标
        private readonly int _showLine        = 2;                       // 行数

        protected override void Awake()
        {
            base.Awake();
            _pageControlBar        = transform.parent.Find("PageControlBar").AddComponent<PageControlBar>();
            _pageControlBar.OnPageChanged += OnPageChangedEvent;
            ItemPrefabRT           = TransformHelper.FindComponent<RectTransform>(transform, "Viewport/Content/ItemPrefab");
            ItemPrefabRT.gameObject.SetActive(false);

            // Paddings and spacing scale with the screen ratio from ScreenResolutionHelper.
            int size                           = ScreenResolutionHelper.ScaleRatio;
            LeftPadding                        = 8 * size;
            RightPadding                       = 8 * size; 
            TopPadding                         = 10 * size;
            BottomPadding                      = 10 * size;
            ItemSpacing                        = new Vector2(16, 5) * size;
        }
       

       
        private void OnPageChangedEvent(int pageNum)
        {
            // Page numbers start at 1; numbers outside the position list are ignored.
            if (pageNum > 0 && _posList.Count >= pageNum)
            {
                ScrollRect.horizontalNormalizedPosition = _posList[pageNum - 1];
            }
        }

        public void RefreshUI()
        {
            base.RefreshItemData();
        }

        public void SetPageControlBarActive(bool active)
        {
            _pageControlBar?.gameObject?.SetActive(active);
        }

        public override void SetDataList(List<ScenePreviewData> list)
        {
            // If the current selection is not in the new list, the first entry is flagged before
            // the base list takes the data.
            if (list != null && list.Count > 0 && !list.Contains(SelectedData))
            {
                list[0].Selected = true;
            }
            base.SetDataList(list);

            UpdatePosList();
            _pageControlBar.Reset(_posList.Count, _posList.Count > 0 ? 1 : 0);
        }

        /// <summary>
        /// 根据数据源生成定点列表（每页10个）
        /// </summary>
        private void UpdatePosList()
        {
            _posList.Clear();
            int dataCount = DataList.Count;

            // 25 entries give 3 pages at positions 0, 0.5 and 1. An empty or single-page list gets
            // one position, 1, so the bar always shows at least one page.
            int pageCount = (dataCount - 1) / 10 + 1;

            if (pageCount > 1)
            {
                for (int i = 0; i < pageCount; ++i)
                {
                    _posList.Add((float)i / (pageCount - 1));
                }
            }
            else
            {
                _posList.Add(1);
            }
        }
    }
}
