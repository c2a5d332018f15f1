/*
 * Runs a scrollable tree list on a ScrollRect. Nodes are UTreeData records, and the selection is
 * kept as IDs in multiselectItemIdList, covering plain, Ctrl-toggle, Shift-range and select-all.
 * The vertical scrollbar is tweened so a chosen row comes into view. InitItem wires each
 * UIDragItem row's pointer and drag events to this class. A drag lifts the selected rows into a
 * floating container and leaves transparent placeholders. Pointer moves pick a neighbour to drop
 * before or after, while Update scrolls near the list edges. Release restores the rows, and
 * ChangeItemOrder rewrites parent IDs and sibling lists.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// Awake caches this ScrollRect and InitTree takes its content as the parent for every row, so
    /// the component must sit on the same object.
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    public class UIListTreeCtrl : UTree
    {
        /// <summary>
        /// Assigning through these properties replaces the whole event object, so listeners added
        /// to the previous one no longer hear anything; adding listeners to the returned object
        /// keeps them.
        /// </summary>
        public BeginDrag onBeginDrag { get { return m_OnBeginDrag; } set { m_OnBeginDrag = value; } }

        public Dragging onDragging { get { return m_OnDragging; } set { m_OnDragging = value; } }

        public EndDrag onEndDrag { get { return m_OnEndDrag; } set { m_OnEndDrag = value; } }

        public SelectEvent onSelect { get { return m_OnSelect; } set { m_OnSelect = value; } }

        public DeselectEvent onDeselect { get { return m_OnDeselect; } set { m_OnDeselect = value; } }

        public SelectAllEvent onSelectAll { get { return m_OnSelectAll; } set { m_OnSelectAll = value; } }

        /// <summary>
        /// True only when the number of selected IDs equals ItemList.Count and is above zero, so
        /// with an empty list it stays false. Only the counts are compared, not which IDs are held.
        /// </summary>
        public bool IsSelectAll
        {
            get
            {
                return multiselectItemIdList.Count == ItemList.Count && multiselectItemIdList.Count > 0;
            }
        }

        /// <summary>
        /// Each event object exists from construction, so the null checks before Invoke only matter
        /// if a caller assigns null through a property.
        /// </summary>
        BeginDrag m_OnBeginDrag = new BeginDrag();
        Dragging m_OnDragging = new Dragging();
        EndDrag m_OnEndDrag = new EndDrag();
        SelectEvent m_OnSelect = new SelectEvent();
        SelectAllEvent m_OnSelectAll = new SelectAllEvent();
        DeselectEvent m_OnDeselect = new DeselectEvent();

        [Range(0, 1)]
        public float differentLevelRatio = 1 / 2f;
        /// <summary>
        /// Copied into the offset of every node AddItem creates.
        /// </summary>
        public float levelOffset = 10;
        public Color outlineBackgroundColor = new Color(0.2f, 0.3176f, 0.8863f);
        public Color outlineforegroundColor = Color.white;

        protected RectTransform outline;
        ScrollRect scrollRect;
        /// <summary>
        /// Handle of the scrollbar tween DoScrollToItem starts; it is set back to null when the
        /// tween completes or CompleteScrollAnimation kills it.
        /// </summary>
        Tweener scrollTweener;
        Scrollbar verticalScrollbar;
        /// <summary>
        /// Scrollbar value the last scroll computation aimed at, with -1 meaning nothing pending.
        /// CompleteScrollAnimation snaps the bar to it, OnEnable reapplies it and OnDisable clears
        /// it.
        /// </summary>
        float scrollTargetValue = -1;
        /// <summary>
        /// Raised by SelectAll and lowered at the start of every three-argument SelectItem call, so
        /// it shows whether the current selection came from select-all.
        /// </summary>
        protected bool isCtrlA=false;

        int uniqueId = 1;
        /// <summary>
        /// Each read returns the counter and then advances it, so IDs come out as 1, 2, 3 and so
        /// on. Once the counter has reached int.MaxValue it restarts at 1 rather than overflowing,
        /// so int.MaxValue itself is never handed out. ClearItems also puts it back to 1.
        /// </summary>
        protected int UniqueId
        {
            get
            {
                if (uniqueId == int.MaxValue)
                {
                    uniqueId = 1;
                }
                return uniqueId++;
            }
        }

        /// <summary>
        /// Checked in OnItemBeginDragHandler; a drag only starts while it is true.
        /// </summary>
        bool isCanDrag = true;
        /// <summary>
        /// Row the drop will be placed beside or under. It starts as the grabbed row and is moved
        /// by DoDragging and Update through SetReplaceItemByDragItem.
        /// </summary>
        UTreeItem willReplaceItem = null;
        /// <summary>
        /// Row under the pointer when the drag began. Its RectTransform is the template for the
        /// floating container and the first placeholder, and ChangeItemOrder falls back to it when
        /// no target is set.
        /// </summary>
        UIDragItem dragingItem = null;
        /// <summary>
        /// Screen-space centre and height of the current target row, written by
        /// CalcItemYScreenPosition. itemScreenHeight sets the width of the edge bands Update uses
        /// for auto-scrolling.
        /// </summary>
        protected float itemYScreenPosition = 0;
        protected float itemXScreenPosition = 0;
        protected float itemScreenHeight = 0;
        public bool isDragging = false;
        /// <summary>
        /// Data of the selected rows captured at drag start. It is passed to the drag events and to
        /// ChangeItemOrder, and cleared when the drag ends.
        /// </summary>
        protected List<UTreeData> listDragItemDatas;

        /// <summary>
        /// How the drop relates to willReplaceItem. DoDragging only sets SameLevelPrev or
        /// SameLevelAfter, and the value returns to None after each drag.
        /// </summary>
        protected DragItemStatus dragItemStatus = DragItemStatus.None;
        /// <summary>
        /// Time the floating rows have spent in an edge band without a drag event. Update adds
        /// Time.deltaTime and scrolls once it reaches 0.05 s, and every drag event sets it back to
        /// 0.
        /// </summary>
        float dragingTime = 0;//拖动时间
        /// <summary>
        /// Caps the stacking offset of the rows carried behind the grabbed one; the numbers are
        /// traced in DoStartDrag.
        /// </summary>
        protected int draggingOffsetCount = 4;
        /// <summary>
        /// Created at drag start as a sibling of itemParent. It carries the dragged rows, follows
        /// the pointer vertically, and is destroyed by DoEndDrag.
        /// </summary>
        GameObject dragingFlowContainer = null;
        /// <summary>
        /// Placeholder that currently marks the drop slot inside itemParent; DoDragging swaps in a
        /// new one whenever the slot changes.
        /// </summary>
        RectTransform rectTransDraggingItemPlaceHolder = null;
        /// <summary>
        /// Maps every lifted row to the sibling index it had before being lifted, so DoEndDrag can
        /// put it back. Its keys also serve as the set of rows that DoDragging and Update skip.
        /// </summary>
        Dictionary<UIDragItem, int> dicDraggingItemRecord = new Dictionary<UIDragItem, int>();
        /// <summary>
        /// Active rows under itemParent, captured at drag start in sibling order with the dragged
        /// rows included.
        /// </summary>
        List<UIDragItem> pageItemList = new List<UIDragItem>();//页面item列表

        /// <summary>
        /// Position of the target within DoDragging's working list at the last placeholder change.
        /// A new placeholder is built only when the newly computed position differs from this one.
        /// </summary>
        int willplaceItemLastIndex = -1;

        /// <summary>
        /// Caches the ScrollRect and its vertical scrollbar after the base setup. OnEnable,
        /// DoScrollToItem and CompleteScrollAnimation write to the cached scrollbar.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            scrollRect = GetComponent<ScrollRect>();
            verticalScrollbar = scrollRect.verticalScrollbar;

            if (Application.isEditor)
            {
                isCanDrag = true;
            }
           
        }

        /// <summary>
        /// Completing the tween first kills it, so it stops writing to the scrollbar once this
        /// object is gone.
        /// </summary>
        protected override void OnDestroy()
        {
            CompleteScrollAnimation();

            base.OnDestroy();
        }

        /// <summary>
        /// A target can still be set here only when a scroll was computed while the object was
        /// inactive, since OnDisable clears it. The value is written at once and again two frames
        /// later through ResetScrollBar, so a change to the bar in the frames right after enabling
        /// is undone. The field is cleared in any case.
        /// </summary>
        protected virtual void OnEnable()
        {
            base.OnEnable();
            if (verticalScrollbar != null)
            {
                if (scrollTargetValue != -1)
                {
                    StartCoroutine(ResetScrollBar(scrollTargetValue));
                    verticalScrollbar.value = scrollTargetValue;
                }
            }
            scrollTargetValue = -1;
        }
        /// <summary>
        /// The parameter shadows the field, so the value captured at the call is written even
        /// though OnEnable sets the field to -1 right after starting this coroutine.
        /// </summary>
        IEnumerator ResetScrollBar(float scrollTargetValue)
        {
            yield return null;
            yield return null;
            verticalScrollbar.value = scrollTargetValue;
        }

        /// <summary>
        /// Snaps any running tween to its end and then forgets the target, so the next OnEnable has
        /// nothing to reapply.
        /// </summary>
        protected virtual void OnDisable()
        {
            base.OnDisable();
            CompleteScrollAnimation();
            scrollTargetValue = -1;
        }



        /// <summary>
        /// Builds the record with a fresh ID from UniqueId. Its parent ID is "0" for a root or the
        /// parent's ID otherwise, and it is expanded and carries the payload and the template type
        /// T. The record is passed to AddItemData and then ChangeData, and the method returns
        /// whatever treeItem the record holds afterwards. A running scroll tween is completed
        /// first, so it is not left mid-way.
        /// </summary>
        public UTreeItem AddItem<T>(UTreeItem parent, object data = null) where T : MonoBehaviour
        {
            CompleteScrollAnimation();
            UTreeData td = new UTreeData();
            td.offset = levelOffset;
            td.id = UniqueId.ToString();
            if (parent == null)
            {
                td.parentID = "0";
            }
            else
            {
                td.parentID = parent.treeData.id;
            }
            td.Expand = true;
            td.data = data;
            td.templageType = typeof(T);

            AddItemData(td);
            ChangeData();
            return td.treeItem;

        }

        /// <summary>
        /// Indexes TreeRootList only, so child nodes cannot be reached this way; an index outside
        /// 0..Count-1 gives null.
        /// </summary>
        public UTreeData GetTreeData(int index)
        {
            if (index >= 0 && index < TreeRootList.Count)
            {
                return TreeRootList[index];
            }
            return null;
        }

        /// <summary>
        /// Searches the root list linearly by reference, since == on object compares references.
        /// Child nodes are never matched, and a null payload gives null.
        /// </summary>
        public UTreeData GetTreeData(object data)
        {
            UTreeData result = null;
            if (data != null)
            {
                for (int i = 0; i < TreeRootList.Count; i++)
                {
                    if (TreeRootList[i] != null && TreeRootList[i].data == data)
                    {
                        result = TreeRootList[i];
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Walks the root list backwards from the entry before the index GetTreeItemIndex returns
        /// for data. It gives the nearest root whose payload has exactly the same runtime type, so
        /// subclasses of that type do not match. When that index is 0 or below, null comes back.
        /// </summary>
        public UTreeData GetPreTreeData(object data)
        {
            UTreeData result = null;
            if (data != null)
            {
                int index = GetTreeItemIndex(data);
                for (int i = index - 1; i >= 0; i--)
                {
                    if (TreeRootList[i] != null && TreeRootList[i].data.GetType() == data.GetType())
                    {
                        result = TreeRootList[i];
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Mirror of GetPreTreeData: it scans forward from the entry after that index and returns
        /// the first root whose payload has the same runtime type, or null when none follows.
        /// </summary>
        public UTreeData GetNextTreeData(object data)
        {
            UTreeData result = null;
            if (data != null)
            {
                int index = GetTreeItemIndex(data);
                for (int i = index + 1; i < TreeRootList.Count; i++)
                {
                    if (TreeRootList[i] != null && TreeRootList[i].data.GetType() == data.GetType())
                    {
                        result = TreeRootList[i];
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Numbers nodes depth-first from 0 and returns those numbered from the smaller to the
        /// larger index, inclusive; bounds given in reverse are swapped. A node inside the range is
        /// taken whole, so its children are neither visited nor numbered. Children are visited
        /// regardless of Expand. Example with roots A (children a1, a2) and B: range 1..2 gives a1
        /// and a2, because A is 0 and outside the range, so its children become 1 and 2.
        /// </summary>
        public List<UTreeData> GetRangeTreeItem(int startIndex, int endIndex)
        {
            if (startIndex > endIndex)
            {
                int temp = startIndex;
                startIndex = endIndex;
                endIndex = temp;
            }
            int currentIndex = 0;
            List<UTreeData> treeDataList = new List<UTreeData>();
            // The outer loop stops as soon as the counter passes endIndex, so later roots are not
            // walked.
            for (int i = 0; i < TreeRootList.Count; i++)
            {
                GetRangeTreeData(startIndex, endIndex, ref currentIndex, TreeRootList[i], treeDataList);
                if (currentIndex > endIndex)
                {
                    break;
                }
            }
            return treeDataList;
        }
        /// <summary>
        /// Recursive step of GetRangeTreeItem, sharing one counter by ref. Example: with roots A
        /// (children a1, a2) and B, range 0..1 yields A and B, not A and a1. A sits inside the
        /// range, so its children are skipped. As a result, any range starting at 0 collects root
        /// nodes only.
        /// </summary>
        void GetRangeTreeData(int startIndex, int endIndex, ref int currentIndex, UTreeData noodTreeData, List<UTreeData> treeDataList)
        {
            if (noodTreeData != null)
            {
                if (currentIndex >= startIndex && currentIndex <= endIndex)
                {
                    currentIndex++;
                    treeDataList.Add(noodTreeData);
                }
                else
                {
                    currentIndex++;
                    for (int i = 0; i < noodTreeData.childTreeDatas.Count; i++)
                    {
                        GetRangeTreeData(startIndex, endIndex, ref currentIndex, noodTreeData.childTreeDatas[i], treeDataList);
                        // Stops walking siblings once the counter is past endIndex; the callers
                        // check the same condition to unwind.
                        if (currentIndex > endIndex)
                        {
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 删除节点
        /// </summary>
        /// <param name="uItem"></param>
        public void RemoveItem(UIDragItem uItem)
        {
            // A null row is ignored.
            if (uItem != null)
            {
                RemoveItem(uItem.treeData);
            }
        }

        /// <summary>
        /// 删除节点
        /// </summary>
        /// <param name="uTreeData"></param>
        public void RemoveItem(UTreeData uTreeData)
        {
            // Detaches the record from its parent's child list before RemoveItemObj runs on it; a
            // null record is ignored.
            if (uTreeData != null)
            {
                RemoveFromParentChilds(uTreeData);
                RemoveItemObj(uTreeData);
            }
        }
        /// <summary>
        /// 删除节点
        /// </summary>
        /// <param name="itemId"></param>
        public void RemoveItem(string itemId)
        {
            // Looks the record up by ID; when GetItemData yields null, nothing happens.
            RemoveItem(GetItemData(itemId));
        }

        /// <summary>
        /// Restarting the counter lets new nodes reuse IDs from 1 after the tree is emptied.
        /// </summary>
        public override void ClearItems()
        {
            base.ClearItems();
            uniqueId = 1;
        }

        /// <summary>
        /// 打开树节点
        /// </summary>
        /// <param name="uTreeData"></param>
        public virtual void ExpandTreeItem(UTreeData uTreeData)
        {

            // Toggles only when the node is collapsed, so an expanded node or null changes
            // nothing.
            if (uTreeData != null)
            {
                if (!uTreeData.Expand)
                {
                    ToggleExpandTreeItem(uTreeData.id);
                }
            }
        }
        /// <summary>
        /// 打开树节点
        /// </summary>
        /// <param name="itemId"></param>
        public virtual void ExpandTreeItem(string itemId)
        {
            // Looks the node up by ID and defers to the overload above.
            UTreeData uTreeData = GetItemData(itemId);
            ExpandTreeItem(uTreeData);
        }
        /// <summary>
        /// 关闭树节点
        /// </summary>
        /// <param name="uTreeData"></param>
        public virtual void ShrinkTreeItem(UTreeData uTreeData)
        {
            // Toggles only when the node is expanded, so a collapsed node or null is left alone.
            if (uTreeData != null)
            {
                if (uTreeData.Expand)
                {
                    ToggleExpandTreeItem(uTreeData.id);
                }
            }
        }
        /// <summary>
        /// 关闭树节点
        /// </summary>
        /// <param name="itemId"></param>
        public virtual void ShrinkTreeItem(string itemId)
        {
            UTreeData uTreeData = GetItemData(itemId);
            ShrinkTreeItem(uTreeData);
        }

        /// <summary>
        /// 滚动列表到当前item可视区域
        /// </summary>
        /// <param name="rectTrans"></param>
        public virtual void ScrollToItem(RectTransform rectTrans)
        {
            // While the object is active, the scroll runs one frame later through a coroutine,
            // giving layout a frame to place the row first. An inactive object cannot run
            // coroutines, so the scroll is computed at once, and any target it sets stays in
            // scrollTargetValue for OnEnable.
            if (rectTrans != null)
            {
                if (gameObject != null && gameObject.activeInHierarchy)
                {
                    StartCoroutine(DelayDoScrollToItem(rectTrans));
                }
                else
                {
                    CompleteScrollAnimation();
                    DoScrollToItem( rectTrans);
                }
            }
        }
        /// <summary>
        /// Waits one frame, snaps any earlier tween to its target, then works out the new scroll.
        /// </summary>
        IEnumerator DelayDoScrollToItem(RectTransform rectTrans)
        {
            yield return null;
            CompleteScrollAnimation();
            DoScrollToItem( rectTrans);
        }
        /// <summary>
        /// Moves the vertical scrollbar so the row becomes visible, tweening for 0.05 s on unscaled
        /// time. Only vertical ScrollRects with a scrollbar are handled, and rows that
        /// IsItemInContent reports as visible are left alone. The first and last row jump to the
        /// matching end of the bar. Any other row is scrolled by the distance its edge sticks out
        /// of the viewport.
        /// </summary>
        void DoScrollToItem( RectTransform rectTrans)
        {

            if (scrollRect != null && scrollRect.viewport != null && scrollRect.content != null && rectTrans != null)
            {
                // A row's data index is its sibling index minus one, so a row at sibling 1 is
                // index 0. The child at sibling 0 under content never counts as a row and returns
                // here. The index is compared with ItemList.Count below.
                int index = rectTrans.GetSiblingIndex() - 1;
                if (index < 0)
                {
                    return;
                }
                if (ItemList.Count > 0)
                {
                    if (scrollRect.vertical && scrollRect.verticalScrollbar != null)
                    {
                        if (!IsItemInContent(rectTrans))
                        {
                            bool playAnim = false;
                            // First row: the top of the list is value 1 on a BottomToTop bar and 0
                            // on a TopToBottom bar.
                            if (index == 0)//首个
                            {
                                playAnim = true;
                                if (scrollRect.verticalScrollbar.direction == Scrollbar.Direction.BottomToTop)
                                {
                                    scrollTargetValue = 1;
                                }
                                else if (scrollRect.verticalScrollbar.direction == Scrollbar.Direction.TopToBottom)
                                {
                                    scrollTargetValue = 0;
                                }
                            }
                            else if (index == ItemList.Count - 1)//最尾，最后一个
                            {
                                // Last row: the opposite end is used, 0 for BottomToTop and 1 for
                                // TopToBottom.
                                playAnim = true;
                                if (scrollRect.verticalScrollbar.direction == Scrollbar.Direction.BottomToTop)
                                {
                                    scrollTargetValue = 0;
                                }
                                else if (scrollRect.verticalScrollbar.direction == Scrollbar.Direction.TopToBottom)
                                {
                                    scrollTargetValue = 1;
                                }
                            }
                            else
                            {
                                // padding and spacing are fields inherited from the base. A
                                // VerticalLayoutGroup on content overwrites them; otherwise their
                                // current values are used. Only padding feeds the height below.
                                VerticalLayoutGroup vl = scrollRect.content.GetComponent<VerticalLayoutGroup>();
                                if (vl != null)
                                {
                                    spacing = vl.spacing;
                                    padding = vl.padding;
                                }

                                // Content height without top and bottom padding. Minus the
                                // viewport height, it is the distance the bar's full 0..1 range
                                // covers.
                                float contentHeight = scrollRect.content.rect.height - padding.top - padding.bottom;

                                Vector3[] itemCorners = new Vector3[4] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
                                // GetWorldCorners fills bottom-left, top-left, top-right and
                                // bottom-right in that order. Below, index 0 therefore stands for
                                // the bottom edge and index 1 for the top edge.
                                rectTrans.GetWorldCorners(itemCorners);
                                Vector3[] viewPortCorners = new Vector3[4] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
                                scrollRect.viewport.GetWorldCorners(viewPortCorners);


                                if (itemCorners != null && itemCorners.Length > 0 && viewPortCorners != null && viewPortCorners.Length > 0)
                                {

                                    Vector2[] itemPositions = new Vector2[]
                                    {
                                        Vector2.zero,
                                        Vector2.zero,
                                        Vector2.zero,
                                        Vector2.zero
                                    };
                                    if (itemCorners != null && itemCorners.Length > 0)
                                    {
                                        for (int i = 0; i < itemCorners.Length; i++)
                                        {
                                            // Both row and viewport corners go through the same
                                            // camera field, so they are compared in one screen
                                            // space.
                                            Vector2 pos = RectTransformUtility.WorldToScreenPoint(camera, itemCorners[i]);
                                            itemPositions[i] = pos;
                                        }
                                    }
                                    Vector2[] viewPortPositions = new Vector2[]
                                    {
                                        Vector2.zero,
                                        Vector2.zero,
                                        Vector2.zero,
                                        Vector2.zero
                                    };

                                    if (viewPortCorners != null && viewPortCorners.Length > 0)
                                    {
                                        for (int i = 0; i < viewPortCorners.Length; i++)
                                        {
                                            Vector2 pos = RectTransformUtility.WorldToScreenPoint(camera, viewPortCorners[i]);
                                            viewPortPositions[i] = pos;
                                        }
                                    }

                                    // The row's bottom lies under the viewport's bottom, so the
                                    // value goes down by the overhang divided by the scrollable
                                    // height. Example: an overhang of 30 with content 1000 and
                                    // viewport 400 gives a ratio of 0.05, so a value of 0.6
                                    // becomes 0.55.
                                    if (itemPositions[0].y < viewPortPositions[0].y)//Content超出底部
                                    {

                                        float offset = viewPortPositions[0].y - itemPositions[0].y;
                                        float ratio = offset / (contentHeight - scrollRect.viewport.rect.height);
                                        scrollTargetValue = verticalScrollbar.value - ratio;
                                        playAnim = true;
                                    }
                                    else if (itemPositions[1].y > viewPortPositions[1].y)//Content超出顶部
                                    {
                                        // The row's top lies above the viewport's top, so the
                                        // value goes up by the overhang ratio instead; for
                                        // example, 0.6 plus 0.05 gives 0.65.
                                        float offset = itemPositions[1].y - viewPortPositions[1].y;
                                        float ratio = offset / (contentHeight - scrollRect.viewport.rect.height);
                                        scrollTargetValue = verticalScrollbar.value + ratio;
                                        playAnim = true;
                                    }
                                }
                            }

                            if (playAnim)
                            {
                                // Keeps the target within the bar's 0..1 range; for example, 1.03
                                // becomes 1 and -0.2 becomes 0.
                                if (scrollTargetValue > 1)
                                {
                                    scrollTargetValue = 1;
                                }
                                else if (scrollTargetValue < 0)
                                {
                                    scrollTargetValue = 0;
                                }
                                float time = 0.05f;
                                // Uses the InOutQuart ease over 0.05 s. SetUpdate(true) runs the
                                // tween on unscaled time, so it still plays while Time.timeScale
                                // is 0. OnComplete clears the handle, so CompleteScrollAnimation
                                // later finds nothing running.
                                scrollTweener = DOTween.To(() => verticalScrollbar.value, (x) =>
                                {
                                    verticalScrollbar.value = x;
                                }, scrollTargetValue, time).SetEase(Ease.InOutQuart).SetUpdate(true).OnComplete(() =>
                                {
                                    scrollTweener = null;
                                });
                            }

                        }
                    }
                }
            }
        }
        /// <summary>
        /// Acts only while a tween is playing. The tween is killed with completion, and the bar is
        /// then set straight to scrollTargetValue, so it ends exactly where the animation was
        /// heading. It is called before each new scroll, on add, on disable and on destroy.
        /// </summary>
        void CompleteScrollAnimation()
        {
            if (scrollTweener != null && scrollTweener.IsPlaying())
            {
                scrollTweener.Pause();
                scrollTweener.Kill(true);
                scrollTweener = null;
                if (verticalScrollbar != null)
                {
                    verticalScrollbar.value = scrollTargetValue;
                }
            }
        }

        /// <summary>
        /// 选中树的节点
        /// </summary>
        /// <param name="data"></param>
        public void SelectItem(object data)
        {
            // Looks the payload up among root nodes only; unknown or null payloads are ignored.
            if (data != null)
            {
                UTreeData userTreeData = GetTreeData(data);
                if (userTreeData != null)
                {
                    SelectItem(userTreeData);
                }
            }
        }

        /// <summary>
        /// 选中树的节点
        /// </summary>
        /// <param name="index"></param>
        public void SelectItem(int index)
        {
            // Indexes the root list; out-of-range indexes are ignored.
            UTreeData userTreeData = GetTreeData(index);
            if (userTreeData != null)
            {
                SelectItem(userTreeData);
            }
        }

        /// <summary>
        /// 选中树的节点
        /// </summary>
        /// <param name="treedata"></param>
        public void SelectItem(UTreeData treedata)
        {
            // A node not yet selected goes through the plain-click path, which clears other
            // selections, fires onSelect and scrolls to it. A node already selected only has
            // Select called on its row, and the selection list, events and scroll position stay as
            // they are.
            var dragItemList = GetSelectItemData();
            if (!dragItemList.Contains(treedata))
            {
                SelectItem(treedata, false, false);
            }
            else
            {
                UIDragItem item = GetTreeItem(treedata.id) as UIDragItem;
                item.Select();
            }
        }
        /// <summary>
        /// Unwraps the row to its record; a null row is ignored.
        /// </summary>
        public void SelectItem(UTreeItem uTreeItem, bool ctrl, bool shift)
        {
            if (uTreeItem != null)
            {
                SelectItem(uTreeItem.treeData, ctrl, shift);
            }
        }

        /// <summary>
        /// 选中树的节点
        /// </summary>
        /// <param name="uTreeData"></param>
        /// <param name="ctrl">ctrl按钮是否点下</param>
        /// <param name="shift">shift按钮是否点下</param>
        public virtual void SelectItem(UTreeData uTreeData, bool ctrl, bool shift)
        {
            // Any explicit selection ends a select-all state.
            isCtrlA = false;
            if (uTreeData != null)
            {
                // Ctrl and Shift count only when EnableMultiselect is on; otherwise a modified
                // click is handled as a plain click.
                bool isMultipleSelect = EnableMultiselect && (ctrl || shift);
                UIDragItem currentItem = GetTreeItem(uTreeData.id) as UIDragItem;

                // Nothing happens when the ID has no UIDragItem row.
                if (currentItem != null)
                {
                    if (isMultipleSelect)
                    {
                        if (ctrl)
                        {
                            // Ctrl on a selected row removes it, fires onDeselect, then calls
                            // Select on the first row still selected, if any. Ctrl on an
                            // unselected row adds it and fires onSelect, and the other selections
                            // stay.
                            if (multiselectItemIdList.Contains(uTreeData.id))
                            {
                                DeselectItem(uTreeData);
                                if (onDeselect != null)
                                {
                                    onDeselect.Invoke(currentItem);
                                }
                                List<UTreeItem> selectItems = GetSelectItems();
                                if (selectItems.Count > 0)
                                {
                                    selectItems[0].Select();
                                }
                            }
                            else
                            {
                                AddSelectId(uTreeData.id);
                                currentItem.Select();
                                if (onSelect != null)
                                {
                                    onSelect.Invoke(currentItem);
                                }
                            }
                        }
                        else if (shift)
                        {
                            // Shift selects a range, using the first selected ID as the anchor.
                            // The whole selection is dropped first. GetRangeTreeItem then collects
                            // the nodes between the anchor's and the clicked row's indexes, as
                            // GetTreeItemIndex reports them.
                            string lastSelectTreeItemId = FirstSelectTreeItemId;
                            DeselectMultiSelectItem();

                            int preindex = GetTreeItemIndex(lastSelectTreeItemId);

                            int currentIndex = GetTreeItemIndex(uTreeData.id);

                            List<UTreeData> multiselectItems = GetRangeTreeItem(preindex, currentIndex);

                            // Both branches loop from the anchor's end of the range to the clicked
                            // end. The anchor's ID is therefore added first and the clicked row
                            // last, and onSelect fires once with the row selected last.
                            if (preindex < currentIndex)
                            {
                                UIDragItem t = null;
                                for (int i = 0; i < multiselectItems.Count; i++)
                                {
                                    t = multiselectItems[i].treeItem as UIDragItem;
                                    t.Select();
                                    AddSelectId(t.treeData.id);
                                }
                                if (onSelect != null)
                                {
                                    onSelect.Invoke(t);
                                }
                            }
                            else
                            {
                                UIDragItem t = null;
                                for (int i = multiselectItems.Count - 1; i >= 0; i--)
                                {
                                    t = multiselectItems[i].treeItem as UIDragItem;
                                    t.Select();
                                    AddSelectId(t.treeData.id);
                                }
                                if (onSelect != null)
                                {
                                    onSelect.Invoke(t);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Plain click: every other selected row is deselected and reported through
                        // onDeselect one at a time. The clicked row gets no onDeselect even if it
                        // was selected.
                        List<UTreeItem> selectItems = GetSelectItems();
                        if (selectItems != null && selectItems.Count > 0)
                        {
                            for (int i = 0; i < selectItems.Count; i++)
                            {
                                if (selectItems[i] != null && selectItems[i] != currentItem)
                                {
                                    DeselectItem(selectItems[i].treeData);
                                    if (onDeselect != null)
                                    {
                                        onDeselect.Invoke(selectItems[i] as UIDragItem);
                                    }
                                }
                            }
                        }
                        // Clears whatever IDs remain, including the clicked row's, so that row is
                        // added back below as the only selection.
                        DeselectMultiSelectItem();

                        if (currentItem != null)
                        {
                            currentItem.Select();
                            AddSelectId(uTreeData.id);
                            if (onSelect != null)
                            {
                                onSelect.Invoke(currentItem);
                            }
                        }

                    }

                    // Runs for every branch that found a row, so the clicked row is scrolled into
                    // view.
                    ScrollToItem(currentItem.transform as RectTransform);
                }
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        public virtual void SelectAll()
        {
            // Skipped when IsSelectAll already holds. The previous first-selected row stays at the
            // head of multiselectItemIdList. Every other collected node is added in depth-first
            // order, and that row's ID is inserted at position 0 afterwards. Because a
            // GetRangeTreeItem range starting at 0 yields root nodes only, the rows collected here
            // are root rows.
            if (!IsSelectAll)
            {
                isCtrlA = true;
                // Snapshot of the IDs before the change, used below to tell whether the selection
                // really changed.
                List<string> original = new List<string>();
                original.AddRange(multiselectItemIdList);
                UTreeItem firstSelectItem = GetFirstSelectItem();
                DeselectMultiSelectItem();
                List<UTreeData> multiselectItems = GetRangeTreeItem(0, ItemList.Count - 1);

                for (int i = 0; i < multiselectItems.Count; i++)
                {
                    UIDragItem t = (multiselectItems[i].treeItem as UIDragItem);
                    if (t != firstSelectItem)
                    {
                        AddSelectId(t.treeData.id);
                        t.Select();
                    }
                }
                if (firstSelectItem != null)
                {
                    multiselectItemIdList.Insert(0, firstSelectItem.treeData.id);
                    firstSelectItem.Select();
                }
                // OnSelectItemChanged fires only when the IDs differ from the snapshot in count or
                // membership; a change of order alone fires nothing.
                if (original.Count != multiselectItemIdList.Count || !original.TrueForAll(t=>multiselectItemIdList.Contains(t)))
                {
                    List<UTreeItem> currentSelectItems = GetTreeItems(multiselectItemIdList);
                    if (OnSelectItemChanged != null)
                    {
                        OnSelectItemChanged.Invoke(currentSelectItems);
                    }
                }

                // onSelectAll fires whenever at least one node was collected, and the view then
                // scrolls to the last of them.
                if (multiselectItems.Count > 0)
                {
                    if (m_OnSelectAll != null)
                    {
                        m_OnSelectAll.Invoke();
                    }
                    ScrollToItem((multiselectItems[multiselectItems.Count - 1].treeItem).transform as RectTransform);
                }
            }
        }
        /// <summary>
        /// 获得第一个选中的array节点
        /// </summary>
        /// <returns></returns>
        public UTreeItem GetFirstSelectItem()
        {
            // Head of multiselectItemIdList, or null when nothing is selected.
            if (multiselectItemIdList.Count > 0)
            {
                return GetItem(multiselectItemIdList[0]);
            }
            return null;
        }

        /// <summary>
        /// 获得最后一个选中的item节点
        /// </summary>
        /// <returns></returns>
        public UTreeItem GetLastSelectItem()
        {
            // Tail of multiselectItemIdList, or null when nothing is selected.
            if (multiselectItemIdList.Count > 0)
            {
                return GetItem(multiselectItemIdList[multiselectItemIdList.Count - 1]);
            }
            return null;
        }

        /// <summary>
        /// 取消选中树的节点
        /// </summary>
        /// <param name="uTreeData"></param>
        public virtual void DeselectItem(UTreeData uTreeData)
        {
            // Clears the row's selected look when a UIDragItem exists, and removes the ID from the
            // selection either way. No event fires here; SelectItem raises onDeselect itself.
            if (uTreeData != null)
            {
                UIDragItem uItem = GetTreeItem(uTreeData.id) as UIDragItem;
                if (uItem != null)
                {
                    uItem.Deselect();
                }
                RemoveSelectId(uTreeData.id);
            }
        }
        /// <summary>
        /// 取消选中树的节点
        /// </summary>
        /// <param name="index"></param>
        public virtual void DeselectItem(int index)
        {
            // Resolves the index in the root list only, as GetTreeData(int) does.
            UTreeData uTreeData = GetTreeData(index);
            DeselectItem(uTreeData);
        }

        /// <summary>
        /// 取消选中所有树的节点
        /// </summary>
        public override void DeselectMultiSelectItem()
        {
            // Calls Deselect on each selected row that exists, then empties the ID list through
            // ClearSelectId. No deselect events fire.
            if (multiselectItemIdList == null)
            {
                return;
            }
            for (int i = 0; i < multiselectItemIdList.Count; i++)
            {
                UIDragItem uItem = GetTreeItem(multiselectItemIdList[i]) as UIDragItem;
                if (uItem != null)
                {
                    uItem.Deselect();
                }
            }
            ClearSelectId();
        }

        /// <summary>
        /// Detaches the node from its old parent's children, then points parentID at the new
        /// parent. It expands the new parent, appends the node through AddChildToParentChilds, and
        /// lets ChangeData refresh. RemoveFromParentChilds runs before parentID is overwritten.
        /// </summary>
        public virtual void ChangeParent(UTreeData changeTreeNode, UTreeData newParentTreeNode)
        {
            RemoveFromParentChilds(changeTreeNode);
            changeTreeNode.parentID = newParentTreeNode.id;
            newParentTreeNode.Expand = true;
            AddChildToParentChilds(newParentTreeNode, changeTreeNode);
            ChangeData();
        }
        /// <summary>
        /// Looks the new parent up by ID and defers to the overload above.
        /// </summary>
        public virtual void ChangeParent(UTreeData changeTreeNode, string parentId)
        {
            UTreeData newParentTreeNode = GetItemData(parentId);
            ChangeParent(changeTreeNode, newParentTreeNode);
        }

        /// <summary>
        /// 移动节点为最后一个
        /// </summary>
        /// <param name="uTreeData"></param>
        public void MoveToListEnd(UTreeData uTreeData)
        {
            // A root node is taken out of TreeRootList if present and appended. A child is moved
            // to the end of its parent's children only when it is already in that list. ChangeData
            // runs either way.
            if (uTreeData.parentID == "0")
            {

                if (TreeRootList.Contains(uTreeData))
                    TreeRootList.Remove(uTreeData);
                TreeRootList.Add(uTreeData);
            }
            else
            {
                UTreeData parent = GetItemData(uTreeData.parentID);
                if (parent != null && parent.childTreeDatas.Contains(uTreeData))
                {
                    parent.childTreeDatas.Remove(uTreeData);
                    parent.childTreeDatas.Add(uTreeData);
                }
            }
            ChangeData();
        }

        /// <summary>
        /// 移动节点到目标节点的前面
        /// </summary>
        /// <param name="uTreeData"></param>
        /// <param name="afterTreeData"></param>
        public void MoveToNodePrev(UTreeData uTreeData, UTreeData afterTreeData)
        {
            // Reorders only when both nodes share a parent ID, using TreeRootList for "0" or the
            // parent's child list otherwise. The target's index is read after the moved node is
            // removed, so the node lands directly before it: [A, B, C] with A placed before C
            // gives [B, A, C]. A target missing from the list gives IndexOf -1, which Insert
            // rejects with an exception.
            List<UTreeData> list = null;
            if (uTreeData.parentID == afterTreeData.parentID)
            {
                if (uTreeData.parentID == "0")
                {
                    list = TreeRootList;
                }
                else
                {
                    UTreeData parent = GetItemData(uTreeData.parentID);
                    if (parent != null)
                    {
                        list = parent.childTreeDatas;
                    }
                }
            }
            if (list != null)
            {
                if (list.Contains(uTreeData))
                    list.Remove(uTreeData);
                list.Insert(list.IndexOf(afterTreeData), uTreeData);
            }
            ChangeData();
        }

        /// <summary>
        /// 移动节点到目标节点的后面
        /// </summary>
        /// <param name="uTreeData"></param>
        /// <param name="prevTreeData"></param>
        public void MoveToNodeAfter(UTreeData uTreeData, UTreeData prevTreeData)
        {
            // Chooses the list the same way as MoveToNodePrev. Example: [A, B, C] with A placed
            // after B; removing A gives [B, C], B is at 0, so A goes in at 1 and the list becomes
            // [B, A, C].
            List<UTreeData> list = null;
            if (uTreeData.parentID == prevTreeData.parentID)
            {
                if (uTreeData.parentID == "0")
                {
                    list = TreeRootList;
                }
                else
                {
                    UTreeData parent = GetItemData(uTreeData.parentID);
                    if (parent != null)
                    {
                        list = parent.childTreeDatas;
                    }
                }
            }
            if (list != null)
            {
                if (list.Contains(uTreeData))
                    list.Remove(uTreeData);
                int prevIndex = list.IndexOf(prevTreeData);
                list.Insert(prevIndex + 1, uTreeData);
            }
            ChangeData();

        }

        /// <summary>
        /// 移动节点到指定位置
        /// </summary>
        /// <param name="uTreeData"></param>
        /// <param name="targetIndex"></param>
        public void MoveToNode(UTreeData uTreeData, int targetIndex)
        {
            // Moves the node within its own sibling list. targetIndex counts positions after the
            // node has been taken out and must lie within 0..Count of the shortened list, or
            // Insert throws. Example: [A, B, C] with A moved to 2 gives [B, C, A].
            List<UTreeData> list = null;
            if (uTreeData.parentID == "0")
            {
                list = TreeRootList;
            }
            else
            {
                UTreeData parent = GetItemData(uTreeData.parentID);
                if (parent != null)
                {
                    list = parent.childTreeDatas;
                }
            }
            if (list != null)
            {
                if (list.Contains(uTreeData))
                {
                    list.Remove(uTreeData);
                }
                list.Insert(targetIndex, uTreeData);
            }
            ChangeData();
        }

        /// <summary>
        /// 检查是不是父孙关系
        /// </summary>
        /// <param name="uTreeData">uTreeData</param>
        /// <param name="checkTreeData">checkTreeData</param>
        /// <returns>checkTreeData是不是uTreeData的父或者祖先</returns>
        public bool IsParent(UTreeData uTreeData, UTreeData checkTreeData)
        {
            // Follows parentID links upward through GetItemData and returns true when
            // checkTreeData is met before reaching a root, whose parentID is "0". A node is not
            // its own parent. If GetItemData yields null for a parent ID, the walk ends with
            // false. Example: with C under B under A, IsParent(C, A) sees that C's parent is B,
            // recurses on B, whose parentID is A's id, and returns true.
            bool isParent = false;
            if (uTreeData != null && checkTreeData != null)
            {
                if (uTreeData.parentID != "0")
                {
                    if (uTreeData.parentID == checkTreeData.id)
                    {
                        isParent = true;
                    }
                    else
                    {
                        isParent = IsParent(GetItemData(uTreeData.parentID), checkTreeData);
                    }

                }
            }
            return isParent;
        }

        /// <summary>
        /// Rows are parented under the ScrollRect's content when there is one; otherwise itemParent
        /// keeps whatever value it had. ChangeData runs either way.
        /// </summary>
        protected override void InitTree()
        {
            ScrollRect scrollRect = GetComponent<ScrollRect>();
            if (scrollRect != null)
            {
                if (scrollRect.content != null)
                {
                    itemParent = scrollRect.content;
                }
            }
            ChangeData();
        }

        /// <summary>
        /// Each handler is removed before it is added, so repeated InitItem calls on the same row
        /// do not stack duplicate handlers. Rows that are not UIDragItem get only the base setup.
        /// </summary>
        protected override void InitItem(UTreeItem uTreeItem)
        {
            base.InitItem(uTreeItem);
            UIDragItem itemDragCilck = uTreeItem as UIDragItem;
            if (itemDragCilck != null)
            {
                itemDragCilck.onBeginDrag.RemoveListener(OnItemBeginDragHandler);
                itemDragCilck.onBeginDrag.AddListener(OnItemBeginDragHandler);

                itemDragCilck.onDraging.RemoveListener(OnItemDraggingHandler);
                itemDragCilck.onDraging.AddListener(OnItemDraggingHandler);

                itemDragCilck.onEndDrag.RemoveListener(OnItemEndDragHandler);
                itemDragCilck.onEndDrag.AddListener(OnItemEndDragHandler);

                itemDragCilck.onPointerEnter.RemoveListener(OnPointerEnterHandler);
                itemDragCilck.onPointerEnter.AddListener(OnPointerEnterHandler);

                itemDragCilck.onPointDown.RemoveListener(OnPointDown);
                itemDragCilck.onPointDown.AddListener(OnPointDown);

                itemDragCilck.onPointUp.RemoveListener(OnPointUp);
                itemDragCilck.onPointUp.AddListener(OnPointUp);

                itemDragCilck.onDeselect.RemoveListener(OnDeselect);
                itemDragCilck.onDeselect.AddListener(OnDeselect);

            }

        }

        /// <summary>
        /// 点击按下处理
        /// </summary>
        /// <param name="uTreeItem"></param>
        /// <param name="ctrl"></param>
        /// <param name="shift"></param>
        protected virtual void OnPointDown(UTreeItem uTreeItem, bool ctrl, bool shift)
        {

            // Selects on press unless this is a plain press on a row already inside a selection of
            // two or more. That case waits for OnPointUp, so pressing a selected row to drag it
            // keeps the whole group. Ctrl, Shift, a single selection or an unselected row select
            // immediately.
            if ((multiselectItemIdList.Count <= 1 || ctrl || shift || !multiselectItemIdList.Contains(uTreeItem.treeData.id)))
            {
                SelectItem(uTreeItem, ctrl, shift);
            }
        }
        /// <summary>
        /// 点击抬起处理
        /// </summary>
        /// <param name="uTreeItem"></param>
        /// <param name="ctrl"></param>
        /// <param name="shift"></param>
        protected virtual void OnPointUp(UTreeItem uTreeItem, bool ctrl, bool shift)
        {
            // Handles the deferred case from OnPointDown. A plain left-button release with several
            // rows selected and no drag running collapses the selection to this row.
            if (!isDragging && multiselectItemIdList.Count > 1 && !ctrl && !shift && Input.GetMouseButtonUp(0))
            {
                SelectItem(uTreeItem, ctrl, shift);
            }
        }

        #region 拖动节点换序 (Drag to reorder)
        /// <summary>
        /// 开始拖动节点（Item）
        /// </summary>
        /// <param name="dragItem"></param>
        /// <param name="eventData"></param>
        protected virtual void OnItemBeginDragHandler(UIDragItem dragItem, PointerEventData eventData)
        {
            // A drag starts only from a row that belongs to the current selection; grabbing an
            // unselected row does nothing. All selected rows are lifted, not just the grabbed one.
            if (isCanDrag)
            {
                List<UTreeItem> listSelectItems = GetSelectItems();
                if (listSelectItems != null && listSelectItems.Count > 0)
                {
                    if (listSelectItems.Contains(dragItem))
                    {
                        // Drag state is set before any rows move, and the grabbed row serves as
                        // both the first target and the reference for positions.
                        isDragging = true;
                        dragingTime = 0;
                        willReplaceItem = dragItem;

                        //记录选中Item的列表，作为拖拽的对象
                        dragingItem = dragItem;

                        listDragItemDatas = GetSelectItemData();
                        dragItemStatus = DragItemStatus.None;
                        // Measures the grabbed row so Update has an item height for its edge
                        // bands. The DoEndDrag call that follows restores and clears anything left
                        // from an earlier drag before new placeholders are built.
                        CalcItemYScreenPosition(dragItem.transform as RectTransform);


                        //重置拖拽相关数据
                        DoEndDrag();
                        

                        //获取列表中的所有选中Items
                        List<UIDragItem> listDraggingItems = new List<UIDragItem>();
                        for (int i = 0; i < listSelectItems.Count; i++)
                        {
                            UIDragItem tempDragItem = listSelectItems[i] as UIDragItem;
                           
                            // Each selected row is flagged as dragging; OnItemEndDragHandler
                            // clears the flag again through the captured data.
                            tempDragItem.IsDraging = true;
                            listDraggingItems.Add(tempDragItem);
                        }

                        //记录当前页面中的item，
                        int itemCount = itemParent.childCount;
                        // Rows are captured in sibling order before any are moved out, so the list
                        // includes the dragged rows and DoDragging has to filter them.
                        for (int i = 0; i < itemCount; i++)
                        {
                            RectTransform itemRect = itemParent.GetChild(i) as RectTransform;
                            
                            if (itemRect.gameObject.activeSelf)
                            {
                                UIDragItem tempDragItem = itemRect.GetComponent<UIDragItem>();
                               
                                if (tempDragItem != null)
                                {
                                    pageItemList.Add(tempDragItem);
                                }
                            }
                        }

                        // Builds the placeholders and the floating container; onBeginDrag then
                        // fires with the captured data.
                        DoStartDrag(dragingItem, listDraggingItems);

                        if (m_OnBeginDrag != null)
                        {
                            m_OnBeginDrag.Invoke(listDragItemDatas);
                        }



                    }
                }
            }
        }
        /// <summary>
        /// Lifts the selected rows out of the list. Each row's sibling index is recorded, and a
        /// transparent placeholder of the same size takes its spot in itemParent. The rows then
        /// move into a new container that sits above the list and starts at the grabbed row's
        /// position. The grabbed row is drawn on top, and the others fan out behind it.
        /// </summary>
        private void DoStartDrag(UIDragItem dragingItem, List<UIDragItem> listSelectItems)
        {
            if (isDragging)
            {
                
                if (dragingItem != null && listSelectItems != null && listSelectItems.Count > 0)
                {
                    
                    //记录Items的原始层级
                    RectTransform itemRectDraging = dragingItem.transform as RectTransform;
                    for (int i = 0; i < listSelectItems.Count; i++)
                    {
                        // The indexes are read before anything moves, so DoEndDrag can restore the
                        // original order.
                        int siblingIndex = listSelectItems[i].transform.GetSiblingIndex();
                        UIDragItem tempitem = listSelectItems[i];
                        dicDraggingItemRecord[tempitem] = siblingIndex;
                    }
                    //创建占位的字典，排序保存用
                    Dictionary<RectTransform, int> listPlaceHolder = new Dictionary<RectTransform, int>();
                    foreach (var temItem in dicDraggingItemRecord.Keys)
                    {
                        RectTransform itemRect = temItem.transform as RectTransform;
                        // Each placeholder has a clear Image and a UTreeItemPlaceHolder component.
                        // The one standing in for the grabbed row is named DraggingItemPlaceHolder
                        // and becomes the current drop marker.
                        GameObject placeHolderGo = new GameObject();
                        RectTransform placeHodlerRect = placeHolderGo.AddComponent<RectTransform>();
                        placeHodlerRect.sizeDelta = itemRect.sizeDelta;
                        placeHolderGo.AddComponent<UTreeItemPlaceHolder>();
                        var placeHolderImage = placeHolderGo.AddComponent<Image>();
                        placeHolderImage.color = new Color(0, 0, 0, 0);

                        if (itemRect == itemRectDraging)
                        {
                            rectTransDraggingItemPlaceHolder = placeHodlerRect;
                            placeHolderGo.name = "DraggingItemPlaceHolder";
                        }
                        else
                        {
                            placeHolderGo.name = "PlaceHolder";
                        }

                        // Each placeholder is keyed to its row's sibling index for the insertion
                        // below.
                        listPlaceHolder[placeHodlerRect] = temItem.transform.GetSiblingIndex();
                    }

                    // The container is a sibling of itemParent, placed last so it draws above the
                    // list. It copies the grabbed row's pivot, size, anchors and position.
                    dragingFlowContainer = new GameObject();
                    RectTransform rectTransContainer = dragingFlowContainer.AddComponent<RectTransform>();
                    dragingFlowContainer.name = "DragItemFlowContainer";
                    dragingFlowContainer.transform.SetParent(itemParent.parent, false);
                    dragingFlowContainer.transform.SetAsLastSibling();
                    //存储一下初始的属性，同时更改挂载的对象属性
                    (dragingFlowContainer.transform as RectTransform).pivot = itemRectDraging.pivot;
                    (dragingFlowContainer.transform as RectTransform).sizeDelta = itemRectDraging.sizeDelta;
                    (dragingFlowContainer.transform as RectTransform).anchorMin = itemRectDraging.anchorMin;
                    (dragingFlowContainer.transform as RectTransform).anchorMax = itemRectDraging.anchorMax;
                    (dragingFlowContainer.transform as RectTransform).anchoredPosition = itemRectDraging.anchoredPosition;
                    dragingFlowContainer.transform.position = itemRectDraging.position;

                    //设置占位的到itemParent中
                    int count = 0;
                    foreach (RectTransform temrect in listPlaceHolder.Keys)
                    {
                        // Each placeholder goes in at its row's index plus the number inserted
                        // before it, because every insertion pushes later siblings down by one.
                        // Example with rows at 3 and 5: the first placeholder goes to 3, which
                        // shifts the second row to 6. The second placeholder then goes to 5 + 1 =
                        // 6, just above that row.
                        temrect.SetParent(itemParent, false);
                        //有一个向下偏移1
                        temrect.SetSiblingIndex(listPlaceHolder[temrect] + count);
                        count += 1;

                    }


               

                    //设置拖拽的items到FlowContainer中
                    foreach (var temItem in dicDraggingItemRecord.Keys)
                    {
                        // SetParent with false keeps each row's local values, so the row is then
                        // moved to the grabbed row's world position, stacking all rows on one
                        // spot. SetAsFirstSibling puts later rows underneath earlier ones.
                        RectTransform itemRect = temItem.transform as RectTransform;
                        itemRect.SetParent(dragingFlowContainer.transform, false);
                        itemRect.localPosition = Vector3.zero;
                        itemRect.SetAsFirstSibling();
                        itemRect.position = itemRectDraging.position;


                    }

                    // The grabbed row goes last among the container's children, so it is drawn
                    // above the rest.
                    itemRectDraging.SetAsLastSibling();


                    // Walking from the last child backwards, every row except the grabbed one is
                    // nudged by a growing offset until draggingOffsetCount - 1 steps are used; the
                    // remaining rows share the final offset. With the default of 4 the offsets run
                    // (4,-4), (8,-8), (12,-12), (12,-12) and so on.
                    int offsetCount = 1;
                    Vector2 offset = Vector2.zero;

                    //反向循环一下，使得重叠部分越往下，层级越低
                    for(int i = (dragingFlowContainer.transform.childCount - 1); i >= 0; i--)
                    {
                        RectTransform item = dragingFlowContainer.transform.GetChild(i) as RectTransform;
                        if (item != null && item != itemRectDraging)
                        {
                            if (offsetCount < draggingOffsetCount)
                            {
                                offset += new Vector2(4, -4);
                                item.anchoredPosition += offset;
                                offsetCount++;
                            }
                            else
                            {
                                item.anchoredPosition += offset;
                            }
                        }
                    }

                    // With several rows lifted, every placeholder except the grabbed row's starts
                    // its reduce action; the grabbed row's placeholder stays as the drop marker.
                    if (listPlaceHolder.Count > 1)
                    {
                        foreach (var temItem in listPlaceHolder.Keys)
                        {
                            if (temItem != rectTransDraggingItemPlaceHolder)
                            {
                                var placeHolder = temItem.GetComponent<UTreeItemPlaceHolder>();
                                placeHolder.StartReduceAction();
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// 拖动节点中处理
        /// </summary>
        /// <param name="dragItem"></param>
        /// <param name="eventData"></param>
        protected virtual void OnItemDraggingHandler(UIDragItem dragItem, PointerEventData eventData)
        {
            // Converts the pointer to a world point in the plane of itemParent's parent and moves
            // the container on y only, keeping its x and z. If the conversion fails, the container
            // stays put. dragingTime is reset on every move, so Update only auto-scrolls while no
            // drag events arrive. onDragging fires on each move while a drag is running.
            if (isDragging)
            {
                if (dragingFlowContainer != null)
                {
                    Vector3 vMouseWorldPos = Vector3.zero;
                  
                    bool screenPoint = RectTransformUtility.ScreenPointToWorldPointInRectangle(itemParent.parent as RectTransform, eventData.position, eventData.pressEventCamera, out vMouseWorldPos);
                  
                    if (screenPoint)
                    {
                          dragingFlowContainer.transform.position = new Vector3(dragingFlowContainer.transform.position.x,  vMouseWorldPos.y, dragingFlowContainer.transform.position.z);
                    }


                    RectTransform flowRect = dragingFlowContainer.transform as RectTransform;
                    
                    Bounds boundsFlow = CalculateWorldBounds(flowRect);
                    dragingTime = 0;
                    // DoDragging runs only when rows were captured at drag start.
                    if (pageItemList.Count > 0)
                    {
                        DoDragging(boundsFlow);
                    }
                }

                if (m_OnDragging != null)
                {
                    m_OnDragging.Invoke(listDragItemDatas);
                }
            }
        }

        /// <summary>
        /// Chooses the drop slot from the container's vertical centre and moves the drop
        /// placeholder there. The candidates are the captured rows minus the dragged ones, in
        /// sibling order. Exceptions are logged and the drag carries on.
        /// </summary>
        private void DoDragging(Bounds bFlowContainer)
        {
            try
            {
                RectTransform itemRectDraging = dragingItem.transform as RectTransform;

   
                List<UIDragItem> pageItems = new List<UIDragItem>();
                for (int i = 0; i < pageItemList.Count; i++)
                {
                    if (!dicDraggingItemRecord.ContainsKey(pageItemList[i]))
                    {
                        var temp = pageItemList[i];
                        pageItems.Add(temp);
                    }
                }


                UIDragItem itemTarget = null;
                UIDragItem preItem = null;

                // Scans top-down for the first row whose centre lies below the container's centre.
                // If it is the first row, the drop goes before it; otherwise it goes after the row
                // above. If no row qualifies, the drop goes after the last row. Example with
                // centres at y 300, 200 and 100: a container centre of 250 means after the first
                // row, 350 means before it, and 50 means after the third.
                for (int i = 0; i < pageItems.Count; i++)
                {
                    UIDragItem item = pageItems[i];

                    if (item != null)
                    {
                        RectTransform rectTrans = item.transform as RectTransform;
                        Bounds bcheck = CalculateWorldBounds(rectTrans, false);
                        
                        if (bFlowContainer.center.y > bcheck.center.y)
                        {
                            if (i == 0)
                            {
                                itemTarget = item;
                                dragItemStatus = DragItemStatus.SameLevelPrev;
                                break;
                            }
                            else
                            {
                                if (preItem != null)
                                {
                                    itemTarget = preItem;
                                    dragItemStatus = DragItemStatus.SameLevelAfter;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            if (i == pageItems.Count - 1)
                            {
                                itemTarget = item;
                                dragItemStatus = DragItemStatus.SameLevelAfter;
                                break;
                            }
                            else
                            {
                                preItem = item;
                            }
                        }
                    }
                }

                //插入占位符
                if (itemTarget != null)
                {
                    // The dragged rows are inserted into the working list beside the target, so
                    // the target's index there differs between the two sides. With the target at 2
                    // and three dragged rows, it reads 2 for after and 5 for before, so switching
                    // sides counts as a new slot.
                    int targetIndex = pageItems.IndexOf(itemTarget);
                    if (dragItemStatus == DragItemStatus.SameLevelAfter)
                    {
                        pageItems.InsertRange(targetIndex + 1, dicDraggingItemRecord.Keys);
                    }
                    else if (dragItemStatus == DragItemStatus.SameLevelPrev)
                    {
                        pageItems.InsertRange(targetIndex, dicDraggingItemRecord.Keys);
                    }
                }

                if (itemTarget != null)
                {
                    int willSiblingIndex = pageItems.IndexOf(itemTarget);
                    SetReplaceItemByDragItem(itemTarget);


                    int willPlaceItemIndex = 0;
                    // The target's real sibling index in itemParent decides where the new
                    // placeholder goes: right after the target for SameLevelAfter, or at the
                    // target's own index for SameLevelPrev.
                    int siblingTarget = itemTarget.transform.GetSiblingIndex();
                    if (dragItemStatus == DragItemStatus.SameLevelAfter)
                    {
                        willPlaceItemIndex = siblingTarget + 1;
                    } else if (dragItemStatus == DragItemStatus.SameLevelPrev)
                    {
                        willPlaceItemIndex = siblingTarget;
                    }
                    // A new placeholder is built only when the slot changes. It copies pivot,
                    // anchors and position from the current placeholder and takes its size from
                    // the grabbed row. The old placeholder starts its reduce action, the new one
                    // starts its increase action, and the new one becomes current.
                    if (willSiblingIndex != willplaceItemLastIndex)
                    {
                        willplaceItemLastIndex = willSiblingIndex;

                        GameObject placeHolderGo = new GameObject();
                        placeHolderGo.name = "DraggingItemPlaceHolder";
                        RectTransform placeHodlerRect = placeHolderGo.AddComponent<RectTransform>();
                        placeHodlerRect.SetParent(itemParent, false);
                        placeHodlerRect.pivot = rectTransDraggingItemPlaceHolder.pivot;
                        placeHodlerRect.sizeDelta = itemRectDraging.sizeDelta;
                        placeHodlerRect.anchorMin = rectTransDraggingItemPlaceHolder.anchorMin;
                        placeHodlerRect.anchorMax = rectTransDraggingItemPlaceHolder.anchorMax;
                        placeHodlerRect.anchoredPosition = rectTransDraggingItemPlaceHolder.anchoredPosition;


                        placeHodlerRect.SetSiblingIndex(willPlaceItemIndex);
                        placeHolderGo.AddComponent<UTreeItemPlaceHolder>();
                        var placeHolderImage = placeHolderGo.AddComponent<Image>();
                        placeHolderImage.color = new Color(0, 0, 0, 0);

                        UTreeItemPlaceHolder placeHolderLast = rectTransDraggingItemPlaceHolder.GetComponent<UTreeItemPlaceHolder>();
                        placeHolderLast.StartReduceAction();

                        UTreeItemPlaceHolder placeHolder = placeHodlerRect.GetComponent<UTreeItemPlaceHolder>();
                        placeHolder.StartIncreaseAction();
                        rectTransDraggingItemPlaceHolder = placeHodlerRect;
                    }

       
                }
            }
            catch (System.Exception e)
            {
                LogHelper.LogError(e, "");
            }

        }

        /// <summary>
        /// 结束拖动节点的处理
        /// </summary>
        /// <param name="dragItem"></param>
        /// <param name="eventData"></param>
        protected virtual void OnItemEndDragHandler(UIDragItem dragItem, PointerEventData eventData)
        {
            // Rows are put back under itemParent at their old indexes before ChangeItemOrder runs,
            // so the reorder and the forced layout rebuild of the target's parent see the normal
            // list. onEndDrag fires only when ChangeItemOrder reports a change. Errors are logged,
            // and the drag fields are reset afterwards in every case.
            if (isDragging)
            {
                try
                {
                     DoEndDrag();
                     
                     bool r = ChangeItemOrder(listDragItemDatas, willReplaceItem, dragItemStatus);

                    LayoutRebuilder.ForceRebuildLayoutImmediate(willReplaceItem.transform.parent as RectTransform);

                    // Clears the dragging flag on every captured row that still has a UIDragItem.
                    for (int i = 0; i < listDragItemDatas.Count; i++)
                    {
                        UIDragItem item = listDragItemDatas[i].treeItem as UIDragItem;
                        if (item != null)
                        {
                            item.IsDraging = false;
                        }
                    }
                    // The event receives these local copies of the drag values.
                    var _listDragItemDatas = listDragItemDatas;
                    var _willReplaceItemData = willReplaceItem == null ? null : willReplaceItem.treeData;
                    var _dragItemStatus = dragItemStatus;
                    if (r)
                    {
                        try
                        {

                        if (m_OnEndDrag != null)
                        {
                            m_OnEndDrag.Invoke(_listDragItemDatas, _willReplaceItemData, _dragItemStatus);
                        }

                        }
                        catch (System.Exception e)
                        {
                            LogHelper.LogError(e, "");
                        }
                    }
                }
                catch (System.Exception e)
                {
                    LogHelper.LogError(e, "");
                }
                // 重置相关变量
                willReplaceItem = null;
                listDragItemDatas = null;
                dragingTime = 0;
                dragingItem = null;
                dragItemStatus = DragItemStatus.None;
                isDragging = false;
            }
        }
        /// <summary>
        /// Puts every lifted row back under itemParent at its recorded index and empties the
        /// record. It destroys the current placeholder and the container with DestroyImmediate, so
        /// they are gone before the layout is rebuilt, and then empties pageItemList. With no drag
        /// in progress, each step finds nothing to do.
        /// </summary>
        private void DoEndDrag()
        {

            foreach (var tempItem in dicDraggingItemRecord.Keys)
            {
                RectTransform itemRect = tempItem.transform as RectTransform;
                itemRect.SetParent(itemParent, false);
                itemRect.SetSiblingIndex(dicDraggingItemRecord[tempItem]);
            }

            dicDraggingItemRecord.Clear();

            if (rectTransDraggingItemPlaceHolder != null)
            {
                GameObject.DestroyImmediate(rectTransDraggingItemPlaceHolder.gameObject);
                rectTransDraggingItemPlaceHolder = null;
            }

            if (dragingFlowContainer != null)
            {
                GameObject.DestroyImmediate(dragingFlowContainer);
                dragingFlowContainer = null;
            }

            pageItemList.Clear();



        }

        /// <summary>
        /// 最终更改Item列表的次序
        /// </summary>
        /// <param name="dragItemDataList">需要移动的节点列表数据</param>
        /// <param name="willReplaceItem">目标节点</param>
        /// <param name="dragItemStatus">插入方式</param>
        public virtual bool ChangeItemOrder(List<UTreeData> dragItemDataList, UTreeItem willReplaceItem, DragItemStatus dragItemStatus)
        {
            // Returns true when tree links were changed. Before anything changes, a drag of two or
            // more nodes onto one of the dragged nodes, or onto an ancestor of one of them, is
            // refused with false; a single node is not checked here. The selection is then made
            // exactly the dragged nodes, and the tree is rewritten according to dragItemStatus.
            // OnSelectItemChanged fires if the selected IDs changed.
            bool result = false;
            List<string> original = new List<string>();
            original.AddRange(multiselectItemIdList);

            //不能自己拖拽到自己上
            if (dragItemDataList.Count > 1)
            {
                for (int i = 0; i < dragItemDataList.Count; i++)
                {
                    // IsParent(dragged, target) is true when the target is an ancestor of the
                    // dragged node.
                    if (dragItemDataList[i].id == willReplaceItem.treeData.id || IsParent(dragItemDataList[i], willReplaceItem.treeData))
                    {
                        return false;
                    }
                }
            }

            // i advances only past kept IDs, and after a removal the same slot is checked again.
            // The loop therefore depends on RemoveSelectId taking the ID out of
            // multiselectItemIdList.
            for (int i = 0; i < multiselectItemIdList.Count;)
            {
                bool isContain = false;
                for (int j = 0; j < dragItemDataList.Count; j++)
                {
                    if (multiselectItemIdList[i] == dragItemDataList[j].id)
                    {
                        isContain = true;
                        break;
                    }
                }
                if (!isContain)
                {
                    UIDragItem item = GetTreeItem(multiselectItemIdList[i]) as UIDragItem;
                    if (item != null)
                    {
                        item.Deselect();
                    }
                    RemoveSelectId(multiselectItemIdList[i]);
                }
                else
                {
                    i++;
                }

            }

            // Every dragged node is then added to the selection, and its row is selected.
            for (int i = 0; i < dragItemDataList.Count; i++)
            {
                AddSelectId(dragItemDataList[i].id);
                UTreeItem item = GetItem(dragItemDataList[i].id);
                if (item != null)
                {
                    item.Select();
                }
            }

            // Without a target, the grabbed row is used instead.
            if (willReplaceItem == null)
            {
                willReplaceItem = dragingItem;
            }


            if (willReplaceItem == null)
            {
                // With no row at all and a status of NoneItem, each dragged node becomes a root
                // appended to the end of TreeRootList, in list order. willReplaceItem ends as the
                // last node moved.
                if (dragItemStatus == DragItemStatus.NoneItem)
                {
                    for (int i = 0; i < dragItemDataList.Count; i++)
                    {
                        
                        RemoveFromParentChilds(dragItemDataList[i]);
                        dragItemDataList[i].parentID = "0";
                        AddItemToTreeRoot(dragItemDataList[i]);
                        MoveToListEnd(dragItemDataList[i]);
                        
                        UTreeItem item = GetItem(dragItemDataList[i].id);
                        item.Select();
                        willReplaceItem = item;
                    }
                    result = true;
                }
            }
            else
            {
                //拖拽节点时本身可能会停留在本身节点上，这样他就需要向下移动
                if (dragItemDataList.Count == 1 && willReplaceItem.treeData == dragItemDataList[0])
                {
                    // A single node dropped on itself keeps its data. Its row is only set to
                    // sibling position root index + 1, the same one-child offset DoScrollToItem
                    // assumes. result stays false, so onEndDrag does not fire.
                    int index = TreeRootList.IndexOf(dragItemDataList[0]);
                    if (dragItemDataList[0].treeItem != null)
                    {
                        dragItemDataList[0].treeItem.transform.SetSiblingIndex(index + 1);
                    }
                }
                else
                {

                    // DifferentLevel makes each dragged node a child of the target, provided the
                    // dragged node is not an ancestor of the target and the target's ReceiveChild
                    // is set. The nodes are handled from last to first.
                    if (dragItemStatus == DragItemStatus.DifferentLevel)
                    {
                        //移动到本身的子节点时，改变上下层关系
                        for (int i = dragItemDataList.Count - 1; i >= 0; i--)
                        {
                            // 移动的节点不是被替换节点的父节点和子孙节点，并且目标节点可以接收子节点
                            if (!IsParent(willReplaceItem.treeData, dragItemDataList[i])
                                && willReplaceItem.ReceiveChild)
                            {

                                RemoveItemFromTreeRoot(dragItemDataList[i]);
                                ChangeParent(dragItemDataList[i], willReplaceItem.treeData);
                                result = true;
                            }
                        }
                    }
                    else if (dragItemStatus == DragItemStatus.SameLevelPrev)
                    {
                        //直接插入的节点上面，只修改左右关系
                        for (int i = 0; i < dragItemDataList.Count; i++)
                        {
                            // 当前节点的兄弟节点的上面
                            RemoveFromParentChilds(dragItemDataList[i]);
                            // SameLevelPrev makes each node a root and then puts it before the
                            // target, in list order, so the nodes keep their order: [X, T] with A
                            // then B gives [X, A, B, T]. MoveToNodePrev reorders only when the
                            // target is also a root, since it needs equal parent IDs.
                            dragItemDataList[i].parentID = "0";
                            AddItemToTreeRoot(dragItemDataList[i]);
                            MoveToNodePrev(dragItemDataList[i], willReplaceItem.treeData);
                            AddSelectId(dragItemDataList[i].id);
                            UTreeItem item = GetItem(dragItemDataList[i].id);
                            if (item != null)
                            {
                                item.Select();
                            }
                            result = true;
                        }
                    }
                    else if (dragItemStatus == DragItemStatus.SameLevelAfter)
                    {
                        //直接插入的节点下面，只修改左右关系
                        for (int i = dragItemDataList.Count - 1; i >= 0; i--)
                        {
                            // 当前节点的兄弟节点的下面

                            if (willReplaceItem.treeData.parentID == "0")
                            {
                                // SameLevelAfter with a root target inserts nodes from last to
                                // first, each directly after the target, so they keep their order.
                                // [T, X] with A and B places B first, giving [T, B, X], then A,
                                // giving [T, A, B, X].
                                RemoveFromParentChilds(dragItemDataList[i]);
                                dragItemDataList[i].parentID = "0";
                                AddItemToTreeRoot(dragItemDataList[i]);
                                MoveToNodeAfter(dragItemDataList[i], willReplaceItem.treeData);
                                AddSelectId(dragItemDataList[i].id);
                                UTreeItem item = GetItem(dragItemDataList[i].id);
                                if (item != null)
                                {
                                    item.Select();
                                }
                                result = true;
                            }
                            else
                            {
                                // With a target inside a parent, the node joins the target's
                                // parent, provided it is not an ancestor of the target and the
                                // target's ReceiveChild is set. It is then placed directly after
                                // the target in that parent's children.
                                UTreeData afterTreeData = willReplaceItem.treeData;

                                // 移动的节点不是被替换节点的祖先，且目标节点能接收子节点
                                if (!IsParent(afterTreeData, dragItemDataList[i]) && willReplaceItem.ReceiveChild)
                                {

                                    RemoveItemFromTreeRoot(dragItemDataList[i]);
                                    ChangeParent(dragItemDataList[i], afterTreeData.parentID);
                                    
                                    MoveToNodeAfter(dragItemDataList[i], afterTreeData);
                                    UTreeData parent = GetItemData(dragItemDataList[i].parentID);
                                    if (parent != null && parent.childTreeDatas.Contains(dragItemDataList[i]) && parent.childTreeDatas.Contains(afterTreeData))
                                    {
                                        parent.childTreeDatas.Remove(dragItemDataList[i]);

                                        int index = parent.childTreeDatas.IndexOf(afterTreeData);
                                        parent.childTreeDatas.Insert(index + 1, dragItemDataList[i]);
                                    }

                                    result = true;
                                }
                            }
                        }
                    }
                }
            }


            // Compares against the snapshot by count and membership, so a pure reordering of the
            // same IDs fires nothing.
            if (original.Count != multiselectItemIdList.Count || !original.TrueForAll(t=>multiselectItemIdList.Contains(t)))
            {
                List<UTreeItem> currentSelectItems = GetTreeItems(multiselectItemIdList);
                if (OnSelectItemChanged != null)
                {
                    OnSelectItemChanged.Invoke(currentSelectItems);
                }
            }

            return result;

        }
        /// <summary>
        /// 最终更改Item列表的次序
        /// </summary>
        /// <param name="listItemData">需要插入的节点列表数据</param>
        /// <param name="listPreIndexs">插入前的位置信息</param>
        /// <param name="listTargetIndexs">插入后的位置信息</param>
        public virtual bool ChangeItemOrder(List<UTreeData> listItemData, List<int> listPreIndexs, List<int> listTargetIndexs)
        {
            // Index-driven variant. The three lists must be non-null, non-empty and of equal
            // length; otherwise nothing changes and false is returned. The selection is trimmed to
            // the listed nodes, and every node is detached and marked as a root first. Only then
            // is each node added to the root list and moved to its target index in list order, so
            // all old positions are vacated before any target index applies.
            bool result = false;
            if (listItemData != null && listTargetIndexs != null && listPreIndexs != null && listItemData.Count > 0 &&
                listItemData.Count == listTargetIndexs.Count && listPreIndexs.Count == listTargetIndexs.Count)
            {
                List<string> original = new List<string>();
                original.AddRange(multiselectItemIdList);
                // Uses the same trimming loop as the drag variant: i advances only past kept IDs.
                for (int i = 0; i < multiselectItemIdList.Count;)
                {
                    bool isContain = false;
                    for (int j = 0; j < listItemData.Count; j++)
                    {
                        if (multiselectItemIdList[i] == listItemData[j].id)
                        {
                            isContain = true;
                            break;
                        }
                    }
                    if (!isContain)
                    {
                        UIDragItem item = GetTreeItem(multiselectItemIdList[i]) as UIDragItem;
                        if (item != null)
                        {
                            item.Deselect();
                        }
                        RemoveSelectId(multiselectItemIdList[i]);
                    }
                    else
                    {
                        i++;
                    }

                }


                // An exception stops the placing and is logged, and the nodes placed so far stay
                // where they are. result is true once any node was placed.
                try
                {
                    for (int i = 0; i < listItemData.Count; i++)
                    {

                        UTreeData treeData = listItemData[i];
                        RemoveFromParentChilds(treeData);
                        treeData.parentID = "0";
                    }

                    for (int i = 0; i < listItemData.Count; i++)
                    {
                        // Each index refers to TreeRootList as it stands after the earlier nodes
                        // in the list were placed.
                        int targetIndex = listTargetIndexs[i];
                        UTreeData treeData = listItemData[i];
                        AddItemToTreeRoot(treeData);
                        MoveToNode(treeData, targetIndex);
                        result = true;
                        AddSelectId(treeData.id);
                        UTreeItem item = GetItem(treeData.id);
                        if (item != null)
                        {
                            item.Select();
                        }
                    }
                }
                catch (System.Exception e)
                {
                    LogHelper.LogError(e, "");
                }

                if (original.Count != multiselectItemIdList.Count || !original.TrueForAll(t=>multiselectItemIdList.Contains(t)))
                {
                    List<UTreeItem> currentSelectItems = GetTreeItems(multiselectItemIdList);
                    if (OnSelectItemChanged != null)
                    {
                        OnSelectItemChanged.Invoke(currentSelectItems);
                    }
                }
            }
            return result;

        }

        /// <summary>
        /// Covers root payloads only. The result is the row's sibling index minus one, matching the
        /// one-child offset used in DoScrollToItem, or -1 when the payload or its row is not found.
        /// </summary>
        public virtual int GetTreeItemIndexByTreeData(object data)
        {
            int index = -1;
            if (data != null)
            {
                UTreeData uitreeData = GetTreeData(data);
                if (uitreeData != null)
                {
                    UTreeItem uitreeItem = GetTreeItem(uitreeData.id);
                    if (uitreeItem != null)
                    {
                        index = uitreeItem.transform.GetSiblingIndex() - 1;
                    }
                }
            }
            return index;
        }
        
        /// <summary>
        /// Maps a screen y to a root index. Each root's row, measured with its active children, is
        /// converted to screen y through UICamera; topScreen holds the lower edge and bottomScreen
        /// the upper one. A row containing the point, or with an edge approximately equal to it,
        /// wins. The first row lying wholly below the point gives the index before it, clamped to
        /// 0. The default is the last root, or 0 when there are none. Example: rows spanning
        /// 500..540 and 440..480 with the point at 490 give 0.
        /// </summary>
        public int GetItemIndexByScreenPos(Vector2 vScreenPos)
        {
            int targetIndex = TreeRootList.Count - 1;
            if (targetIndex < 0)
            {
                targetIndex = 0;
            }
            for (int i = 0; i < TreeRootList.Count; i++)
            {
                UTreeData uiTreeData = TreeRootList[i];
                if (uiTreeData != null && uiTreeData.treeItem != null)
                {
                    RectTransform rectTransItem = uiTreeData.treeItem.transform as RectTransform;
                    Bounds b = CalculateWorldBounds(rectTransItem, true);
                    
                    float topScreen = SylaTec.CameraManager.UICamera.WorldToScreenPoint(b.center + new Vector3(0, -b.extents.y, 0)).y;

                    float bottomScreen = SylaTec.CameraManager.UICamera.WorldToScreenPoint(b.center + new Vector3(0, b.extents.y, 0)).y;
                    
                    if((topScreen < vScreenPos.y && bottomScreen > vScreenPos.y) 
                        || topScreen == vScreenPos.y || Mathf.Approximately(topScreen, vScreenPos.y) || bottomScreen == vScreenPos.y || Mathf.Approximately(bottomScreen, vScreenPos.y))
                    {
                        targetIndex = i;
                        break;
                    }
                    else if(bottomScreen < vScreenPos.y)
                    {
                        targetIndex = i - 1;

                        if(targetIndex < 0)
                        {
                            targetIndex = 0;
                        }
                        break;
                    }
                    
                }
            }
            return targetIndex;
        }
        
        /// <summary>
        /// Auto-scrolls while dragging, using screen edges computed from bounds through UICamera
        /// for both the container and the list. Names ending in Bottom hold the upper edge and
        /// those ending in Top the lower one. scrollUp is set when the container's centre comes
        /// within half an item height of the list's upper edge, and scrollDown near the lower edge.
        /// Example: a list spanning 100..700 in screen y with items 40 high gives scrollUp at 680
        /// or above and scrollDown at 120 or below.
        /// </summary>
        protected virtual void Update()
        {
            if (isDragging && dragingItem != null && dragingFlowContainer != null)
            {
                RectTransform flowRect = dragingFlowContainer.transform as RectTransform;


                Bounds boundsFlow = CalculateWorldBounds(flowRect);


                float yScreenFlowTop = SylaTec.CameraManager.UICamera.WorldToScreenPoint(boundsFlow.center + new Vector3(0, -boundsFlow.extents.y, 0)).y;

                float yScreenFlowBottom = SylaTec.CameraManager.UICamera.WorldToScreenPoint(boundsFlow.center + new Vector3(0, boundsFlow.extents.y, 0)).y;

                float yScreenFlowCenter = (yScreenFlowBottom + yScreenFlowTop) / 2;

                RectTransform rectTransCurrentList = transform as RectTransform;


                Bounds boundsCurrentList = CalculateWorldBounds(rectTransCurrentList, false);

                float yScreenCurrentListTop = SylaTec.CameraManager.UICamera.WorldToScreenPoint(boundsCurrentList.center + new Vector3(0, -boundsCurrentList.extents.y, 0)).y;

                float yScreenCurrentListBottom = SylaTec.CameraManager.UICamera.WorldToScreenPoint(boundsCurrentList.center + new Vector3(0, boundsCurrentList.extents.y, 0)).y;

                bool scrollUp = false;
                bool scrollDown = false;

                if (yScreenFlowCenter >= yScreenCurrentListBottom - itemScreenHeight / 2)
                {
                    scrollUp = true;
                }
                else if (yScreenFlowCenter <= yScreenCurrentListTop + itemScreenHeight / 2)
                {
                    scrollDown = true;
                }

                if (scrollUp || scrollDown)
                {
                    // After 0.05 s in a band with no drag event, a root row near the container is
                    // scrolled into view and made the target. The timer then restarts, so
                    // scrolling repeats every 0.05 s while the rows stay there.
                    dragingTime += Time.deltaTime;
                    if (dragingTime >= 0.05f)
                    {
                        UTreeItem itemTarget = null;

                        // The candidates are the root nodes minus the dragged ones, in root order.
                        List<UTreeData> rootItemData = new List<UTreeData>();
                        rootItemData.AddRange(TreeRootList);

                        foreach (var temItem in dicDraggingItemRecord.Keys)
                        {
                            if (rootItemData.Contains(temItem.treeData))
                            {
                                rootItemData.Remove(temItem.treeData);
                            }
                        }

                        for (int i = 0; i < rootItemData.Count; i++)
                        {
                            UTreeData temTreeData = rootItemData[i];

                            if (temTreeData != null && temTreeData.treeItem != null)
                            {
                                
                                bool doScroll = false;

                                RectTransform itemRect = temTreeData.treeItem.transform as RectTransform;

                                Bounds b = CalculateWorldBounds(itemRect, true);
                                
                                float yScreenTop = SylaTec.CameraManager.UICamera.WorldToScreenPoint(b.center + new Vector3(0, -b.extents.y, 0)).y;
                                float yScreenBottom = SylaTec.CameraManager.UICamera.WorldToScreenPoint(b.center + new Vector3(0, b.extents.y, 0)).y;

                                // Scrolling up takes the first row that straddles the container's
                                // upper edge.
                                if (scrollUp)
                                {
                                    //滚动的时候，判断为top小于Flow底部，bottom大于flow底部
                                    if (yScreenTop < yScreenFlowBottom && yScreenBottom > yScreenFlowBottom)
                                    {
                                        doScroll = true;
                                    }

                                }
                                else
                                {
                                    // Scrolling down takes the first row whose lower edge lies
                                    // clearly below the container's lower edge; an approximately
                                    // equal edge does not count.
                                    if (yScreenTop < yScreenFlowTop && yScreenTop != yScreenFlowTop && !Mathf.Approximately(yScreenTop, yScreenFlowTop))
                                    {
                                        doScroll = true;
                                    }
                                }


                                if (doScroll)
                                {
                                    itemTarget = temTreeData.treeItem;
                                    break;
                                }
                            }
                        }

                        if (itemTarget != null)
                        {

                            ScrollToItem(itemTarget.transform as RectTransform);

                            SetReplaceItemByDragItem(itemTarget);

                        }

                        dragingTime = 0;





                    }
                }
                else
                {
                    // Leaving both bands restarts the wait.
                    dragingTime = 0;
                }
            }
        }
        /// <summary>
        /// Empty. Subclasses can override it to react when the pointer enters a row, since InitItem
        /// registers it on every UIDragItem.
        /// </summary>
        protected virtual void OnPointerEnterHandler(UIDragItem dragItem, PointerEventData eventData, GameObject enterItem)
        {
        }

        /// <summary>
        /// Changes the target only when it differs, and re-measures it so itemScreenHeight follows
        /// the current target.
        /// </summary>
        private void SetReplaceItemByDragItem(UTreeItem dragItem)
        {
            if (dragItem != null)
            {
                if (willReplaceItem != dragItem)
                {
                    willReplaceItem = dragItem;
                    CalcItemYScreenPosition(dragItem.transform as RectTransform);
                }
            }
        }

        /// <summary>
        /// Relays a row's own deselect event to onDeselect.
        /// </summary>
        protected virtual void OnDeselect(UIDragItem dragItem, BaseEventData eventData)
        {
            if (m_OnDeselect != null)
            {
                m_OnDeselect.Invoke(dragItem);
            }
        }

        /// <summary>
        /// Measures the row with its active children in screen space through UICamera. The height
        /// is the upper minus the lower edge, and the centre is the midpoint on each axis. Example:
        /// edges at 420 and 380 give a height of 40 and a centre y of 400.
        /// </summary>
        private void CalcItemYScreenPosition(RectTransform rectTransform)
        {
            if (rectTransform != null)
            {

                Bounds b = CalculateWorldBounds(rectTransform);

                //本身及孩子的左右边界
                float itemRightX = SylaTec.CameraManager.UICamera.WorldToScreenPoint(b.center + new Vector3(b.extents.x, 0, 0)).x;
                float itemLeftX = SylaTec.CameraManager.UICamera.WorldToScreenPoint(b.center + new Vector3(-b.extents.x, 0, 0)).x;



                float yScreenTop = SylaTec.CameraManager.UICamera.WorldToScreenPoint(b.center + new Vector3(0, b.extents.y, 0)).y;

                float yScreenBottom = SylaTec.CameraManager.UICamera.WorldToScreenPoint(b.center + new Vector3(0, -b.extents.y, 0)).y;
                itemScreenHeight = yScreenTop - yScreenBottom;
                itemYScreenPosition = (yScreenTop + yScreenBottom) / 2;
                itemXScreenPosition = (itemRightX + itemLeftX) / 2;
            }
        }

        /// <summary>
        /// Builds an axis-aligned box around the content, and around its active children when
        /// asked, in world x and y; z stays 0. min starts at float.MaxValue and max at
        /// float.MinValue, so the first corner replaces both.
        /// </summary>
        public static  Bounds CalculateWorldBounds(RectTransform content, bool includeChild = true)
        {
            Bounds bounds = new Bounds();
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
            Vector2 max = new Vector2(float.MinValue, float.MinValue);
            GetRect(content, ref min, ref max, includeChild: includeChild);
            bounds.size = max - min;
            bounds.center = (max + min) / 2;
            bounds.extents = bounds.size / 2;
            bounds.min = bounds.center - bounds.extents;
            bounds.max = bounds.center + bounds.extents;
            return bounds;
        }

        /// <summary>
        /// Widens min and max with corners 0 and 2, which are bottom-left and top-right in
        /// GetWorldCorners order, then recurses into children whose activeSelf is set. The content
        /// itself is measured even when inactive. A child without a RectTransform casts to null and
        /// is skipped by the null check.
        /// </summary>
        public static void GetRect(RectTransform content, ref Vector2 min, ref Vector2 max, bool includeChild = true)
        {
            if (content != null)
            {
                Vector3[] corners = new Vector3[4];
                content.GetWorldCorners(corners);
                min.x = Mathf.Min(new float[] { min.x, corners[0].x, corners[2].x });
                min.y = Mathf.Min(new float[] { min.y, corners[0].y, corners[2].y });
                max.x = Mathf.Max(new float[] { max.x, corners[0].x, corners[2].x });
                max.y = Mathf.Max(new float[] { max.y, corners[0].y, corners[2].y });

                if (includeChild)
                {

                    int childCount = content.childCount;
                    // Loop through all children and recursively join their rects
                    for (int i = 0, count = childCount; i < count; ++i)
                    {
                        // Grab child at index i and make sure it's active in the hierarchy
                        var child = content.GetChild(i);
                        if (child.gameObject.activeSelf)
                        {
                            GetRect(child as RectTransform, ref min, ref max, true);
                        }
                    }

                }

            }
        }

        #endregion

        protected virtual void OnItemAdd(UTreeItem item)
        {
            base.OnItemAdd(item);
        }

        /// <summary>
        /// Drops the subscriptions InitItem made, so a removed row no longer calls into this list.
        /// </summary>
        protected override void OnItemRemove(UTreeItem item)
        {
            base.OnItemRemove(item);
            UIDragItem itemDragCilck = item as UIDragItem;
            if (itemDragCilck != null)
            {
                itemDragCilck.onBeginDrag.RemoveListener(OnItemBeginDragHandler);

                itemDragCilck.onDraging.RemoveListener(OnItemDraggingHandler);

                itemDragCilck.onEndDrag.RemoveListener(OnItemEndDragHandler);

                itemDragCilck.onPointerEnter.RemoveListener(OnPointerEnterHandler);

                itemDragCilck.onPointDown.RemoveListener(OnPointDown);

                itemDragCilck.onPointUp.RemoveListener(OnPointUp);

                itemDragCilck.onDeselect.RemoveListener(OnDeselect);
            }
        }

        /// <summary>
        /// Non-generic subclasses of UnityEvent give each event a named type for the fields and
        /// properties above.
        /// </summary>
        public class BeginDrag : UnityEvent<List<UTreeData>> { };
        public class Dragging : UnityEvent<List<UTreeData>> { };
        /// <summary>
        /// The arguments are the dragged data, the target's data, which can be null, and the
        /// insertion mode.
        /// </summary>
        public class EndDrag : UnityEvent<List<UTreeData>, UTreeData, DragItemStatus> { };
        public class SelectEvent : UnityEvent<UTreeItem> { }
        public class SelectAllEvent : UnityEvent { }
        public class DeselectEvent : UnityEvent<UTreeItem> { }
        /// <summary>
        /// Insertion modes read by ChangeItemOrder. DifferentLevel makes the dragged nodes children
        /// of the target, SameLevelPrev and SameLevelAfter place them beside it, and NoneItem
        /// appends them as roots when there is no target. None is the idle value.
        /// </summary>
        public enum DragItemStatus
        {
            None,
            DifferentLevel,
            SameLevelPrev,
            SameLevelAfter,
            SameLevelReplace,
            NoneItem
        }
    }
}
