/*
 * Static helpers for a Unity scene. They search descendants by name, look up components along the
 * parent chain, change an object's active flag only when it differs, set a layer on a whole
 * subtree, and test whether the mouse is over a UI-layer object through an EventSystem raycast.
 * The two position converters share one ViewCanvasComp, fetched lazily from
 * CameraManager.MainCamera and cached in a static field. When that component is absent, positions
 * pass through unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using CanvasPlugin;
namespace PriviZo.ThreeDChart
{
    public class AppUtility
    {
        /// <summary>
        /// Shared by ConvertMousePosition and ConvertScreenPosition. Whichever runs first fills it.
        /// </summary>
        private static ViewCanvasComp _viewCanvasComp;
        /// <summary>
        /// 查找任意子节点
        /// </summary>
        /// <param name="_target"></param>
        /// <param name="_childName"></param>
        /// <returns></returns>
        public static Transform FindDeepChild(GameObject _target, string _childName, bool includeInactive = true)
        {
            Transform resultTrs = null;
            // Transform.Find with a plain name looks only at direct children, inactive ones
            // included, so includeInactive is not applied to this first check. A path such as
            // "A/B" is also accepted here.
            resultTrs = _target.transform.Find(_childName);
            if (resultTrs == null)
            {
                // Otherwise the search recurses depth first in child order and returns the first
                // hit. If child A holds A/C/X and a later child B holds B/X, A's subtree is
                // searched first and A/C/X is returned. The result is null when nothing matches.
                foreach (Transform trs in _target.transform)
                {
                    // With includeInactive false, an inactive child's whole subtree is skipped,
                    // not just the child.
                    if (!includeInactive && !trs.gameObject.activeSelf)
                        continue;
                    resultTrs = FindDeepChild(trs.gameObject, _childName, includeInactive);
                    if (resultTrs != null) return resultTrs;
                }
            }
            return resultTrs;

        }


        /// <summary>
        /// 查询父节点组件
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public static T GetComponentInParentDeep<T>(Transform target) where T : Component
        {
            if (target == null) return default(T);

            // The target itself is checked first, then each ancestor in turn, stopping at the
            // nearest one that holds a T. The result is null when none does.
            var com = target.GetComponent<T>();

            if (com == null)
            {
                var parent = target.parent;

                while (parent != null && com == null)
                {
                    com = parent.GetComponent<T>();
                    parent = parent.parent;
                }
            }

            return com;

        }

        /// <summary>
        /// 查询父节点组件
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public static T[] GetComponentsInParentDeep<T>(Transform target) where T : Component
        {
            if (target == null) return null;

            // Results are ordered nearest first: the target's own components, then each ancestor's
            // up to the root. The array is empty, not null, when nothing matches, and null only
            // for a null target.
            var coms = target.GetComponents<T>();

            var parent = target.parent;

            while (parent != null)
            {
                var parentComs = parent.GetComponents<T>();

                if (parentComs.Length > 0)
                {
                    var preCount = coms.Length;
                    // The array grows by exactly this parent's count, and the new items are copied
                    // in after the existing ones.
                    Array.Resize(ref coms, coms.Length + parentComs.Length);
                    parentComs.CopyTo(coms, preCount);
                }
                parent = parent.parent;
            }

            return coms;

        }

        /// <summary>
        /// 设置组件是否隐藏
        /// </summary>
        /// <param name="active"></param>
        /// <param name="com"></param>
        public static bool SetActive(Component com, bool active = true)
        {
            // Compares activeSelf, not activeInHierarchy, so it returns true only when this call
            // changed the object's own flag. It returns false for null or when the object is
            // already in the requested state.
            if (com != null && com.gameObject.activeSelf != active)
            {
                com.gameObject.SetActive(active);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same rule as the Component overload, applied to a GameObject.
        /// </summary>
        public static bool SetActive(GameObject g, bool active = true)
        {
            if (null != g && g.activeSelf != active)
            {
                g.SetActive(active);
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判断是否有界面被鼠标按住
        /// </summary>
        /// <returns></returns>
        public static bool IsHoverUI()
        {
            // Needs an active EventSystem, because GetPointerOverUIObject dereferences
            // EventSystem.current. A hit on the layer named "UI" counts; hits on other layers are
            // ignored.
            List<RaycastResult> resultList = GetPointerOverUIObject();
            bool isHover = false;
            for (int i = 0; i < resultList.Count; i++)
            {
                //层级UI
                if (resultList[i].gameObject.layer == LayerMask.NameToLayer("UI"))
                {
                    isHover = true;
                    break;
                }
            }
            return isHover;
        }

        public static List<RaycastResult> GetPointerOverUIObject()
        {
            PointerEventData eventData = new PointerEventData(EventSystem.current);
            // Uses the legacy Input mouse position and drops z. RaycastAll fills a new list from
            // every raycaster the EventSystem knows, on each call.
            eventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            List<RaycastResult> resultList = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, resultList);
            return resultList;
        }

        public static void SetLayer(GameObject gameObject, int layerId, bool containChildren = true)
        {
            try
            {
                if (gameObject != null)
                {
                    // The layer is set on this object before descending, so with containChildren
                    // every object in the subtree ends up on layerId. With false, only this object
                    // changes.
                    gameObject.layer = layerId;
                    if (containChildren)
                    {
                        var trans = gameObject.transform;

                        if (trans != null)
                        {
                            for (int i = 0; i < trans.childCount; i++)
                            {
                                var child = trans.GetChild(i);
                                if (child != null)
                                {
                                    SetLayer(child.gameObject, layerId, true);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 转化至游戏内的屏幕大小，如果不是16X9会自动取正处于16X9范围的值，如果是16X9则直接返回
        /// 高 = height / width * 游戏显示屏宽;
        /// x = x / 游戏显示屏宽 * width
        /// y = y / 游戏显示屏高 * height;
        /// </summary>
        /// <param name="mousePosition"></param>
        /// <returns></returns>
        internal static Vector2 ConvertMousePosition(Vector2 mousePosition)
        {
            if (_viewCanvasComp == null)
            {
                // The component is looked up on the main camera and cached. If the camera lacks
                // it, the field stays null, the lookup repeats on the next call, and the position
                // comes back unchanged. A missing main camera throws here.
                _viewCanvasComp = CameraManager.MainCamera.GetComponent<ViewCanvasComp>();
            }
            if (_viewCanvasComp != null)
            {
                // Screen width and height are read at call time, so the conversion always uses the
                // current window size.
                mousePosition = _viewCanvasComp.GetMousePosByCurView(mousePosition.x, mousePosition.y, Screen.width, Screen.height);
            }

            return mousePosition;
        }
        /// <summary>
        /// 调用插件引擎方法转化屏幕位置
        /// </summary>
        /// <param name="screenPosition"></param>
        /// <returns></returns>
        internal static Vector2 ConvertScreenPosition(Vector2 screenPosition)
        {
            // Same cached component and the same lookup rule as ConvertMousePosition.
            if (_viewCanvasComp == null)
            {
                _viewCanvasComp = CameraManager.MainCamera.GetComponent<ViewCanvasComp>();
            }
            if (_viewCanvasComp != null)
            {
                screenPosition = _viewCanvasComp.GetScreenPos(screenPosition.x, screenPosition.y, Screen.width, Screen.height);
            }

            return screenPosition;
        }
    }
}
