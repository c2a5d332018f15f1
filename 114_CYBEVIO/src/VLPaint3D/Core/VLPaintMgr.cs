/*
 * Singleton that holds the current painting mode, which starts as SurfacePaint, plus helpers that
 * hide or show the follow-object button for an id.
 */
using UnityEngine;
using CYBEVIO.VREditor.Paint;
using VLPaint.PelmeNo;

namespace VLPaint3D.Core
{
    /// <summary>
    /// 涂鸦管理类
    /// </summary>
    public class VLPaintMgr
    {
        /// <summary>
        /// Eagerly created shared instance, so every user of it sees mode changes made through
        /// CurPaintMode.
        /// </summary>
        public static VLPaintMgr Instance = new VLPaintMgr();

        public enum PaintingMode
        {
            TerrainPaint = 0,   //地形编辑模式
            ObjectPaint = 1,    //物体编辑模式
            SurfacePaint = 2,   //表面编辑模式
        }
        
        public PaintingMode CurPaintMode
        {
            get { return _curPaintMode; }
            set { _curPaintMode = value; }
        } 
        private PaintingMode _curPaintMode = PaintingMode.SurfacePaint;
        /// <summary>
        /// 隐藏按钮
        /// </summary>
        public void HideLabel(string id)
        {
            // Unlike VLLabelMgr, this records no state: only the button is toggled, and an id
            // without a button is ignored silently.
            var btn = VLGraffitiPaintMgr.Instance.GetFollowObjectButton(id);
            if (btn == null) return;
            btn.Hide();
        }
        public void ShowLabel(string id)
        {
            var btn = VLGraffitiPaintMgr.Instance.GetFollowObjectButton(id);
            if (btn == null) return;
            btn.Show();
        }
    }
}
