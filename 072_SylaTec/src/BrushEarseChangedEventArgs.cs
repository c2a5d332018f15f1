/*
 * Event data for the eraser being switched on or off; IsOn defaults to false and only this
 * assembly can set it.
 */
using System;

namespace SylaTec
{
    /// <summary>
    /// 画笔橡皮擦状态切换事件传递类
    /// </summary>
    public class BrushEarseChangedEventArgs : EventArgs
    {
        private bool isOn = false;

        public bool IsOn
        {
            get { return isOn; }
            internal set { isOn = value; }
        }
    }
}
