/*
 * Records the transition effect type of a set of pages before and after an edit, and restores
 * either set on undo or redo. StartRecord and EndRecord must both run before Undo or Redo changes
 * anything. IsVaild needs both dictionaries, and RecordInfo is a struct whose dictionary starts
 * null. Through IUndoRedoItemOperation it exposes the recorded pages as edit items, and onRedoUndo
 * is raised after values are written.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using PriviZo.UndoRedo;
using Autofac;
using PriviZo.PPTPage;
using SylaTec.UndoRedoOperations;
using PriviZo.DataProvider.BaseData;

namespace EltaTix.UndoRedoOperations
{
    public class UndoRedoTransition : UndoRedoOperation, IUndoRedoItemOperation
    {
        private RecordInfo _startRecordInfo;
        private RecordInfo _endRecordInfo;
        public UnityAction onRedoUndo;

        /// <summary>
        /// Returns the pages from the start snapshot in the dictionary's enumeration order, or null
        /// before StartRecord.
        /// </summary>
        public List<BaseInstance> RedoEditItems
        {
            get
            {
                if (_startRecordInfo.pageTransition != null)
                {
                    var list = new List<BaseInstance>();
                    foreach (var item in _startRecordInfo.pageTransition)
                    {
                        list.Add(item.Key);
                    }
                    return list;
                }
                return null;
            }
        }
        /// <summary>
        /// Returns the pages from the end snapshot, or null before EndRecord.
        /// </summary>
        public List<BaseInstance> UndoEditItems
        {
            get
            {
                if (_endRecordInfo.pageTransition != null)
                {
                    var list = new List<BaseInstance>();
                    foreach (var item in _endRecordInfo.pageTransition)
                    {
                        list.Add(item.Key);
                    }
                    return list;
                }
                return null;
            }
        }

        public void StartRecord(List<PageInstance> pages)
        {
            _startRecordInfo = GetRecordInfo(pages);
        }
        public void EndRecord(List<PageInstance> pages)
        {
            _endRecordInfo = GetRecordInfo(pages);
        }
        public bool IsVaild()
        {
            return _startRecordInfo.pageTransition != null && _endRecordInfo.pageTransition != null;
        }
        /// <summary>
        /// The effect type is an int stored per page, so an edit made after recording does not
        /// change the snapshot. A duplicate page in the list makes Dictionary.Add throw.
        /// </summary>
        private RecordInfo GetRecordInfo(List<PageInstance> pages)
        {
            var recordInfo = new RecordInfo();
            recordInfo.pageTransition = new Dictionary<PageInstance, int>();
            for (int i = 0; i < pages.Count; i++)
            {
                recordInfo.pageTransition.Add(pages[i], pages[i].pageData.EffectType);
            }
            return recordInfo;
        }


        public override void Undo()
        {
            base.Undo();
            if (IsVaild())
            {
                SetUndoRedoData(_startRecordInfo);
                if (onRedoUndo != null)
                {
                    onRedoUndo.Invoke();
                }
            }
        }
        public override void Redo()
        {
            base.Redo();
            if (IsVaild())
            {
                SetUndoRedoData(_endRecordInfo);
                if (onRedoUndo != null)
                {
                    onRedoUndo.Invoke();
                }
            }
        }
        private void SetUndoRedoData(RecordInfo recordInfo)
        {
            // Only EffectType is written back. A page recorded with 3 gets 3 again, whatever its
            // current value.
            foreach (var item in recordInfo.pageTransition)
            {
                item.Key.pageData.EffectType = item.Value;
            }
        }
        private struct RecordInfo
        {
            public Dictionary<PageInstance, int> pageTransition;
        }
    }
}
