/*
 * Carries the stack whose undo and redo operations were just cleared and destroyed.
 */
namespace PriviZo.UndoRedo
{
    using System;

    public class UndoRedoOpeationClearEventArgs : EventArgs
    {
        private UndoRedoStack stack = null;

        public UndoRedoStack Stack
        {
            get { return stack; }
            internal set { stack = value; }
        }
    }
}
