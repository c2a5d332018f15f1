/*
 * Event data for adding items to a page: the file, the page, a list of BaseInstance items and a
 * list of ActionData.
 */
using System;
using System.Collections.Generic;
using PriviZo.ActionComponent;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTFile;
using PriviZo.PPTPage;

namespace GalroRo
{
    public class ItemAddEventArgs : EventArgs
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
        /// Both lists start empty rather than null, so handlers can iterate them at once. A setter
        /// can still replace either list with null.
        /// </summary>
        private List<BaseInstance> listItems = new List<BaseInstance>();
        public List<BaseInstance> Items
        {
            get { return listItems; }
            set { listItems = value; }
        }

        /// <summary>
        /// Not tied to Items. The two lists can differ in count and order.
        /// </summary>
        private List<ActionData> listActions = new List<ActionData>();
        public List<ActionData> Actions
        {
            get { return listActions; }
            set { listActions = value; }
        }
    }
}
