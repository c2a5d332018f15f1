/*
 * Event data for moving pages. PageMoveEventArgs holds the file and a list of PageMoveInfo
 * records, each giving a page with its previous and target index. Unlike most classes here, even
 * File has an internal setter, so only this assembly fills in this event data.
 */
using System;
using System.Collections.Generic;
using PriviZo.PPTFile;
using PriviZo.PPTPage;

namespace GalroRo
{
    public class PageMoveEventArgs : EventArgs
    {
        private FileInstance file = null;

        public FileInstance File
        {
            get { return file; }
            internal set { file = value; }
        }

        /// <summary>
        /// Starts empty, so a handler can iterate it even when no move records were added.
        /// </summary>
        private List<PageMoveInfo> listPageMoveInfos = new List<PageMoveInfo>();
        public List<PageMoveInfo> PageMoveInfos
        {
            get { return listPageMoveInfos; }
            internal set { listPageMoveInfos = value; }
        }
    }

    public class PageMoveInfo
    {
        private PageInstance page = null;
        public PageInstance Page
        {
            get { return page; }
            internal set { page = value; }
        }

        /// <summary>
        /// Both indices default to -1, so a record whose index was never assigned reports -1 rather
        /// than a valid position.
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
