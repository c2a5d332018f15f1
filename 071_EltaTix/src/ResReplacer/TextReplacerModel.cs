/*
 * Holds the state and operations behind the text find and replace feature, working through one
 * replace handler and one undo handler given at construction. Replace and ReplaceAll edit text
 * through the handler's text conversion and bracket the edits with an undo record. SearchNext
 * walks the current page's items from the selected one and wraps around, selecting the first item
 * with a match. The handler's ItemInstance is set before every call, since one handler serves all
 * items.
 */
using Autofac;
using PriviZo.FlyingText3D.ItemText;
using GalroRo;
using PriviZo.FlyingText3D;
using SylaTec;
using System;
using System.Collections.Generic;
using PriviZo.DataProvider.BaseData;

namespace EltaTix.ResReplacer
{
    public class TextReplacerModel : ITextReplacerModel
    {
        private string _searchContent;

        private IReplaceResHandler _replaceResHandler;
        private IUndoRedoResReplacerHandler _undoRedoHandler;

        public string SearchContent
        {
            get
            {
                return _searchContent;
            }

            set
            {
                // Listeners are notified only on an actual change and before the field is stored,
                // so a listener reading SearchContent during the event still sees the old value.
                if (_searchContent != value)
                {
                    if (OnSearchContentChangedEvent != null)
                    {
                        OnSearchContentChangedEvent(value);
                    }
                }
                _searchContent = value;
            }
        }

        public event Action<string> OnSearchContentChangedEvent;

        public TextReplacerModel(IReplaceResHandler replaceResHandler, IUndoRedoResReplacerHandler undoRedoResReplacerHandler)
        {
            _replaceResHandler = replaceResHandler;
            _undoRedoHandler = undoRedoResReplacerHandler;
        }

        public void Replace(string replaceContent)
        {
            if (_replaceResHandler is ITextConverter)
            {
                var converter = _replaceResHandler as ITextConverter;

                // Works on the current selection rather than the whole page. An empty origin is
                // passed because ConvertText replaces whatever is selected in a focused input and
                // uses the origin only for its null check.
                List<BaseInstance> selectedList = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
                if (selectedList != null)
                {
                    var param = new ConvertTextParam
                    {
                        originContent = string.Empty,
                        replaceContent = replaceContent
                    };

                    // Old items are captured before any edit and new items after all of them,
                    // giving one undo step for the whole selection.
                    if (_undoRedoHandler != null)
                    {
                        _undoRedoHandler.SetOldItems(selectedList);
                    }

                    for (int i = 0; i < selectedList.Count; i++)
                    {
                        var selectedItem = selectedList[i];
                        _replaceResHandler.ItemInstance = selectedItem;
                        converter.ConvertText(param);
                    }

                    if (_undoRedoHandler != null)
                    {
                        _undoRedoHandler.SetNewItems(selectedList);
                        _undoRedoHandler.Record();
                    }
                }
            }
        }

        public void ReplaceAll(string originContent, string replaceContent)
        {
            if (_replaceResHandler is ITextConverter)
            {
                var converter = _replaceResHandler as ITextConverter;
                // ReplaceAll covers every item on the current page, not just the selection.
                List<BaseInstance> itemList = FileManager.Instance.CurrentFile.CurrentPage.ListItems;
                if (itemList != null)
                {
                    var param = new ConvertTextParam
                    {
                        originContent = originContent,
                        replaceContent = replaceContent
                    };
                    int searchCount = 0;

                    int completedCount = 0;
                    int itemListCount = itemList.Count;
                    //记录操作前的Item
                    if (_undoRedoHandler != null)
                    {
                        _undoRedoHandler.SetOldItems(itemList);
                    }
                    for (int index = 0; index < itemListCount; index++)
                    {
                        var item = itemList[index];
                        _replaceResHandler.ItemInstance = item;

                        // ConvertAllText calls back for every item, text or not, so completedCount
                        // reaches itemListCount and the summary alert shows exactly once, after
                        // the last item; an empty page shows none. Callbacks run during the call,
                        // so the totals are complete before the undo record below.
                        converter.ConvertAllText(param, (count, itemInstance) => {
                            searchCount += count;
                            completedCount++;

                            if (completedCount == itemListCount)
                            {
                                // Reports either that nothing was found or the total number of
                                // replacements across all items.
                                string text = searchCount == 0 ? "无法找到您所替换的内容" : $"已完成搜索,替换{searchCount}处";
                                ReplaceResUtility.ShowAlertBox(text);
                            }

                        });
                    }

                    if (_undoRedoHandler != null)
                    {
                        _undoRedoHandler.SetNewItems(itemList);
                        _undoRedoHandler.Record();
                    }
                }
            }
        }

        public void SearchNext(string searchContent)
        {
            if (_replaceResHandler is ITextSearcher)
            {
                var searcher = _replaceResHandler as ITextSearcher;
                var itemSelection = DependencyInjection.Container.Resolve<ItemSelection>();
                List<BaseInstance> selectedItemList = itemSelection.GetSelectedItems();
                List<BaseInstance> pageItemList = FileManager.Instance.CurrentFile.CurrentPage.ListItems;
                // A -1 index (an empty page, or the chosen selected item not on this page) ends
                // the search without an alert.
                int index = GetFirstSearchItemIndex(selectedItemList, pageItemList);
                if (index > -1 && index < pageItemList.Count)
                {
                    if (pageItemList != null)
                    {
                        bool isFind = false;
                        //查找被选中的顺序块之后的Item
                        for (int i = index; i < pageItemList.Count; i++)
                        {
                            var item = pageItemList[i];
                            if (item is ItemText)
                            {
                                int cursor = 0;

                                ItemText itemText = item as ItemText;
                                FlyingText3DInput input = itemText.Root?.GetComponent<FlyingText3DInput>();
                                // In a focused input the search resumes after the larger selection
                                // end, so repeated calls step past the current match; unfocused
                                // items are searched from the start.
                                if (input != null && input.IsFocus)
                                {
                                    //获得最大光标
                                    int start = input.selectionAnchorPosition;
                                    int end = input.selectionFocusPosition;
                                    int max = Math.Max(start, end);
                                    cursor = max;
                                }

                                _replaceResHandler.ItemInstance = item;
                                if (searcher.Search(searchContent, cursor))
                                {
                                    isFind = true;
                                    itemSelection.Select(new List<BaseInstance>() { item });
                                    break;
                                }
                            }
                        }
                        //查找被选中的顺序块之前的Item
                        if (!isFind)
                        {
                            // The wrap pass runs up to and including the start item, searching it
                            // again from the start to catch matches before the cursor. For items
                            // A, B, C with B focused and selection 3..7, the order is B from 7,
                            // then C, then A and B from 0.
                            for (int i = 0; i <= index; i++)
                            {
                                var item = pageItemList[i];
                                // Non-text items are passed to Search too; it returns false for
                                // them.
                                _replaceResHandler.ItemInstance = item;
                                if (searcher.Search(searchContent, 0))
                                {
                                    isFind = true;
                                    itemSelection.Select(new List<BaseInstance>() { item });
                                    break;
                                }
                            }
                        }

                        if (!isFind)
                        {
                            string text = "无法找到您查找的内容";
                            ReplaceResUtility.ShowAlertBox(text);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the first text item in the selection; when none of the selected items is text, the
        /// loop leaves the last selected item. Its position is found by reference on the page: no
        /// selection gives 0, and an empty page or an item not on the page gives -1.
        /// </summary>
        private int GetFirstSearchItemIndex(List<BaseInstance> selectedItemList, List<BaseInstance> pageItemList)
        {
            int index = -1;
            BaseInstance firstItem = null;
            if (selectedItemList != null && selectedItemList.Count > 0)
            {
                //获得用于查找的第一个Item
                for (int i = 0; i < selectedItemList.Count; i++)
                {
                    firstItem = selectedItemList[i];
                    if (firstItem is ItemText)break;
                }
            }

            if (pageItemList != null && pageItemList.Count > 0)
            {
                if (firstItem != null)
                {
                    //根据Item查找索引
                    for (int i = 0; i < pageItemList.Count; i++)
                    {
                        if (firstItem == pageItemList[i])
                        {
                            index = i;
                            break;
                        }
                    }
                }
                else
                {
                    //默认为页所有Item的首个
                    index = 0;
                }
            }

            return index;
        }
    }
}
