/*
 * Event data for a cancelled open. It holds the path, which starts empty, and a FileInstance,
 * which starts null.
 */
using System;
using PriviZo.PPTFile;

namespace GalroRo
{
    public class FileOpenCancelEventArgs : EventArgs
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
