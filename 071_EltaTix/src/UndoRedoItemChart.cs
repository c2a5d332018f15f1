/*
 * Undo and redo for edits to one chart item. StartRecord keeps the item and a converted copy of
 * its chart data, and EndRecord takes a second copy. Undo or Redo writes the matching copy back,
 * rebuilds the chart model and refreshes the chart edit UI. StartRecord must come first, because
 * without an item both operations do nothing.
 */
using PriviZo.ThreeDChart;
using PriviZo.UndoRedo;
using SylaTec.UndoRedoOperations;
using System.Collections.Generic;

namespace EltaTix {
    public class UndoRedoItemChart : UndoRedoOperation, IUndoRedoItemOperation {

        /// <summary>
        /// Each snapshot is DataConvertUtility.ConvertToInstance of the chart data cast with as, so
        /// it is null if the conversion returns another type.
        /// </summary>
        struct RecordInfo {
            public ChartInfo chartInfo;
        }
        private RecordInfo _startRecordInfo;
        private RecordInfo _endRecordInfo;

        private ItemChart _itemChart;
        public ItemChart ItemChart { get { return _itemChart; } }

        /// <summary>
        /// Holds just the chart item, or is null before StartRecord.
        /// </summary>
        public List<PriviZo.DataProvider.BaseData.BaseInstance> RedoEditItems {
            get {
                if (_itemChart != null) {
                    List<PriviZo.DataProvider.BaseData.BaseInstance> instances = new List<PriviZo.DataProvider.BaseData.BaseInstance>();
                    instances.Add(_itemChart);
                    return instances;
                }
                return null;
            }
        }
        public List<PriviZo.DataProvider.BaseData.BaseInstance> UndoEditItems {
            get {
                if (_itemChart != null) {
                    List<PriviZo.DataProvider.BaseData.BaseInstance> instances = new List<PriviZo.DataProvider.BaseData.BaseInstance>();
                    instances.Add(_itemChart);
                    return instances;
                }
                return null;
            }
        }

        public void StartRecord(ItemChart itemChart) {
            _itemChart = itemChart;
            _startRecordInfo = GetRecordInfo(itemChart);
        }

        /// <summary>
        /// Takes the snapshot from the item passed in, not from the stored _itemChart.
        /// </summary>
        public void EndRecord(ItemChart itemChart) {
            _endRecordInfo = GetRecordInfo(itemChart);
        }

        public bool IsVaild() {
            return this._itemChart != null;
        }

        private RecordInfo GetRecordInfo(ItemChart itemChart) {
            RecordInfo recordInfo = new RecordInfo() {
                chartInfo = PriviZo.DataProvider.DataConvert.DataConvertUtility.ConvertToInstance(itemChart.ChartInfo) as ChartInfo
            };
            return recordInfo;
        }

        public override void Undo() {
            if (IsVaild()) {
                SetUndoRedoData(_startRecordInfo);
            }
        }
        
        public override void Redo() {
            if (IsVaild()) {
                SetUndoRedoData(_endRecordInfo);
            }
        }
        
        private void SetUndoRedoData(RecordInfo recordInfo) {

            // Assigns a fresh conversion of the snapshot rather than the snapshot itself, then
            // drops the old model and rebuilds it from the new data.
            _itemChart.ChartInfo = PriviZo.DataProvider.DataConvert.DataConvertUtility.ConvertToInstance(recordInfo.chartInfo) as ChartInfo;
            _itemChart.DeleteChartModel();
            _itemChart.UpdateChart(true);

            ChartEditControl.Instance.OnUpdateUIData();
        }
    }
}
