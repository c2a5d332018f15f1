/*
 * Static extension helpers for Unity objects: copying a list, searching children by name at any
 * depth, finding or adding components, cloning a template next to itself, getting a rect's screen
 * position at another pivot, and attaching event-trigger callbacks. FindDeepChildComponent builds
 * on FindDeepChild, and AddEventTrigger uses the GameObject overload of GetOrAddComponent, so
 * every call on the same object adds to one shared EventTrigger.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

namespace SylaTec
{
    /// <summary>
    /// 通用拓展方法
    /// </summary>
    public static class ExtensionMethod
    {
        /// <summary>
        /// A new list holding the same elements.
        /// </summary>
        public static System.Collections.Generic.List<T> Clone<T>(this System.Collections.Generic.List<T> list)
        {
            // The copy is shallow: element objects are shared with the source list, and only the
            // list itself is new.
            return new System.Collections.Generic.List<T>(list);
        }

        #region Transform拓展方法

        /// <summary>
        /// 查找子节点，包含深度查找
        /// </summary>
        public static Transform FindDeepChild(this Transform target, string childName, bool includeInactive = true)
        {
            Transform result = null;

            // Find checks the direct children (or a slash-separated path) first, so a match one
            // level down wins before any descent. Otherwise each child's subtree is searched in
            // order, depth first, and the first hit ends the loop. The result is null if no
            // descendant has the name.
            result = target.Find(childName);
            if (result == null)
            {
                int childCount = target.GetChildCount();
                for (int i = 0; i < childCount; i++)
                {
                    // The includeInactive filter checks the direct children's own active flag
                    // and is passed down to the deeper levels.
                    if (!includeInactive && !target.GetChild(i).gameObject.activeSelf)
                    {
                        continue;
                    }

                    result = target.GetChild(i).FindDeepChild(childName, includeInactive);
                    if (result != null)
                    {
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 获取目标下的子组件，包含深度查找
        /// </summary>
        public static T FindDeepChildComponent<T>(this Transform target, string childName, bool includeInactive = true) where T : Component
        {
            Transform pTransform = target.FindDeepChild(childName, includeInactive);
            if (pTransform != null)
            {
                // This is null when the named child exists but has no T component, the same result
                // as when no child is found.
                var cpt = pTransform.gameObject.GetComponent<T>();
                return cpt;
            }

            return default(T);
        }

        /// <summary>
        /// 获取目标下已存在的组件或添加新组件
        /// </summary>
        public static T GetOrAddComponent<T>(this GameObject obj) where T : Component
        {
            T cpt = obj.GetComponent<T>();

            if (cpt == null)
            {
                cpt = obj.AddComponent<T>();
            }

            return cpt;
        }
        public static T GetOrAddComponent<T>(this Transform tran) where T : Component
        {
            T cpt = tran.GetComponent<T>();

            if (cpt == null)
            {
                cpt = tran.gameObject.AddComponent<T>();
            }

            return cpt;
        }

        /// <summary>
        /// 添加组件
        /// </summary>
        public static T AddComponent<T>(this Transform tran) where T : Component
        {
            T cpt = tran.gameObject.AddComponent<T>();
            return cpt;
        }

        /// <summary>
        /// 在Prefab所在目录、此Transform为自身的实例
        /// </summary>
        /// <returns></returns>
        public static Transform InstantiateSelf(this Transform itemPrefab, bool active = true)
        {
            // The copy is activated or deactivated before it is parented. SetParent with false
            // keeps its local position, rotation and scale, so it lands under the prefab's parent
            // with the template's local layout.
            Transform obj = GameObject.Instantiate(itemPrefab);
            obj.gameObject.SetActive(active);
            obj.SetParent(itemPrefab.parent, false);

            return obj;
        }

        #endregion


        /// <summary>
        /// 获取指定轴心的屏幕坐标
        /// </summary>
        public static Vector3 GetScreenPosByPivot(this RectTransform rectTransform, Vector2 pivot, Camera cam)
        {
            // The rect's own pivot is projected to the screen, then shifted by the pivot
            // difference times the rect size. For example, pivot (0.5,0.5), requested (0,0), width
            // 100 and height 50 give a deviation of (50,25), so the result is 50 left of and 25
            // below the projected point, with depth unchanged.
            Vector3 srn = cam.WorldToScreenPoint(rectTransform.position);

            float deviationX = (rectTransform.pivot.x - pivot.x) * rectTransform.rect.width;
            float deviationY = (rectTransform.pivot.y - pivot.y) * rectTransform.rect.height;

            return new Vector3(srn.x - deviationX, srn.y - deviationY, srn.z);
        }

        /// <summary>
        /// 添加事件触发器
        /// </summary>
        public static void AddEventTrigger(this Selectable selectable, EventTriggerType type, Action<BaseEventData> onTriggerAction)
        {
            // The EventTrigger is added even when the action is null. Each non-null call appends a
            // new entry, so repeated calls for the same type fire every registered action.
            var eventTrigger = selectable.gameObject.GetOrAddComponent<EventTrigger>();
            if (onTriggerAction != null)
            {
                var entry = new EventTrigger.Entry();
                entry.eventID = type;
                entry.callback.AddListener((x) => { onTriggerAction(x); });
                eventTrigger.triggers.Add(entry);
            }
        }
    }
}
