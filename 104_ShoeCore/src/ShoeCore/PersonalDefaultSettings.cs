/*
 * Resolves personal-library resource paths into Unity objects for an observer, following the same
 * steps as the common settings. Paths ending in png become one decoded texture. Any other path is
 * opened as an asset bundle, which emits its first GameObject not ending in @model, or its first
 * texture when it has none. Text assets named as bind data or virtual-bone data are then attached
 * to ShoeMaster's current shoe.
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
    public class PersonalDefaultSettings : PersonalLoaderSettings
    {
        public override bool HandleAssetbundleRes(string abPath, IObserver<object> observer)
        {
            if (abPath.EndsWith("png"))  //添加对第三方材质库的兼容，目前只支持单张贴图
            {
                var texture2D = new Texture2D(256, 256, TextureFormat.ARGB32, false);
                // LoadImage replaces the provisional 256x256 size with the image's own dimensions.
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
            // Names ending in @model are excluded, and the first remaining object in load order is
            // chosen.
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
                    // Both registrations key the data by the part name after RemoveCloneString, on
                    // the shoe that ShoeMaster.Init set.
                    ShoeMaster.singleton.GetCurrentShoe().AddNewMeshBindData(CommonUtility.CommonUtility.RemoveCloneString(go.name),blendShape);
                }
                if (textA.name.Contains("VirtualBoneSystemData")) ShoeMaster.singleton.GetCurrentShoe().AddNewVirtualBoneData(CommonUtility.CommonUtility.RemoveCloneString(go.name), textA.text);
            }
            // OnCompleted is sent whether or not an object was emitted above.
            observer.OnCompleted();
            return true;
        }
    }
}
