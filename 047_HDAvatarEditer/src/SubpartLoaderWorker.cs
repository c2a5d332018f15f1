/*
 * Loads one sub-part asset for a character and caches the decoded result. LoadResinfo first asks
 * ResourceFactory whether the asset already exists for the owner's style and LOD. If it does, the
 * asset is loaded straight away; otherwise it is downloaded through the module's resource manager
 * and the downloaded file is loaded. LoadAsset decodes the loaded objects into the model,
 * blend-shape and vertex-bone fields of OutputData, and FinishFile stores that result in the
 * owner's SubpartReses cache. Any failure is reported through FinishedDel with a message instead
 * of FinishFile.
 */
using ResourceManager;
using System;
using System.IO;

namespace HDAvatarEditer
{
    public class SubpartLoaderWorker :ResLoaderWorkerBase<LoaderWorkerInfo,SubpartResult>
    {
        public override LoadResType LoaderType
        {
            get { return LoadResType.Subpart; }
        }
        public SubpartLoaderWorker(LoaderWorkerInfo InInfo, CharacterBase InOwner, Action<string> Finished) : base(InInfo, InOwner, Finished)
        {

        }

        public SubpartLoaderWorker()
        {
        }

        public override void LoadResinfo()
        {
            ResId resultid = new ResId();
            // On a hit, resultid holds the resolved id, which replaces the requested one so that
            // loading and caching use it.
            bool bExist = ResourceFactory.CheckAsset(InputData.Resid, Owner.CharacterStyle, Owner.CharacterLodLevel, out resultid);
            if (bExist)
            {
                InputData.Resid = resultid;
                LoadAsset(InputData.Resid);
            }
            else
            {
                if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                {
                    // Timing records are keyed by role name plus a prefixed guid. The start and
                    // end keys must be identical, which is why the same prefix is rebuilt in the
                    // callback.
                    HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName, "download_" + InputData.Resid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.DOWNLOAD);
                }
               HDAvartarModule.HDModuleHandle.ResMgr.LoadResByGuid(InputData.Resid, Owner.CharacterStyle, Owner.CharacterLodLevel, (result) =>
               {
                   if (!string.IsNullOrEmpty(result.error))
                   {
                       // On a download error the worker ends here, and the download timing record
                       // is not closed in this branch.
                       string error = string.Format("DownLoadSubpart id: {0} failed ,Error:  {1}", InputData.Resid.GetidInfoforPrint(), result.error);
                       FinishedDel(error);
                   }
                   else
                   {
                       long? filesize = null;
                       // The size of the cached file, when the file exists, is only passed on to
                       // the timing records.
                       if (!string.IsNullOrEmpty(result.CachePath) && File.Exists(result.CachePath))
                       {
                           FileInfo filew = new FileInfo(result.CachePath);
                           filesize = filew.Length;
                       }
                       if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                       {
                           HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(Owner.CharacterSerializedata.RoleName, "download_" + InputData.Resid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.DOWNLOAD, filesize);
                       }
                       // The downloaded file is addressed by its net guid and resource name as an
                       // asset bundle, not by the originally requested id.
                       ResId id = new ResId(result.Netguid, result.ResName, "assetbundle");
                       LoadAsset(id, filesize);                      
                   }
               });
            }


        }
        void LoadAsset(ResId id,long? filesize=null)
        {
            if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
            {
                HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName, "load_" + id.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.LOAD);
            }
            ResourceFactory.LoadAsset(id, (resid, style, lod, subpartobjs) =>
            {
                // A null or empty object array counts as a failure, and the load timing is left
                // open.
                if (subpartobjs == null || subpartobjs.Length == 0)
                {
                    string error = "";
                    error = string.Format("loadSubpart is failed, {0}",id.GetidInfoforPrint());
                    FinishedDel(error);
                    
                }
                else
                {
                    // Fills three OutputData fields directly through out parameters.
                    LoadSubpartResult.DeserlaizeInfo(subpartobjs, out OutputData.SubpartModel, out OutputData.bsinfos, out OutputData.VertexBoneInfos);
                    if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                    {
                        HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(Owner.CharacterSerializedata.RoleName, "load_" + id.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.LOAD, filesize);
                    }
                    // The id actually loaded, whether local or downloaded, becomes the cache key.
                    OutputData.Resid = id;
                    FinishFile();
                }
            }, HDAvartarModule.HDModuleHandle.IsLoadResChe, Owner.CharacterStyle, Owner.CharacterLodLevel);
        }
        protected override void FinishFile()
        {
            // The cache is updated before the base completion runs, so the entry already exists
            // when the worker is marked finished.
            Owner.CacheData.SubpartReses.UpdateData(OutputData);
            base.FinishFile();
        }
    }
}
