/*
 * Persists across scene loads and forwards each non-empty ResponseBrowser message to
 * AndroidEvent.OnBrowserAction, dropping empty ones.
 */
using UnityEngine;

namespace EltaTix
{
    class AndroidReceiver : MonoBehaviour
    {
        void Start() 
        {
            DontDestroyOnLoad(this);
        }

        void ResponseBrowser(string msg)
        {
            Debug.Log("AndroidReceiver.ResponseBrowser: " + msg);
            if (!string.IsNullOrEmpty(msg))
            {
                AndroidEvent.OnBrowserAction?.Invoke(msg);

            }
        }
    }
}
