using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;

namespace AgentSystemAction
{
    public static class Common
    {
        /// <summary>
        /// 根据【完整【名字空间.类名>.【剔除assembly「comma」特征后】字符串返回对象
        /// assembly: 缺省 当前目标程序集
        ///</summary>
        public static T CreateObjectByClsName<T>(string strFullName, Assembly assembly = null) where T : class
        {
            // GetCallingAssembly is the assembly of the caller, so callers should pass the
            // assembly they mean.
            assembly = assembly ?? Assembly.GetCallingAssembly();
            object obj = null;
            Type _Type = null;
            try
            {
                _Type = assembly.GetType(strFullName);
                if (_Type == null)
                {
                    Debug.LogErrorFormat("CreateObjectByClsName failed: can not GetType {0}", strFullName);
                    return default(T);
                }
                // string has no parameterless constructor, so it is handled on its own path.
                if (_Type == typeof(string))
                {
                    obj = string.Empty;
                }
                else
                {
                    obj = _Type.Assembly.CreateInstance(strFullName);
                }
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("CreateObjectByClsName fail, type name={0}, msg={1}", strFullName, e.ToString());
            }
            // Returns null on a missing type, on failure, or when the object is not a T.
            return obj as T;
        }

        /// <summary>
        /// Adds the action to given GameObject. 
        /// It will be activated immediately
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="go">given instance of GameObject to attach action on.</param>
        /// <returns></returns>
        public static T AddAction<T>(this GameObject go) where T : GOAsyncActionBase
        {
            // T must have a constructor taking a GameObject; the base constructor attaches the
            // controller.
            return (T)Activator.CreateInstance(typeof(T), new object[] { go });
        }

        /// <summary>
        /// Gets a first found action instance of given type T on specify gameObject.
        /// if not found, a new action will be created on the gameObject
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="go"></param>
        /// <returns></returns>
        public static T GetAction<T>(this GameObject go, bool autoCreate = true) where T : GOAsyncActionBase
        {
            go.GetComponent<ActionController>();
            var ctrl = go.GetComponent<ActionController>();
            // Only searches the GameObject's own controller, not the global one.
            var action = ctrl == null ? null : ctrl.GetAction<T>();
            if (action == null && autoCreate)
            {
                action = AddAction<T>(go);
            }
            return action;
        }

        public static GOAsyncActionBase AddAction(this GameObject go, string actionClass)
        {
            // Type.GetType needs an assembly-qualified name unless the type is in this assembly or
            // mscorlib.
            Type type = Type.GetType(actionClass);
            if (type != null && typeof(GOAsyncActionBase).IsAssignableFrom(type))
            {
                return Activator.CreateInstance(type, new object[] { go }) as GOAsyncActionBase;
            }

            return null;
        }

        public static GOAsyncActionBase GetAction(this GameObject go, string actionClass, bool autoCreate = true)
        {
            go.GetComponent<ActionController>();
            var ctrl = go.GetComponent<ActionController>();
            var action = ctrl?.GetAction(actionClass) as GOAsyncActionBase;
            if (action == null && autoCreate)
            {
                action = go.AddAction(actionClass);
            }
            return action;
        }

        public static GOAsyncActionBase GetAction(this GameObject go, string actionClass, int id)
        {
            return go.GetActions(actionClass)?.FirstOrDefault(x => x.Id == id);
        }

        public static List<GOAsyncActionBase> GetActions(this GameObject go, string actionClass)
        {
            var ctrl = go.GetComponent<ActionController>();
            // Returns null, not an empty list, when the GameObject has no controller.
            if (ctrl == null)
                return null;
            return ctrl.GetActions(actionClass).OfType<GOAsyncActionBase>().ToList();
        }

        /// <summary>
        /// Gets a first found action instance of given type T.
        /// if not create one
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T GetAction<T>(bool autoCreate = true) where T : AsyncActionBase
        {
            var ctrl = ActionController.Instance;
            // Instance is never null here since the property creates it; an object made here
            // registers itself through the base constructor.
            var action = ctrl == null ? null : ctrl.GetAction<T>();
            if (action == null && autoCreate)
            {
                action = (T)Activator.CreateInstance(typeof(T));
            }
            return action;
        }

        /// <summary>
        /// Gets the first action which has given id.
        /// if not found, null will be returned
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id">Identifier.</param>
        /// <returns></returns>
        public static T GetAction<T>(int id) where T : AsyncActionBase
        {
            // Looks only in the global controller, not in controllers on GameObjects.
            return GetActions<T>().FirstOrDefault(x => x.Id == id);
        }

        /// <summary>
        /// Gets the first action which has given id.
        /// if not found, null will be returned
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="go"></param>
        /// <param name="id">Identifier.</param>
        /// <returns></returns>
        public static T GetAction<T>(this GameObject go, int id) where T : GOAsyncActionBase
        {
            return go.GetActions<T>()?.FirstOrDefault(x => x.Id == id);
        }

        /// <summary>
        /// Gets all actions of given type T.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="go"></param>
        /// <returns></returns>
        public static List<T> GetActions<T>(this GameObject go) where T : GOAsyncActionBase
        {
            go.GetComponent<ActionController>();
            return go.GetComponent<ActionController>()?.GetActions<T>();
        }

        /// <summary>
        /// Gets all actions of given type T.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static List<T> GetActions<T>() where T : AsyncActionBase
        {
            return ActionController.Instance?.GetActions<T>();
        }

        public static T GetOrAddComponent<T>(this GameObject go) where T : Component
        {
            T comp = go.GetComponent<T>();
            if (null == comp)
                comp = go.AddComponent<T>();
            return comp;
        }
    }
}
