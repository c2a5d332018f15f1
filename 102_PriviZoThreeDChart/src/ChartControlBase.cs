/*
 * Base class for chart drag handles. Awake tags the object with ChartConfig.ChartControlTag and
 * finds or adds the ChartControlObject whose arrow meshes the highlight helpers drive. Cursor
 * display is passed to the ChartEvents handlers, and each handler is called only if it has been
 * assigned.
 */
using System.Collections;
using UnityEngine;

namespace PriviZo.ThreeDChart
{
    public abstract class ChartControlBase : MonoBehaviour
    {
        protected ChartControlObject _chartControlObject;

        public abstract void OnMouseDownControl();

        public abstract void OnMouseDragControl();

        public abstract void OnMouseUpControl();

        public abstract void OnDragIncrease();

        public abstract void OnDragDecrease();

        public abstract void CopyFrom(DataColumn dataColumn);

        protected virtual void Awake()
        {
            gameObject.tag = ChartConfig.ChartControlTag;
            _chartControlObject = GetComponent<ChartControlObject>();
            if (_chartControlObject == null)
            {
                // The new component is stored so the arrow calls can use it.
                _chartControlObject = gameObject.AddComponent<ChartControlObject>();
            }
        }

        protected virtual void ShowCursor()
        {
            if (SingletonBase<ChartEvents>.Instance.OnShowCursor != null)
            {
                SingletonBase<ChartEvents>.Instance.OnShowCursor(ChartConfig.CursorTexture);
            }
        }


        /// <summary>
        /// Waits until the end of the frame before raising OnHideCursor, so a cursor shown earlier
        /// in the same frame is hidden only after that frame.
        /// </summary>
        protected virtual IEnumerator HideCursor()
        {
            yield return new WaitForEndOfFrame();
            if (SingletonBase<ChartEvents>.Instance.OnHideCursor != null)
            {
                SingletonBase<ChartEvents>.Instance.OnHideCursor();
            }
        }

        /// <summary>
        /// Awake must have run first, because _chartControlObject is set only there.
        /// </summary>
        protected virtual void HighlightUpArrow()
        {
            _chartControlObject.HighlightUpArrow();
        }

        protected virtual void HighlightDownArrow()
        {
            _chartControlObject.HighlightDownArrow();
        }

        protected virtual void ClearArrowHighlight()
        {
            _chartControlObject.ClearAll();
        }

    }
}
