/*
 * Gives code outside MonoBehaviours a way to run and stop Unity coroutines through static calls.
 * It creates one hidden GameObject with this component on first use and keeps it across scene
 * loads.
 */
using System.Collections;
using UnityEngine;

namespace GarreLor
{
    public class CoroutineMgr : MonoBehaviour
    {
        private  static CoroutineMgr coroutineManager;
        /// <summary>
        /// The property is typed as MonoBehaviour, so the static methods below call the inherited
        /// instance methods and not themselves.
        /// </summary>
        public static MonoBehaviour Instance
        {
            get
            {
                if (coroutineManager == null)
                {
                    // If the object has been destroyed, Unity's null check makes it compare equal
                    // to null, and a new one is created.
                    coroutineManager = new GameObject("ResFactoryCoroutineMgr").AddComponent<CoroutineMgr>();
                    DontDestroyOnLoad(coroutineManager);
                }
                return coroutineManager;
            }
        }
        public static Coroutine StartCoroutine(IEnumerator routine)
        {
            return Instance.StartCoroutine(routine);
        }

        public static Coroutine StartCoroutine(string methodName)
        {
            return Instance.StartCoroutine(methodName);
        }

        public static Coroutine StartCoroutine_Auto(IEnumerator routine)
        {
            return Instance.StartCoroutine(routine);
        }

        /// <summary>
        /// A string name stops only coroutines that were started by name on this same object.
        /// </summary>
        public static void StopCoroutine(string methodName)
        {
            Instance.StopCoroutine(methodName);

        }

        public static void StopCoroutine(IEnumerator routine)
        {
            Instance.StopCoroutine(routine);
        }

        public static void StopCoroutine(Coroutine routine)
        {
            Instance.StopCoroutine(routine);
        }
    }
}
