/*
 * Event data for the start of a backup. It pairs a path string, which defaults to empty rather
 * than null, with a FileInstance that defaults to null.
 */
using System;
using PriviZo.PPTFile;

namespace GalroRo
{
    public class FileBackupStartEventArgs : EventArgs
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
