/*
 * A horizontally paged list of feature pages with dot toggles. SetDataList works out one
 * normalized scroll position per page and makes the number of visible dots match the pages. When a
 * drag ends, the position is pushed further in the drag direction, snapped to the nearest page,
 * and that page's dot is switched on. Switching a dot on moves to its page. Update eases the
 * scroll position toward the target page unless a drag is in progress, and resizes the items
 * whenever the viewport size changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace EltaTix
{
    class NewFeatureScrollList : BaseLoopList<NewFeatureScrollItem, NewFeatureData>, IBeginDragHandler, IEndDragHandler
    {
        /// <summary>
        /// The share of the drag distance added past the point where the drag ended, to give the
        /// drag some momentum.
        /// </summary>
        public float Sensitivity = 0.3f;
        /// <summary>
        /// The lerp factor grows by this much per second. At 4 the movement reaches its target
        /// after 0.25 s.
        /// </summary>
        public float Smooting = 4f;
        public event Action<int> OnEndDragAction;

        /// <summary>
        /// One normalized position per page, for example 0, 0.5 and 1 for three pages. It stays
        /// empty for one page or none, and then drags are ignored.
        /// </summary>
        private readonly List<float> _posList = new List<float>();
        private float _targethorizontal = 0;
        private bool _stopMove = true;
        private bool _isDrag = false;
        private float _startDragHorizontal;
        private float _moveStartTime;
        private ToggleGroup _dotToggleGroup;
        private Toggle _firstToggle;

        protected override void Awake()
        {
            base.Awake();
            ItemPrefabRT = TransformHelper.FindComponent<RectTransform>(transform, "Viewport/Content/Item");
            ItemPrefabRT.gameObject.SetActive(false);
            OffsetItem = 1;
            _dotToggleGroup = TransformHelper.FindComponent<ToggleGroup>(transform, "Group");
            // The first dot is the source that extra dots are cloned from.
            _firstToggle = TransformHelper.FindComponent<Toggle>(_dotToggleGroup.transform, "Toggle");
            _firstToggle.onValueChanged.AddListener(OnToggleValueChanged);
            // Subscribes the list's own handler so that the end of a drag also switches on the
            // matching dot.
            OnEndDragAction += OnEndDragActionEvent;
        }

        private void Update()
        {
            AdaptSize();

            //执行移动滚动
            if (!_isDrag && !_stopMove)
            {
                _moveStartTime += Time.deltaTime;
                float delta = _moveStartTime * Smooting;
                // Each frame lerps from the current position, so the movement slows as it nears
                // the target. For example, with Smooting 4, delta is 0.4 after 0.1 s.
                ScrollRect.horizontalNormalizedPosition = Mathf.Lerp(ScrollRect.horizontalNormalizedPosition, _targethorizontal, delta);
                // Once delta reaches 1, Lerp returns the target exactly, and easing stops.
                if (delta >= 1) _stopMove = true;
            }
        }

        private void AdaptSize()
        {
            Rect rect = ScrollRect.viewport.rect;
            // The 0.1 tolerance means the size work below runs only when the viewport size really
            // changes, not on every frame.
            if (Math.Abs(ItemPrefabRT.rect.width - rect.width) > 0.1 || Math.Abs(ItemPrefabRT.rect.height - rect.height) > 0.1)
            {
                //设置编辑item大小
                ItemPrefabRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rect.width);
                ItemPrefabRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rect.height);
                //设置显示中和缓存item大小
                ShowingItems.ForEach(item =>
                {
                    RectTransform rt = item.GetComponent<RectTransform>();
                    rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rect.width);
                    rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rect.height);
                });
                foreach (var item in PoolItems)
                {
                    var rt = item.GetComponent<RectTransform>();
                    rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rect.width);
                    rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rect.height);
                }

                // After the template, the shown items and the pooled items are resized, the
                // content size, item positions and item data are rebuilt.
                ResetContentSize();
                RefreshItemPosition(true);
                RefreshItemData();
            }
        }


        #region 重载加变量

        

        public override void SetDataList(List<NewFeatureData> list)
        {
            base.SetDataList(list);
            UpdatePosList();
            AdaptToggle();
        }

        private void UpdatePosList()
        {
            _posList.Clear();
            int count = DataList.Count;
            if (count > 1)
            {
                for (int i = 0; i < count; i++)
                {
                    // Pages are evenly spaced from 0 to 1. For example, four pages give 0, 1/3,
                    // 2/3 and 1.
                    _posList.Add((float) i / (count - 1));
                }
            }
        }

        /// <summary>
        /// 初始化toggle
        /// </summary>
        private void AdaptToggle()
        {
            int count = DataList.Count;
            // With one page or none, the dot group is hidden and the dots are left unchanged.
            if (count <= 1)
            {
                _dotToggleGroup.gameObject.SetActive(false);
                return;
            }

            // Needed dots minus existing ones. For example, 5 pages and 3 dots give delta 2, so
            // two clones are added.
            int delta = count - _dotToggleGroup.transform.childCount;
            //增加点
            if (delta >= 0)
            {
                for (int i = 0; i < delta; i++)
                {
                    Toggle toggle = UnityEngine.Object.Instantiate(_firstToggle);
                    toggle.isOn = false;
                    toggle.transform.SetParent(_dotToggleGroup.transform, false);
                    toggle.onValueChanged.AddListener(OnToggleValueChanged);
                }

                // Clones are added at the end, so this switches back on the dots that existed
                // before the clones were added.
                for (int i = 0; i < _dotToggleGroup.transform.childCount - delta; i++)
                {
                    _dotToggleGroup.transform.GetChild(i).gameObject.SetActive(true);
                }
            }
            else
            {
                //--点
                int childCount = _dotToggleGroup.transform.childCount;
                // Extra dots are hidden and switched off but kept as children. For example, 5 dots
                // and 3 pages hide dots 3 and 4 and show dots 0 to 2.
                int ddelta = Math.Abs(delta);
                for (int i = 0; i < ddelta; i++)
                {
                    var trans = _dotToggleGroup.transform.GetChild(childCount - i - 1);
                    trans.gameObject.SetActive(false);
                    trans.GetComponent<Toggle>().isOn = false; //防止toggle选中时，移除导致的回调空指针错误
                }

                for (int i = 0; i < childCount - ddelta; i++)
                {
                    _dotToggleGroup.transform.GetChild(i).gameObject.SetActive(true);
                }
            }

            // When this turns the first dot on from off, OnToggleValueChanged moves the list to
            // page 0.
            _firstToggle.isOn = true;
        }

        private void OnToggleValueChanged(bool isOn)
        {
            // Off events are ignored. The page index is the sibling index of the first toggle in
            // the group that is on.
            if (!isOn) return;
            Toggle[] toggles = _dotToggleGroup.ActiveToggles().ToArray();
            if (toggles.Length == 0) return;
            MoveToIndex(toggles[0].transform.GetSiblingIndex());
        }
        private void OnEndDragActionEvent(int index)
        {
            // Ignores a page index that has no dot.
            if (index >= _dotToggleGroup.transform.childCount) return;
            _dotToggleGroup.transform.GetChild(index).GetComponent<Toggle>().isOn = true;
        }
        #endregion

        #region IDragHandler,IEndDragHandler methods

        public void OnBeginDrag(PointerEventData eventData)
        {
            // With no page positions, drags have no effect and no snapping happens.
            if (_posList.Count == 0) return;
            _isDrag = true;
            _startDragHorizontal = ScrollRect.horizontalNormalizedPosition;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (_posList.Count == 0) return;
            _isDrag = false;
            float endHorizontal = ScrollRect.horizontalNormalizedPosition;
            // Worked example with Sensitivity 0.3 and pages at 0, 0.5 and 1: a drag from 0.5 to
            // 0.7 becomes 0.76 and snaps to page 2, but a drag to 0.6 becomes 0.63 and snaps back
            // to page 1.
            endHorizontal += (endHorizontal - _startDragHorizontal) * Sensitivity;
            endHorizontal = endHorizontal < 1 ? endHorizontal : 1;
            endHorizontal = endHorizontal > 0 ? endHorizontal : 0;

            //计算距离
            int index = 0;
            // Nearest-page search. The strict < keeps the lower index on a tie.
            float dis = Mathf.Abs(_posList[index] - endHorizontal);
            for (int i = 1; i < _posList.Count; i++)
            {
                float d = Mathf.Abs(_posList[i] - endHorizontal);
                if (d < dis)
                {
                    index = i;
                    dis = d;
                }
            }

            MoveToIndex(index);
            // The event switches on the page's dot, which calls MoveToIndex again with the same
            // index. The easing timer is simply reset.
            OnEndDragAction?.Invoke(index);
        }

        /// <summary>
        /// 移动到制定位置
        /// </summary>
        /// <param name="index"></param>
        public float MoveToIndex(int index)
        {
            // Resets the easing timer and starts moving. An index with no page position targets 0,
            // and the target is returned.
            _moveStartTime = 0;
            _stopMove = false;
            _targethorizontal = _posList.Count > index ? _posList[index] : 0;
            return _targethorizontal;
        }

        #endregion
    }
}
