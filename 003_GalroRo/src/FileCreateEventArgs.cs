/*
 * Event data for file creation, holding one FileInstance that stays null until assigned.
 */
using System;
using PriviZo.PPTFile;

namespace GalroRo
{
    public class FileCreateEventArgs : EventArgs
    {
        private FileInstance file = null;

        public FileInstance File
        {
            get { return file; }
            set { file = value; }
        }
    }
}
