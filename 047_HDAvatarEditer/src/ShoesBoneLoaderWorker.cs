/*
 * Downloads a shoe lift bone description by guid, deserializes the downloaded file as XML into
 * LiftShoeBoneInfo, and stores the result in the owner's cache. Unlike the bundle-based workers,
 * it never checks for a local copy first and loads no asset bundle. Download errors end the worker
 * through FinishedDel with a message; otherwise FinishFile updates the cache and signals null.
 */
using System;
using System.IO;
using UnityEngine;

namespace HDAvatarEditer
{

    /// <summary>
    /// Cached output of this worker; GetLoaderInfo pairs its id with the full type name of
    /// ShoesBoneLoaderWorker.
    /// </summary>
    public struct ShoesBoneResult : IResCache
    {
        public ResId Resid { get; set; }

        public LiftShoeBoneInfo ShoesBoneInfos;

        public ResToLoaderInfo GetLoaderInfo()
        {
            return new ResToLoaderInfo() { resid = Resid, LoaderName = typeof(ShoesBoneLoaderWorker).FullName };
        }
    }
    public class ShoesBoneLoaderWorker : ResLoaderWorkerBase<LoaderWorkerInfo, ShoesBoneResult>
    {
        public override LoadResType LoaderType
        {
            get
            {
                return LoadResType.ShoesBone;
            }
        }

        public ShoesBoneLoaderWorker(LoaderWorkerInfo InInfo, CharacterBase InOwner, Action<string> Finished) : base(InInfo, InOwner, Finished)
        {
        }

        public ShoesBoneLoaderWorker()
        {

        }

        /// <summary>
        /// Always downloads by guid, passing the input id as is.
        /// </summary>
        public override void LoadResinfo( )
        {
            if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
            {
                HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName,
                    "download_" + InputData.Resid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.DOWNLOAD);
            }


            HDAvartarModule.HDModuleHandle.ResMgr.LoadResByGuid(InputData.Resid, Owner.CharacterStyle, Owner.CharacterLodLevel, result =>
             {
                 // A non-empty error stops here with a message, and nothing is written to the
                 // cache.
                 if (!string.IsNullOrEmpty(result.error))
                 {
                     //下载失败，记录二进制资源错误内容 
                     string loadErr = string.Format("DownLoadBodypart id: {0} failed ,Error:  {1}", InputData.Resid.GetidInfoforPrint(), result.error);
                     FinishedDel(loadErr);
                     return;
                 }

                 // File size is read only when the cache path names an existing file, and it is
                 // used only for timing.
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


                 // The result id carries the XmlFile type name rather than the asset bundle type
                 // used by the other workers.
                 ResId id = new ResId(result.Netguid, result.ResName, RESTYPE.XmlFile.ToString());

                 if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                 {
                    HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName, "load_" + id.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.LOAD);
                 }

                 // Resid is set before deserializing, and the XML is read straight from the
                 // downloaded cache path into ShoesBoneInfos.
                 OutputData.Resid = id;
                 Serialize<LiftShoeBoneInfo>.DeserializeDataToxml(result.CachePath, out OutputData.ShoesBoneInfos);

                 if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                 {
                     HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(Owner.CharacterSerializedata.RoleName,
                         "load_" + id.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.LOAD, filesize);
                 }

                 FinishFile();
             });

        }
        /// <summary>
        /// Writes the result into ShoesLiftBoneDatas, then signals success.
        /// </summary>
        protected override void FinishFile()
        {
            Owner.CacheData.ShoesLiftBoneDatas.UpdateData(OutputData);
            base.FinishFile();
        }

    }
}
