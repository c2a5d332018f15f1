/*
 * Saves snapshots of a set of form items so an edit to them can be undone and redone. StartRecord
 * syncs each form and stores the item list together with a clone of each item's data. EndRecord
 * must follow; it re-syncs and clones the same items into the end snapshot. Undo and Redo copy a
 * snapshot's data back onto the live items, recompute cell heights and form position, restore each
 * transform, and then take one page snapshot. Until both records hold item lists, undo and redo
 * run only the base-class step.
 */
using System.Collections.Generic;
using UnityEngine;
using PriviZo.UndoRedo;
using PriviZo.Form;
using SylaTec;
using SylaTec.UndoRedoOperations;
using GalroRo;
using PriviZo.DataProvider.BaseData;

namespace EltaTix.UndoRedoOperations
{
    class UndoRedoItemFormModify : UndoRedoOperation, IUndoRedoItemOperation
    {
        /// <summary>
        /// Each form item is paired with the data clone at the same index, and SetUndoRedoData
        /// relies on the two lists being index-aligned and of equal length.
        /// </summary>
        public struct RecordInfo
        {
            public List<ItemFormComp> formItem;
            public List<ItemDataForm> formData;
        }

        RecordInfo _startRecordInfo;
        RecordInfo _endRecordInfo;

        public RecordInfo StartRecordInfo
        {
            get
            {
                return _startRecordInfo;
            }
        }

        public RecordInfo EndRecordInfo
        {
            get
            {
                return _endRecordInfo;
            }
        }

        public List<BaseInstance> RedoEditItems
        {
            get
            {
                // EndRecord reuses the start record's item list, so once both records exist this
                // property and UndoEditItems expose the same items. Each call builds a new
                // BaseInstance list, and the result is null when StartRecord has stored no items.
                if (_startRecordInfo.formItem != null)
                {
                    List<BaseInstance> itemFormComps = new List<BaseInstance>();
                    for (int i = 0; i < _startRecordInfo.formItem.Count; i++)
                    {
                        itemFormComps.Add(_startRecordInfo.formItem[i]);
                    }
                    return itemFormComps;
                }
                return null;
            }
        }
        public List<BaseInstance> UndoEditItems
        {
            get
            {
                if (_endRecordInfo.formItem != null)
                {
                    List<BaseInstance> itemFormComps = new List<BaseInstance>();
                    for (int i = 0; i < _endRecordInfo.formItem.Count; i++)
                    {
                        itemFormComps.Add(_endRecordInfo.formItem[i]);
                    }
                    return itemFormComps;
                }
                return null;
            }
        }

        public void StartRecord(List<ItemFormComp> formItem)
        {
            // A null list leaves the previous start record as it was, so on a fresh operation
            // IsVaild stays false.
            if (formItem != null)
            {
                var formDatas = new List<ItemDataForm>();
                for (int i = 0; i < formItem.Count; i++)
                {
                    // SyncData runs before Clone, so the stored data reflects the form as it is at
                    // this moment.
                    formItem[i].SyncData();
                    formDatas.Add(formItem[i].Data.Clone() as ItemDataForm);
                }
                _startRecordInfo = new RecordInfo()
                {
                    formItem = formItem,
                    formData = formDatas,
                };
            }
        }

        public void EndRecord()
        {
            // EndRecord works on the item list that StartRecord saved. Without a prior StartRecord
            // that had a list, the end record stays empty.
            if (_startRecordInfo.formItem != null)
            {
                var formDatas = new List<ItemDataForm>();
                for (int i = 0; i < _startRecordInfo.formItem.Count; i++)
                {
                    _startRecordInfo.formItem[i].SyncData();
                    formDatas.Add(_startRecordInfo.formItem[i].Data.Clone() as ItemDataForm);
                }
                _endRecordInfo = new RecordInfo()
                {
                    formItem = _startRecordInfo.formItem,
                    formData = formDatas,
                };
            }
        }

        public override void Undo()
        {
            base.Undo();
            if (IsVaild())
            {
                SetUndoRedoData(_startRecordInfo);
            }
        }

        public override void Redo()
        {
            base.Redo();
            if (IsVaild())
            {
                SetUndoRedoData(_endRecordInfo);
            }
        }

        private void SetUndoRedoData(RecordInfo info)
        {
            // Any active 3D text input is deactivated before the form data under it is replaced.
            Text3DInputUtility.Instance.DeactivateInput();
            for (int i = 0; i < info.formItem.Count; i++)
            {
                // The stored snapshot is cloned again and the clone's fields are copied onto the
                // item's live form data, so the record object itself is never handed to the item
                // and can be applied again on a later undo or redo.
                ItemDataForm dataForm = info.formData[i].Clone() as ItemDataForm;
                var itemData = info.formItem[i].itemDataForm;
                Tools.CopyField(dataForm, itemData);

                // Cell text height is recalculated before the form position. The transform values
                // written afterwards come from the snapshot rather than from this recalculation.
                FormDisplayManager.Instance.RefCellTextHeight(info.formItem[i]);
                FormDisplayManager.Instance.ReCalcFormPosition(info.formItem[i], FormDisplayManager.eFixedFormCorner.eFixedNone, false, true);

                var trans = info.formItem[i].Root.transform;
                trans.localPosition = dataForm.LocalPosition;
                trans.localRotation = Quaternion.Euler(dataForm.LocalRotation);
                trans.localScale = dataForm.LocalScale;
            }

            // A single page snapshot is taken after all items have been restored.
            SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.CurrentPage);
        }

        public bool IsVaild()
        {
            // Both records need item lists, and the end record only gets one when EndRecord runs
            // after a StartRecord that received a non-null list.
            return _startRecordInfo.formItem != null && _endRecordInfo.formItem != null;
        }
    }
}
