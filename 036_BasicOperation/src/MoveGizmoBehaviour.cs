using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Runtime.CompilerServices;

namespace BasicOperation
{
    /// <summary>
    /// Listener arguments are the affected object and then two vectors. The scale base passes the
    /// previous and the resulting scale as these vectors.
    /// </summary>
    public class GizmoBehaviourEvent : UnityEvent<GameObject, UnityEngine.Vector3, UnityEngine.Vector3> { }
    public abstract class MoveGizmoBehaviour : IGizmoBehaviour
    {
        #region Standard Variables
        /// <summary>
        /// Events exist from construction, so listeners can be added without a null check.
        /// Assigning through the public setters replaces the event, and listeners on the old one
        /// are no longer called.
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

        /// <summary>
        /// Subclasses handle press, drag and release, and decide when to raise the events above.
        /// </summary>
        public abstract void OnMouseDownEvent(GizmoInfo info);
        public abstract void OnMouseDragEvent(GizmoInfo info);
        public abstract void OnMouseUpEvent(GizmoInfo info);

        #endregion
    }
}
