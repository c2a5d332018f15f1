/*
 * Provides one process-wide undo/redo service that sends every command to whichever UndoRedoStack
 * is current and tells listeners what happened. Each public mutator reads and changes the current
 * stack while holding stackLocker and collects the affected operations. It raises the matching
 * event only after the lock is released, so handlers run with no manager lock held. Undo and Redo
 * first move an operation between the stack's two halves, then run the operation's own Undo or
 * Redo. A separate dictionary, guarded by its own lock, binds caller-chosen objects to stacks so
 * callers can switch between per-object histories through SetCurrentUndoRedoStack.
 */
namespace PriviZo.UndoRedo
{
    using System;
    using System.Collections.Generic;

    using UnityEngine;

    public class UndoRedoManager
    {
        /// <summary>
        /// Created lazily on first access to Instance and kept for the life of the process.
        /// </summary>
        private static UndoRedoManager instance = null;
        private static object locker = new object();
        public static UndoRedoManager Instance
        {
            get
            {
                // Double-checked creation. The outer test skips the lock once the instance exists.
                // The inner test stops two threads that both saw null from each creating a
                // manager.
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new UndoRedoManager();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Starts as a fresh, unbound stack with no limit, so the manager works before any
        /// SetCurrentUndoRedoStack call. It never becomes null, because that setter ignores null.
        /// </summary>
        private UndoRedoStack currentUndoRedoStack = new UndoRedoStack();

        /// <summary>
        /// Guards reading and replacing currentUndoRedoStack and the multi-step changes made to it;
        /// the mapping dictionary is locked on itself instead.
        /// </summary>
        private readonly object stackLocker = new object();

        /// <summary>
        /// Binds caller-chosen objects to stacks. Each object maps to one stack, but several
        /// objects may share a stack. Keys are stored with the dictionary's default equality.
        /// </summary>
        private Dictionary<object, UndoRedoStack> dicStackMapping = new Dictionary<object, UndoRedoStack>();

        #region 事件
        /// <summary>
        /// Each public event below forwards its add and remove to one of these holders, and the
        /// manager fires them through Raise.
        /// </summary>
        private WeakEvent<EventHandler<UndoEventArgs>> weakOnUndoCompeleted = new WeakEvent<EventHandler<UndoEventArgs>>();
        private WeakEvent<EventHandler<RedoEventArgs>> weakOnRedoCompeleted = new WeakEvent<EventHandler<RedoEventArgs>>();
        private WeakEvent<EventHandler<UndoRedoOpeationAddEventArgs>> weakOnOperationAdded = new WeakEvent<EventHandler<UndoRedoOpeationAddEventArgs>>();
        private WeakEvent<EventHandler<UndoRedoOpeationClearEventArgs>> weakOnOperationClear = new WeakEvent<EventHandler<UndoRedoOpeationClearEventArgs>>();
        private WeakEvent<EventHandler<UndoEventArgs>> weakOnUndoOperationRemoved = new WeakEvent<EventHandler<UndoEventArgs>>();
        private WeakEvent<EventHandler<RedoEventArgs>> weakOnRedoOperationRemoved = new WeakEvent<EventHandler<RedoEventArgs>>();
        private WeakEvent<EventHandler<UndoRedoStackChangeEventArgs>> weakOnUndoRedoStackChanged = new WeakEvent<EventHandler<UndoRedoStackChangeEventArgs>>();
        /// <summary>
        /// 当有撤销Op
        /// </summary>
        public event EventHandler<UndoEventArgs> OnUndoCompeleted
        {
            add
            {
                weakOnUndoCompeleted.Add(value);
            }
            remove
            {
                weakOnUndoCompeleted.Remove(value);
            }
        }
        /// <summary>
        /// 当有重做Op
        /// </summary>
        public event EventHandler<RedoEventArgs> OnRedoCompeleted
        {
            add
            {
                weakOnRedoCompeleted.Add(value);
            }
            remove
            {
                weakOnRedoCompeleted.Remove(value);
            }
        }
        /// <summary>
        /// 当增加Op
        /// </summary>
        public event EventHandler<UndoRedoOpeationAddEventArgs> OnOperationAdded
        {
            add
            {
                weakOnOperationAdded.Add(value);
            }
            remove
            {
                weakOnOperationAdded.Remove(value);
            }
        }
        /// <summary>
        /// 当清除OP
        /// </summary>
        public event EventHandler<UndoRedoOpeationClearEventArgs> OnOperationClear
        {
            add
            {
                weakOnOperationClear.Add(value);
            }
            remove
            {
                weakOnOperationClear.Remove(value);
            }
        }
        /// <summary>
        /// 当移除Undo
        /// </summary>
        public event EventHandler<UndoEventArgs> OnUndoOperationRemoved
        {
            add
            {
                weakOnUndoOperationRemoved.Add(value);
            }
            remove
            {
                weakOnUndoOperationRemoved.Remove(value);
            }
        }
        /// <summary>
        /// 当移除Redo
        /// </summary>
        public event EventHandler<RedoEventArgs> OnRedoOperationRemoved
        {
            add
            {
                weakOnRedoOperationRemoved.Add(value);
            }
            remove
            {
                weakOnRedoOperationRemoved.Remove(value);
            }
        }
        /// <summary>
        /// 当撤销重做栈改变
        /// </summary>
        public event EventHandler<UndoRedoStackChangeEventArgs> OnUndoRedoStackChanged
        {
            add
            {
                weakOnUndoRedoStackChanged.Add(value);
            }
            remove
            {
                weakOnUndoRedoStackChanged.Remove(value);
            }
        }
        #endregion

        /// <summary>
        /// Private, so Instance is the only way to obtain the manager.
        /// </summary>
        private UndoRedoManager()
        {

        }

        /// <summary>
        /// 获取当前撤销/重做栈
        /// </summary>
        public UndoRedoStack GetCurrentUndoRedoStack()
        {
            // Returns only a reference; another thread may switch stacks right after, so the
            // caller learns which stack was current at the moment of the call.
            UndoRedoStack stack = null;
            lock (stackLocker)
            {
                stack = currentUndoRedoStack;
            }
            return stack;
        }
        /// <summary>
        /// 设置当前撤销/重做栈
        /// </summary>
        public void SetCurrentUndoRedoStack(object mappingObject, UndoRedoStack stack)
        {
            // A null stack is ignored, so the current stack can be switched but never unset.
            if (stack != null)
            {
                UndoRedoStackChangeEventArgs args = null;
                lock (stackLocker)
                {
                    // Switching to the stack that is already current does nothing: it raises no
                    // event and does not refresh the mapping.
                    if (currentUndoRedoStack != stack)
                    {
                        args = new UndoRedoStackChangeEventArgs();
                        args.MappingObject = mappingObject;
                        args.LastStack = currentUndoRedoStack;
                        args.CurrentStack = stack;
                        // Takes the dictionary lock while stackLocker is held, so the nesting
                        // order is stackLocker, then dicStackMapping. A null mappingObject leaves
                        // the dictionary untouched, but the switch still happens.
                        SetStackMappingObject(args.MappingObject, stack);
                        currentUndoRedoStack = stack;
                    }
                }
                // args is non-null only when a switch took place, and the event is raised after
                // the lock is released.
                if (args != null)
                {
                    weakOnUndoRedoStackChanged.Raise(this, args);
                }
            }
        }
        /// <summary>
        /// 设置当前撤销重做栈最大可储存操作数
        /// </summary>
        public void SetMaxCount(int maxCount)
        {
            // Zero or negative limits are ignored, so this method cannot lift a cap once set. The
            // limit applies only to the stack current at the time of the call.
            if (maxCount > 0)
            {
                List<UndoRedoOperation> listUndo = null;
                List<UndoRedoOperation> listRedo = null;
                UndoRedoStack stack = null;
                lock (stackLocker)
                {
                    stack = currentUndoRedoStack;
                    currentUndoRedoStack.MaxOperationCount = maxCount;
                    // Undo overflow is trimmed from the bottom, dropping the oldest edits. With 8
                    // undo entries and maxCount 5, the 3 earliest recorded are removed and the 5
                    // most recent remain.
                    int toRemoveUndoCount = currentUndoRedoStack.GetUndoCount() - maxCount;
                    if (toRemoveUndoCount > 0)
                    {
                        listUndo = currentUndoRedoStack.RemoveUndoOperationFromBottom(toRemoveUndoCount);
                    }
                    // The redo stack is capped against the same limit and trimmed from its bottom.
                    // For example, 7 redo entries with maxCount 5 drops the 2 farthest from the
                    // current state, so the next ones in line still redo in order.
                    int toRemoveRedoCount = currentUndoRedoStack.GetRedoCount() - maxCount;
                    if (toRemoveRedoCount > 0)
                    {
                        listRedo = currentUndoRedoStack.RemoveRedoOperationFromBottom(toRemoveRedoCount);
                    }
                }
                // Removed operations are reported but not destroyed here. Undo removals are raised
                // before redo removals, both after the lock is released.
                if (listUndo != null && listUndo.Count > 0)
                {
                    UndoEventArgs args = new UndoEventArgs();
                    args.Stack = stack;
                    args.Operations = listUndo;
                    weakOnUndoOperationRemoved.Raise(this, args);
                }
                if (listRedo != null && listRedo.Count > 0)
                {

                    RedoEventArgs args = new RedoEventArgs();
                    args.Stack = stack;
                    args.Operations = listRedo;
                    weakOnRedoOperationRemoved.Raise(this, args);
                }
            }
        }
        /// <summary>
        /// 添加
        /// </summary>
        public void AddOperation(UndoRedoOperation operation)
        {
            // A null operation is ignored and raises no event.
            if (operation != null)
            {
                List<UndoRedoOperation> listUndo = null;
                List<UndoRedoOperation> listRedo = null;
                UndoRedoStack stack = null;
                UndoRedoOpeationAddEventArgs opeationargs = null;
                lock (stackLocker)
                {
                    stack = currentUndoRedoStack;
                    // Before pushing, the stack clears and destroys its redo entries, so recording
                    // a new edit discards any undone history.
                    currentUndoRedoStack.AddOperation(operation);
                    // A cap of zero or less, such as the stack's default of -1, means unlimited
                    // and skips trimming.
                    if (currentUndoRedoStack.MaxOperationCount > 0)
                    {
                        // Example: a cap of 3 with 3 undo entries becomes 4 after the push, so 4 -
                        // 3 = 1 oldest entry is removed from the bottom.
                        int toRemoveUndoCount = currentUndoRedoStack.GetUndoCount() - currentUndoRedoStack.MaxOperationCount;
                        if (toRemoveUndoCount > 0)
                        {
                            listUndo = currentUndoRedoStack.RemoveUndoOperationFromBottom(toRemoveUndoCount);
                        }
                        // Redo overflow here is trimmed from the top, the next-to-redo end,
                        // whereas SetMaxCount trims redo from the bottom.
                        int toRemoveRedoCount = currentUndoRedoStack.GetRedoCount() - currentUndoRedoStack.MaxOperationCount;
                        if (toRemoveRedoCount > 0)
                        {
                            listRedo = currentUndoRedoStack.RemoveRedoOperetionFromTop(toRemoveRedoCount);
                        }
                    }
                }
                // The added notification is raised first, then any removal notifications. Each
                // carries the stack captured inside the lock, even if the current stack has been
                // switched since.
                opeationargs = new UndoRedoOpeationAddEventArgs();
                opeationargs.Stack = stack;
                opeationargs.Operation = operation;
                weakOnOperationAdded.Raise(this, opeationargs);
                if (listUndo != null && listUndo.Count > 0)
                {
                    UndoEventArgs args = new UndoEventArgs();
                    args.Stack = stack;
                    args.Operations = listUndo;
                    weakOnUndoOperationRemoved.Raise(this, args);
                }
                if (listRedo != null && listRedo.Count > 0)
                {

                    RedoEventArgs args = new RedoEventArgs();
                    args.Stack = stack;
                    args.Operations = listRedo;
                    weakOnRedoOperationRemoved.Raise(this, args);
                }
            }
        }
        /// <summary>
        /// 清空
        /// </summary>
        public void ClearOperation()
        {
            UndoRedoStack stack = null;
            lock (stackLocker)
            {
                stack = currentUndoRedoStack;
                // The stack destroys every undo and redo operation it held. The clear notification
                // is raised afterwards, even when both were already empty.
                currentUndoRedoStack.ClearOperation();
            }
            UndoRedoOpeationClearEventArgs args = new UndoRedoOpeationClearEventArgs();
            args.Stack = stack;
            weakOnOperationClear.Raise(this, args);
        }
        /// <summary>
        /// 移除/取消Undo
        /// </summary>
        public void RemoveUndoOperetion(int count)
        {
            // Non-positive counts do nothing and raise no event.
            if (count > 0)
            {
                List<UndoRedoOperation> listOp = null;
                UndoRedoStack stack = null;
                lock (stackLocker)
                {
                    stack = currentUndoRedoStack;
                    // Pops up to count of the most recent undo entries without running their Undo
                    // or destroying them. Asking for 5 with 2 stored removes 2, and nothing is
                    // raised when none were removed.
                    listOp = currentUndoRedoStack.RemoveUndoOperetionFromTop(count);
                }
                if (listOp != null && listOp.Count > 0)
                {
                    UndoEventArgs args = new UndoEventArgs();
                    args.Stack = stack;
                    args.Operations = listOp;
                    weakOnUndoOperationRemoved.Raise(this, args);
                }
            }
        }
        /// <summary>
        /// 移除Redo
        /// </summary>
        public void RemoveRedoOperetion(int count)
        {
            if (count > 0)
            {
                List<UndoRedoOperation> listOp = null;
                UndoRedoStack stack = null;
                lock (stackLocker)
                {
                    stack = currentUndoRedoStack;
                    // Same for redo: removes up to count entries from the next-to-redo end,
                    // neither running nor destroying them.
                    listOp = currentUndoRedoStack.RemoveRedoOperetionFromTop(count);
                }
                if (listOp != null && listOp.Count > 0)
                {
                    RedoEventArgs args = new RedoEventArgs();
                    args.Stack = stack;
                    args.Operations = listOp;
                    weakOnRedoOperationRemoved.Raise(this, args);
                }
            }
        }
        /// <summary>
        /// 获取撤销列表
        /// </summary>
        public List<UndoRedoOperation> GetUndoList()
        {
            List<UndoRedoOperation> listUndo = null;
            lock (stackLocker)
            {
                // The stack returns a new list ordered most recent first. It holds the live
                // operation objects, so changing the list leaves the stack alone but changing an
                // element does not.
                listUndo = currentUndoRedoStack.GetUndoList();
            }
            return listUndo;
        }
        /// <summary>
        /// 获取重做列表
        /// </summary>
        public List<UndoRedoOperation> GetRedoList()
        {
            List<UndoRedoOperation> listUndo = null;
            lock (stackLocker)
            {
                listUndo = currentUndoRedoStack.GetRedoList();
            }
            return listUndo;
        }
        /// <summary>
        /// 获取最大可撤销步数
        /// </summary>
        public int GetUndoCount()
        {
            int count = 0;
            lock (stackLocker)
            {
                // Number of entries stored in the current stack, not its cap.
                count = currentUndoRedoStack.GetUndoCount();
            }
            return count;
        }
        /// <summary>
        /// 获取最大可重做步数
        /// </summary>
        public int GetRedoCount()
        {
            int count = 0;
            lock (stackLocker)
            {
                count = currentUndoRedoStack.GetRedoCount();
            }
            return count;
        }
        /// <summary>
        /// 撤销
        /// </summary>
        public void Undo()
        {
            UndoRedoOperation operation = null;
            UndoRedoStack stack = null;
            lock (stackLocker)
            {
                stack = currentUndoRedoStack;
                // The stack moves the operation onto redo before its Undo runs, so the history
                // advances even if Undo throws.
                operation = currentUndoRedoStack.Undo();
            }
            // An empty undo stack yields null, and then nothing happens and no event is raised.
            if (operation != null)
            {
                try
                {
                    operation.Undo();
                }
                catch (Exception e)
                {
                    // Exceptions from the operation are logged to the Unity console and swallowed,
                    // and the completed event is still raised.
                    Debug.LogError(string.Format("{0}:{1}\r\n{2}", e.Source, e.Message, e.StackTrace));
                }
                UndoEventArgs args = new UndoEventArgs();
                args.Stack = stack;
                // Listeners receive a one-element list holding the operation just undone.
                args.Operations = new List<UndoRedoOperation>() { operation };
                weakOnUndoCompeleted.Raise(this, args);
            }
        }
        /// <summary>
        /// 重做
        /// </summary>
        public void Redo()
        {
            UndoRedoOperation operation = null;
            UndoRedoStack stack = null;
            lock (stackLocker)
            {
                stack = currentUndoRedoStack;
                // Mirrors Undo: the stack moves the operation back onto undo first, then its Redo
                // runs outside the lock. Failures are logged and the completed event still fires.
                operation = currentUndoRedoStack.Redo();
            }
            if (operation != null)
            {
                try
                {
                    operation.Redo();
                }
                catch (Exception e)
                {
                    Debug.LogError(string.Format("{0}:{1}\r\n{2}", e.Source, e.Message, e.StackTrace));
                }
                RedoEventArgs args = new RedoEventArgs();
                args.Stack = stack;
                args.Operations = new List<UndoRedoOperation>() { operation };
                weakOnRedoCompeleted.Raise(this, args);
            }
        }
        /// <summary>
        /// 获取堆栈关联绑定对象
        /// </summary>
        public object GetStackMappingObject(UndoRedoStack stack)
        {
            object mappingObj = null;
            if (stack != null)
            {
                // Reverse lookup by linear scan comparing stack references. If several objects
                // share the stack, the first in dictionary enumeration order is returned, and null
                // if none match.
                lock (dicStackMapping)
                {
                    foreach (var item in dicStackMapping.Keys)
                    {
                        if (dicStackMapping[item] == stack)
                        {
                            mappingObj = item;
                            break;
                        }
                    }
                }
            }
            return mappingObj;
        }
        /// <summary>
        /// 获取绑定对象关联的撤销重做栈
        /// </summary>
        public UndoRedoStack GetMappingObjectStack(object mappingObj)
        {
            UndoRedoStack stack = null;
            if (mappingObj != null)
            {
                lock (dicStackMapping)
                {
                    // The scan compares keys with == on object, which is reference identity, while
                    // the indexer and ContainsKey used elsewhere rely on the keys' Equals and
                    // GetHashCode.
                    foreach (var item in dicStackMapping.Keys)
                    {
                        if (item == mappingObj)
                        {
                            stack = dicStackMapping[item];
                            break;
                        }
                    }
                }
            }
            return stack;
        }
        /// <summary>
        /// 获取绑定对象相关撤销重做栈已储存撤销步数
        /// </summary>
        public int GetMappingObjectUndoCount(object mappingObj)
        {
            int count = 0;
            if (mappingObj != null)
            {
                // Returns 0 both when the object is unbound and when its stack is empty. The count
                // comes from the bound stack, whether or not it is current.
                lock (dicStackMapping)
                {
                    UndoRedoStack stack = null;
                    foreach (var item in dicStackMapping.Keys)
                    {
                        if (item == mappingObj)
                        {
                            stack = dicStackMapping[item];
                            break;
                        }
                    }
                    if (stack != null)
                    {
                        count = stack.GetUndoCount();
                    }
                }
            }
            return count;
        }
        /// <summary>
        /// 获取绑定对象相关撤销重做栈已储存重做步数
        /// </summary>
        public int GetMappingObjectRedoCount(object mappingObj)
        {
            int count = 0;
            if (mappingObj != null)
            {
                // Same lookup as the undo count, reading the bound stack's redo entries instead; 0
                // for unbound objects.
                lock (dicStackMapping)
                {
                    UndoRedoStack stack = null;
                    foreach (var item in dicStackMapping.Keys)
                    {
                        if (item == mappingObj)
                        {
                            stack = dicStackMapping[item];
                            break;
                        }
                    }
                    if (stack != null)
                    {
                        count = stack.GetRedoCount();
                    }
                }
            }
            return count;
        }
        /// <summary>
        /// 设置绑定对象和撤销重做栈的关联
        /// </summary>
        public void SetStackMappingObject(object mappingObj, UndoRedoStack stack)
        {
            // Both arguments must be non-null. The indexer replaces any earlier binding for the
            // same object, does not switch the current stack, and leaves other objects bound to
            // the same stack alone.
            if (mappingObj != null && stack != null)
            {
                lock (dicStackMapping)
                {
                    dicStackMapping[mappingObj] = stack;
                }
            }
        }
        /// <summary>
        /// 对某撤销重做栈清楚绑定对象
        /// </summary>
        public void ClearStackMappingObjectByStack(UndoRedoStack stack)
        {
            if (stack != null)
            {
                lock (dicStackMapping)
                {
                    object mappingObj = null;
                    // Only the first key found bound to the stack is removed; other objects bound
                    // to that stack keep their binding.
                    foreach (var item in dicStackMapping.Keys)
                    {
                        if (dicStackMapping[item] == stack)
                        {
                            mappingObj = item;
                            break;
                        }
                    }
                    if (mappingObj != null)
                    {
                        dicStackMapping.Remove(mappingObj);
                    }
                }

            }
        }
        /// <summary>
        /// 对某绑定对象清除已绑定的撤销重做栈
        /// </summary>
        public void ClearStackMappingObjectByMappingObject(object mappingObj)
        {
            if (mappingObj != null)
            {
                lock (dicStackMapping)
                {
                    // Removes the binding only; the stack and its operations are left untouched.
                    if (dicStackMapping.ContainsKey(mappingObj))
                    {
                        dicStackMapping.Remove(mappingObj);
                    }
                }
            }

        }
    }
}
