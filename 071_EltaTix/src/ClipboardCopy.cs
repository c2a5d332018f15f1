/*
 * Copies or cuts the selected page items, or whole pages, to the shared clipboard as deep copies
 * of their data. Item copies also carry the current page's actions that target those items. Each
 * item is synced before copying so the clipboard holds its current state. A cut copies first, then
 * records an undo operation and removes the originals from the current file. One lazily created
 * instance is shared.
 */
using System.Collections.Generic;
using System.Linq;

using EltaTix.UndoRedoOperations;
using ND3DPPTCommon;
using GalroRo;
using SylaTec;

using PriviZo.Clipboard;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTPage;
using PriviZo.UndoRedo;

using Autofac;
using PriviZo.ActionComponent;
using DataConvertHelper = SylaTec.DataConvertHelper;

namespace EltaTix
{
    internal class ClipboardCopy
    {
        private static ClipboardCopy instance = null;

        private static object locker = new object();

        /// <summary>
        /// Lazy singleton with a double-checked lock, so concurrent first calls still create a
        /// single instance.
        /// </summary>
        public static ClipboardCopy Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new ClipboardCopy();
                        }
                    }
                }
                return instance;
            }
        }

        private ClipboardCopy() { }

        /// <summary>
        /// Copies the current selection, excluding the selected AI object. It returns false when
        /// nothing was left to copy, which includes a null or empty selection.
        /// </summary>
        public bool CopyItems()
        {
            ProfilerLog.StartRecord("复制元素");

            var itemSelection = DependencyInjection.Container.Resolve<ItemSelection>();
            List<BaseInstance> items = itemSelection.GetSelectedItems();

            if (AIManager.Instance.IsSelected)
            {
                if (items != null &&
                    items.Count > 0 &&
                    items.Contains(AIManager.Instance.CurrentAI))
                    items.Remove(AIManager.Instance.CurrentAI);
            }

            // Passes false so that the private overload does not open a second profiler record
            // inside this one.
            CopyItems(items, false);

            ProfilerLog.EndRecord();

            return items != null && items.Count > 0;
        }

        /// <summary>
        /// The deletion is reported to ArtificialOperationItem before the items are removed, while
        /// they still belong to the page.
        /// </summary>
        public void CutItems()
        {
            ProfilerLog.StartRecord("剪切元素");

            var itemSelection = DependencyInjection.Container.Resolve<ItemSelection>();
            List<BaseInstance> items = itemSelection.GetSelectedItems();

            if (AIManager.Instance.IsSelected)
            {
                if (items != null &&
                    items.Count > 0 &&
                    items.Contains(AIManager.Instance.CurrentAI))
                    items.Remove(AIManager.Instance.CurrentAI);
            }

            CopyItems(items, false);          

            if (FileManager.Instance.CurrentFile != null &&
                FileManager.Instance.CurrentFile.CurrentPage != null &&
                items != null &&
                items.Count > 0)
            {
                DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnDeleteItems(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, items);
                FileManager.Instance.RemoveItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, items); 
            }

            ProfilerLog.EndRecord();
        }

        /// <summary>
        /// Public entry for an explicit item list; it wraps the copy in its own profiler record.
        /// </summary>
        public void CopyItems(List<BaseInstance> items)
        {
            CopyItems(items, true);
        }

        /// <summary>
        /// The clipboard list holds the item data first, then the matching action data. Items whose
        /// data copy is not a BaseData are skipped, but their actions are still included because
        /// action matching uses every item's id.
        /// </summary>
        private void CopyItems(List<BaseInstance> items, bool profierLog)
        {
            if (profierLog)
                ProfilerLog.StartRecord("复制元素");

            if (items != null && items.Count > 0)
            {
                var listCopyItems = new List<object>();

                for (int i = 0; i < items.Count; i++)
                {
                    var item = items[i];

                    if (item != null)
                    {
                        item.SyncData();
                        var data = DataConvertHelper.CopyTargetObject(item.Data) as BaseData;

                        if (data != null)
                        {
                            listCopyItems.Add(data);
                        }
                    }
                }

                //添加动作
                if (FileManager.Instance.CurrentFile != null &&
                    FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    var actionDatas = FileManager.Instance.GetActions(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage);
                    if (actionDatas != null)
                    {
                        // For example, copying items with ids A and B takes every action on the
                        // page whose itemId is A or B, copied through ActionHelper.
                        var itemIds = items.Select(itemx => itemx.Data.Id).ToList();
                        actionDatas.ForEach(actionData =>
                        {
                            if (itemIds.Contains(actionData.itemId))
                            {
                                var newActionData = ActionHelper.CopyActionData(actionData);
                                listCopyItems.Add(newActionData);
                            }
                        });
                    }
                }

                if (listCopyItems.Count > 0)
                {
                    if (FileManager.Instance.CurrentFile != null &&
                        FileManager.Instance.CurrentFile.CurrentPage != null)
                    {
                        //粘贴组
                        ClipboardPasteRule.Instance.AddPasteGroup(FileManager.Instance.CurrentFile.CurrentPage.PageID, items);
                    }
                    ClipboardPasteRule.Instance.RefreshPasteGroup();

                    // Nothing is added to the clipboard when no data or action copies were
                    // produced.
                    ClipboardManager.Instance.Add(listCopyItems);
                }
            }

            if (profierLog)
                ProfilerLog.EndRecord();
        }

        public void CopyPages(List<PageInstance> listPages)
        {
            CopyPages(listPages, true);
        }

        /// <summary>
        /// Pages are synced and deep-copied in list order. A page whose copy is not a BaseData is
        /// skipped.
        /// </summary>
        private void CopyPages(List<PageInstance> listPages, bool profierLog)
        {
            if (profierLog)
                ProfilerLog.StartRecord("复制页面");

            if (listPages != null && listPages.Count > 0)
            {
                var listCopyPages = new List<object>();

                for (int i = 0; i < listPages.Count; i++)
                {
                    var page = listPages[i];
                    page.SyncData();
                    var data = DataConvertHelper.CopyTargetObject(page.Data) as BaseData;
                    if (data != null)
                    {
                        listCopyPages.Add(data);
                    }
                }

                if (listCopyPages.Count > 0)
                {
                    ClipboardManager.Instance.Add(listCopyPages);
                }
            }

            if (profierLog)
                ProfilerLog.EndRecord();
        }

        public void CutPages(List<PageInstance> listPages)
        {
            ProfilerLog.StartRecord("剪切页面");

            CopyPages(listPages, false);

            if (FileManager.Instance.CurrentFile != null &&
                listPages != null && listPages.Count > 0)
            {
                // The undo operation is built from the same list before RemovePage runs, so it can
                // restore those pages.
                UndoRedoPageDelete opaRemove = new UndoRedoPageDelete(FileManager.Instance.CurrentFile, listPages);
                UndoRedoManager.Instance.AddOperation(opaRemove);

                FileManager.Instance.RemovePage(FileManager.Instance.CurrentFile, listPages);
            }

            ProfilerLog.EndRecord();
        }
    }
}
