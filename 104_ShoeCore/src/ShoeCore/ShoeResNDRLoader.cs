/*
 * Loads a shoe's asset bundle by id through LoadABFromNDR and keeps it in the inherited CacheAB.
 * LoadAssetbundle fetches the bundle only when nothing is cached yet. LoadShoeProduct chains onto
 * that, loads all GameObjects asynchronously and emits the first non-null one on the main thread.
 * GetPreloadNDRResID reads the cached bundle's "ShoeData" JSON text asset and gathers the resource
 * paths whose flag is 1 or 2. It needs the bundle to have been loaded by one of the other two
 * methods first, or it returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using CommonUtility;
using ResourceManagement;


namespace ShoeCore
{
    using static ShoeCore.ShoeSerializer;
    using DecoratorCore;
    using LitJson;

    public class ShoeResNDRLoader : ShoeResLoader
    {
        public ShoeResNDRLoader(string id) : base(id) { }

        public override IObservable<GameObject> LoadShoeProduct()
        {
            return Observable.CreateSafe<GameObject>(observer =>
            {

                LoadAssetbundle()
                    .Subscribe(_=>{
                        var abReqIns = CacheAB.LoadAllAssetsAsync<GameObject>().AsAsyncOperationObservable();

                        abReqIns.Select(x => x.allAssets.Cast<GameObject>().Where(g => g != null).ToList())
                        .ObserveOnMainThread()
                        .Subscribe(goCol =>
                        {
                            // If the bundle has no GameObjects, this returns and the observer gets
                            // neither a value nor completion.
                            if (CommonUtility.CommonUtility.IsNullOrEmpty(goCol)) return;

                            // Only the first GameObject, in the order the bundle returns them, is
                            // emitted.
                            observer.OnNext(goCol[0]);
                            observer.OnCompleted();
                        });
                    });


                return observer as IDisposable ?? Disposable.Empty;
            });
        }

        protected override IObservable<Unit> LoadAssetbundle()
        {
            return Observable.CreateSafe<Unit>( observer =>
            {
                // A cached bundle signals right away on subscription without loading again.
                if (CacheAB != null)
                {
                    observer.OnNext(Unit.Default);
                    observer.OnCompleted();
                }
                else
                {
                    LoadABFromNDR gen = new LoadABFromNDR(id);
                    gen.Subscribe((ab) =>
                    {
                        // The bundle is cached before signalling, so subscribers can rely on
                        // CacheAB being set and later calls take the cached branch.
                        CacheAB = ab;
                        observer.OnNext(Unit.Default);
                        observer.OnCompleted();
                    });
                }



                return observer as IDisposable ?? Disposable.Empty;
            });
        }

        /// <summary>
        /// Returns null when no bundle is cached, when there is no ShoeData asset, or when it lists
        /// no parts. It returns an empty array when parts exist but no flag is 1 or 2.
        /// </summary>
        public string[] GetPreloadNDRResID()
        {
            List<string> l_sRet = new List<string>();
            ShoeSerializer.ShoeData l_shoeData = null;
            if (CacheAB == null)
            {
                Debug.Log("Load The Shoe AB Res first".ToRed());
                return null;
            }
            TextAsset[] l_textAssets = CacheAB.LoadAllAssets<TextAsset>();
            for (int tI = 0; tI < l_textAssets.Length; tI++)
            {
                // The name match ignores case. If several assets match, the last one parsed wins
                // because the loop does not stop early.
                if (l_textAssets[tI].name.Equals("ShoeData", StringComparison.OrdinalIgnoreCase))
                {
                    l_shoeData = JsonMapper.ToObject<ShoeSerializer.ShoeData>(l_textAssets[tI].text);
                }
            }
            if (l_shoeData == null)
            {
                Debug.LogFormat("id:{0} the assets not Contain the shoeData ", id);
                return null;
            }
            var l_shoeParts = l_shoeData.listShoePart;
            if (CommonUtility.CommonUtility.IsNullOrEmpty(l_shoeParts))
                return null;

            // The order is, for each part: materials, each followed by its textures, then decals,
            // then decorators. For example, a material with flag 1 and textures flagged 0 and 2
            // adds the material path, then the second texture's path. Paths are not deduplicated.
            foreach (ShoePartData l_shoePart in l_shoeParts)
            {
                var l_Materials = l_shoePart.listMaterial;

                if (!CommonUtility.CommonUtility.IsNullOrEmpty(l_Materials))
                {
                    foreach (MaterialData l_material in l_Materials)
                    {
                        if (l_material.flag == 1 || l_material.flag == 2)
                            l_sRet.Add(l_material.path);
                        foreach (TextureData l_tex in l_material.texs)
                            if (l_tex.flag == 1 || l_tex.flag == 2)
                                l_sRet.Add(l_tex.path);
                    }
                }
                var l_listDecal = l_shoePart.listDecal;
                if(!CommonUtility.CommonUtility.IsNullOrEmpty(l_listDecal))
                {
                    foreach (DecalData l_decal in l_listDecal)
                        if (l_decal.flag == 1|| l_decal.flag == 2)
                            l_sRet.Add(l_decal.path);

                }
                var l_listDecorator = l_shoePart.listDecorator;
                if (!CommonUtility.CommonUtility.IsNullOrEmpty(l_listDecorator))
                {
                    foreach (DecoratorData l_decorator in l_listDecorator)
                        if (l_decorator.flag == 1|| l_decorator.flag == 2)
                            l_sRet.Add(l_decorator.path);
                }
            }
            return l_sRet.ToArray();
        }
    }
}
