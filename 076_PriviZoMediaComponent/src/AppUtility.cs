using UnityEngine;

namespace PriviZo.MediaComponent
{
    /// <summary>
    /// Object-tree helpers of the media views: finding children by name, parent checks, show/hide,
    /// tags and layers of a whole subtree.
    /// </summary>
    public class AppUtility
    {
        /// <summary>
        /// A direct child (or path) first, then depth-first in child order; null when none matches.
        /// </summary>
        public static Transform FindDeepChild(GameObject _target, string _childName, bool includeInactive = true)
        {
            Transform resultTrs = _target.transform.Find(_childName);
            if (resultTrs == null)
            {
                foreach (Transform trs in _target.transform)
                {
                    if (!includeInactive && !trs.gameObject.activeSelf)
                        continue;
                    resultTrs = FindDeepChild(trs.gameObject, _childName, includeInactive);
                    if (resultTrs != null)
                        return resultTrs;
                }
            }
            return resultTrs;
        }

        public static T FindDeepChildComp<T>(GameObject _target, string _childName, bool includeInactive = true) where T : Component
        {
            Transform child = FindDeepChild(_target, _childName, includeInactive);
            return child == null ? null : child.GetComponent<T>();
        }

        /// <summary>
        /// Whether parent is child itself or one of its ancestors.
        /// </summary>
        public static bool IsParent(Transform child, Transform parent)
        {
            for (Transform t = child; t != null; t = t.parent)
            {
                if (t == parent)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True only when the state changed.
        /// </summary>
        public static bool SetActive(Component com, bool active = true)
        {
            if (com != null && com.gameObject.activeSelf != active)
            {
                com.gameObject.SetActive(active);
                return true;
            }
            return false;
        }

        public static void SetGameObjectAllChildTag(Transform root, string tag)
        {
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.tag = tag;
            }
        }

        public static void SetGameObjectAllChildLayer(Transform root, int layer)
        {
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.layer = layer;
            }
        }
    }
}
