/*
 * Keeps the set of guids to preload both in a static dictionary and in Preload.config, an XML file
 * in persistent data. The file has a Resource root element with item children, each carrying a
 * guid attribute. The first access to singleton creates the dictionary and fills it from the file.
 * AddConfig and DelConfig change the dictionary first and then rewrite the file through
 * ConfigHelper, which reloads and saves the whole document on each call.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;
using System.IO;
using AgentSystem;

namespace ActionSystemShell
{
    public class AgentSystemPreLoad
    {
        static AgentSystemPreLoad _instance = null;
        /// <summary>
        /// The dictionary must exist before LoadConfig, because ConfigHelper adds into it. Since
        /// mConfigDict is public and static, reading it before singleton is touched gives null.
        /// </summary>
        public static AgentSystemPreLoad singleton
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AgentSystemPreLoad();
                    mConfigDict = new Dictionary<string, PreLoadConfig>();
                    _instance.LoadConfig();
                }
                return _instance;
            }
        }

        private string PersiPath
        {
            get
            {
                return Application.persistentDataPath;
            }
        }

        private string ConfigFile
        {
            get
            {
                return Application.persistentDataPath + "/" + ConfigName;
            }
        }

        public static Dictionary<string, PreLoadConfig> mConfigDict;

        public const string ConfigName = "Preload.config";

        public void LoadConfig()
        {
            ConfigHelper.LoadConfig(ConfigFile, mConfigDict);
        }

        public Dictionary<string, PreLoadConfig> GetAll()
        {
            return mConfigDict;
        }

        /// <summary>
        /// Guids are trimmed, so " a1 " is stored as "a1". It returns false for null, blank or
        /// already present guids, and only a true result writes to the file.
        /// </summary>
        public bool AddConfig(string guid)
        {
            PreLoadConfig tmp = null;
            if (string.IsNullOrEmpty(guid))
            {
                return false;
            }

            guid = guid.Trim();
            if (string.IsNullOrEmpty(guid))
            {
                return false;
            }

            if (mConfigDict.TryGetValue(guid, out tmp))
            {
                return false;
            }

            tmp = new PreLoadConfig();
            tmp.guid = guid;
            mConfigDict.Add(guid, tmp);

            ConfigHelper.AddConfig(ConfigFile, tmp);
            return true;
        }

        /// <summary>
        /// Applies the same trimming as AddConfig; an unknown guid returns false and leaves the
        /// file untouched.
        /// </summary>
        public bool DelConfig(string guid)
        {
            PreLoadConfig tmp = null;
            if (string.IsNullOrEmpty(guid))
            {
                return false;
            }

            guid = guid.Trim();
            if (string.IsNullOrEmpty(guid))
            {
                return false;
            }

            if (mConfigDict.TryGetValue(guid, out tmp))
            {
                mConfigDict.Remove(guid);
                ConfigHelper.DelConfig(ConfigFile, tmp);
                return true;
            }

            return false;
        }
        
    }

    public class PreLoadConfig
    {
        public string guid;
    }
    
    class ConfigHelper
    {
        /// <summary>
        /// A missing file leaves dict as it is, and a load error is only logged. Each item is added
        /// with dict.Add, so a guid repeated in the file throws, as does an item without a guid
        /// attribute.
        /// </summary>
        public static void LoadConfig(string xmlFilePath, Dictionary<string, PreLoadConfig> dict)
        {
            XmlDocument doc = new XmlDocument();
            FileInfo fileInfo = new FileInfo(xmlFilePath);

            if (!fileInfo.Exists)
            {
                return;
            }

            try
            {
                doc.Load(xmlFilePath);

            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }

            XmlNodeList nodeList = doc.SelectNodes("/Resource/item");
            if (nodeList != null)
            {
                foreach (XmlNode node in nodeList)
                {
                    string guid = node.Attributes["guid"].Value;
                    PreLoadConfig config = new PreLoadConfig();
                    config.guid = guid;
                    dict.Add(guid, config);
                }
            }


        }

        /// <summary>
        /// A Resource root is created when the file is missing or held none. The item is appended
        /// without a duplicate check, which AgentSystemPreLoad.AddConfig does before calling.
        /// </summary>
        public static void AddConfig(string xmlFilePath, PreLoadConfig config)
        {
            XmlDocument doc = new XmlDocument();
            FileInfo fileInfo = new FileInfo(xmlFilePath);

            if (fileInfo.Exists)
            {
                try
                {
                    doc.Load(xmlFilePath);

                }
                catch (Exception e)
                {
                    Debug.LogWarning(e);
                }

            }

            XmlNode resNode = doc.SelectSingleNode("Resource");
            if (resNode == null)
            {
                resNode = doc.CreateElement("Resource");
                doc.AppendChild(resNode);
            }

            XmlNode node = doc.CreateElement("item");
            XmlAttribute attr = doc.CreateAttribute("guid");
            attr.Value = config.guid;
            node.Attributes.Append(attr);
            resNode.AppendChild(node);

            doc.Save(xmlFilePath);
            return;
        }

        /// <summary>
        /// Unlike AddConfig, a load error here is not caught. Only the first item whose guid
        /// matches is removed, and the file is saved even when nothing matched.
        /// </summary>
        public static void DelConfig(string xmlFilePath, PreLoadConfig config)
        {
            XmlDocument doc = new XmlDocument();
            FileInfo fileInfo = new FileInfo(xmlFilePath);

            if (fileInfo.Exists)
            {
                doc.Load(xmlFilePath);
            }
            else
            {
                return;
            }

            XmlNode resNode = doc.SelectSingleNode("Resource");
            if (resNode != null)
            {
                XmlNode findNode = null;
                foreach(XmlNode node in resNode)
                {
                    string guid = node.Attributes["guid"].Value;
                    if (guid.Equals(config.guid))
                    {
                        findNode = node;
                        break;
                    }
                }

                if (findNode != null)
                {
                    resNode.RemoveChild(findNode);
                }

                doc.Save(xmlFilePath);
            }

            return;
        }
        
    }
}
