/*
 * Helpers that find a node under a Transform by a '/'-separated path of child names, return a
 * component or GameObject from it, and optionally attach a Button, Toggle or InputField listener
 * in the same call. Every path walk goes one level per segment through IsContain, which only
 * checks direct children and takes the first name match. LoadGameObject reads a
 * PrefabPathAttribute from a MonoBehaviour type and fetches the prefab through
 * FrameworkUIResourceManager, keyed by the type's full name.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using System.Linq;

namespace RenleNix.UISystem
{
    /// <summary>
    ///     UI Bind 脚本工具类。
    /// </summary>
    public static class FrameworkUIUtil 
    {
        /// <summary>
        ///     获取 ui 的绑定类
        /// </summary>
        /// <param name="tran"></param>
        /// <returns></returns>
        public static FrameworkUIBind GetUiBind(Transform tran)
        {
            // Each call creates a new binding object; none is cached.
            return new FrameworkUIBind(tran);
        }

        public static T GetComponent<T>(Transform transform, string path)
        {
            if (transform == null || string.IsNullOrEmpty(path))
            {
                return default (T);
            }

            // Each segment must name a direct child of the previous node: for "Panel/OkBtn" the
            // root needs a child "Panel", which needs a child "OkBtn". When several children share
            // a name, the first one wins.
            string[] subs = path.Split('/');
            for (int i = 0; i < subs.Length; ++i)
            {
                Transform desTrans = IsContain(transform, subs[i]);
                if (desTrans == null)
                {
                    return default (T);
                }

                transform = desTrans;
            }

            return transform.GetComponent<T>();
        }
        /// <summary>
        /// Walks the path exactly like the public GetTransform; the type parameter does not change
        /// the result.
        /// </summary>
        private static Transform GetTransform<T>(Transform transform, string path)
        {
            if (transform == null || string.IsNullOrEmpty(path))
            {
                return null;
            }

            string[] subs = path.Split('/');
            for (int i = 0; i < subs.Length; ++i)
            {
                Transform desTrans = IsContain(transform, subs[i]);
                if (desTrans == null)
                {
                    return null;
                }

                transform = desTrans;
            }

            return transform;
        }

        public static Transform GetTransform(Transform transform, string path)
        {
            if (transform == null || string.IsNullOrEmpty(path))
            {
                return null;
            }

            string[] subs = path.Split('/');
            for (int i = 0; i < subs.Length; ++i)
            {
                Transform desTrans = IsContain(transform, subs[i]);
                if (desTrans == null)
                {
                    return null;
                }

                transform = desTrans;
            }

            return transform;
        }

        /// <summary>
        /// Returns the first direct child whose name equals root exactly and case-sensitively, or
        /// null; grandchildren are not searched, and tranA must not be null, which callers check
        /// before the first call.
        /// </summary>
        public static Transform IsContain(Transform tranA, string root)
        {
            for (int i = 0; i < tranA.childCount; i++)
            {
                Transform tran = tranA.GetChild(i);
                if (tran.name.Equals(root))
                {
                    return tran;
                }
            }

            return null;
        }

        public static T GetComponentByName<T>(Transform transform, string name)
        {
            if (transform == null || string.IsNullOrEmpty(name))
            {
                return default (T);
            }

            // Checks a single level and does not split name, so a name containing '/' has to match
            // a child's name literally.
            bool found = false;
            for (int i = 0; i < transform.childCount; ++i)
            {
                Transform child = transform.GetChild(i);
                if (child.name.Equals(name))
                {
                    found = true;
                    transform = child;
                    break;
                }
            }

            if (!found)
            {
                return default (T);
            }

            return transform.GetComponent<T>();
        }

        public static GameObject GetGameObject(Transform transform, string path)
        {
            if (transform == null || string.IsNullOrEmpty(path))
            {
                return null;
            }

            string[] subs = path.Split('/');
            for (int i = 0; i < subs.Length; ++i)
            {
                Transform desTrans = IsContain(transform, subs[i]);
                if (desTrans == null)
                {
                    return null;
                }

                transform = desTrans;
            }
            return transform.gameObject;
        }

        //路径 0orange_icon/9病虫害/0orange_icon
        public static T GetComponentAndBindListener<T>(Transform transform, string path, UnityAction uiCall)
        {
            if (transform == null || string.IsNullOrEmpty(path))
            {
                return default(T);
            }

            Transform desTrans = GetTransform<T>(transform, path);
            if (desTrans == null)
            {
                return default(T);
            }

            // Binds before returning, so the returned control already carries uiCall; e.g.
            // GetComponentAndBindListener<Button>(root, "Panel/OkBtn", OnOk) adds OnOk to that
            // button's onClick.
            BindListener<T>(desTrans, uiCall);

            return desTrans.GetComponent<T>();
        }

        //路径 0orange_icon/9病虫害/0orange_icon
        public static T GetComponentAndBindListener<T>(Transform transform, string path, UnityAction<string> uiCall)
        {
            if (transform == null || string.IsNullOrEmpty(path))
            {
                return default(T);
            }

            Transform desTrans = GetTransform<T>(transform, path);
            if (desTrans == null)
            {
                return default(T);
            }

            BindListener<T>(desTrans, uiCall);

            return desTrans.GetComponent<T>();
        }

        //路径 0orange_icon/9病虫害/0orange_icon
        public static T GetComponentAndBindListener<T>(Transform transform, string path, UnityAction<bool> uiCall)
        {
            if (transform == null || string.IsNullOrEmpty(path))
            {
                return default(T);
            }

            Transform desTrans = GetTransform<T>(transform, path);
            if (desTrans == null)
            {
                return default(T);
            }

            BindListener<T>(desTrans, uiCall);

            return desTrans.GetComponent<T>();
        }

        /// <summary>
        /// Binds only when the T component on transform has runtime type exactly Button; a subclass
        /// of Button or any other control gets no listener. Each call adds the listener again, so
        /// two calls make uiCall fire twice per click.
        /// </summary>
        public static void BindListener<T>(Transform transform, UnityAction uiCall)
        {
            Type type = transform.GetComponent<T>().GetType();
            if (type == typeof(Button))
            {
                transform.GetComponent<Button>().onClick.AddListener(uiCall);
            }
        }

        /// <summary>
        /// Same exact-type rule for InputField, hooked to onEndEdit, which passes the final text.
        /// </summary>
        public static void BindListener<T>(Transform transform, UnityAction<string> paramUiCall)
        {
            Type type = transform.GetComponent<T>().GetType();
            if (type == typeof(InputField))
            {
                transform.GetComponent<InputField>().onEndEdit.AddListener(paramUiCall);
            }
        }

        /// <summary>
        /// Same exact-type rule for Toggle, hooked to onValueChanged, which passes the new checked
        /// state.
        /// </summary>
        public static void BindListener<T>(Transform transform, UnityAction<bool> paramUiCall)
        {
            Type type = transform.GetComponent<T>().GetType();
            if (type == typeof(Toggle))
            {
                transform.GetComponent<Toggle>().onValueChanged.AddListener(paramUiCall);
            }
        }

        /// <summary>
        /// 加载一个预制件，并返回预制件
        /// </summary>
        public static GameObject LoadGameObject<T>() where T : MonoBehaviour 
        {
            GameObject go;

            // 获取类型参数
            Type t = typeof(T);

            // 获取资源路径
	        object prefabPathAttribute = t.GetCustomAttributes(true).FirstOrDefault(theAttribute
                       => theAttribute.GetType() ==
                          typeof(PrefabPathAttribute));

	        // Without a PrefabPathAttribute, matched by exact type, the method returns null.
	        // Because the key is t.ToString(), the full type name, the first path registered for a
	        // type is kept until the resource manager is initialized again.
	        if (prefabPathAttribute != null)
	        {
                // 获取资源路径
		        string prefabPath = ((PrefabPathAttribute) prefabPathAttribute).PrefabPath;
                // 获取资源
		        go = FrameworkUIResourceManager.Instance.GetPrefabAsset(t.ToString(), prefabPath) as GameObject;
		        // The returned object is the loaded prefab asset itself, not an instance, so a
		        // component added here stays on that cached asset for later calls.
		        if (go != null)
		        {
			        // 再次确认添加了和 Type 类型参数一致的脚本
			        if (go.transform.GetComponent<T>() == null)
			        {
				        go.AddComponent<T>();
			        }

			        return go;
		        }
	        }

	        return null;
        }
   }
}
