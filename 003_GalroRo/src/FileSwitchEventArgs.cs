/*
 * Event data for switching files, holding the old and the current FileInstance. Either one stays
 * null if the raiser leaves it unset.
 */
using System;
using PriviZo.PPTFile;

namespace GalroRo
{
    public class FileSwitchEventArgs : EventArgs
    {
        private FileInstance oldFile = null;
        public FileInstance OldFile
        {
            get { return oldFile; }
            set { oldFile = value; }
        }

        private FileInstance currentFile = null;
        public FileInstance CurrentFile
        {
            get { return currentFile; }
            set { currentFile = value; }
        }
    }
}
