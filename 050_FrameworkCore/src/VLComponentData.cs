// VLEngine Component数据定义类
using System;
using UnityEngine;
using LitJson;

namespace FrameworkCore
{
    /// <summary>
    /// Holds one component's saved settings: an identity guid, the owning object's id string, type
    /// names and a LitJson parameter tree.
    /// </summary>
    public class VLComponentData
    {
        public string guid = string.Empty;
        public bool isEnable = true;
        public string vlGameObject = string.Empty;
        public string componentType = string.Empty; //VLComponentType
        public string scriptType = string.Empty;

        /// <summary>
        /// Parameter tree; while null, GetParamJson returns an empty string and GetJsonParamField
        /// returns null.
        /// </summary>
        private JsonData paramJson;
        public string GetParamJson()
        {
            return paramJson == null ? string.Empty : paramJson.ToJson();
        }
        
        public void SetParamJson(JsonData value)
        {
            paramJson = value;
        }


        /// <summary>
        /// Walks the keys in order, e.g. ("a","b") reads paramJson["a"]["b"]. Once a level is null
        /// the remaining keys are skipped and null is returned. With no keys it returns null, not
        /// the root.
        /// </summary>
        public JsonData GetJsonParamField(params string[] args)
        {
            JsonData paramField = null;
            JsonData temp = paramJson;
            foreach(var arg in args)
            {
                if (temp != null)
                {
                    paramField = temp[arg];
                    temp = paramField;
                }
            }
            return paramField;
        }
		
		/// <summary>
		/// 深层设置Json字段数据
		/// </summary>
		/// <param name="newValue">New value.</param>
		/// <param name="args">Arguments.</param>
        public void SetJsonParamField(string newValue,params string[] args)
        {
            // Every key but the last is walked, creating an empty JsonData where a level is null,
            // and the last key receives newValue as a string. E.g. ("v","x","y") sets
            // paramJson["x"]["y"] = "v". With a single key the loop never runs and nothing is
            // written.
            JsonData temp = paramJson;
            for(int i = 0; i < args.Length-1; i++)
            {
                string typeStr = args[i];
                if (temp[typeStr] == null)
                {
                    temp[typeStr] = new JsonData();
                }
                temp = temp[typeStr];
                if (i == args.Length-2)
                {
                    temp[args[i+1]] = newValue;
                }
            }
        }
		
		/// <summary>
		/// 取得组件类型
		/// </summary>
		/// <returns>The component type.</returns>
        public VLComponentType GetComponentType()
        {
            // Null or empty names, and names Enum.Parse cannot match (the match here is
            // case-sensitive), are logged and mapped to VLComponentType.None.
            if (componentType == null || componentType.Length == 0)
            {
                Debug.LogError("VLComponentData componentType==null==");
                return VLComponentType.None;
            }
            object vlType = null;
            
            try
            {
                vlType = Enum.Parse(typeof(VLComponentType), componentType);
            }
            catch(ArgumentException ex)
            {
                Debug.LogError("VLComponentData componentType" + ex.Message);
            }
            
            if (vlType == null)
            {
                return VLComponentType.None;
            }
            
            return (VLComponentType)vlType;
        }

        public void SetComponentType(VLComponentType eVLComponentType)
        {
            // Stores the enum member's name so GetComponentType can parse it back.
            componentType = eVLComponentType.ToString();
        }
    }
}
