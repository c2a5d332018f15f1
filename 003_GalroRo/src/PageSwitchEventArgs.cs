/*
 * Event data for switching pages. It holds the file plus the previous and current index.
 */
using System;
using PriviZo.PPTFile;
using PriviZo.PPTPage;

namespace GalroRo
{
    public class PageSwitchEventArgs : EventArgs
    {
        private FileInstance file = null;

        public FileInstance File
        {
            get { return file; }
            set { file = value; }
        }


        /// <summary>
        /// Both indices default to -1, so a handler reading -1 sees an index the raiser never set.
        /// </summary>
        private int lastIndex = -1;
        public int LastIndex
        {
            get { return lastIndex; }
            set { lastIndex = value; }
        }

        private int currentIndex = -1;
        public int CurrentIndex
        {
            get { return currentIndex; }
            set { currentIndex = value; }
        }
    }
}
