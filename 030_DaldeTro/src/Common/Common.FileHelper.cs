/*
 * Reads a JSON file into a LitJson JsonData, choosing how by platform: on Android it goes through
 * a WWW request, and elsewhere it reads the file directly with File.ReadAllText. The WWW path
 * keeps pending requests in a static map keyed by the full path. LoadWWW starts a request,
 * IsWwwLoadFinish polls it, LoadDataFromWww parses the text, and ClearWwwContent disposes the
 * request and drops it from the map. Every failure is logged and returns the object from
 * JsonDataExtensions.CreateEmptyObj rather than null, so callers never need a null check.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using LitJson;

namespace DaldeTro.Common
{
    public static class FileHelper
    {
        public enum PathType
        {
            Resources,
            UserData,       // 可读可写，旧包会删除
            StreamingAssets,
            StreamingAssetsFile,
        }

        private class WWWInfo
        {
            public WWW objWWW;
        }

        /// <summary>
        /// Pending WWW requests keyed by the exact path string given to LoadFileData; an entry is
        /// removed only after its text parses successfully.
        /// </summary>
        private static Dictionary<string, WWWInfo> s_mapWwwContent = new Dictionary<string, WWWInfo>();

        public static JsonData LoadFileData(string strFullPath)
        {
            // Android's StreamingAssets path is a jar:file URL inside the package that File cannot
            // open, so on that platform the file is read as a WWW request.
            if (Application.platform == RuntimePlatform.Android)
            {
                return ReadFileWWW(strFullPath);
            }

            return ReadFileStream(strFullPath);
        }

        private static JsonData ReadFileWWW(string strFullPath)
        {
            // Blocks the calling thread, polling in a tight loop until the request is done or 30
            // real-time seconds pass. For example, a start at 2.0s gives up once
            // realtimeSinceStartup is past 32.0s.
            const float TIME_OUT = 30f;
            float fStartTime = Time.realtimeSinceStartup;
            LoadWWW(strFullPath);
            while (!IsWwwLoadFinish(strFullPath))
            {
                if (Time.realtimeSinceStartup > fStartTime + TIME_OUT)
                {
                    Debug.LogError(string.Format("ReadFileWWW fail, FullPath={0}, TimeOut={1}", strFullPath, TIME_OUT));
                    // The timed-out request stays in the map, so a later call for the same path
                    // finds the key in LoadWWW and keeps polling that same request.
                    return JsonDataExtensions.CreateEmptyObj();
                }
            }
            return LoadDataFromWww(strFullPath);
        }

        private static JsonData ReadFileStream(string strFullPath)
        {
            try
            {
                if (strFullPath.Contains("file://"))
                {
                    strFullPath = strFullPath.Replace("file://", "");
                }
                JsonData tJson = JsonMapper.ToObject(File.ReadAllText(strFullPath));
                // A result of type None means the text held no JSON value, so it is treated like a
                // parse failure.
                if (tJson.GetJsonType() == JsonType.None)
                {
                    Debug.LogError("Wrong file format! Path:" + strFullPath);
                    return JsonDataExtensions.CreateEmptyObj();
                }
                return tJson;
            }
            catch (System.Exception)
            {
                Debug.LogError("Wrong file format! Path:" + strFullPath);
                return JsonDataExtensions.CreateEmptyObj();
            }
        }

        private static void LoadWWW(string strFullPath)
        {
            // A known path is never requested twice; the existing request, finished or not, is
            // reused.
            if (s_mapWwwContent.ContainsKey(strFullPath))
            {
                return;
            }
            WWWInfo tChange = new WWWInfo();
            s_mapWwwContent[strFullPath] = tChange;
            string strWwwPath;
            if (strFullPath.Contains("jar:file") || strFullPath.Contains("file://"))
            {
                if (strFullPath.Contains("jar:file") || strFullPath.Contains("file://"))
                {
                    strWwwPath = strFullPath;
                }
                else
                {
                    strWwwPath = "file://" + strFullPath;
                }
            }
            else
            {
                strWwwPath = "file://" + strFullPath;
            }
            tChange.objWWW = new WWW(strWwwPath);
        }

        private static bool IsWwwLoadFinish(string strFullPath)
        {
            WWWInfo tChange;
            if (!s_mapWwwContent.TryGetValue(strFullPath, out tChange))
            {
                return false;
            }
            if (null == tChange.objWWW)
            {
                return false;
            }
            if (!tChange.objWWW.isDone)
            {
                return false;
            }
            // A request that failed still counts as finished, so the wait loop stops and
            // LoadDataFromWww decides what to return.
            if (!string.IsNullOrEmpty(tChange.objWWW.error))
            {
                Debug.LogError(tChange.objWWW.error);
                return true;
            }
            return true;
        }

        private static bool ClearWwwContent(string strFullPath)
        {
            WWWInfo tChange;
            if (!s_mapWwwContent.TryGetValue(strFullPath, out tChange))
            {
                return false;
            }
            if (null != tChange.objWWW)
            {
                // Disposing releases the request's resources before the map entry is dropped.
                tChange.objWWW.Dispose();
            }
            s_mapWwwContent.Remove(strFullPath);
            return true;
        }

        private static WWWInfo GetWwwContent(string strFullPath)
        {
            WWWInfo tChange;
            if (!s_mapWwwContent.TryGetValue(strFullPath, out tChange))
            {
                return null;
            }
            return tChange;
        }

        private static JsonData LoadDataFromWww(string strFullPath)
        {
            JsonData tJson = JsonDataExtensions.CreateEmptyObj();
            try
            {
                if (!IsWwwLoadFinish(strFullPath))
                {
                    return tJson;
                }
                WWWInfo tChange = GetWwwContent(strFullPath);
                if (null == tChange || null == tChange.objWWW)
                {
                    return tJson;
                }
                if (tChange.objWWW.text == null)
                {
                    return tJson;
                }
                tJson = JsonMapper.ToObject(tChange.objWWW.text);
                if (tJson.GetJsonType() == JsonType.None)
                {
                    throw new JsonException("Wrong file format!");
                }
                // The entry is cleared only after a good parse; on a parse error or exception it
                // stays cached, and a repeat call reparses the same finished request.
                ClearWwwContent(strFullPath);
                return tJson;
            }
            catch (System.Exception ex)
            {
                Debug.LogErrorFormat("LoadDataFromWww [{0}] failed, exception:\n{1}", strFullPath, ex.ToString());
                return tJson;
            }
        }

        public class HoldDataTime
        {
            public PathType ePathType;
            public string strFullPath;
            public float fHoldTime;
        }
    }
}
