using UnityEngine;
using UnityEngine.UI;
using System.Runtime.CompilerServices;

namespace BasicOperation
{
    /// <summary>
    /// Same event surface as MoveGizmoBehaviour, declared separately rather than inherited. A
    /// change to the event signature or setters has to be repeated in the move, rotate and scale
    /// bases.
    /// </summary>
    public abstract class RotateGizmoBehaviour : IGizmoBehaviour
    {
        #region Standard Variables

        /// <summary>
        /// Created up front; replacing one through its setter drops the listeners attached to it.
        /// </summary>
        protected GizmoBehaviourEvent _onGizmoDown = new GizmoBehaviourEvent();
        protected GizmoBehaviourEvent _onGizmoDrag = new GizmoBehaviourEvent();
        protected GizmoBehaviourEvent _onGizmoUp = new GizmoBehaviourEvent();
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
    }
}
