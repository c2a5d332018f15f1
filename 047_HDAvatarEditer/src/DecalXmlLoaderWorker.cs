/*
 * Loads a decal description from an XML resource for the owner's style and LOD and caches it in
 * Owner.CacheData.DecalXmlReses. CheckDecal is tried first. Without a local match, the file is
 * downloaded by guid and then loaded under an id typed as an XML file. LoadDecal parses it into a
 * nullable DecalInfo, and its value is copied into OutputData before FinishFile stores it.
 */
using UnityEngine;

namespace HDAvatarEditer
{
    public class DecalXmlLoaderWorker : ResLoaderWorkerBase<LoaderWorkerInfo,DecalXmlReseult>
	{ 
		public override LoadResType LoaderType
		{
			get
			{
				return LoadResType.Decalxml;
			}
		}

		public DecalXmlLoaderWorker(LoaderWorkerInfo InData, CharacterBase InOwner, System.Action<string> Finished) : base(InData, InOwner, Finished)
		{
		}

		public DecalXmlLoaderWorker() : base()
		{
		}

		public override void LoadResinfo()
		{
            ResId OutMatchedResid;
            // A matching local decal for the owner's style and LOD replaces InputData.Resid and is
            // loaded without a file size.
            var isExist = ResourceFactory.CheckDecal(InputData.Resid, Owner.CharacterStyle, Owner.CharacterLodLevel, out OutMatchedResid);
            if (isExist)
            {
                InputData.Resid = OutMatchedResid;
                LoadAsset(InputData.Resid);
            }
            else
            {
                if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                {
                    HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName, "download_" + InputData.Resid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.DOWNLOAD);
                }
                HDAvartarModule.HDModuleHandle.ResMgr.LoadResByGuid(InputData.Resid, Owner.CharacterStyle, Owner.CharacterLodLevel, (result) =>
                {
                    // The download timing record is closed before the error check and with no
                    // size, so it ends whether or not the download failed.
                    if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                    {
                        HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(Owner.CharacterSerializedata.RoleName, "download_" + InputData.Resid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.DOWNLOAD, null);
                    }
                    if (!string.IsNullOrEmpty(result.error))
                    {
                        // Download failures are reported with the printable id, the owner's style
                        // and LOD, and the raw error; nothing is cached.
                        string error = string.Format("加载{0}失败！====（风格：{1}，精度：{2}）====错误： {3}", InputData.Resid.GetidInfoforPrint(), Owner.CharacterStyle, Owner.CharacterLodLevel, result.error);
                        FinishedDel(error);
                        return;
                    }
                    // The file size is measured only when the cache path exists, and is then
                    // handed to LoadAsset.
                    long? fsize = null;
                    if (!string.IsNullOrEmpty(result.CachePath) && System.IO.File.Exists(result.CachePath))
                    {
                        System.IO.FileInfo fi = new System.IO.FileInfo(result.CachePath);
                        fsize = fi.Length;
                    }
                    // The id to parse is rebuilt from the download result's net guid and resource
                    // name, typed as an XML file.
                    var tempid = new ResId(result.Netguid, result.ResName, RESTYPE.XmlFile.ToString());
                    LoadAsset(tempid, fsize);
                });
            }
		}

		void LoadAsset(ResId loadid, long? filesize=null)
		{
            if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
            {
                HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName, "load_" + loadid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.LOAD);
            }
			// LoadDecal delivers the decal as a nullable value. Null means the XML could not be
			// loaded, and the worker ends through FinishedDel with the local resource name, style
			// and LOD.
			ResourceFactory.LoadDecal(guid:loadid,onResourceLoaded: (id,s,l,decalinfo)=>
			{
				if (decalinfo==null)
				{
					string error = string.Format("加载xml文件{0}失败！====（风格：{1}，精度：{2}）====", loadid.LocalResName, Owner.CharacterStyle, Owner.CharacterLodLevel);
					FinishedDel(error);
					return;
				}
				// Only the inner value is stored; Resid is set after it to the id actually loaded.
				OutputData.info = decalinfo.Value;

                if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                {
                    HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(Owner.CharacterSerializedata.RoleName, "load_" + loadid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.LOAD,  null);
                }

                OutputData.Resid = loadid;

                FinishFile();

			}, HDAvartarModule.HDModuleHandle.IsLoadResChe,Owner.CharacterStyle,Owner.CharacterLodLevel);
		}

	    /// <summary>
	    /// Puts the decal result in the owner's DecalXmlReses before the base class's finish step
	    /// runs.
	    /// </summary>
	    protected override void FinishFile()
	    {
	        Owner.CacheData.DecalXmlReses.UpdateData(OutputData);
            base.FinishFile();
	    }
    }
}
