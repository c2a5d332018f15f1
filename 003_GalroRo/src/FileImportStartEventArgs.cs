/*
 * Event data for the start of an import. It pairs a path, which defaults to empty, with a
 * TargetFile that defaults to null.
 */
using System;
using PriviZo.PPTFile;

namespace GalroRo
{
    public class FileImportStartEventArgs : EventArgs
    {
        private string filePath = string.Empty;

        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }

        private FileInstance targetFile = null;
        public FileInstance TargetFile
        {
            get { return targetFile; }
            set { targetFile = value; }
        }
    }
}
