/*
 * Captures each page's foreground decoration before and after an edit, and reapplies one of the
 * two captures on undo or redo. StartRecord and EndRecord must both run before Undo or Redo can do
 * anything. IsVaild checks that both snapshots hold a dictionary, and RecordInfo is a struct whose
 * dictionary stays null until it is recorded. Applying a snapshot resolves ForegroundControl from
 * the container and passes each recorded decoration to DownloadAndApplyForeground for its own
 * page. It then fires onRedoUndo.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using PriviZo.UndoRedo;
using Autofac;
using PriviZo.PPTPage;
using SylaTec.UndoRedoOperations;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using SylaTec;

using GalroRo;

namespace EltaTix.UndoRedoOperations
{
    public class UndoRedoForeground : UndoRedoOperation,IUndoRedoItemOperation
    {
        private RecordInfo _startRecordInfo;
        private RecordInfo _endRecordInfo;
        public UnityAction onRedoUndo;
        /// <summary>
        /// Lists the pages keyed in the start snapshot, or returns null when StartRecord has not
        /// run.
        /// </summary>
        public List<BaseInstance> RedoEditItems
        {
            get
            {
                if (_startRecordInfo.pageForegroundDecoration != null)
                {
                    var list = new List<BaseInstance>();
                    foreach (var item in _startRecordInfo.pageForegroundDecoration)
                    {
                        list.Add(item.Key);
                    }
                    return list;
                }
                return null;
            }
        }
        /// <summary>
        /// Lists the pages keyed in the end snapshot, or returns null when EndRecord has not run.
        /// </summary>
        public List<BaseInstance> UndoEditItems
        {
            get
            {
                if (_endRecordInfo.pageForegroundDecoration != null)
                {
                    var list = new List<BaseInstance>();
                    foreach (var item in _endRecordInfo.pageForegroundDecoration)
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
            return _startRecordInfo.pageForegroundDecoration != null && _endRecordInfo.pageForegroundDecoration != null;
        }
        /// <summary>
        /// Builds a fresh page-to-decoration map. Dictionary.Add throws if the same page appears
        /// twice in the list. An empty list gives an empty but non-null map, which still passes
        /// IsVaild.
        /// </summary>
        private RecordInfo GetRecordInfo(List<PageInstance> pages)
        {
            var recordInfo = new RecordInfo();
            recordInfo.pageForegroundDecoration = new Dictionary<PageInstance, ForegroundComponent.ForegroundDecoration>();
            for (int i = 0; i < pages.Count; i++)
            {
                recordInfo.pageForegroundDecoration.Add(pages[i], ForegroundControl.GetForegroundDecorationFromPage(pages[i]));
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
            ForegroundControl foregroundControl = DependencyInjection.Container.Resolve<ForegroundControl>();
            foreach (var item in recordInfo.pageForegroundDecoration)
            {
                var file = FileManager.Instance.GetFileByPage(item.Key);
                // Each page gets its own call with a one-element list, so each one receives the
                // decoration recorded for it rather than one shared value.
                foregroundControl.DownloadAndApplyForeground(item.Value, new List<PageInstance>() { item.Key }, null);
            }
        }
        private struct RecordInfo
        {
            public Dictionary<PageInstance, ForegroundComponent.ForegroundDecoration> pageForegroundDecoration;
        }
    }
}
