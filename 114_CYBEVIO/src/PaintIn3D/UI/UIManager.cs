/*
 * Creates and closes the paint panel. Creation loads the DlgPaintingMain prefab, places a copy
 * under the given canvas and hands that canvas to its PaintingMain. Closing goes through
 * PaintingMain.OnExitPainting, which destroys the panel.
 */
using UnityEngine;
using VLPaint.PelmeNo;

namespace PaintIn3D.UI
{
    public class UIManager
    {
        public static PaintingMain CreatePaintMainUI(Canvas mainCanvas)
        {
            GameObject dlgMainGo = ResourceLoaderHelper.Instance.LoadAssetByName<GameObject>("DLLInside/Prefabs/DlgPaintingMain");

            if (dlgMainGo)
            {
                GameObject tempObj = GameObject.Instantiate<GameObject>(dlgMainGo);

                // Passing false keeps the prefab's local position, rotation and scale relative to
                // the canvas instead of its world placement.
                tempObj.transform.SetParent(mainCanvas.transform, false);
                PaintingMain main = tempObj.GetComponent<PaintingMain>();
                if (main)
                {
                    main.SetMainCanvas(mainCanvas);
                    return main;
                }
            }

            // Returns null when the prefab does not load or the copy has no PaintingMain.
            return null;
        }

        public static void ClosePaintMainUI(GameObject dlgMainGo)
        {
            if (dlgMainGo)
            {
                PaintingMain main = dlgMainGo.GetComponent<PaintingMain>();

                if (main)
                {
                    main.OnExitPainting();
                }
            }
        }
    }
}
