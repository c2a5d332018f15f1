/*
 * Loads a morph asset for a character and stores its blend-shape data in the owner's cache.
 * LoadResinfo uses a locally resolved resource when CheckAsset finds one; otherwise it downloads
 * by guid first. Both paths end in LoadAsset, which reads the first GameObject of the bundle into
 * a MorphBSInfo. Errors at either stage go to FinishedDel as a message. When debug role timing is
 * on, the download and load stages are each timed under keys built from the resource guid.
 */
using System.IO;
using UnityEngine;


namespace HDAvatarEditer
{
    public class MorphLoaderWorker : ResLoaderWorkerBase<LoaderWorkerInfo, MorphResult>
    {
        public override LoadResType LoaderType
        {
            get
            {
                return LoadResType.Morph;
            }
        }

        public MorphLoaderWorker(LoaderWorkerInfo InInfo, CharacterBase InOwner, System.Action<string> Finished) : base(InInfo, InOwner, Finished)
        {
        }

        public MorphLoaderWorker()
        {

        }
        public override void LoadResinfo( )
        {
            ResId id = new ResId();
            // When CheckAsset succeeds, the id it resolves replaces the input id, so later loading
            // and the cached result use that id.
            var b= ResourceFactory.CheckAsset(InputData.Resid, Owner.CharacterStyle, Owner.CharacterLodLevel, out id);
            if (b)
            {
                InputData.Resid = id;
                LoadAsset(InputData.Resid);
            }
            else
            {
                if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                {
                    HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName,
                        "download_" + InputData.Resid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.DOWNLOAD);
                }

                // Download path: a non-empty error in the result ends the worker with a message
                // and leaves the cache untouched.
                HDAvartarModule.HDModuleHandle.ResMgr.LoadResByGuid(InputData.Resid, Owner.CharacterStyle, Owner.CharacterLodLevel, result =>
                 {

                     if (!string.IsNullOrEmpty(result.error))
                     {
                         //下载失败，记录二进制资源错误内容 
                         string loadErr = string.Format("DownLoadMorph id: {0} failed ,Error:  {1}", InputData.Resid.GetidInfoforPrint(), result.error);
                         FinishedDel(loadErr);
                         return;
                     }


                     // File size is measured only when the downloaded cache file exists on disk;
                     // otherwise it stays null. It is used only for timing records.
                     System.Int64? filesize = null;
                     if (!string.IsNullOrEmpty(result.CachePath) && File.Exists(result.CachePath))
                     {
                         FileInfo file = new FileInfo(result.CachePath);

                         filesize = file.Length;
                     }

                     if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                     {
                         HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(Owner.CharacterSerializedata.RoleName,
                             "download_" + InputData.Resid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.DOWNLOAD, filesize);
                     }
                     // The asset is then addressed by the downloaded guid and name with the asset
                     // bundle type, not by the original input id.
                     ResId resid = new ResId(result.Netguid, result.ResName, "assetbundle");


                     LoadAsset(resid, filesize);
                 });
            }

        }

        void LoadAsset(ResId id ,System.Int64? filesize=null)
        {
            if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
            {
                HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName, "load_" + id.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.LOAD);
            }

            ResourceFactory.LoadAsset(id, (guid, style, lod, morphobjs) =>
            {
                if (morphobjs == null || morphobjs.Length == 0)
                {

                    //加载BundleFile有误...
                    string loadErr = string.Format("loadMorph is failed, {0}", id.GetidInfoforPrint());

                    FinishedDel(loadErr);
                    return;
                }

                // Takes the first GameObject in the bundle; if there is none, null is passed on to
                // LoadMorphBSInfo.
                GameObject objects = null;
                foreach (object gl in morphobjs)
                {
                    objects = gl as GameObject;
                    if (objects != null)
                        break;
                }

                // A fresh MorphBSInfo named after the id's local name is filled by
                // LoadMorphBSInfo, and its return value chooses the finish path.
                OutputData.BSInfo = new MorphBSInfo();
                OutputData.BSInfo.morphName = id.LocalResName;


               bool b= MorphResult.LoadMorphBSInfo(objects, ref OutputData.BSInfo);
                 if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                 {
                     HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(Owner.CharacterSerializedata.RoleName,
                         "load_" + id.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.LOAD, filesize);
                 }


                if (b)
                {
                    OutputData.Resid = id;
                    FinishFile();
                }
                else
                {
                    // On a failed parse the base finish runs directly: OutputData.Resid is not
                    // set, the morph cache is not updated, and FinishedDel still receives null.
                    base.FinishFile();

                }
            }, HDAvartarModule.HDModuleHandle.IsLoadResChe, Owner.CharacterStyle, Owner.CharacterLodLevel);

        }

        /// <summary>
        /// Successful loads are written into the owner's MorphReses cache before the callback is
        /// signalled.
        /// </summary>
        protected override void FinishFile()
        {
            Owner.CacheData.MorphReses.UpdateData(OutputData);
            base.FinishFile();
        }
    }
}
