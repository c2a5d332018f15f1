/*
 * Extension helpers for Transform and GameObject: a recursive search for a child by name, a
 * component lookup built on that search, and shortcuts for get-or-add and add on components.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using SVGImporter;
using BasicOperation;

using PriviZo.CutModuleLog;

namespace PriviZo.ItemCut
{
    internal static class MethodExtensionForMonoBehaviourTransform
    {
        /// <summary>
        /// 查找子节点
        /// </summary>
        /// <param name="target">目标对象</param>
        /// <param name="childName">查找的子对象名称</param>
        /// <returns>目标子节点</returns>
        public static Transform FindDeepChild(this Transform target, string childName, bool includeInactive = true)
        {
            Transform resultTrs = null;
            // Transform.Find checks direct children first and also accepts a slash-separated path.
            // Only if that fails does the search go depth-first through each child in order, so
            // when names repeat, the first match in that order wins.
            resultTrs = target.Find(childName);
            if (resultTrs == null)
            {
                foreach (Transform trs in target)
                {
                    // The flag only stops descent into inactive children. The direct Find above is
                    // not filtered, so an inactive child with a matching name can still be
                    // returned.
                    if (!includeInactive)
                    {
                        if (!trs.gameObject.activeSelf)
                        {
                            continue;
                        }
                    }
                    resultTrs = FindDeepChild(trs, childName, includeInactive);
                    if (resultTrs != null)
                        return resultTrs;
                }
            }
            return resultTrs;
        }

        /// <summary>
        /// Returns null when either the child or the component is missing.
        /// </summary>
        public static T FindDeepChildComponent<T>(this Transform target, string childName, bool includeInactive = true) where T : Component
        {
            Transform resultTrs = target.FindDeepChild(childName, includeInactive);
            if (resultTrs != null)
                return resultTrs.gameObject.GetComponent<T>();
            else
                return default(T);
        }

        public static T GetOrAddComponent<T>(this GameObject obj) where T : Component
        {
            T component = obj.GetComponent<T>();
            if (component == null)
            {
                component = obj.AddComponent<T>();
            }
            return component;
        }
        public static T GetOrAddComponent<T>(this Transform tran) where T : Component
        {
            T component = tran.GetComponent<T>();
            if (component == null)
            {
                component = tran.gameObject.AddComponent<T>();
            }
            return component;
        }

        /// <summary>
        /// Always adds a new component, even when one of that type already exists.
        /// </summary>
        public static T AddComponent<T>(this Transform tran) where T : Component
        {
            return tran.gameObject.AddComponent<T>();
        }
    }
}
