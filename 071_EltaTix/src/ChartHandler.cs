/*
 * Gates chart item drags on interactableDrag and the component's enabled state, and makes charts
 * whose data is not a real item count as hit by any point or box selection test; real items use
 * the base selection tests.
 */
using UnityEngine;
using PriviZo.PPTPage;
using PriviZo.DataProvider.BaseData;
using BasicOperation;
using PriviZo.ThreeDChart;
namespace EltaTix
{
    public class ChartHandler : PPTMouseEventHandler
    {
        /// <summary>
        /// Checked on each drag callback, so clearing it between begin and end also drops the end.
        /// </summary>
        public bool interactableDrag = true;
        ItemChart _itemChart = null;
        /// <summary>
        /// 仅在ItemChart中使用，加缓存避免多次访问单例
        /// </summary>
        ItemChart thisItemChart
        {
            // Resolved from the file manager by this game object and cached; a null or non-chart
            // result is not cached, so the lookup repeats on the next access.
            get { return _itemChart ?? (_itemChart = GalroRo.FileManager.Instance.GetItem(gameObject) as ItemChart); }
        }

        public override void OnBeginDragPrecisely(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (enabled && interactableDrag)
            {
                base.OnBeginDragPrecisely(eventData);
            }
        }

        public override void OnDragPrecisely(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (enabled && interactableDrag)
            {
                base.OnDragPrecisely(eventData);
            }
        }

        public override void OnEndDragPrecisely(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (enabled && interactableDrag)
            {
                base.OnEndDragPrecisely(eventData);
            }
        }

        public override bool IsGameObjectSelected(Vector3 screenPoint, Camera selectCam, out Vector3 selectionWorldPoint, bool bPreciseInterSect = false)
        {
            // A non-real chart reports a hit at Vector3.zero without any geometric test.
            if (!thisItemChart.ItemDataChart.IsRealItem)
            {
                selectionWorldPoint = Vector3.zero;
                return true;
            }
            return base.IsGameObjectSelected(screenPoint, selectCam, out selectionWorldPoint, bPreciseInterSect);
        }

        public override bool IsGameObjectSelectedInBox(Vector2 rectStart, Vector2 rectEnd, Camera cam)
        {
            if (!thisItemChart.ItemDataChart.IsRealItem)
            {
                return true;
            }
            return base.IsGameObjectSelectedInBox(rectStart, rectEnd, cam);
        }
    }
}
