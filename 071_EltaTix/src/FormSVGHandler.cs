/*
 * Mouse handler for form SVG items: drag begin, move and end reach the base only while the
 * component is enabled and interactableDrag is true, and any point or box selection test counts as
 * a hit at the world origin.
 */
using PriviZo.DataProvider.BaseData;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EltaTix
{
    public sealed class FormSVGHandler : PPTMouseEventHandler
    {
        /// <summary>
        /// Checked on each of the three drag callbacks, so clearing it between begin and end also
        /// drops the end.
        /// </summary>
        public bool interactableDrag = true;
       

        public override void OnBeginDragPrecisely(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (this.enabled && interactableDrag)
            {
                base.OnBeginDragPrecisely(eventData);
            }

        }

        public override void OnDragPrecisely(PointerEventData eventData)
        {
            if (this.enabled && interactableDrag)
            {
                base.OnDragPrecisely(eventData);
            }
        }

        public override void OnEndDragPrecisely(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (this.enabled && interactableDrag)
            {
                base.OnEndDragPrecisely(eventData);
            }
        }

        public override bool IsGameObjectSelected(Vector3 screenPoint, Camera selectCam, out Vector3 selectionWorldPoint, bool bPreciseInterSect = false)
        {
            selectionWorldPoint = Vector3.zero;
            return true;
        }

        public override bool IsGameObjectSelectedInBox(Vector2 rectStart, Vector2 rectEnd, Camera cam)
        {
            return true;
        }
    }
}
