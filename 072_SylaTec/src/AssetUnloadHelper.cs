/*
 * Merges unload requests: callers bump a shared counter under a lock, and an instance's Update
 * then starts a coroutine. The coroutine waits 0.5 seconds, clears the counter and unloads unused
 * assets once for every request made in the meantime.
 */
using System.Collections;
using UnityEngine;

namespace SylaTec
{
    /// <summary>帮助释放资源(0.5秒内合并)</summary>
    public class AssetUnloadHelper : MonoBehaviour
    {
        private static object locker = new object();

        private static int unloadAssetInvokCount = 0;


        private bool isDoingUnloadAssets = false;

        private void Update()
        {
            if (unloadAssetInvokCount > 0 && !isDoingUnloadAssets)
            {
                StartCoroutine(DoUnloadAssets());
            }
        }

        public static void UnloadUnusedAssets()
        {
            lock (locker)
            {
                unloadAssetInvokCount++;
            }
        }

        private IEnumerator DoUnloadAssets()
        {
            // Set before the first yield, so Update on later frames starts no second coroutine
            // while this one waits.
            isDoingUnloadAssets = true;
            yield return new WaitForSeconds(0.5f);
            lock (locker)
            {
                unloadAssetInvokCount = 0;
            }
            Resources.UnloadUnusedAssets();
            isDoingUnloadAssets = false;
        }
    }
}
