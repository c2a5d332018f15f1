/*
 * An undo and redo step for one graffiti stroke: Execute writes the stroke's after bytes (NewData)
 * into its board, and UnExecute writes the before bytes (OldData) back. For steps whose OldData
 * equals NewData, undo leaves the texture as it is.
 */
using UnityEngine;
using PelmeNo.SimpleUndoRedo;
using VLPaint;
using VLPaint.PelmeNo;

namespace CYBEVIO.VREditor.Paint
{
    /// <summary>
    /// 撤销/恢复操作:涂鸦绘画类
    /// </summary>
    public class VLOperateGraffiti : IOperate
    {
        private VLGraffitiPaintData Data;
        public void Execute()
        {
            if (Data != null && Data.NewData != null)
            {
                Data.Board.SetTextureBytes(Data.NewData);
            }
        }

        public bool IsCanExecute()
        {
            if (Data != null && Data.Board != null && Data.NewData != null)
            {
                return true;
            }
            return false;
        }

        public void SetOperateData(object data = null)
        {
            // A payload of any other type becomes null, so IsCanExecute returns false.
            this.Data = data as VLGraffitiPaintData;
        }

        public void UnExecute()
        {
            if (Data != null && Data.OldData != null)
            {
                Data.Board.SetTextureBytes(Data.OldData);
            }
        }

    }

}
