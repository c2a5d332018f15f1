/*
 * Event data for moving actions. ActionMoveEventArgs carries the file and page plus a list of
 * ActionMoveInfo records, and each record pairs one ActionData with a previous and a target index.
 * The list and record setters are internal, so only code in this assembly can assign them, though
 * handlers can still change the list's contents.
 */
using System;
using System.Collections.Generic;
using PriviZo.ActionComponent;
using PriviZo.PPTFile;
using PriviZo.PPTPage;

namespace GalroRo
{
    public class ActionMoveEventArgs : EventArgs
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

        private List<ActionMoveInfo> listActionMoveInfos = new List<ActionMoveInfo>();
        public List<ActionMoveInfo> ActionMoveInfos
        {
            get { return listActionMoveInfos; }
            internal set { listActionMoveInfos = value; }
        }
    }

    public class ActionMoveInfo
    {
        private ActionData actionData = null;
        public ActionData ActionData
        {
            get { return actionData; }
            internal set { actionData = value; }
        }

        /// <summary>
        /// Both indices default to -1, so a record whose index was never assigned reports -1.
        /// </summary>
        private int preIndex = -1;
        public int PreIndex
        {
            get { return preIndex; }
            internal set { preIndex = value; }
        }

        private int targetIndex = -1;
        public int TargetIndex
        {
            get { return targetIndex; }
            internal set { targetIndex = value; }
        }
    }
}
