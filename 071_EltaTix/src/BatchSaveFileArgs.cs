/*
 * Holds the outcome reported when a batch save ends. Result defaults to Compeleted and SaveFiles
 * starts as a new empty list, so a handler sees an empty list, not null, unless a caller assigns
 * null.
 */
using System;
using System.Collections.Generic;

namespace EltaTix
{
    public class BatchSaveFileArgs : EventArgs
    {
        private BatchOperationResult result = BatchOperationResult.Compeleted;
        private List<string> listSaveFiles = new List<string>();

        public BatchOperationResult Result
        {
            get
            {
                return result;
            }
            set
            {
                result = value;
            }
        }
        public List<string> SaveFiles
        {
            get
            {
                return listSaveFiles;
            }
            set
            {
                listSaveFiles = value;
            }
        }
    }
}
