/*
 * Keeps a process-wide registry that maps each BaseInstance to the Scene it is associated with.
 * The single GalnoBex object is created on first access to Instance and reused afterwards. Callers
 * add a pairing, look it up or test for it, and remove it when done. Every read and write locks on
 * the dictionary itself, so calls from different threads are serialized.
 */
using System;
using SceneMgr;
using PriviZo.DataProvider.BaseData;
using System.Collections.Generic;

namespace ObleRo
{
    // SceneMgr.Scene: the global namespace Scene (022) would hide it.
    using Scene = SceneMgr.Scene;
    /// <summary>
    /// 当前活动场景的管理类
    /// </summary>
    class GalnoBex{
        private static GalnoBex instance = null;
        private static Object locker = new Object();

        private Dictionary<BaseInstance, Scene> dicScene = new Dictionary<BaseInstance, Scene>();

        private GalnoBex() { }

        /// <summary>
        /// 单例属性
        /// </summary>
        public static GalnoBex Instance
        {
            get
            {
                if (instance == null)
                {
                    // The first null check skips the lock once the object exists; the second
                    // check, inside the lock, stops two threads that both saw null from each
                    // creating an instance.
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new GalnoBex();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// 加入
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="scene"></param>
        public void AddInstanceScene(BaseInstance instance ,Scene scene)
        {
            if (instance != null && scene != null)
            {
                lock(dicScene)
                {
                    // An instance that is already registered keeps its first scene, and a later
                    // add for it is silently ignored rather than overwriting.
                    if (!dicScene.ContainsKey(instance))
                    {
                        dicScene[instance] = scene;
                    }
                }
            }
        }

        /// <summary>
        /// 移除
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        public Scene RemoveInstanceScene(BaseInstance instance)
        {
            Scene result = null;
            lock (dicScene)
            {
                // An unregistered instance yields null; a null key makes ContainsKey throw
                // ArgumentNullException, unlike AddInstanceScene, which skips nulls.
                if (dicScene.ContainsKey(instance))
                {
                    result = dicScene[instance];
                    dicScene.Remove(instance);
                }
            }
            return result;
        }

        public Scene GetInstanceScene(BaseInstance instance)
        {
            Scene result = null;

            lock (dicScene)
            {
                if (dicScene.ContainsKey(instance))
                {
                    result = dicScene[instance];
                }
            }

            return result;
        }

        public bool ContainInstanceScene(BaseInstance instance)
        {
            bool result = false;

            lock (dicScene)
            {
                result = dicScene.ContainsKey(instance);
            }

            return result;
        }
    }


}
