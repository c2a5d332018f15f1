/*
 * Event data that pairs a file and a page with a list of ints, with every property publicly
 * settable.
 */
using System;
using System.Collections.Generic;
using PriviZo.ActionComponent;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTFile;
using PriviZo.PPTPage;

namespace GalroRo
{
    public class KnowledgeCardEventArgs : EventArgs
    {
        private FileInstance file = null;
        public FileInstance File
        {
            get { return file; }
            set { file = value; }
        }

        private PageInstance page = null;
        public PageInstance Page
        {
            get { return page; }
            set { page = value; }
        }

        /// <summary>
        /// Has no initializer, so it stays null until assigned. Unlike the item lists in the other
        /// classes, it is not created empty.
        /// </summary>
        private List<int> listIndexs;
        public List<int> Indexs
        {
            get { return listIndexs; }
            set { listIndexs = value; }
        }
    }
}
