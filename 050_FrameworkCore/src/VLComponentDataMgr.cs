// 组件数据管理类
using System.Collections.Generic;
using UnityEngine;

namespace FrameworkCore
{
    /// <summary>
    /// Indexes component data by its guid string; each guid maps to at most one entry.
    /// </summary>
    internal class VLComponentDataMgr
    {
        private Dictionary<string, VLComponentData> m_dictComponentData = new Dictionary<string, VLComponentData>();
        
        public int GetComponentDataAmount()
        {
            return m_dictComponentData.Count;
        }
        
        /// <summary>
        /// The index follows the dictionary's enumeration order, walking entries one by one; an
        /// index outside 0..count-1 returns null.
        /// </summary>
        public VLComponentData GetComponentDataByIndex(int index)
        {
            int i = 0;
            foreach (KeyValuePair<string, VLComponentData> item in m_dictComponentData)
            {
                if (i == index)
                {
                    return item.Value;
                }
                ++i;
            }
            return null;
        }
        
        public VLComponentData GetComponentDataByGUID(string strGuid)
        {
            if (m_dictComponentData.ContainsKey(strGuid))
            {
                return m_dictComponentData[strGuid];
            }
            return null;
        }

        /// <summary>
        /// Null input returns an empty string. For a guid already present the error is logged and
        /// the stored entry kept, so the new object is not stored, though its guid is still
        /// returned.
        /// </summary>
        public string AddComponentData(VLComponentData pComponentData)
        {
            if (pComponentData == null)
            {
                return "";
            }
            
            if (m_dictComponentData.ContainsKey(pComponentData.guid))
            {
                Debug.LogError("Warning! VLComponentDataMgr.AddComponentData already exist!");
                return pComponentData.guid;
            }
            
            m_dictComponentData.Add(pComponentData.guid, pComponentData);
            return pComponentData.guid;
        }
        
        public void ClearComponentData()
        {
            m_dictComponentData.Clear();
        }
        
        public List<VLComponentData> GetComponentDataList()
        {
            // Returns a new list, so callers can change it without touching the dictionary.
            List<VLComponentData> lstGo = new List<VLComponentData>();
            foreach (KeyValuePair<string, VLComponentData> item in m_dictComponentData)
            {
                lstGo.Add(item.Value);
            }
            return lstGo;
        }
    }
}
