/*
 * Carries the data for the manager's redo-side notifications. It holds the stack that was current
 * at the time and the affected operations: either the one just redone or those removed from redo.
 */
namespace PriviZo.UndoRedo
{
    using System;
    using System.Collections.Generic;

    public class RedoEventArgs : EventArgs
    {
        private UndoRedoStack stack = null;
        private List<UndoRedoOperation> listOperations = null;

        public UndoRedoStack Stack
        {
            get { return stack; }
            internal set { stack = value; }
        }

        public List<UndoRedoOperation> Operations
        {
            get { return listOperations; }
            internal set { listOperations = value; }
        }
    }
}
