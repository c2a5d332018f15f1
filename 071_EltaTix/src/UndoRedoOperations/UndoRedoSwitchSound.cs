/*
 * Keeps two snapshots of each page's switch sound path and writes one of them back on undo or
 * redo. StartRecord and EndRecord each build a new page-to-path map. Undo applies the start map
 * and Redo the end map, and neither does anything until both maps exist. OnUndoRedoEvent runs only
 * after a snapshot has actually been applied.
 */
using UnityEngine.Events;
using PriviZo.UndoRedo;
using PriviZo.PPTPage;
using System.Collections.Generic;

namespace EltaTix.UndoRedoOperations
{
    // Undo and Redo of Switch Sound Edit
    public class UndoRedoSwitchSound : UndoRedoOperation
    {
        /// <summary>
        /// RecordInfo is a struct, so these start with a null map, which IsVaild treats as not yet
        /// recorded.
        /// </summary>
        private RecordInfo _startRecordInfo;
        private RecordInfo _endRecordInfo;
        public UnityAction OnUndoRedoEvent;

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
            return _startRecordInfo.pageSwitchSound != null && _endRecordInfo.pageSwitchSound != null;
        }

        private RecordInfo GetRecordInfo(List<PageInstance> pages)
        {
            var recordInfo = new RecordInfo();
            recordInfo.pageSwitchSound = new Dictionary<PageInstance, string>();
            for (int i = 0; i < pages.Count; i++)
            {
                // Dictionary.Add throws if a page is listed twice. Only the path string is stored
                // per page.
                recordInfo.pageSwitchSound.Add(pages[i], pages[i].pageData.soundEffectPath);
            }
            return recordInfo;
        }


        public override void Undo()
        {
            base.Undo();
            if (IsVaild())
            {
                SetUndoRedoData(_startRecordInfo);
                if (OnUndoRedoEvent != null)
                {
                    OnUndoRedoEvent.Invoke();
                }
            }
        }
        public override void Redo()
        {
            base.Redo();
            if (IsVaild())
            {
                SetUndoRedoData(_endRecordInfo);
                if (OnUndoRedoEvent != null)
                {
                    OnUndoRedoEvent.Invoke();
                }
            }
        }
        private void SetUndoRedoData(RecordInfo recordInfo)
        {
            // Pages outside the snapshot keep their current path.
            foreach (var item in recordInfo.pageSwitchSound)
            {
                item.Key.pageData.soundEffectPath = item.Value;
            }
        }
        private struct RecordInfo
        {
            public Dictionary<PageInstance, string> pageSwitchSound;
        }
    }
}
