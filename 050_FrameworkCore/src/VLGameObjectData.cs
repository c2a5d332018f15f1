// 游戏对象数据类
using System;
using System.Collections.Generic;

namespace FrameworkCore
{
    [Serializable]
    public class VLGameObjectData
    {
        public string objID = string.Empty;
        public string name = string.Empty;
        public string icon = string.Empty;
        public string description = string.Empty;
        
        public List<string> componentList;
        
        public uint idObj;

        public bool isActive = true;

        /// <summary>
        /// The constructor is the only place componentList is created. AddComponentGUID appends to
        /// it in call order and keeps duplicates.
        /// </summary>
        public VLGameObjectData(string strGuid)
        {
            objID = strGuid;
            componentList = new List<string>();
        }

        public void AddComponentGUID(string strGUID)
        {
            componentList.Add(strGUID);
        }
    }
}
