/*
 * Event data reporting whether the painter tool was turned on or off; IsOn defaults to false and
 * any caller can set it.
 */
using System;

namespace SylaTec
{
    /// <summary>
    /// 画笔工具开启根关闭事件传递
    /// </summary>
    public class PainterStateChangedEventArgs : EventArgs
    {
        private bool isOn = false;

        public bool IsOn
        {
            get { return isOn; }
            set { isOn = value; }
        }
    }
}
