/*
 * Drives asynchronous actions from a Unity MonoBehaviour: actions register through AddAction and
 * RemoveAction, and each frame Update calls OnUpdate on every running one. Additions and removals
 * are queued and applied only after the update pass, so actions can register or unregister while
 * the list is being enumerated. Lookups search both the active list and the pending additions. A
 * lazily created global instance lives on its own persistent GameObject, and other GameObjects can
 * carry their own controller component.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AgentSystemAction
{
    /// <summary>
    /// Handler of action start and removal in current scene.
    /// Automatically hooked to instance of GameObject and 
    /// Not be destroyed when scene loaded.
    /// </summary>
    public class ActionController : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// The global controller. Controllers that actions add to other GameObjects are not stored
        /// here.
        /// </summary>
        private static ActionController instance;

        public static ActionController Instance
        {
            get
            {
                // Unity's overloaded null check also treats a destroyed controller as null, so a
                // new GameObject is created in that case.
                if (instance == null)
                {
                    var go = new GameObject("ActionController");
                    GameObject.DontDestroyOnLoad(go);
                    instance = go.AddComponent<ActionController>();
                }
                return instance;
            }
        }

        /// <summary>
        /// Queued: the action joins actionList at the end of the next Update, so it is first
        /// updated one frame later.
        /// </summary>
        public void AddAction(AsyncActionBase action)
        {
            addList.Add(action);
        }

        /// <summary>
        /// Queued: the action stays in actionList, and lookups still return it, until the end of
        /// the next Update.
        /// </summary>
        public void RemoveAction(AsyncActionBase action)
        {
            removeList.Add(action);
        }

        /// <summary>
        /// Gets first found action instance of given type T.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetAction<T>() where T : AsyncActionBase
        {
            foreach (var item in actionList)
            {
                if (item is T)
                {
                    return item as T;
                }
            }

            foreach (var item in addList)
            {
                if (item is T)
                {
                    return item as T;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets first found action instance of given class name.
        /// </summary>
        /// <returns></returns>
        public AsyncActionBase GetAction(string actionClass)
        {
            // Compares the short type name without namespace, so same-named classes in different
            // namespaces both match.
            foreach (var item in actionList)
            {
                if (item.GetType().Name == actionClass)
                {
                    return item;
                }
            }

            foreach (var item in addList)
            {
                if (item.GetType().Name == actionClass)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets all action instances of given type T.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public List<T> GetActions<T>() where T : AsyncActionBase
        {
            List<T> results = new List<T>();
            foreach (var item in actionList)
            {
                if (item is T)
                {
                    results.Add(item as T);
                }
            }

            foreach (var item in addList)
            {
                if (item is T)
                {
                    results.Add(item as T);
                }
            }

            return results;
        }

        /// <summary>
        /// Gets all action instances of given class name.
        /// </summary>
        /// <returns></returns>
        public List<AsyncActionBase> GetActions(string actionClass)
        {
            List<AsyncActionBase> results = new List<AsyncActionBase>();
            foreach (var item in actionList)
            {
                if (item.GetType().Name == actionClass)
                {
                    results.Add(item);
                }
            }

            foreach (var item in addList)
            {
                if (item.GetType().Name == actionClass)
                {
                    results.Add(item);
                }
            }

            return results;
        }

        private void Update()
        {
            float deltaTime = Time.deltaTime;

            // Only Running actions are updated. Stopped actions stay registered until they are
            // removed.
            foreach (var item in actionList)
            {
                if (item.Status == ActionStatus.Running)
                {
                    item.OnUpdate(deltaTime);
                }
            }

            // Additions are applied before removals, so an action added and removed in the same
            // frame ends up absent.
            foreach (var item in addList)
            {
                actionList.Add(item);
            }

            foreach (var item in removeList)
            {
                actionList.Remove(item);
            }

            addList.Clear();
            removeList.Clear();
        }

        private void OnDestroy()
        {
            // Dispose only queues a removal, so disposing inside this loop does not change
            // actionList.
            foreach (var item in actionList)
            {
                item.Dispose();
            }
            actionList = null;
        }

        /// <summary>
        /// Active actions. Every lookup checks this list first, then addList.
        /// </summary>
        private List<AsyncActionBase> actionList = new List<AsyncActionBase>();
        private List<AsyncActionBase> addList = new List<AsyncActionBase>();
        private List<AsyncActionBase> removeList = new List<AsyncActionBase>();
    }
}
