/*
 * Loads the dmap bone configuration table for the owner's style and LOD and caches it in
 * Owner.CacheData.DmapBoneAdjusts. CheckDmapBone is tried first. Otherwise the table is downloaded
 * by guid and loaded under an id typed as an XML file. LoadDmapBone delivers a list of RangeValue
 * entries, which replaces OutputData as a fresh DmapBoneResult before FinishFile stores it. Timing
 * keys use the download_dmapBone_ and load_dmapBone_ prefixes, and each start and end call must
 * repeat them exactly.
 */
using System;
using CommonUtility;
using UnityEngine;
using UniRx;

namespace HDAvatarEditer
{
	public class DmapBoneLoaderWorker : ResLoaderWorkerBase<LoaderWorkerInfo, DmapBoneResult>
	{
        /*! \brief 当前加载器类型 */
        public override LoadResType LoaderType
		{
			get
			{
				return LoadResType.DmapBoneXml;
			}
		}

        public DmapBoneLoaderWorker(LoaderWorkerInfo InInfo, CharacterBase InOwner, System.Action<string> Finished) : base(InInfo, InOwner, Finished)
        {
        }

        public DmapBoneLoaderWorker() : base()
        {
        }

        public override void LoadResinfo()
        {
            ResId OutMatchedResid;
            // A local match replaces InputData.Resid and is loaded at once without a file size.
            var isExist = ResourceFactory.CheckDmapBone(InputData.Resid, Owner.CharacterStyle, Owner.CharacterLodLevel, out OutMatchedResid);
            if (isExist)
            {
                InputData.Resid = OutMatchedResid;
                LoadAsset(InputData.Resid);
            }
            else
            {
                if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                {
                    HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName, "download_dmapBone_" + InputData.Resid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.DOWNLOAD);
                }

                HDAvartarModule.HDModuleHandle.ResMgr.LoadResByGuid(InputData.Resid, Owner.CharacterStyle, Owner.CharacterLodLevel, (result) =>
                {
                    // On a download error, the open timing record is closed with no size before
                    // FinishedDel reports the printable id, so failed downloads still end their
                    // record.
                    if (!string.IsNullOrEmpty(result.error))
                    {
                        if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                        {
                            HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(Owner.CharacterSerializedata.RoleName, "download_dmapBone_" + InputData.Resid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.DOWNLOAD, null);
                        }
                        FinishedDel("dmap骨骼配置表 下载失败！resid： " + InputData.Resid.GetidInfoforPrint());
                        return;
                    }
                    System.IO.FileInfo fi = new System.IO.FileInfo(result.CachePath);
                    // A missing cached file gives a size of 0 rather than null, so the timing
                    // records always receive a number on this path.
                    long fsize = fi.Exists ? fi.Length : 0;
                    if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                    {
                        HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(Owner.CharacterSerializedata.RoleName, "download_dmapBone_" + InputData.Resid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.DOWNLOAD, fsize);
                    }
                    // The loadable id comes from the download result's net guid and name, typed as
                    // an XML file.
                    var realid = new ResId(result.Netguid, result.ResName, RESTYPE.XmlFile.ToString());
                    LoadAsset(realid, fsize);
                });
            }
        }

        void LoadAsset(ResId resid, long? filesize=null)
        {
            if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
            {
                HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName, "load_dmapBone_" + resid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.LOAD);
            }
            ResourceFactory.LoadDmapBone(resid, (id, s, l, dmapboneinfo) =>
            {
                if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                {
                    HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(Owner.CharacterSerializedata.RoleName, "load_dmapBone_" + resid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.LOAD, filesize);
                }
                // After the load timing record closes, a new DmapBoneResult is built from the
                // callback's own id and bone list and assigned to OutputData as a whole, replacing
                // every earlier field.
                DmapBoneResult result = new DmapBoneResult();
                result.Resid = id;
                result.AdjustBones = dmapboneinfo;
                OutputData = result;
                FinishFile();

            }, HDAvartarModule.HDModuleHandle.IsLoadResChe, Owner.CharacterStyle, Owner.CharacterLodLevel);
        }

        /// <summary>
        /// Stores the bone table in the owner's DmapBoneAdjusts before the base class's finish step
        /// runs.
        /// </summary>
        protected override void FinishFile()
        {
            Owner.CacheData.DmapBoneAdjusts.UpdateData(OutputData);
            base.FinishFile();
        }
    }
}
