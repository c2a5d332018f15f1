/*
 * Event data for open progress. Unlike most file events here, it carries only a path and a float,
 * with no FileInstance.
 */
using System;
using PriviZo.PPTFile;

namespace GalroRo
{
    public class FileOpenProgressEventArgs : EventArgs
    {
        private string filePath = string.Empty;

        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }

        /// <summary>
        /// Starts at 0 and is stored as given, with no clamping.
        /// </summary>
        private float progress = 0.0f;

        public float Progress
        {
            get { return progress; }
            set { progress = value; }
        }
    }
}
