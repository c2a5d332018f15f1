// Stands in for Unity's UnityEngine.UI.Mask: clips its children to its rectangle; drawing is plain, but raycasts outside it miss them.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour, ICanvasRaycastFilter
    {
        public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            return !isActiveAndEnabled || RectTransformUtility.RectangleContainsScreenPoint(transform as RectTransform, sp, eventCamera);
        }
    }
}
