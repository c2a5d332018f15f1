/*
 * Drives UndoRedoManager.Instance with operations that only log their calls, checking one stack
 * per document, the count limit and the discarding of redo entries. SetCurrentUndoRedoStack binds
 * a document object to a stack and makes it current, and later adds, undos and redos act on that
 * stack. Because the manager is a singleton, the tests unsubscribe their handler and clear their
 * documents' mappings at the end.
 */
using System;
using System.Collections.Generic;
using PriviZo.UndoRedo;
using Xunit;

namespace Tests.UndoRedo
{
    public class UndoRedoManagerTests
    {
        /// <summary>
        /// Each Undo, Redo and Destory call appends its name to the shared log, so the tests can
        /// read the call order.
        /// </summary>
        private class SetValue : UndoRedoOperation
        {
            private readonly List<string> _log;
            private readonly string _name;

            public SetValue(List<string> log, string name)
            {
                _log = log;
                _name = name;
            }

            public override void Undo() { _log.Add("undo " + _name); }
            public override void Redo() { _log.Add("redo " + _name); }
            public override void Destory() { _log.Add("destroy " + _name); }
        }

        [Fact]
        public void EachDocumentHasItsOwnLimitedStackAndUndoRedoRunTheOperations()
        {
            UndoRedoManager manager = UndoRedoManager.Instance;
            var log = new List<string>();
            var trimmed = new List<UndoRedoOperation>();
            EventHandler<UndoEventArgs> onTrimmed = (s, e) => trimmed.AddRange(e.Operations);
            manager.OnUndoOperationRemoved += onTrimmed;
            object docA = new object(), docB = new object();
            var stackA = new UndoRedoStack();
            var stackB = new UndoRedoStack();

            manager.SetCurrentUndoRedoStack(docA, stackA);
            manager.SetMaxCount(2);
            var first = new SetValue(log, "1");
            manager.AddOperation(first);
            manager.AddOperation(new SetValue(log, "2"));
            manager.AddOperation(new SetValue(log, "3"));
            // With the limit at 2, the third add drops the oldest operation, and the removal event
            // hands exactly that one over.
            Assert.Equal(new[] { first }, trimmed);
            Assert.Equal(2, manager.GetUndoCount());

            manager.Undo();
            manager.Redo();
            manager.Undo();
            // Undo and redo both act on the newest operation, "3".
            Assert.Equal(new[] { "undo 3", "redo 3", "undo 3" }, log);

            manager.SetCurrentUndoRedoStack(docB, stackB);
            Assert.Equal(0, manager.GetUndoCount());
            Assert.Same(stackA, manager.GetMappingObjectStack(docA));
            // Document A kept "2" to undo and "3" to redo while B was current.
            Assert.Equal(1, manager.GetMappingObjectUndoCount(docA));
            Assert.Equal(1, manager.GetMappingObjectRedoCount(docA));

            manager.SetCurrentUndoRedoStack(docA, stackA);
            manager.AddOperation(new SetValue(log, "4"));
            // Adding after an undo discards the pending redo "3" and calls its Destory.
            Assert.Contains("destroy 3", log);
            Assert.Equal(0, manager.GetRedoCount());
            manager.OnUndoOperationRemoved -= onTrimmed;
            manager.ClearStackMappingObjectByMappingObject(docA);
            manager.ClearStackMappingObjectByMappingObject(docB);
        }

        [Fact]
        public void LoweringTheLimitKeepsTheNextRedoInLine()
        {
            UndoRedoManager manager = UndoRedoManager.Instance;
            var log = new List<string>();
            object doc = new object();
            manager.SetCurrentUndoRedoStack(doc, new UndoRedoStack());
            manager.AddOperation(new SetValue(log, "1"));
            manager.AddOperation(new SetValue(log, "2"));
            manager.AddOperation(new SetValue(log, "3"));
            manager.Undo();
            manager.Undo();
            // After three undos all three wait to be redone, "1" first.
            manager.Undo();

            manager.SetMaxCount(2);
            manager.Redo();

            // Lowering the limit to 2 while three redos wait does not drop "1", the next one in
            // line.
            Assert.Equal("redo 1", log[log.Count - 1]);
            manager.ClearStackMappingObjectByMappingObject(doc);
        }
    }
}
