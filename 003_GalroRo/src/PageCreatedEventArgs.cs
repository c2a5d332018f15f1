/*
 * Event data for created pages. It holds the file and a list of PageInstance, both null until set.
 */
using System;
using System.Collections.Generic;
using PriviZo.PPTFile;
using PriviZo.PPTPage;

namespace GalroRo
{
    public class PageCreatedEventArgs : EventArgs
    {
        private FileInstance file = null;

        public FileInstance File
        {
            get { return file; }
            set { file = value; }
        }

        /// <summary>
        /// Not initialized, so handlers must check for null before iterating.
        /// </summary>
        private List<PageInstance> pages = null;

        public List<PageInstance> Pages
        {
            get { return pages; }
            set { pages = value; }
        }
    }
}
