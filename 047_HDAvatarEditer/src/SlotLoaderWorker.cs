/*
 * Loads a slot plugin for a character: a bundle whose GameObject is the plugin and whose XML
 * TextAsset configures it. LoadResinfo takes a locally resolved id from CheckAsset, or downloads
 * by guid first. LoadAsset then loads the bundle, AnalyseAssets separates the GameObject from the
 * XML config, and the pair is stored in the owner's SlotReses. Download failures and empty bundles
 * end the worker through FinishedDel with a message.
 */
using System.IO;
using System.Xml;
using UnityEngine;

namespace HDAvatarEditer
{
    /// <summary>
    /// Cache entry pairing the plugin object with its parsed PLUGIN_CONFIG.
    /// </summary>
    public struct SlotResultInfo : IResCache
    {
        public ResId Resid { get; set; }

        public GameObject slotobj;
        public PLUGIN_CONFIG SlotConfig;

        public ResToLoaderInfo GetLoaderInfo()
        {
            return new ResToLoaderInfo() { LoaderName = typeof(SlotLoaderWorker).FullName, resid = Resid };
        }
    }

    public class SlotLoaderWorker : ResLoaderWorkerBase<LoaderWorkerInfo, SlotResultInfo>
    {
        public override LoadResType LoaderType
        {
            get
            {
                return LoadResType.Slot;
            }
        }

        public SlotLoaderWorker(LoaderWorkerInfo InInfo, CharacterBase InOwner, System.Action<string> Finished) : base(InInfo, InOwner, Finished)
        {
        }

        public SlotLoaderWorker()
        {

        }

        /// <summary>
        /// Scans every asset without stopping, so when there are several matches the last
        /// GameObject and the last XML that parses are the ones kept. If assets is null, it returns
        /// early and leaves plugin and config as the caller passed them.
        /// </summary>
        protected void AnalyseAssets(object[] assets, ref GameObject plugin, ref PLUGIN_CONFIG config)
        {
            if (assets == null)
                return;

            XmlDocument xmldc = null;
            for (int j = 0; j < assets.Length; j++)
            {
                // Null entries are skipped.
                if (assets[j] == null)
                    continue;
                // Matches on the runtime type name, for example UnityEngine.GameObject or
                // UnityEngine.TextAsset, using substring checks.
                string type = assets[j].GetType().ToString();
                if (type.Contains("GameObject"))
                    plugin = assets[j] as GameObject;
                
                else if (type.Contains("TextAsset"))
                {
                    // TextAsset.ToString yields the asset's text, which is then parsed as XML.
                    string xmlstr = assets[j].ToString();

                    try
                    {
                        XmlDocument xmlDocument = new XmlDocument();
                        // With no resolver set, the parse does not fetch external entities or
                        // DTDs.
                        xmlDocument.XmlResolver = null;
                        xmlDocument.LoadXml(xmlstr);

                        xmldc = xmlDocument;
                    }
                    catch (System.Exception ex)
                    {
                        // XML that fails to parse is logged and skipped, and any document parsed
                        // earlier is kept.
                        Debug.Log(ex.Message);
                        continue;
                    }
                }
            }

            // The config is rebuilt here on every call; if no XML parsed, LoadXml receives null.
            config = new PLUGIN_CONFIG();

            config.LoadXml(xmldc);
        }
        /// <summary>
        /// 下载时，存储信息到inputData里面，后续直接用到即可
        /// </summary>
        public override void LoadResinfo( )
        {
            // When CheckAsset succeeds, the resolved id replaces the input id and the download is
            // skipped.
            ResId id = new ResId();
            var b = ResourceFactory.CheckAsset(InputData.Resid, Owner.CharacterStyle, Owner.CharacterLodLevel, out id);
            if (b)
            {
                InputData.Resid = id;
                LoadAsset(InputData.Resid);
            }
            else
            {
                // 下载发型插件资源
                if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                {
                    HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName,
                        "download_" + InputData.Resid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.DOWNLOAD);
                }


                HDAvartarModule.HDModuleHandle.ResMgr.LoadResByGuid(InputData.Resid, Owner.CharacterStyle, Owner.CharacterLodLevel, result =>
                 {
                     // Download errors report the input id and the error text, and nothing is
                     // cached.
                     if (!string.IsNullOrEmpty(result.error))
                     {
                         //下载失败，记录二进制资源错误内容 
                         string loadErr = string.Format("下载slot resid:  {0} 失败，失败原因： {1}", InputData.Resid.GetidInfoforPrint(), result.error);
                         FinishedDel(loadErr);
                         return;
                     }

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

                    // The bundle id is built from the downloaded guid and name with the asset
                    // bundle type.
                    ResId resid = new ResId(result.Netguid, result.ResName, "assetbundle");

                     LoadAsset(resid, filesize);
                 });
            }

        }
        void LoadAsset(ResId Slotinstid, System.Int64? filesize = null)
        {
           
            if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
            {
                HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName, "load_" + Slotinstid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.LOAD);
            }

            ResourceFactory.LoadAsset(Slotinstid, (guid, style, lod, objs) =>
            {

                // Null or empty bundles fail, and the message uses the id handed back to the
                // callback.
                if (objs == null || objs.Length == 0)
                {

                    //资源包编译有误...
                    string loadErr = string.Format("加载 resid： {0} 失败！", guid.GetidInfoforPrint());

                    FinishedDel(loadErr);
                    return;
                }
                GameObject inst = null;
                PLUGIN_CONFIG config = new PLUGIN_CONFIG();

                // inst stays null if the bundle has no GameObject; that case is not treated as an
                // error.
                AnalyseAssets(objs, ref inst, ref config);



                if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                {
                    HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(Owner.CharacterSerializedata.RoleName,
                        "load_" + Slotinstid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.LOAD, filesize);
                }

                // Both parts and the loaded id are written before FinishFile stores them in
                // SlotReses.
                OutputData.slotobj = inst;
                OutputData.SlotConfig = config;
                OutputData.Resid = Slotinstid;
                FinishFile();

            }, HDAvartarModule.HDModuleHandle.IsLoadResChe, Owner.CharacterStyle, Owner.CharacterLodLevel);

        }
        protected override void FinishFile()
        {
            Owner.CacheData.SlotReses.UpdateData(OutputData);
            base.FinishFile();
        }
    }
}
