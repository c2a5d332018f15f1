/*
 * A row of chart table cells whose Clone deep-copies the cell list, so edits to the copy's cells
 * leave the original row untouched.
 */
using System;
using System.Collections.Generic;

namespace PriviZo.ThreeDChart
{
    public class ChartTableRow:ICloneable
    {
        private List<ChartTableCell> _rowItems = new List<ChartTableCell>();
        public List<ChartTableCell> RowItems
        {
            get
            {
                return _rowItems;
            }
            set
            {
                _rowItems = value;
            }
        }

        public object Clone()
        {
            ChartTableRow obj = new ChartTableRow();
            // Each cell is cloned into a new list of the same size; an empty row gives a clone
            // with an empty list.
            List<ChartTableCell> copyValues = new List<ChartTableCell>(_rowItems.Count);
            for(int i = 0; i < _rowItems.Count; i++)
            {
                copyValues.Add((ChartTableCell)_rowItems[i].Clone());
            }
            obj._rowItems = copyValues;
            return obj;
        }
    }
}
