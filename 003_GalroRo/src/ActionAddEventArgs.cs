/*
 * Event data for adding actions: it holds the file, the page, a list of ActionData and a separate
 * list of ints. Each setter stores the reference as given, with no copy and no checks.
 */
using System;
using System.Collections.Generic;
using PriviZo.ActionComponent;
using PriviZo.PPTFile;
using PriviZo.PPTPage;

namespace GalroRo
{
    public class ActionAddEventArgs : EventArgs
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

        private List<ActionData> listActions = null;
        public List<ActionData> Actions
        {
            get { return listActions; }
            set { listActions = value; }
        }

        /// <summary>
        /// Starts null like Actions. Nothing here ties its length or order to Actions, so handlers
        /// should check both.
        /// </summary>
        private List<int> listActionIndexs = null;

        public List<int> ActionIndexs
        {
            get { return listActionIndexs; }
            set { listActionIndexs = value; }
        }
    }
}
