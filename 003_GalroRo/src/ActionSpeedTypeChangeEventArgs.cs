/*
 * Event data for a change of action speed type: two ActionData lists, a file and a page. Setters
 * are internal, so only this assembly fills them in.
 */
using System;
using System.Collections.Generic;
using PriviZo.ActionComponent;
using PriviZo.PPTFile;
using PriviZo.PPTPage;

namespace GalroRo
{
    public class ActionSpeedTypeChangeEventArgs : EventArgs
    {
        private List<ActionData> listActions = null;
        public List<ActionData> Actions
        {
            get { return listActions; }
            internal set { listActions = value; }
        }

        /// <summary>
        /// Null by default like Actions. Whether it is a subset of Actions is left entirely to the
        /// raiser.
        /// </summary>
        private List<ActionData> listDealActions = null;
        public List<ActionData> DealActions
        {
            get { return listDealActions; }
            internal set { listDealActions = value; }
        }

        private FileInstance file = null;
        public FileInstance File
        {
            get { return file; }
            internal set { file = value; }
        }

        private PageInstance page = null;
        public PageInstance Page
        {
            get { return page; }
            internal set { page = value; }
        }
    }
}
