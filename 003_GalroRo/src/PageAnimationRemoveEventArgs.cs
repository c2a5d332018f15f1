/*
 * Event data for removed page animations: the file and a list of PageAnimation objects.
 */
using System;
using System.Collections.Generic;
using PriviZo.PPTFile;

namespace GalroRo
{
    public class PageAnimationRemoveEventArgs : EventArgs
    {
        private FileInstance file = null;

        public FileInstance File
        {
            get { return file; }
            set { file = value; }
        }

        /// <summary>
        /// Initialized empty, with an internal setter, so outside code can read and change the list
        /// but not assign a new one.
        /// </summary>
        private List<PageAnimation> listPageAnimations = new List<PageAnimation>();
        public List<PageAnimation> PageAnimations
        {
            get { return listPageAnimations; }
            internal set { listPageAnimations = value; }
        }
    }
}
