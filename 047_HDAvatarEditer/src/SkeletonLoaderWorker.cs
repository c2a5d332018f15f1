/*
 * Loads the base skeleton prefab for a character and keeps it as the owner's single SkeletonRes.
 * LoadResinfo uses a locally resolved id when CheckAsset finds one; otherwise it downloads by guid
 * and builds an asset bundle id from the result. Both paths end in LoadAsset, which picks the
 * first GameObject from the bundle. Every failure reports a message naming the input id, style and
 * LOD through FinishedDel; on success it sets the output and calls FinishFile.
 */
using System;
using System.IO;
using UnityEngine;

namespace HDAvatarEditer
{
    /// <summary>
    /// Skeleton cache entry; it also implements IResCacheInfo, and its group list holds only this
    /// entry's own loader info.
    /// </summary>
    public struct SkeletonResult : IResCache, IResCacheInfo
    {
        public ResId Resid { get; set; }

        public GameObject SkeletonInst;


        public ResToLoaderInfo GetLoaderInfo()
        {
            return new ResToLoaderInfo() { resid = Resid, LoaderName = typeof(SkeletonLoaderWorker).FullName };
        }

        public System.Collections.Generic.List<ResToLoaderInfo> GetCacheGroupResInfo()
        {
            System.Collections.Generic.List<ResToLoaderInfo> infos = new System.Collections.Generic.List<ResToLoaderInfo>();
            infos.Add(GetLoaderInfo());

            return infos;
        }
    }
    /// <summary>
    /// 异步加载Skeleton.prefab（骨骼基础Resid.txt文件），结果存储到CharacterBase.CacheData
    /// </summary>
    public class SkeletonLoaderWorker : ResLoaderWorkerBase<LoaderWorkerInfo, SkeletonResult>
    {
        public override LoadResType LoaderType
        {
            get
            {
                return LoadResType.Skeleton;
            }
        }


        public SkeletonLoaderWorker(LoaderWorkerInfo InData, CharacterBase InOwner, Action<string> Finished) : base(InData, InOwner, Finished)
        {
        }

        public SkeletonLoaderWorker()
        {

        }

        /// <summary>
        /// A true result from CheckAsset replaces the input id with the resolved one and skips the
        /// download.
        /// </summary>
        public override void LoadResinfo( )
        {
            var resid = new ResId() ;
               var b= ResourceFactory.CheckAsset(InputData.Resid, Owner.CharacterStyle, Owner.CharacterLodLevel,out resid);
            if (b)
            {
                InputData.Resid = resid;
                LoadAsset(InputData.Resid);
            }
            else
            {
                if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                {
                    // Timing keys here are the fixed strings download_skeleton and load_skeleton
                    // rather than guid-based ones.
                    HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName, "download_skeleton", DebugModuleTime.RECORD_TYPE.DOWNLOAD);
                }
                
                HDAvartarModule.HDModuleHandle.ResMgr.LoadResByGuid(InputData.Resid, Owner.CharacterStyle, Owner.CharacterLodLevel, result =>
                {
                    if (!string.IsNullOrEmpty(result.error))
                    {
                        //下载失败，记录二进制资源错误内容
                        string loadErr = string.Format("下载{0}失败！====（风格：{1}，精度：{2}）====", InputData.Resid.GetidInfoforPrint(), Owner.CharacterStyle, Owner.CharacterLodLevel);
                        FinishedDel(loadErr);
                        return;
                    }

                    Int64? filesize = null;
                    if (!string.IsNullOrEmpty(result.CachePath) && File.Exists(result.CachePath))
                    {
                        FileInfo file = new FileInfo(result.CachePath);

                        filesize = file.Length;
                    }
                    if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                    {
                        HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(Owner.CharacterSerializedata.RoleName, "download_skeleton", DebugModuleTime.RECORD_TYPE.DOWNLOAD, filesize);
                    }

                    // Loading continues with an asset bundle id built from the downloaded guid and
                    // name.
                    ResId resid = new ResId(result.Netguid, result.ResName, "assetbundle");

                    LoadAsset(resid, filesize);
                });
            }

        }
        void LoadAsset(ResId resid, Int64? filesize = null)
        {
            if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
            {
                HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName, "load_skeleton", DebugModuleTime.RECORD_TYPE.LOAD);
            }

            ResourceFactory.LoadAsset(resid, (id, s, l, objs) =>
            {
                // A null or empty asset list counts as a load failure.
                if (objs == null || objs.Length == 0)
                {
                    string loadErr = string.Format("加载{0}失败！====（风格：{1}，精度：{2}）====", InputData.Resid.GetidInfoforPrint(), Owner.CharacterStyle, Owner.CharacterLodLevel);
                    FinishedDel(loadErr);
                    return;
                }
                GameObject inst = null;
                // Null entries are skipped and the first GameObject found is used; assets of any
                // other type are ignored.
                foreach (object obj in objs)
                {
                    if (obj == null)
                    {
                        continue;
                    }

                    inst = obj as GameObject;
                    if (inst != null)
                    {
                        break;
                    }
                }

                // A bundle that has assets but no GameObject is reported as a parse failure rather
                // than a load failure.
                if (inst == null)
                {
                    string loadErr = string.Format("解析 {0}失败！，当前的ab包解析出来并不是 GameObject 类型，请检查AB包资源====（风格：{1}，精度：{2}）====", InputData.Resid.GetidInfoforPrint(), Owner.CharacterStyle, Owner.CharacterLodLevel);
                    FinishedDel(loadErr);
                    return;
                }

                // The output id is the id actually loaded, which can differ from the input id
                // after CheckAsset or a download.
                OutputData.SkeletonInst = inst;
                OutputData.Resid = resid;
                FinishFile();
                // Load timing ends after FinishFile, so it also covers the cache write and the
                // finish callback.
                if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                {
                    HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(Owner.CharacterSerializedata.RoleName, "load_skeleton", DebugModuleTime.RECORD_TYPE.LOAD, filesize);
                }
            }, HDAvartarModule.HDModuleHandle.IsLoadResChe, Owner.CharacterStyle, Owner.CharacterLodLevel);

        }

        /// <summary>
        /// Assigns rather than merges: a new skeleton replaces whatever SkeletonRes held before.
        /// </summary>
        protected override void FinishFile()
        {
            Owner.CacheData.SkeletonRes = OutputData;
            base.FinishFile();
        }
    }
}
