/*
 * Abstract base for scale gizmos: subclasses implement the mouse down, drag and up handlers and
 * use the shared helpers to find where the mouse ray meets a plane through the target and to
 * report scale changes. Each listener of onGizmoDrag is called with the object, its scale before
 * and its scale after.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.CompilerServices;

namespace BasicOperation
{
    /// <summary>
    /// 简单缩放操作基类。
    /// </summary>
    public abstract class ScaleGizmoBehaviour : IGizmoBehaviour
    {
        #region Standard Variables

        protected GizmoBehaviourEvent _onGizmoDown = new GizmoBehaviourEvent();
        protected GizmoBehaviourEvent _onGizmoDrag = new GizmoBehaviourEvent();
        protected GizmoBehaviourEvent _onGizmoUp = new GizmoBehaviourEvent();

        /// <summary>
        /// Per-axis drag state for a 2D scale: whether the X axis is being dragged, whether scaling
        /// is allowed, the controlled transform, drag directions, the last plane hit point and a
        /// scale value.
        /// </summary>
        public struct Scale2DInfo
        {
            public bool isXAxis;
            public bool isCanScale;
            public Transform controlTran;
            public UnityEngine.Vector3 controlObjDragDirection;
            public UnityEngine.Vector3 prevPanelCrossPoint;
            public UnityEngine.Vector3 gizmoDragDirection;
            public UnityEngine.Vector3 localScale;
        };

        /// <summary>
        /// Pairs a float's value before and after a change.
        /// </summary>
        public struct FloatChange
        {
            public float floatOld;
            public float floatNew;

            public FloatChange(float floatOld_, float floatNew_)
            {
                floatOld = floatOld_;
                floatNew = floatNew_;
            }
        }
        #endregion

        #region Public Interface

        //Assign a function to be executed when user first click down on the handle
        public GizmoBehaviourEvent onGizmoDown { get { return _onGizmoDown; } set { _onGizmoDown = value; } }

        //Assign a function to be executed when user drags the handle
        public GizmoBehaviourEvent onGizmoDrag { get { return _onGizmoDrag; } set { _onGizmoDrag = value; } }

        //Assign a function to be executed when user lets go off on the handle
        public GizmoBehaviourEvent onGizmoUp { get { return _onGizmoUp; } set { _onGizmoUp = value; } }

        #endregion

        #region Abstract Functions

        public abstract void OnMouseDownEvent(GizmoInfo info);
        public abstract void OnMouseDragEvent(GizmoInfo info);
        public abstract void OnMouseUpEvent(GizmoInfo info);

        #endregion

        #region Standard Functions

        /// <summary>
        /// Fires onGizmoDrag once per result in list order; a null or empty list fires nothing.
        /// </summary>
        protected void InvokeDragScale(List<ScaleResult> scaleResults)
        {
            if (scaleResults == null || scaleResults.Count == 0)
            {
                return;
            }
            for (int i = 0; i < scaleResults.Count; ++i)
            {
                _onGizmoDrag.Invoke(scaleResults[i].scaleObj, scaleResults[i].prevScale, scaleResults[i].afterScale);
            }
        }

        /// <summary>
        /// Builds a ray from the screen point and passes the camera's forward vector, the target
        /// position, the ray direction and the ray origin to
        /// MathfHelper.CalPlaneLineIntersectPoint, returning its success flag and intersection
        /// point.
        /// </summary>
        protected bool GetMousePanelPoint(Transform targetTran, Camera camera, Vector3 scrrenPoint, out Vector3 panelCrossPoint)
        {
            Ray ray_2 = camera.ScreenPointToRay(scrrenPoint);
            // Draws the ray 300 units long in red, only visible in the editor's Scene view.
            Debug.DrawRay(ray_2.origin, ray_2.direction * 300, Color.red);

            if (MathfHelper.CalPlaneLineIntersectPoint(camera.transform.forward, targetTran.position, ray_2.direction, ray_2.origin, out panelCrossPoint))
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
