/*
 * Event data for the start of an export. It carries a path, which defaults to empty, and a data
 * source typed as object, which defaults to null.
 */
using System;
using PriviZo.PPTFile;

namespace GalroRo
{
    public class FileExportStartEventArgs : EventArgs
    {
        private string filePath = string.Empty;

        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }

        private object dataSource = null;

        public object DataSource
        {
            get { return dataSource; }
            set { dataSource = value; }
        }
    }
}
