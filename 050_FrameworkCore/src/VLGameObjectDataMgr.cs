/*
 * Stores game-object records in a dictionary keyed by each record's objID. Records can be looked
 * up by key or by enumeration position, added so that the first record for a key is kept, cleared,
 * or copied out as a list.
 */
using System.Collections.Generic;
using FrameworkCore.VLSerialize;

namespace FrameworkCore
{
    /// <summary>
    /// 场景数据管理（以GameObject为单位）。
    /// </summary>
    class VLGameObjectDataMgr
    {
        public int GetGameObjectDataAmount()
        {
            return m_dictGameObjectData.Count;
        }

        /// <summary>
        /// Walks the dictionary in enumeration order until the position matches, so the cost grows
        /// with the index. A negative index, or one at or past the count, yields null; with three
        /// entries, index 2 returns the third one and index 3 returns null.
        /// </summary>
        public VLGameObjectData GetGameObjectDataByIndex(int index)
        {
            int nIndex = 0;
            foreach (var gameobjectData in m_dictGameObjectData)
            {
                if (nIndex == index)
                {
                    return gameobjectData.Value;
                }
                ++nIndex;
            }
            return null;
        }

        public VLGameObjectData GetGameObjectDataByGUID(string strGuid)
        {
            if (m_dictGameObjectData.ContainsKey(strGuid))
            {
                return m_dictGameObjectData[strGuid];
            }
            return null;
        }

        public string AddGameObjectData(VLGameObjectData pGameObjectData)
        {
            if (pGameObjectData == null)
            {
                // A null record yields an empty id instead of being stored.
                return "";
            }
            // On a duplicate objID the stored record stays and the new one is dropped, yet the
            // same id is returned, so callers cannot tell an insert from a duplicate.
            if (m_dictGameObjectData.ContainsKey(pGameObjectData.objID))
            {
                return pGameObjectData.objID;
            }
            m_dictGameObjectData.Add(pGameObjectData.objID, pGameObjectData);
            return pGameObjectData.objID;
        }

        public void ClearGameObject()
        {
            m_dictGameObjectData.Clear();
        }

        public List<VLGameObjectData> GetGameObjectDataList()
        {
            // Each call builds a new list, so changing the list leaves the dictionary alone, but
            // its elements are the stored record objects themselves.
            List<VLGameObjectData> listRes = new List<VLGameObjectData>();
            foreach (var gameobjectData in m_dictGameObjectData)
            {
                listRes.Add(gameobjectData.Value);
            }
            return listRes;
        }

        private Dictionary<string, VLGameObjectData> m_dictGameObjectData = new Dictionary<string, VLGameObjectData>();
    }

}
