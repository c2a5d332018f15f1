/*
 * Event data for the start of an open. It holds the path, which starts empty, and a FileInstance,
 * which starts null, both publicly settable.
 */
using System;
using PriviZo.PPTFile;

namespace GalroRo
{
    public class FileOpenStartEventArgs : EventArgs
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
