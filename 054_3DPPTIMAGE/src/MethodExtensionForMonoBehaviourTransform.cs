/*
 * Extension helpers for finding children and components in a Transform hierarchy, and for sizing a
 * BoxCollider to a rect's bounds. FindDeepChild is the core search, and FindDeepChildComponent
 * builds on it. GetOrAddComponent reuses an existing component, while AddComponent always adds a
 * new one.
 */
using UnityEngine;

namespace _3DPPT_IMAGE
{
    /// <summary>
    /// MonoBehaviour的transform组件物体查找扩展工具类
    /// </summary>
    internal static class MethodExtensionForMonoBehaviourTransform
    {
        /// <summary>
        /// 根据名称查找子物体(包括隐藏物体)
        /// </summary>
        /// <param name="target"></param>
        /// <param name="childName"></param>
        /// <returns></returns>
        public static Transform FindDeepChild(this Transform target, string childName, bool includeInactive = true)
        {
            Transform resultTrs = null;
            // Transform.Find checks direct children first (it also accepts a slash path), and it
            // is not filtered by includeInactive.
            resultTrs = target.Find(childName);

            if (resultTrs == null)
            {
                // The search is depth-first in child order. For example, if both a direct child X
                // and a grandchild X exist, Find returns the direct one before any recursion
                // happens.
                foreach (Transform trs in target)
                {
                    // When includeInactive is false, a child switched off with activeSelf is
                    // skipped together with its whole subtree.
                    if (!includeInactive && !trs.gameObject.activeSelf)
                        continue;
                    resultTrs = trs.FindDeepChild(childName, includeInactive);
                    if (resultTrs != null)
                        return resultTrs;
                }
            }

            return resultTrs;
        }

        public static T FindDeepChildComponent<T>(this Transform target, string childName, bool includeInactive = true) where T : Component
        {
            // Returns null both when no child matches and when the matching child has no T
            // component.
            Transform resultTrs = target.FindDeepChild(childName, includeInactive);
            if (resultTrs != null)
                return resultTrs.gameObject.GetComponent<T>();
            return null;
        }

        public static T GetOrAddComponent<T>(this GameObject obj) where T : Component
        {
            T t = obj.GetComponent<T>();
            if (t == null)
            {
                t = obj.AddComponent<T>();
            }

            return t;
        }

        public static T GetOrAddComponent<T>(this Transform tran) where T : Component
        {
            T t = tran.GetComponent<T>();
            if (t == null)
            {
                t = tran.gameObject.AddComponent<T>();
            }

            return t;
        }
        /// <summary>
        /// This unlike GetOrAddComponent never reuses an existing component, so calling it twice
        /// may stack two instances.
        /// </summary>
        public static T AddComponent<T>(this Transform tran) where T : Component
        {
            T t = tran.gameObject.AddComponent <T>();
           

            return t;
        }

        /// <summary>
        /// Fits the object's BoxCollider (added when missing) to the bounds of its rect and its
        /// children's, flat in depth.
        /// </summary>
        public static void SetBoxCollider(this Transform tran)
        {
            BoxCollider boxCollider = tran.GetOrAddComponent<BoxCollider>();
            // The bounds are in tran's local space and cover every RectTransform under it,
            // including tran itself.
            Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(tran);
            boxCollider.center = bounds.center;
            // Depth is forced to zero, so the collider is a flat rectangle on the rect plane.
            boxCollider.size = new Vector3(bounds.size.x, bounds.size.y, 0);
        }
    }
}
