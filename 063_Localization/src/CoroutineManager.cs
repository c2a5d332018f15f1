/*
 * Runs coroutines from code that has no MonoBehaviour of its own. Start creates one hidden
 * "_Coroutiner" GameObject with this component on first use and starts every later coroutine on
 * that same instance.
 */
using UnityEngine;
using System.Collections;

namespace Localization
{
    public class CoroutineManager : MonoBehaviour
    {
        private static CoroutineManager mInstance;

        public static Coroutine Start( IEnumerator coroutine )
        {
            if( mInstance == null )
            {
                GameObject go = new GameObject( "_Coroutiner" );
                go.hideFlags |=HideFlags.HideAndDontSave;
                mInstance = go.AddComponent<CoroutineManager>();
                
                // DontDestroyOnLoad is only used in play mode, so the host outlives scene loads;
                // in edit mode the object is just hidden and not saved.
                if( Application.isPlaying )
                    DontDestroyOnLoad( go );
            }

            return mInstance.StartCoroutine( coroutine );
        }
    }
}
