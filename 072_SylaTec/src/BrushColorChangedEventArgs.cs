/*
 * Event data that hands one brush colour choice to subscribers; BrushColorType stays None until
 * the raiser sets it.
 */
using System;

namespace SylaTec
{
    /// <summary>
    /// 画笔颜色切换事件传递
    /// </summary>
    public class BrushColorChangedEventArgs : EventArgs
    {
        private BrushColorType brushColorType = BrushColorType.None;

        public BrushColorType BrushColorType
        {
            get { return brushColorType; }
            set { brushColorType = value; }
        }
    }
}
