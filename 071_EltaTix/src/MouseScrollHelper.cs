/*
 * Holds one global MouseScrollType value, None by default, readable and writable from anywhere.
 */
using UnityEngine;

namespace EltaTix
{
    class MouseScrollHelper
    {
        public static MouseScrollType mouseScrollType = MouseScrollType.None;

        public enum MouseScrollType
        {
            None = 0,
            PageView = 1,
            EditScene = 2,
        }
    }
}
