/*
 * Drives a horizontal carousel on top of a pooled loop list that snaps to evenly spaced normalized
 * scroll positions, one per entry. SetDataList rebuilds those snap positions and resets the idle
 * timers. A drag end or the carousel timer picks a target index through MoveToIndex, and Update
 * then eases the scroll position toward that target every frame. After a stretch without dragging,
 * Update steps one entry at a fixed interval and wraps to the first. Update also calls AdaptSize,
 * which resizes the viewport and every item to fit the aspect ratio of the first shown item's
 * texture.
 */
using System;
using System.Collections.Generic;
using SylaTec;
using PriviZo.Statistic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EltaTix
{
    public class SceneImageList : BaseLoopList<SceneImageItem, string>,
        IBeginDragHandler, IEndDragHandler
    {
        public float Sensitivity  = 0.3f;       //灵敏度：敏感程度
        public float Smooting     = 4f;         //顺滑程度：数字越大越顺滑

        /// <summary>
        /// One entry per data item; empty when there are fewer than two items, which makes drags do
        /// nothing.
        /// </summary>
        private readonly List<float> _posList = new List<float>();  // 定点坐标
        /// <summary>
        /// Set only by MoveToIndex; Update eases toward it.
        /// </summary>
        private float _targethorizontal       = 0;    // 移动到的位置
        private float _startDragHorizontal;           // 开始拖拽的位置

        private float _moveStartTime;           //移动效果开始时间
        /// <summary>
        /// Becomes true once the easing in Update has run its full time; MoveToIndex clears it to
        /// start a new move.
        /// </summary>
        private bool _align   = true;           //停靠状态；不是自动移动
        private bool _isDrag  = false;          //是否拖拽中
        private bool _allowCarousel = true;     //允许轮播
        public bool AllowCarousel
        {
            get { return _allowCarousel; }
            // Changing the flag also restarts the idle countdown, so turning the carousel back on
            // waits the full idle period before the first automatic step.
            set { _allowCarousel = value; ResetCarousel(); }
        }

        private float _noOperateStartTime;      //记录没有进行操作的启动时间
        private float _noOperateDelta  = 10f;   //没有操作的时间间隔
        private float _carouselStartTime;       //轮播开始的时间间隔
        private float _carouselDelta   = 3f;    //轮播持续时间

        private int _curIndex;                  // 当前索引

        /// <summary>
        /// Both events carry the chosen index and its normalized target position, and are raised
        /// after MoveToIndex has started the move.
        /// </summary>
        public event Action<int, float> OnEndDragAction;
        public event Action<int, float> OnCarouselAction;
        public event Action<string, Action<string, Texture>> OnLoadOnlineTexture;


        private RectTransform _rectTransform;
        /// <summary>
        /// Texture size last fitted by AdaptSize; Vector2.zero means no fit has been done yet or a
        /// refit is needed.
        /// </summary>
        private Vector2 _videoVector2;

        protected override void Awake()
        {
            base.Awake();

            _rectTransform       = GetComponent<RectTransform>();
            ItemPrefabRT         = TransformHelper.FindComponent<RectTransform>(transform, "Viewport/Content/Item");
            ItemPrefabRT.gameObject.SetActive(false);

            ScrollRect.scrollSensitivity = 0f;  //禁用滚轮

            // Until AdaptSize sees a texture, the item template fills this component's whole rect.
            ItemPrefabRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _rectTransform.rect.width);
            ItemPrefabRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,   _rectTransform.rect.height);
        }

        protected override void EnableItem(SceneImageItem item)
        {
            // Adds the subscribers this list's own event has at this moment to the item, so the
            // item's load requests reach them; a handler attached to this list later reaches an
            // item only once that item is enabled again.
            item.OnLoadOnlineTexture += OnLoadOnlineTexture;
            base.EnableItem(item);
        }

        protected override void DisableItem(SceneImageItem item)
        {
            item.OnLoadOnlineTexture -= OnLoadOnlineTexture;
            base.DisableItem(item);
        }

        protected override void Update()
        {
            base.Update();

            AdaptSize();

            //自动移动
            if (!_isDrag && !_align)
            {
                // The easing weight grows with time since MoveToIndex; with Smooting 4 it reaches
                // 1 after 0.25 s. Because Lerp starts from the current position each frame, the
                // motion slows as it nears the target.
                _moveStartTime += Time.deltaTime;
                float t              = _moveStartTime * Smooting;
                float newX           = Mathf.Lerp(ScrollRect.horizontalNormalizedPosition, _targethorizontal, t);
                ScrollRect.horizontalNormalizedPosition = Mathf.Clamp(newX, 0, 1);

                // At a weight of 1 the position equals the target, and automatic movement stops
                // until the next MoveToIndex.
                if (t >= 1) _align = true;
            }

            //没有操作后轮播
            if (!_isDrag && _allowCarousel)
            {
                // Phase one counts idle time up to _noOperateDelta, and phase two then steps every
                // _carouselDelta seconds. Only a drag or ResetCarousel returns to phase one;
                // automatic steps do not.
                if (_noOperateStartTime >= _noOperateDelta)
                {
                    _carouselStartTime += Time.deltaTime;
                    // ResetCarousel primes this counter at _carouselDelta, so the first step comes
                    // on the first frame after the idle period (around 10 s), and later steps
                    // every 3 s.
                    if (_carouselStartTime >= _carouselDelta)
                    {
                        _carouselStartTime         = 0;
                        int index = _curIndex + 1;
                        // Wraps past the last entry. With no data this still targets index 0,
                        // whose position falls back to 0.
                        if (index >= DataList.Count) index = 0;
                        float  positionX                        = MoveToIndex(index);
                        OnCarouselAction?.Invoke(index, positionX);
                    }
                }
                else
                {
                    _noOperateStartTime += Time.deltaTime;
                }
            }
        }

        /// <summary>
        /// 根据视频尺寸调整图片展示区域
        /// </summary>
        private void AdaptSize()
        {
            //1. 自适应Viewport矩形大小
            if (ShowingItems.Count > 0)
            {
                // Only the first shown item's texture size drives the fit; a zero size means no
                // texture yet, so nothing changes.
                var videoVT2 = ShowingItems[0].GetTextureVector2();

                if (videoVT2 != Vector2.zero)
                {
                    // Refits on the first texture, or when the aspect ratio rounded to two
                    // decimals differs by more than 0.05. For example, going from 16:9 (1.78) to
                    // 4:3 (1.33) refits.
                    if (_videoVector2 == Vector2.zero ||
                        Math.Abs(Math.Round(videoVT2.x / videoVT2.y, 2) -
                                 Math.Round(_videoVector2.x / _videoVector2.y, 2))
                        > 0.05)
                    {
                        Vector2 size;
                        _videoVector2 = videoVT2;
                        float rectWidth  = _rectTransform.rect.width;
                        float rectHeight = _rectTransform.rect.height;
                        float scaleWidth = rectWidth  / _videoVector2.x;
                        float scaleHeight = rectHeight / _videoVector2.y;

                        // Fits the texture inside the rect and keeps its ratio. For example, a
                        // 1920x1080 rect and an 800x600 texture give scales 2.4 and 1.8, so the
                        // else branch sets 1440x1080 and leaves margins at the sides.
                        if (scaleWidth < scaleHeight)
                        {
                            size.x = rectWidth;
                            size.y = rectWidth * _videoVector2.y / _videoVector2.x;
                        }
                        else
                        {
                            size.x = rectHeight * _videoVector2.x / _videoVector2.y;
                            size.y = rectHeight;
                        }

                        ScrollRect.viewport.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
                        ScrollRect.viewport.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
                        //2. 调整所有item大小
                        ItemPrefabRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
                        ItemPrefabRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,   size.y);
                        ShowingItems.ForEach((item) =>
                        {
                            var rT = item.GetComponent<RectTransform>();
                            rT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
                            rT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,   size.y);
                        });

                        // Pooled items are resized too, so items taken from the pool later already
                        // have the new size.
                        foreach (var item in PoolItems)
                        {
                            var rT = item.GetComponent<RectTransform>();
                            rT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
                            rT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
                        }

                        // Content size and item positions depend on item size, so they are
                        // recomputed after the resize before the item data is bound again.
                        ResetContentSize();
                        RefreshItemPosition(true);
                        RefreshItemData();
                    }
                }
            }
        }

        /// <summary>
        /// Unity calls this when the rect changes size; clearing the stored size makes AdaptSize
        /// refit on the next Update.
        /// </summary>
        private void OnRectTransformDimensionsChange()
        {
            _videoVector2 = Vector2.zero;
        }


        public override void SetDataList(List<string> list)
        {
            base.SetDataList(list);

            // Snap positions are derived from DataList.Count, so they must be rebuilt after the
            // base list holds the new data.
            UpdatePosList();

            _curIndex = 0;
            ResetCarousel();
        }

        /// <summary>
        /// 根据数据源生成定点列表（根据当前ItemCount）
        /// </summary>
        private void UpdatePosList()
        {
            _posList.Clear();
            int dataCount = DataList.Count;
            if (dataCount > 1)
            {
                for (int i = 0; i < dataCount; ++i)
                {
                    // Spaced evenly from 0 to 1: four entries give 0, 1/3, 2/3 and 1.
                    _posList.Add((float) i / (dataCount - 1));
                }
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // With fewer than two entries there is nothing to snap to, so the drag is ignored and
            // _isDrag stays false.
            if (_posList.Count == 0) return;
            _isDrag                   = true;
            _startDragHorizontal      = ScrollRect.horizontalNormalizedPosition;
            ResetCarousel();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (_posList.Count == 0) return;
            _isDrag                   = false;
            // Sensitivity times the drag distance is added as momentum. A drag from 0.2 to 0.4
            // with 0.3 gives 0.46, clamped to 0..1; with four entries the nearest snap is 1/3,
            // index 1.
            float curHorizon = ScrollRect.horizontalNormalizedPosition;

            //添加系数，执行惯性移动的感觉
            curHorizon += (curHorizon - _startDragHorizontal) * Sensitivity;       //速度*系数

            curHorizon = curHorizon < 1 ? curHorizon : 1;    //取消边缘点
            curHorizon = curHorizon > 0 ? curHorizon : 0;

            //寻找最近的定点
            int nearestPos = 0;
            // Linear search for the closest snap. On equal distance the lower index wins, because
            // only a strictly smaller distance replaces it.
            float nearestDistance = Mathf.Abs(_posList[nearestPos] - curHorizon);
            for (int i = 1; i < _posList.Count; i++)
            {
                float distance = Mathf.Abs(_posList[i] - curHorizon);
                if (distance < nearestDistance)
                {
                    nearestPos      = i;
                    nearestDistance = distance;
                }
            }

            // Records a left-drag event when the new index is lower, a right-drag event when it is
            // higher, and nothing when the drag settles on the same entry.
            if (_curIndex > nearestPos)
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Scene_DlgScenePreview_Operate_Detail_BigImage_LeftDrag));
            }else if (_curIndex < nearestPos)
            {
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Scene_DlgScenePreview_Operate_Detail_BigImage_RightDrag));
            }

            float  positionX                        = MoveToIndex(nearestPos);
            OnEndDragAction?.Invoke(nearestPos, positionX);
        }

        /// <summary>
        /// 移动到指定点
        /// </summary>
        public float MoveToIndex(int index)
        {
            // Stores the index and restarts the easing, which Update performs. An index outside
            // the snap list targets 0 but is still stored as current.
            _curIndex                              = index;
            _moveStartTime                         = 0f;
            _align                                 = false;
            _targethorizontal                      = _posList.Count > index ? _posList[index] : 0;
            return _targethorizontal;
        }

        /// <summary>
        /// 重置轮播计时器
        /// </summary>
        public void ResetCarousel()
        {
            // Restarts the idle countdown and primes the step timer, so the first carousel step
            // comes right after the idle period.
            _noOperateStartTime            = 0f;
            _carouselStartTime = _carouselDelta;
        }
    }
}
