/*
 * Snapshots the data of one or more word cloud items before and after a change, and copies a
 * snapshot back into each item on undo or redo. StartRecord fixes the item list and two flags that
 * choose how each item is redrawn. EndRecord reuses that list, so it must come after StartRecord.
 * Applying a snapshot copies fields into ItemData, resets TempWordCloudText to the restored texts,
 * redraws, and refreshes the current page snapshot.
 */
using PriviZo.UndoRedo;
using SylaTec;
using System.Collections.Generic;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using PriviZo.WordCloud;
using System.Linq;
using Newtonsoft.Json;
using GalroRo;
using Tools = SylaTec.Tools;

namespace EltaTix.UndoRedoOperations
{
    public class UndoRedoWordCloudModify : UndoRedoOperation
    {
        private List<ItemWordCloud> _wordClouds = null;
        private bool _isBehaviourChange = false;
        private bool _isTextChange = false;
        private Dictionary<ItemWordCloud, ItemDataWordCloud> _startRecordInfo = null;
        private Dictionary<ItemWordCloud, ItemDataWordCloud> _endRecordInfo = null;
        public void StartRecord(List<ItemWordCloud> wordClouds, bool isBehaviourChange, bool isTextChange)
        {
            _wordClouds = wordClouds;
            _isBehaviourChange = isBehaviourChange;
            _isTextChange = isTextChange;
            Record(ref _startRecordInfo);
        }
        public void EndRecord()
        {
            Record(ref _endRecordInfo);
        }
        public bool IsVaild()
        {
            return _wordClouds != null && _wordClouds.Count > 0;
        }
        /// <summary>
        /// Uses the indexer, so a repeated item overwrites its earlier entry instead of throwing.
        /// With no items, the record is left untouched.
        /// </summary>
        private void Record(ref Dictionary<ItemWordCloud, ItemDataWordCloud> record)
        {
            if (IsVaild())
            {
                record = new Dictionary<ItemWordCloud, ItemDataWordCloud>();
                for (int i = 0; i < _wordClouds.Count; i++)
                {
                    record[_wordClouds[i]] = DataConvertUtility.ConvertToInstance(_wordClouds[i].Data) as ItemDataWordCloud;
                }
            }
        }


        public override void Undo()
        {
            base.Undo();
            SetUndoRedoData(_startRecordInfo);
        }

        public override void Redo()
        {
            base.Redo();
            SetUndoRedoData(_endRecordInfo);
        }
        private void SetUndoRedoData(Dictionary<ItemWordCloud, ItemDataWordCloud> recordInfo)
        {
            if (IsVaild() && recordInfo != null)
            {

                for (int i = 0; i < recordInfo.Count; i++)
                {
                    var val = recordInfo.ElementAt(i);
                    // The stored value is converted again, and that result, not the stored object,
                    // is passed to CopyField.
                    var old = DataConvertUtility.ConvertToInstance(val.Value) as ItemDataWordCloud;
                    Tools.CopyField(old, val.Key.ItemData);
                    val.Key.TempWordCloudText = val.Key.ItemData.Texts;
                    // A text change takes precedence: with both flags set only UpdateWordCloud
                    // runs, and with neither set the item is not redrawn.
                    if (_isTextChange)
                    {
                        val.Key.UpdateWordCloud();
                    }
                    else if (_isBehaviourChange)
                    {
                        val.Key.RefreshWordCloud();
                    }
                }

                if (GalroRo.FileManager.Instance.CurrentFile != null)
                {
                    SnapshotHelper.SnapshotPage(GalroRo.FileManager.Instance.CurrentFile.CurrentPage);
                }
            }
        }
    }
}
