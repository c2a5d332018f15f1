/*
 * Event data carrying a single FileInstance, null until a caller sets it.
 */
using System;
using PriviZo.PPTFile;

namespace GalroRo
{
    public class FileAddEventArgs : EventArgs
    {
        private FileInstance file = null;

        public FileInstance File
        {
            get { return file; }
            set { file = value; }
        }
    }
}
