/*
 * Extends the list tree that shows PageViewItem rows for slides. Presses on the viewport or on the
 * content area become a row selection through Choose, which reads Ctrl and Shift from the keyboard
 * and stores the clicked row as a blank-area anchor. SelectItem later uses that anchor to widen a
 * Shift range by one neighbouring row. Drag begin and end hooks hide and restore row numbers and
 * reload the thumbnails of dragged rows; afterwards they refresh visible thumbnails in a coroutine
 * and renumber every page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using SylaTec;
using ND3DPPTCommon;
using GalroRo;
using SylaTec.LO;

namespace EltaTix
{
    public class PageViewListTreeCtrl : UIListTreeCtrl
    {
        private Transform _viewportTrans = null;
        private Transform _contentTrans = null;

        /// <summary>
        /// Set by every click Choose handles and cleared by ResetBlankArea; with the next two
        /// fields it forms the anchor that SelectItem reads.
        /// </summary>
        private bool _isSelectingBlankArea = false;         // 正在选择尾部空白区域
        private PageViewItem _blankAreaDragItem = null;     // 尾部空白区域拖拽目标
        /// <summary>
        /// True only when the press was on the first active row, because OnPointDownContent sets it
        /// just for that row.
        /// </summary>
        private bool _blankIsPrev = false;                  // 尾部空白区域，存储鼠标是上半部分，还是下半部分
        private bool _isSelecting = false;                  // 正在选中
        /// <summary>
        /// True when the last click handled by Choose was made without Shift.
        /// </summary>
        private bool _isNotShift = false;                   // 最后一次点击是否按住了shift键

        private int numberDelet = 0;


        /// <summary>
        /// 页面视图的Rect
        /// </summary>
        public RectTransform PgViewRectTrans { get => _pgViewRectTrans; set => _pgViewRectTrans = value; }

        private RectTransform _pgViewRectTrans;

        /// <summary>
        /// Both Viewport and Content are found by a deep name search and get pointer-down
        /// listeners. The right padding is changed only if PgViewRectTrans is already assigned when
        /// Awake runs; it becomes that width minus 200 scaled units, so a width of 400 with a
        /// scaled 200 gives 200.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // 视口
            _viewportTrans = ExtensionMethod.FindDeepChild(gameObject.transform, "Viewport", true);
            // 获取视口点击事件
            PointerDownEventListener.Get(_viewportTrans.gameObject).AddListener(OnPointDownViewport);

            // 内容容器最右端留出空间
            _contentTrans = ExtensionMethod.FindDeepChild(gameObject.transform, "Content", true);
            if (_contentTrans != null)
            {
                VerticalLayoutGroup layoutGroup = _contentTrans.GetComponent<VerticalLayoutGroup>();
                if (layoutGroup != null)
                {
                    if (_pgViewRectTrans != null)
                    {
                        RectOffset padding = layoutGroup.padding;

                        // 留出底部容器的宽度的空间
                        padding.right = (int)(_pgViewRectTrans.sizeDelta.x - UIResolutionHelper.CalUILengthByRes(AppManager.MainWindowHandle, 200f, 1600f));
                    }
                }
            }
             
            // 获取内容容器点击事件
            PointerDownEventListener.Get(_contentTrans.gameObject).AddListener(OnPointDownContent);
        }

        /// <summary>
        /// 增加选中项的重写
        /// </summary>
        public override void SelectItem(UTreeData uTreeData, bool ctrl, bool shift)
        {
            // If the last click came from Choose without Shift and this is a plain Shift
            // selection, a neighbour of the anchor is selected first. A row above the anchor adds
            // the row before the anchor, but only when the anchor click was above it. A row below
            // adds the row after it, but only when the click was not above it. For example, anchor
            // 5 with blankIsPrev true and a Shift click on 2 first selects 4 plainly.
            bool isSelectingBlankArea = false;
            if (_isSelectingBlankArea
                && _isNotShift
                && !ctrl
                && shift)
            {
                if (_blankAreaDragItem != null)
                {
                    int curIndex = GetTreeItemIndex(uTreeData.id);
                    int endIndex = GetTreeItemIndex(_blankAreaDragItem.treeData.id);

                    if (curIndex < endIndex)
                    {
                        if (_blankIsPrev && endIndex > 0)
                        {
                            // Tree item indexes are used as sibling indexes under Content, so the
                            // two orders must match; the inner call passes no Shift, so it cannot
                            // re-enter this branch.
                            SelectItem(_contentTrans.GetChild(endIndex - 1).GetComponent<PageViewItem>() as UTreeItem, false, false);
                        }
                    }
                    else if (curIndex > endIndex)
                    {
                        if (!_blankIsPrev && endIndex + 1 < ItemList.Count)
                        {
                            SelectItem(_contentTrans.GetChild(endIndex + 1).GetComponent<PageViewItem>() as UTreeItem, false, false);
                        }
                    }

                    isSelectingBlankArea = true;    // 标记
                }
            }

            // Selections not made from Choose, and any plain Shift selection, clear the anchor;
            // Choose sets the anchor again after its own SelectItem call returns.
            if (!_isSelecting || (!ctrl && shift))
            {
                ResetBlankArea(); // 重置标志位
            }

            base.SelectItem(uTreeData, ctrl, shift);

            if (isSelectingBlankArea)
            {
                // The extra neighbour selection can add an ID out of order, so the list is sorted
                // to keep the selected IDs ascending.
                multiselectItemIdList.Sort();
            }
        }

        public override void SelectAll()
        {
            base.SelectAll();

            // Selecting all has no anchor row, so the blank-area state is cleared.
            ResetBlankArea(); // 重置标志位
        }

        private void OnPointDownViewport(PointerEventData eventData)
        {
            // Presses during a drag and middle-button presses are ignored.
            if (isDragging || Input.GetMouseButtonDown(2))
            {
                return;
            }

            int childCount = _contentTrans.childCount;
            if (childCount > 0)
            {
                // 单选默认选中最后一张
                Choose(childCount - 1, false);
            }
        }

        private void OnPointDownContent(PointerEventData eventData)
        {
            if (isDragging || Input.GetMouseButtonDown(2))
            {
                return;
            }

            RectTransform rect = _contentTrans as RectTransform;

            int childCount = rect.childCount;
            if (childCount > 0)
            {
                int selectIndex = -1;
                bool blankIsPrev = false;
                VerticalLayoutGroup layoutGroup = rect.GetComponent<VerticalLayoutGroup>();
                Vector2 localPoint;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, eventData.position, eventData.pressEventCamera, out localPoint);
                // The absolute local y is the distance below the top of Content, minus the top
                // padding. With padding 10, rows 100 high and spacing 20, a press 250 down leaves
                // 240. The first row brings it to 140, the second (height plus spacing) to 20, and
                // the third to -100, so index 2 is chosen with blankIsPrev false.
                float dis = Mathf.Abs(localPoint.y);

                dis -= layoutGroup.padding.top;

                // 遍历所有子节点，分两个情况：
                //  1. 鼠标移动在子节点上或者子子节点上
                //  2. 鼠标移动在空白处（上下半部分分开讨论）
                bool isOnTop = true;
                // Inactive children are skipped, and the sibling index of the last active child
                // counted is kept, so a press below all rows picks the last active row.
                for (int i = 0; i < childCount; i++)
                {
                    var child = rect.GetChild(i);
                    if (child.gameObject.activeSelf)
                    {
                        float curHeight = (child as RectTransform).rect.height;
                        float halfHeight = curHeight * 0.5f;

                        selectIndex = child.GetSiblingIndex();

                        if (isOnTop)
                        {
                            dis -= curHeight;
                            blankIsPrev = true;
                        }
                        else
                        {
                            // Rows after the first also take away the spacing above them, so a
                            // press in a gap counts toward the row below the gap.
                            dis -= curHeight + layoutGroup.spacing;
                            blankIsPrev = false;
                        }

                        // 已经找到一个子节点，停止
                        if (dis <= 0)
                        {
                            break;
                        }

                        isOnTop = false;
                    }
                }

                if (selectIndex >= 0)
                {
                    // 防止异常
                    if (selectIndex >= childCount)
                    {
                        selectIndex = childCount - 1;
                        blankIsPrev = false;
                    }

                    Choose(selectIndex, blankIsPrev);
                }
            }
        }

        private void Choose(int selectIndex, bool blankIsPrev)
        {
            int count = _contentTrans.childCount;
            if (selectIndex < count)
            {
                _isSelecting = true;

                // Ctrl wins when both keys are held; _isSelecting is true during the selection so
                // SelectItem keeps the anchor unless the call is a plain Shift selection.
                bool isCtrl = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
                bool isShift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
                PageViewItem pageItem = _contentTrans.GetChild(selectIndex).GetComponent<PageViewItem>();

                if (isCtrl)
                {
                    SelectItem(pageItem, true, false);
                }
                else if (isShift)
                {
                    SelectItem(pageItem, false, true);

                    if (_isSelectingBlankArea)
                    {
                        multiselectItemIdList.Sort();
                    }
                }
                else
                {
                    SelectItem(pageItem, false, false);
                }

                _isSelecting = false;

                // Every handled click becomes the new anchor, Shift clicks included, and
                // _isNotShift records whether Shift was up.
                _isSelectingBlankArea = true;
                _blankAreaDragItem = pageItem;
                _blankIsPrev = blankIsPrev;
                _isNotShift = !isShift;
            }
        }

        /// <summary>
        /// 重置尾部空白区域相关的标志位
        /// </summary>
        private void ResetBlankArea()
        {
            // _isNotShift is not touched; the next Choose overwrites it.
            _isSelectingBlankArea = false;
            _blankAreaDragItem = null;
            _blankIsPrev = false;
        }

        /// <summary>
        /// 强制重新布局
        /// 因为替换Item的时候，ContentSizeFitter未必会立即处理
        /// </summary>
        public void RebuildLayout()
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(_contentTrans as RectTransform);
        }

        /// <summary>
        /// 刷新所有页面序号
        /// </summary>
        public void RefreshNumber()
        {
            // Only roots whose tree item is a PageViewItem use up a number, so roots that are a
            // page, something else, then a page get 1 and 2.
            if (TreeRootList != null && TreeRootList.Count > 0)
            {
                int number = 1;

                for (int i = 0; i < TreeRootList.Count; i++)
                {
                    PageViewItem tempObj = TreeRootList[i].treeItem as PageViewItem;
                    if (tempObj != null)
                    {
                        tempObj.SetNumber(number);

                        number += 1;

                    }

                }
            }

        }

        /// <summary>
        /// 刷新所有页面缩略图
        /// </summary>
        public void RefreshThumbnail()
        {
            if ((null != TreeRootList) && (TreeRootList.Count > 0))
            {
                // The refresh runs as a coroutine so it happens after the current frame instead of
                // inside the caller.
                Task.CreateTask(DoRefreshThumbnail(), true);
            }
        }

        private IEnumerator DoRefreshThumbnail()
        {
            // Waits one frame before reading IsVisiable on each row.
            yield return null;

            try
            {
                if (TreeRootList != null)
                {
                    for (int i = 0; i < TreeRootList.Count; i++)
                    {
                        PageViewItem item = TreeRootList[i].treeItem as PageViewItem;
                        // Only visible rows with a PageInstance get a new snapshot; hidden rows
                        // ask for theirs in OnVisible.
                        if (item != null && item.IsVisiable)
                        {
                            if (item.treeData != null && item.treeData.data != null && item.treeData.data is PageInstance)
                            {
                                PageInstance page = item.treeData.data as PageInstance;
                                SnapshotHelper.SnapshotPageImmediately(page);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An exception stops the loop for the remaining rows and is logged, not passed on.
                LogHelper.LogError(e, "");
            }
        }

        /// <summary>
        /// 场景视图获取焦点
        /// </summary>
        public void OnFocuseScene()
        {
            // Reduces the selection to one row: the first selected row when IsSelectAll and
            // isCtrlA are both set, otherwise the last one. Nothing happens when no row is
            // selected.
            List<UTreeItem> selectItems = GetSelectItems();
            if (selectItems != null)
            {
                if (selectItems.Count > 0)
                {
                    if (IsSelectAll && isCtrlA)
                    {
                        SelectItem(GetFirstSelectItem(), false, false);
                    }
                    else
                    {
                        SelectItem(GetLastSelectItem(), false, false);
                    }


                }
            }
        }

        /// <summary>
        /// 开始拖代事件处理
        /// </summary>
        protected override void OnItemBeginDragHandler(UIDragItem dragItem, PointerEventData eventData)
        {
            base.OnItemBeginDragHandler(dragItem, eventData);

            // Styles change only if the base call actually started a drag. Each selected row is
            // assumed to carry a PageViewItem.
            if (isDragging)
            {
                // 处理选中状态下的所有页面
                List<UTreeItem> selectItems = GetSelectItems();
                if (selectItems != null)
                {
                    if (selectItems.Count > 0)
                    {
                        for (int i = 0; i < selectItems.Count; i++)
                        {
                            PageViewItem item = selectItems[i].GetComponent<PageViewItem>();
                            item.SetDraggingStyle();
                        }

                        // 重新加载拖拽中页面的缩略图
                        Transform parent = selectItems[0].transform.parent;
                        if (parent != null)
                        {
                            int parentChildCnt = parent.childCount;
                            for (int i = 0; i < parentChildCnt; i++)
                            {
                                PageViewItem childItem = parent.GetChild(i).GetComponent<PageViewItem>();
                                if (childItem != null)
                                {
                                    // Only the last draggingOffsetCount children reload their
                                    // thumbnail, because rows skip loading in OnVisible while a
                                    // drag runs; with 10 children and an offset of 3, children 7
                                    // to 9 reload.
                                    if (i >= parentChildCnt - draggingOffsetCount)  // 探测到正在拖拽中的页面
                                    {
                                        childItem.LoadResource();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 结束拖代事件处理
        /// </summary>
        protected override void OnItemEndDragHandler(UIDragItem dragItem, PointerEventData eventData)
        {
            bool isEndDrag = false;
            // Captured before the base call so the cleanup below depends on the state at the
            // moment the drag ended.
            isEndDrag = isDragging;
            base.OnItemEndDragHandler(dragItem, eventData);

            if (isEndDrag)
            {
                try
                {
                    // 处理选中状态下的所有页面
                    List<UTreeItem> selectItems = GetSelectItems();
                    if (selectItems != null)
                    {
                        for (int i = 0; i < selectItems.Count; i++)
                        {
                            PageViewItem item = selectItems[i].GetComponent<PageViewItem>();
                            item.SetOnDragEndStyle();
                        }
                    }


                    // Visible thumbnails are refreshed and all numbers recomputed from the
                    // TreeRootList order once the drop is done.
                    RefreshThumbnail();
                    RefreshNumber();
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e, "");
                }
            }
        }

        /// <summary>
        /// 增加树节点
        /// </summary>
        protected override void OnItemAdd(UTreeItem item)
        {
            base.OnItemAdd(item);


        }

        /// <summary>
        /// 删除树节点
        /// </summary>
        /// <param name="item"></param>
        protected override void OnItemRemove(UTreeItem item)
        {
            base.OnItemRemove(item);
        }
    }
}
