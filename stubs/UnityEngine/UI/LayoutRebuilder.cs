// Stands in for Unity's UnityEngine.UI.LayoutRebuilder: lays out a RectTransform tree as Unity does: sizes are gathered children first, then fitters and groups set sizes and places from the root down, horizontally then vertically.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null)
            {
                return;
            }
            Calculate(layoutRoot, 0);
            Control(layoutRoot, 0);
            Calculate(layoutRoot, 1);
            Control(layoutRoot, 1);
        }

        /// <summary>Lays out the tree from the outermost layout group or fitter that controls rect.</summary>
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            RectTransform root = rect;
            while (root != null && !IsLayoutRoot(root))
            {
                root = root.parent as RectTransform;
            }
            ForceRebuildLayoutImmediate(root ?? rect);
        }

        /// <summary>No enabled layout group on the parent lays this one out.</summary>
        internal static bool IsLayoutRoot(RectTransform rect)
        {
            Transform parent = rect.parent;
            if (parent == null)
            {
                return true;
            }
            foreach (LayoutGroup group in parent.GetComponents<LayoutGroup>())
            {
                if (group.isActiveAndEnabled)
                {
                    return false;
                }
            }
            return true;
        }

        private static List<Component> Enabled(RectTransform rect)
        {
            List<Component> result = new List<Component>();
            foreach (Component component in rect.GetComponents<Component>())
            {
                Behaviour behaviour = component as Behaviour;
                if (behaviour == null || behaviour.isActiveAndEnabled)
                {
                    result.Add(component);
                }
            }
            return result;
        }

        private static void Calculate(RectTransform rect, int axis)
        {
            if (rect == null || !rect.gameObject.activeInHierarchy)
            {
                return;
            }
            List<Component> components = Enabled(rect);
            if (components.Exists(c => c is LayoutGroup))
            {
                for (int i = 0; i < rect.childCount; i++)
                {
                    Calculate(rect.GetChild(i) as RectTransform, axis);
                }
            }
            foreach (Component component in components)
            {
                ILayoutElement element = component as ILayoutElement;
                if (element == null)
                {
                    continue;
                }
                if (axis == 0)
                {
                    element.CalculateLayoutInputHorizontal();
                }
                else
                {
                    element.CalculateLayoutInputVertical();
                }
            }
        }

        private static void Control(RectTransform rect, int axis)
        {
            if (rect == null || !rect.gameObject.activeInHierarchy)
            {
                return;
            }
            List<Component> components = Enabled(rect);
            foreach (Component component in components)
            {
                ContentSizeFitter fitter = component as ContentSizeFitter;
                if (fitter != null && axis == 0)
                {
                    fitter.SetLayoutHorizontal();
                }
                else if (fitter != null)
                {
                    fitter.SetLayoutVertical();
                }
            }
            foreach (Component component in components)
            {
                LayoutGroup group = component as LayoutGroup;
                if (group == null)
                {
                    continue;
                }
                if (axis == 0)
                {
                    group.SetLayoutHorizontal();
                }
                else
                {
                    group.SetLayoutVertical();
                }
            }
            for (int i = 0; i < rect.childCount; i++)
            {
                Control(rect.GetChild(i) as RectTransform, axis);
            }
        }
    }
}
