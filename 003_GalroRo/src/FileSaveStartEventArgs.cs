/*
 * Event data for the start of a save. It holds a path, which starts empty, and the FileInstance,
 * which starts null.
 */
using System;
using PriviZo.PPTFile;

namespace GalroRo
{
    public class FileSaveStartEventArgs : EventArgs
    {
        private string filePath = string.Empty;

        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }

        private FileInstance file = null;

        public FileInstance File
        {
            get { return file; }
            set { file = value; }
        }
    }
}
