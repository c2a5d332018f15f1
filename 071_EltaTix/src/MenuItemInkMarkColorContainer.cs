/*
 * Holds the ink-mark colour swatches. Create loads the MenuItemInkMarkColorContainer prefab and
 * logs on failure. SetPosition parents the container under the given menu row and shifts it right
 * by that row's width.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    class MenuItemInkMarkColorContainer : MenuContainer
    {
        public override GameObject Create()
        {
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItemInkMarkColorContainer");
            if (obj != null)
            {

            }
            else
            {
                LogHelper.Log(string.Format("MenuContainer Create fail {0}", GetType()));
            }
            return obj;
        }

        public override void SetPosition(Transform trans)
        {
            if (obj != null)
            {
                RectTransform rt = obj.transform as RectTransform;

                obj.transform.SetParent(trans);
                rt.localScale = Vector3.one;
                rt.localPosition = Vector3.zero;
                Vector2 newPos = rt.localPosition;
                // Starts from local zero, so the result is (row width, 0): a row 240 wide yields
                // anchoredPosition3D (240, 0, 0), with z set to 0 by the Vector2-to-Vector3
                // conversion.
                newPos.x += (trans as RectTransform).rect.width;
                (obj.transform as RectTransform).anchoredPosition3D = newPos;
            }
        }
    }
}
