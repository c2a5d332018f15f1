using UnityEngine;

namespace PriviZo.ShapeComponent
{
    /// <summary>
    /// Gizmo dragging runs in order: BeginDrag first, then repeated OnDrag calls, then OnEndDrag
    /// with the handle that was used.
    /// </summary>
    public interface IGizmosDrag
    {
        /// <summary>
        /// 拖拽
        /// </summary>
        /// <param name="endpoint"></param>
        void OnDrag(Vector3 endpoint, GizmoOpDirection curScaleBallIndex, Vector3 reverseGizmo, Vector3 dragGizmo);
        /// <summary>
        /// 开始拖拽
        /// </summary>
        /// <param name="mousePosition"></param>
        void BeginDrag(Vector3 mousePosition);
        /// <summary>
        /// 拖拽结束
        /// </summary>
        /// <param name="curScaleBallIndex"></param>
        void OnEndDrag(GizmoOpDirection curScaleBallIndex);
    }

    /// <summary>
    /// Limits carried into a scale step: the smallest allowed size and whether flipping past zero
    /// is blocked.
    /// </summary>
    public struct PrevScaleInfo {
        public Vector2 minSize;
        public bool isForbiddenFlip;
    }

}
