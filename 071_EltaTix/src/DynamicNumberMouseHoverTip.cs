/*
 * A hover tip for dynamic-number items that shows a text tip dialog aligned to the item. AddTip
 * attaches or reuses the component and sets its text and anchor, and CreateTipPanel opens the tip
 * and places it.
 */
using SylaTec;
using PriviZo.InputEvent;
using UnityEngine;

namespace EltaTix
{
    /// <summary>
    /// 动态数字_鼠标悬浮提示
    /// </summary>
    internal sealed class DynamicNumberMouseHoverTip : MouseHoverTip
    {
        public static void AddTip(GameObject obj, string TipText, TextAnchor textAnchor = TextAnchor.MiddleCenter)
        {
            if (obj != null)
            {
                // An existing component is reused, so a repeat call replaces the text instead of
                // adding a second tip.
                var tipObj = obj.GetComponent<DynamicNumberMouseHoverTip>();
                if (tipObj == null)
                    tipObj = obj.AddComponent<DynamicNumberMouseHoverTip>();
                tipObj.tipText = TipText;
                tipObj.textAnchor = textAnchor;
            }
        }

        protected override DlgBase CreateTipPanel()
        {
            DlgTextTip tipDlg = DlgTextTip.ShowTip(onGetTip == null ? tipText : onGetTip(), textAnchor);
            if (tipDlg != null)
            {
                RectTransform rectItem = transform as RectTransform;
                if (rectItem != null)
                {
                    Vector3[] rects = new Vector3[4];
                    rectItem.GetWorldCorners(rects);
                    // Corner 0 from GetWorldCorners is the bottom-left corner, converted to screen
                    // space through the UI camera.
                    Vector3 pos = RectTransformUtility.WorldToScreenPoint(SylaTec.CameraManager.UICamera, rects[0]);

                    Vector3 parentPos = pos;

                    var parentUI = transform.GetComponentInParent<DlgBase>();
                    if(parentUI != null)
                    {
                        RectTransform container = parentUI.transform.Find("Container") as RectTransform;
                        container.GetWorldCorners(rects);
                        parentPos = RectTransformUtility.WorldToScreenPoint(SylaTec.CameraManager.UICamera, rects[0]);
                    }

                    pos.x = Mathf.RoundToInt(pos.x);
                    // x follows the item's left edge, while y comes from the bottom of the
                    // enclosing dialog's Container, or from the item itself when no dialog is
                    // found; both are rounded to whole pixels.
                    pos.y = Mathf.RoundToInt(parentPos.y);
                    tipDlg.RefreshPos(pos, new Vector2(1f, 6f));
                }
            }
            return tipDlg;
        }
    }
}
