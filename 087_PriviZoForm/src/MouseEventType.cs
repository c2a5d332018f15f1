using UnityEngine;

namespace PriviZo.Form
{
    /// <summary>
    /// Mouse event type.
    /// </summary>
    public enum MouseEventType
    {
        /// <summary>
        /// Mouse 事件没有发生.
        /// </summary>
        None,

        /// <summary>
        /// 鼠标进入.
        /// </summary>
        Enter,

        /// <summary>
        /// 鼠标按下.
        /// </summary>
        Down,

        /// <summary>
        /// 鼠标拖动.
        /// </summary>
        Drag,

        /// <summary>
        /// 鼠标释放.
        /// </summary>
        Up,

        /// <summary>
        /// 鼠标退出.
        /// </summary>
        Exit,

        /// <summary>
        /// 鼠标Hover.
        /// </summary>
        Hover
    }
}
