/*
 * VLPrefabHead is the header block written ahead of the records, and VLPrefabDataMgr holds one
 * header plus a game-object store and a component store. The manager reads all three from a JSON
 * file or string under fixed keys and writes them back the same way, in the order header, game
 * objects, components. Each read clears both stores first, fills them, and then hands the manager
 * to VLPrefabUpdateMgr to upgrade older data. Components are tied to game objects through each
 * game-object record's componentList of GUIDs, which the query methods resolve through the
 * component store.
 */
using System;
using System.Collections.Generic;
using FrameworkCore.VLSerialize;

namespace FrameworkCore
{
    /// <summary>
    /// Data block stored under the VLPrefabHead key. Reading rejects a file unless vlPrefabType
    /// equals the expected prefab type string.
    /// </summary>
    public class VLPrefabHead
    {
        public string instanceID;
        public string fileGuid;
        public string serializedVersion;
        public string name;
        public string description;
        public string icon;
        public string rootGameObject;
        public string vlPrefabType;

        public VLPrefabHead(string strGUID = "")
        {
            // Only the empty string triggers a new GUID; passing null stores null as instanceID.
            if (strGUID == string.Empty)
            {
                instanceID = VLFunc.GetGUID();
            }
            else
            {
                instanceID = strGUID;
            }
            // fileGuid is always freshly generated, whatever strGUID is.
            fileGuid = VLFunc.GetGUID();
            // "1.0" parses below the latest version kept by VLPrefabUpdateMgr, so data carrying
            // this default header gets upgraded when read.
            serializedVersion = "1.0";
            name = "null";
            description = "VLPrefabGameObject";
            icon = "null";
            rootGameObject = "VLGameObjctData";
            // Equals strVLPrefabType, so a default-constructed header passes the type check in
            // ReadFile and ReadStrContent.
            vlPrefabType = "VLPrefabGameObject";
        }
    }

    /// <summary>
    /// 资源管理类，只保存和读取VLGameObject。以prefab创建的GameObject不会作为资源。
    /// 数据格式：
    /// VLHead……
    /// VLGameObject……
    /// VLComponent……
    /// </summary>
    public class VLPrefabDataMgr
    {
        private static VLPrefabDataMgr instance = null;
        /// <summary>
        /// Created on first access. ReadTemplateFile and plain construction make separate managers
        /// that do not share this instance's data.
        /// </summary>
        static public VLPrefabDataMgr Instance
        {
            get
            {
                if (null == instance)
                {
                    instance = new VLPrefabDataMgr();
                }

                return instance;
            }
        }

        /// <summary>
        /// 生成VLPrefabDataMgr 对象
        /// </summary>
        /// <param name="strFileName">模式文件的路径名</param>
        /// <returns>VLPrefabDataMgr对象</returns>
        public static VLPrefabDataMgr ReadTemplateFile(string strFileName)
        {
            VLPrefabDataMgr pTemplateData = new VLPrefabDataMgr();
            if (null == pTemplateData)
            {
                return null;
            }
            // The new manager is returned only when loading succeeded; otherwise it is dropped and
            // null comes back.
            if (false == pTemplateData.ReadFile(strFileName))
            {
                return null;
            }
            return pTemplateData;
        }

        /// <summary>
        /// 加载VLPrefabDataMgr文件内容
        /// </summary>
        /// <param name="strFileName">模板文件名</param>
        /// <returns>false:模板文件读取失败</returns>
        public bool ReadFile(string strFileName)
        {
            if (string.IsNullOrEmpty(strFileName))
            {
                return false;
            }

            // Guards the two stores that the loading steps below fill.
            if ((null == m_pVLGameObjectDataMgr) || (null == m_pVLComponentDataMgr))
            {
                return false;
            }

            // The stores are cleared before parsing, so a parse failure or rejected header still
            // leaves them empty. The header field is overwritten below and becomes null if the
            // head entry is missing.
            ClearPrefabData();

            IVLSerializeNode pRootSerializeNode = VLSerializeProxy.File2Data(strFileName, VLSerializeType.JSON);
            if (null == pRootSerializeNode)
            {
                return false;
            }

            // Replaces whatever header the manager held, including one set by SetPrefabHead.
            m_pVLPrefabHead = pRootSerializeNode.GetValue<VLPrefabHead>(strVLPrefabHead);
            if (null == m_pVLPrefabHead)
            {
                return false;
            }
            // Any other prefab type is rejected, and the already cleared stores stay empty.
            if (m_pVLPrefabHead.vlPrefabType != strVLPrefabType)
            {
                return false;
            }

            // Game objects are loaded before components. If a file repeats an objID, only the
            // first record is kept, because AddGameObjectData ignores later duplicates.
            List<VLGameObjectData> pListObjectData = pRootSerializeNode.GetValueArray<VLGameObjectData>(strVLGameObjctData);
            if (null != pListObjectData)
            {
                foreach (var pObjectData in pListObjectData)
                {
                    if (null != pObjectData)
                    {
                        m_pVLGameObjectDataMgr.AddGameObjectData(pObjectData);
                    }
                }
            }

            // GetCurStateData and WriteFile pass the same "paramJson" argument when writing
            // component arrays, keeping component parameters symmetric between read and write.
            List<VLComponentData> pListComponentData = pRootSerializeNode.GetValueArray<VLComponentData>(strVLComponentData, "paramJson");
            if (null != pListComponentData)
            {
                foreach (var pComponentData in pListComponentData)
                {
                    if (null != pComponentData)
                    {
                        m_pVLComponentDataMgr.AddComponentData(pComponentData);
                    }
                }
            }
            // Runs only after both stores are filled, because the upgrade rewrites component
            // records in place and may change the header's serializedVersion.
            VLPrefabUpdateMgr.GetInstance().Update(this);
            return true;
        }

        /// <summary>
        /// 加载VLPrefabDataMgr文件内容
        /// </summary>
        /// <param name="strContent">模板文件内容</param>
        /// <returns>false:内容错误</returns>
        public bool ReadStrContent(string strContent)
        {
            if (string.IsNullOrEmpty(strContent))
            {
                return false;
            }

            if ((null == m_pVLGameObjectDataMgr) || (null == m_pVLComponentDataMgr))
            {
                return false;
            }

            ClearPrefabData();

            // Same sequence as ReadFile, except that the JSON text is parsed directly instead of
            // being read from a file.
            IVLSerializeNode pRootSerializeNode = VLSerializeProxy.String2Data(strContent, VLSerializeType.JSON);
            if (null == pRootSerializeNode)
            {
                return false;
            }

            m_pVLPrefabHead = pRootSerializeNode.GetValue<VLPrefabHead>(strVLPrefabHead);
            if (null == m_pVLPrefabHead)
            {
                return false;
            }
            if (m_pVLPrefabHead.vlPrefabType != strVLPrefabType)
            {
                return false;
            }

            List<VLGameObjectData> pListObjectData = pRootSerializeNode.GetValueArray<VLGameObjectData>(strVLGameObjctData);
            if (null != pListObjectData)
            {
                foreach (var pObjectData in pListObjectData)
                {
                    if (null != pObjectData)
                    {
                        m_pVLGameObjectDataMgr.AddGameObjectData(pObjectData);
                    }
                }
            }

            List<VLComponentData> pListComponentData = pRootSerializeNode.GetValueArray<VLComponentData>(strVLComponentData, "paramJson");
            if (null != pListComponentData)
            {
                foreach (var pComponentData in pListComponentData)
                {
                    if (null != pComponentData)
                    {
                        m_pVLComponentDataMgr.AddComponentData(pComponentData);
                    }
                }
            }

            VLPrefabUpdateMgr.GetInstance().Update(this);
            return true;
        }

        /// <summary>
        /// 构建VLPrefabDataMgr数据并返回，不会保存文件
        /// </summary>
        /// <param name="pPrefabData"></param>
        /// <returns></returns>
        public IVLSerializeNode GetCurStateData(VLPrefabHead pPrefabData = null)
        {
            // The stored header is replaced, not merged. Calling with no argument discards a
            // loaded header for a new one with fresh instanceID and fileGuid and version "1.0".
            m_pVLPrefabHead = pPrefabData;
            if (null == m_pVLPrefabHead)
            {
                m_pVLPrefabHead = new VLPrefabHead();
            }

            IVLSerializeNode pRootSerializeNode = VLSerializeProxy.CreateSerializeNode(VLSerializeType.JSON);
            if (null == pRootSerializeNode)
            {
                return null;
            }

            // The header goes in first, then every game object, then every component, as the
            // comments below state.
            pRootSerializeNode.AddValue<VLPrefabHead>(strVLPrefabHead, m_pVLPrefabHead);

            //默认按照VLSHead->VLGameObject->VLComponent顺序
            foreach (VLGameObjectData pVLGameObjectData in m_pVLGameObjectDataMgr.GetGameObjectDataList())
            {
                if (null != pVLGameObjectData)
                {
                    // Each call appends one element to the array under the game-object key, so the
                    // array follows the store's enumeration order.
                    pRootSerializeNode.AddValueArray<VLGameObjectData>(strVLGameObjctData, pVLGameObjectData);
                }
            }

            //转换component数据
            foreach (VLComponentData pComponentData in m_pVLComponentDataMgr.GetComponentDataList())
            {
                if (null != pComponentData)
                {
                    // Null components are skipped, so the written array may be shorter than the
                    // store's count.
                    pRootSerializeNode.AddValueArray<VLComponentData>(strVLComponentData, pComponentData, "paramJson");
                }
            }

            return pRootSerializeNode;
        }

        /// <summary>
        /// 保存VLPrefabDataMgr文件
        /// </summary>
        /// <param name="strFileName"></param>
        /// <param name="pPrefabData"></param>
        /// <returns></returns>
        public bool WriteFile(string strFileName, VLPrefabHead pPrefabData = null)
        {
            if (string.IsNullOrEmpty(strFileName))
            {
                return false;
            }

            // The header is replaced exactly as in GetCurStateData, and it stays the manager's
            // header even if the file write fails.
            m_pVLPrefabHead = pPrefabData;
            if (null == m_pVLPrefabHead)
            {
                m_pVLPrefabHead = new VLPrefabHead();
            }

            IVLSerializeNode pRootSerializeNode = VLSerializeProxy.CreateSerializeNode(VLSerializeType.JSON);
            if (null == pRootSerializeNode)
            {
                return false;
            }

            pRootSerializeNode.AddValue<VLPrefabHead>(strVLPrefabHead, m_pVLPrefabHead);

            //默认按照VLSHead->VLGameObject->VLComponent顺序
            foreach (VLGameObjectData pVLGameObjectData in m_pVLGameObjectDataMgr.GetGameObjectDataList())
            {
                if (null != pVLGameObjectData)
                {
                    pRootSerializeNode.AddValueArray<VLGameObjectData>(strVLGameObjctData, pVLGameObjectData);
                }
            }

            //转换component数据
            foreach (VLComponentData pComponentData in m_pVLComponentDataMgr.GetComponentDataList())
            {
                if (null != pComponentData)
                {
                    pRootSerializeNode.AddValueArray<VLComponentData>(strVLComponentData, pComponentData, "paramJson");
                }
            }

            // The result reflects only the file write; apart from the header set above, the
            // in-memory data is unchanged either way.
            return VLSerializeProxy.Data2File(pRootSerializeNode, strFileName, VLSerializeType.JSON);
        }

        /// <summary>
        /// 保存操作，加载之前需要清除
        /// </summary>
        public void ClearPrefabData()
        {
            // Only the two stores are emptied; m_pVLPrefabHead keeps its value.
            if (null != m_pVLGameObjectDataMgr)
            {
                m_pVLGameObjectDataMgr.ClearGameObject();
            }
            if (null != m_pVLComponentDataMgr)
            {
                m_pVLComponentDataMgr.ClearComponentData();
            }
        }

        /// <summary>
        /// 合并VLPrefabDataMgr的数据（注意，head不会合并）
        /// </summary>
        /// <param name="pAddData"></param>
        /// <returns></returns>
        public bool MerageVLPrefabDataMgr(VLPrefabDataMgr pAddData)
        {
            if (null == pAddData || null == m_pVLGameObjectDataMgr || null == m_pVLComponentDataMgr)
            {
                return false;
            }

            // Incoming game-object records are added as the same objects pAddData holds, not
            // copies, so both managers then share them. When an objID already exists here, the
            // existing record wins.
            var listObjectData = pAddData.GetGameObjectDataList();
            if (null != listObjectData)
            {
                foreach (var item in listObjectData)
                {
                    m_pVLGameObjectDataMgr.AddGameObjectData(item);
                }
            }
            // A null component list from pAddData is skipped instead of failing the merge.
            var listComponentData = pAddData.GetComponentDataList();
            if (null != listComponentData)
            {
                foreach (var item in listComponentData)
                {
                    m_pVLComponentDataMgr.AddComponentData(item);
                }
            }
            return true;
        }

        public void SetPrefabHead(VLPrefabHead pPrefab)
        {
            // Null is accepted; GetPrefabHead then returns null until another header is set.
            m_pVLPrefabHead = pPrefab;
        }

        public VLPrefabHead GetPrefabHead()
        {
            return m_pVLPrefabHead;
        }

        /// <summary>
        /// 根据指定的VLComponentType类型，获取对应的VLComponentData，
        /// 只会返回一个
        /// </summary>
        /// <param name="strGameObjectID"></param>
        /// <param name="eComponentType"></param>
        /// <returns></returns>
        public VLComponentData GetComponentData(string strGameObjectID, VLComponentType eComponentType)
        {
            if (null == m_pVLGameObjectDataMgr)
            {
                return null;
            }
            if (null == m_pVLComponentDataMgr)
            {
                return null;
            }

            // An unknown game-object id yields null.
            VLGameObjectData pVLGameObjectData = m_pVLGameObjectDataMgr.GetGameObjectDataByGUID(strGameObjectID);
            if (null == pVLGameObjectData)
            {
                return null;
            }

            // GUIDs are tried in the order of the record's componentList. GUIDs with no record in
            // the component store are skipped, and the first component of the requested type is
            // returned.
            foreach (var item in pVLGameObjectData.componentList)
            {
                VLComponentData pVLComponentData = m_pVLComponentDataMgr.GetComponentDataByGUID(item);
                if (null == pVLComponentData)
                {
                    continue;
                }
                if (pVLComponentData.GetComponentType() == eComponentType)
                {
                    return pVLComponentData;
                }
            }
            return null;
        }

        public List<VLComponentData> GetComponentDataList(string strGameObjectID)
        {
            if (null == m_pVLGameObjectDataMgr)
            {
                return null;
            }
            if (null == m_pVLComponentDataMgr)
            {
                return null;
            }

            // Null means the game object is unknown; an empty list means it is known but none of
            // its component GUIDs resolve.
            VLGameObjectData pVLGameObjectData = m_pVLGameObjectDataMgr.GetGameObjectDataByGUID(strGameObjectID);
            if (null == pVLGameObjectData)
            {
                return null;
            }

            List<VLComponentData> listRes = new List<VLComponentData>();
            foreach (var item in pVLGameObjectData.componentList)
            {
                VLComponentData pVLComponentData = m_pVLComponentDataMgr.GetComponentDataByGUID(item);
                if (null != pVLComponentData)
                {
                    listRes.Add(pVLComponentData);
                }
            }
            return listRes;
        }

        /// <summary>
        /// 根据GameObject和组件类型获取数据
        /// </summary>
        /// <param name="strGameObjectID"></param>
        /// <param name="eComponentType"></param>
        /// <returns></returns>
        public List<VLComponentData> GetComponentDataList(string strGameObjectID, VLComponentType eComponentType)
        {
            if (null == m_pVLGameObjectDataMgr)
            {
                return null;
            }
            if (null == m_pVLComponentDataMgr)
            {
                return null;
            }

            // As in the overload above, null marks an unknown game object, while an empty list
            // marks no resolvable component of the requested type.
            VLGameObjectData pVLGameObjectData = m_pVLGameObjectDataMgr.GetGameObjectDataByGUID(strGameObjectID);
            if (null == pVLGameObjectData)
            {
                return null;
            }

            List<VLComponentData> listRes = new List<VLComponentData>();
            foreach (var item in pVLGameObjectData.componentList)
            {
                VLComponentData pVLComponentData = m_pVLComponentDataMgr.GetComponentDataByGUID(item);
                if (null == pVLComponentData)
                {
                    continue;
                }
                if (pVLComponentData.GetComponentType() == eComponentType)
                {
                    listRes.Add(pVLComponentData);
                }
            }
            return listRes;
        }

        /// <summary>
        /// 根据组件类型和脚本名称查询组件
        /// </summary>
        /// <param name="eComponentType"></param>
        /// <param name="strScriptType"></param>
        /// <returns></returns>
        public List<VLComponentData> GetComponentDataList(VLComponentType eComponentType, string strScriptType)
        {
            if (null == m_pVLComponentDataMgr)
            {
                return null;
            }

            // Scans every component in the store, not just those of one game object.
            List<VLComponentData> listComponentData = m_pVLComponentDataMgr.GetComponentDataList();
            if (null == listComponentData)
            {
                return null;
            }
            List<VLComponentData> listRes = new List<VLComponentData>();
            foreach (var item in listComponentData)
            {
                VLComponentData pVLComponentData = item;
                if (null == pVLComponentData)
                {
                    continue;
                }
                if (pVLComponentData.GetComponentType() == eComponentType)
                {
                    // This is a case-sensitive substring match on scriptType: "Mover" matches both
                    // "Demo.PlayerMover" and "Demo.MoverCtrl".
                    if (pVLComponentData.scriptType.Contains(strScriptType))
                    {
                        listRes.Add(pVLComponentData);
                    }
                }
            }
            return listRes;
        }

        // VLGameObject数据接口

        public int GetGameObjectDataAmount()
        {
            // Both stores are assigned only in their declarations and never reassigned in this
            // class, so these wrappers pass straight through to the stores.
            if (null == m_pVLGameObjectDataMgr)
            {
                return 0;
            }
            return m_pVLGameObjectDataMgr.GetGameObjectDataAmount();
        }

        public VLGameObjectData GetGameObjectDataByIndex(int index)
        {
            if (null == m_pVLGameObjectDataMgr)
            {
                return null;
            }
            // Position follows the game-object store's enumeration order; an out-of-range index
            // gives null.
            return m_pVLGameObjectDataMgr.GetGameObjectDataByIndex(index);
        }

        public VLGameObjectData GetGameObjectDataByGUID(string strGuid)
        {
            if (null == m_pVLGameObjectDataMgr)
            {
                return null;
            }
            return m_pVLGameObjectDataMgr.GetGameObjectDataByGUID(strGuid);
        }

        public string AddGameObjectData(VLGameObjectData pGameObjectData)
        {
            if (null == m_pVLGameObjectDataMgr)
            {
                return "";
            }
            // Returns "" for a null record and the existing id for a duplicate, as
            // VLGameObjectDataMgr does.
            return m_pVLGameObjectDataMgr.AddGameObjectData(pGameObjectData);
        }

        public void ClearGameObject()
        {
            if (null == m_pVLGameObjectDataMgr)
            {
                return;
            }
            m_pVLGameObjectDataMgr.ClearGameObject();
        }

        public List<VLGameObjectData> GetGameObjectDataList()
        {
            if (null == m_pVLGameObjectDataMgr)
            {
                // An empty list is returned here, while GetComponentDataList() returns null in the
                // same situation.
                return new List<VLGameObjectData>();
            }
            return m_pVLGameObjectDataMgr.GetGameObjectDataList();
        }

        // VLComponent数据接口

        public int GetComponentDataAmount()
        {
            if (null == m_pVLComponentDataMgr)
            {
                return 0;
            }
            return m_pVLComponentDataMgr.GetComponentDataAmount();
        }

        public VLComponentData GetComponentDataByIndex(int index)
        {
            if (null == m_pVLComponentDataMgr)
            {
                return null;
            }
            return m_pVLComponentDataMgr.GetComponentDataByIndex(index);
        }
        public VLComponentData GetComponentDataByGUID(string strGuid)
        {
            if (null == m_pVLComponentDataMgr)
            {
                return null;
            }
            return m_pVLComponentDataMgr.GetComponentDataByGUID(strGuid);
        }

        public string AddComponentData(VLComponentData pComponentData)
        {
            if (null == m_pVLComponentDataMgr)
            {
                return "";
            }
            return m_pVLComponentDataMgr.AddComponentData(pComponentData);
        }

        public void ClearComponentData()
        {
            if (null == m_pVLComponentDataMgr)
            {
                return;
            }
            m_pVLComponentDataMgr.ClearComponentData();
        }

        public List<VLComponentData> GetComponentDataList()
        {
            if (null == m_pVLComponentDataMgr)
            {
                return null;
            }
            return m_pVLComponentDataMgr.GetComponentDataList();
        }

        /// <summary>
        /// A manager never read from a file still has a default header; the read methods and
        /// SetPrefabHead replace it.
        /// </summary>
        private VLPrefabHead m_pVLPrefabHead = new VLPrefabHead();
        private VLGameObjectDataMgr m_pVLGameObjectDataMgr = new VLGameObjectDataMgr();
        private VLComponentDataMgr m_pVLComponentDataMgr = new VLComponentDataMgr();

        //key值
        private string strVLPrefabHead = "VLPrefabHead";
        /// <summary>
        /// strVLPrefabType is the value the header's vlPrefabType must hold, and the other three
        /// strings are the JSON keys. Changing any of them stops existing files from loading.
        /// </summary>
        private string strVLPrefabType = "VLPrefabGameObject";
        private string strVLGameObjctData = "VLGameObjctData";
        private string strVLComponentData = "VLComponentData";

    }

}
