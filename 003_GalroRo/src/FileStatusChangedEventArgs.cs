/*
 * Event data for a change of file status. It pairs the file with an IsDirty flag that defaults to
 * false.
 */
using System;
using PriviZo.PPTFile;

namespace GalroRo
{
    public class FileStatusChangedEventArgs : EventArgs
    {      
        private FileInstance file = null;

        public FileInstance File
        {
            get { return file; }
            set { file = value; }
        }

        private bool isDirty = false;

        public bool IsDirty
        {
            get { return isDirty; }
            set { isDirty = value; }
        }
    }
}
