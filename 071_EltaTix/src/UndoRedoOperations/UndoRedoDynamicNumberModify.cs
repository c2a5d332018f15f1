/*
 * Snapshots the data of a list of dynamic number items before and after an edit, and writes either
 * snapshot back on Undo or Redo. StartRecord stores the item list and takes the first snapshot.
 * EndRecord takes the second snapshot from the same items, so the two calls must bracket the edit.
 * Each snapshot and each restore passes the data through DataConvertUtility.ConvertToInstance.
 */
using Autofac;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using PriviZo.DynamicNumber;
using PriviZo.UndoRedo;
using System.Collections.Generic;
using System.Linq;

namespace EltaTix.UndoRedoOperations
{
    internal class UndoRedoDynamicNumberModify : UndoRedoOperation
    {
        private List<ItemDynamicNumber> _dynamicNumbers = null;
        private Dictionary<ItemDynamicNumber, ItemDynamicNumberData> _startRecordInfo = null;
        private Dictionary<ItemDynamicNumber, ItemDynamicNumberData> _endRecordInfo = null;

        /// <summary>
        /// 起始记录
        /// </summary>
        /// <param name="dynamicNumbers">动态数组item</param>
        public void StartRecord(List<ItemDynamicNumber> dynamicNumbers)
        {
            _dynamicNumbers = dynamicNumbers;
            Record(ref _startRecordInfo);
        }

        /// <summary>
        /// 结束记录
        /// </summary>
        public void EndRecord()
        {
            Record(ref _endRecordInfo);
        }

        /// <summary>
        /// False for a null or empty item list. In that case Record leaves its dictionary null, and
        /// Undo and Redo do nothing.
        /// </summary>
        public bool IsVaild()
        {
            return _dynamicNumbers != null && _dynamicNumbers.Count > 0;
        }

        private void Record(ref Dictionary<ItemDynamicNumber, ItemDynamicNumberData> record)
        {
            if (IsVaild())
            {
                record = new Dictionary<ItemDynamicNumber, ItemDynamicNumberData>();

                for (int i = 0; i < _dynamicNumbers.Count; i++)
                {
                    // If the same item appears twice in the list, only the later conversion is
                    // kept under its key.
                    record[_dynamicNumbers[i]] = DataConvertUtility.ConvertToInstance(_dynamicNumbers[i].ItemData) as ItemDynamicNumberData;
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

        private void SetUndoRedoData(Dictionary<ItemDynamicNumber, ItemDynamicNumberData> recordInfo)
        {
            if (IsVaild() && recordInfo != null)
            {
                for (int i = 0; i < recordInfo.Count; i++)
                {
                    var info = recordInfo.ElementAt(i);
                    // The stored snapshot is passed through ConvertToInstance again on each
                    // restore instead of being handed to SetItemData as is.
                    info.Key.SetItemData(DataConvertUtility.ConvertToInstance(info.Value) as ItemDynamicNumberData);
                }
            }
        }
    }
}
