// Stands in for Unity's UnityEngine.UI.LayoutGroup: the base of the layout groups; gathers the children it lays out, places them within its padding by its alignment, and reports its own sizes.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement
    {
        private Vector2 m_TotalMinSize = Vector2.zero;

        private Vector2 m_TotalPreferredSize = Vector2.zero;

        private Vector2 m_TotalFlexibleSize = Vector2.zero;

        private readonly List<RectTransform> m_RectChildren = new List<RectTransform>();

        public RectOffset padding { get; set; } = new RectOffset();

        internal TextAnchor childAlignment { get; set; } = TextAnchor.UpperLeft;

        protected RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        protected List<RectTransform> rectChildren
        {
            get { return m_RectChildren; }
        }

        /// <summary>The active children that no enabled LayoutElement takes out of the layout.</summary>
        public virtual void CalculateLayoutInputHorizontal()
        {
            m_RectChildren.Clear();
            for (int i = 0; i < rectTransform.childCount; i++)
            {
                RectTransform rect = rectTransform.GetChild(i) as RectTransform;
                if (rect == null || !rect.gameObject.activeInHierarchy)
                {
                    continue;
                }
                bool ignore = false;
                foreach (LayoutElement element in rect.GetComponents<LayoutElement>())
                {
                    ignore |= element.isActiveAndEnabled && element.ignoreLayout;
                }
                if (!ignore)
                {
                    m_RectChildren.Add(rect);
                }
            }
        }

        public abstract void CalculateLayoutInputVertical();

        public abstract void SetLayoutHorizontal();

        public abstract void SetLayoutVertical();

        public virtual float minWidth
        {
            get { return m_TotalMinSize.x; }
        }

        public virtual float preferredWidth
        {
            get { return m_TotalPreferredSize.x; }
        }

        public virtual float flexibleWidth
        {
            get { return m_TotalFlexibleSize.x; }
        }

        public virtual float minHeight
        {
            get { return m_TotalMinSize.y; }
        }

        public virtual float preferredHeight
        {
            get { return m_TotalPreferredSize.y; }
        }

        public virtual float flexibleHeight
        {
            get { return m_TotalFlexibleSize.y; }
        }

        public virtual int layoutPriority
        {
            get { return 0; }
        }

        protected float GetTotalMinSize(int axis)
        {
            return m_TotalMinSize[axis];
        }

        protected float GetTotalPreferredSize(int axis)
        {
            return m_TotalPreferredSize[axis];
        }

        protected float GetTotalFlexibleSize(int axis)
        {
            return m_TotalFlexibleSize[axis];
        }

        /// <summary>Where content of the given size starts along the axis, after the padding and the alignment's share of the spare room.</summary>
        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float requiredSpace = requiredSpaceWithoutPadding + (axis == 0 ? padding.horizontal : padding.vertical);
            float surplusSpace = rectTransform.rect.size[axis] - requiredSpace;
            return (axis == 0 ? padding.left : padding.top) + surplusSpace * GetAlignmentOnAxis(axis);
        }

        protected float GetAlignmentOnAxis(int axis)
        {
            return axis == 0 ? ((int)childAlignment % 3) * 0.5f : ((int)childAlignment / 3) * 0.5f;
        }

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            m_TotalMinSize[axis] = totalMin;
            m_TotalPreferredSize[axis] = totalPreferred;
            m_TotalFlexibleSize[axis] = totalFlexible;
        }

        /// <summary>Anchors the child at the group's top left and puts it pos from there along the axis (down for the vertical axis), at size when given.</summary>
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size = -1, float scaleFactor = 1.0f)
        {
            if (rect == null)
            {
                return;
            }
            rect.anchorMin = Vector2.up;
            rect.anchorMax = Vector2.up;
            Vector2 sizeDelta = rect.sizeDelta;
            if (size >= 0)
            {
                sizeDelta[axis] = size;
                rect.sizeDelta = sizeDelta;
            }
            Vector2 anchoredPosition = rect.anchoredPosition;
            anchoredPosition[axis] = axis == 0
                ? pos + sizeDelta[axis] * rect.pivot[axis] * scaleFactor
                : -pos - sizeDelta[axis] * (1.0f - rect.pivot[axis]) * scaleFactor;
            rect.anchoredPosition = anchoredPosition;
        }

        /// <summary>A group that no layout group above it controls lays itself out each frame, as Unity does before drawing.</summary>
        protected virtual void LateUpdate()
        {
            if (LayoutRebuilder.IsLayoutRoot(rectTransform))
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
            }
        }
    }
}
