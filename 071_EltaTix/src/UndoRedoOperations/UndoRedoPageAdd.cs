/*
 * Undoes and redoes adding pages to a file. The constructor records each page's index in the file
 * and the file's current page at construction time. Redo inserts the pages at those indexes and
 * switches back to that current page, while Undo removes the pages; both do nothing if the file,
 * the page list or the index list is null or empty.
 */
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.UndoRedo;
using GalroRo;
using System.Collections.Generic;

namespace EltaTix.UndoRedoOperations
{
    class UndoRedoPageAdd : UndoRedoOperation
    {
        private FileInstance fileInstance;
        private List<PageInstance> listPages;
        private PageInstance currentPage = null;
        /// <summary>
        /// Null pages are skipped when indexes are collected, so this list can be shorter than
        /// listPages.
        /// </summary>
        private List<int> listPageIndexs = new List<int>();

        public UndoRedoPageAdd(FileInstance file, List<PageInstance> pages)
        {
            this.fileInstance = file;
            this.listPages = pages;

            if (pages != null && pages.Count > 0)
            {
                for (int i = 0; i < pages.Count; i++)
                {
                    PageInstance page = pages[i];
                    if (page != null)
                    {
                        int index = FileManager.Instance.GetPageIndex(file, page);
                        this.listPageIndexs.Add(index);
                    }
                }
            }

            if (file != null && file.CurrentPage != null)
            {
                this.currentPage = file.CurrentPage;
            }
        }

        /// <summary>
        /// Reinserts the pages at their recorded indexes, then makes the page that was current at
        /// construction the current page again.
        /// </summary>
        public override void Redo()
        {
            if (this.fileInstance != null && this.listPages != null && this.listPages.Count > 0 && this.listPageIndexs != null && this.listPageIndexs.Count > 0)
            {
                FileManager.Instance.InsertPage(this.fileInstance, this.listPages, this.listPageIndexs);
                if (this.currentPage != null)
                {
                    FileManager.Instance.SwitchCurrentPage(this.fileInstance, this.currentPage);
                }
            }
        }

        public override void Undo()
        {
            if (this.fileInstance != null && this.listPages != null && this.listPages.Count > 0 && this.listPageIndexs != null && this.listPageIndexs.Count > 0)
            {
                FileManager.Instance.RemovePage(this.fileInstance, this.listPages);
            }
        }

    }
}
