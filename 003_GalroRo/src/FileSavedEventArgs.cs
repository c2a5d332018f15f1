/*
 * Event data for a completed save: the path, the file and a bool result.
 */
using System;
using PriviZo.PPTFile;

namespace GalroRo
{
    public class FileSavedEventArgs : EventArgs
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

        /// <summary>
        /// Defaults to false and keeps that value unless the raiser assigns true.
        /// </summary>
        private bool result = false;

        public bool Result
        {
            get { return result; }
            set { result = value; }
        }
    }
}
