/*
 * Mouse handler for math items that treats every point and every selection box as hitting the
 * item, with a zero world point for point hits.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using GalroRo;
using BasicOperation;

namespace EltaTix
{
    internal class ItemMathHandler : PPTMouseEventHandler
    {
        public override bool IsGameObjectSelected(Vector3 screenPoint, Camera selectCam,
            out Vector3 selectionWorldPoint, bool bPreciseInterSect = false)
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
