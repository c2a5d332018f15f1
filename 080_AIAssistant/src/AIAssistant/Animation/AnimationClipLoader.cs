/*
 * Loads an AnimationClip by resource id through ResFactory and reports the result to a callback.
 * If ResFactory has no local file path for the id, the asset file is fetched first with
 * GetAssetFile and its local path is then loaded. Otherwise the known path is loaded directly. A
 * failure at either stage is logged together with the guid, and the callback then receives null.
 */
using System;
using System.Collections.Generic;
using AIAssistant;
using UnityEngine;
using GarreLor;

namespace AIAssistant.Animation
{
    public static class AnimationClipLoader
    {
        private static Dictionary<string, AnimationClip> _cache = new Dictionary<string, AnimationClip>();

        public static void Load(string guid, Action<AnimationClip> callback)
        {
            if (_cache.ContainsKey(guid))
            {
                callback?.Invoke(_cache[guid]);
            }
            else
            {
                // This is the final step shared by both branches below. The loaded object is cast
                // with as, so a result that is not an AnimationClip also reaches the callback as
                // null.
                Action<string> load = (path) =>
                {
                    ResFactory.Instance.LoadResByPath(LoaderResType.Animation, path,
                        (downloadInfo) =>
                        {
                            if (string.IsNullOrEmpty(downloadInfo.errorMsg))
                            {
                                callback?.Invoke(downloadInfo.Get() as AnimationClip);
                            }
                            else
                            {
                                Debug.LogError(downloadInfo.errorMsg+" :: load clip failed guid = "+guid);
                                callback?.Invoke(null);
                            }
                        });
                };


                // A null or empty path means the file is not local yet, so it must be fetched
                // before it can be loaded.
                var localPath = ResFactory.Instance.GetFilePathByResourceId(guid);
                if (string.IsNullOrEmpty(localPath))
                {
                    ResFactory.Instance.GetAssetFile(guid, fileInfo =>
                    {
                        if (string.IsNullOrEmpty(fileInfo.Error))
                        {
                            load(fileInfo.LocalPath);
                        }
                        else
                        {
                            Debug.LogError(fileInfo.Error + " :: load clip failed guid = " + guid);
                            callback?.Invoke(null);
                        }
                    });
                }
                else
                {
                    load(localPath);
                }
            }
        }
    }
}
