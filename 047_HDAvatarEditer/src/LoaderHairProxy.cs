/*
 * Loads a hair object and the textures its materials need for the owner character, and fills a
 * LoadHairResult. LoadInfo drives the object step. LoadHairObj loads the hair resource through a
 * SlotLoaderWorker unless the owner's slot cache already holds it. Its callback then reads the
 * entry back from that cache to fill the result and call Finish. LoadHairTex is a separate step:
 * it takes an instantiated hair object, works out which texture ids are still missing, loads them
 * side by side and calls its callback once all have reported back. The owner's CacheData is the
 * state both steps check before loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;
using System.IO;
using CommonUtility;

namespace HDAvatarEditer
{
    public class LoaderHairProxy: LoaderProxyBase<ModifierDataHair, LoadHairResult>, ILoaderProxy
    {
        public LoaderHairProxy(CharacterBase InOwner, ModifierDataHair inputData, Action OnLoadFinish) : base(InOwner, inputData, OnLoadFinish)
        {
        }
        public LoaderHairProxy()
        {
        }
        public void LoadHairObj(Action<string> Finished)
        {
            List<ResId> RelativeResIdList = InputData.CollectResources(Owner.CharacterStyle, Owner.CharacterSerializedata);
            // List.Find returns default(ResId) when no collected id has a LocalResName equal to
            // Path, and that default is what gets checked against the cache and loaded.
            ResId HairObj = RelativeResIdList.Find(i => i.LocalResName == InputData.Path);
            //缓存存在，直接返回成功
            if (!(Owner.CacheData != null && Owner.CacheData.SlotReses != null) || !Owner.CacheData.SlotReses.IsExist(HairObj))
            {
                LoaderWorkerInfo loaderInfo = new LoaderWorkerInfo(HairObj, "");
                SlotLoaderWorker slotWorker = new SlotLoaderWorker(loaderInfo, Owner, (err) =>
                 {
                     Finished(err);
                 });
                slotWorker.LoadResinfo();
            }
            else
            {
                // A cache hit reports a null error, which LoadInfo treats as success.
                Finished(null);
            }
        }

        public void LoadHairTex(GameObject hairIns, Action TexFinished)
        {
            //贴图
            List<ResId> TextureIdlist = new List<ResId>();
            // Only the first SkinnedMeshRenderer on hairIns or its children is used; if there is
            // none, renderer is null and reading sharedMaterials throws.
            SkinnedMeshRenderer renderer = hairIns.GetComponentInChildren<SkinnedMeshRenderer>();
            Material[] mats = renderer.sharedMaterials;
            foreach (var mat in mats)
            {
                if (mat == null)
                    continue;
                Shader matShader = mat.shader;
                if (matShader == null)
                    continue;
                // The shader name picks the branch: with no saved material relations, or with the
                // hair plugin shader, ids come from GetHairTexGuids; otherwise the material's
                // saved relation supplies them.
                string shaderName = matShader.name;
                //首次
                if ((Owner.CharacterSerializedata.SlotsMatRelatives == null||Owner.CharacterSerializedata.SlotsMatRelatives.Count == 0)&&  shaderName != CharacterBase.HairPluginShaderName)
                {
                    // Each matching material adds its ids to the list, keeping those gathered
                    // from earlier materials.
                    TextureIdlist.AddRange(InputData.GetHairTexGuids(Owner.CharacterStyle, Owner.CharacterSerializedata));
                }
                //存档上的shader球体
                else if (shaderName == CharacterBase.HairPluginShaderName)
                {
                    TextureIdlist.AddRange(InputData.GetHairTexGuids(Owner.CharacterStyle, Owner.CharacterSerializedata));
                }
                //存档上的sahder 非球体
                else
                {
                      
                    // Matches a saved relation to this material by file name without extension, so
                    // a saved Matname "hair_a.mat" matches a material named "hair_a"; a material
                    // with no relation adds nothing.
                    int index = Owner.CharacterSerializedata.SlotsMatRelatives.FindIndex(m=>m.HasValue && Path.GetFileNameWithoutExtension(m.Value.Matname) == mat.name);
                    if (index == -1)
                        continue;
                    MatRelativeTex? matInfo = Owner.CharacterSerializedata.SlotsMatRelatives[index];
                    foreach (var kv in matInfo.Value.PropertiesToTex)
                    {
                        // Only properties with no texture bound yet are queued; a property that
                        // already holds a texture is skipped.
                        Texture existingTex = mat.GetTexture(kv.Key);
                        if (existingTex != null)
                            continue;
                        TextureIdlist.Add(new ResId("", kv.Value, "assetbundle"));
                    }
                }
            }
            //缓存添加Tex
            List<LoaderWorkerInfo> texTasklist = new List<LoaderWorkerInfo>();
            // With a usable texture cache, ids already in it are dropped; without one, every id is
            // queued.
            if (Owner.CacheData != null && Owner.CacheData.TexReses != null && Owner.CacheData.TexReses.Datas != null)
            {
                foreach (var ti in TextureIdlist)
                {
                    if (!Owner.CacheData.TexReses.IsExist(ti))
                    {
                        LoaderWorkerInfo loaderInfo = new LoaderWorkerInfo(ti, "");
                        texTasklist.Add(loaderInfo);
                    }
                }
            }
            else
            {
                foreach (var ti in TextureIdlist)
                {
                    LoaderWorkerInfo loaderInfo = new LoaderWorkerInfo(ti, "");
                    texTasklist.Add(loaderInfo);
                }
            }
            List<IPromise> PromiseTaskList = new List<IPromise>();
            Promise<object> tp;
            foreach (var i in texTasklist)
            {
                // Each task gets its own promise, started at once, so all texture loads run side
                // by side; each lambda captures its own i because the foreach variable is fresh
                // per iteration.
                tp = new Promise<object>((th, d) =>
                {
                    TexLoaderWorker texWorker = new TexLoaderWorker(i, Owner, (err) =>
                    {
                        // The worker's error text is passed to Resolve, so a failed load still
                        // resolves its promise instead of rejecting it.
                        th.Resolve(err);
                    });
                    texWorker.LoadResinfo();
                });
                tp.Start(null);
                PromiseTaskList.Add(tp);
            }
            Promise.all<object>(PromiseTaskList.ToArray(), (ap, ad) =>
            {
                TexFinished();
            });
        }

        public void LoadInfo()
        {
            LoadHairResult finalResult = new LoadHairResult();
            finalResult.RelativeResIdList = new List<ResId>();
            LoadHairObj((err) =>
             {
                 if (string.IsNullOrEmpty(err))
                 {
                     // Reads the loaded entry back from the slot cache by an ordinal match of
                     // LocalResName against Path, so the slot cache must exist by this point.
                     SlotResultInfo? tempResult = Owner.CacheData.SlotReses.FindData(h=> h.Value.Resid.LocalResName.Equals(InputData.Path,StringComparison.Ordinal));
                     if (!tempResult.HasValue || !tempResult.HasValue)
                     {
                         // No cached entry: finishes with no result, as a load error does below.
                         Finish();
                     }
                     else
                     {
                         finalResult.HairInst = tempResult.Value.slotobj;
                         finalResult.hairconfig = tempResult.Value.SlotConfig;
                         // An explicit PluginType on the input wins; otherwise the type comes from
                         // the resource manager's category for this path and style.
                         if (string.IsNullOrEmpty(InputData.PluginType))
                         {
                             ResInfo? resinfo = HDAvartarModule.HDModuleHandle.ResMgr.GetResInfoByResName(InputData.Path, Owner.CharacterStyle);
                             // A lookup that found nothing gives no value or a default
                             // ResInfo.
                             if(resinfo.HasValue && !resinfo.Value.Equals(default(ResInfo)))
                             {
                                 finalResult.hairconfig.pluginInfo.Type = resinfo.Value.Category;
                             }
                         }
                         else
                         {
                             finalResult.hairconfig.pluginInfo.Type = InputData.PluginType;
                         }

                         // Only the hair object's own id is recorded here; texture ids are not
                         // added.
                         finalResult.RelativeResIdList.Add(tempResult.Value.Resid);
                         Finish(finalResult);
                     }
                 }
                 else
                 {
                     Finish();
                 }
             });

        }

        
    }
}
