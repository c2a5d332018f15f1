/*
 * Lays the ScrollRect's Content out as a grid whose line length comes from the viewport and whose
 * size comes from the data count. On every scroll it works out which index range is in view and
 * binds only those indices to items. Items leave through RecycleItem into a last-in-first-out pool
 * and come back through GetItem, so the number of GameObjects follows the viewport, not the data.
 * A subclass must set ItemPrefabRT, spacing and padding before anything is laid out; until
 * ItemPrefabRT is set, ResetContentSize and RefreshItem do nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SylaTec
{
    ///<summary>
    /// 循环列表：ScrollRect 的内容按数据个数排成网格（竖向滚动时按视口宽度分列，横向滚动时按视口高度分行），
    /// 只为视口内（及前后 OffsetItem 行/列）的数据显示 Item，移出的 Item 回收到池里复用。
    ///</summary>
    public class BaseLoopList<TItem, TData> : UIBehaviour where TItem : BaseLoopItem<TData>
    {
        ///<summary>滚动控件</summary>
        protected ScrollRect ScrollRect;
        ///<summary>Item 模板（在 Content 下，由子类在 Awake 中指定并隐藏）</summary>
        protected RectTransform ItemPrefabRT;
        ///<summary>Item 间距</summary>
        protected Vector2 ItemSpacing;
        protected float LeftPadding;
        protected float RightPadding;
        protected float TopPadding;
        protected float BottomPadding;
        ///<summary>视口前后多显示的行/列数</summary>
        protected int OffsetItem;

        ///<summary>数据</summary>
        protected List<TData> DataList = new List<TData>();
        ///<summary>正在显示的 Item</summary>
        protected readonly List<TItem> ShowingItems = new List<TItem>();
        ///<summary>回收的 Item</summary>
        protected readonly List<TItem> PoolItems = new List<TItem>();

        private Vector2 _viewportSize;

        protected override void Awake()
        {
            base.Awake();
            ScrollRect = GetComponent<ScrollRect>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Added on enable and removed on disable, so the listener is never registered twice.
            ScrollRect.onValueChanged.AddListener(OnScrollUpdate);
        }

        protected override void OnDisable()
        {
            ScrollRect.onValueChanged.RemoveListener(OnScrollUpdate);
            base.OnDisable();
        }

        protected virtual void Update()
        {
            // A viewport that changed size lays the content out again.
            if (ItemPrefabRT != null && ScrollRect.viewport.rect.size != _viewportSize)
            {
                // ResetContentSize stores the new viewport size, so this runs once per change, not
                // every frame.
                ResetContentSize();
                RefreshItem();
            }
        }

        ///<summary>设置数据，重新排列</summary>
        public virtual void SetDataList(List<TData> list)
        {
            // A null list is taken as empty.
            DataList = list ?? new List<TData>();
            // Every showing item is given back first, so each one is rebound to the new data.
            for (int i = ShowingItems.Count - 1; i >= 0; i--)
            {
                RecycleItem(ShowingItems[i]);
            }
            ResetContentSize();
            RefreshItem();
        }

        protected virtual void OnScrollUpdate(Vector2 position)
        {
            RefreshItem();
        }

        ///<summary>按数据个数和 Item 大小设置 Content 的大小</summary>
        protected void ResetContentSize()
        {
            if (ItemPrefabRT == null) return;
            _viewportSize = ScrollRect.viewport.rect.size;
            // Example: 10 data with 4 per line give CeilToInt(2.5) = 3 lines.
            int lines = Mathf.CeilToInt((float)DataList.Count / GetLineItemCount());
            RectTransform content = ScrollRect.content;
            if (ScrollRect.vertical)
            {
                // Three lines of height 100 with spacing 20 need 3*100 + 2*20 plus both paddings;
                // spacing lies only between lines, so 0 lines give just the paddings.
                float height = TopPadding + BottomPadding + lines * ItemPrefabRT.rect.height + Mathf.Max(lines - 1, 0) * ItemSpacing.y;
                content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
            }
            else
            {
                float width = LeftPadding + RightPadding + lines * ItemPrefabRT.rect.width + Mathf.Max(lines - 1, 0) * ItemSpacing.x;
                content.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            }
        }

        ///<summary>显示视口内的数据，回收视口外的 Item</summary>
        protected virtual void RefreshItem()
        {
            if (ItemPrefabRT == null) return;
            int first, last;
            GetShowRange(out first, out last);
            // Walks backwards because RecycleItem removes from ShowingItems.
            for (int i = ShowingItems.Count - 1; i >= 0; i--)
            {
                TItem item = ShowingItems[i];
                int index = item.GetIndex();
                // The check against DataList.Count also drops items whose data is gone after the
                // list shrank.
                if (index < first || index > last || index >= DataList.Count)
                {
                    RecycleItem(item);
                }
            }
            // last can pass the end of the data, so the loop also stops at DataList.Count.
            for (int index = first; index <= last && index < DataList.Count; index++)
            {
                if (ShowingItems.Exists(item => item.GetIndex() == index)) continue;
                TItem item = GetItem();
                item.SetIndex(index);
                PlaceItem(item.transform as RectTransform, index);
                ShowingItems.Add(item);
                // The item is activated before SetData, so it is active (and, in subclasses,
                // hooked up) when it gets its data.
                EnableItem(item);
                item.SetData(DataList[index]);
            }
        }

        ///<summary>Puts each showing item back at its index's place (after the item size changed);
        /// refreshShowing also shows the items the new layout brings into view and recycles the rest.</summary>
        protected void RefreshItemPosition(bool refreshShowing)
        {
            for (int i = 0; i < ShowingItems.Count; i++)
            {
                PlaceItem(ShowingItems[i].transform as RectTransform, ShowingItems[i].GetIndex());
            }
            if (refreshShowing)
            {
                RefreshItem();
            }
        }

        ///<summary>把数据重新交给正在显示的 Item</summary>
        protected virtual void RefreshItemData()
        {
            for (int i = 0; i < ShowingItems.Count; i++)
            {
                int index = ShowingItems[i].GetIndex();
                if (index >= 0 && index < DataList.Count)
                {
                    ShowingItems[i].SetData(DataList[index]);
                }
            }
        }

        protected virtual void EnableItem(TItem item)
        {
            item.gameObject.SetActive(true);
        }

        protected virtual void DisableItem(TItem item)
        {
            item.gameObject.SetActive(false);
        }

        private void RecycleItem(TItem item)
        {
            ShowingItems.Remove(item);
            DisableItem(item);
            // Index -1 keeps a pooled item from ever matching a data index.
            item.SetIndex(-1);
            PoolItems.Add(item);
        }

        private TItem GetItem()
        {
            if (PoolItems.Count > 0)
            {
                TItem pooled = PoolItems[PoolItems.Count - 1];
                PoolItems.RemoveAt(PoolItems.Count - 1);
                return pooled;
            }
            // A new item is cloned from the template under the same parent, so it lands in
            // Content; a missing TItem component is added.
            RectTransform rt = Instantiate(ItemPrefabRT, ItemPrefabRT.parent, false);
            TItem item = rt.GetComponent<TItem>();
            if (item == null)
            {
                item = rt.gameObject.AddComponent<TItem>();
            }
            return item;
        }

        ///<summary>一行（竖向滚动）或一列（横向滚动）放几个 Item</summary>
        private int GetLineItemCount()
        {
            Rect view = ScrollRect.viewport.rect;
            if (ScrollRect.vertical)
            {
                // One spacing is added to the free width because n items need only n-1 gaps.
                // Example: width 500, paddings 10 and 10, item 100, spacing 20: (480 + 20) / 120 =
                // 4.17, so 4 per line; the result is at least 1 even when the view is narrower
                // than an item.
                return Mathf.Max(1, Mathf.FloorToInt((view.width - LeftPadding - RightPadding + ItemSpacing.x) / (ItemPrefabRT.rect.width + ItemSpacing.x)));
            }
            return Mathf.Max(1, Mathf.FloorToInt((view.height - TopPadding - BottomPadding + ItemSpacing.y) / (ItemPrefabRT.rect.height + ItemSpacing.y)));
        }

        private void GetShowRange(out int first, out int last)
        {
            int lineCount = GetLineItemCount();
            Vector2 contentPos = ScrollRect.content.anchoredPosition;
            Rect view = ScrollRect.viewport.rect;
            float begin, length, padding, step;
            if (ScrollRect.vertical)
            {
                // With Content anchored at the top, anchoredPosition.y grows as it scrolls down;
                // horizontally Content moves left, so x is negated to get the distance scrolled.
                begin = contentPos.y;
                length = view.height;
                padding = TopPadding;
                step = ItemPrefabRT.rect.height + ItemSpacing.y;
            }
            else
            {
                begin = -contentPos.x;
                length = view.width;
                padding = LeftPadding;
                step = ItemPrefabRT.rect.width + ItemSpacing.x;
            }
            // A zero or negative step would break the division below, so 1 is used instead.
            if (step <= 0) step = 1;
            // Example: begin 250, padding 10, step 120, length 400, OffsetItem 1: firstLine =
            // floor(240 / 120) - 1 = 1, lastLine = floor(640 / 120) + 1 = 6; with 4 per line,
            // first = 4 and last = 27.
            int firstLine = Mathf.Max(0, Mathf.FloorToInt((begin - padding) / step) - OffsetItem);
            int lastLine = Mathf.FloorToInt((begin + length - padding) / step) + OffsetItem;
            first = firstLine * lineCount;
            last = (lastLine + 1) * lineCount - 1;
        }

        ///<summary>Item 放到它的行列：Content 的左上角为原点</summary>
        private void PlaceItem(RectTransform rt, int index)
        {
            int lineCount = GetLineItemCount();
            int line = index / lineCount;
            int inLine = index % lineCount;
            // Vertically a line is a row and the position in it a column; horizontally it is the
            // other way round.
            int column = ScrollRect.vertical ? inLine : line;
            int row = ScrollRect.vertical ? line : inLine;
            rt.anchorMin = new Vector2(0, 1);
            rt.anchorMax = new Vector2(0, 1);
            rt.pivot = new Vector2(0, 1);
            // Top-left anchors and pivot put the origin at Content's top-left, so y goes negative
            // downward. Example: index 5, 4 per line, vertical: row 1, column 1, so x =
            // LeftPadding + (width + spacing.x) and y = -(TopPadding + height + spacing.y).
            rt.anchoredPosition = new Vector2(LeftPadding + column * (ItemPrefabRT.rect.width + ItemSpacing.x),
                -(TopPadding + row * (ItemPrefabRT.rect.height + ItemSpacing.y)));
        }
    }
}
