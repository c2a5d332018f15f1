/*
 * Loads deformation-map (dmap) data for a character. For every body part it gets vertex delta
 * bytes and, when configured, normal delta bytes, and it can also load a bone-adjust asset whose
 * bone ranges are scaled by the input value. Bytes come from files already attached to the part or
 * are downloaded into the owner's cache and read back from there. Each piece of work is a promise
 * that is started as soon as it is built. Results are collected into one shared DMapLoadResult,
 * and Finish is called from a final Promise.all over the part promises and the bone promise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

namespace HDAvatarEditer
{
    /// <summary>
    /// InputData, Owner and Finish used throughout come from the generic base, typed to
    /// ModifierDataDmap input and DMapLoadResult output.
    /// </summary>
    public class LoaderDmapProxy : LoaderProxyBase<ModifierDataDmap, DMapLoadResult>, ILoaderProxy
    {
        public LoaderDmapProxy(CharacterBase InOwner, ModifierDataDmap inputData, Action OnLoadFinish) : base(InOwner, inputData, OnLoadFinish) { }
        public LoaderDmapProxy()
        {
        }
        /// <summary>
        /// Starts the dmap load for the owner and reports through Finish, including on the
        /// config-miss early exit, so the caller gets a callback either way.
        /// </summary>
        public void LoadInfo()
        {

            DMapLoadResult result = new DMapLoadResult(this.InputData.DmapId, this.InputData.value, "");

            // The dmap entry is chosen by the owner's character style and its physique rendered as
            // a string; LoadDmapBytes repeats this lookup for each part.
            var dmapi = this.InputData.GetDmapInfoByID(this.Owner.CharacterStyle, this.Owner.RolePhysique.ToString());
            var dmapTexInfo = this.InputData.GetDmapTexInfoByID(dmapi);
            // Without texture info there is nothing to download, so the still-empty result is
            // finished straight away.
            if (!dmapTexInfo.HasValue)
            {
                Debug.LogWarningFormat("找不到需要下载dmap信息 请检查dmap配置表! dmapID {0} Fatty : {1} ", InputData.DmapId, InputData.isfatty);
                Finish(result);
                return;
            }
            // Starts a timing record keyed by role name and "load_dmapId_" plus the id; the
            // EndRecord in the final Promise.all callback must use the same key to close it.
            if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
            {
                HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName, "load_dmapId_" + InputData.DmapId, DebugModuleTime.RECORD_TYPE.LOAD);
            }
            List<IPromise> promises = new List<IPromise>();
            List<IPromise> dmapproimises = new List<IPromise>();
            var bodyparts = Owner.Data.BodyPartDatas.Datas;
            // One promise per body part. Because foreach gives each iteration its own item, every
            // closure sees its own part.
            foreach (var item in bodyparts)
            {
                Promise<string> dp = new Promise<string>((Promise<string> Np, object d) =>
                {
                    if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                    {
                        HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName, "load_dmapbytes_" + item.Value.Name, DebugModuleTime.RECORD_TYPE.LOAD);
                    }
                    LoadDmapBytes(InputData.DmapId, item, (err, dmapvinfo, idlist) =>
                    {
                        if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                        {
                            HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(Owner.CharacterSerializedata.RoleName, "load_dmapbytes_" + item.Value.Name, DebugModuleTime.RECORD_TYPE.LOAD);
                        }
                        if (string.IsNullOrEmpty(err))
                        {
                            // The lambdas capture the local result, so parts appending here and
                            // the later Finish(result) all work on the same variable.
                            result.DmapInfos.Add(dmapvinfo.Value);

                            if (idlist != null && idlist.Count > 0)
                            {
                                // Resource ids that were downloaded for this part are kept so the
                                // result can list what it depends on.
                                result.RelativeResIdList.AddRange(idlist);
                            }

                        }
                        // The part's error is passed as the resolved value; a failed part is just
                        // left out of DmapInfos.
                        Np.Resolve(err);
                    });
                });
                dp.Start(null);

                dmapproimises.Add(dp);
            }
            // Folds all part promises into one that resolves null whatever the parts returned, so
            // part errors never reach the final callback.
            var p1 = Promise.all(dmapproimises.ToArray(), (Promise<object> ap, object ad) =>
            {
                ap.Resolve(null);
            });
            promises.Add(p1);

            // The bone promise is only created when the dmap entry names a bone-edit asset.
            if (!string.IsNullOrEmpty(dmapi.DmapBoneEditName))
            {
                Promise<string> bp = new Promise<string>((Np, bdata) =>
                {

                    if (string.IsNullOrEmpty(dmapi.DmapBoneEditName))
                    {
                        Np.Resolve(null);
                        return;
                    }

                    // Bone-edit assets are addressed by name alone, with an empty first field and
                    // the "assetbundle" type.
                    ResId Boneid = new ResId("", dmapi.DmapBoneEditName, "assetbundle");
                    LoadDmapBone(Boneid, (err) =>
                    {

                        if (string.IsNullOrEmpty(err))
                        {
                            if (string.IsNullOrEmpty(err))
                            {
                                // LoadDmapBone fills the owner's cache; the adjust entry is looked
                                // up there by local resource name. If it is missing, the promise
                                // resolves with no error and no bone adjustments.
                                var bresult = this.Owner.CacheData.DmapBoneAdjusts.FindData(b => b.HasValue && b.Value.Resid.LocalResName == dmapi.DmapBoneEditName);
                                if (!bresult.HasValue)
                                {
                                    Np.Resolve(null);
                                    return;
                                }
                                // The cached bone ranges are turned into per-bone offsets scaled
                                // by the input value (see GetBoneDeltaPos).
                                result.AdjustBonesInDmap = GetBoneDeltaPos(InputData.value, bresult.Value.AdjustBones);
                                // The bone asset counts as a dependency only when its adjustments
                                // were actually applied.
                                result.RelativeResIdList.Add(Boneid);
                                Np.Resolve(null);
                            }
                            else
                            {
                                Np.Resolve(err);
                            }
                        }
                        else
                        {
                            Np.Resolve(err);
                        }
                    });
                });

                bp.Start(null);
                promises.Add(bp);
            }
            // Waits for the merged part promise and the bone promise if present. The resolved
            // values are not inspected, so a bone load error still ends in Finish with whatever
            // was collected.
            Promise.all(promises.ToArray(), (Promise<object> p, object d) =>
            {
                if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                {
                    HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(Owner.CharacterSerializedata.RoleName, "load_dmapId_" + InputData.DmapId, DebugModuleTime.RECORD_TYPE.LOAD);
                }
                this.Finish(result);
            });
        }
        /// <summary>
        /// Builds one bone modifier per range entry; an empty list gives an empty result. The
        /// offset runs from zero toward maxValue when isfatty is 1, otherwise toward minValue.
        /// Unity's Vector3.Lerp clamps value to 0..1, so with maxValue (0, 0.2, 0) and value 0.5
        /// the offset is (0, 0.1, 0), and with value 2 it is (0, 0.2, 0).
        /// </summary>
        private List<ModifierDataAdjustBone> GetBoneDeltaPos(float value, List<RangeValue> ValueList)
        {
            var moddls = new List<ModifierDataAdjustBone>();
            foreach (var item in ValueList)
            {
                var amt = new ModifierDataAdjustBone();
                amt.BoneName = item.boneName;
                Vector3 md = new Vector3();
                if (InputData.isfatty == 1)
                {
                    md = Vector3.Lerp(Vector3.zero, item.maxValue, value);
                }
                else
                {

                    md = Vector3.Lerp(Vector3.zero, item.minValue, value);
                }
                amt.modifyParam = md;
                // The offset is marked as changing the bind position, and both range ends are kept
                // on the modifier alongside it.
                amt.isChangeBindPos = true;
                amt.maxValue = item.maxValue;
                amt.minValue = item.minValue;
                amt.modifyType = (int)item.type;

                moddls.Add(amt);
            }
            return moddls;
        }
        /// <summary>
        /// Runs a bone-adjust worker for the id and passes its error string to Finished. LoadInfo
        /// then reads the loaded data from Owner.CacheData.DmapBoneAdjusts.
        /// </summary>
        public void LoadDmapBone(ResId id, Action<string> Finished)
        {
            LoaderWorkerInfo info = new LoaderWorkerInfo(id, "");


            DmapBoneLoaderWorker worker = new DmapBoneLoaderWorker(info, this.Owner, Finished);
            worker.LoadResinfo();
        }


        /// <summary>
        /// 只是下载dmapbytes
        /// </summary>
        /// <param name="Dmapid"></param>
        /// <param name="Finished"></param>
        private void DownloadDmapBytes(ResId Dmapid, Action<string> Finished)
        {
            // If the cache already holds the id, nothing is loaded and Finished(null) is called
            // synchronously. Otherwise a worker loads the bytes into the cache.
            if (this.Owner.CacheData.DmapByteInfos == null || !this.Owner.CacheData.DmapByteInfos.IsExist(Dmapid))
            {
                LoaderWorkerInfo info = new LoaderWorkerInfo(Dmapid, "");
                DmapBytesLoaderWorker worker = new DmapBytesLoaderWorker(info, this.Owner, (err) =>
                {

                    // An empty error string from the worker is reported as null, so callers only
                    // need a null-or-empty check.
                    if (!string.IsNullOrEmpty(err))
                    {
                        Finished(err);
                    }
                    else
                    {
                        Finished(null);
                    }
                });
                worker.LoadResinfo();
            }
            else
            {
                Finished(null);
            }
        }

        /// <summary>
        /// Gets the vertex deltas, and normals when configured, for one body part. It reports
        /// Finished(error, null, null) on any config miss or load failure, or Finished(null, info,
        /// ids) on success. bodypartinfo must have a value, since .Value is read without a check.
        /// </summary>
        public void LoadDmapBytes(string DmapId, LoadBodyPartResult? bodypartinfo, Action<string, DmapVerticesInfo?, List<ResId>> Finished)
        {
            DmapInfo modelDMapInfos = InputData.GetDmapInfoByID(this.Owner.CharacterStyle, this.Owner.RolePhysique.ToString());
            var dmapinfo = InputData.GetDmapTexInfoByID(modelDMapInfos);
            // Same lookup as in LoadInfo; a miss is returned as an error so LoadInfo skips this
            // part.
            if (!dmapinfo.HasValue || !dmapinfo.HasValue)
            {
                string errLog = string.Format("找不到需要下载dmap信息 请检查dmap配置表! dmapID {0} Fatty : {1} ", InputData.DmapId, InputData.isfatty);
                Finished(errLog, null, null);
                return;
            }
            var tindex = dmapinfo.Value.index;
            var tNindex = dmapinfo.Value.normalIndex;

            List<IPromise> Promises = new List<IPromise>();
            // The role style config tells whether this part may take a dmap at all; a missing
            // config, a missing part descriptor or a part that refuses dmaps each ends the call
            // with an error.
            var stylecfg = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleStyleConfig(this.Owner.CharacterStyle);
            if (stylecfg == null)
            {
                string err = string.Format("StyleConfig is null ! :{0}", this.Owner.CharacterStyle);
                Finished(err, null, null);

                return;
            }
            // Collects only the ids fetched through DownloadDmapBytes; bytes read from the part's
            // own DmapFiles are not added.
            var idToDownload = new List<ResId>();
            var partDesp = stylecfg.QueryPartDescriptor(bodypartinfo.Value.part.PartName);

            if (!partDesp.HasValue)
            {
                string err = string.Format("can not find desc in rolestyleconfig part name:  {0}", bodypartinfo.Value.part.PartName);
                Finished(err, null, null);
                return;
            }

            if (!partDesp.Value.isAcceptDMap)
            {
                string err = string.Format(" the part:  {0} is not isAcceptDMap ", bodypartinfo.Value.part.PartName);
                Finished(err, null, null);
                return;
            }

            List<IPromise> DmapPromises = new List<IPromise>();

            // The two promises below fill different fields of this one object: vertices from the
            // dmap file and normals from the normal file.
            DmapVerticesInfo verticesinfo = new DmapVerticesInfo();
            verticesinfo.BodyName = bodypartinfo.Value.part.model.name;
            verticesinfo.BodypartCate = bodypartinfo.Value.part.PartName;
            // dmap下载 获得顶点信息
            string modelName = Owner.CharacterSerializedata.GetRolePartName(bodypartinfo.Value.part.PartName);
            // The serialized part name may carry a path and extension; only the bare file name is
            // used to build the dmap file names.
            modelName = Path.GetFileNameWithoutExtension(modelName);
            if (string.IsNullOrEmpty(modelName))
            {
                string err = string.Format("[ModifierInfoDmap] modelName is null! Please Check! {0} ", bodypartinfo.Value.part.PartName);
                Finished(err, null, null);
                return;
            }
            Promise<string> p = new Promise<string>((dp, d) =>
            {
                // For example, model "body01", dmap id "12" and a fatty dmap give
                // "body01_12_Positive.bytes"; a non-fatty one gives "body01_12_Negative.bytes".
                var SufName = dmapinfo.Value.fattyDmap ? "_Positive" : "_Negative";
                var dmapName = modelName + "_" + this.InputData.DmapId + SufName + ".bytes";


                // When the part ships its own dmap files, a file with the matching name is used
                // directly and only a missing one is downloaded; a part with no files always
                // downloads.
                if (bodypartinfo.Value.part.DmapFiles != null && bodypartinfo.Value.part.DmapFiles.Count != 0)
                {
                    if (bodypartinfo.Value.part.DmapFiles.FindIndex(dmap => dmap.DmapFileName == dmapName) == -1)
                    { 
                    ResId id = new ResId("", dmapName, "assetbundle");

                    DownloadDmapBytes(id, (err) =>
                    {
                        if (string.IsNullOrEmpty(err))
                        {
                            // The download only fills the cache, so the vertex deltas are read
                            // back from there by the same file name.
                            var result = this.Owner.CacheData.DmapByteInfos.FindData(dmapbytes => dmapbytes.HasValue && dmapbytes.Value.Resid.LocalResName == dmapName);
                            if (!result.HasValue)
                            {
                                // A missing cache entry resolves dp with this error, so the final
                                // Promise.all calls Finished only once.
                                dp.Resolve("cannot find DmapByteInfo in CacheData!");
                                return;
                            }
                            else
                            {
                                verticesinfo.vertices = result.Value.DeltaVertices;
                            }

                            // Recorded only after the cached bytes were found, so a failed lookup
                            // never lists the id.
                            idToDownload.Add(id);

                            dp.Resolve(null);
                        }
                        else
                        {
                            dp.Resolve(err);
                        }
                    });
                    }
                    else
                    {
                        var result = bodypartinfo.Value.part.DmapFiles.Find(dmap => dmap.DmapFileName == dmapName);
                        // The file's bytes are converted to a Vector3 list through RetargetAvatar.
                        var byte_Vector3 = RetargetAvatar.BytesToVector3List(result.Bytes);
                        List<Vector3> s = new List<Vector3>();
                        List<Vector3> t = new List<Vector3>();

                        verticesinfo.vertices = byte_Vector3;
                        dp.Resolve(null);
                    }
                }
                else
                {
                    ResId id = new ResId("", dmapName, "assetbundle");

                    DownloadDmapBytes(id, (err) =>
                    {
                        if (string.IsNullOrEmpty(err))
                        {
                            var result = this.Owner.CacheData.DmapByteInfos.FindData(dmapbytes => dmapbytes.HasValue && dmapbytes.Value.Resid.LocalResName == dmapName);
                            if (!result.HasValue)
                            {
                                dp.Resolve("cannot find DmapByteInfo in CacheData!");
                                return;
                            }
                            else
                            {
                                verticesinfo.vertices = result.Value.DeltaVertices;
                            }

                            idToDownload.Add(id);

                            dp.Resolve(null);
                        }
                        else
                        {
                            dp.Resolve(err);
                        }
                    });
                }
            });
            p.Start(null);
            DmapPromises.Add(p);

            Promise<object> Np = new Promise<object>((Promise<object> np, object d) =>
            {
                //    如果不是法线贴图 将不去获取法线贴图
                if (dmapinfo.Value.normalIndex == -1)
                {
                    np.Resolve(null);
                    return;
                }

                // For example, model "body01" with normal index 3 gives "body01_normal_3.bytes".
                var NormalName = modelName + "_normal_" + dmapinfo.Value.normalIndex + ".bytes";
                // Same choice as for vertices: a matching local file is used first, otherwise the
                // file is downloaded and read back from the cache.
                if (bodypartinfo.Value.part.DmapFiles != null && bodypartinfo.Value.part.DmapFiles.Count != 0)
                {
                    //在本地文件中查 看是否存在
                    if (bodypartinfo.Value.part.DmapFiles.FindIndex(dmap => dmap.DmapFileName == NormalName) == -1)
                    {
                        ResId Normalid = new ResId("", NormalName, "assetbundle");

                        DownloadDmapBytes(Normalid, (err) =>
                        {
                            if (string.IsNullOrEmpty(err))
                            {
                                var result = this.Owner.CacheData.DmapByteInfos.FindData(dmapbytes => dmapbytes.HasValue && dmapbytes.Value.Resid.LocalResName == NormalName);
                                if (!result.HasValue)
                                {
                                    np.Resolve("cannot find DmapByteInfo in CacheData!");
                                    return;
                                }
                                else
                                {
                                    verticesinfo.normals = result.Value.DeltaVertices;

                                }
                                // Like the vertex id, the normal id is recorded only after its
                                // cached bytes were found.
                                idToDownload.Add(Normalid);

                                np.Resolve(null);
                            }
                            else
                            {
                                np.Resolve(err);
                            }

                        });
                    }
                    else
                    {
                        var result = bodypartinfo.Value.part.DmapFiles.Find(dmap => dmap.DmapFileName == NormalName);

                        var normalbyte_Vector3 = RetargetAvatar.BytesToVector3List(result.Bytes);
                        verticesinfo.normals = normalbyte_Vector3;
                        np.Resolve(null);
                    }

                }
                else
                {
                    ResId Normalid = new ResId("", NormalName, "assetbundle");

                    DownloadDmapBytes(Normalid, (err) =>
                    {
                        if (string.IsNullOrEmpty(err))
                        {
                            var result = this.Owner.CacheData.DmapByteInfos.FindData(dmapbytes => dmapbytes.HasValue && dmapbytes.Value.Resid.LocalResName == NormalName);
                            if (!result.HasValue)
                            {
                                np.Resolve("cannot find DmapByteInfo in CacheData!");
                                return;
                            }
                            else
                            {
                                verticesinfo.normals = result.Value.DeltaVertices;

                            }
                            idToDownload.Add(Normalid);

                            np.Resolve(null);
                        }
                        else
                        {
                            np.Resolve(err);
                        }

                    });
                }

            });
            Np.Start(null);
            DmapPromises.Add(Np);
            // This overload takes the callback first. adata holds the resolved values in promise
            // order, vertices then normals. Success needs both to be null or no array at all.
            // Otherwise the two are joined: with null and "X" the error is "err:X", because null
            // concatenates as empty.
            Promise.all(delegate (Promise<object> ap, object adata)
            {
                var dtmparray = adata as object[];
                if (dtmparray == null || (dtmparray[0] == null && dtmparray[1] == null))
                {
                    Finished(null, verticesinfo, idToDownload);
                }
                else
                {
                    string err = "err:" + dtmparray[0] + dtmparray[1];
                    Finished(err, null, null);
                }
            }, DmapPromises.ToArray());
        }
    }
}
