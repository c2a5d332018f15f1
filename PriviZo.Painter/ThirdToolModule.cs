using CYBEVIO.VREditor.Paint;
using UnityEngine;

namespace PriviZo.Painter
{
    /// <summary>
    /// The micro-lesson toolbar's pen and eraser: switches drawing and erasing on the surface drawing board
    /// of the painting part (114's VLSurfacePaintMgr, which the slide ink also draws on). The lines belong
    /// to the page they were drawn on: another page starts with none.
    /// </summary>
    public class ThirdToolModule : MonoBehaviour
    {
        private int _curPageIndex = -1;

        public void SetCurPageIndex(int pageIndex)
        {
            if (pageIndex != _curPageIndex)
            {
                _curPageIndex = pageIndex;
                DestroyAllLines();
            }
        }

        public void DestroyAllLines()
        {
            VLSurfacePaintMgr.Instance.DestroyAllLines();
        }

        public void SetBrushToolEnable(bool enable)
        {
            if (enable)
            {
                VLSurfacePaintMgr.Instance.StartPaint();
            }
            else
            {
                VLSurfacePaintMgr.Instance.StopPaint();
            }
        }

        public void SetEraserEnable(bool enable)
        {
            if (enable)
            {
                VLSurfacePaintMgr.Instance.StartErase();
            }
            else
            {
                VLSurfacePaintMgr.Instance.StopErase();
            }
        }
    }
}
