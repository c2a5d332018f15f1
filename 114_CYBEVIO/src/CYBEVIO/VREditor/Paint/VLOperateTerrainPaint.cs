/*
 * An undo and redo step for one surface line that works only by toggling the line's IsHide flag,
 * so lines are hidden rather than removed. For a NEWLINE step, redo shows the line and undo hides
 * it; for an ERASE step, the two are reversed. Other Operation values and a missing line do
 * nothing, and IsCanExecute is true only when a line is set.
 */
using UnityEngine;
using CYBEVIO.VLPaint;
using PelmeNo.SimpleUndoRedo;
using VLPaint.PelmeNo;

namespace CYBEVIO.VREditor.Paint
{
    /// <summary>
    /// 撤销/恢复操作:3D平面绘画类
    /// </summary>
    public class VLOperateTerrainPaint : IOperate
    {
        VLTerrainPaintData data;
        public void Execute()
        {
            if (data != null)
            {
                if (data.Line != null)
                {
                    if (data.Operate == Operation.NEWLINE)
                    {
                        data.Line.IsHide = false;
                    }
                    else if (data.Operate == Operation.ERASE)
                    {
                        data.Line.IsHide = true;
                    }
                }
            }
        }

        public bool IsCanExecute()
        {
            if (data != null)
            {
                if (data.Line != null)
                {
                    return true;
                }
            }
            return false;
        }

        public void SetOperateData(object data = null)
        {
            this.data = data as VLTerrainPaintData;
        }

        public void UnExecute()
        {
            if (data != null)
            {
                if (data.Line != null)
                {
                    if (data.Operate == Operation.NEWLINE)
                    {
                        data.Line.IsHide = true;
                    }
                    else if (data.Operate == Operation.ERASE)
                    {
                        data.Line.IsHide = false;
                    }
                }
            }
        }

    }

}
