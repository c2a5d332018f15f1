/*
 * Event data for export progress: a path, an untyped data source and a float progress.
 */
using System;
using PriviZo.PPTFile;

namespace GalroRo
{
    public class FileExportProgressChangedEventArgs : EventArgs
    {
        private string filePath = string.Empty;

        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }

        /// <summary>
        /// Declared as object, so its runtime type depends on the raiser, and handlers need a cast
        /// or a type test.
        /// </summary>
        private object dataSource = null;

        public object DataSource
        {
            get { return dataSource; }
            set { dataSource = value; }
        }

        /// <summary>
        /// Starts at 0. Any float is accepted, so the range is set by the raiser.
        /// </summary>
        private float progress = 0.0f;
        public float Progress
        {
            get { return progress; }
            set { progress = value; }
        }
    }
}
