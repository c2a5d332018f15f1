/*
 * Records a chart item's scale before and after an edit, so undo and redo can set it back to
 * either value through SetScale. Both directions do nothing when the chart reference is null.
 */
using UnityEngine;
using PriviZo.UndoRedo;
using PriviZo.ThreeDChart;

namespace EltaTix.UndoRedoOperations
{
    class UndoRedoItemChartScale : UndoRedoOperation
    {
        ItemChart _itemChart;
        float _oldValue;
        float _newValue;

        public UndoRedoItemChartScale( ItemChart itemChart, float oldValue, float newValue)
        {
            _itemChart = itemChart;
            _oldValue = oldValue;
            _newValue = newValue;
        }

        public bool HaveChange()
        {
            // The float comparison is exact, so any nonzero difference counts as a change and only
            // identical values report none.
            return _oldValue != _newValue;
        }

        public override void Redo()
        {
            if (_itemChart != null)
            {
                _itemChart.SetScale(_newValue);
            }
        }

        public override void Undo()
        {
            if (_itemChart != null)
            {
                _itemChart.SetScale(_oldValue);
            }
        }
    }
}
