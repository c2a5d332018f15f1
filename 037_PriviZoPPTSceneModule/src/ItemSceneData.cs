/*
 * Exposes one scene's JSON object through typed properties that read and write its keys directly,
 * so the object and the properties never hold separate copies. Getters return null when a key is
 * absent, and GetJObject hands out the live object that ItemScene.Save serializes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace PriviZo.PPTSceneModule
{
    /// <summary>
    /// 场景数据
    /// </summary>
    public class ItemSceneData
    {
        private JObject _jObj;

        public ItemSceneData(JObject jObject)
        {
            // A null argument yields an empty object, so every accessor can index _jObj without a
            // null check.
            _jObj = jObject ?? new JObject();
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="jObject"></param>
        /// <returns></returns>
        public bool UpdateJObject(JObject jObject)
        {
            bool result = false;
            // A null argument keeps the current object and returns false. Otherwise the new object
            // replaces it wholesale, dropping values that were set through the properties on the
            // old one.
            if (jObject != null)
            {
                _jObj = jObject;
                result = true;
            }

            return result;
        }

        /// <summary>
        /// 获取原始数据
        /// </summary>
        /// <returns></returns>
        public JObject GetJObject()
        {
            return _jObj;
        }

        public JToken this[object key]
        {
            get { return _jObj[key]; }
            set { _jObj[key] = value; }
        }


        //字段从这开始 Scene
        public string Id
        {
            get => _jObj["Id"]?.ToString();
            set => _jObj["Id"] = value;
        }

        /// <summary>
        /// 唯一标识
        /// </summary>
        public string Guid
        {
            get => _jObj["Guid"]?.ToString();
            set => _jObj["Guid"] = value;
        }
        
        /// <summary>
        /// 包含物体的guid列表
        /// </summary>
        public List<string> PartGuids
        {
            // ToObject builds a new list on every read, so adding to the returned list changes
            // nothing in the JSON until the list is assigned back through the setter.
            get => _jObj["PartGuids"]?.ToObject<List<string>>();
            set => _jObj["PartGuids"] = new JArray(value);
        }
        
        /// <summary>
        /// type 本地、远程、本地+远程、动态加载
        /// </summary>
        public string LoadType
        {
            get => _jObj["LoadType"]?.ToString();
            set => _jObj["LoadType"] = value;
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get => _jObj["Name"]?.ToString();
            set => _jObj["Name"] = value;
        }
    }
}
