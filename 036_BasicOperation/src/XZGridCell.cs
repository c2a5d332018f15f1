/*
 * Stores the integer X and Z indices of one cell on an XZ-plane grid; both are set only by the
 * constructor and exposed read-only.
 */
using UnityEngine;

namespace BasicOperation
{
    public class XZGridCell
    {
        ///索引位置
        ///格子位置编号 xz平面
        private int _cellIndexX;
        private int _cellIndexZ;

        public int CellIndexX
        {
            get { return _cellIndexX; }
        }

        public int CellIndexZ
        {
            get { return _cellIndexZ; }
        }

        public XZGridCell(int cellIndexX, int cellIndexZ)
        {
            _cellIndexX = cellIndexX;
            _cellIndexZ = cellIndexZ;
        }
    }
}
