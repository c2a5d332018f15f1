/*
 * Loads one body part of an avatar character and hands the base proxy a LoadBodyPartResult. The
 * result covers the part's model bundle, an optional bone-weight file for a related part, its skin
 * materials and textures, its cloth textures and colour masks, and its colour ranges. LoadInfo
 * drives the flow: LoadBodypartInfo fills Owner.CacheData with the model and bone-weight data,
 * LoadInfo reads them back from that cache, then runs LoadSkinMatAndTex and LoadCloth as two
 * parallel promises and calls Finish once both resolve. Each loading step starts one loader worker
 * per resource that the owner's cache does not yet hold, but gathers every ResId so the result
 * records all resources the part depends on. Texture names come from the style and shader
 * configuration and the character's serialized data, partly through GetClothTexByMaterial. The two
 * GetDeltaBoneinfoByModel overloads compute per-bone position and rotation differences between two
 * skeletons.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using CommonUtility;
using Debug = UnityEngine.Debug;
using UniRx;

namespace HDAvatarEditer
{
    /// <summary>
    /// The generic arguments fix the input as ModifierDataBodyPart and the output as
    /// LoadBodyPartResult; OutputData is assigned only in the Finish override at the end, so the
    /// early exits in LoadInfo finish without any output set.
    /// </summary>
    public class LoaderBodyPartProxy : LoaderProxyBase<ModifierDataBodyPart, LoadBodyPartResult>, ILoaderProxy
    {
        #region cons
        /// <summary>
        /// Passes owner, input data and completion callback straight to the base proxy; this class
        /// keeps no state of its own.
        /// </summary>
        public LoaderBodyPartProxy(CharacterBase InOwner, ModifierDataBodyPart inputData, Action OnLoadFinish)
            : base(InOwner, inputData, OnLoadFinish)
        {

        }

        /// <summary>
        /// LoadInfo reads Owner and InputData, so both need values before a load starts when this
        /// constructor is used.
        /// </summary>
        public LoaderBodyPartProxy() { }
        #endregion

        /// <summary>
        /// 先加载body line的资源info 包括身体结构的model 和形状信息
        /// </summary>
        /// <param name="Finished"></param>
        public void LoadBodypartInfo(Action<string> Finished)
        {
            // Each sub-task emits one error string (null on success or on a cache hit) and then
            // completes; the list is joined with WhenAll below.
            var SubTasks = new List<IObservable<string>>();
            // A missing style config stops the load at once: the callback gets the error text and
            // no sub-task is created.
            var stylecfg = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleStyleConfig(Owner.CharacterStyle);
            if (stylecfg == null)
            {
                var err = "styleconfig is null, check RoleStyleConfig xmlFile";
                Finished(err);
                return;
            }
            // Descriptor for this body-part category; when it is null only the model sub-task is
            // queued.
            var desc = stylecfg.QueryPartDescriptor(InputData.BodypartCate);
            //to load body part's gameobject
            var HandleBPGameobject = UniRx.Observable.CreateSafe<string>(bobserver =>
            {
                // The model is loaded only when PartModelReses has no entry whose Resid equals
                // BodyAssetPath; a null or empty cache also counts as a miss.
                if (Owner.CacheData.PartModelReses == null || Owner.CacheData.PartModelReses.Datas.Length == 0 || !Owner.CacheData.PartModelReses.IsExist(p => p != null && p.Value.Resid.Equal(InputData.BodyAssetPath)))
                {
                    // The model is requested as an asset bundle, and the part category goes into
                    // the worker info.
                    var bpResId = new ResId("", InputData.BodyAssetPath, RESTYPE.assetbundle.ToString());
                    var loaderWorkerInfo = new LoaderWorkerInfo(bpResId, InputData.BodypartCate);
                    // The worker's completion callback forwards its error string and completes the
                    // sequence, which is what WhenAll waits for.
                    var mWorker = new BodyPartLoaderWorker(loaderWorkerInfo, Owner, err =>
                    {
                        bobserver.OnNext(err);
                        bobserver.OnCompleted();
                    });
                    mWorker.LoadResinfo();
                }
                else
                {
                    // Cache hit: emit null at once so WhenAll counts this sub-task as done without
                    // any load.
                    bobserver.OnNext(null);
                    bobserver.OnCompleted();
                }
                // Uses the observer as the subscription handle when it implements IDisposable,
                // otherwise Disposable.Empty.
                return bobserver as IDisposable ?? Disposable.Empty;
            });
            SubTasks.Add(HandleBPGameobject);
            //to load body part's relative boneweights data    
            if (desc != null && desc.Value.RPartInfos != null && desc.Value.RPartInfos.Length != 0 && !desc.Value.RPartInfos[0].RealtivePartInfoFilePath.IsNullOrEmpty()) SubTasks.Add(LoadRelativeBWInfo(desc.Value.RPartInfos[0].RealtivePartInfoFilePath));
            // The per-task error strings are dropped: once every sub-task completes the callback
            // gets null, and LoadInfo detects a failed model load only by not finding the model in
            // the cache.
            Observable.WhenAll(SubTasks).Subscribe(_ =>
            {
                Finished(null);
            });
        }
 

        /// <summary>
        /// 加载对应的跟随的权重数据文件
        /// </summary>
        /// <param name="RelativePartInfoFilePath"></param>
        private IObservable<string> LoadRelativeBWInfo(string RelativePartInfoFilePath)
        {
            // Same pattern as the model sub-task, but for the text file holding the related part's
            // bone weights, cached in BpartReletiveBWinfos and keyed by the file path.
            return UniRx.Observable.CreateSafe<string>(ob =>
            {
                if (Owner.CacheData.BpartReletiveBWinfos == null || Owner.CacheData.BpartReletiveBWinfos.Datas.Length == 0 || !Owner.CacheData.BpartReletiveBWinfos.IsExist(p => p != null && p.Value.Resid.Equal(RelativePartInfoFilePath)))
                {
                    // Requested as a txt resource, unlike the model's asset bundle.
                    var bwresid = new ResId("", RelativePartInfoFilePath, RESTYPE.txt.ToString());
                    var loaderWorkerInfo = new LoaderWorkerInfo(bwresid, InputData.BodypartCate);
                    var mWorker = new LoaderBpartRealtiveBWinfo(loaderWorkerInfo, Owner, err =>
                    {
                        ob.OnNext(err);
                        ob.OnCompleted();
                    });
                    mWorker.LoadResinfo();
                }
                else
                {
                    // Cache hit: report success without starting a worker.
                    ob.OnNext(null);
                    ob.OnCompleted();
                }
                return ob as IDisposable ?? Disposable.Empty;
            });
        }

        /// <summary>
        /// Entry point: fills the owner's cache through LoadBodypartInfo, builds the result from
        /// cached data, runs the skin and cloth loaders side by side, and then calls Finish with
        /// the result.
        /// </summary>
        public void LoadInfo()
        {
            LoadBodyPartResult finalResult = new LoadBodyPartResult();
            // partguid holds the body asset path; LoadCloth derives texture names from it and the
            // colour lookup below matches earlier part data against it.
            finalResult.partguid = InputData.BodyAssetPath;
            LoadBodypartInfo(err =>
            {
                // A style-config failure ends the load through the parameterless Finish, leaving
                // OutputData unset.
                if (!string.IsNullOrEmpty(err))
                {
                    Finish();
                    return;
                }
                // The model is read back from the cache rather than taken from the worker, which
                // covers both a fresh load and an earlier cached one; a missing entry here is how
                // a failed model load shows up.
                var bodypartresult = Owner.CacheData.PartModelReses.FindData(p => p != null && p.Value.Resid.Equal(InputData.BodyAssetPath));
                if (bodypartresult == null || !bodypartresult.HasValue)
                {
                    Finish();
                    return;
                }
                // PartName comes from InputData.Name; LoadSkinMatAndTex and LoadCloth use it to
                // look up descriptors, skin materials and colour info.
                finalResult.part = new RolePartObj();
                finalResult.part.DmapFiles = bodypartresult.Value.DmapInfos;
                finalResult.part.model = bodypartresult.Value.PartModel;
                finalResult.part.layer = InputData.RoleLayer;
                finalResult.part.PartName = InputData.Name;
                // The sex or role type is derived from the model object's name, not from the input
                // data.
                finalResult.part.pType = RolePartInfo.GetRolePartSex(bodypartresult.Value.PartModel.name);
                finalResult.part.SubPartName = InputData.SubPartCate;
                //这是最后的结果，身体部位的资源impl应该记录下这个结果的相关资源
                finalResult.RelativeResIdList = new List<ResId>();
                // The model's ResId goes into the list first; the skin and cloth callbacks append
                // their ids after it.
                finalResult.RelativeResIdList.Add(bodypartresult.Value.Resid);
                //处理身体部位的相依信息
                var styleconf = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleStyleConfig(Owner.CharacterStyle);
                var desc = styleconf.QueryPartDescriptor(InputData.BodypartCate);
                // RPartInfos is checked for null and for being empty before [0] is read.
                // A bone-weight copy is attached only when that file's data is in the
                // cache.
                if (desc!=null && desc.HasValue && desc.Value.RPartInfos != null && desc.Value.RPartInfos.Length != 0)
                {
                    // Only the first related-part entry is used, matching the single bone-weight
                    // file LoadBodypartInfo loaded.
                    var rpinfo=desc.Value.RPartInfos[0];
                    // The id is built the same way as in LoadRelativeBWInfo (empty first argument,
                    // file path, txt type) so the cached entry can be looked up.
                    var bwresid = new ResId("", rpinfo.RealtivePartInfoFilePath, RESTYPE.txt.ToString());
                    var bpartinfo = Owner.CacheData.BpartReletiveBWinfos.GetData(bwresid);
                    if (bpartinfo!=null && bpartinfo.HasValue && bpartinfo.Value.BoneWeights !=null)
                    {
                        ReletiveModifierInfo reletiveinfo = new ReletiveModifierInfo();
                        reletiveinfo.ReletivePartName = rpinfo.RealtivePartName;
                        // The weights are copied into a new list, so the result does not share the
                        // cached array.
                        reletiveinfo.BWeights = new List<BoneWeight>(bpartinfo.Value.BoneWeights);
                        finalResult.ReletiveInfo = reletiveinfo;
                        finalResult.RelativeResIdList.AddIfNotExsit(bwresid);
                    } 
                }  
                // Skin and cloth loading start together, and both callbacks append to the same
                // RelativeResIdList, so the order of ids after the model entry depends on which
                // finishes first. Their error strings are ignored, so Finish still runs when
                // textures fail to load.
                var task1 = new Promise<object>((p, d) =>
                {
                    LoadSkinMatAndTex(Owner.CharacterStyle, finalResult, (texerr, reslist) =>
                    {
                        if (reslist != null && reslist.Count > 0) finalResult.RelativeResIdList.AddRange(reslist);
                        p.Resolve(null);
                    });
                });
                task1.Start();
                var task2 = new Promise<object>((p, d) =>
                {
                    LoadCloth(Owner.CharacterStyle, finalResult, (texerr, reslist) =>
                    {
                        if (reslist != null && reslist.Count > 0) finalResult.RelativeResIdList.AddRange(reslist);
                        // Snapshot of the owner's current body-part data. Any earlier entry for
                        // the same asset path (compared ignoring case) that has non-empty
                        // colorInfos is reused, and when several match the last one wins.
                        var old = Enumerable.ToList(Owner.Data.BodyPartDatas.Datas);
                        var colorlist = new List<ColorRangeInfo>();
                        foreach (var o in old)
                        {
                            if (o == null || !o.HasValue) continue;
                            if (o.Value.partguid.Equals(InputData.BodyAssetPath, StringComparison.OrdinalIgnoreCase))
                            {
                                if (o.Value.colorInfos != null && o.Value.colorInfos.Count > 0)
                                {
                                    finalResult.colorInfos = o.Value.colorInfos;
                                }
                            }
                        }
                        // No reusable colours were found, so the owner computes them and the
                        // serialized role part of this type is synced afterwards.
                        if (finalResult.colorInfos == null || finalResult.colorInfos.Count == 0)
                        {
                            // The initial list is replaced through the out parameter; a null
                            // output leaves colorInfos unset.
                            var cinfolist = new List<ColorRangeInfo>();
                            Owner.LoadClothColorInfo(finalResult, out cinfolist);
                            if (cinfolist != null)
                            {
                                finalResult.colorInfos = cinfolist;
                            }
                            //更新角色Data中 存储数据
                            var index = Owner.CharacterSerializedata.RoleParts.FindIndex(r => r.type.Equals(InputData.GetPartName(), StringComparison.OrdinalIgnoreCase));
                            if (index != -1)
                            {
                                // The element is copied out, synced and written back, so the
                                // change is kept even if RoleParts holds value types.
                                var roleinfo = Owner.CharacterSerializedata.RoleParts[index];
                                roleinfo.SyncColorData();
                                Owner.CharacterSerializedata.RoleParts[index] = roleinfo;
                            }
                            p.Resolve(null);
                        }
                        else p.Resolve(null);
                    });
                });
                task2.Start();

                // Runs only after both promises resolve; Finish then names the result and
                // publishes it.
                Promise.all((p, d) =>
                {
                    Finish(finalResult);
                }, task1, task2);

            });
        }


        /// <summary>
        /// 加载身体部位的布料
        /// </summary>
        /// <param name="style"></param>
        /// <param name="part"></param>
        private void LoadCloth(string style, LoadBodyPartResult part, Action<string ,List<ResId>> Finished)
        {
            // Builds a de-duplicated list of cloth textures and colour masks for the non-skin
            // materials on part.part.model, loads those not yet in TexReses, and reports every id
            // plus any concatenated worker errors. LoadInfo sets part.part.model before calling
            // this.
            List<ResToLoaderInfo> RestoLoadList = new List<ResToLoaderInfo>();
            var texlist = new List<ResId>();
            // Only the first SkinnedMeshRenderer found under the model is examined.
            var skinRender = part.part.model.GetComponentInChildren<SkinnedMeshRenderer>();
            if (skinRender == null)
            {
                Finished("the body skin is null!",null); 
                return;
            }
            var sharedmats = skinRender.sharedMaterials;
            if (sharedmats == null)
            {
                    Finished("the body skin material is null!",null); 
                    return;
            }
            var PartDesc = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleStyleConfig(style);
            // The material index i is passed on because generated cloth texture names include the
            // slot index.
            for (int i = 0; i < sharedmats.Length; i++)
            {
                var mat = sharedmats[i];
                if (mat == null) continue;
                // Skin materials are handled by LoadSkinMatAndTex and are skipped here.
                if (Owner.IsSkinMat(PartDesc, mat.name, part.part.PartName)) continue;
                // The asset-bundle suffix is removed to get the model name, e.g.
                // "body_01.assetbundle" becomes "body_01".
                Dictionary<string, string> texDic = GetClothTexByMaterial(style, part.partguid.Replace(".assetbundle", ""), mat,i);
                if (texDic == null || texDic.Count == 0) continue;
                foreach (var item in texDic)
                {
                    if (string.IsNullOrEmpty(item.Value)) continue;
                    // Together these two checks keep each texture once: texlist holds every id
                    // added so far and RestoLoadList holds the queued loads.
                    if (texlist.Exists(id => id.Equal(item.Value))) continue;//这里可能有重复添加
                    if (RestoLoadList.Exists(l => l.resid.Equal(item.Value))) continue;//地这个循环里面可能出现重复
                    ResId resourceid;
                    // Prefers the ResId recorded in the character's serialized resource list over
                    // a plain asset-bundle id built from the name.
                    var resInfoList=Owner.CharacterSerializedata.GetResInfoList();
                    if(resInfoList!=null && resInfoList.Count > 0)
                    {
                        ResToLoaderInfo? resInfo=resInfoList.Find(g => g.resid.Equal(item.Value));
                        if (resInfo != null && resInfo.HasValue && !resInfo.Value.resid.isEmpty()) resourceid = resInfo.Value.resid;
                        else resourceid = new ResId("", item.Value, RESTYPE.assetbundle.ToString());
                    }
                    else resourceid = new ResId("", item.Value, RESTYPE.assetbundle.ToString());
                    texlist.Add(resourceid);
                    var restoload = new ResToLoaderInfo();
                    // LoaderName stores the worker type's full name;
                    // ModifierFactory.CreateLoaderWorker turns it into a worker instance later.
                    restoload.LoaderName = typeof(TexLoaderWorker).FullName;
                    restoload.resid = resourceid;
                    RestoLoadList.Add(restoload);
                }
            }
            // Colour masks come from the serialized per-material colour info for this style and
            // part; each one becomes a TexMaskLoaderWorker load.
            var MatColorInfos = Owner.CharacterSerializedata.GetRoleMatColorInfos(style, part.part.PartName);
            if (MatColorInfos != null)
            {
                foreach (var item in MatColorInfos)
                {
                    // Entries that point past the last material slot, or at an empty slot, are
                    // logged and skipped.
                    if (item.MatIndex >= sharedmats.Length || sharedmats[item.MatIndex] == null)
                    {
                        Debug.LogFormat("Function{{ LoadCloth }}: cannot find matname： {0} in body :{1}",item.MatIndex,part.partguid);
                        continue;
                    }
                    string colorMaskName = "";
                    // When no mask name is configured, the name is generated from the model name
                    // and the material index.
                    if (string.IsNullOrEmpty(item.ColorMaskName))
                    {
                        colorMaskName = CharacterInfo.GetColorMaskTextureName(part.partguid.Replace(".assetbundle", "")
                            , item.MatIndex);
                    }
                    else
                    {
                        colorMaskName = item.ColorMaskName;
                    }
                    ResId resourceid = new ResId("", colorMaskName, RESTYPE.assetbundle.ToString());
                    texlist.Add(resourceid);
                    var restoload = new ResToLoaderInfo();
                    restoload.LoaderName = typeof(TexMaskLoaderWorker).FullName;
                    restoload.resid = resourceid;
                    RestoLoadList.Add(restoload);
                }
            }
           
            var WorkerList = new List<IPromise> ();
            // Nothing queued: returns early with a message in the error slot and an id list that
            // is also empty, since both lists grow together; LoadInfo ignores the message.
            if (RestoLoadList == null || RestoLoadList.Count == 0)
            {
                Finished("there is not any tex to load!!!",texlist);
                return;
            }
            foreach (var res in RestoLoadList)
            {
                // Textures already in TexReses are not reloaded but stay in texlist, so the caller
                // still records them.
                if (Owner.CacheData.TexReses.IsExist(res.resid)) continue;
                // Each worker resolves its promise with whatever error value it reports.
                var task = new Promise<object>((resp, d) =>
                { 
                    LoaderWorkerInfo loaderWorkerInfo = new LoaderWorkerInfo(res.resid, "");
                    var loaderWorker = ModifierFactory.CreateLoaderWorker(res.LoaderName, Owner, loaderWorkerInfo, err =>
                    {
                        resp.Resolve(err);
                    });
                    loaderWorker.LoadResinfo();
                }); 
                task.Start();
                WorkerList.Add(task);
            }
            // The combined result is expected to be an object array of per-worker values; anything
            // else is treated as no error.
            Promise.all(WorkerList.ToArray(), (allp, alldata) =>
            {
                if (alldata == null || !(alldata is object[]))
                {
                    Finished(null, texlist); 
                    return;
                } 
                var ds = alldata as object[];
                string err=null;
                // Non-null string results are concatenated into one error string; err stays null
                // when every result is null.
                foreach (var item in ds)
                {
                    if (item == null) continue; 
                    string s = item as string;
                    err += s; 
                }
                Finished(err, texlist); 
            });
        }
        /// <summary>
        /// 这个函数是去找对应的底层资源的 如果有layer配置信息就去找 如果没有就通过材质名称去找
        /// 这个函数的处理就是添加相关的资源到资源加载列表里面
        /// </summary>
        /// <param name="style"></param>
        /// <param name="part"></param>
        /// <param name="Finished"></param>
        public void LoadSkinMatAndTex(string style, LoadBodyPartResult part, Action<string,List<ResId>> Finished)
        {
            // Collects material and texture ids for each skin material on the model, then loads
            // the ones the cache lacks. Per material the source is chosen in this order: its
            // SkinMatRelatives entry; else, for the default in-cloth material, every skin material
            // in the style config; else the config entry matching the material name.
            List<ResId> AllResInfos;
            List<ResId> matlist = new List<ResId>();
            List<ResId> texlist = new List<ResId>(); 
            if (part.part.model == null)
            {
                var err = "Data.BodyPartDatas is null or Data.BodyPartDatas.Datas is null!";
                Finished(err,null);
                return;
            }
            var partResult = part;
            var p = partResult.part;
            if (p.model == null)
            {
                var err = "skinmodel is null PartName : " + p.PartName;
                Finished(err, null); 
                return;
            }
            var PartDesc = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleStyleConfig(style);
            if (PartDesc == null)
            {
                Debug.LogFormat("[LoadSkinMatAndTex] StyleConfig is null ! :{0}",style);
                return;
            }
            // The descriptor is looked up by PartName (InputData.Name), whereas LoadBodypartInfo
            // used BodypartCate.
            var partDesc = PartDesc.QueryPartDescriptor(p.PartName);
            if (partDesc == null || !partDesc.HasValue)
            {
                var err = "cannot find PartDescriptor in styleconfig ,partname: " + p.PartName;
                Finished(err,null);
                return;
            }
            // The skin material info is chosen by the owner's role physique, compared ignoring
            // case; a missing or empty Skinmats array ends this step with an error.
            var matinfo = partDesc.Value.QuerySkinMatInfo(m => m.RoleType.Equals(Owner.GetRolePhysique(), StringComparison.OrdinalIgnoreCase));
            if (matinfo == null || !matinfo.HasValue || matinfo.Value.Skinmats == null || matinfo.Value.Skinmats.Length==0)
            {
                var err = "cannot find skinmatinfo or  matinfo.Value.Skinmats is empty in styleconfig! partname: " + p.PartName;
                Finished(err ,null);
                return;
            }
            var skinmatinfolist = new List<SkinMatInfo>(matinfo.Value.Skinmats);
            var skinRender = p.model.GetComponentInChildren<SkinnedMeshRenderer>();
            if (skinRender == null || skinRender.sharedMaterials == null || skinRender.sharedMaterials.Length==0)
            {
                var err = "SkinnedMeshRenderer is null or skinRenderer.sharedMaterials is empty,partname: "+p.PartName;
                Finished(err,null);
                return;
            }
            var mats = skinRender.sharedMaterials;
            // Serialized resource list, used below to reuse recorded ResIds for materials and
            // textures that have a relative-config entry.
            var resInfoList=Owner.CharacterSerializedata.GetResInfoList();
            foreach (var mat in mats)
            {
                if (mat == null || string.IsNullOrEmpty(mat.name))
                {
                    Debug.Log("there has empty mat in model :"+p.model.name);
                    continue;
                }
                // Non-skin materials belong to LoadCloth.
                if (!Owner.IsSkinMat(PartDesc, mat.name, p.PartName)) continue;
                SkinMatInfo? skinmatinfo = skinmatinfolist.Find(mi => mi.SkinMat.Equals(mat.name, StringComparison.OrdinalIgnoreCase));
                // A SkinMatRelatives entry matches when its Matname, stripped of folder and
                // extension, equals the material name ignoring case; a null SkinMatRelatives list
                // means no match.
                var matinfoInRelative = Owner.CharacterSerializedata.SkinMatRelatives!=null? Owner.CharacterSerializedata.SkinMatRelatives.Find(m => Path.GetFileNameWithoutExtension(m.Value.Matname).Equals(mat.name, StringComparison.OrdinalIgnoreCase)):default(MatRelativeTex?);
                if (matinfoInRelative == null || !matinfoInRelative.HasValue || string.IsNullOrEmpty(matinfoInRelative.Value.Matname))
                {
                    //加载固定衣服
                    if (mat.name.Equals(RetargetAvatar.RoleDefaltMatInClothName,StringComparison.OrdinalIgnoreCase))
                    {
                        // The default in-cloth material stands for the whole skin set: every
                        // configured skin material and its textures are queued, each using its own
                        // ShaderName and TexCombineName.
                        foreach (var skinMatEntry in skinmatinfolist)
                        {
                            if (string.IsNullOrEmpty(skinMatEntry.SkinMat)) continue;
                            // Entries without a shader name are logged and skipped, and their
                            // material is not queued either.
                            if (string.IsNullOrEmpty(skinMatEntry.ShaderName))
                            {
                                UnityEngine.Debug.LogWarningFormat("风格配置表中皮肤材质ShaderName为空，请检查！！！ {0} ",p.PartName);
                                continue;
                            }
                            // The material bundle name is the config's material name plus the
                            // .assetbundle suffix, added once.
                            var matid = skinMatEntry.SkinMat + ".assetbundle";
                            if(!matlist.Exists(m=>m.Equal(matid))) {
                                ResId resourceid = new ResId("", matid, RESTYPE.assetbundle.ToString());
                                matlist.Add(resourceid); 
                            }
                            var ShaderName = skinMatEntry.ShaderName;
                            // The shader's property names for this style drive the texture names;
                            // each non-empty name is queued once.
                            var ShaderPropertyList = HDAvartarModule.HDModuleHandle.ResMgr.GetShaderProptery(style, ShaderName);
                            foreach (var propertyName in ShaderPropertyList)
                            {
                                string texresname = CharacterInfo.GetSkinTexResNameByShaderProperty(Owner.GetRolePhysique(), skinMatEntry.TexCombineName, propertyName);
                                if (string.IsNullOrEmpty(texresname)) continue;
                                if (!texlist.Exists(i => i.Equal(texresname)))
                                {
                                    ResId resourceid = new ResId("", texresname, RESTYPE.assetbundle.ToString());
                                    texlist.Add(resourceid);
                                }
                            }
                        }
                    }
                    else if(skinmatinfo!=null && skinmatinfo.HasValue)
                    { 
                        // Other skin materials that have a config entry: the material's own name
                        // gives the bundle, its live shader gives the property list, and the
                        // entry's TexCombineName feeds the texture names. Materials with neither a
                        // relative nor a config entry add nothing.
                        var matid = mat.name + ".assetbundle";
                        if (!matlist.Exists(m => m.Equal(matid)))
                        {
                            ResId resourceid = new ResId("", matid, RESTYPE.assetbundle.ToString());
                            matlist.Add(resourceid);
                        }
                        // Without a shader the material is still queued, but no textures are.
                        if (mat.shader != null)
                        {
                            string ShaderResName = mat.shader.name;
                            var ShaderPropertyList = HDAvartarModule.HDModuleHandle.ResMgr.GetShaderProptery(style, ShaderResName);
                            foreach (var propertyName in ShaderPropertyList)
                            {
                                string texresname = CharacterInfo.GetSkinTexResNameByShaderProperty(Owner.GetRolePhysique(), skinmatinfo.Value.TexCombineName, propertyName);
                                if (string.IsNullOrEmpty(texresname)) continue;
                                if (!texlist.Exists(i => i.Equal(texresname)))
                                {
                                    ResId resourceid = new ResId("", texresname, RESTYPE.assetbundle.ToString());
                                    texlist.Add(resourceid);
                                }
                            }
                        }
                    }
                }
                //如果有配置相关的信息 进行相关资源的加载
                else
                {
                    // Relative-config branch: the recorded ResId for Matname is reused when the
                    // serialized list has it; otherwise a bundle id is built from the file name,
                    // e.g. "skin/arm_mat.mat" gives "arm_mat.assetbundle".
                    var index = resInfoList.FindIndex(mid => mid.resid.Equal(matinfoInRelative.Value.Matname));
                    if (index == -1)
                    {
                        var name = Path.GetFileNameWithoutExtension(matinfoInRelative.Value.Matname);
                        matlist.Add(new ResId("", name + ".assetbundle", RESTYPE.assetbundle.ToString()));
                    }
                    else matlist.Add(resInfoList[index].resid); 
                    // Without a property-to-texture map only the material is queued.
                    if (matinfoInRelative.Value.PropertiesToTex == null || matinfoInRelative.Value.PropertiesToTex.Count == 0) continue;
                    foreach (var mi in matinfoInRelative.Value.PropertiesToTex)
                    {
                        if (string.IsNullOrEmpty(mi.Value) || texlist.Exists(t => t.Equal(mi.Value))) continue;
                        var texindex = resInfoList.FindIndex(texid => texid.resid.Equal(mi.Value));
                        ResId resourceid;
                        if (texindex == -1)
                        {
                            var name = Path.GetFileNameWithoutExtension(mi.Value) + ".assetbundle";
                            resourceid=new ResId("",name, RESTYPE.assetbundle.ToString());
                        }
                        else resourceid = resInfoList[texindex].resid;
                        texlist.Add(resourceid);
                    }
                }
            }  
            // AllResInfos holds every id whatever its cache state and is what the callback
            // returns, so cached resources are recorded in the result too.
            AllResInfos = new List<ResId>();
            AllResInfos.AddRange(matlist);
            AllResInfos.AddRange(texlist);
            var restoLoadList = new List<ResToLoaderInfo>();
            // With an empty material cache everything is queued, textures included, without
            // consulting TexReses; otherwise each list is filtered against its own cache.
            if(Owner.CacheData.MatsReses == null || Owner.CacheData.MatsReses.Datas==null || Owner.CacheData.MatsReses.Datas.Length == 0)
            {
                foreach (var item in matlist)
                {
                    var restoload = new ResToLoaderInfo();
                    restoload.resid = item;
                    restoload.LoaderName = typeof(MatLoaderWorker).FullName;
                    restoLoadList.Add(restoload); 
                }
                foreach (var item in texlist)
                {
                    var restoload = new ResToLoaderInfo();
                    restoload.resid = item;
                    restoload.LoaderName = typeof(TexLoaderWorker).FullName;
                    restoLoadList.Add(restoload);
                }
            }
            else
            {
                foreach (var item in matlist)
                {
                    if (!Owner.CacheData.MatsReses.IsExist(item))
                    {
                        var restoload = new ResToLoaderInfo();
                        restoload.resid = item;
                        restoload.LoaderName = typeof(MatLoaderWorker).FullName;
                        restoLoadList.Add(restoload);
                    }
                }
                foreach (var item in texlist)
                {
                    if (!Owner.CacheData.TexReses.IsExist(item))
                    {
                        var restoload = new ResToLoaderInfo();
                        restoload.resid = item;
                        restoload.LoaderName = typeof(TexLoaderWorker).FullName;
                        restoLoadList.Add(restoload);
                    }
                }
            }
            var WorkerList = new List<IPromise>();
            foreach (var res in restoLoadList)
            {
                var task = new Promise<object>((resp, d) =>
                { 
                    LoaderWorkerInfo loaderWorkerInfo = new LoaderWorkerInfo(res.resid, "");
                    var loaderWorker = ModifierFactory.CreateLoaderWorker(res.LoaderName, Owner, loaderWorkerInfo, err =>
                    {
                        resp.Resolve(err);
                    });
                    loaderWorker.LoadResinfo();
                });
                task.Start();
                WorkerList.Add(task);
            }
            // Unlike LoadCloth, null results are not skipped; in C# concatenating null strings
            // gives an empty string, so err can end as "" rather than null when every worker
            // succeeds.
            Promise.all(WorkerList.ToArray(), (allp, alldata) =>
            {
                if (alldata == null || !(alldata is object[]))
                {
                    Finished(null, AllResInfos);
                    return;
                }
                var ds = alldata as object[];
                string err = null;
                foreach (var item in ds)
                {
                    string s =item as string;
                    err += s;
                }
                Finished(err, AllResInfos); 
            });
        }
        /// <summary>
        /// 通过一个材质名称和一个actor的名称 获取这个actor上的这个材质所需要的贴图信息
        /// 这个函数保证了材质磁性构件里面没有的 才去找结构信息里面的
        /// </summary>
        /// <param name="style"></param>
        /// <param name="ModelName"></param>
        /// <param name="ClothMat"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetClothTexByMaterial(string style, string ModelName, Material ClothMat,int MatIndex)
        {
            // Returns a map from shader property name to texture bundle name for one cloth
            // material, or null when nothing can be resolved. A ClothMatRelatives entry whose
            // Matname file name equals the material name (case-sensitive here, unlike the skin
            // lookup) takes priority; otherwise names are generated from the Cloth shader info for
            // the material's shader.
            if (ClothMat == null)
            {
                Debug.Log("the clothMat is null!");
                return null;
            }
            if (string.IsNullOrEmpty(ClothMat.name))
            {
                Debug.Log("matname IsNullOrEmpty! ");
                return null;
            }
            Dictionary<string, string> retdic = new Dictionary<string, string>();
            var matinfoInConfig = Owner.CharacterSerializedata.ClothMatRelatives != null ? Owner.CharacterSerializedata.ClothMatRelatives.Find(m => m != null && Path.GetFileNameWithoutExtension(m.Value.Matname) == ClothMat.name)
                                : default(MatRelativeTex?);
            if (matinfoInConfig == null || !matinfoInConfig.HasValue || string.IsNullOrEmpty(matinfoInConfig.Value.Matname))
            {
                // "Cloth" selects the cloth category of the style's shader info; the material's
                // shader name must be a key in it.
                Dictionary<string, List<string>> ShaderInfos = HDAvartarModule.HDModuleHandle.ResMgr.GetShaderInfos(style, "Cloth");
                if (ShaderInfos == null || ShaderInfos.Count == 0)
                {
                    Debug.Log("没有找到任何shader相关的信息配置，请ShaderConfig的服装相关的数据");
                    return null;
                }
                var Shader = ClothMat.shader;
                if (Shader == null)
                {
                    Debug.LogFormat("the clothmat : {0}  shader is null!!!", ClothMat.name); 
                    return null; 
                }
                if (!ShaderInfos.ContainsKey(Shader.name))
                {
                    Debug.Log(string.Format("当前shader：{0} 数据库并没有录入进去，请检查是否需要录入", Shader.name));
                    return null;
                }
                List<string> ShaderPropertyList = ShaderInfos[Shader.name];
                for (int i = 0; i < ShaderPropertyList.Count; i++)
                {
                    if (string.IsNullOrEmpty(ShaderPropertyList[i])) continue;
                    // Properties listed for the shader but missing on this material are skipped,
                    // and the first occurrence of each property name wins.
                    if(!ClothMat.HasProperty(ShaderPropertyList[i]))  continue;
                    // Generated names use the model name and material slot index, so one material
                    // used in two slots can map to different textures.
                    string texresname = CharacterInfo.GetClothTexResNameByShaderProperty(ModelName,MatIndex, ShaderPropertyList[i]);
                    if(!retdic.ContainsKey(ShaderPropertyList[i]))
                    {
                        retdic.Add(ShaderPropertyList[i], texresname);
                    }
                }
            }
            else
            {
                // Configured entries: each non-empty value is reduced to its file name plus
                // .assetbundle, e.g. "tex/coat_d.png" becomes "coat_d.assetbundle"; an empty map
                // returns null and LoadCloth skips the material.
                if (matinfoInConfig.Value.PropertiesToTex == null || matinfoInConfig.Value.PropertiesToTex.Count == 0) return null;
                foreach (var item in matinfoInConfig.Value.PropertiesToTex)
                {
                    if (string.IsNullOrEmpty(item.Value)) continue;
                    var  name = Path.GetFileNameWithoutExtension(item.Value);
                    var resName = name + ".assetbundle";
                    if(!retdic.ContainsKey(item.Key)){
                        retdic.Add(item.Key, resName);
                    }
                }
            }
            return retdic;
        }

        /// <summary>
        /// 获取骨骼信息差异对比
        /// </summary>
        /// <param name="BonesToModify">角色</param>
        /// <param name="StandardRootBone">目标</param>
        /// <returns></returns>
        protected List<BoneInfo> GetDeltaBoneinfoByModel(List<Transform> BonesToModify, Transform StandardRootBone)
        {
            // Compares every active transform under the standard root, the root included, with the
            // first same-named bone in BonesToModify. Positions are stored as differences, e.g.
            // target (0, 1.2, 0) minus standard (0, 1, 0) gives (0, 0.2, 0); the Origin fields
            // keep the standard bone's values.
            Transform[] alltrans = StandardRootBone.GetComponentsInChildren<Transform>();
            List<BoneInfo> olist = new List<BoneInfo>();
            foreach (var bone in alltrans)
            {
                if (!BonesToModify.Exists(b => b.name == bone.name)) continue;
                var targetbone = BonesToModify.Find(b => b.name == bone.name);
                if (targetbone == null) continue;
                BoneInfo info = new BoneInfo();
                info.BoneName = bone.name;
                info.LocalTranslate = targetbone.localPosition - bone.localPosition;
                // The rotation difference is taken on Euler angles, so 350° minus 10° gives 340°,
                // which Quaternion.Euler treats as -20°.
                info.LocalRotation = Quaternion.Euler(targetbone.localRotation.eulerAngles - bone.localRotation.eulerAngles);
                // Scale is copied from the standard bone, not stored as a difference.
                info.LocalScale = bone.localScale;
                info.OriginTranslation = bone.localPosition;
                info.OriginRotation = bone.localRotation;
                info.OriginScale = bone.localScale;
                olist.Add(info);
            }
            return olist;
        }

        /// <summary>
        /// 获取与CharacterBase一致结构的骨骼差异，用于头发变异数据存放等
        /// </summary>
        /// <param name="StandardRootBone"></param>
        /// <param name="BonesToModify"></param>
        /// <returns></returns>
        protected List<BoneInfo> GetDeltaBoneinfoByModel(List<BoneInfo> StandardRootBone, Transform BonesToModify)
        {
            // Reverse direction: for each stored BoneInfo, the same-named transform under
            // BonesToModify has the stored delta subtracted, e.g. live (0, 1.2, 0) minus stored
            // (0, 0.2, 0) gives (0, 1, 0). A null list returns null, and bones with no matching
            // transform are left out.
            if (StandardRootBone == null) return null;
            Transform[] alltrans = BonesToModify.GetComponentsInChildren<Transform>();
            List<BoneInfo> olist = new List<BoneInfo>();
            var alltranslist=alltrans.ToList();
            foreach (var bone in StandardRootBone)
            {
                if (!alltranslist.Exists(b => b.name == bone.BoneName)) continue;
                var targetbone = alltranslist.Find(b => b.name == bone.BoneName);
                BoneInfo info = new BoneInfo();
                info.BoneName = bone.BoneName;
                info.LocalTranslate = targetbone.localPosition - bone.LocalTranslate;
                info.LocalRotation = Quaternion.Euler(targetbone.localRotation.eulerAngles - bone.LocalRotation.eulerAngles);
                info.LocalScale = bone.LocalScale;
                // The Origin fields get the same subtracted values as the Local fields;
                // OriginScale takes the live transform's scale while LocalScale keeps the stored
                // one.
                info.OriginTranslation = targetbone.localPosition - bone.LocalTranslate;
                info.OriginRotation = Quaternion.Euler(targetbone.localRotation.eulerAngles - bone.LocalRotation.eulerAngles);
                info.OriginScale = targetbone.localScale;
                olist.Add(info);
            }
            return olist;
        }

        /// <summary>
        /// Names the result after the part, publishes it as OutputData, then runs the parameterless
        /// base Finish; LoadInfo calls this only on the success path.
        /// </summary>
        public override void Finish(LoadBodyPartResult Result)
        {
            Result.Name = InputData.GetPartName();
            OutputData = Result;
            Finish();
        }
    }
}
