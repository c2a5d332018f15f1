/*
 * Loads the photo frame catalogue once, when the manager is constructed, from
 * PhotoFrame/pfconfig.json under the image frame path, and keys each entry by id. Each entry's
 * whole JSON object is kept as framedata, which the factory later hands to CompositePhotoFrame.
 * Lookups return an empty string or null for a missing id instead of throwing.
 */
using Autofac;
using LitJson;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace _3DPPT_IMAGE
{
    /// <summary>
    /// One catalogue entry. framedata is the full entry object, so its "frames" array travels with
    /// it.
    /// </summary>
    public class pfJsonData
    {
        public string id;
        public string name;
        public string thumburl;
        public JsonData framedata;
    }

    [Register]
    public class PhotoFrameManager
    {
        public int FrameCount
        {
            get
            {
                return dicConfig.Count;
            }
        }

        public PhotoFrameFactory pfFactory;
        public Dictionary<string, pfJsonData> dicConfig = new Dictionary<string, pfJsonData>();
        public PhotoFrameManager(PhotoFrameFactory factory)
        {
            pfFactory = factory;
            InitPhotoFrameConfig();
        }

        private void InitPhotoFrameConfig()
        {
            string cfpath = string.Format("{0}/PhotoFrame/pfconfig.json", Singleton<ImageCompInitialize>.Instance.imageFramePath);
            string cfStr = ReadConfigFile(cfpath);
            if (!string.IsNullOrEmpty(cfStr))
            {
                ParseConfigToDic(cfStr);
            }
        }

        /// <summary>
        /// On Windows the file is read from disk, and any read error is logged and yields an empty
        /// string. On other platforms the text comes from WWWUtility.LoadTextSync. An empty result
        /// leaves the catalogue empty.
        /// </summary>
        private string ReadConfigFile(string cfpath)
        {
            string cfStr = string.Empty;
            if (PlatformUtility.IsWindows)
            {
                if (!string.IsNullOrEmpty(cfpath) && File.Exists(cfpath))
                {
                    try
                    {
                        TextReader tr = new StreamReader(cfpath);
                        string readStr = tr.ReadToEnd();
                        tr.Close();
                        if (!string.IsNullOrEmpty(readStr))
                            cfStr = readStr;
                    }
                    catch (System.Exception e)
                    {
                        Log.LogErrorFormat("Open config file failed! Path:{0},ex:{1}", cfpath, e.Message);
                    }
                }
            }
            else
            {
                cfStr = WWWUtility.LoadTextSync(cfpath); 
            }
            return cfStr;
        }

        /// <summary>
        /// The config must be a JSON array of objects with id, name and thumburl. Dictionary.Add
        /// throws on a repeated id, so ids must be unique. thumburl is made into a full path:
        /// "a.png" becomes "{imageFramePath}/PhotoFrame/a.png".
        /// </summary>
        private void ParseConfigToDic(string strJson)
        {

            JsonData jdata = JsonMapper.ToObject(strJson); 
            string id = string.Empty;
            string name = string.Empty;
            string thumburl = string.Empty;
            pfJsonData data = null;
            for (int i = 0; i < jdata.Count; i++)
            {
                id = jdata[i]["id"].ToString();
                name = jdata[i]["name"].ToString();
                thumburl = jdata[i]["thumburl"].ToString();
                thumburl = string.Format("{0}/PhotoFrame/{1}", Singleton<ImageCompInitialize>.Instance.imageFramePath, thumburl);
                data = new pfJsonData();
                data.id = id;
                data.name = name;
                data.thumburl = thumburl;
                data.framedata = jdata[i];
                dicConfig.Add(id, data);
            }
        }

        /// <summary>
        /// Returns an empty string for a null, empty or unknown id.
        /// </summary>
        public string GetThumbUrlByFrameid(string id)
        {
            string thumburl = string.Empty;
            if (!string.IsNullOrEmpty(id))
            {
                if (dicConfig.ContainsKey(id))
                {
                    pfJsonData data = dicConfig[id];
                    if (data != null)
                    {
                        thumburl = data.thumburl;
                    }
                }
            }
            return thumburl;
        }

        /// <summary>
        /// Returns null for a null, empty or unknown id, which PhotoFrameCtrl treats as nothing to
        /// do.
        /// </summary>
        public pfJsonData GetPFJsonDataByid(string id)
        {
            pfJsonData data = null;
            if (!string.IsNullOrEmpty(id))
            {
                if (dicConfig.ContainsKey(id))
                {
                    data = dicConfig[id];
                }
            }
            return data;
        }
        static object locker = new object();
    }
}
