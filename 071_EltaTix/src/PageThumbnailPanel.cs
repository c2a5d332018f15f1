/*
 * Runs a horizontal strip of page thumbnails for the file that FileManager reports as current. The
 * up button slides the panel up by a fixed offset to open it, and the down button slides it back
 * to close it. Only thumbnails whose slots overlap the viewport exist as active items:
 * RefreshViewportItems works out the visible index range from the scroll position, sends
 * out-of-range items to a pool, and fills new slots from that pool or by cloning the hidden
 * prefab. While the component is enabled, file, page, snapshot, scene and state events keep the
 * page counter, content width, selected toggle and thumbnail textures in step. Left and right
 * buttons jump by about one view on a short press and scroll continuously in Update when held
 * longer than half a second.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

using DG.Tweening;
using Newtonsoft.Json.Linq;
using GalroRo;
using SylaTec;
using PriviZo.PPTPage;
using PriviZo.Snapshot;
using PriviZo.Statistic;

namespace EltaTix
{
    internal class PageThumbnailPanel : MonoBehaviour
    {
        /// <summary>
        /// Active items currently laid out in the content; RefreshViewportItems sorts them by Index
        /// so the j-th entry lines up with slot startIndex + j.
        /// </summary>
        List<PageThumbnailItem> _showingItems = new List<PageThumbnailItem>();
        /// <summary>
        /// Inactive items kept for reuse; GetItemFromPools takes them from the front.
        /// </summary>
        List<PageThumbnailItem> _poolItems = new List<PageThumbnailItem>();

        /// <summary>
        /// Hidden "Page" template under the content; its width is the slot width in all layout
        /// math, and GetItemFromPools clones it.
        /// </summary>
        private RectTransform _itemPrefabRT;

        private RectTransform _thumbnailPanelRT;

        /// <summary>
        /// Distance the whole panel moves when opened (added) or closed (subtracted), scaled by the
        /// screen ratio once when the type is initialised.
        /// </summary>
        private static Vector2 PositionOffset = new Vector2(0, 113) * ScreenResolutionHelper.ScaleRatio;

        private ScrollRect _scrollRect;

        private RectTransform _thumbnailMainRT;

        private RectTransform _indexRT;

        /// <summary>
        /// Recomputed in Awake as the width of viewportWillShowItemCount whole slots.
        /// </summary>
        private float _moveDistance = 641f;

        private Button _upButton;

        private Button _downButton;

        private Button _leftButton;

        private Button _rightButton;

        private RectTransform rectTransText;

        private Text _indexTxt;

        /// <summary>
        /// Open/close slide tween; OnOpenPanel and OnShrinkPanel ignore clicks while it is playing,
        /// and its completion callbacks set it back to null.
        /// </summary>
        private Tween _tween;
        /// <summary>
        /// Gap between thumbnails; one slot's pitch is item width plus this value, so slot i starts
        /// at (width + spacing) * i.
        /// </summary>
        private float _itemSpacing = 3 * ScreenResolutionHelper.ScaleRatio;

        private ToggleGroup toggleGroup;

        /// <summary>
        /// Number of slots the viewport can show, rounded up; the arrow buttons stay disabled while
        /// the page count is below it.
        /// </summary>
        private int viewportWillShowItemCount = 0;

        /// <summary>
        /// Page count of the current file, or 0 when no file is open; every range and size
        /// calculation uses this rather than the item lists.
        /// </summary>
        private int ItemCount
        {
            get
            {
                if (FileManager.Instance.CurrentFile != null)
                {
                    return FileManager.Instance.CurrentFile.PageCount;
                }

                return 0;
            }
        }

        /// <summary>
        /// Tolerance, in content units, for treating the strip as scrolled to one of its ends when
        /// deciding which end items drop the fade material.
        /// </summary>
        private float _fadeoutWidth = 2;

        /// <summary>
        /// Text material found on the prefab; RestoreMaterial puts it back on Text graphics, and
        /// RefreshMaterial aligns it to the viewport.
        /// </summary>
        private Material _fadeoutTextMat = null;

        /// <summary>
        /// Image/RawImage material found on the prefab, used the same way as the text material.
        /// </summary>
        private Material _fadeoutImgMat = null;

        /// <summary>
        /// Finds and wires every child control, hides the strip and the template, captures the fade
        /// materials, and derives the slot counts. The template must be located before the material
        /// scan and the width calculations that read its rect.
        /// </summary>
        private void Awake()
        {
            _thumbnailPanelRT = transform as RectTransform;

            _scrollRect = _thumbnailPanelRT.Find("ThumbnailMain").GetComponent<ScrollRect>();

            _scrollRect.onValueChanged.AddListener(OnScrollUpdate);

            toggleGroup = _scrollRect.transform.Find("Viewport/Content").GetComponent<ToggleGroup>();

            _thumbnailMainRT = _thumbnailPanelRT.Find("ThumbnailMain") as RectTransform;

            // The panel starts closed: only the Index bar is visible until the up button opens the
            // strip.
            _thumbnailMainRT.gameObject.SetActive(false);

            _indexRT = _thumbnailPanelRT.Find("Index") as RectTransform;

            _upButton = _thumbnailPanelRT.Find("Index/UpBtn").GetComponent<Button>();

            _upButton.onClick.AddListener(OnOpenPanel);

            _downButton = _thumbnailPanelRT.Find("Index/DownBtn").GetComponent<Button>();

            _downButton.onClick.AddListener(OnShrinkPanel);

            _leftButton = _thumbnailPanelRT.Find("ThumbnailMain/LeftBtn").GetComponent<Button>();

            _leftButton.AddEventTrigger(EventTriggerType.PointerDown, LeftBtnPointerDownEvent);

            _leftButton.AddEventTrigger(EventTriggerType.PointerUp, LeftBtnPointerUpEvent);

            _rightButton = _thumbnailPanelRT.Find("ThumbnailMain/RightBtn").GetComponent<Button>();

            _rightButton.AddEventTrigger(EventTriggerType.PointerDown, RightBtnPointerDownEvent);

            _rightButton.AddEventTrigger(EventTriggerType.PointerUp, RightBtnPointerUpEvent);

            rectTransText = _thumbnailPanelRT.Find("Index/Text") as RectTransform;

            _indexTxt = rectTransText.GetComponent<Text>();

            // Zero anchors and pivot make anchoredPosition measure from the bottom-left corner of
            // Index, which FixScreenCenter relies on to centre the text horizontally.
            rectTransText.anchorMin = Vector2.zero;

            rectTransText.anchorMax = Vector2.zero;

            rectTransText.pivot = Vector2.zero;

            _itemPrefabRT = _scrollRect.content.Find("Page") as RectTransform;

            // The template itself never shows as a thumbnail; clones start inactive and
            // GetItemFromPools activates them.
            _itemPrefabRT.gameObject.SetActive(false);

            // When several graphics carry a material, the last Image/RawImage and the last Text in
            // hierarchy order supply the two fade materials.
            var maskableGraphics = _itemPrefabRT.GetComponentsInChildren<MaskableGraphic>(true);
            for (int i = 0; i < maskableGraphics.Length; i++)
            {
                if (maskableGraphics[i].material == null)
                {
                    continue;
                }

                if (maskableGraphics[i] is Image || maskableGraphics[i] is RawImage)
                {
                    _fadeoutImgMat = maskableGraphics[i].material;
                }
                else if (maskableGraphics[i] is Text)
                {
                    _fadeoutTextMat = maskableGraphics[i].material;
                }
            }

            // Aligns the fade masks to the viewport's current placement; this is repeated when the
            // panel opens and after its slide finishes.
            RefreshMaterial(_fadeoutImgMat);

            RefreshMaterial(_fadeoutTextMat);

            RefreshContentSize();

            // Example: viewport 640 wide, items 100 wide, spacing 3 gives 640 / 103 = 6.21,
            // rounded up to 7 slots.
            viewportWillShowItemCount = Mathf.CeilToInt(_scrollRect.viewport.rect.width / (_itemPrefabRT.rect.width + _itemSpacing));

            _moveDistance = (_itemPrefabRT.rect.width + _itemSpacing) * viewportWillShowItemCount;
        }

        /// <summary>
        /// Centres the page counter once layout has run after Awake.
        /// </summary>
        void Start()
        {
            FixScreenCenter();
        }

        /// <summary>
        /// OnDisable pools every item. So when the panel is re-enabled while open (down button
        /// showing), the visible items are rebuilt and their snapshots requested again. Each
        /// subscription here is removed in OnDisable.
        /// </summary>
        private void OnEnable()
        {
            RefreshIndex();
            FileManager.Instance.OnSwitchPage += OnSwitchPage;
            FileManager.Instance.OnPageAdded += OnPageAdded;
            FileManager.Instance.OnFileSwitchCompeleted += Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnFileOpenCompeleted += OnFileOpenCompeleted;
            FileManager.Instance.OnFileCloseCompeleted += OnFileCloseCompeleted;
            SnapshotHelper.SnapshotPageRequest += SnapshotHelper_SnapshotPageRequest;
            SnapshotManager.Instance.OnSnapshotCompeleted += OnSnapshot;
            PPTSceneController.Instance.OnSceneLoadCompleted += OnPPTSceneLoadCompleted;
            PPTSceneController.Instance.OnPartSceneLoadCompleted += OnPPTPartSceneLoadCompleted;
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransitionChanged;
            if (_downButton != null && _downButton.gameObject.activeSelf)
            {
                RefreshViewportItems();
                RefreshThumbPanel();
            }
        }

        private void OnDisable()
        {
            FileManager.Instance.OnSwitchPage -= OnSwitchPage;
            FileManager.Instance.OnPageAdded -= OnPageAdded;
            FileManager.Instance.OnFileSwitchCompeleted -= Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnFileOpenCompeleted -= OnFileOpenCompeleted;
            FileManager.Instance.OnFileCloseCompeleted -= OnFileCloseCompeleted;
            SnapshotHelper.SnapshotPageRequest -= SnapshotHelper_SnapshotPageRequest;
            SnapshotManager.Instance.OnSnapshotCompeleted -= OnSnapshot;
            PPTSceneController.Instance.OnSceneLoadCompleted -= OnPPTSceneLoadCompleted;
            PPTSceneController.Instance.OnPartSceneLoadCompleted -= OnPPTPartSceneLoadCompleted;
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransitionChanged;

            // Completing the tween before killing it leaves the panel at the slide's target
            // position instead of partway.
            _tween?.Kill(true);

            // AddItemToPools removes the item from _showingItems, so this loop ends once the list
            // is empty.
            while (_showingItems.Count > 0)
            {
                AddItemToPools(_showingItems[0]);
            }
        }

        /// <summary>
        /// Unity calls this when this RectTransform's size changes, so the counter is recentred
        /// after resolution or layout changes.
        /// </summary>
        void OnRectTransformDimensionsChange()
        {
            FixScreenCenter();
        }

        /// <summary>
        /// Rebuilds Index's layout so both widths are current, then sets the text's x so it sits
        /// centred inside Index, keeping its y. The widths are truncated to int and divided as
        /// integers: Index 200 and text 51 gives (200 - 51) / 2 = 74.
        /// </summary>
        private void FixScreenCenter()
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(_indexRT);

            float width = ((int)_indexRT.rect.width - (int)rectTransText.rect.width) / 2;
            float height = (int)rectTransText.anchoredPosition.y;
            rectTransText.anchoredPosition = new Vector2(width, height);
        }

        /// <summary>
        /// Shows the strip, resets it to the left end, scrolls the current page into view, builds
        /// items and aligns the masks, then slides the panel up. The masks are realigned again when
        /// the slide ends, because RefreshMaterial reads the viewport's world position, which moves
        /// with the panel. Statistic events are sent each time; the recording event is sent only
        /// while recording.
        /// </summary>
        private void OnOpenPanel()
        {
            if (_tween != null && _tween.IsPlaying())
            {
                return;
            }

            _downButton.gameObject.SetActive(true);

            _upButton.gameObject.SetActive(false);

            _thumbnailMainRT.gameObject.SetActive(true);

            // Resetting to the left end first means ThumbnailShowInViewport measures the current
            // page against a known scroll position.
            _scrollRect.horizontalNormalizedPosition = 0;

            ThumbnailShowInViewport();

            RefreshViewportItems();

            RefreshMaterial(_fadeoutImgMat);

            RefreshMaterial(_fadeoutTextMat);

            _tween = _thumbnailPanelRT.DOAnchorPos(_thumbnailPanelRT.anchoredPosition + PositionOffset, 0.25f)
                .OnComplete(() =>
                {
                    _tween = null;
                    RefreshMaterial(_fadeoutImgMat);
                    RefreshMaterial(_fadeoutTextMat);
                });

            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Play_OpenPanel]);
            if (RecorderUtility.IsRecording())
            {
                StatisticEventImpl.Instance.SendStatisticEvent(StatisticEventType.VideoRecord_Recording_ThumbnailBar_Show);
            }
        }

        /// <summary>
        /// Swaps the buttons at once but deactivates the strip only when the downward slide
        /// completes, so it stays visible while moving.
        /// </summary>
        private void OnShrinkPanel()
        {
            if (_tween != null && _tween.IsPlaying())
            {
                return;
            }

            _downButton.gameObject.SetActive(false);

            _upButton.gameObject.SetActive(true);

            _tween = _thumbnailPanelRT.DOAnchorPos(_thumbnailPanelRT.anchoredPosition - PositionOffset, 0.25f)
                .OnComplete(() =>
                {
                    _thumbnailMainRT.gameObject.SetActive(false);
                    _tween = null;
                });

            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Play_ShrinkPanel]);
            if (RecorderUtility.IsRecording())
            {
                StatisticEventImpl.Instance.SendStatisticEvent(StatisticEventType.VideoRecord_Recording_ThumbnailBar_Hide);
            }
        }

        /// <summary>
        /// Selecting a thumbnail switches pages only when it differs from the current page. The
        /// tail-page flag and the play-over tip are cleared on every selection, including a
        /// reselect of the current page.
        /// </summary>
        private void OnToggleValueChange(PageThumbnailItem item)
        {
            if (item.Index != FileManager.Instance.CurrentFile.CurrentPageIndex)
            {
                PlayControl.Instance.SwitchPageImmediate(item.Index);
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Play_SwitchPage]);
                if (RecorderUtility.IsRecording())
                {
                    StatisticEventImpl.Instance.SendStatisticEvent(StatisticEventType.VideoRecord_Recording_ThumbnailBar_Select);
                }
            }

            PlayControl.Instance.IsTailPage = false;
            DlgPlayMode dlgPlayMode = UIManager.Instance.GetExistDlg<DlgPlayMode>();
            if (dlgPlayMode != null)
            {
                dlgPlayMode.SetPlayOverTipVisiable(false);
            }
        }

        /// <summary>
        /// A hidden up button means the panel is open, so only then are the items rebuilt. The
        /// counter and content width are refreshed in every case so they are correct when the panel
        /// opens later.
        /// </summary>
        private void Instance_OnFileSwitchCompeleted(object sender, FileSwitchEventArgs e)
        {
            if (!_upButton.gameObject.activeSelf)
            {
                RefreshViewportItems();
            }
            RefreshIndex();
            RefreshContentSize();
        }

        private void OnFileOpenCompeleted(object sender, FileOpenedEventArgs e)
        {
            if (!_upButton.gameObject.activeSelf)
            {
                RefreshViewportItems();
            }
            RefreshIndex();
            RefreshContentSize();
        }

        /// <summary>
        /// Closing the file pools every item; the next file-open or panel-open rebuilds the strip
        /// from the new page count.
        /// </summary>
        private void OnFileCloseCompeleted(object sender, FileCloseEventArgs e)
        {
            while (_showingItems.Count > 0)
            {
                AddItemToPools(_showingItems[0]);
            }                      
        }

        private void OnPageAdded(object sender, PageAddEventArgs e)
        {

            if (!_upButton.gameObject.activeSelf)
            {
                RefreshViewportItems();
            }
            RefreshIndex();
            RefreshContentSize();
            // A new page can make the count reach viewportWillShowItemCount, so the arrow states
            // are rechecked here.
            RefreshButtionInteractable();
        }

        /// <summary>
        /// Negative indices are ignored. Only items already laid out get their toggle updated;
        /// items bound later take their selection from CurrentPageIndex in RefreshViewportItems.
        /// </summary>
        private void OnSwitchPage(object sender, PageSwitchEventArgs e)
        {
            if (e.CurrentIndex < 0)
            {
                return;
            }
            RefreshIndex();
            if (_thumbnailMainRT.gameObject.activeSelf)
            {
                for (int i = 0; i < _showingItems.Count; i++)
                {
                    _showingItems[i].Toggle(_showingItems[i].Index == e.CurrentIndex);
                }
                ThumbnailShowInViewport();
            }
        }

        /// <summary>
        /// ScrollRect reports drags and content position changes here, so scrolling set from code
        /// also rebuilds the visible items and arrow states while the strip is shown.
        /// </summary>
        private void OnScrollUpdate(Vector2 position)
        {
            if (_thumbnailMainRT.gameObject.activeSelf)
            {
                RefreshViewportItems();
                RefreshButtionInteractable();
            }
        }

        /// <summary>
        /// Each arrow is enabled only when the strip is not already at that end (0.001 normalised
        /// tolerance) and there are at least as many pages as slots. With 7 slots and 5 pages, both
        /// stay disabled.
        /// </summary>
        private void RefreshButtionInteractable()
        {
            _leftButton.interactable = _scrollRect.horizontalNormalizedPosition > 0.001f && ItemCount >= viewportWillShowItemCount;

            _rightButton.interactable = _scrollRect.horizontalNormalizedPosition < 0.999f && ItemCount >= viewportWillShowItemCount;
        }



        /// <summary>
        /// Binds pooled or new items to exactly the slots overlapping the viewport. If pages were
        /// removed, it jumps to the right end and pools surplus items from the list tail. With no
        /// pages, it stops after pooling.
        /// </summary>
        private void RefreshViewportItems()
        {
            if (_showingItems.Count > ItemCount)
            {
                _scrollRect.horizontalNormalizedPosition = 1;
            }

            while (_showingItems.Count > ItemCount)
            {
                AddItemToPools(_showingItems[_showingItems.Count - 1]);
            }

            if (ItemCount == 0)
            {
                return;
            }

            // Trace: 10 pages of width 100 and spacing 3 give content 1027; with viewport 640 the
            // scrollable range is 387. At normalised 0.5 the view covers 193.5 to 833.5, which is
            // slots 1 to 8 at pitch 103.
            float viewportWidth = _scrollRect.viewport.rect.width;
            float contentTotalWidth = _scrollRect.content.rect.width;
            float contentLessenWidth = contentTotalWidth - viewportWidth;
            // When the content is narrower than the viewport, the scroll offset counts as 0, so
            // the range starts at slot 0.
            float viewportToContentStartDistance = _scrollRect.horizontalNormalizedPosition * (contentTotalWidth < viewportWidth ? 0 : contentLessenWidth);
            float viewportToContentEndDistance = viewportToContentStartDistance + _scrollRect.viewport.rect.width;

            float itemWidth = _itemPrefabRT.rect.width;

            int startIndex = Mathf.FloorToInt(viewportToContentStartDistance / (itemWidth + _itemSpacing));
            int endIndex = Mathf.FloorToInt(viewportToContentEndDistance / (itemWidth + _itemSpacing));

            // Both indices are clamped to 0 .. ItemCount - 1, so a wide viewport over few pages
            // never asks for a slot past the last page.
            if (startIndex < 0)
            {
                startIndex = 0;
            }
            else if (ItemCount > 0 && startIndex + 1 >= ItemCount)
            {
                startIndex = ItemCount - 1;
            }


            if (endIndex < 0)
            {
                endIndex = 0;
            }
            else if (ItemCount > 0 && endIndex + 1 >= ItemCount)
            {
                endIndex = ItemCount - 1;
            }


            // Walks backwards because AddItemToPools removes entries from the list being iterated.
            for (int i = _showingItems.Count - 1; i >= 0; i--)
            {
                if (_showingItems[i].Index < startIndex || _showingItems[i].Index > endIndex)
                {
                    AddItemToPools(_showingItems[i]);
                }
            }

            // After sorting, kept items that already hold the right index skip rebinding below,
            // keeping their toggle and texture.
            _showingItems.Sort((x, y) => x.Index.CompareTo(y.Index));

            // The content's x position: 0 at the left end and more negative the further the strip
            // is scrolled right.
            float contentStartPosY = _scrollRect.content.anchoredPosition.x;
            float thumbViewportToContentStartDistance = -contentStartPosY;

            for (int i = startIndex, j = 0; i <= endIndex; i++, j++)
            {
                PageThumbnailItem item = null;

                if (j < _showingItems.Count)
                {
                    item = _showingItems[j];
                }
                else
                {
                    // GetItemFromPools also appends the item to _showingItems, keeping the j-th
                    // entry matched to slot i.
                    item = GetItemFromPools();
                }

                // Rebinding places the item at its slot position, renames it after the index, and
                // sets its toggle state and click listener.
                if (item.Index != i)
                {
                    float itemPosY = (itemWidth + _itemSpacing) * i;

                    (item.transform as RectTransform).anchoredPosition = new Vector2(itemPosY, _itemPrefabRT.anchoredPosition.y);

                    item.name = i.ToString();
                    item.SetData(i);
                    // Clearing listeners before adding one keeps a reused item from calling
                    // OnToggleValueChange several times per click.
                    item.onCheckToggle.RemoveAllListeners();

                    if (FileManager.Instance.CurrentFile != null)
                    {
                        // While a DlgPageAniPlay dialog exists, newly bound thumbnails are shown
                        // unselected.
                        if (UIManager.Instance.GetExistDlg<DlgPageAniPlay>())
                        {
                            item.Toggle(false);
                        }
                        else
                        {
                            item.Toggle(i == FileManager.Instance.CurrentFile.CurrentPageIndex);
                        }
                    }
                    else
                    {
                        if (UIManager.Instance.GetExistDlg<DlgPageAniPlay>())
                        {
                            item.Toggle(false);
                        }
                        else
                        {
                            item.Toggle(true);
                        }
                    }

                    item.onCheckToggle.AddListener(OnToggleValueChange);
                }

                // The first thumbnail loses its fade material while the strip sits at (or slightly
                // past) its left end; the last one does the same at the right end. Setting
                // material to null makes each graphic fall back to its default material.
                if (i == 0 && contentStartPosY >= -_fadeoutWidth && contentStartPosY < itemWidth)
                {
                    var maskableGraphics = item.GetComponentsInChildren<MaskableGraphic>(true);
                    System.Array.ForEach(maskableGraphics, x => x.material = null);
                }
                else if (i + 1 == ItemCount && thumbViewportToContentStartDistance >= contentLessenWidth - _fadeoutWidth && thumbViewportToContentStartDistance < (Mathf.Abs(contentLessenWidth) + itemWidth))
                {
                    var maskableGraphics = item.GetComponentsInChildren<MaskableGraphic>(true);
                    System.Array.ForEach(maskableGraphics, x => x.material = null);

                }
                else
                {
                    // Every other visible item gets the fade materials back.
                    RestoreMaterial(item);
                }
            }
        }

        /// <summary>
        /// Puts the fade materials back on graphics that are on their default material. It returns
        /// at the first graphic whose material differs from its default, leaving any later graphics
        /// in that item unchanged.
        /// </summary>
        private void RestoreMaterial(PageThumbnailItem item)
        {
            var maskableGraphics = item.GetComponentsInChildren<MaskableGraphic>(true);

            for (int i = 0; i < maskableGraphics.Length; i++)
            {
                if (maskableGraphics[i].material != maskableGraphics[i].defaultMaterial)
                {
                    return;
                }

                if (maskableGraphics[i] is Image || maskableGraphics[i] is RawImage)
                {
                    maskableGraphics[i].material = _fadeoutImgMat;
                }
                else if (maskableGraphics[i] is Text)
                {
                    maskableGraphics[i].material = _fadeoutTextMat;
                }
            }
        }

        /// <summary>
        /// Null items are ignored. The item is hidden and pooled, and removed from _showingItems if
        /// it is there.
        /// </summary>
        private void AddItemToPools(PageThumbnailItem item)
        {
            if (item != null)
            {
                item.gameObject.SetActive(false);
                _poolItems.Add(item);
                if (_showingItems.Contains(item))
                {
                    _showingItems.Remove(item);
                }
            }
        }

        /// <summary>
        /// Reuses the front pooled item, restoring its fade materials, or clones the template under
        /// the content and adds a PageThumbnailItem to it. Either way the item is activated and
        /// appended to _showingItems, and the caller assigns its index.
        /// </summary>
        private PageThumbnailItem GetItemFromPools()
        {
            PageThumbnailItem item;
            if (_poolItems.Count == 0)
            {
                var itemGameObject = Instantiate(_itemPrefabRT);
                itemGameObject.SetParent(_scrollRect.content, false);

                item = itemGameObject.AddComponent<PageThumbnailItem>();
            }
            else
            {
                item = _poolItems[0];
                _poolItems.RemoveAt(0);

                RestoreMaterial(item);
            }

            item.gameObject.SetActive(true);
            _showingItems.Add(item);

            return item;

        }

        /// <summary>
        /// Scrolls just far enough that the current page's slot is fully inside the viewport,
        /// leaving one spacing gap at the edge it was pushed against. If the slot already fits,
        /// nothing moves.
        /// </summary>
        private void ThumbnailShowInViewport()
        {
            float viewportWidth = _scrollRect.viewport.rect.width;
            float itemWidth = _itemPrefabRT.rect.width;

            int nowPageIndex = 0;
            if (FileManager.Instance.CurrentFile != null)
            {
                nowPageIndex = FileManager.Instance.CurrentFile.CurrentPageIndex;
            }

            //当前页在 Content 中的起点距离
            float pageToContentStartDistance = (itemWidth + _itemSpacing) * nowPageIndex;

            //当前页在 Content 中的终点距离
            float pageToContentEndDistance = pageToContentStartDistance + itemWidth;

            //Content在Viewport中的起点距离
            float contentToViewportStartDistance = Math.Abs(_scrollRect.content.anchoredPosition.x);

            //Content在Viewport中的终点距离
            float contentToViewportEndDistance = contentToViewportStartDistance + viewportWidth;

            //当前页尚未在 Viewport 中显示，开始显示
            if (pageToContentStartDistance < contentToViewportStartDistance)
            {
                // 当前 Index 在上部超越显示区域
                float contentPosition = -(pageToContentStartDistance - _itemSpacing);

                // For page 0 the formula gives +3, which would open a gap before the first item,
                // so it is clamped to 0.
                if (contentPosition > 0)
                {
                    contentPosition = 0;
                }

                _scrollRect.content.anchoredPosition =
                    new Vector2(contentPosition, _scrollRect.content.anchoredPosition.y);
            }
            else if (pageToContentEndDistance > contentToViewportEndDistance)
            {
                // 当前 Index 在下部超越显示区域
                float contentPosition = -(pageToContentEndDistance + _itemSpacing - viewportWidth);

                if (contentPosition < -_scrollRect.content.rect.width)
                {
                    contentPosition = -_scrollRect.content.rect.width;
                }

                _scrollRect.content.anchoredPosition =
                    new Vector2(contentPosition, _scrollRect.content.anchoredPosition.y);
            }
        }

        /// <summary>
        /// Shows the 1-based current page over the page count, with the total greyed through rich
        /// text; with no file open it reads "0/0". The text is rebuilt before recentring so
        /// FixScreenCenter measures the new width.
        /// </summary>
        private void RefreshIndex()
        {
            int currentIndex = 0;
            if (FileManager.Instance.CurrentFile != null)
            {
                currentIndex = FileManager.Instance.CurrentFile.CurrentPageIndex + 1;
            }

            _indexTxt.text = string.Format("{0}<color=#a0a0a0>/{1}</color>", currentIndex, ItemCount);

            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransText);

            FixScreenCenter();
        }

        /// <summary>
        /// Maps the viewport's rectangle into _AlphaTex texture space on the given material: the
        /// scale is the inverse of the viewport's world size, and the offset is its rotated,
        /// negated centre plus 0.5. The viewport's z rotation is passed as _MaskRotation in
        /// radians.
        /// </summary>
        private void RefreshMaterial(Material material)
        {
            if (material == null)
            {
                return;
            }
            RectTransform viewport = _scrollRect.viewport;
            material.DisableKeyword("_SCREEN_SPACE_UI");

            var tsize = new Vector2(1f / viewport.lossyScale.x, 1f / viewport.lossyScale.y);
            var pos = new Vector2(-viewport.position.x, -viewport.position.y);

            var angle = viewport.eulerAngles.z;

            if (viewport != null)
            {
                Rect viewportRect = viewport.rect;
                pos += (Vector2)(viewport.right * (viewport.pivot.x - 0.5f) * viewportRect.width * viewport.lossyScale.x + viewport.up * (viewport.pivot.y - 0.5f) * viewportRect.height * viewport.lossyScale.y);
                tsize.x /= viewportRect.width;
                tsize.y /= viewportRect.height;
            }

            var backPos = pos;

            var zSin = Mathf.Sin(-angle * Mathf.Deg2Rad);
            var zCos = Mathf.Cos(-angle * Mathf.Deg2Rad);

            pos.x = (zCos * backPos.x - zSin * backPos.y) * tsize.x + 0.5f;
            pos.y = (zSin * backPos.x + zCos * backPos.y) * tsize.y + 0.5f;

            material.SetTextureOffset("_AlphaTex", pos);
            material.SetTextureScale("_AlphaTex", tsize);
            material.SetFloat("_MaskRotation", angle * Mathf.Deg2Rad);
        }

        private Vector3 RotateVector(Vector3 point, Vector3 angles)
        {
            return Quaternion.Euler(angles) * point;
        }

        /// <summary>
        /// Takes a snapshot only when the requested page of the current file is among the laid-out
        /// thumbnails. The event flags select an immediate snapshot, a delayed one when DelayTime
        /// is positive, or a normal one.
        /// </summary>
        private void SnapshotHelper_SnapshotPageRequest(object sender, SnapshotPageRequestEventArgs e)
        {
            int index = -1;
            if (FileManager.Instance.CurrentFile != null)
            {
                index = FileManager.Instance.GetPageIndex(FileManager.Instance.CurrentFile, e.Page);
            }

            if (index < 0)
            {
                return;
            }

            for (int i = 0; i < _showingItems.Count; i++)
            {
                if (_showingItems[i].Index == index)
                {
                    if (!e.IsImmediately)
                    {
                        if (e.DelayTime > 0)
                        {
                            SnapshotHandler.SnapshotPageDelay(e.Page, e.DelayTime, false);
                        }
                        else
                        {
                            SnapshotHandler.SnapshotPage(e.Page);
                        }
                    }
                    else
                    {
                        SnapshotHandler.SnapshotPageImmediately(e.Page, false);
                    }
                }
            }

        }

        /// <summary>
        /// Finds the page whose root is the snapshot target and gives the texture to the visible
        /// thumbnail with that page's index; pages not currently laid out get nothing.
        /// </summary>
        private void OnSnapshot(object sender, SnapshotEventArgs e)
        {
            if (e.Target != null)
            {
                PageInstance page = GetPageByObject(e.Target);

                if (page != null && FileManager.Instance.CurrentFile != null)
                {
                    int index = FileManager.Instance.CurrentFile.GetPageIndex(page);
                    for (int i = 0; i < _showingItems.Count; i++)
                    {
                        if (_showingItems[i].Index == index)
                        {
                            _showingItems[i].SetThumb(e.Texture);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear scan of the current file's pages comparing each page's Root with the object.
        /// Returns null for non-GameObjects, no open file, or no match.
        /// </summary>
        private PageInstance GetPageByObject(object obj)
        {
            GameObject go = obj as GameObject;
            if (go != null)
            {
                int pageCount = 0;

                if (FileManager.Instance.CurrentFile != null)
                {
                    pageCount = FileManager.Instance.CurrentFile.PageCount;
                }

                for (int i = 0; i < pageCount; i++)
                {
                    if (FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, i).Root == go)
                    {
                        return FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, i);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Once a scene part finishes loading, every visible thumbnail's page is snapshotted again.
        /// </summary>
        private void OnPPTPartSceneLoadCompleted(string id, string guid, bool isSuccess)
        {
            RefreshThumbPanel();
        }

        private void OnPPTSceneLoadCompleted(string id, bool isSuccess)
        {
            RefreshThumbPanel();
        }

        /// <summary>
        /// When the panel is open (down button visible), it collapses instantly: any running open
        /// slide is completed first, so subtracting the offset lands the panel exactly in its
        /// closed position.
        /// </summary>
        private void OnStateTransitionChanged(object sender, StateTransitionEventArgs e)
        {
            if (_downButton != null && _downButton.gameObject.activeSelf)
            {
                if (_tween != null && _tween.IsPlaying())
                {
                    _tween.Kill(true);
                    _tween = null;
                }

                _thumbnailPanelRT.anchoredPosition -= PositionOffset;
                _thumbnailMainRT.gameObject.SetActive(false);

                _downButton.gameObject.SetActive(false);

                _upButton.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Requests a fresh snapshot for the page behind each laid-out thumbnail; nothing happens
        /// without a current file.
        /// </summary>
        private void RefreshThumbPanel()
        {
            if (FileManager.Instance.CurrentFile != null && _showingItems != null)
            {
                for (int i = 0; i < _showingItems.Count; i++)
                {
                    PageInstance page = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, _showingItems[i].Index);
                    SnapshotHelper.SnapshotPage(page);
                }
            }
        }

        /// <summary>
        /// Example: 10 pages of width 100 with spacing 3 gives 10 * 100 + 9 * 3 = 1027; 0 pages
        /// gives width 0.
        /// </summary>
        private void RefreshContentSize()
        {
            var contentWidth = ItemCount * _itemPrefabRT.rect.width + Mathf.Max(ItemCount - 1, 0) * _itemSpacing;
            _scrollRect.content.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, contentWidth);
        }


        /// <summary>
        /// Press state for the left arrow; the time accumulates in Update while held and is reset
        /// on release.
        /// </summary>
        private bool _leftBtnDown;
        private float _leftBtnDownTime = 0;

        private bool _rightBtnDown;
        private float _rightBtnDownTime = 0;

        /// <summary>
        /// Seconds a press must last before it counts as a hold rather than a click.
        /// </summary>
        private const float LongDownTime = 0.5f;

        //处理长按翻页
        private void Update()
        {
            // After a hold passes LongDownTime, the content scrolls at one item width per second,
            // clamped so it never passes 0 on the left or the content-minus-viewport width on the
            // right. For example, 100-wide items at 60 fps move about 1.67 per frame.
            if (_leftBtnDown)
            {
                _leftBtnDownTime += Time.deltaTime;
                if (_leftBtnDownTime > LongDownTime)
                {
                    var contentPosition = Math.Abs(_scrollRect.content.anchoredPosition.x);//得到 content 的位置
                    if (contentPosition > 0)
                    {
                        var delta = _itemPrefabRT.rect.width * Time.deltaTime;
                        if (delta > contentPosition)
                        {
                            delta = contentPosition;
                        }
                        _scrollRect.content.anchoredPosition += new Vector2(delta, 0);//向左滚动
                    }
                }
            }


            if (_rightBtnDown)
            {
                _rightBtnDownTime += Time.deltaTime;
                if (_rightBtnDownTime > LongDownTime)
                {
                    var leftPosition = Math.Abs(_scrollRect.content.rect.width - _scrollRect.viewport.rect.width);
                    var rightPosition = Math.Abs(_scrollRect.content.anchoredPosition.x);
                    var position = leftPosition - rightPosition;
                    if (position > 0)
                    {
                        var delta = _itemPrefabRT.rect.width * Time.deltaTime;
                        if (delta > position)
                        {
                            delta = position;
                        }
                        _scrollRect.content.anchoredPosition -= new Vector2(delta, 0);//向右滚动
                    }
                }
            }
        }

        /// <summary>
        /// A press only arms the hold when the arrow is enabled, so releases on a disabled arrow do
        /// nothing.
        /// </summary>
        private void LeftBtnPointerDownEvent(BaseEventData data)
        {
            if (_leftButton.interactable)
            {
                _leftBtnDown = true;
            }
        }

        private void LeftBtnPointerUpEvent(BaseEventData data)
        {
            // A press held until the strip reached its start ends on a button that is no longer
            // interactable, so the release goes by the press, not by the button.
            if (_leftBtnDown)
            {
                _leftBtnDown = false;
                // A release within LongDownTime counts as a click; longer holds have already
                // scrolled in Update and trigger no click.
                if (_leftBtnDownTime <= LongDownTime)
                {
                    LeftBtnClickEvent();
                }

                _leftBtnDownTime = 0f;
            }
        }

        /// <summary>
        /// Pages the strip back by about one view. Starting from the lowest laid-out index, it
        /// finds the first slot whose right edge passes the viewport's left edge, then scrolls so
        /// that right edge plus spacing meets the viewport's right edge, clamped at 0. Example: at
        /// -800 with pitch 103, slot 7 ends at 821, so content moves to -(821 + 3 - 640) = -184.
        /// </summary>
        private void LeftBtnClickEvent()
        {
            int topIndex = _showingItems.Min(item => item.Index);
            float viewportWidth = _scrollRect.viewport.rect.width;//视口宽度
            float itemWidth = _itemPrefabRT.rect.width;//缩略图宽度

            //当前页在 Content 中的起点距离
            float itemToContentStartDistance = (itemWidth + _itemSpacing) * topIndex;

            //当前页在 Content 中的终点距离
            float itemToContentEndDistance = itemToContentStartDistance + itemWidth;

            //Content在Viewport中的起点距离
            float contentToViewportStartDistance = Math.Abs(_scrollRect.content.anchoredPosition.x);

            //Content在Viewport中的终点距离
            float contentToViewportEndDistance = contentToViewportStartDistance + viewportWidth;

            //当前页没全部显示，向前显示
            while (itemToContentEndDistance <= contentToViewportStartDistance)
            {
                itemToContentStartDistance += (itemWidth + _itemSpacing);
                itemToContentEndDistance = itemToContentStartDistance + itemWidth;
            }

            if (itemToContentEndDistance < contentToViewportEndDistance)
            {
                // 当前 Index 在下部显示不完全
                float contentPosition = itemToContentEndDistance + _itemSpacing - viewportWidth;

                if (contentPosition < 0)
                {
                    contentPosition = 0;
                }

                _scrollRect.content.anchoredPosition =
                    new Vector2(-contentPosition, _scrollRect.content.anchoredPosition.y);
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Play_SwitchPrevPage]);
        }

        private void RightBtnPointerDownEvent(BaseEventData data)
        {
            if (_rightButton.interactable)
            {
                _rightBtnDown = true;
            }
        }

        private void RightBtnPointerUpEvent(BaseEventData data)
        {
            if (_rightBtnDown)
            {
                _rightBtnDown = false;
                if (_rightBtnDownTime <= LongDownTime)
                {
                    RightBtnClickEvent();
                }

                _rightBtnDownTime = 0;
            }
        }

        /// <summary>
        /// Pages the strip forward by about one view. From the highest laid-out index, it steps
        /// back to the last slot that starts before the viewport's right edge, then scrolls so that
        /// start minus spacing sits at the left edge, clamped to content width minus viewport
        /// width. Example: at 0 with a 640 viewport, slot 6 starts at 618, so with 20 pages the
        /// content moves to -615.
        /// </summary>
        private void RightBtnClickEvent()
        {
            int bottomIndex = _showingItems.Max(item => item.Index);
            float viewportWidth = _scrollRect.viewport.rect.width;//视口宽度
            float contentWidth = _scrollRect.content.rect.width;//内容宽度
            float itemWidth = _itemPrefabRT.rect.width;//缩略图宽度

            //当前页在 Content 中的起点距离
            float itemToContentStartDistance = (itemWidth + _itemSpacing) * bottomIndex;

            //当前页在 Content 中的终点距离
            float itemToContentEndDistance = itemToContentStartDistance + itemWidth;

            //Content在Viewport中的起点距离
            float contentToViewportStartDistance = Math.Abs(_scrollRect.content.anchoredPosition.x);

            //Content在Viewport中的终点距离
            float contentToViewportEndDistance = contentToViewportStartDistance + viewportWidth;

            //当前页没全部显示，向后显示
            while (itemToContentStartDistance >= contentToViewportEndDistance)
            {
                itemToContentStartDistance -= (itemWidth + _itemSpacing);
                itemToContentEndDistance = itemToContentStartDistance + itemWidth;
            }

            if (itemToContentStartDistance > contentToViewportStartDistance)
            {
                // 当前 Index 在上部显示不完全
                float contentPosition = itemToContentStartDistance - _itemSpacing;

                if (contentPosition > contentWidth - viewportWidth)
                {
                    contentPosition = contentWidth - viewportWidth;
                }

                _scrollRect.content.anchoredPosition =
                    new Vector2(-contentPosition, _scrollRect.content.anchoredPosition.y);
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Play_SwitchNextPage]);
        }
    }
}
