/*
 * Loads a resource's assets asynchronously through the module's resource manager and returns them
 * as a raw object array, tagged with the requested id, style and lod. Release destroys every Unity
 * object in such an array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HDAvatarEditer
{
    //只传resid，在Finished后自动释放
    public class AssetLoader:ResourceLoader<object[]>
    {
        public AssetLoader(bool isCacheLoaded)
        {
            isCacheLoadedResource = isCacheLoaded;
        }


        public override void InvokeLoadRequest(ResId guid, string style, int lod, Action<ResId, string, int, object[]> action)
        {
            // The callback captures guid, style and lod, so the caller can match each reply to its
            // own request.
            HDAvartarModule.HDModuleHandle.ResMgr.LoadAssetsAsyc(guid, style, lod, new ReLoadAssetCallBack((data) =>
            {
                action.Invoke(guid, style, lod, data);
            }));
        }

        public override void InvokeLoadRequestByAssetNames(ResId guid, List<string> assetNames, string style, int lod, Action<ResId, string, int, object[]> action)
        {
            HDAvartarModule.HDModuleHandle.ResMgr.LoadAssetsAsycByAssetNames(guid, assetNames, style, lod, new ReLoadAssetCallBack((data) =>
            {
                action.Invoke(guid, style, lod, data);
            }));
        }

        public override void Release(System.Object[] Resource)
        {
            foreach (var obj in Resource)
            {
                var asset = obj as UnityEngine.Object;
                // Entries that are not Unity objects fail this test and are skipped, as do ones
                // Unity already reports as destroyed.
                if (asset != null)
                {
                    UnityEngine.Object.Destroy(asset);
                }
            }
        }
    }
}
