/*
 * Keeps a process-wide registry of live VLGameObjects in two sorted maps, one keyed by Unity
 * instance ID and one by GUID string, and switches all of them between edit and run mode.
 * AddGameObject fills both maps, but each delete method clears only its own map. Counting,
 * indexing, listing, mode changes and clearing all go through the instance-ID map, while the GUID
 * map keeps only the first object registered per GUID.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

namespace FrameworkCore
{
    public class VLGameObjectMgr
    {
        //Attention.此处可能出现潜在问题，当场景中多个对象抛出同样guid时候，此dictionary只会存储其中一个。故建议使用dictInstancdIdGo进行索引
        private SortedDictionary<int, VLGameObject> m_dictInstanceIdGo = new SortedDictionary<int, VLGameObject>();
        /// <summary>
        /// Sorted by GUID; a second object carrying an existing GUID is not stored here.
        /// </summary>
        private SortedDictionary<string, VLGameObject> m_dictGameObject = new SortedDictionary<string, VLGameObject>();

        private static readonly VLGameObjectMgr _instance = new VLGameObjectMgr();
        //是否运行时
        private bool m_bRunTime = false;
        
        public static VLGameObjectMgr GetInstance()
        { 
            return _instance; 
        }
        
        /// <summary>
        /// Set by BeginRunTime and EndRunTime; the setter changes only the flag and touches no
        /// object.
        /// </summary>
        public bool RunTime{ get{return m_bRunTime;}set{m_bRunTime = value;}}
        
        //添加对象GameObject
        internal string AddGameObject(VLGameObject pVLGameObject)
        {
            if (pVLGameObject == null)
            {
                return "";
            }
            
            // An empty GUID is replaced on the object itself before either map is updated, and
            // that GUID is what the method returns.
            if(string.IsNullOrEmpty(pVLGameObject.GUID))
            {
                pVLGameObject.GUID = VLFunc.GetGUID();
            }

            // Existing keys are left unchanged, so adding the same object again only returns its
            // GUID.
            if (!m_dictInstanceIdGo.ContainsKey (pVLGameObject.GetInstanceID ())) 
			{
                m_dictInstanceIdGo.Add(pVLGameObject.GetInstanceID(), pVLGameObject);
            }
            
            if (!m_dictGameObject.ContainsKey (pVLGameObject.GUID)) 
			{
				m_dictGameObject.Add (pVLGameObject.GUID, pVLGameObject);
            }
            
            return pVLGameObject.GUID;
        }
        
        //删除对象GameObject
        [Obsolete("存在多个同样guid的对象时会有问题,建议使用DelGameObjectByInstanceId()")]
        public bool DelGameObject(string strGuid, bool bDelObject = true)
        {
            // Unity's bool check skips an entry whose object was already destroyed. bDelObject
            // true destroys the whole GameObject, false only the VLGameObject component. The entry
            // leaves the GUID map either way, the instance-ID map is unchanged, and the result is
            // always true.
            if (m_dictGameObject.ContainsKey(strGuid))
            {
                if(m_dictGameObject[strGuid])
                {
                    if (bDelObject)
                    {
                        MonoBehaviour.Destroy(m_dictGameObject[strGuid].gameObject);
                    }
                    else
                    {
                        MonoBehaviour.Destroy(m_dictGameObject[strGuid]);    
                    }
                }
            }
            
            m_dictGameObject.Remove(strGuid);
            return true;
        }
        
        /// <summary>
        /// Same steps keyed by instance ID; here the GUID map keeps its entry.
        /// </summary>
        public bool DelGameObjectByInstanceId(int instanceId, bool bDelObject = true)
        {
            if (m_dictInstanceIdGo.ContainsKey(instanceId))
            {
				if(m_dictInstanceIdGo[instanceId])
				{
					if(bDelObject)
                	{
                    	MonoBehaviour.Destroy(m_dictInstanceIdGo[instanceId].gameObject);
                	}
                	else
                	{
                    	MonoBehaviour.Destroy(m_dictInstanceIdGo[instanceId]);
                	}
				}
            }
            
            m_dictInstanceIdGo.Remove(instanceId);
            return true;
        }
        
        //清除所有对象
        public void ClearAllGameObject(bool bDelObject = true)
        {
            // Destroy is deferred to the end of the frame, so this loop does not change the map it
            // walks. When bDelObject is false, or the GameObject is already gone, only the
            // component is destroyed; both maps are emptied afterwards.
            foreach (KeyValuePair<int, VLGameObject> item in m_dictInstanceIdGo)
            {
                var vlGo = item.Value;
                if (null == vlGo)
                {
                    continue;
                }
                
                if (bDelObject && vlGo.gameObject != null)
                {
                    MonoBehaviour.Destroy(vlGo.gameObject);
                }
                else
                {
                    MonoBehaviour.Destroy(vlGo);
                }
            }
                
                
            
            m_dictGameObject.Clear();
            m_dictInstanceIdGo.Clear();
        }
		
		//根据instanceId获取游戏对象 这里是列表
		public VLGameObject GetGameObjectByInstanceId(int instanceId)
		{
			if(m_dictInstanceIdGo.ContainsKey(instanceId))
			{
				return m_dictInstanceIdGo[instanceId];
			}
			return null;
		}
		
        //根据GameObject的ID获取GameObject
        [Obsolete("存在多个同样guid的对象时会有问题,建议使用GetGameObjectByInstanceId()")]
        public VLGameObject GetGameObjectById(string strGuid)
        {
            if (m_dictGameObject.ContainsKey(strGuid))
            {
                return m_dictGameObject[strGuid];
            }
            return null;
        }
        
        //获取游戏对象数量
        public int GetGameObjAmount()
        {
            return m_dictInstanceIdGo.Count;
        }
        
        //通过索引号获取GameObject
        public VLGameObject GetGameObjByIndex(int index)
        {
            // Positions count from the smallest instance ID, e.g. IDs -120, -40 and 8 give index 1
            // the -40 object. Each call walks the map, and an index out of range returns null.
            int i = 0;
            foreach (KeyValuePair<int, VLGameObject> item in m_dictInstanceIdGo)
            {
                if (i == index)
                {
                    return item.Value;
                }
                ++i;
            }
            return null;
        }
        
        public List<VLGameObject> GetGameObjectList()
        {
            List<VLGameObject> lstObj = new List<VLGameObject>();
            // Unity's == skips destroyed objects whose entries are still in the map.
            foreach (KeyValuePair<int, VLGameObject> item in m_dictInstanceIdGo)
            {
                if (null == item.Value)
                {
                    continue;
                }
                lstObj.Add(item.Value);
            }
            return lstObj;
        }
        
        public void BeginRunTime()
        {
            m_bRunTime = true;
            // The flag is set first, then each registered object's BeginRunTime is called;
            // destroyed entries are skipped.
            foreach (KeyValuePair<int, VLGameObject> item in m_dictInstanceIdGo)
            {
                VLGameObject vlGameObject = item.Value;
                if (null == vlGameObject)
                {
                    continue;
                }
                
                vlGameObject.BeginRunTime();
            }
        }
        
        public void EndRunTime()
        {
            m_bRunTime = false;
            foreach (KeyValuePair<int, VLGameObject> item in m_dictInstanceIdGo)
            {
                VLGameObject vlGameObject = item.Value;
                if (null == vlGameObject)
                {
                    continue;
                }
                
                vlGameObject.EndRunTime();
            }
        }
        
		//遍历所有对象
        public IEnumerable AllGameObject()
        {
            // Values are read lazily as the caller iterates, so adding or removing objects during
            // that loop throws InvalidOperationException; destroyed entries are yielded too.
            foreach ( var pVLgameObj in m_dictInstanceIdGo.Values)
            {
                yield return pVLgameObj;
            }

        }
    }
}
