/*
 * Event data for import progress: the source path, a float progress and the target file.
 */
using System;
using PriviZo.PPTFile;

namespace GalroRo
{
    public class FileImportProgressChangedEventArgs : EventArgs
    {
        private string filePath = string.Empty;

        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }

        /// <summary>
        /// Starts at 0 and is not clamped. The raiser decides whether it runs from 0 to 1 or from 0
        /// to 100.
        /// </summary>
        private float progress = 0.0f;

        public float Progress
        {
            get { return progress; }
            set { progress = value; }
        }


        private FileInstance targetFile = null;
        public FileInstance TargetFile
        {
            get { return targetFile; }
            set { targetFile = value; }
        }
    }
}
