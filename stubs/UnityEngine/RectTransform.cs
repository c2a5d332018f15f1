// Stands in for Unity's UnityEngine.RectTransform: anchors, pivot, sizeDelta and anchoredPosition, with rect and corners computed from the parent's rect.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Edge
        {
            Left = 0,
            Right = 1,
            Top = 2,
            Bottom = 3,
        }

        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1,
        }

        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        private Vector2 m_AnchoredPosition;

        internal RectTransform()
        {
        }

        /// <summary>The parent's rect in its own space; a parent that is not a RectTransform counts as an empty rect at its origin.</summary>
        private Rect ParentRect
        {
            get
            {
                RectTransform parentRect = parentInternal as RectTransform;
                return parentRect == null ? new Rect(0f, 0f, 0f, 0f) : parentRect.rect;
            }
        }

        /// <summary>Where the anchors are in the parent's space, placed by the pivot when they are apart.</summary>
        private Vector2 AnchorReference()
        {
            Rect p = ParentRect;
            return new Vector2(p.x + p.width * (m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x),
                p.y + p.height * (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y));
        }

        private Vector2 Size()
        {
            Rect p = ParentRect;
            return new Vector2(p.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x, p.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
        }

        internal override Vector3 GetLocalPosition()
        {
            Vector2 reference = AnchorReference();
            return new Vector3(reference.x + m_AnchoredPosition.x, reference.y + m_AnchoredPosition.y, m_LocalPosition.z);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            Vector2 reference = AnchorReference();
            m_AnchoredPosition = new Vector2(value.x - reference.x, value.y - reference.y);
            m_LocalPosition = value;
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Size();
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { ChangeLayout(ref m_AnchorMin, value); }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { ChangeLayout(ref m_AnchorMax, value); }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { ChangeLayout(ref m_Pivot, value); }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { ChangeLayout(ref m_SizeDelta, value); }
        }

        public Vector2 anchoredPosition
        {
            get { return m_AnchoredPosition; }
            set
            {
                m_AnchoredPosition = value;
                hasChanged = true;
            }
        }

        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_LocalPosition.z); }
            set
            {
                m_AnchoredPosition = new Vector2(value.x, value.y);
                m_LocalPosition.z = value.z;
                hasChanged = true;
            }
        }

        /// <summary>The lower left corner relative to the lower left anchor.</summary>
        public Vector2 offsetMin
        {
            get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDelta = m_SizeDelta - offset;
                anchoredPosition = m_AnchoredPosition + Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        /// <summary>The upper right corner relative to the upper right anchor.</summary>
        public Vector2 offsetMax
        {
            get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDelta = m_SizeDelta + offset;
                anchoredPosition = m_AnchoredPosition + Vector2.Scale(offset, m_Pivot);
            }
        }

        /// <summary>Sets a layout value; when the rect's size changes, OnRectTransformDimensionsChange goes to it and to the children stretched with it.</summary>
        private void ChangeLayout(ref Vector2 field, Vector2 value)
        {
            Vector2 before = Size();
            field = value;
            hasChanged = true;
            Vector2 after = Size();
            if (before.x != after.x || before.y != after.y)
            {
                DimensionsChanged();
            }
        }

        private void DimensionsChanged()
        {
            foreach (Component c in gameObject.components.ToArray())
            {
                if (c is MonoBehaviour)
                {
                    ((MonoBehaviour)c).SendEngineMessage("OnRectTransformDimensionsChange");
                }
            }
            foreach (Transform child in children.ToArray())
            {
                RectTransform rt = child as RectTransform;
                if (rt != null && (rt.m_AnchorMin.x != rt.m_AnchorMax.x || rt.m_AnchorMin.y != rt.m_AnchorMax.y))
                {
                    rt.DimensionsChanged();
                }
            }
        }

        /// <summary>Sets the size along the axis as it is with the current anchors (sizeDelta takes the rest).</summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Rect p = ParentRect;
            Vector2 delta = m_SizeDelta;
            if (axis == Axis.Horizontal)
            {
                delta.x = size - p.width * (m_AnchorMax.x - m_AnchorMin.x);
            }
            else
            {
                delta.y = size - p.height * (m_AnchorMax.y - m_AnchorMin.y);
            }
            sizeDelta = delta;
        }

        /// <summary>Anchors the rect to one edge of the parent, inset from it, with the given size along that axis.</summary>
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            bool vertical = edge == Edge.Top || edge == Edge.Bottom;
            bool fromEnd = edge == Edge.Top || edge == Edge.Right;
            float anchor = fromEnd ? 1f : 0f;
            Vector2 min = m_AnchorMin;
            Vector2 max = m_AnchorMax;
            Vector2 delta = m_SizeDelta;
            Vector2 position = m_AnchoredPosition;
            if (vertical)
            {
                min.y = anchor;
                max.y = anchor;
                delta.y = size;
                position.y = fromEnd ? -inset - size * (1f - m_Pivot.y) : inset + size * m_Pivot.y;
            }
            else
            {
                min.x = anchor;
                max.x = anchor;
                delta.x = size;
                position.x = fromEnd ? -inset - size * (1f - m_Pivot.x) : inset + size * m_Pivot.x;
            }
            m_AnchorMin = min;
            m_AnchorMax = max;
            sizeDelta = delta;
            anchoredPosition = position;
        }

        /// <summary>The rect's corners in its own space: bottom left, top left, top right, bottom right.</summary>
        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements.");
                return;
            }
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        /// <summary>The rect's corners in world space, in GetLocalCorners' order.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                return;
            }
            Matrix4x4 toWorld = localToWorldMatrix;
            for (int i = 0; i < 4; i++)
            {
                fourCornersArray[i] = toWorld.MultiplyPoint3x4(fourCornersArray[i]);
            }
        }
    }
}
