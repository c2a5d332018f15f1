/*
 * Runs a horizontal scene-thumbnail strip kept in step with a sibling SceneImageList preview list.
 * A selection in the strip moves the preview, while drags and carousel steps in the preview move
 * the strip's scroll position and selection back. Online textures requested by items or the
 * preview are loaded once per identifier: later requests wait in a queue until the completion
 * event caches the texture and calls them all. The left and right buttons jump by about a viewport
 * on a short press and scroll continuously on a long press, pausing the preview carousel
 * meanwhile. Shared fadeout materials taken from the item prefab are fitted to the viewport and
 * assigned to item graphics.
 */
using ND3DPPTCommon;
using SylaTec;
using PriviZo.Statistic;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// 场景缩略图List
    /// </summary>
    public sealed class SceneThumbnailList : SelectedLoopList<SceneThumbnailItem, SceneThumbnailData>
    {
        #region Fields
        // ----------------------------- Fields ------------------------------ //
        private Material _fadeoutTextMat = null;
        /// <summary>
        /// Holds the material of the prefab's last Image or RawImage found by SetMasterial; it is
        /// shared by every item it is assigned to.
        /// </summary>
        private Material _fadeoutImgMat = null;
        /// <summary>
        /// Also the tolerance in SetFadeout for deciding that the content sits at its start or end.
        /// </summary>
        private float _fadeoutWidth = 2; /// 淡出宽度

        /// <summary>
        /// Example: a viewport 500 wide, items 100 wide and spacing 10 give ceil(500 / 110) = 5.
        /// When there are fewer data items than this, both arrow buttons are disabled.
        /// </summary>
        private int _viewportWillShowItemCount; /// viewport中即将显示的item个数（用于左右按钮切换）

        private Button _leftBtn; /// 左侧按钮
        private Button _rightBtn; /// 右侧按钮
        private SceneImageList _sceneImageList; /// 场景预览图List

        private const float LongDownTime = 0.5f; /// 按钮按下超过该时间执行连续切换

        /// <summary>
        /// True only between a pointer-down that was accepted and the matching pointer-up; Update
        /// scrolls while it stays set.
        /// </summary>
        private bool _leftBtnDown;
        private float _leftBtnDownTime; /// 左侧按钮连续点击时间

        private bool _rightBtnDown;
        private float _rightBtnDownTime;/// 右侧按钮连续点击时间

        /// <summary>
        /// Keyed by texture identifier; it is cleared on every SetSceneData, and textures that
        /// arrive later are cached again.
        /// </summary>
        private readonly Dictionary<string, Texture> _textureCache = new Dictionary<string, Texture>();
        /// <summary>
        /// Holds callbacks waiting on an identifier whose load is already in progress, so each
        /// identifier is requested only once.
        /// </summary>
        private readonly Dictionary<string, List<Action<string, Texture>>> _waitForLoadDict = new Dictionary<string, List<Action<string, Texture>>>();

        /// <summary>
        /// Non-null while a deferred SetMasterial is pending; AsyncSetMasterial uses it to merge
        /// repeated requests.
        /// </summary>
        private Task _task;
        #endregion

        #region Private Methods
        protected override void Awake()
        {
            base.Awake();
            // The preview list is added to the sibling "ImageList" object, so the strip depends on
            // that sibling existing under the same parent.
            _sceneImageList = transform.parent.Find("ImageList").AddComponent<SceneImageList>();
            _leftBtn = transform.FindComponent<Button>("LeftBtn");
            _rightBtn = transform.FindComponent<Button>("RightBtn");

            _leftBtn.AddEventTrigger(EventTriggerType.PointerDown, LeftBtnPointerDownEvent);
            _leftBtn.AddEventTrigger(EventTriggerType.PointerUp, LeftBtnPointerUpEvent);
            _rightBtn.AddEventTrigger(EventTriggerType.PointerDown, RightBtnPointerDownEvent);
            _rightBtn.AddEventTrigger(EventTriggerType.PointerUp, RightBtnPointerUpEvent);

            // The prefab row is hidden because it acts only as a template and as the source of the
            // item size and materials.
            ItemPrefabRT = transform.FindComponent<RectTransform>("Viewport/Content/Page");
            ItemPrefabRT.gameObject.SetActive(false);

            // Spacing and padding scale with the screen ratio, so all later position maths uses
            // these scaled values.
            var scale = ScreenResolutionHelper.ScaleRatio;
            ItemSpacing = new Vector2(10, 10) * scale;
            LeftPadding = RightPadding = 20 * scale;

            var itemWidth = ItemPrefabRT.rect.width;
            _viewportWillShowItemCount = Mathf.CeilToInt(ScrollRect.viewport.rect.width / (itemWidth + ItemSpacing.x));

            SetMasterial();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            _sceneImageList.gameObject.SetActive(true);
            // Every subscription made here is removed in OnDisable, so re-enabling the strip does
            // not attach handlers twice.
            OnSelectedChangedAction += OnSelectedChangedActionEvent;
            _sceneImageList.OnLoadOnlineTexture += LoadOnlineTexture;
            _sceneImageList.OnEndDragAction += SelectIndex;
            _sceneImageList.OnCarouselAction += OnCarouselActionEvent;
            // Completion events from the resource manager arrive for any identifier;
            // OnLoadOnlineTextureCompleteEvent caches them all.
            SceneResourceManager.Instance.OnLoadOnlineTextureCompleted += OnLoadOnlineTextureCompleteEvent;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            _sceneImageList.gameObject.SetActive(false);
            OnSelectedChangedAction -= OnSelectedChangedActionEvent;
            _sceneImageList.OnLoadOnlineTexture -= LoadOnlineTexture;
            _sceneImageList.OnEndDragAction -= SelectIndex;
            _sceneImageList.OnCarouselAction -= OnCarouselActionEvent;
            SceneResourceManager.Instance.OnLoadOnlineTextureCompleted -= OnLoadOnlineTextureCompleteEvent;
        }

        /// <summary>
        /// 外部调用接口
        /// </summary>
        /// <param name="icons">屏幕缩略图</param>
        public void SetSceneData(List<string> icons)
        {
            // Old textures and pending callbacks are dropped before the new list is built.
            _textureCache.Clear();
            _waitForLoadDict.Clear();

            var dataList = new List<SceneThumbnailData>();
            // A null list gives an empty strip; otherwise each thumbnail's Index is its position,
            // e.g. ["a", "b"] gives Index 0 and 1, with 0 preselected.
            if (icons != null)
                dataList.AddRange(icons.Select((t, i) => new SceneThumbnailData { Icon = t, Index = i }));

            if (dataList.Count > 0)
                dataList[0].Selected = true;

            SetDataList(dataList);
            // The preview list receives the same icon list, which may be null, so both lists stay
            // aligned by index.
            _sceneImageList.SetDataList(icons);
        }

        protected override void EnableItem(SceneThumbnailItem item)
        {
            base.EnableItem(item);
            // Items route their texture requests through the shared cache while they are shown.
            item.OnLoadOnlineTexture += LoadOnlineTexture;

            // Recycled items are given the fadeout materials again when they are shown.
            RestoreMaterial(item);
        }

        protected override void DisableItem(SceneThumbnailItem item)
        {
            // The handler is detached before the base class disables the item, so a pooled item
            // stops requesting textures.
            item.OnLoadOnlineTexture -= LoadOnlineTexture;
            base.DisableItem(item);
        }

        protected override void OnScrollUpdate(Vector2 position)
        {
            base.OnScrollUpdate(position);
            RefreshButtionInteractable();
        }
        private void RefreshButtionInteractable()
        {
            // The left button needs the scroll to be away from the start and the right button away
            // from the end; the 0.001 margin absorbs float drift. Both buttons are off when the
            // items cannot fill the viewport.
            _leftBtn.interactable = ScrollRect.horizontalNormalizedPosition > 0.001f && !(DataList.Count < _viewportWillShowItemCount);
            _rightBtn.interactable = ScrollRect.horizontalNormalizedPosition < 0.999f && !(DataList.Count < _viewportWillShowItemCount);
        }

        protected override void RefreshItem()
        {
            base.RefreshItem();
            // When the content is narrower than the scroll rect, the viewport's left edge moves in
            // by half the gap to centre it, e.g. 600 - 400 gives an offset of 100; otherwise the
            // offsets reset to zero.
            var widthDiff = ScrollRect.GetComponent<RectTransform>().rect.width - ScrollRect.content.rect.width;
            ScrollRect.viewport.offsetMin = widthDiff > 0 ? new Vector2(widthDiff / 2, ScrollRect.viewport.offsetMin.y) : Vector2.zero;
            SetFadeout();
        }

        /// <summary>
        /// 选中项
        /// </summary>
        /// <param name="data"></param>
        private void OnSelectedChangedActionEvent(SceneThumbnailData data)
        {
            // A null selection is ignored; otherwise the strip scrolls to the item, the preview
            // moves to the same index, and its carousel restarts from there.
            if (data != null)
            {
                ShowInViewport(data.Index);
                _sceneImageList.MoveToIndex(data.Index); // 模拟滑动场景缩略图，让场景预览图展示
                _sceneImageList.ResetCarousel(); // 场景预览图重置轮播
            }
        }

        /// <summary>
        /// 确保场景缩略图可显示
        /// </summary>
        /// <param name="index"></param>
        private void ShowInViewport(int index)
        {
            // Item x positions follow LeftPadding + index × (width + spacing), in the same units
            // as the negated content x.
            var viewportWidth = ScrollRect.viewport.rect.width;
            var itemWidth = ItemPrefabRT.rect.width;
            var locationBegin = LeftPadding + (itemWidth + ItemSpacing.x) * index;
            var locationEnd = locationBegin + itemWidth;
            var beginIndex = Mathf.Abs(ScrollRect.content.anchoredPosition.x);
            var endIndex = beginIndex + viewportWidth;
            // Example: padding 20, width 100, spacing 10, index 3 gives 350..450; with the view at
            // 0..400 the end overflows, so the content moves to -(450 + 10 - 400) = -60.
            if (locationBegin < beginIndex)
            {
                var loc = -(locationBegin - ItemSpacing.x);
                // The clamps stop the content from moving past its start on the left or beyond its
                // own width on the right.
                if (loc > 0)
                    loc = 0;
                ScrollRect.content.anchoredPosition = new Vector2(loc, ScrollRect.content.anchoredPosition.y);
            }
            else if (locationEnd > endIndex)
            {
                var loc = -(locationEnd + ItemSpacing.x - viewportWidth);
                if (loc < -ScrollRect.content.rect.width)
                    loc = -ScrollRect.content.rect.width;
                ScrollRect.content.anchoredPosition = new Vector2(loc, ScrollRect.content.anchoredPosition.y);
            }
        }

        /// <summary>
        /// 根据Horizontal滑动进度选择scene
        /// </summary>
        /// <param name="index"></param>
        /// <param name="horizontal"></param>
        public void SelectIndex(int index, float horizontal)
        {
            // The preview reports its normalized scroll position, which is copied first so the
            // strip lines up before the selection is raised.
            ScrollRect.horizontalNormalizedPosition = horizontal;
            // Only the upper bound is checked; for a valid index the data goes through the normal
            // selection handler OnSelectedActionDataEvent.
            if (DataList.Count > index)
                OnSelectedActionDataEvent(DataList[index]);
        }

        /// <summary>
        /// 场景预览图开启轮播
        /// </summary>
        /// <param name="index"></param>
        /// <param name="horizontal"></param>
        private void OnCarouselActionEvent(int index, float horizontal)
        {
            ScrollRect.horizontalNormalizedPosition = horizontal;
            if (DataList.Count > index)
            {
                // Unlike SelectIndex, this sets SelectedData directly instead of going through
                // OnSelectedActionDataEvent, and then scrolls the item into view.
                SelectedData = DataList[index];
                ShowInViewport(SelectedData.Index);
            }
        }

        private void LoadOnlineTexture(string identifier, Action<string, Texture> callback)
        {
            // A cached texture is returned at once; a missing one either starts a load or joins
            // the queue of an identical pending request.
            if (_textureCache.ContainsKey(identifier))
                callback?.Invoke(identifier, _textureCache[identifier]);
            else
            {
                if (!_waitForLoadDict.ContainsKey(identifier))
                {
                    _waitForLoadDict[identifier] = new List<Action<string, Texture>> { callback };
                    SceneResourceManager.Instance.LoadOnlineTexture(identifier);
                }
                else
                {
                    _waitForLoadDict[identifier].Add(callback);
                }
            }
        }

        private void OnLoadOnlineTextureCompleteEvent(string identifier, Texture tex)
        {
            // The texture is cached before the waiters are called, and the queue is removed before
            // the loop, so a callback that requests the same identifier gets the cached texture.
            _textureCache[identifier] = tex;
            if (_waitForLoadDict.ContainsKey(identifier))
            {
                var list = _waitForLoadDict[identifier];
                _waitForLoadDict.Remove(identifier);
                list.ForEach(callback => callback.Invoke(identifier, tex));
            }
        }

        protected override void Update()
        {
            base.Update();
            if (_leftBtnDown)
            {
                // The time builds up while the button is held; continuous scrolling only begins
                // after LongDownTime has passed.
                _leftBtnDownTime += Time.deltaTime;
                if (_leftBtnDownTime > LongDownTime)
                {
                    // The distance to the start is the absolute content x. Each frame moves at
                    // most one item width per second, clamped so the content stops exactly at 0.
                    var distance = Mathf.Abs(ScrollRect.content.anchoredPosition.x);
                    if (distance > 0)
                    {
                        var move = ItemPrefabRT.rect.width * Time.deltaTime;
                        if (move > distance)
                            move = distance;
                        ScrollRect.content.anchoredPosition += new Vector2(move, 0);
                    }
                }
            }

            if (_rightBtnDown)
            {
                _rightBtnDownTime += Time.deltaTime;
                if (_rightBtnDownTime > LongDownTime)
                {
                    // The remaining distance is the overflow width (content minus viewport) less
                    // the current offset, so scrolling right stops exactly at the end.
                    var distance = Mathf.Abs(ScrollRect.content.rect.width - ScrollRect.viewport.rect.width) - Mathf.Abs(ScrollRect.content.anchoredPosition.x);
                    if (distance > 0)
                    {
                        var move = ItemPrefabRT.rect.width * Time.deltaTime;
                        if (move > distance)
                            move = distance;
                        ScrollRect.content.anchoredPosition -= new Vector2(move, 0);
                    }
                }
            }
        }

        #region 左右按钮

        private void LeftBtnPointerDownEvent(BaseEventData data)
        {
            // A press on a disabled button is ignored, so its pointer-up does nothing either.
            if (_leftBtn.interactable)
            {
                _leftBtnDown = true;
                _sceneImageList.AllowCarousel = false; //停止轮播
            }
        }

        private void LeftBtnPointerUpEvent(BaseEventData data)
        {
            if (_leftBtnDown)
            {
                _leftBtnDown = false;

                // A press of LongDownTime or shorter counts as a click and makes one jump; a
                // longer press has already scrolled in Update, so no jump follows.
                if (_leftBtnDownTime <= LongDownTime)
                    LeftBtnClickEvent();

                _leftBtnDownTime = 0;
                // The down time is reset and the carousel resumes only when a press was
                // registered, matching the check on press.
                _sceneImageList.AllowCarousel = true; //轮播
            }
        }

        /// <summary>
        /// 左侧箭头按钮点击切换事件
        /// </summary>
        private void LeftBtnClickEvent()
        {
            // Needs at least one showing item, because Min throws on an empty sequence.
            var minIndexItem = ShowingItems.Min(item => item.GetData().Index);
            var viewportWidth = ScrollRect.viewport.rect.width;
            var itemWidth = ItemPrefabRT.rect.width;
            var locationBegin = LeftPadding + (itemWidth + ItemSpacing.x) * minIndexItem;
            var locationEnd = locationBegin + itemWidth;
            var beginIndex = Mathf.Abs(ScrollRect.content.anchoredPosition.x);
            var endIndex = beginIndex + viewportWidth;
            // Moves forward from the lowest-index item to the first one whose right edge passes
            // the view's left edge, which is the leftmost item still at least partly visible.
            while (locationEnd <= beginIndex)
            {
                locationBegin = locationBegin + itemWidth + ItemSpacing.x;
                locationEnd = locationBegin + itemWidth;
            }

            // Scrolls so that this item's right edge plus spacing meets the view's right edge,
            // giving about one viewport step back; the position is clamped at 0.
            if (locationEnd < endIndex)
            {
                var loc = locationEnd + ItemSpacing.x - viewportWidth;
                if (loc < 0)
                    loc = 0;
                ScrollRect.content.anchoredPosition = new Vector2(-loc, ScrollRect.content.anchoredPosition.y);
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.StartMenuBar_Themescene_Detail_Left]);
        }

        private void RightBtnPointerDownEvent(BaseEventData data)
        {
            if (_rightBtn.interactable)
            {
                _rightBtnDown = true;
                _sceneImageList.AllowCarousel = false; //停止轮播
            }
        }

        private void RightBtnPointerUpEvent(BaseEventData data)
        {
            if (_rightBtnDown)
            {
                _rightBtnDown = false;

                if (_rightBtnDownTime <= LongDownTime)
                    RightBtnClickEvent();

                _rightBtnDownTime = 0;
                _sceneImageList.AllowCarousel = true; //轮播
            }
        }

        /// <summary>
        /// 右侧箭头按钮点击切换事件
        /// </summary>
        private void RightBtnClickEvent()
        {
            // Needs at least one showing item, because Max throws on an empty sequence.
            var maxIndexItem = ShowingItems.Max(item => item.GetData().Index);
            var viewportWidth = ScrollRect.viewport.rect.width;
            var contentWidth = ScrollRect.content.rect.width;
            var itemWidth = ItemPrefabRT.rect.width;
            var locationBegin = LeftPadding + (itemWidth + ItemSpacing.x) * maxIndexItem;
            var locationEnd = locationBegin + itemWidth;
            var beginIndex = Mathf.Abs(ScrollRect.content.anchoredPosition.x);
            var endIndex = beginIndex + viewportWidth;
            // Moves back from the highest-index item to the last one starting before the view's
            // right edge, which is the rightmost item still at least partly visible.
            while (locationBegin >= endIndex)
            {
                locationBegin = locationBegin - itemWidth - ItemSpacing.x;
                locationEnd = locationBegin + itemWidth;
            }

            // Scrolls so that this item's left edge minus spacing meets the view's left edge,
            // clamped to the maximum scroll of contentWidth - viewportWidth.
            if (locationBegin > beginIndex)
            {
                var loc = locationBegin - ItemSpacing.x;
                if (loc > contentWidth - viewportWidth)
                    loc = contentWidth - viewportWidth;
                ScrollRect.content.anchoredPosition = new Vector2(-loc, ScrollRect.content.anchoredPosition.y);
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.StartMenuBar_Themescene_Detail_Right]);
        }
        #endregion
        #endregion

        /// <summary>
        /// Repeated calls before the end of the frame share one pending task, so SetMasterial runs
        /// only once.
        /// </summary>
        public void AsyncSetMasterial()
        {
            if (_task == null)
                _task = Task.CreateTask(WaitForEndOfFrame(), true);
        }

        private IEnumerator WaitForEndOfFrame()
        {
            yield return new WaitForEndOfFrame();
            SetMasterial();
            // Clearing the task after the work is done lets a later AsyncSetMasterial schedule a
            // new refresh.
            _task = null;
        }

        private void SetMasterial()
        {
            // When several graphics qualify, the last Image or RawImage and the last Text with a
            // non-null material become the shared materials.
            var graphics = ItemPrefabRT.GetComponentsInChildren<MaskableGraphic>(true);
            for (int i = 0; i < graphics.Length; i++)
            {
                if(graphics[i].material == null)
                    continue;
                if (graphics[i] is Image || graphics[i] is RawImage)
                    _fadeoutImgMat = graphics[i].material;
                else if (graphics[i] is Text)
                    _fadeoutTextMat = graphics[i].material;
            }

            // Each material gets the viewport's current mask placement; SetFadeout then assigns
            // them to the items.
            RefreshMaterial(_fadeoutImgMat);
            RefreshMaterial(_fadeoutTextMat);

            SetFadeout();
        }

        private void RefreshMaterial(Material material)
        {
            if (material == null)
                return;

            var rt = ScrollRect.viewport;
            // The _SCREEN_SPACE_UI keyword is turned off on the material before the mask values
            // are written.
            material.DisableKeyword("_SCREEN_SPACE_UI");

            // The scale starts as the inverse world scale, and the centre as the negated viewport
            // world position.
            var maskScale = new Vector2(1f / rt.lossyScale.x, 1f / rt.lossyScale.y);
            var maskCenter = new Vector2(-rt.position.x, -rt.position.y);
            var rotation = rt.eulerAngles.z;

            if (null != rt)
            {
                Rect vtr = rt.rect;
                // The pivot term moves the centre from the pivot to the rect centre, and dividing
                // by the size normalizes it to a unit rect.
                maskCenter += (Vector2)(rt.right * (rt.pivot.x - 0.5f) * vtr.width * rt.lossyScale.x + rt.up * (rt.pivot.y - 0.5f) * vtr.height * rt.lossyScale.y);
                maskScale.x /= vtr.width;
                maskScale.y /= vtr.height;
            }

            var pos = maskCenter;
            // Rotating by the negative z angle and adding 0.5 gives a unit-space offset; for
            // example, an unrotated viewport with scale 1 and a centred pivot at the origin, 400
            // by 100, gives scale (1/400, 1/100) and offset (0.5, 0.5).
            var sin = Mathf.Sin(-rotation * Mathf.Deg2Rad);
            var cos = Mathf.Cos(-rotation * Mathf.Deg2Rad);
            maskCenter.x = (cos * pos.x - sin * pos.y) * maskScale.x + 0.5f;
            maskCenter.y = (sin * pos.x + cos * pos.y) * maskScale.y + 0.5f;

            material.SetTextureOffset("_AlphaTex", maskCenter);
            material.SetTextureScale("_AlphaTex", maskScale);
            material.SetFloat("_MaskRotation", rotation * Mathf.Deg2Rad);
        }

        // 复原材质
        private void RestoreMaterial(SceneThumbnailItem item)
        {
            var graphics = item.GetComponentsInChildren<MaskableGraphic>(true);
            for (var i = 0; i < graphics.Length; i++)
            {
                // The loop stops at the first graphic that already has a non-default material, so
                // no graphic after it is changed.
                if (graphics[i].material != graphics[i].defaultMaterial)
                    return;

                if (graphics[i] is Image || graphics[i] is RawImage)
                    graphics[i].material = _fadeoutImgMat;
                else if (graphics[i] is Text)
                    graphics[i].material = _fadeoutTextMat;
            }
        }

        private void SetFadeout()
        {
            //得到 content 在 viewport 中显示的起始和结束位置
            var beginIndex = ScrollRect.content.anchoredPosition.x;
            var endIndex = -beginIndex;
            var itemWidth = ItemPrefabRT.rect.width;
            var viewportWith = ScrollRect.viewport.rect.width;
            var contentWidth = ScrollRect.content.rect.width;
            var maskWidth = contentWidth - viewportWith;
            var count = DataList?.Count ?? 0;
            for (var i = 0; i < ShowingItems.Count; i++)
            {
                var item = ShowingItems[i];
                if (item == null)
                    continue;

                var itemIndex = item.GetData().Index;
                // The first item is skipped while the content lies within _fadeoutWidth of its
                // start, and the last item while the offset lies within _fadeoutWidth of the full
                // overflow width.
                if (itemIndex == 0 && beginIndex >= -_fadeoutWidth && beginIndex < ItemPrefabRT.rect.width)
                    continue;
                if (itemIndex == count - 1 && endIndex >= maskWidth - _fadeoutWidth && endIndex < Mathf.Abs(maskWidth) + itemWidth)
                    continue;

                // All other showing items pass through RestoreMaterial, which assigns the fadeout
                // materials only to graphics still using their default material.
                RestoreMaterial(item);
            }
        }
    }
}
