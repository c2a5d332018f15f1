/*
 * Describes a switch of the manager's current undo/redo stack: the object the new stack was bound
 * to, the stack replaced, and the new one.
 */
namespace PriviZo.UndoRedo
{
    using System;

    public class UndoRedoStackChangeEventArgs : EventArgs
    {
        private object mappingObject = null;
        private UndoRedoStack lastStack = null;
        private UndoRedoStack currentStack = null;

        public object MappingObject
        {
            get
            {
                return mappingObject;
            }
            internal set
            {
                mappingObject = value;
            }
        }

        /// <summary>
        /// Unlike MappingObject, LastStack and CurrentStack have public setters, so any code
        /// holding the args can reassign them. MappingObject may be null, because the manager
        /// passes its argument through without checking it.
        /// </summary>
        public UndoRedoStack LastStack
        {
            get
            {
                return lastStack;
            }

            set
            {
                lastStack = value;
            }
        }

        public UndoRedoStack CurrentStack
        {
            get
            {
                return currentStack;
            }

            set
            {
                currentStack = value;
            }
        }
    }
}
