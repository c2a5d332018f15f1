/*
 * Undo record for changing the playback settings of several actions at once: speed, start type,
 * sound type, sound id and sound path. The caller passes one snapshot list before the edit and,
 * through EndRecord, another after it, and entries are paired by position. Redo writes the end
 * values into each start entry's action, and undo writes the start values into each end entry's
 * action. Both lists are therefore expected to reference the same actions in the same order.
 */
using System;
using PriviZo.ActionComponent;
using PriviZo.UndoRedo;
using System.Collections.Generic;
using GalroRo;
using PriviZo.DataProvider.BaseData;

namespace EltaTix.UndoRedoOperations
{
    public class UndoRedoActionEffectModify : UndoRedoOperation
    {
        /// <summary>
        /// Snapshot of one action's settings. actionInfo refers to the live action whose fields get
        /// overwritten, while the other fields hold the values as they were when the snapshot was
        /// taken.
        /// </summary>
        public struct RecordInfo
        {
            public ActionData actionInfo;
            public ActionSpeedType actionSpeedType;
            public ActionStartType actionStartType;
            public ActionSoundType soundType;
            public string soundId;
            public string soundPath;
        }
        private PriviZo.PPTFile.FileInstance file = null;
        private PriviZo.PPTPage.PageInstance page = null;
        private List<RecordInfo> _startRecordItemInfos = null;
        private List<RecordInfo> _endRecordItemInfos = null;

        public UndoRedoActionEffectModify(PriviZo.PPTFile.FileInstance file, PriviZo.PPTPage.PageInstance page, List<RecordInfo> items)
        {
            this.file = file;
            this.page = page;
            _startRecordItemInfos = items;
        }

        //结束操作，记录操作后的子对象信息
        public void EndRecord(List<RecordInfo> items)
        {
            _endRecordItemInfos = items;
        }

        //从起始状态到结束状态
        public override void Redo()
        {
            // Example: with three start entries and only two end entries the counts differ, so
            // nothing is applied rather than pairing the entries partially.
            if (file == null || page == null || _startRecordItemInfos == null || _startRecordItemInfos.Count <= 0 || _endRecordItemInfos == null || _endRecordItemInfos.Count <= 0 || _startRecordItemInfos.Count != _endRecordItemInfos.Count)
                return;
            try
            {
                for (int i = 0; i < _startRecordItemInfos.Count; i++)
                {
                    _startRecordItemInfos[i].actionInfo.speedType = _endRecordItemInfos[i].actionSpeedType;
                    _startRecordItemInfos[i].actionInfo.startType = _endRecordItemInfos[i].actionStartType;
                    _startRecordItemInfos[i].actionInfo.soundType = _endRecordItemInfos[i].soundType;
                    _startRecordItemInfos[i].actionInfo.soundId = _endRecordItemInfos[i].soundId;
                    _startRecordItemInfos[i].actionInfo.soundPath = _endRecordItemInfos[i].soundPath;
                }
            }
            catch (System.Exception e)
            {
                LogHelper.LogError(e);
            }
        }

        //从结束状态到起始状态
        public override void Undo()
        {
            if (file == null || page == null || _startRecordItemInfos == null || _startRecordItemInfos.Count <= 0 || _endRecordItemInfos == null || _endRecordItemInfos.Count <= 0 || _startRecordItemInfos.Count != _endRecordItemInfos.Count)
                return;
            try
            {
                for (int i = 0; i < _startRecordItemInfos.Count; i++)
                {
                    // Mirror of Redo: the start values are written through the end list's action
                    // references.
                    _endRecordItemInfos[i].actionInfo.speedType = _startRecordItemInfos[i].actionSpeedType;
                    _endRecordItemInfos[i].actionInfo.startType = _startRecordItemInfos[i].actionStartType;
                    _endRecordItemInfos[i].actionInfo.soundType = _startRecordItemInfos[i].soundType;
                    _endRecordItemInfos[i].actionInfo.soundId = _startRecordItemInfos[i].soundId;
                    _endRecordItemInfos[i].actionInfo.soundPath = _startRecordItemInfos[i].soundPath;
                }
            }
            catch (System.Exception e)
            {
                LogHelper.LogError(e);
            }
        }
    }
}
