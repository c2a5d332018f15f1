using System.Collections.Generic;

namespace PelmeNo.SimpleUndoRedo
{
    /// <summary>
    /// Undo and redo stacks of steps already done: Record pushes a done step and drops the redo
    /// stack; Undo reverts the last step, Redo applies the last undone one again.
    /// </summary>
    public class OperateHandler
    {
        private readonly Stack<IOperate> undoStack = new Stack<IOperate>();
        private readonly Stack<IOperate> redoStack = new Stack<IOperate>();

        public void Record(IOperate operate)
        {
            if (operate == null)
                return;
            undoStack.Push(operate);
            redoStack.Clear();
        }

        public void Undo()
        {
            if (undoStack.Count == 0)
                return;
            IOperate operate = undoStack.Pop();
            operate.UnExecute();
            redoStack.Push(operate);
        }

        public void Redo()
        {
            if (redoStack.Count == 0)
                return;
            IOperate operate = redoStack.Pop();
            if (operate.IsCanExecute())
            {
                operate.Execute();
            }
            undoStack.Push(operate);
        }

        public void ClearOperate()
        {
            undoStack.Clear();
            redoStack.Clear();
        }
    }
}
