using System.Collections.Generic;
using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// Base of the gizmos of the gizmo system: the objects it controls (the current selection, set by
    /// EditorGizmoSystem), the mouse state, and the handle mouse events that its GizmoEventHandlers pass on.
    /// </summary>
    public abstract class Gizmo : MonoBehaviour, IGizmoEventAction
    {
        protected Mouse _mouse = new Mouse();

        public IEnumerable<GameObject> ControlledObjects { get; set; }

        /// <summary>
        /// The camera the gizmo works in.
        /// </summary>
        protected Camera _camera
        {
            get { return EditorCamera.Instance.Camera; }
        }

        /// <summary>
        /// The controlled objects that have no ancestor among the controlled objects (the tops of
        /// the controlled hierarchies); with onlyActive, inactive ones are left out.
        /// </summary>
        protected List<GameObject> GetParentsFromControlledObjects(bool onlyActive)
        {
            List<GameObject> parents = new List<GameObject>();
            if (ControlledObjects == null)
            {
                return parents;
            }
            HashSet<GameObject> controlled = new HashSet<GameObject>(ControlledObjects);
            foreach (GameObject obj in controlled)
            {
                if (obj == null || (onlyActive && !obj.activeInHierarchy))
                {
                    continue;
                }
                bool hasControlledAncestor = false;
                for (Transform parent = obj.transform.parent; parent != null; parent = parent.parent)
                {
                    if (controlled.Contains(parent.gameObject))
                    {
                        hasControlledAncestor = true;
                        break;
                    }
                }
                if (!hasControlledAncestor)
                {
                    parents.Add(obj);
                }
            }
            return parents;
        }

        public abstract bool IsReadyForObjectManipulation();

        public abstract GizmoType GetGizmoType();

        protected virtual void Start()
        {
        }

        protected virtual void Update()
        {
            _mouse.UpdateInfoForCurrentFrame();
        }

        protected virtual void OnRenderObject()
        {
        }

        public virtual void OnGMouseEnter(GizmoEventInfo eventInfo)
        {
        }

        public virtual void OnGMouseExit(GizmoEventInfo eventInfo)
        {
        }

        public virtual void OnGMouseDown(GizmoEventInfo eventInfo)
        {
        }

        public virtual void OnGMouseBeginDrag(GizmoEventInfo eventInfo)
        {
        }

        public virtual void OnGMouseDrag(GizmoEventInfo eventInfo)
        {
        }

        public virtual void OnGMouseUp(GizmoEventInfo eventInfo)
        {
        }

        public virtual void OnGMouseInteractable(bool isInteractable, GizmoEventInfo eventInfo)
        {
        }
    }
}
