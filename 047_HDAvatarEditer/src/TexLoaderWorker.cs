/*
 * Loads a texture for a character and caches it together with the LOD it was loaded for.
 * TexLoadResult is the cached record: it pairs the texture with its resource id and names
 * TexLoaderWorker as the loader for that id. The worker first checks for a local texture matching
 * the owner's style and LOD, and otherwise downloads it through the resource manager. It then
 * loads the texture through ResourceFactory. On success OutputData is rebuilt and FinishFile
 * pushes it into the owner's TexReses cache; on failure FinishedDel receives a message.
 */
using ResourceManager;
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
namespace HDAvatarEditer
{
    public struct TexLoadResult:IResCache
    {
        /// <summary>
        /// Hidden from the debugger's variable view; the Resid property exposes the same value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        ResId adr;
        public ResId Resid
        {
            get { return adr; }
            set { adr = value; }
        }
        public Texture2D texinst;
        public int lodlevel;
        public ResToLoaderInfo GetLoaderInfo()
        {
            // The full type name ties a cached entry to the worker class that produces it.
            return new ResToLoaderInfo() { resid = Resid, LoaderName = typeof(TexLoaderWorker).FullName };
        }
    }

    public class TexLoaderWorker: ResLoaderWorkerBase<LoaderWorkerInfo, TexLoadResult>
    {
        public override LoadResType LoaderType
        {
            get { return LoadResType.Tex; }
        }
        public override void LoadResinfo()
        {
            ResId resultid = new ResId();
            // On a hit, the resolved id replaces the requested one before loading.
            bool bExist = ResourceFactory.CheckTexture(InputData.Resid, Owner.CharacterStyle, Owner.CharacterLodLevel, out resultid);
            if (bExist)
            {
                InputData.Resid = resultid;
                LoadAsset(InputData.Resid);
            }
            else
            {
                if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                {
                    HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName, "download_Tex_" + InputData.Resid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.DOWNLOAD);
                }
                HDAvartarModule.HDModuleHandle.ResMgr.LoadResByGuid(InputData.Resid, Owner.CharacterStyle, Owner.CharacterLodLevel, (result) => {
                    // The download timing is closed before the error check, so failed downloads
                    // are timed as well.
                    long? filesize = null;
                    if (!string.IsNullOrEmpty(result.CachePath) && File.Exists(result.CachePath))
                    {
                        FileInfo filew = new FileInfo(result.CachePath);
                        filesize = filew.Length;
                    }
                    if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                    {
                        HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(Owner.CharacterSerializedata.RoleName, "download_Tex_" + InputData.Resid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.DOWNLOAD, filesize);
                    }
                    if (!string.IsNullOrEmpty(result.error))
                    {
                        string error = string.Format("download tex: {0} is failed,error:{1}", InputData.Resid.GetidInfoforPrint(), result.error);
                        FinishedDel(error);
                    }
                    else
                    {
                        // The id is rebuilt from the download result's net guid and resource name,
                        // as an asset bundle.
                        ResId id = new ResId(result.Netguid, result.ResName, "assetbundle");
                        LoadAsset(id, filesize);
                    }

                });
            }
        }
        void LoadAsset(ResId id, long? filesize = null)
        {
            if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
            {
                HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName, "load_Tex_" + id.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.LOAD);
            }
            ResourceFactory.LoadTexture(id, (resid, style, lod, texinfo) =>
            {
                if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                {
                    HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(Owner.CharacterSerializedata.RoleName, "load_Tex_" + id.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.LOAD, filesize);
                }
                // A missing result and a result flagged bError are both failures; the second case
                // carries the loader's own message. Load timing has already been recorded above in
                // both cases.
                if (!texinfo.HasValue
                || texinfo == null)
                {
                    string error = string.Format("load tex : {0} is faied,error: texinfo is null", InputData.Resid.GetidInfoforPrint());
                    FinishedDel(error);
                    return;
                }
                else if (texinfo.Value.bError)
                {
                    string error = string.Format("load tex : {0} is faied,error: {1}", InputData.Resid.GetidInfoforPrint(), texinfo.Value.errorMsg);
                    FinishedDel(error);
                    return;
                }
                // A fresh struct replaces any previous output, so no field from an earlier load
                // survives.
                OutputData = new TexLoadResult();
                // The LOD stored is the owner's current level, not the lod reported to the
                // callback.
                OutputData.lodlevel = Owner.CharacterLodLevel;
                OutputData.texinst = texinfo.Value.loadObject;
                // The cache key is the id actually loaded.
                OutputData.Resid = id;
                FinishFile();

            }, HDAvartarModule.HDModuleHandle.IsLoadResChe, Owner.CharacterStyle, Owner.CharacterLodLevel);
        }
        public TexLoaderWorker(LoaderWorkerInfo InData, CharacterBase InOwner, Action<string> Finished) : base(InData, InOwner, Finished)
        {
        }

        public TexLoaderWorker()
        { 
        }
        protected override void FinishFile()
        {
            // The texture cache is updated before the base completion runs.
            Owner.CacheData.TexReses.UpdateData(OutputData);
            base.FinishFile();
        }
    }
}
