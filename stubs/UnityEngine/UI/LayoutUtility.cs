// Stands in for Unity's UnityEngine.UI.LayoutUtility: the min, preferred and flexible size of a RectTransform, from the enabled layout elements on it (the highest priority wins; negative means unset).
namespace UnityEngine.UI
{
    internal static class LayoutUtility
    {
        internal static float GetMinSize(RectTransform rect, int axis)
        {
            return axis == 0 ? GetLayoutProperty(rect, e => e.minWidth, 0) : GetLayoutProperty(rect, e => e.minHeight, 0);
        }

        internal static float GetPreferredSize(RectTransform rect, int axis)
        {
            if (axis == 0)
            {
                return Mathf.Max(GetLayoutProperty(rect, e => e.minWidth, 0), GetLayoutProperty(rect, e => e.preferredWidth, 0));
            }
            return Mathf.Max(GetLayoutProperty(rect, e => e.minHeight, 0), GetLayoutProperty(rect, e => e.preferredHeight, 0));
        }

        internal static float GetFlexibleSize(RectTransform rect, int axis)
        {
            return axis == 0 ? GetLayoutProperty(rect, e => e.flexibleWidth, 0) : GetLayoutProperty(rect, e => e.flexibleHeight, 0);
        }

        private static float GetLayoutProperty(RectTransform rect, System.Func<ILayoutElement, float> property, float defaultValue)
        {
            float min = defaultValue;
            int maxPriority = int.MinValue;
            if (rect == null)
            {
                return 0;
            }
            foreach (Component component in rect.GetComponents<Component>())
            {
                ILayoutElement layoutComp = component as ILayoutElement;
                Behaviour behaviour = component as Behaviour;
                if (layoutComp == null || (behaviour != null && !behaviour.isActiveAndEnabled))
                {
                    continue;
                }
                int priority = layoutComp.layoutPriority;
                if (priority < maxPriority)
                {
                    continue;
                }
                float prop = property(layoutComp);
                if (prop < 0)
                {
                    continue;
                }
                if (priority > maxPriority)
                {
                    min = prop;
                    maxPriority = priority;
                }
                else if (prop > min)
                {
                    min = prop;
                }
            }
            return min;
        }
    }
}
