/*
 * Reads and writes text and LitJson data on disk, and turns every caught failure into a logged
 * error and a fallback value instead of an exception. All writes go through WriteStringToFile,
 * which creates a missing directory and replaces any existing file. JSON writes serialise the data
 * first and then reuse that method. Reads return an empty JSON object or an empty string when the
 * file is missing, empty, unparseable or unreadable.
 */
using System;
using System.IO;
using LitJson;
using UnityEngine;

namespace  Common.Scripts
{
    using JsonData = LitJson.JsonData;
    public static class RWJson
    {
        public static bool WriteStringToFile(string path, string text)
        {
            string fullPath = "";
            try
            {
                // The path is resolved here so the catch block can log both paths. If resolution
                // itself throws, the log shows an empty resolved path.
                fullPath = Path.GetFullPath(path);
                string dir = Path.GetDirectoryName(fullPath);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                // FileMode.Create truncates an existing file, so afterwards the file holds only
                // the text followed by the line terminator that WriteLine adds.
                FileStream fsWrite = new FileStream(path, FileMode.Create, FileAccess.Write); 
                StreamWriter swWriter = new StreamWriter(fsWrite);  
                swWriter.WriteLine(text);  
                swWriter.Close();  
                fsWrite.Close();  
                swWriter.Dispose();  
                fsWrite.Dispose();
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("WriteStringToFile fail, file=[{0}]->[{1}], Exception msg:[{2}]", path, fullPath, e.ToString()));
                return false;
            }
        }
        public static bool WriteToFile(JsonData objData, string strPath)
        {
            return WriteStringToFile(strPath, objData.ToJson());
        }
        public static JsonData ReadFromFile(string strPath)
        {
            JsonData emptyObj = JsonDataExtensions.CreateEmptyObj(); ;
            try
            {
                if (!File.Exists(strPath))
                {
                    return emptyObj;
                }
                StreamReader sr = new StreamReader(strPath);
                string originalJson = sr.ReadToEnd();
                sr.Close();
                //如果读取之后内容为空，显示为空，否则显示原文  
                if (string.IsNullOrEmpty(originalJson))
                {
                    return emptyObj; 
                }
                // JsonMapper throws on malformed text, and the catch below turns that into a
                // logged error and the empty object.
                JsonData data = JsonMapper.ToObject(originalJson); 
                if(data == null)
                {
                    return emptyObj; 
                }
                return data; 
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("ReadFromFile {0} failed!, Exception:{1}", strPath, e.ToString());
            }
            return emptyObj; 
        }
        /// <summary>
        /// Follows the same fallback rules as ReadFromFile but returns the raw text unparsed.
        /// string.Empty stands for a missing, empty or unreadable file.
        /// </summary>
        public static string ReadStringFromFile(string strPath)
        {
            try
            {
                if (!File.Exists(strPath))
                {
                    return string.Empty;
                }
                StreamReader sr = new StreamReader(strPath); 
                string originalJson = sr.ReadToEnd();
                sr.Close();
                //如果读取之后内容为空，显示为空，否则显示原文  
                if (string.IsNullOrEmpty(originalJson))
                {
                    return string.Empty;
                }
                return originalJson;
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("ReadFromFile {0} failed!, Exception:{1}", strPath,e.ToString());
            }
            return string.Empty; 
        }
    }
}
