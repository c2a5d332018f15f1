/*
 * Loads a beard attachment for a character in two asynchronous stages and reports one
 * LoadBeardResult. LoadInfo first runs LoadBeardInst, which loads the beard mesh slot unless the
 * owner's slot cache already holds it. It then reads the instance and config back from that cache.
 * Next it runs LoadBeardTex, which gathers texture ids from the instance's materials and loads
 * only those missing from the texture cache. Finally it picks the cached textures into a
 * name-keyed dictionary. Loaded data travels through the owner's CacheData rather than through
 * callbacks, so each stage reads what the previous one stored.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace HDAvatarEditer
{
    public class LoaderBeardProxy : LoaderProxyBase<ModifierDataBeard,LoadBeardResult>, ILoaderProxy
    {
        /// <summary>
        /// Owner, input data and the finish callback are handed to the base class; LoadInfo reaches
        /// them as Owner, InputData and Finish.
        /// </summary>
        public LoaderBeardProxy(CharacterBase InOwner,ModifierDataBeard inputData, System.Action OnLoadFinish)
            :base(InOwner,inputData, OnLoadFinish)
        {
           
        }
        public LoaderBeardProxy()
        {
            
        }

        public void LoadInfo()
        {
            var finalResult = new LoadBeardResult();
            finalResult.RelativeResIdList = new List<ResId>();

            // The promise resolves with the error text from LoadBeardInst; a null or empty string
            // means the slot loaded or was already cached.
            var pbeard = new Promise<object>((hp, d) =>
            {
                LoadBeardInst((err) =>
                {
                    hp.Resolve(err);
                });
            });

            pbeard.Start();

            // Promise.all passes the resolved values as an object array, and element 0 is the
            // beard stage's error string.
            Promise.all((dp, ad) =>
            {
                var err = ad as object[];
                if (string.IsNullOrEmpty(err[0] as string))
                {
                    // The loaded slot is found by matching its LocalResName to the input Path.
                    // When it is absent, Finish runs with no result.
                    var slotres = Owner.CacheData.SlotReses.FindData((h)=> h.Value.Resid.LocalResName == InputData.Path);
                    if(!slotres.HasValue || !slotres.HasValue)
                    {
                        Finish();
                        return;
                    }

                    finalResult.PlguinInst = slotres.Value.slotobj;

                    finalResult.plguinconfig = slotres.Value.SlotConfig;
                    // An empty PluginType falls back to the category recorded for Path in the
                    // resource manager for the owner's style; a default ResInfo is ignored. A
                    // non-empty PluginType is used as given.
                    if (string.IsNullOrEmpty(InputData.PluginType))
                    {
                        var resinfo = HDAvartarModule.HDModuleHandle.ResMgr.GetResInfoByResName(InputData.Path, Owner.CharacterStyle);
                        if (resinfo.HasValue && !resinfo.Value.Equals(default(ResInfo)))
                            finalResult.plguinconfig.pluginInfo.Type = resinfo.Value.Category;
                    }
                    else
                        finalResult.plguinconfig.pluginInfo.Type = InputData.PluginType;


                    // The slot id leads RelativeResIdList; ids of textures found later are
                    // appended after it.
                    finalResult.RelativeResIdList.Add(slotres.Value.Resid);
                    LoadBeardTex(finalResult.PlguinInst, () =>
                    {
                        if (string.IsNullOrEmpty(err[0] as string))
                        {
                            // The expected beard texture names are rebuilt and looked up in the
                            // texture cache. Names that did not load or have no texture are
                            // skipped, so the dictionary and id list hold only textures actually
                            // present.
                            var texinstNames = InputData.GetBeardTexes(Owner.CharacterStyle, Owner.CharacterSerializedata);

                            var dic = new  Dictionary<string,Texture2D>();

                            foreach (ResId texi in texinstNames)
                            {
                                var texinstitem = Owner.CacheData.TexReses.FindData(t=> t.Value.Resid.Equal(texi));

                                if (!(texinstitem.HasValue && texinstitem.HasValue) || texinstitem.Value.texinst == null)
                                {
  
                                    continue;
                                }

                                dic.Add(texinstitem.Value.Resid.LocalResName, texinstitem.Value.texinst);

                                finalResult.RelativeResIdList.Add(texinstitem.Value.Resid);
                            }

                            finalResult.plguinTexes = dic;
                        }
                        // Finish receives the result even when some or all textures are missing.
                        Finish(finalResult);
                    });
                }
                else
                {
                    Finish();
                    return;
                }
            }, pbeard);
        }
        public void LoadBeardInst(System.Action<string> Finished)
        {
            // CollectResources returns the mesh id along with texture ids; the mesh id is picked
            // out again by Path.
            var reses = InputData.CollectResources(Owner.CharacterStyle, Owner.CharacterSerializedata);
            var beardres = reses.Find(i => i.LocalResName == InputData.Path);
            //deal slot res
            if (Owner.CacheData == null || Owner.CacheData.SlotReses == null || !Owner.CacheData.SlotReses.IsExist(beardres))
            {
                // A slot loader runs only when the cache is missing or lacks this id, and the
                // worker's error text is passed to Finished. When the slot is already cached,
                // Finished is called at once with null, before this method returns.
                var loaderinfo = new LoaderWorkerInfo(beardres ,"");
                var loader = new SlotLoaderWorker(loaderinfo, Owner, (err)=>
                {
                   Finished.Invoke(err);
                });

               loader.LoadResinfo();
            }
            else
                Finished.Invoke(null);
        }

        public void LoadBeardTex(GameObject beardIns, System.Action TexFinished)
        {
            List<ResId> reses = new List<ResId>();
            {
                // Only the first SkinnedMeshRenderer under the instance is read, and its shared
                // materials are inspected rather than per-instance copies.
                var render = beardIns.GetComponentInChildren<SkinnedMeshRenderer>();

                var mats = render.sharedMaterials;

                foreach (var mat in mats)
                {
                    if (mat == null)
                        continue;
                
                    var shader = mat.shader;
                    if (shader == null)
                        continue;
                    var shadername = shader.name;
                    // Materials with no saved material-to-texture mapping fall back to the named
                    // beard texture set, added to the ids gathered from earlier materials.
                    if ((Owner.CharacterSerializedata.SlotsMatRelatives == null ||
                        Owner.CharacterSerializedata.SlotsMatRelatives.Count == 0) && shadername != CharacterBase.HairPluginShaderName)
                    {
                        reses.AddRange(InputData.GetBeardTexes(Owner.CharacterStyle, Owner.CharacterSerializedata));
                    }
                    else if (shadername == CharacterBase.HairPluginShaderName)
                    {
                        // Hair-plugin-shader materials always use the beard texture set. When
                        // several materials take this path or the fallback above, the same ids are
                        // added again.
                        reses.AddRange(InputData.GetBeardTexes(Owner.CharacterStyle, Owner.CharacterSerializedata));
                        continue;
                    }
                    else
                    {
                        // A saved relation matches when its Matname without folder or extension
                        // equals the material name. For example, "mats/beard_a.mat" matches
                        // material "beard_a"; with no match, this material requests nothing.
                        var matIndex = Owner.CharacterSerializedata.SlotsMatRelatives.FindIndex(m =>
                                                                                             m.HasValue &&
                                                                                             System.IO.Path.GetFileNameWithoutExtension(m.Value.Matname) == mat.name);

                        if (matIndex == -1)
                        {
                            continue;
                        }

                        var mattexs = Owner.CharacterSerializedata.SlotsMatRelatives[matIndex];

                        foreach (var item in mattexs.Value.PropertiesToTex)
                        {
                            var property = item.Key;
                            var texname = item.Value;
                            var matPorpertyTex = mat.GetTexture(property);

                            // Only properties the material leaves empty are requested; textures it
                            // already has are not reloaded.
                            if (matPorpertyTex != null)
                            {
                                continue;
                            }

                            reses.Add(new ResId("", texname, "assetbundle"));
                        }
                    }

                    
                }
            }

            var loaderinfos = new List<LoaderWorkerInfo>();
          // Without a texture cache every id is queued; otherwise ids already cached are dropped.
          if (Owner.CacheData == null || Owner.CacheData.TexReses == null || Owner.CacheData.TexReses.Datas == null)
            {
                foreach (var p in reses)
                {
                    var loaderinfo = new LoaderWorkerInfo(p, "");
                    loaderinfos.Add(loaderinfo);
                }
            }
            else
            {
                foreach (var p in reses)
                {
                    if (!Owner.CacheData.TexReses.IsExist(p))
                    {
                        var loaderinfo = new LoaderWorkerInfo(p, "");
                        loaderinfos.Add(loaderinfo);
                    }
                }
            }
            //多个异步体
            var proms = new List<IPromise>();
            foreach (var loaderinfo in loaderinfos)
            {
                // Each worker gets its own started promise that resolves with its error text.
                var oneLoaders = new Promise<object>((tp, d) =>
                {

                    var loader = new TexLoaderWorker(loaderinfo, Owner, (err) =>
                    {
                        tp.Resolve(err);
                    });
                    loader.LoadResinfo();
                });//异步体
                oneLoaders.Start();
                proms.Add(oneLoaders);
            }

            // TexFinished runs once every worker has reported, whatever their errors. Textures
            // that failed stay out of the cache and are skipped by LoadInfo.
            Promise.all(proms.ToArray(), (ap, ad) =>
            {
                TexFinished.Invoke();
            });
        }
    }

}
