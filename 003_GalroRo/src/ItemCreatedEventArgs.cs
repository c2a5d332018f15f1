/*
 * Event data for created items: the file, the page and a list of BaseInstance objects, all
 * publicly settable.
 */
using System;
using System.Collections.Generic;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTFile;
using PriviZo.PPTPage;

namespace GalroRo
{
    public class ItemCreatedEventArgs : EventArgs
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
        /// Starts as an empty list, so a handler iterating it needs no null check unless the setter
        /// assigns null.
        /// </summary>
        private List<BaseInstance> listItems = new List<BaseInstance>();
        public List<BaseInstance> Items
        {
            get { return listItems; }
            set { listItems = value; }
        }
    }
}
