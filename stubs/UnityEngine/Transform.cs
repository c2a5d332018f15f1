// Stands in for Unity's UnityEngine.Transform: the hierarchy (parent, children, sibling order, Find) and local/world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private static readonly List<Transform> s_Roots = new List<Transform>();

        internal Transform parentInternal;
        internal List<Transform> children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        internal Transform()
        {
        }

        internal static void AddRoot(Transform t)
        {
            s_Roots.Add(t);
        }

        /// <summary>The root transforms in scene order (a copy).</summary>
        internal static List<Transform> Roots()
        {
            return new List<Transform>(s_Roots);
        }

        public bool hasChanged { get; set; }

        public Transform parent
        {
            get { return parentInternal; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentInternal != null)
                {
                    t = t.parentInternal;
                }
                return t;
            }
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        /// <summary>Moves this transform under p (last sibling), or to the roots; worldPositionStays keeps its world position, rotation and scale.</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (destroyed)
            {
                return;
            }
            if (p == null)
            {
                p = null;
            }
            if (ReferenceEquals(p, parentInternal))
            {
                return;
            }
            if (p != null && p.IsChildOf(this))
            {
                Debug.LogError("Can't set the parent of " + name + " to itself or to one of its children.");
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            Transform old = parentInternal;
            DetachFromParent();
            parentInternal = p;
            if (p == null)
            {
                s_Roots.Add(this);
            }
            else
            {
                p.children.Add(this);
            }
            if (worldPositionStays)
            {
                rotation = worldRotation;
                Vector3 parentScale = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
                position = worldPosition;
            }
            hasChanged = true;
            bool nowActive = gameObject.activeInHierarchy;
            if (wasActive != nowActive)
            {
                gameObject.HierarchyActiveChanged(nowActive);
            }
            // Only OnTransformChildrenChanged is sent, to the old and the new parent. Unity also
            // sends OnTransformParentChanged to the moved transform and its children, which this
            // stub never does.
            SendChildrenChanged(old);
            SendChildrenChanged(p);
        }

        private static float Divide(float a, float b)
        {
            return b == 0f ? a : a / b;
        }

        private static void SendChildrenChanged(Transform t)
        {
            if (t != null)
            {
                foreach (Component c in t.gameObject.components.ToArray())
                {
                    if (c is MonoBehaviour)
                    {
                        ((MonoBehaviour)c).SendEngineMessage("OnTransformChildrenChanged");
                    }
                }
            }
        }

        /// <summary>Takes this transform out of its parent's children (or out of the roots).</summary>
        internal void DetachFromParent()
        {
            if (parentInternal != null)
            {
                parentInternal.children.Remove(this);
                parentInternal = null;
            }
            else
            {
                s_Roots.Remove(this);
            }
        }

        private List<Transform> Siblings
        {
            get { return parentInternal == null ? s_Roots : parentInternal.children; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count)
            {
                throw new System.ArgumentOutOfRangeException("index", "Transform child out of bounds");
            }
            return children[index];
        }

        public int GetSiblingIndex()
        {
            return Siblings.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            List<Transform> siblings = Siblings;
            siblings.Remove(this);
            siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
            SendChildrenChanged(parentInternal);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(Siblings.Count);
        }

        /// <summary>A child by name, or a descendant by a "/" path of names, inactive ones included.</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        [System.Obsolete("FindChild has been deprecated. Use Transform.Find instead.")]
        public Transform FindChild(string n)
        {
            return Find(n);
        }

        [System.Obsolete("warning use Transform.childCount instead.")]
        public int GetChildCount()
        {
            return children.Count;
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t.parentInternal)
            {
                if (ReferenceEquals(t, parent))
                {
                    return true;
                }
            }
            return false;
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++)
            {
                yield return children[i];
            }
        }

        /// <summary>The GameObject gets a RectTransform in place of this Transform, keeping the hierarchy and local values.</summary>
        internal RectTransform ReplaceWithRectTransform()
        {
            RectTransform rt = new RectTransform();
            rt.gameObject = gameObject;
            List<Transform> siblings = Siblings;
            int index = siblings.IndexOf(this);
            if (index >= 0)
            {
                siblings[index] = rt;
            }
            rt.parentInternal = parentInternal;
            rt.children = children;
            foreach (Transform child in children)
            {
                child.parentInternal = rt;
            }
            children = new List<Transform>();
            parentInternal = null;
            rt.m_LocalRotation = m_LocalRotation;
            rt.m_LocalScale = m_LocalScale;
            rt.localPosition = m_LocalPosition;
            gameObject.components[0] = rt;
            destroyed = true;
            return rt;
        }

        internal virtual Vector3 GetLocalPosition()
        {
            return m_LocalPosition;
        }

        internal virtual void SetLocalPosition(Vector3 value)
        {
            m_LocalPosition = value;
        }

        public Vector3 localPosition
        {
            get { return GetLocalPosition(); }
            set
            {
                SetLocalPosition(value);
                hasChanged = true;
            }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set
            {
                m_LocalRotation = value;
                hasChanged = true;
            }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set
            {
                m_LocalScale = value;
                hasChanged = true;
            }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(localPosition, m_LocalRotation, m_LocalScale);
                return parentInternal == null ? local : parentInternal.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix
        {
            get { return localToWorldMatrix.inverse; }
        }

        public Vector3 position
        {
            get { return parentInternal == null ? localPosition : parentInternal.localToWorldMatrix.MultiplyPoint3x4(localPosition); }
            set { localPosition = parentInternal == null ? value : parentInternal.worldToLocalMatrix.MultiplyPoint3x4(value); }
        }

        public Quaternion rotation
        {
            get { return parentInternal == null ? m_LocalRotation : parentInternal.rotation * m_LocalRotation; }
            set { localRotation = parentInternal == null ? value : Quaternion.Inverse(parentInternal.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        /// <summary>The world scale, from the parents' scales (exact unless a parent is rotated and scaled unevenly).</summary>
        public Vector3 lossyScale
        {
            get { return parentInternal == null ? m_LocalScale : Vector3.Scale(parentInternal.lossyScale, m_LocalScale); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            return localToWorldMatrix.MultiplyPoint3x4(position);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            return worldToLocalMatrix.MultiplyPoint3x4(position);
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public Vector3 InverseTransformDirection(Vector3 direction)
        {
            return Quaternion.Inverse(rotation) * direction;
        }

        public Vector3 TransformVector(Vector3 vector)
        {
            return localToWorldMatrix.MultiplyVector(vector);
        }

        public Vector3 InverseTransformVector(Vector3 vector)
        {
            return worldToLocalMatrix.MultiplyVector(vector);
        }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            Quaternion euler = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self)
            {
                localRotation = m_LocalRotation * euler;
            }
            else
            {
                rotation = euler * rotation;
            }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self)
            {
                localRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
            }
            else
            {
                rotation = Quaternion.AngleAxis(angle, axis) * rotation;
            }
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Transform target)
        {
            LookAt(target.position, Vector3.up);
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude > 0f)
            {
                rotation = Quaternion.LookRotation(direction, worldUp);
            }
        }
    }
}
