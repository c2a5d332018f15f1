/*
 * Loads a plugin object and its textures for the owner character, and fills a LoadPluginResult.
 * LoadInfo wraps LoadPluginObj in a promise. LoadPluginObj loads the object through a
 * SlotLoaderWorker unless the owner's slot cache already holds it. Its callback then reads the
 * entry back from that cache, sets the plugin type and calls Finish. LoadPluginTex is a separate
 * step: it takes an instantiated plugin and gathers the texture ids its materials need. It drops
 * those already in the texture cache, loads the rest side by side and calls its callback when all
 * have reported back.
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
    public class LoaderPluginProxy: LoaderProxyBase<ModifierDataPlugin, LoadPluginResult>, ILoaderProxy
    {
        public LoaderPluginProxy(CharacterBase InOwner, ModifierDataPlugin inputData, Action OnLoadFinish) : base(InOwner, inputData, OnLoadFinish)
        {
        }
        public LoaderPluginProxy()
        {
        }

        public void LoadInfo()
        {
            LoadPluginResult finalresult = new LoadPluginResult();
            finalresult.RelativeResIdList = new List<ResId>();
            Promise<object> p = new Promise<object>((hp, d) =>
            {
                // The error from LoadPluginObj is not checked; the slot cache is read either way,
                // so it must exist by now.
                LoadPluginObj((err) =>
                {
                    //缓存数据
                    SlotResultInfo? tempResult = Owner.CacheData.SlotReses.FindData(h => h.Value.Resid.LocalResName.Equals(InputData.Path, StringComparison.Ordinal));
                    if (!tempResult.HasValue || !tempResult.HasValue)
                    {
                        // No cached entry still finishes with the result, which then holds only
                        // its empty RelativeResIdList.
                        Finish(finalresult);
                    }
                    else
                    {
                        finalresult.PlguinInst = tempResult.Value.slotobj;
                        // plguinconfig is a PLUGIN_CONFIG class instance, so setting
                        // pluginInfo.Type below changes the same object the cache entry refers to.
                        finalresult.plguinconfig = tempResult.Value.SlotConfig;
                        // An input PluginType wins; otherwise the resource manager's category is
                        // used, and a lookup that finds nothing or a default ResInfo leaves the
                        // type unchanged.
                        if (string.IsNullOrEmpty(InputData.PluginType))
                        {
                            ResInfo? resinfo = HDAvartarModule.HDModuleHandle.ResMgr.GetResInfoByResName(InputData.Path, Owner.CharacterStyle);
                            if (resinfo.HasValue && !resinfo.Value.Equals(default(ResInfo)))
                            {
                                finalresult.plguinconfig.pluginInfo.Type = resinfo.Value.Category;
                            }
                        }
                        else
                        {
                            finalresult.plguinconfig.pluginInfo.Type = InputData.PluginType;
                        }
                        finalresult.RelativeResIdList.Add(tempResult.Value.Resid);

                        Finish(finalresult);
                        hp.Resolve(err);
                    }
                });
            });
            p.Start(null);
        }
        public void LoadPluginObj(Action<string> Finished)
        {
            List<ResId> RelativeResIdList = InputData.CollectResources(Owner.CharacterStyle, Owner.CharacterSerializedata);
            // List.Find gives default(ResId) when no collected id has a LocalResName equal to
            // Path, and that default is what gets checked and loaded.
            ResId PlguinObj = RelativeResIdList.Find(i => i.LocalResName == InputData.Path);
            //缓存中存在，直接返回成功
            if (!(Owner.CacheData != null && Owner.CacheData.SlotReses != null) || !Owner.CacheData.SlotReses.IsExist(PlguinObj))
            {
                // Reached when there is no slot cache or the id is missing from it; a cache hit
                // skips straight to Finished(null).
                LoaderWorkerInfo loaderInfo = new LoaderWorkerInfo(PlguinObj, "");
                SlotLoaderWorker slotWorker = new SlotLoaderWorker(loaderInfo, Owner, (err) =>
                 {
                     Finished(err);
                 });
                slotWorker.LoadResinfo();
            }
            else
            {
                Finished(null);
            }
        }

        public void LoadPluginTex(GameObject pluginmIns, Action TexFinished)
        {
            //贴图
           List<ResId> TextureIdlist = new List<ResId>();
            // Only the first SkinnedMeshRenderer on the object or its children is used; without
            // one, renderer is null and reading sharedMaterials throws.
            SkinnedMeshRenderer renderer = pluginmIns.GetComponentInChildren<SkinnedMeshRenderer>();
            Material[] mats = renderer.sharedMaterials;
            foreach (var mat in mats)
            {
                if (mat == null)
                    continue;
                Shader matShader = mat.shader;
                if (matShader == null)
                    continue;
                string shaderName = matShader.name;
                //首次
                if ((Owner.CharacterSerializedata.SlotsMatRelatives == null || Owner.CharacterSerializedata.SlotsMatRelatives.Count == 0) && shaderName != CharacterBase.HairPluginShaderName)
                {
                    // This replaces TextureIdlist with the generated list instead of adding to it,
                    // so ids from earlier materials are dropped, and later saved-relation ids are
                    // added to the returned list.
                    TextureIdlist = InputData.GetPluginTexes(Owner.CharacterStyle, Owner.CharacterSerializedata);
                }
                //存档上的shader
                else if (shaderName == CharacterBase.HairPluginShaderName)
                {
                    TextureIdlist = InputData.GetPluginTexes(Owner.CharacterStyle, Owner.CharacterSerializedata);
                }
                //存档上的sahder
                else
                {

                    // Matches by file name without extension: a saved Matname "cap_a.mat" matches
                    // a material named "cap_a"; no match adds nothing for this material.
                    int index = Owner.CharacterSerializedata.SlotsMatRelatives.FindIndex(m => m.HasValue && Path.GetFileNameWithoutExtension(m.Value.Matname) == mat.name);
                    if (index == -1)
                        continue;
                    MatRelativeTex? matInfo = Owner.CharacterSerializedata.SlotsMatRelatives[index];
                    foreach (var kv in matInfo.Value.PropertiesToTex)
                    {
                        // Properties that already have a texture bound are skipped, so only empty
                        // slots are loaded.
                        Texture existingTex = mat.GetTexture(kv.Key);
                        if (existingTex != null)
                            continue;
                        TextureIdlist.Add(new ResId("", kv.Value, "assetbundle"));
                    }
                }
            }
            //加载贴图
            //缓存添加Tex
            List<LoaderWorkerInfo> texTasklist = new List<LoaderWorkerInfo>();
            // With a usable texture cache, ids already in it are dropped; otherwise every id is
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
                // One promise per texture, started at once, so loads run side by side; the foreach
                // variable i is fresh per iteration, so each lambda keeps its own.
                tp = new Promise<object>((th, d) =>
                {
                    TexLoaderWorker texWorker = new TexLoaderWorker(i, Owner, (err) =>
                    {
                        // Resolves with the error text, so a failed load still counts toward
                        // completion.
                        th.Resolve(err);
                    });
                    texWorker.LoadResinfo();
                });
                tp.Start(null);
                PromiseTaskList.Add(tp);
            }
            // TexFinished runs once every texture promise has resolved.
            Promise.all<object>(PromiseTaskList.ToArray(), (ap, ad) =>
            {
                TexFinished();
            });
        }




    }
}
