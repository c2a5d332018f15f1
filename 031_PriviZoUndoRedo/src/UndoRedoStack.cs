/*
 * Holds one undo/redo history as two LIFO stacks. New operations go onto the undo stack, Undo
 * moves the top entry to the redo stack, and Redo moves it back. Each stack is locked on its own
 * instance, and no method holds both locks at once. The methods hand operations back rather than
 * running them; UndoRedoManager runs Undo or Redo and raises events. Destory is called only when
 * AddOperation discards redo history or ClearOperation empties both stacks.
 */
namespace PriviZo.UndoRedo
{
    using System.Collections.Generic;

    using UnityEngine;

    public class UndoRedoStack
    {
        /// <summary>
        /// -1 means no limit. The stack never enforces this value itself; the manager reads it
        /// after adding and trims through the removal methods.
        /// </summary>
        private int maxOperationCount = -1;

        private Stack<UndoRedoOperation> stackUndo = new Stack<UndoRedoOperation>();

        private Stack<UndoRedoOperation> stackRedo = new Stack<UndoRedoOperation>();

        internal int MaxOperationCount
        {
            get { return maxOperationCount; }
            set { maxOperationCount = value; }
        }

        internal void AddOperation(UndoRedoOperation operation)
        {
            if (operation != null)
            {
                // Redo entries are drained into a list first and destroyed after the redo lock is
                // released, so Destory runs with no lock held. Null entries are skipped.
                List<UndoRedoOperation> listRedo = new List<UndoRedoOperation>();
                lock (stackRedo)
                {
                    while (stackRedo.Count > 0)
                    {
                        UndoRedoOperation op = stackRedo.Pop();
                        if (op != null)
                        {
                            listRedo.Add(op);
                        }
                    }
                    stackRedo.Clear();
                }
                for (int i = 0; i < listRedo.Count; i++)
                {
                    try
                    {
                        // A throwing Destory is ignored; the loop moves on to the rest, and the
                        // push still happens.
                        listRedo[i].Destory();
                    }
                    catch
                    {
                    }
                }
                // The push happens only after redo has been emptied, so a new edit never coexists
                // with undone history.
                lock (stackUndo)
                {
                    stackUndo.Push(operation);
                }
            }
        }

        internal void ClearOperation()
        {
            // Operations from both stacks go into one list, undo entries newest first followed by
            // redo entries next-to-redo first. They are destroyed in that order once both locks
            // are released.
            List<UndoRedoOperation> listOp = new List<UndoRedoOperation>();
            lock (stackUndo)
            {
                while (stackUndo.Count > 0)
                {
                    UndoRedoOperation op = stackUndo.Pop();
                    if (op != null)
                    {
                        listOp.Add(op);
                    }
                }
                stackUndo.Clear();
            }
            lock (stackRedo)
            {
                while (stackRedo.Count > 0)
                {
                    UndoRedoOperation op = stackRedo.Pop();
                    if (op != null)
                    {
                        listOp.Add(op);
                    }
                }
                stackRedo.Clear();
            }
            for (int i = 0; i < listOp.Count; i++)
            {
                try
                {
                    listOp[i].Destory();
                }
                catch { }
            }
        }

        internal List<UndoRedoOperation> RemoveUndoOperetionFromTop(int count)
        {
            List<UndoRedoOperation> listOp = new List<UndoRedoOperation>();
            if (count > 0)
            {
                lock (stackUndo)
                {
                    try
                    {
                        int realCount = 0;
                        // realCount is the smaller of count and the stored count, so asking for
                        // too many empties the stack instead of throwing.
                        if (stackUndo.Count > count)
                        {
                            realCount = count;
                        }
                        else
                        {
                            realCount = stackUndo.Count;
                        }
                        for (int i = 0; i < realCount; i++)
                        {
                            // Pops newest first, so the returned list starts with the most recent
                            // operation; nulls are skipped, so it may hold fewer than realCount.
                            UndoRedoOperation op = stackUndo.Pop();
                            if (op != null)
                            {
                                listOp.Add(op);
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogError(string.Format("{0}:{1}\r\n{2}", e.Source, e.Message, e.StackTrace));
                    }
                }
            }

            return listOp;
        }

        internal List<UndoRedoOperation> RemoveUndoOperationFromBottom(int count)
        {
            List<UndoRedoOperation> listOp = new List<UndoRedoOperation>();
            if (count > 0)
            {
                lock (stackUndo)
                {
                    try
                    {
                        int realCount = 0;
                        if (stackUndo.Count > count)
                        {
                            realCount = count;
                        }
                        else
                        {
                            realCount = stackUndo.Count;
                        }
                        if (realCount > 0)
                        {
                            // ToArray yields top-first order: index 0 is the newest entry and the
                            // last index is the oldest.
                            UndoRedoOperation[] arrayOp = stackUndo.ToArray();
                            if (arrayOp != null && arrayOp.Length != 0)
                            {
                                //remove
                                stackUndo.Clear();
                                // Walks from the oldest end, collecting realCount entries.
                                // Example: A, B, C, D, E pushed in that order gives [E,D,C,B,A];
                                // with realCount 2 it collects A then B and stops at index 2.
                                int index = arrayOp.Length - 1;
                                for (; index > (arrayOp.Length - 1) - realCount; index--)
                                {
                                    listOp.Add(arrayOp[index]);
                                }
                                //add back
                                for (; index >= 0; index--)
                                {
                                    // Pushing the rest from the highest remaining index down to 0
                                    // restores the original order: C, then D, then E, which ends
                                    // on top again.
                                    stackUndo.Push(arrayOp[index]);
                                }
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogError(string.Format("{0}:{1}\r\n{2}", e.Source, e.Message, e.StackTrace));
                    }
                }
            }

            return listOp;
        }

        internal List<UndoRedoOperation> RemoveRedoOperetionFromTop(int count)
        {
            List<UndoRedoOperation> listOp = new List<UndoRedoOperation>();
            if (count > 0)
            {
                lock (stackRedo)
                {
                    try
                    {
                        int realCount = 0;
                        if (stackRedo.Count > count)
                        {
                            realCount = count;
                        }
                        else
                        {
                            realCount = stackRedo.Count;
                        }
                        for (int i = 0; i < realCount; i++)
                        {
                            // Pops the next-to-redo entries first. Nulls are skipped, so the list
                            // may be shorter than realCount.
                            UndoRedoOperation op = stackRedo.Pop();
                            if (op != null)
                            {
                                listOp.Add(op);
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogError(string.Format("{0}:{1}\r\n{2}", e.Source, e.Message, e.StackTrace));
                    }
                }
            }
            return listOp;
        }

        internal List<UndoRedoOperation> RemoveRedoOperationFromBottom(int count)
        {
            List<UndoRedoOperation> listOp = new List<UndoRedoOperation>();
            if (count > 0)
            {
                lock (stackRedo)
                {
                    try
                    {
                        int realCount = 0;
                        if (stackRedo.Count > count)
                        {
                            realCount = count;
                        }
                        else
                        {
                            realCount = stackRedo.Count;
                        }
                        if (realCount > 0)
                        {
                            // Same rebuild as RemoveUndoOperationFromBottom. The bottom of redo
                            // holds the entry that was undone first, the one farthest from the
                            // current state.
                            UndoRedoOperation[] arrayOp = stackRedo.ToArray();
                            if (arrayOp != null && arrayOp.Length != 0)
                            {
                                //remove
                                stackRedo.Clear();
                                int index = arrayOp.Length - 1;
                                for (; index > (arrayOp.Length - 1) - realCount; index--)
                                {
                                    listOp.Add(arrayOp[index]);
                                }
                                //add back
                                for (; index >= 0; index--)
                                {
                                    stackRedo.Push(arrayOp[index]);
                                }
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogError(string.Format("{0}:{1}\r\n{2}", e.Source, e.Message, e.StackTrace));
                    }
                }
            }
            return listOp;
        }

        internal List<UndoRedoOperation> GetUndoList()
        {
            List<UndoRedoOperation> listOp = new List<UndoRedoOperation>();
            lock (stackUndo)
            {
                // Snapshot in top-first order, newest entry first. The caller gets a new list, so
                // changing it does not affect the stack.
                UndoRedoOperation[] arrayOp = stackUndo.ToArray();
                if (arrayOp != null && arrayOp.Length != 0)
                {
                    for (int i = 0; i < arrayOp.Length; i++)
                    {
                        listOp.Add(arrayOp[i]);
                    }
                }
            }
            return listOp;
        }

        internal List<UndoRedoOperation> GetRedoList()
        {
            List<UndoRedoOperation> listOp = new List<UndoRedoOperation>();
            lock (stackRedo)
            {
                // Snapshot in top-first order: the first element is what Redo would return next.
                UndoRedoOperation[] arrayOp = stackRedo.ToArray();
                if (arrayOp != null && arrayOp.Length != 0)
                {
                    for (int i = 0; i < arrayOp.Length; i++)
                    {
                        listOp.Add(arrayOp[i]);
                    }
                }
            }
            return listOp;
        }

        internal int GetUndoCount()
        {
            int count = 0;
            lock (stackUndo)
            {
                count = stackUndo.Count;
            }
            return count;
        }

        internal int GetRedoCount()
        {
            int count = 0;
            lock (stackRedo)
            {
                count = stackRedo.Count;
            }
            return count;
        }

        internal UndoRedoOperation Undo()
        {
            UndoRedoOperation operation = null;
            lock (stackUndo)
            {
                // An empty undo stack returns null and leaves redo unchanged.
                if (stackUndo.Count > 0)
                {
                    operation = stackUndo.Pop();
                }
            }
            if (operation != null)
            {
                // The popped operation is parked on top of redo, so a following Redo returns this
                // same one.
                lock (stackRedo)
                {
                    stackRedo.Push(operation);
                }
            }
            return operation;
        }

        internal UndoRedoOperation Redo()
        {
            UndoRedoOperation operation = null;
            lock (stackRedo)
            {
                if (stackRedo.Count > 0)
                {
                    // Mirror of Undo: an empty redo stack returns null; otherwise the entry goes
                    // back on top of undo.
                    operation = stackRedo.Pop();
                }
            }
            if (operation != null)
            {
                lock (stackUndo)
                {
                    stackUndo.Push(operation);
                }
            }
            return operation;
        }
    }
}
