/*
 * Texture version of ResourceLoader that sends loads to the resource manager: LoadMultiTexAsync in
 * multi-lod mode and LoadTexAsync otherwise. Release destroys the loaded Unity object.
 */
using UnityEngine;

namespace HDAvatarEditer
{
    public class TextureLoader : ResourceLoader<TexLoaderData?>
    {
        public TextureLoader(bool isCacheLoaded, bool InisUseMultiLodDownloader = false)
        {
            isCacheLoadedResource = isCacheLoaded;
            isUseMultiLodDownloader = InisUseMultiLodDownloader;
        }
        public override void InvokeLoadRequest(ResId guid, string style, int lod, System.Action<ResId, string, int, TexLoaderData?> action)
        {
            if (isUseMultiLodDownloader)
            {

                HDAvartarModule.HDModuleHandle.ResMgr.LoadMultiTexAsync(guid, style, lod, (data) =>
                 {
                     // Reports the lod the manager actually delivered rather than the requested
                     // one, so the base loader finishes the queued tasks at that lod or above.
                     action(guid, style, data.Value.lod, data);
                 });
            }
            else
            {
                HDAvartarModule.HDModuleHandle.ResMgr.LoadTexAsync(guid, style, lod, (data) =>
                {
                    // In single-lod mode the requested lod is passed back, so it matches the
                    // queued task exactly.
                    action(guid, style, lod, data);
                });
            }
        }
        public override void Release(TexLoaderData? Resource)
        {
            // Destroys the Unity object held in loadObject; the resource must have a value.
            Object.Destroy(Resource.Value.loadObject);
        }
    }
}
