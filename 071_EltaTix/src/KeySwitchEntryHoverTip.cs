/*
 * Opens the key-switch tip panel for this entry and places it from the screen point of the entry's
 * bottom-right corner. It also routes the panel's pointer enter and exit back to MouseHoverBase's
 * handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using SylaTec;

namespace EltaTix {
    [RequireComponent(typeof(RectTransform))]
    internal class KeySwitchEntryHoverTip : MouseHoverBase {
        protected override DlgBase CreateTipPanel() {
            var tipPanel = UIManager.Instance.Open<DlgKeySwitchEntryTip>();
            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so index 3 is
            // the bottom-right corner.
            var corners = new Vector3[4];
            (transform as RectTransform).GetWorldCorners(corners);
            var sp = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[3]);
            tipPanel.SetPanel(sp);
            tipPanel.onPointerEnter += OnEnterShowingTipPanel;
            tipPanel.onPointerExit += OnExitShowingTipPanel;
            return tipPanel;
        }
    }
}
