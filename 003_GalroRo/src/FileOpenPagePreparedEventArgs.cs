/*
 * Event data for one prepared page while a file opens: the file, the page's index and the page
 * itself.
 */
using System;
using PriviZo.PPTFile;
using PriviZo.PPTPage;

namespace GalroRo
{
    public class FileOpenPagePreparedEventArgs : EventArgs
    {
        /// <summary>
        /// Has no initializer but still starts null, as reference fields do.
        /// </summary>
        private FileInstance file;

        public FileInstance File
        {
            get { return file; }
            set { file = value; }
        }

        /// <summary>
        /// Defaults to -1, which no list index can hold, so -1 marks an index that was never set.
        /// </summary>
        private int pageIndex = -1;

        public int PageIndex
        {
            get { return pageIndex; }
            set { pageIndex = value; }
        }

        private PageInstance page = null;

        public PageInstance Page
        {
            get { return page; }
            set { page = value; }
        }
    }
}
