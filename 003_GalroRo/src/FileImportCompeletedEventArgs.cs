/*
 * Event data for a completed import: the source path, a bool result, a message string and the
 * target file.
 */
using System;
using PriviZo.PPTFile;

namespace GalroRo
{
    public class FileImportCompeletedEventArgs : EventArgs
    {
        private string filePath = string.Empty;

        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }

        private bool result = false;

        public bool Result
        {
            get { return result; }
            set { result = value; }
        }

        /// <summary>
        /// Defaults to empty rather than null, so handlers can use it without a null check unless a
        /// setter assigns null.
        /// </summary>
        private string message = string.Empty;
        public string Message
        {
            get { return message; }
            set { message = value; }
        }


        /// <summary>
        /// Null until assigned. Result can be false or true independently of whether this is set.
        /// </summary>
        private FileInstance targetFile = null;
        public FileInstance TargetFile
        {
            get { return targetFile; }
            set { targetFile = value; }
        }
    }
}
