/*
 * Event data for removed pages: the file, the removed PageInstance list and a separate list of
 * ints.
 */
using System;
using System.Collections.Generic;
using PriviZo.PPTFile;
using PriviZo.PPTPage;

namespace GalroRo
{
    public class PageRemoveEventArgs : EventArgs
    {
        private FileInstance file = null;

        public FileInstance File
        {
            get { return file; }
            set { file = value; }
        }

        private List<PageInstance> pages = null;
        public List<PageInstance> Pages
        {
            get { return pages; }
            set { pages = value; }
        }

        /// <summary>
        /// Null by default. Its length and order are not tied to Pages by this class.
        /// </summary>
        private List<int> indexs = null;

        public List<int> Indexs
        {
            get { return indexs; }
            set { indexs = value; }
        }
    }
}
