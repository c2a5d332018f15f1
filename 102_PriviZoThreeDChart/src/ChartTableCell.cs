/*
 * A string cell value plus its row and column index; Clone returns a memberwise copy of all three.
 */
using System;

namespace PriviZo.ThreeDChart
{
    public class ChartTableCell : ICloneable, IChartTableCell
    {
        public string Value { get; set; }

        public int RowIndex { get; set; }

        public int ColumnIndex { get; set; }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
