/*
 * Saves a list of cached resource entries to ResCacheData.xml and loads them back, using the
 * element names in XMLKey in both directions. WriteResCacheToXML builds one Data element per entry
 * under a single ResCacheDatas root. ReadResCacheFromXML rebuilds the entries by looking up each
 * child by name, so child order does not matter. Both methods report problems through their
 * returned string instead of throwing. Times and flags are written in the text forms the private
 * parsers expect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

namespace GarreLor {
    /// <summary>
    /// Element names shared by the writer and the reader; renaming one stops that field from being
    /// read out of files already saved.
    /// </summary>
    class XMLKey {
       /// <summary>
       /// 文件缓存Nodes
       /// </summary>
        public const string ResCacheDatas = "ResCacheDatas";
        //单个资源DataNode
        public const string Data = "Data";

        public const string TaskID = "TaskID";
        public const string ResID = "ResID";
        public const string LodValue = "LodValue";
        public const string Category = "Category";
        public const string Platform = "Platform";
        public const string FilePath = "FilePath";
        public const string Version = "Version";
        public const string CreateTime = "CreateTime";
        public const string MD5Code = "MD5";
        
        public const string IsLogo = "IsLogo";
        public const string IsLocal = "IsLocal";
        public const string Style = "Style";
    }
    class ResCacheXmlParse {
        private const string XMLFile = "ResCacheData.xml";
        /// <summary>
        /// 构造
        /// </summary>
        public ResCacheXmlParse() {
        }
        /// <summary>
        /// 写文件缓存到XML中
        /// </summary>
        /// <param name="destPath"></param>
        /// <param name="listResCache"></param>
        /// <returns></returns>
        public string WriteResCacheToXML(string destPath,List<ResCacheData> listResCache) {
            // Stays empty unless an exception is caught, in which case it carries that exception's
            // message.
            string strError = "";
            // 创建一个xml对象,加载xml文档
            try {
                XmlDocument xmlDoc = new XmlDocument();
                XmlElement xmlResCaches = xmlDoc.CreateElement(XMLKey.ResCacheDatas);

                for (int i=0;i< listResCache.Count;i++) {
                    ResCacheData resCache = listResCache[i];

                    // 创建节点Node
                    XmlElement xmlNode = xmlDoc.CreateElement(XMLKey.Data);
                    
                    // 向节点添加子节点
                    SetDataNode(xmlDoc, xmlNode, XMLKey.TaskID, resCache.m_TaskID);
                    SetDataNode(xmlDoc, xmlNode, XMLKey.ResID, resCache.m_ResID);
                    SetDataNode(xmlDoc, xmlNode, XMLKey.LodValue, resCache.m_LodValue);
                    SetDataNode(xmlDoc, xmlNode, XMLKey.Style, resCache.m_Style);
                    SetDataNode(xmlDoc, xmlNode, XMLKey.Category, resCache.m_Category);
                    SetDataNode(xmlDoc, xmlNode, XMLKey.Platform, resCache.m_Platform);
                    SetDataNode(xmlDoc, xmlNode, XMLKey.FilePath, resCache.m_FilePath);
                    SetDataNode(xmlDoc, xmlNode, XMLKey.Version, resCache.m_Version);
                    // Written with millisecond precision, in the same pattern that
                    // GetDateTimeValue gives its parser.
                    SetDataNode(xmlDoc, xmlNode, XMLKey.CreateTime, resCache.m_CreateTime.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                    SetDataNode(xmlDoc, xmlNode, XMLKey.MD5Code, resCache.m_MD5);
                    // bool.ToString yields "True" or "False", and "False" is the only text
                    // GetBoolValue reads as false.
                    SetDataNode(xmlDoc, xmlNode, XMLKey.IsLogo, resCache.m_IsLogo.ToString());
                    SetDataNode(xmlDoc, xmlNode, XMLKey.IsLocal, resCache.m_IsLocal.ToString());
                    
                    xmlResCaches.AppendChild(xmlNode);
                }

                xmlDoc.AppendChild(xmlResCaches);

                // 保存创建好的xml文档
                string path = GetXmlFilePath(destPath);
                // Save replaces any existing file at that path with the full list, so entries left
                // out of listResCache are dropped.
                xmlDoc.Save(path);

            } catch (System.Exception e) {
                strError = e.Message;
            }
            return strError;
        }

        /// <summary>
        /// 资源本地缓存下载信息的读取
        /// </summary>
        /// <param name="srcPath"></param>
        /// <param name="listResCache"></param>
        /// <returns></returns>
        public string ReadResCacheFromXML(string srcPath, out List<ResCacheData> listResCache) {
            string strError = "";
            // The out list is created first, so callers get an empty list rather than null when
            // the file is missing or reading fails; after a failure partway through, it keeps the
            // entries added before the error.
            listResCache = new List<ResCacheData>();
            string path = GetXmlFilePath(srcPath);
            if (!File.Exists(path)) {
                return "资源缓存信息文件不存在";
            }
                 
            try {
                string defPf = GetDefaultPlatform().ToString();
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, the loader does not fetch external resources such as
                // referenced DTDs.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(path);

                // If the root is not named ResCacheDatas, this is null and the loop throws, which
                // the catch turns into an error message.
                XmlNode root = xmlDoc.SelectSingleNode(XMLKey.ResCacheDatas);
                foreach (XmlElement xe in root.ChildNodes) {
                    ResCacheData resCache = new ResCacheData();
                    resCache.m_TaskID = GetCacheNode(xe, XMLKey.TaskID);
                    resCache.m_ResID = GetCacheNode(xe, XMLKey.ResID);
                    resCache.m_LodValue = GetCacheNode(xe, XMLKey.LodValue);
                    resCache.m_Style = GetCacheNode(xe, XMLKey.Style);
                    resCache.m_Category = GetCacheNode(xe, XMLKey.Category);
                    // Only entries whose category is NONE keep their stored platform; every other
                    // entry is stamped with the platform the app is running on now.
                    if (resCache.m_Category == FileCategory.NONE.ToString()) {
                        resCache.m_Platform = GetCacheNode(xe, XMLKey.Platform);
                    } else {
                        resCache.m_Platform = defPf;
                    }
                    resCache.m_FilePath = GetCacheNode(xe, XMLKey.FilePath);
                    resCache.m_Version = GetCacheNode(xe, XMLKey.Version);
                    // A missing CreateTime reads as an empty string, which Convert.ToDateTime
                    // rejects, so the whole read stops with that error.
                    resCache.m_CreateTime = GetDateTimeValue(GetCacheNode(xe, XMLKey.CreateTime));
                    resCache.m_MD5 = GetCacheNode(xe, XMLKey.MD5Code);
                    resCache.m_IsLogo = GetBoolValue(GetCacheNode(xe, XMLKey.IsLogo));
                    resCache.m_IsLocal = GetBoolValue(GetCacheNode(xe, XMLKey.IsLocal));
                    
                    listResCache.Add(resCache);
                }

            } catch (System.Exception e) {
                strError = e.Message;
            }
            return strError;
        }

        /// <summary>
        /// Plain concatenation with no separator, so destPath must end with one: "cache/" gives
        /// "cache/ResCacheData.xml".
        /// </summary>
        public string GetXmlFilePath(string destPath) {
            return destPath + XMLFile;
        }

        /// <summary>
        /// 设置节点DataNode
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <param name="xmlNode"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        private void SetDataNode(XmlDocument xmlDoc, XmlElement xmlNode, string key, string value) {
            XmlElement xe = xmlDoc.CreateElement(key);
            xe.InnerText = value;
            xmlNode.AppendChild(xe);
        }

        /// <summary>
        /// Returns the inner text of the first child named key, or an empty string when there is
        /// none, so absent fields never come back null.
        /// </summary>
        private string GetCacheNode(XmlElement xmlNode, string key) {
            string value = "";
            var test = xmlNode.SelectSingleNode(key);
            if (test != null) {
                return test.InnerText;

            }
            return value;
        }

        /// <summary>
        /// 获取布尔值
        /// </summary>
        /// <param name="strBOOL"></param>
        /// <returns></returns>
        private bool GetBoolValue(string strBOOL) {
            // Only the exact text "False" gives false; "false", an empty string from a missing
            // node, or anything else gives true.
            if (strBOOL == "False") {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取时间值
        /// </summary>
        /// <param name="strTime"></param>
        /// <returns></returns>
        private DateTime GetDateTimeValue(string strTime) {
            System.Globalization.DateTimeFormatInfo format = new System.Globalization.DateTimeFormatInfo();
            // Parsing uses this provider, whose short date pattern is set to the pattern
            // WriteResCacheToXML writes with.
            format.ShortDatePattern = "yyyy-MM-dd HH:mm:ss.fff";
            return Convert.ToDateTime(strTime, format);
        }

        /// <summary>
        /// 获取当前平台
        /// </summary>
        /// <returns></returns>
        private Platform GetDefaultPlatform() {
            // Android, PS4 and iPhone map directly, the macOS editor and player also count as IOS,
            // and every other runtime, Windows included, falls back to WINDOWS.
            if(Application.platform == RuntimePlatform.Android) {
                return Platform.ANDROID;
            }
            else if (Application.platform == RuntimePlatform.PS4) {
                return Platform.PS4;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer || 
                     Application.platform == RuntimePlatform.OSXEditor||
                     Application.platform == RuntimePlatform.OSXPlayer) {
                return Platform.IOS;
            }
            return Platform.WINDOWS;
        }
    }
}
