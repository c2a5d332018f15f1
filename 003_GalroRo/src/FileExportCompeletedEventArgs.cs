/*
 * Event data for a completed export: a path, a data source and a bool result. None of these values
 * are checked.
 */
using System;
using PriviZo.PPTFile;

namespace GalroRo
{
    public class FileExportCompeletedEventArgs : EventArgs
    {
        private string filePath = string.Empty;

        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }

        /// <summary>
        /// Typed as object, so handlers must cast it to whatever type the raiser supplied.
        /// </summary>
        private object dataSource = null;
        public object DataSource
        {
            get { return dataSource; }
            set { dataSource = value; }
        }

        /// <summary>
        /// Left at false unless the raiser sets it.
        /// </summary>
        private bool result = false;
        public bool Result
        {
            get { return result; }
            set { result = value; }
        }
    }
}
