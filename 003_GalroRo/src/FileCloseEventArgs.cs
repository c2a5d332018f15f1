/*
 * Event data for closing a file. It holds one FileInstance that stays null until set.
 */
using System;
using PriviZo.PPTFile;

namespace GalroRo
{
    public class FileCloseEventArgs : EventArgs
    {
        private FileInstance file = null;

        public FileInstance File
        {
            get { return file; }
            set { file = value; }
        }
    }
}
