/*
 * Undoes and redoes deleting pages from a file. The constructor records each page's index in the
 * file and the current page at construction time. Redo removes the pages, while Undo reinserts
 * them at those indexes, switches back to that current page and reapplies each page's show flag;
 * both do nothing if the file, the page list or the index list is null or empty.
 */
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.UndoRedo;
using GalroRo;
using System.Collections.Generic;

namespace EltaTix.UndoRedoOperations
{
    class UndoRedoPageDelete : UndoRedoOperation
    {
        private FileInstance fileInstance;
        private List<PageInstance> listPages;
        private PageInstance currentPage = null;
        /// <summary>
        /// One index per non-null page, in page-list order, read through GetPageIndex when the
        /// operation is built.
        /// </summary>
        private List<int> listPageIndexs = new List<int>();

        public UndoRedoPageDelete(FileInstance file, List<PageInstance> pages)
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

        public override void Redo()
        {
            if (this.fileInstance != null && this.listPages != null && this.listPages.Count > 0 && this.listPageIndexs != null && this.listPageIndexs.Count > 0)
            {
                FileManager.Instance.RemovePage(this.fileInstance, this.listPages);
            }
        }

        /// <summary>
        /// Order matters: pages are inserted at their recorded indexes, the recorded current page
        /// is restored, and then show flags are reapplied.
        /// </summary>
        public override void Undo()
        {
            if (this.fileInstance != null && this.listPages != null && this.listPages.Count > 0 && this.listPageIndexs != null && this.listPageIndexs.Count > 0)
            {
                FileManager.Instance.InsertPage(this.fileInstance, this.listPages, this.listPageIndexs);
                if (this.currentPage != null)
                {
                    FileManager.Instance.SwitchCurrentPage(this.fileInstance, this.currentPage);
                }

                // Each page's IsShow value is read after reinsertion and passed back to
                // SetPageDisplayHide in page order, so the display state is reapplied together
                // with the inserted pages.
                List<bool> listHideInfo = new List<bool>();
                foreach (var pageInstance in this.listPages)
                {
                    listHideInfo.Add(pageInstance.IsShow);
                }
                FileManager.Instance.SetPageDisplayHide(this.listPages, listHideInfo);
            }
        }

    }
}
