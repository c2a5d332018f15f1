/*
 * Carries the data for the manager's operation-added notification. It holds the stack that
 * received the operation and the operation itself; both setters are internal to the assembly.
 */
namespace PriviZo.UndoRedo
{
    using System;

    public class UndoRedoOpeationAddEventArgs : EventArgs
    {
        private UndoRedoStack stack = null;
        private UndoRedoOperation operation = null;

        public UndoRedoStack Stack
        {
            get { return stack; }
            internal set { stack = value; }
        }

        public UndoRedoOperation Operation
        {
            get { return operation; }
            internal set { operation = value; }
        }
    }
}
