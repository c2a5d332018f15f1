/*
 * Event data for one changed page animation. It pairs the file, which can be set publicly, with
 * the animation, whose setter is internal.
 */
using System;
using PriviZo.PPTFile;

namespace GalroRo
{
    public class PageAnimationChangedEventArgs : EventArgs
    {
        private FileInstance file = null;

        public FileInstance File
        {
            get { return file; }
            set { file = value; }
        }

        /// <summary>
        /// Null until code in this assembly assigns it.
        /// </summary>
        private PageAnimation pageAnimation = null;
        public PageAnimation PageAnimation
        {
            get { return pageAnimation; }
            internal set { pageAnimation = value; }
        }
    }
}
