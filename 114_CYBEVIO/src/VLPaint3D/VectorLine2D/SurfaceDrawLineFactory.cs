using UnityEngine;
using UnityEngine.UI;
using VLPaint.PelmeNo;

namespace VLPaint3D.VectorLine2D
{
    /// <summary>
    /// Makes the surface boards: each a full-size board with a clear background under the
    /// canvas's "SurfacePanels" container, which is placed first so the boards lie beneath the
    /// canvas's other UI.
    /// </summary>
    public class SurfaceDrawLineFactory : IVLSingleton<SurfaceDrawLineFactory>
    {
        private GameObject container;

        public SurfaceDrawLine CreateDrawBoard(Canvas canvas)
        {
            if (container == null || container.transform.parent != canvas.transform)
            {
                container = new GameObject("SurfacePanels", typeof(RectTransform));
                container.transform.SetParent(canvas.transform, false);
                Stretch((RectTransform)container.transform);
                container.transform.SetAsFirstSibling();
            }
            GameObject board = new GameObject("SurfaceDrawBoard", typeof(RectTransform));
            board.transform.SetParent(container.transform, false);
            Stretch((RectTransform)board.transform);
            Image background = board.AddComponent<Image>();
            background.color = Color.clear;
            return board.AddComponent<SurfaceDrawLine>();
        }

        private static void Stretch(RectTransform rect)
        {
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
        }
    }
}
