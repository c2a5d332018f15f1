/*
 * Loads a custom shoe part for the owner's style and LOD and stores it in
 * Owner.CacheData.ShoesReses. A local match found by CheckAsset is loaded at once. Otherwise the
 * asset is downloaded by guid and loaded under an id rebuilt as an asset bundle. LoadAsset
 * separates the shoe model from its dmap byte blobs, fills OutputData and calls FinishFile. Any
 * download error or empty load ends the worker through FinishedDel instead.
 */
using System;
using System.Collections.Generic;
using CommonUtility;
using UnityEngine;
using UniRx;

namespace HDAvatarEditer
{
    public class CustomShoeLoaderWorker : ResLoaderWorkerBase<LoaderWorkerInfo, CustomShoesResult>
    {
        public override LoadResType LoaderType
        {
            get
            {
                return LoadResType.CustomShoe;
            }
        }

        public CustomShoeLoaderWorker(LoaderWorkerInfo InInfo, CharacterBase InOwner, Action<string> Finished) : base(InInfo, InOwner, Finished)
        {
        }

        public CustomShoeLoaderWorker() : base()
        {
        }

        public override void LoadResinfo()
        {
            if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
            {
                HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName, "download_" + InputData.Resid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.DOWNLOAD);
            }
            ResId OutMatchedResid;
            // When a local asset matches the owner's style and LOD, its resolved id replaces
            // InputData.Resid and is loaded directly with no file size.
            var isExist = ResourceFactory.CheckAsset(InputData.Resid, Owner.CharacterStyle, Owner.CharacterLodLevel, out OutMatchedResid);
            if (isExist)
            {
                InputData.Resid = OutMatchedResid;
                LoadAsset(InputData.Resid);
            }
            else
            {
                // The download callback either ends the worker with the error or continues into
                // LoadAsset with the downloaded bundle.
                HDAvartarModule.HDModuleHandle.ResMgr.LoadResByGuid(InputData.Resid, Owner.CharacterStyle, Owner.CharacterLodLevel, (result) =>
                {
                    if (!string.IsNullOrEmpty(result.error))
                    {
                        // The raw error text is logged as a warning and also passed to FinishedDel
                        // unchanged, without the resource id being added.
                        UnityEngine.Debug.LogWarningFormat(result.error);
                        FinishedDel(result.error);
                        return;
                    }
                    // fsize stays null unless the cached file exists; otherwise it is that file's
                    // length in bytes, used only for timing.
                    long? fsize = null;
                    if (!string.IsNullOrEmpty(result.CachePath) && System.IO.File.Exists(result.CachePath))
                    {
                        System.IO.FileInfo fi = new System.IO.FileInfo(result.CachePath);
                        fsize = fi.Length;
                    }
                    if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                    {
                        HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(Owner.CharacterSerializedata.RoleName, "download_" + InputData.Resid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.DOWNLOAD, fsize);
                        HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName, "load_" + InputData.Resid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.LOAD);
                    }

                    // The id to load is built from the result's net guid and resource name with
                    // the asset bundle type, not taken from InputData.
                    LoadAsset(new ResId(result.Netguid, result.ResName, RESTYPE.assetbundle.ToString()), fsize);


                });
            }
        }

        /// <summary>
        /// filesize only feeds the load timing record and is null on the local path.
        /// </summary>
        void LoadAsset(ResId loadid, long? filesize = null)
        {
            if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
            {
                HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName, "load_" + loadid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.LOAD);
            }
                ResourceFactory.LoadAsset(loadid, (resid, style, lod, partobjs) =>
                {
                    // A null or empty object list ends the worker through FinishedDel and leaves
                    // OutputData unset.
                    if (partobjs == null || partobjs.Length == 0)
                    {
                        string error = string.Format("loadbodypart is failed, {0}", loadid.GetidInfoforPrint());
                        FinishedDel(error);
                        return;
                    }
                    GameObject obj = null;
                    List<DmapByteInfo> dmaplist = new List<DmapByteInfo>();
                    // The last GameObject found becomes the shoe model. Each TextAsset with bytes
                    // becomes a DmapByteInfo named after the asset plus .bytes, so sole gives
                    // sole.bytes. Other objects are skipped.
                    for (int i = 0; i < partobjs.Length; i++)
                    {
                        GameObject loadobj = partobjs[i] as GameObject;
                        if (loadobj != null)
                        {
                            obj = loadobj;
                        }
                        else
                        {
                            TextAsset bytesasset = partobjs[i] as TextAsset;
                            if (bytesasset != null && bytesasset.bytes != null)
                            {
                                DmapByteInfo dminfo = new DmapByteInfo();
                                string dmapfileName = bytesasset.name + ".bytes";
                                dminfo.Bytes = bytesasset.bytes;
                                dminfo.DmapFileName = dmapfileName;
                                dmaplist.Add(dminfo);
                            }
                        }
                    }
                    // The shoe result keeps its dmap blobs in DmapDatas. Resid is set to the id
                    // actually loaded, which may differ from the one first requested.
                    OutputData.PartModel = obj;
                    OutputData.DmapDatas = dmaplist;
                    OutputData.Resid = loadid;
                    if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                        HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(Owner.CharacterSerializedata.RoleName, "load_" + loadid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.LOAD, filesize);
                    FinishFile();

                }, HDAvartarModule.HDModuleHandle.IsLoadResChe, Owner.CharacterStyle, Owner.CharacterLodLevel);
            
        }

        /// <summary>
        /// Stores the result in the owner's ShoesReses before the base class's finish step runs.
        /// </summary>
        protected override void FinishFile()
        {
            Owner.CacheData.ShoesReses.UpdateData(OutputData);
            base.FinishFile();
        }
    }
}
