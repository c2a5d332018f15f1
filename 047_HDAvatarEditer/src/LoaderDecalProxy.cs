/*
 * Loads a decal for a character in three chained asynchronous steps and hands the result to the
 * base class through Finish. LoadInfo first makes sure the decal's description xml is in the
 * owner's cache, downloading it if needed. It then reads the texture names from that description,
 * downloads whichever are missing from the cache, and finally takes the textures out of the cache
 * into a LoadedDecalData. The owner's CacheData is the shared state: later steps look their
 * results up there instead of taking them from download callbacks. Errors travel down the promise
 * chain as strings or arrays of strings, not as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;
using MultiLoader;
using CommonUtility;
using System.Runtime.Serialization.Formatters.Binary;

namespace HDAvatarEditer
{
    public class LoaderDecalProxy : LoaderProxyBase<ModifierDataDecal, LoadedDecalData>, ILoaderProxy
    {
        public LoaderDecalProxy(CharacterBase InOwner, ModifierDataDecal inputData, Action OnLoadFinish) : base(InOwner, inputData, OnLoadFinish)
        {
        }

        public LoaderDecalProxy()
        {
        }

        /// <summary>
        /// Takes, from the resources the input data collects for the owner's style and serialized
        /// data, the one whose local name equals DecalTexGuid, and has a DecalXmlLoaderWorker fetch
        /// it. Finished gets the worker's error string, which the caller treats as success when
        /// null or empty.
        /// </summary>
        public void DownLoadXmlFiles(Action<string> Finished)
        {
            var LoadInfo = new LoaderWorkerInfo(InputData.CollectResources(Owner.CharacterStyle, Owner.CharacterSerializedata)
                .Find(xml => xml.LocalResName == InputData.DecalTexGuid), string.Empty);
            var LoadManager = new DecalXmlLoaderWorker(LoadInfo, Owner, (string err) =>
            {
                Finished(err);
            });
            LoadManager.LoadResinfo();
        }

        /// <summary>
        /// Downloads the xml unless two things hold: the owner's part-model cache is non-empty, and
        /// it already holds a decal xml entry named DecalTexGuid. When both hold, it reports
        /// success at once with null and does no download.
        /// </summary>
        void LoadDecalXmlInfo(Action<string> Finished)
        {
            if (!(Owner.CacheData.PartModelReses != null &&
                Owner.CacheData.PartModelReses.Datas.Length > 0) ||
                !Owner.CacheData.DecalXmlReses.IsExist(res => res.HasValue && res.Value.Resid.LocalResName == InputData.DecalTexGuid))
            {
                DownLoadXmlFiles(Finished);
                return;
            }
            Finished(null);
        }

        /// <summary>
        /// Only textures that CheckTexToLoad finds missing from the cache are downloaded. With none
        /// missing, Finished gets null, which the last step of LoadInfo reads as no error.
        /// </summary>
        void LoadTexInfo(LoadedDecalData DecalData, Action<object> Finished)
        {
            List<string> TexNames = CheckTexToLoad(DecalData);
            if (TexNames != null && TexNames.Count > 0)
            {
                DownLoadDecalTex(TexNames, Finished);
                return;
            }

            Finished(null);
        }

        /// <summary>
        /// Copies the placement, colour and alpha values from the input data before any loading, so
        /// the last step only has to fill in the xml description, the textures and the resource
        /// ids.
        /// </summary>
        public void LoadInfo()
        {
            var DecalData = new LoadedDecalData();
            DecalData.RelativeResIdList = new List<ResId>();
            DecalData.AttachBodypart = InputData.bodypart;
            DecalData.MoveDeltaPos = InputData.MoveDeltaPos;
            DecalData.DecalScale = InputData.DecalScaleP;
            DecalData.RotateElurAngle = InputData.RotateElurAngle;
            DecalData.DecalColor = InputData.DecalColor;
            DecalData.AlphaValue = InputData.AlphaValue;
            DecalData.HightLightColorAtten = InputData.HightLightColorAtten;

            // Step one. On success the description is read from the cache and the decal xml's
            // ResId goes first in RelativeResIdList. The error string, null or not, is passed on
            // as the promise value.
            var loadxmlP = new Promise<string>((xmlp, d)=>
            {
                LoadDecalXmlInfo((string err)=>
                {
                    if(string.IsNullOrEmpty(err))
                    {
                        DecalData.xmlInfo = GetXmlInfoFromCacheData();
                        DecalData.RelativeResIdList.Add(new ResId("", InputData.DecalTexGuid, RESTYPE.assetbundle.ToString()));
                    }
                    xmlp.Resolve(err);
                });
            });

            // Step two. An xml error is wrapped in a one-element array, so the last step sees it
            // in the shape it expects from the texture downloads and counts it as a total failure.
            // The texture step is then skipped.
            var DownloadTexP = loadxmlP.then<object>((DownTexpromise, d)=>
            {
                var finderr = d as string;
                if (!string.IsNullOrEmpty(finderr))
                {
                    DownTexpromise.Resolve(new object[] { finderr });
                    return;
                }
                LoadTexInfo(DecalData, (object err)=>
                {
                    DownTexpromise.Resolve(err);
                });
            });

            // Step three. The code treats d as null when nothing had to be downloaded, and
            // otherwise as an array of per-download errors or nulls. Example: with results [null,
            // "e1", "e2"] both errors are logged and loading goes on with whatever textures are
            // cached. Only when every entry is an error does it stop.
            var finalP = DownloadTexP.then<object>((finalp, d)=>
            {
                var DownTexfinderr = false;
                if (d != null)
                { var valerr = (object[])d; if (valerr != null)
                    {
                        var Textfinderrors = valerr.ToList().Where(err => err != null).ToList();
                        // Treated as a total failure when every entry is an error and there is at
                        // least one entry. A single description error is a one-element array, so
                        // it also reaches this branch.
                        if (Textfinderrors != null && 
                            Textfinderrors.Count == valerr.Length && 
                            Textfinderrors.Count > 0) DownTexfinderr = true;
                        Textfinderrors.ForEach(err => Debug.LogFormat("下载贴图  {0} ".ToGreen(), err));
                    } }
               
                if(DownTexfinderr)
                {
                    Debug.LogWarningFormat("贴花全部资源下载失败");
                    // On total failure Finish is called without a decal result, and the promise is
                    // still resolved so the chain completes.
                    Finish();
                    finalp.Resolve(null);
                    return;
                }

                // Each of the three texture slots (decal, normal, spec) is looked up in the cache
                // by its name plus ".assetbundle"; for example, decalName "star" becomes
                // "star.assetbundle". A missing texture only logs a warning and leaves its slot
                // unset. ResIds are added once per local name, so two slots sharing one texture
                // add a single id.
                var ReletiveResIds = new List<ResId>();
                if(!string.IsNullOrEmpty(DecalData.xmlInfo.decalName))
                {
                    var DecaltexNameWithExtension = string.Format("{0}.{1}", DecalData.xmlInfo.decalName, RESTYPE.assetbundle.ToString());
                    var decaltex = Owner.CacheData.TexReses.FindData(tex => tex.HasValue && tex.Value.Resid.LocalResName == DecaltexNameWithExtension);
                    if (decaltex.HasValue && decaltex.Value.texinst != null)
                    { if (!ReletiveResIds.Exists(t=>t.LocalResName==decaltex.Value.Resid.LocalResName)) ReletiveResIds.Add(decaltex.Value.Resid); DecalData.DecalMeshTex = decaltex.Value.texinst; }
                    else Debug.LogWarningFormat(" CacheData.TexReses 中不存在该贴花贴图资源 {0} ".ToRed(), DecaltexNameWithExtension);
                }

                if (!string.IsNullOrEmpty(DecalData.xmlInfo.normalName))
                {
                    var NormaltexNameWithExtension = string.Format("{0}.{1}", DecalData.xmlInfo.normalName, RESTYPE.assetbundle.ToString());
                    var decaltex = Owner.CacheData.TexReses.FindData(tex => tex.HasValue && tex.Value.Resid.LocalResName == NormaltexNameWithExtension);
                    if (decaltex.HasValue && decaltex.Value.texinst != null)
                    {
                        if (!ReletiveResIds.Exists(t => t.LocalResName == decaltex.Value.Resid.LocalResName)) ReletiveResIds.Add(decaltex.Value.Resid);
                        DecalData.DecalNormalTex = decaltex.Value.texinst;
                    }
                    else Debug.LogWarningFormat(" CacheData.TexReses 中不存在该贴花贴图资源 {0} ".ToRed(), NormaltexNameWithExtension);
                }

                if (!string.IsNullOrEmpty(DecalData.xmlInfo.specName))
                {
                    var SpectexNameWithExtension = string.Format("{0}.{1}", DecalData.xmlInfo.specName, RESTYPE.assetbundle.ToString());
                    var decaltex = Owner.CacheData.TexReses.FindData(tex => tex.HasValue && tex.Value.Resid.LocalResName == SpectexNameWithExtension);
                    if (decaltex.HasValue && decaltex.Value.texinst != null)
                    {
                        if (!ReletiveResIds.Exists(t => t.LocalResName == decaltex.Value.Resid.LocalResName)) ReletiveResIds.Add(decaltex.Value.Resid);
                        DecalData.DecalSpecTex = decaltex.Value.texinst;
                    }
                    else Debug.LogWarningFormat(" CacheData.TexReses 中不存在该贴花贴图资源 {0} ".ToRed(), SpectexNameWithExtension);
                }

                // Finishing with no textures at all is allowed; it is only logged.
                if(DecalData.IsAllDecalTexNull()) Debug.LogWarningFormat("全部贴花贴图资源不存在 ".ToRed());

                // These come after the xml ResId that step one put first.
                DecalData.RelativeResIdList.AddRange(ReletiveResIds);

                Finish(DecalData);
                finalp.Resolve(null);
            });

            // Nothing runs until the first promise is started. The two then steps were attached
            // above, so they run in order after it.
            loadxmlP.Start(null);
        }

        /// <summary>
        /// Takes the cached description whose id matches DecalTexGuid. It is only called after step
        /// one reports success, when that entry is expected to be in the cache.
        /// </summary>
        DecalInfo GetXmlInfoFromCacheData()
        {
            return Owner.CacheData.DecalXmlReses.FindData(xmli => xmli.HasValue && xmli.Value.Resid.Equal(InputData.DecalTexGuid)).Value.info;
        }

        /// <summary>
        /// Builds the ".assetbundle" names of the non-empty texture slots that have no entry in the
        /// owner's texture cache, compared ordinally. Returns an empty list, never null, when
        /// everything is cached or all names are empty.
        /// </summary>
        List<string> CheckTexToLoad(LoadedDecalData DecalData)
        {
            List<string> temp = new List<string>();
            if (!string.IsNullOrEmpty(DecalData.xmlInfo.decalName))
            {
                string DecaltexNameWithExtension = string.Format("{0}.{1}", DecalData.xmlInfo.decalName, RESTYPE.assetbundle.ToString());
                if (!Owner.CacheData.TexReses.IsExist(tex => tex.HasValue && 
                tex.Value.Resid.LocalResName.Equals(DecaltexNameWithExtension, StringComparison.Ordinal)))
                {
                    temp.Add(DecaltexNameWithExtension);
                }
            }

            if (!string.IsNullOrEmpty(DecalData.xmlInfo.normalName))
            {
                string NormaltexNameWithExtension = string.Format("{0}.{1}", DecalData.xmlInfo.normalName, RESTYPE.assetbundle.ToString());
                if (!Owner.CacheData.TexReses.IsExist(tex => tex.HasValue && 
                tex.Value.Resid.LocalResName.Equals( NormaltexNameWithExtension, StringComparison.Ordinal)))
                {
                    temp.Add(NormaltexNameWithExtension);
                }
            }

            if (!string.IsNullOrEmpty(DecalData.xmlInfo.specName))
            {
                string SpectexNameWithExtension = string.Format("{0}.{1}", DecalData.xmlInfo.specName, RESTYPE.assetbundle.ToString());
                if (!Owner.CacheData.TexReses.IsExist(tex => tex.HasValue && 
                tex.Value.Resid.LocalResName.Equals(SpectexNameWithExtension, StringComparison.Ordinal)))
                {
                    temp.Add(SpectexNameWithExtension);
                }
            }

            return temp;
        }

        /// <summary>
        /// Turns each name into a ResId, using the one recorded in the character's serialized data
        /// or else making one with an empty first field. Every non-empty id gets its own promise
        /// with a TexLoaderWorker, started right away. texesFinished receives the combined results
        /// once all of those promises have resolved.
        /// </summary>
        void DownLoadDecalTex(List<string> TexNames, Action<object> texesFinished)
        {
            var canloadlist = new List<ResId>();
            foreach (string item in TexNames)
            {
                var res = Owner.CharacterSerializedata.QueryRoleId(lid => lid.LocalResName == item);
                if (res.HasValue) canloadlist.Add(res.Value);
                else canloadlist.Add(new ResId(string.Empty, item, RESTYPE.assetbundle.ToString()));
            }

            if (canloadlist.Count > 0)
            {
                List<IPromise> DownloadProimiseList = new List<IPromise>();
                foreach(var texid in canloadlist)
                {
                    // Ids reported empty get no download and no entry in the combined result.
                    if (texid.isEmpty()) continue;
                    var DownloadXmlPromise = new Promise<object>((texp, texd)=> { 
                    var LoadInfo = new LoaderWorkerInfo(texid, InputData.Name);
                    var LoadManager = new TexLoaderWorker(LoadInfo, Owner, (string err) =>
                    {
                        texp.Resolve(err);
                    });
                    LoadManager.LoadResinfo();
                    });
                    DownloadXmlPromise.Start(null);
                    DownloadProimiseList.Add(DownloadXmlPromise);
                }
                Promise.all(DownloadProimiseList.ToArray(), (allp, data)=>
                {
                    texesFinished?.Invoke(data);
                });
            }
        }
    }
}
