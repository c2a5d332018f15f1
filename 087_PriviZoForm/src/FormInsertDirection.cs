using PriviZo.Form;
using UnityEngine;
using UnityEngine.UI;

namespace PriviZo.Form
{
    /// <summary>
    /// Form insert direction.
    /// </summary>
    public enum FormInsertDirection
    {
        /// <summary>
        /// None is the first value, so an unset FormInsertDirection field defaults to None rather
        /// than a real direction.
        /// </summary>
        None,

        /// <summary>
        /// a upwards position.
        /// </summary>
        UpSide,

        /// <summary>
        /// a lower position.
        /// </summary>
        UnderSide,

        /// <summary>
        /// a position on the left.
        /// </summary>
        Left,

        /// <summary>
        /// a position on the right.
        /// </summary>
        Right
    }
}
