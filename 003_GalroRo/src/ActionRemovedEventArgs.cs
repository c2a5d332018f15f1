/*
 * Event data for removed actions: the file, the page and a list of ActionData, all publicly
 * settable and null until assigned.
 */
using System;
using System.Collections.Generic;
using PriviZo.ActionComponent;
using PriviZo.PPTFile;
using PriviZo.PPTPage;

namespace GalroRo
{
    public class ActionRemovedEventArgs : EventArgs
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
        /// Stays null unless set, so handlers must guard against a missing list.
        /// </summary>
        private List<ActionData> listActions = null;
        public List<ActionData> Actions
        {
            get { return listActions; }
            set { listActions = value; }
        }

    }
}
