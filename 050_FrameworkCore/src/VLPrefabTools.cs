/*
 * Converts live VLGameObjects and their VLComponents into data records and fills a VLPrefabDataMgr
 * with them. The instance-id overload first resolves ids through VLGameObjectMgr, then takes the
 * same path as the object-list overload. The relation helpers collect the instance ids of given
 * objects together with the children their transforms report, merging several sources into one
 * set.
 */
using System;
using System.Collections.Generic;
using FrameworkCore.VLSerialize;

namespace FrameworkCore
{
    public class VLPrefabTools
    {
        /// <summary>
        /// 构建一个VLPrefab对象
        /// </summary>
        /// <param name="pPrefabData"></param>
        /// <param name="plistGameObject"></param>
        public static VLPrefabDataMgr CreatePrefabDataMgr(VLPrefabHead pPrefabData, List<VLGameObject> plistGameObject)
        {
            if (null == plistGameObject || null == pPrefabData)
            {
                return null;
            }

            VLPrefabDataMgr pVLPrefabDataMgr = new VLPrefabDataMgr();
            if (null == pVLPrefabDataMgr)
            {
                return null;
            }

            // The caller's header object is stored as is, not copied.
            pVLPrefabDataMgr.SetPrefabHead(pPrefabData);

            UpdatePrefabDataMgr(pVLPrefabDataMgr, plistGameObject);

            return pVLPrefabDataMgr;
        }

        /// <summary>
        /// 更新VLPrefab对象
        /// </summary>
        /// <param name="pPrefabDataMgr"></param>
        /// <param name="plistGameObject"></param>
        public static void UpdatePrefabDataMgr(VLPrefabDataMgr pPrefabDataMgr, List<VLGameObject> plistGameObject)
        {
            // Only a null list returns early; pPrefabDataMgr is used without a check.
            if (null == plistGameObject)
            {
                return;
            }
            foreach (VLGameObject pGameObject in plistGameObject)
            {
                if (null == pGameObject)
                {
                    continue;
                }

                // The game-object record lists its component GUIDs, and each component record
                // below stores the owner's GUID, linking the two in both directions.
                VLGameObjectData pGameObjectData = Convert2GameObjectData(pGameObject);
                if (null != pGameObjectData)
                {
                    pPrefabDataMgr.AddGameObjectData(pGameObjectData);
                }

                VLComponent[] arrayComponent = pGameObject.GetComponents<VLComponent>();
                if (null != arrayComponent)
                {
                    foreach (VLComponent pComponent in arrayComponent)
                    {
                        if (null == pComponent)
                        {
                            continue;
                        }
                        // Components go in even when the game-object record was dropped above.
                        VLComponentData pComponentData = Covert2VLComponentData(pGameObject.GUID, pComponent);
                        if (null != pComponentData) //默认会添加组件名称和组件ID
                        {
                            pPrefabDataMgr.AddComponentData(pComponentData);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 构建一个指定的VLPrefab对象
        /// </summary>
        /// <param name="pPrefabData"></param>
        /// <param name="plistGameObject"></param>
        public static VLPrefabDataMgr CreatePrefabDataMgr(VLPrefabHead pPrefabData, List<int> plistGameObject)
        {
            if (null == plistGameObject || null == pPrefabData)
            {
                return null;
            }

            List<VLGameObject> plistVLGameObject = new List<VLGameObject>();
            if (null == plistGameObject)
            {
                return null;
            }

            foreach (int instanceId in plistGameObject)
            {
                // Ids with no live object are dropped, so the result may hold fewer objects than
                // requested. An all-unknown list still yields a manager that holds only the
                // header.
                VLGameObject pGameObject = VLGameObjectMgr.GetInstance().GetGameObjectByInstanceId(instanceId);
                if (null == pGameObject)
                {
                    continue;
                }
                plistVLGameObject.Add(pGameObject);
            }
            return CreatePrefabDataMgr(pPrefabData, plistVLGameObject);
        }

        public static VLGameObjectData Convert2GameObjectData(VLGameObject pVLGameObject)
        {
            if (null == pVLGameObject)
            {
                return null;
            }
            VLGameObjectData pGameObjectData = new VLGameObjectData(pVLGameObject.GUID);
            if (null == pGameObjectData)
            {
                return null;
            }

            pGameObjectData.name = pVLGameObject.Name;
            pGameObjectData.icon = pVLGameObject.ICON;
            pGameObjectData.description = pVLGameObject.Description;
            pGameObjectData.isActive = pVLGameObject.IsActive;
            pGameObjectData.idObj = pVLGameObject.IdObject;

            // If GetComponents returns null, the whole record is dropped, not just its component
            // list.
            VLComponent[] arrayComponent = pVLGameObject.GetComponents<VLComponent>();
            if (null == arrayComponent)
            {
                return null;
            }

            foreach (VLComponent pComponent in arrayComponent)
            {
                if (null == pComponent)
                {
                    continue;
                }

                // GUIDs are appended in GetComponents order, which is the order GetComponentData
                // later searches for its first match.
                pGameObjectData.AddComponentGUID(pComponent.GUID);
            }

            return pGameObjectData;
        }

        public static VLComponentData Covert2VLComponentData(string strGameObjectGUID, VLComponent pVLComponent)
        {
            if (null == pVLComponent)
            {
                return null;
            }
            VLComponentData pVLComponentData = new VLComponentData();
            if (null == pVLComponentData)
            {
                return null;
            }

            VLMonoBehaviour pVLMonoBehaviour = pVLComponent as VLMonoBehaviour;

            pVLComponentData.vlGameObject = strGameObjectGUID;
            // 序列化Component为json字符串，然后把json转换为JsonData
            string strParamJson = (string)VLUtils.VLSerializeUtils.Serialize(pVLComponent);
            pVLComponentData.SetParamJson(LitJson.JsonMapper.ToObject(strParamJson));
            pVLComponentData.guid = pVLComponent.GUID;
            pVLComponentData.isEnable = pVLComponent.enabled;
            // For a VLMonoBehaviour, the enabled flag is read again through that type, and this
            // value overrides the one read through VLComponent.
            if (null != pVLMonoBehaviour)
            {
                pVLComponentData.isEnable = pVLMonoBehaviour.enabled;
            }
            pVLComponentData.scriptType = pVLComponent.GetType().FullName;

            // Types are compared exactly, so only VLTransform and VLMonoBehaviour themselves get
            // their own tags. A class deriving from VLMonoBehaviour is tagged VLComponent and is
            // told apart by scriptType instead.
            if (pVLComponent.GetType() == typeof(VLTransform))
            {
                pVLComponentData.SetComponentType(VLComponentType.VLTransorm);
            }
            else if (pVLComponent.GetType() == typeof(VLMonoBehaviour))
            {
                pVLComponentData.SetComponentType(VLComponentType.VLMonoBehaviour);
            }
            else
            {
                pVLComponentData.SetComponentType(VLComponentType.VLComponent);
            }
            return pVLComponentData;
        }

        /// <summary>
        /// 获取所有组件
        /// </summary>
        /// <param name="pListGameObject"></param>
        /// <returns></returns>
        public static List<VLComponent> GetAllComponent(List<VLGameObject> pListGameObject)
        {
            List<VLComponent> listComponent = new List<VLComponent>();
            if (null == listComponent)
            {
                return null;
            }
            // Components are appended object by object in list order; null objects and null arrays
            // are skipped, and duplicates are not removed.
            foreach (VLGameObject pGameObject in pListGameObject)
            {
                if (null == pGameObject)
                {
                    continue;
                }
                VLComponent[] arrayComponent = pGameObject.GetComponents<VLComponent>();
                if (null == arrayComponent)
                {
                    continue;
                }
                listComponent.AddRange(arrayComponent);
            }
            return listComponent;
        }

        /// <summary>
        /// 获取与指定GameObject有关系的GameObject，指包括父子节点
        /// </summary>
        /// <param name="pSourceGameObjectList"></param>
        /// <param name="bSelf"></param>
        /// <returns></returns>
        public List<int> GetVLGameObjectRelation(List<int> pSourceGameObjectList, bool bSelf)
        {
            HashSet<int> pListVLGameObjectSet = new HashSet<int>();
            if (null == pListVLGameObjectSet)
            {
                return null;
            }

            List<int> listRes = new List<int>();
            if (null == listRes)
            {
                return null;
            }

            // Each source id's result is merged through the set, so an object reachable from
            // several sources appears once. Ids whose lookup returns null add nothing.
            foreach (int instanceId in pSourceGameObjectList)
            {
                List<int> pListVLGameObject = GetVLGameObjectRelation(instanceId, bSelf);
                if (null == pListVLGameObject)
                {
                    continue;
                }
                foreach (int newInstanceId in pListVLGameObject)
                {
                    if (false == pListVLGameObjectSet.Contains(newInstanceId))
                    {
                        pListVLGameObjectSet.Add(newInstanceId);
                    }
                }
            }

            // Output order follows HashSet enumeration, not the input order.
            foreach (int instanceId in pListVLGameObjectSet)
            {
                listRes.Add(instanceId);
            }
            return listRes;
        }

        public static List<int> GetVLGameObjectRelation(int instanceId, bool bSelf)
        {
            VLGameObject pGameObject = VLGameObjectMgr.GetInstance().GetGameObjectByInstanceId(instanceId);
            if (null == pGameObject)
            {
                return null;
            }
            List<int> listRes = new List<int>();
            if (null == listRes)
            {
                return null;
            }
            // With bSelf set, the id itself is placed first, ahead of its children.
            if (true == bSelf)
            {
                listRes.Add(instanceId);
            }

            VLTransform pVLTransform = pGameObject.vlTransform;
            // Without a transform the method returns null, losing the self entry even when bSelf
            // is true.
            if (null == pVLTransform)
            {
                return null;
            }
            List<int> listChild = pVLTransform.GetVLGameObjectInChild();
            if (null != listChild)
            {
                listRes.AddRange(listChild);
            }

            return listRes;
        }
    }
}
