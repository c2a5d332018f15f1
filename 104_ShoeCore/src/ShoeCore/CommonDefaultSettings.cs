/*
 * Turns a common-library resource path into Unity objects sent to an observer. A path ending in
 * png is decoded as one standalone texture. Any other path is loaded as an asset bundle, and its
 * first GameObject not named with @model is emitted, or failing that its first texture. The
 * bundle's bind and virtual-bone text assets are then registered on ShoeMaster's current shoe.
 */
using System;
using System.Linq;
using CommonUtility;
using ResourceManager;
using UnityEngine;
using UniRx;
using Object = UnityEngine.Object;

namespace ShoeCore
{
    public class CommonDefaultSettings : CommonLoaderSettings
    {
        public override bool HandleAssetbundleRes(string abPath, IObserver<object> observer)
        {
            if (abPath.EndsWith("png"))  //添加对第三方材质库的兼容，目前只支持单张贴图
            {
                // The 256x256 size is only provisional, because LoadImage resizes the texture to
                // match the decoded image.
                var texture2D = new Texture2D(256, 256, TextureFormat.ARGB32, false);
                texture2D.LoadImage(CommonUtility.CommonUtility.GetImageByte(abPath));
                if (texture2D != null)
                {
                    texture2D.Apply();
                    observer.OnNext(texture2D);
                    observer.OnCompleted();
                    return true;
                }

            }

            var bundle = AssetbundleManager.LoadAssetbundle(abPath);
           
            var textAsset = bundle.LoadAllAssets<TextAsset>().ToList();  //查找Bindata文件
            // When several objects qualify, the first one LoadAllAssets returns is the one used.
            var go = bundle.LoadAllAssets<GameObject>().Where(x => !x.name.EndsWith("@model"))
                .FirstOrDefault();
            if (go != null) observer.OnNext(go);
            else
            {
                var textures = bundle.LoadAllAssets<Texture2D>();
                if (textures != null && textures.Length != 0) observer.OnNext(textures[0]);
            }

            //绑定数据
            foreach (var textA in textAsset)
            {
                if (textA.name.Contains("BindData"))
                {
                    var blendShape = SkinnedMeshSerializer.GetBlendShapeDataFromJson(textA.text);
                    // ShoeMaster.Init must already have set the current shoe, because the parsed
                    // blend-shape data is stored on it, keyed by the part name after
                    // RemoveCloneString.
                    ShoeMaster.singleton.GetCurrentShoe().AddNewMeshBindData(CommonUtility.CommonUtility.RemoveCloneString(go.name), blendShape);
                }
                if (textA.name.Contains("VirtualBoneSystemData")) ShoeMaster.singleton.GetCurrentShoe().AddNewVirtualBoneData(CommonUtility.CommonUtility.RemoveCloneString(go.name), textA.text);
            }

            // Completion is sent even when nothing was emitted, so a subscriber may see an empty
            // sequence.
            observer.OnCompleted();
            return true;
        }
    }
}
