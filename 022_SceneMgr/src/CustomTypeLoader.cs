/*
 * Lazily builds one CustomTypeLoader that reads factory descriptions from Scene/FactoryConfig.xml
 * under the streaming assets folder. It answers FactoryInfo lookups by scene node type or by file
 * name. If deserialization returns null, a built-in list of FactoryInfo entries is used instead.
 * The Instance getter calls Init right after construction, and InitStorage runs on whichever
 * storage was chosen before any lookup can happen.
 */
namespace SceneMgr
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using System.Xml.Serialization;
    /// <summary>
    ///  解析达人Id的xml,主要用来处理使用GameFramewrok创建场景节点时返回对象与3DPP使用的返回对象不同问题
    /// </summary>
    internal class CustomTypeLoader
    {
        /// <summary>
        /// volatile makes a write to the singleton from one thread visible to other threads reading
        /// it outside the lock.
        /// </summary>
        private static volatile CustomTypeLoader instance;
        private static readonly object locker = new object();

        public CustomTypeLoader() { }

        /// <summary>
        /// 静态属性
        /// </summary>
        public static CustomTypeLoader Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        // Init runs inside the lock, so the XML has been read by the time the
                        // instance is first returned.
                        instance = new CustomTypeLoader();
                        instance.Init();
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Guards Init so that a second call on the same instance returns without reading the XML
        /// again.
        /// </summary>
        private bool isInited = false;

        /// <summary>
        /// Static, so it is shared by every instance; Init on any new instance overwrites it.
        /// </summary>
        private static FactoryStorage factoryStroage;
        internal void Init()
        {
            if (isInited)
            {
                return;
            }
            
            isInited = true;
            string path = Application.streamingAssetsPath + "/" + "Scene/FactoryConfig.xml";

            // A null result is treated as a missing file: a warning is logged and the default list
            // below is built in its place.
            factoryStroage = Xmlserializer.Deserialize<FactoryStorage>(path);
            if (factoryStroage == null)
            {
                Logger.LogWarning("Can't Find FactoryConfig.xml !");
                factoryStroage = new FactoryStorage();
                // Each entry pairs a Type key with a module name and its editor and runtime
                // folders.
                factoryStroage.FactoryInfos = new List<FactoryInfo>()
                {
                    new FactoryInfo(){EditorPath="/Plugins", ModuleName="CalsaVo.dll", RuntimePath="/Managed" , Type="_3DPPT" },
                    new FactoryInfo(){EditorPath="/Plugins", ModuleName="HDAvatarPlugin.dll", RuntimePath="/Managed" , Type="Character" },
                    new FactoryInfo(){EditorPath="/Plugins", ModuleName="UIEditor.dll", RuntimePath="/Managed" , Type="GUI" },
                    new FactoryInfo(){EditorPath="/Plugins", ModuleName="AnimalModule.dll", RuntimePath="/Managed" , Type="Animal" },
                    new FactoryInfo(){EditorPath="/Plugins", ModuleName="3DPEffectAdapter.dll", RuntimePath="/Managed" , Type="Effect" },
                    new FactoryInfo(){EditorPath="/Plugins", ModuleName="PanoramaFactory.dll", RuntimePath="/Managed" , Type="Panorama" },
                    new FactoryInfo(){EditorPath="/Plugins", ModuleName="TerrainModulePlugin.dll", RuntimePath="/Managed" , Type="VoxelTerrain" },
                    new FactoryInfo(){EditorPath="/Plugins", ModuleName="WeatherModule.dll", RuntimePath="/Managed" , Type="Environment" },                   
                };
               
            }

            // Indexing runs after either branch, so lookups work the same for XML-loaded and
            // default entries.
            factoryStroage.InitStorage();
            return;
        }

        public FactoryInfo FindFactory(SceneNodeType type)
        {
            // The key passed is the enum member's name as produced by ToString, so the Type
            // strings in the storage must match those names.
            return factoryStroage.GetFactoryBySceneNodeType(type.ToString());
        }

        public FactoryInfo FindFactory(string fileName)
        {
            return factoryStroage.GetFactoryByFileName(fileName);
        }

        

    }
}
