/*
 * Loads one body part for the owner's style and level of detail and stores it in the character's
 * cache. LoadResinfo first asks ResourceFactory for a local match, and only downloads by guid
 * through ResMgr when there is none. Both paths then meet in LoadAsset, which splits the loaded
 * objects into the part model and its dmap byte blobs, fills OutputData and calls FinishFile.
 * FinishFile pushes the result into Owner.CacheData.PartModelReses. A failure at either stage ends
 * the worker through FinishedDel with an error text, and FinishFile is not reached.
 */
using System;
using System.Collections.Generic;
using CommonUtility;
using UnityEngine;
using UniRx;

namespace HDAvatarEditer
{
    public class BodyPartLoaderWorker : ResLoaderWorkerBase<LoaderWorkerInfo, BodyPartResult>
    {
        public override LoadResType LoaderType
        {
            get
            {
                return LoadResType.BodyPart;
            }
        }

        /// <summary>
        /// Arguments go straight to the base constructor; the methods below later read InputData,
        /// Owner and FinishedDel from the base class.
        /// </summary>
        public BodyPartLoaderWorker(LoaderWorkerInfo InInfo, CharacterBase InOwner, System.Action<string> Finished) : base(InInfo, InOwner, Finished)
        {
        }

        public BodyPartLoaderWorker() : base()
        {
        }

        public override void LoadResinfo()
        {

            ResId OutMatchedResid;
            // A local match for the owner's style and LOD skips the download entirely. The out id
            // can differ from the requested one, so it replaces InputData.Resid before loading,
            // and no file size is passed.
            var isExist = ResourceFactory.CheckAsset(InputData.Resid, Owner.CharacterStyle, Owner.CharacterLodLevel, out OutMatchedResid);
            if (isExist)
            {
                InputData.Resid = OutMatchedResid;
                LoadAsset(InputData.Resid);
            }
            else
            {
                // Timing records are keyed by role name plus "download_" and the guid; the
                // EndRecord call in the callback must build the same key to close this record.
                if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                {
                    HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName, "download_" + InputData.Resid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.DOWNLOAD);
                }
                // The callback runs when the transfer ends and either reports the error or
                // continues into LoadAsset with the downloaded bundle.
                HDAvartarModule.HDModuleHandle.ResMgr.LoadResByGuid(InputData.Resid, Owner.CharacterStyle, Owner.CharacterLodLevel, (result) =>
                {
                    // A non-empty error stops here. FinishedDel receives the printable id and the
                    // raw error, and FinishFile is never reached, so nothing is cached.
                    if (!string.IsNullOrEmpty(result.error))
                    {
                        string error = string.Format("DownLoadBodypart id: {0} failed ,Error:  {1}", InputData.Resid.GetidInfoforPrint(), result.error);
                        FinishedDel(error);
                        return;
                    }
                    // The size stays null when no cache path is given or the file is absent;
                    // otherwise it is the cached file's length in bytes, used only by the timing
                    // records.
                    long? fsize = null;
                    if (!string.IsNullOrEmpty(result.CachePath) && System.IO.File.Exists(result.CachePath))
                    {
                        System.IO.FileInfo fi = new System.IO.FileInfo(result.CachePath);
                        fsize = fi.Length;
                    }
                    if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                    {
                        HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(Owner.CharacterSerializedata.RoleName, "download_" + InputData.Resid.GetLocalOrNetGuid(),
                            DebugModuleTime.RECORD_TYPE.DOWNLOAD, fsize);
                    }
                    // The id to load is rebuilt from the download result's net guid and resource
                    // name, typed as an asset bundle, rather than reusing InputData.Resid.
                    var realid = new ResId(result.Netguid, result.ResName, RESTYPE.assetbundle.ToString());
                    LoadAsset(realid, fsize);
                });
            }
        }


        /// <summary>
        /// filesize is only forwarded to the load timing record; it is null for locally found
        /// assets.
        /// </summary>
        void LoadAsset(ResId loadid, long? filesize=null)
        {
            if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
            {
                HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName, "load_" + loadid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.LOAD);
            }
            ResourceFactory.LoadAsset(loadid, (resid, style, lod, partobjs) =>
            {
                // A null or empty object list counts as failure and ends the worker through
                // FinishedDel without touching OutputData.
                if (partobjs == null || partobjs.Length == 0)
                {
                    string error = string.Format("loadbodypart is failed, {0}", loadid.GetidInfoforPrint());
                    FinishedDel(error);
                    return;
                }
                GameObject obj = null;
                List<DmapByteInfo> dmaplist = new List<DmapByteInfo>();
                // Each loaded object is either the part model or a TextAsset of dmap bytes. If
                // several GameObjects come back, the last one wins, and other object types are
                // ignored. With no GameObject at all, PartModel stays null but the load still
                // finishes.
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
                            // The dmap file name is the asset name plus an extension, so a
                            // TextAsset named arm becomes arm.bytes.
                            string dmapfileName = bytesasset.name + ".bytes";
                            dminfo.Bytes = bytesasset.bytes;
                            dminfo.DmapFileName = dmapfileName;
                            dmaplist.Add(dminfo);
                        }
                    }
                }
                // OutputData is filled completely before FinishFile, so the cache update sees the
                // model, the dmap list and the id that was actually loaded.
                OutputData.PartModel = obj;
                OutputData.DmapInfos = dmaplist;
                OutputData.Resid = loadid;

                if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                {
                    HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(Owner.CharacterSerializedata.RoleName, "load_" + loadid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.LOAD, filesize);
                }

                FinishFile();

            }, HDAvartarModule.HDModuleHandle.IsLoadResChe, Owner.CharacterStyle, Owner.CharacterLodLevel);
        }

        /// <summary>
        /// The cache update comes first so the result is in the owner's cache before the base
        /// class's finish step runs.
        /// </summary>
        protected override void FinishFile()
        {
            Owner.CacheData.PartModelReses.UpdateData(OutputData);
            base.FinishFile();
        }
    }

}
