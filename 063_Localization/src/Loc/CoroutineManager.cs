/*
 * Gives lazy access to a single hidden component that coroutines can be started on. The host
 * GameObject is created and the component added on the first read of pInstance; later reads return
 * the same instance.
 */
using UnityEngine;

namespace Localization.Loc
{
    public class CoroutineManager : MonoBehaviour
    {
        private static CoroutineManager mInstance;
        public static CoroutineManager pInstance
        {
            get
            {
                if (mInstance == null)
                {
                    GameObject go = new GameObject("GoogleTranslation");
                    go.hideFlags |= HideFlags.HideAndDontSave;
                    mInstance = go.AddComponent<CoroutineManager>();
                }

                return mInstance;
            }
        }
    }
}
