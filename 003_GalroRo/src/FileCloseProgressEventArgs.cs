/*
 * Event data for close progress. It pairs a FileInstance with a float Progress that starts at 0
 * and is stored without any range check.
 */
using System;
using PriviZo.PPTFile;

namespace GalroRo
{
    public class FileCloseProgressEventArgs : EventArgs
    {
        private FileInstance file = null;

        public FileInstance File
        {
            get { return file; }
            set { file = value; }
        }

        private float progress = 0.0f;

        public float Progress
        {
            get { return progress; }
            set { progress = value; }
        }
    }
}
