/*
 * Lets code that is not a MonoBehaviour run coroutines by creating one host GameObject on first
 * use and starting every routine on it.
 */
using System.Collections;
using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// 主要用户启动协程
    /// </summary>
    class IEnumeratorHelper : MonoBehaviour
    {
        // 普通协程从这里开始
        public static Coroutine StartRoutine(IEnumerator routine)
        {
            if (_helper == null)
            {
                _helper = new GameObject("IEnumeratorHelper", typeof(IEnumeratorHelper)).GetComponent<IEnumeratorHelper>();
            }
            return _helper.StartCoroutine(routine);
        }

        public static void DestroyHelper()
        {
            if (_helper != null)
            {
                // Destroying the host also stops every coroutine still running on it, and the next
                // StartRoutine creates a fresh host.
                GameObject.Destroy(_helper.gameObject);
            }
            _helper = null;
        }

        static IEnumeratorHelper _helper = null;
    }

}
