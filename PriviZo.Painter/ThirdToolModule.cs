using CYBEVIO.VREditor.Paint;
using UnityEngine;

namespace PriviZo.Painter
{
    /// <summary>
    /// The micro-lesson toolbar's pen and eraser: switches drawing and erasing on the surface drawing board
    /// of the painting part (114's VLSurfacePaintMgr, which the slide ink also draws on).
    /// </summary>
    public class ThirdToolModule : MonoBehaviour
    {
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
