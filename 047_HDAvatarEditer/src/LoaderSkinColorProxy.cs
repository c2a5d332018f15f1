/*
 * Loads the skin-colour template textures for a character and passes them, as a
 * SkinColorLoadResult, to the base class's Finish. DownLoadInfo asks the resource manager for the
 * collected resource ids, loads the asset bundle of the first downloaded entry, wraps each
 * Texture2D as a SkinTemplateInfo tagged Head or Body by its name, and chains a promise that
 * builds the result. LoadInfo instead goes through LoadSkinColorInfo, which either answers at once
 * from the owner's cache or starts a SkinColorLoaderWorker. On success it reads the template list
 * back from that cache. Both paths copy isDarken, modCol and modDegree from the input data into
 * the result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using LitJson;
using static HDAvatarEditer.HDAvartarModule;
namespace HDAvatarEditer
{
    public class LoaderSkinColorProxy : LoaderProxyBase<ModifierDataSkinColor,SkinColorLoadResult>,ILoaderProxy
    {
        public LoaderSkinColorProxy(CharacterBase InOwner, ModifierDataSkinColor inputData, Action OnLoadFinish)
                : base(InOwner, inputData, OnLoadFinish)
        {
        }
        public LoaderSkinColorProxy()
        {
        }
        public void DownLoadInfo()
        {
            List<ResId> resIds = InputData.CollectResources(Owner.CharacterStyle, Owner.CharacterSerializedata);
            HDModuleHandle.ResMgr.LoadResByGuidList(resIds, Owner.CharacterStyle, Owner.CharacterLodLevel, (RequestCharacterInfo result) =>
            {
                Promise<List<SkinTemplateInfo>> ptomise = new Promise<List<SkinTemplateInfo>>((promise, data) =>
                {
                    // Only the first entry of downLoadList is used, so the list must hold at least
                    // one entry; its ResourceId is paired with the guid passed to Start, which
                    // arrives here as data.
                    ResId _ResId = new ResId(result.downLoadList[0].ResourceId, (string)data, "assetbundle");
                    ResourceFactory.LoadAsset(_ResId, (guid, style, lod, objs) =>
                    {
                        List<SkinTemplateInfo> templist = new List<SkinTemplateInfo>();
                        if (objs != null)
                        {
                            foreach (var obj in objs)
                            {
                                // Null objects and objects that are not a Texture2D are skipped,
                                // so the list holds only textures.
                                if (obj == null)
                                {
                                    continue;
                                }
                                var request = obj as Texture2D;
                                if (request == null)
                                {
                                    continue;
                                }
                                SkinTemplateInfo templateInfo = new SkinTemplateInfo();

                                var tex = request as Texture2D;
                                if(tex!= null)
                                {
                                    // Head is tested first, so a name containing both words, such
                                    // as "HeadBody", is tagged Head; a name with neither leaves
                                    // BodypartCate at its default.
                                    if(tex.name.Contains("Head") || tex.name.Contains("head"))
                                    templateInfo.BodypartCate = "Head";
                                    else if(tex.name.Contains("Body")||tex.name.Contains("body"))
                                    templateInfo.BodypartCate = "Body";
                                }
                                templateInfo.SkinTemplate = tex;
                                templist.Add(templateInfo);
                            }
                        }

                        // The promise resolves even when objs is null, and then carries an empty
                        // list.
                        promise.Resolve(templist);
                    }, false, Owner.CharacterStyle, Owner.CharacterLodLevel);
                });
                // modTexGuid becomes the data argument of the first callback and so the local name
                // of the loaded ResId.
                ptomise.Start(InputData.modTexGuid);

                ptomise.then<SkinColorLoadResult>((promise, data) =>
                {
                    if (data != null)
                    {
                        SkinColorLoadResult SkinTemplatelist = new SkinColorLoadResult();

                        SkinTemplatelist.isDarken = InputData.isDarken;
                        SkinTemplatelist.modCol = InputData.modCol;
                        SkinTemplatelist.modDegree = InputData.modDegree;
                        SkinTemplatelist.SkinTemplatelist = data as List<SkinTemplateInfo>;
                        // Finish is called before Resolve, so the owner gets the result before any
                        // later continuation runs.
                        Finish(SkinTemplatelist);
                        promise.Resolve(SkinTemplatelist);
                    }
                    else
                    {
                        // A null template list still ends the load, with a default result.
                        Finish(default(SkinColorLoadResult));
                        promise.Resolve(default(SkinColorLoadResult));
                    }

                });

            });
        }

        public void LoadInfo()
        {
            SkinColorLoadResult loadresult = new SkinColorLoadResult();
            loadresult.isDarken = InputData.isDarken;
            loadresult.modCol = InputData.modCol;
            loadresult.modDegree = InputData.modDegree;
            // The id list is created up front so the error path below also hands Finish a
            // non-null, empty list.
            loadresult.RelativeResIdList = new List<ResId>();
            LoadSkinColorInfo(err => {
                // On an error string, Finish still receives the colour settings, but with no
                // template list and no related ids.
                if (!string.IsNullOrEmpty(err))
                {
                    Finish(loadresult);
                }
                else
                {
                    loadresult.SkinTemplatelist = GetSkinTempInfoForCache();
                    // modTexGuid is recorded as the related resource, with an empty first ResId
                    // argument.
                    loadresult.RelativeResIdList.Add(new ResId("", InputData.modTexGuid, "assetbundle"));
                    Finish(loadresult);
                }
            });
        }
        public void LoadSkinColorInfo(Action<string> Finished)
        {
            // This is a cache hit only when PartModelReses exists and has data, and some
            // SkinColorInfos entry's Resid equals modTexGuid; Finished(null) then runs
            // synchronously and no worker starts.
            if (Owner.CacheData.PartModelReses != null && Owner.CacheData.PartModelReses.Datas.Length > 0
                && Owner.CacheData.SkinColorInfos.IsExist(p => p!=null && p.Value.Resid.Equal(InputData.modTexGuid)))
            {
                Finished(null);
                return;
            }
                
           

            List<ResId> list = InputData.CollectResources(Owner.CharacterStyle, Owner.CharacterSerializedata);
            // The id is matched by LocalResName; if none matches, Find yields the default ResId,
            // and that is what the worker receives.
            ResId resid = list.Find(i => i.LocalResName == InputData.modTexGuid);
            LoaderWorkerInfo skinWorkerIn = new LoaderWorkerInfo(resid, "");
            // The worker receives the caller's Finished callback, so LoadInfo's continuation runs
            // when the worker completes.
            SkinColorLoaderWorker worker = new SkinColorLoaderWorker(skinWorkerIn,Owner,Finished);
            worker.LoadResinfo();

        }

        private List<SkinTemplateInfo> GetSkinTempInfoForCache()
        {
            // Reads the template list of the cache entry whose Resid equals modTexGuid, the same
            // test LoadSkinColorInfo uses for a cache hit.
            return Owner.CacheData.SkinColorInfos.FindData(data => data!=null && data.Value.Resid.Equal(InputData.modTexGuid)).Value.SkinTemplatelist ;
        }
    }
}
