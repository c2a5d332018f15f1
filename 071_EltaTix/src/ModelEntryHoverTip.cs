/*
 * Hover component for a model library entry. Init stores the title and body text, and
 * CreateTipPanel opens DlgModelEntryTip at the screen point of the entry's bottom-left corner.
 * CreateTipPanel passes both strings on and routes the panel's pointer enter and exit to
 * MouseHoverBase's handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using SylaTec;

namespace EltaTix {
    [RequireComponent(typeof(RectTransform))]
    internal class ModelEntryHoverTip : MouseHoverBase {
        private string _title;
        private string _content;

        /// <summary>
        /// Call this before CreateTipPanel runs, or the panel receives null strings.
        /// </summary>
        public void Init(string title,string content) {
            _title = title;
            _content = content;
        }
        protected override DlgBase CreateTipPanel() {
            var tipPanel = UIManager.Instance.Open<DlgModelEntryTip>();
            var corners = new Vector3[4];
            (transform as RectTransform).GetWorldCorners(corners);
            // SetPanel replaces y with a fixed value, so only this corner's x position takes
            // effect.
            var sp = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[0]);
            tipPanel.SetPanel(sp, _title,_content);
            tipPanel.onPointerEnter += OnEnterShowingTipPanel;
            tipPanel.onPointerExit += OnExitShowingTipPanel;
            return tipPanel;
        }
    }
}
