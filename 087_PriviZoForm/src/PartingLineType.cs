using UnityEngine;
using PriviZo.Form.Drag;

namespace PriviZo.Form
{
    /// <summary>
	/// Parting line type.
	/// </summary>
    public enum PartingLineType
    {
        /// <summary>
        /// The column.
        /// </summary>
        Column,

        /// <summary>
        /// The row.
        /// </summary>
        Row
    }
}
