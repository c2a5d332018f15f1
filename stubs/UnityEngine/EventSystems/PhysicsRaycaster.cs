// Stands in for Unity's UnityEngine.EventSystems.PhysicsRaycaster: raycasts 3D colliders from its camera; physics is plain here, so nothing is hit.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class PhysicsRaycaster : BaseRaycaster
    {
        private Camera m_EventCamera;

        public LayerMask eventMask { get; set; }

        public override Camera eventCamera
        {
            get
            {
                if (m_EventCamera == null)
                {
                    m_EventCamera = GetComponent<Camera>();
                }
                return m_EventCamera != null ? m_EventCamera : Camera.main;
            }
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
        }
    }
}
