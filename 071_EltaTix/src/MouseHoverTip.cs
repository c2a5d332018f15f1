/*
 * A hover tip that shows text through DlgTextTip, either a fixed string or one returned by a
 * callback when the tip opens. The static helpers add or reuse the component on a GameObject and
 * set it up, or remove it. Each tip is moved under a new overlay Canvas, which is destroyed when
 * the tip reports exit or when the component is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// 悬浮提示控件
    /// </summary>
    class MouseHoverTip : MouseHoverBase
    {
        public delegate string HoverTipHandler();

        protected string tipText = string.Empty;
        protected HoverTipHandler onGetTip = null;
        protected TextAnchor textAnchor = TextAnchor.MiddleCenter;
        private GameObject _tempCanvasObj;

        /// <summary>
        /// An existing component is reused, so calling again only replaces the settings. The hide
        /// delay is set to 0, so CheckShowHide closes the tip in the same frame the pointer leaves
        /// unless it is already flagged as over the panel.
        /// </summary>
        public static void AddMouseHoverTip(GameObject obj, string TipText, TextAnchor textAnchor = TextAnchor.MiddleLeft,bool includeChild=true)
        {
            if (obj != null)
            {
                MouseHoverTip tip = obj.GetComponent<MouseHoverTip>();

                if (tip == null)
                {
                    tip = obj.AddComponent<MouseHoverTip>();
                }
                tip.exitWaitHideTime = 0;
                tip.isIncludeChild = includeChild;
                tip.tipText = TipText;
                tip.textAnchor = textAnchor;
            }
        }

        /// <summary>
        /// Leaves exitWaitHideTime and isIncludeChild as they are; a set handler takes precedence
        /// over tipText.
        /// </summary>
        public static void AddMouseHoverTip(GameObject obj, HoverTipHandler tipAction, TextAnchor textAnchor = TextAnchor.MiddleCenter)
        {
            if (obj != null)
            {
                MouseHoverTip tip = obj.GetComponent<MouseHoverTip>();

                if (tip == null)
                {
                    tip = obj.AddComponent<MouseHoverTip>();
                }
                tip.onGetTip = tipAction;
                tip.textAnchor = textAnchor;
            }
        }

        public static void RemoveMouseHoverTip(GameObject obj)
        {
            if (obj != null)
            {
                MouseHoverTip tip = obj.GetComponent<MouseHoverTip>();

                if (tip != null)
                {
                    // DestroyImmediate removes the component at once rather than at the end of the
                    // frame.
                    GameObject.DestroyImmediate(tip);
                }
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            this.DestroyCanvas();
        }

        protected override DlgBase CreateTipPanel()
        {
            // The handler is called each time a tip opens, so the text can differ between
            // showings.
            DlgBase tip = DlgTextTip.ShowTip(this.onGetTip == null ? this.tipText : this.onGetTip(), this.textAnchor);
            
            // A separate screen-space overlay canvas with sortingOrder 1 draws the tip above
            // overlay canvases with a lower order; SetParent with false keeps the tip's local
            // layout values.
            _tempCanvasObj = new GameObject("MouseHoverTipCanvas",
                new System.Type[] { typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster) });
            tip.transform.SetParent(_tempCanvasObj.transform, false);
            Canvas canvas = _tempCanvasObj.GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = 1;
            
            // When the tip signals exit, its temporary canvas is destroyed with it.
            tip.onExitAction += OnExitTip;
            return tip;
        }

        void OnExitTip(DlgBase dlg)
        {
            this.DestroyCanvas();
        }

        void DestroyCanvas()
        {
            if (_tempCanvasObj != null)
            {
                Destroy(_tempCanvasObj);
            }
            // Clearing the reference makes a second call, from OnExitTip and then OnDisable, do
            // nothing.
            _tempCanvasObj = null;
        }
    }
}
