/*
 * Builds Unity GameObjects that carry VLGameObject and VLComponent scripts, either from serialized
 * game-object and component records or as a bare named object. Each data-driven CreateGameObject
 * first creates one host object per record. It then adds components grouped by the owning object's
 * guid, loads each component's saved parameters by the component's own guid, adds a VLTransform
 * where one is missing, and initializes the components other than VLMonoBehaviour. Finally it
 * registers the objects with VLGameObjectMgr. The order matters: objects must carry their
 * serialized objID before components are grouped onto them, and components must carry their guids
 * before data loading can match them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FrameworkCore
{
    /// <summary>
    ///     GameObject工厂
    /// </summary>
    class VLGameObjectFactory
    {
        /// <summary>
        /// Backing field for the shared instance, created on the first read of Instance.
        /// </summary>
        private static VLGameObjectFactory instance;
        public static VLGameObjectFactory Instance
        {
            get
            {
                if(instance == null)
                {
                    instance = new VLGameObjectFactory();
                }
                return instance;
            }
        }

        /// <summary>
        /// Builds a prefab. Returns null when the manager or its game-object list is null. An empty
        /// record list gives an empty list.
        /// </summary>
        public List<VLGameObject> CreateGameObject(VLPrefabDataMgr pPrefabDataMgr, Transform transform = null)
        {
            if (pPrefabDataMgr == null)
            {
                return null;
            }
            List<VLGameObjectData> lstGoData = pPrefabDataMgr.GetGameObjectDataList();
            List<VLComponentData> lstCompData = pPrefabDataMgr.GetComponentDataList();

            if (lstGoData == null)
            {
                return null;
            }
            // Sort moves the record whose objID matches the prefab head's root to index 0, so the
            // root object is also first in the returned list.
            List<VLGameObject> listVLGameObject =  CreateVLGameObject(Sort(pPrefabDataMgr, lstGoData), transform);
            if (listVLGameObject == null)
            {
                return new List<VLGameObject>();
            }
            // Components are created and initialized before the objects are registered, so the
            // manager receives fully assembled objects.
            CreateComponent(listVLGameObject, lstCompData);

            AddVLGameObject2Mgr(listVLGameObject);

            return listVLGameObject;
        }

        /// <summary>
        ///     从场景序列化文件里创建GameObject
        /// </summary>
        public List<VLGameObject> CreateGameObject(List<VLGameObjectData> lstGoData, List<VLComponentData> listCompData, Transform transform = null)
        {
            // Unlike the prefab overload, an empty record list also returns null here, and the
            // records are used in their given order with no root sorting.
            if (lstGoData == null || lstGoData.Count == 0)
            {
                return null;
            }
            List<VLGameObject> listVLGameObject = CreateVLGameObject(lstGoData, transform);
            CreateComponent(listVLGameObject, listCompData);

            AddVLGameObject2Mgr(listVLGameObject);

            return listVLGameObject;
        }
        /// <summary>
        ///     创建新的GameObject
        /// </summary>
        public VLGameObject CreateGameObject(string strName, Transform transform = null)
        {
            // The new object gets a VLTransform here, and it is the only component passed to
            // InitComponent. The object keeps the random guid assigned at creation.
            VLGameObject retVLGO = CreateVLGameObject(strName, transform);
            VLTransform vlTransform = AddTransform(retVLGO);
            List<VLComponent> listComp = new List<VLComponent>();
            listComp.Add(vlTransform);
            InitComponent(listComp);

            if (retVLGO != null)
            {
                VLGameObjectMgr.GetInstance().AddGameObject(retVLGO);
            }
            return retVLGO;
        }

        /// <summary>
        ///  创建VLGameObject
        /// </summary>
        VLGameObject CreateVLGameObject(VLGameObjectData vlgoData, Transform transform)
        {
            // Replaces the random guid assigned at creation with the serialized objID. Component
            // records name their owner by this value, so without it AddComponent could not match
            // them.
            if (vlgoData == null)
            {
                return null;
            }
            VLGameObject pVLGameObject = CreateVLGameObject(vlgoData.name, transform);
            if (pVLGameObject != null)
            {
                pVLGameObject.guid = vlgoData.objID;
                pVLGameObject.ICON = vlgoData.icon;
                pVLGameObject.IdObject = vlgoData.idObj;
            }
            return pVLGameObject;
        }

        /// <summary>
        ///    创建VLGameObjectList
        /// </summary>
        List<VLGameObject> CreateVLGameObject(List<VLGameObjectData> listVlgoData, Transform transform)
        {
            // Null records and failed creations are skipped, so the result can be shorter than the
            // input but is never null.
            List<VLGameObject> listVLGameObject = new List<VLGameObject>();
            foreach (VLGameObjectData VlGoData in listVlgoData)
            {
                if (VlGoData == null)
                {
                    continue;
                }
                VLGameObject pVLGameObject = CreateVLGameObject(VlGoData, transform);
                if (pVLGameObject == null)
                {
                    continue;
                }
                listVLGameObject.Add(pVLGameObject);
            }
            return listVLGameObject;
        }

        /// <summary>
        ///     创建GameObject
        /// </summary>
        VLGameObject CreateVLGameObject(string strName, Transform transfrom)
        {
            // With no parent the object stays at scene root. Local position, rotation and scale
            // are reset after parenting, so the object always sits at its parent's origin with
            // unit scale.
            GameObject gameObject = new GameObject(strName);
            if (transfrom)
            {
                gameObject.transform.SetParent(transfrom);
            }
            gameObject.transform.localPosition = Vector3.zero;
            gameObject.transform.localRotation = Quaternion.identity;
            gameObject.transform.localScale = Vector3.one;

            // Each object gets an empty child named "children". It is parented with
            // worldPositionStays false, so it takes identity local values under its owner.
            GameObject goChild = new GameObject("children");
            goChild.transform.SetParent(gameObject.transform, false);

            VLGameObject pVLGameObject = gameObject.AddComponent<VLGameObject>();
            if (pVLGameObject == null)
            {
                return null;
            }
            // Each object starts with a fresh GUID from VLFunc and the manager's current RunTime
            // value. The data-driven path overwrites the guid afterward.
            pVLGameObject.guid = VLFunc.GetGUID();
            pVLGameObject.RunTime = VLGameObjectMgr.GetInstance().RunTime;
            return pVLGameObject;
        }

        /// <summary>
        ///   合并组件列表
        /// </summary>
        List<VLComponent> MergeComponentList(List<VLComponent> listLoad, List<VLComponent> listExtra)
        {
            // Returns a new list holding listLoad followed by the items of listExtra not already
            // present. Null entries in listExtra are dropped, but nulls in listLoad are kept; with
            // listLoad null, listExtra is copied as is, nulls included. Example: load [A,B] with
            // extra [B,null,C] gives [A,B,C].
            List<VLComponent> mergeList = new List<VLComponent>();
            if (listLoad == null)
            {
                if (listExtra == null)
                {
                    return mergeList;
                }
                mergeList.AddRange(listExtra);
            }
            else
            {
                mergeList.AddRange(listLoad);
                if (listExtra == null)
                {
                    return mergeList;
                }
                for (int loop = 0; loop < listExtra.Count; ++loop)
                {
                    VLComponent pItem = listExtra[loop];
                    if (pItem == null)
                    {
                        continue;
                    }
                    if (mergeList.Contains(pItem))
                    {
                        continue;
                    }
                    mergeList.Add(pItem);
                }
            }
            return mergeList;
        }

        /// <summary>
        ///     读取组件数据
        /// </summary>
        void LoadComponentData(Dictionary<string, VLComponentData> dicComponentData, List<VLComponent> listLoad, List<VLComponent> listExtra = null)
        {
            // Nothing is loaded when there are no components or no component records.
            if (listLoad == null || listLoad.Count == 0)
            {
                return;
            }
            if (dicComponentData == null || dicComponentData.Count == 0)
            {
                return;
            }

            // Each component receives the merged list together with its own JSON parameters, so
            // ConvertData can see the other components of the same batch. Only components in
            // listLoad get data applied.
            List<VLComponent> mergeList = MergeComponentList(listLoad, listExtra);
            foreach (var pair in listLoad)
            {
                if (pair == null)
                {
                    continue;
                }
                // Components are matched to records by component guid, the key GetDicComponentData
                // uses. Components without a record keep their defaults.
                if (!dicComponentData.ContainsKey(pair.guid))
                {
                    continue;
                }
                VLComponentData pData = dicComponentData[pair.guid];
                if (pData == null || string.IsNullOrEmpty(pData.guid))
                {
                    continue;
                }
                pair.ConvertData(pData.GetParamJson(), mergeList);
                // The record's enabled flag is applied after ConvertData has run.
                pair.enabled = pData.isEnable;
            }

        }

        /// <summary>
        ///     创建组件
        /// </summary>
        List<VLComponent> AddComponent(List<VLGameObject> listVLGameObject, List<VLComponentData> lstCompData)
        {
            if (listVLGameObject == null || listVLGameObject.Count == 0)
            {
                return null;
            }
            // Two lookups are built from the same records: one keyed by owner object guid for
            // creating components, one keyed by component guid for loading their data.
            Dictionary<string, List<VLComponentData>> dicComponentDataList = GetDicComponentDataList(lstCompData);
            Dictionary<string, VLComponentData> dicComponentData = GetDicComponentData(lstCompData);

            // Passing null as listExtra means ConvertData sees exactly the components added in
            // this call.
            List<VLComponent> listVLCompAdd = AddComponent(listVLGameObject, dicComponentDataList);
            LoadComponentData(dicComponentData, listVLCompAdd, null);

            return listVLCompAdd;
        }

        //做一个缓存，把 pData.vlGameObject 相同的都放在一个 list 里。
        Dictionary<string, List<VLComponentData>> GetDicComponentDataList(List<VLComponentData> lstCompData)
        {
            Dictionary<string, List<VLComponentData>> dicCompData = new Dictionary<string, List<VLComponentData>>();
            if (lstCompData == null || lstCompData.Count == 0)
            {
                return dicCompData;
            }
            for (int i = 0; i < lstCompData.Count; i++)
            {
                VLComponentData pData = lstCompData[i];
                if (pData == null)
                {
                    continue;
                }

                // Keys are the owner's guid. A record already in its group is not added again.
                if (dicCompData.ContainsKey(pData.vlGameObject))
                {
                    List<VLComponentData> lstData = dicCompData[pData.vlGameObject];
                    if (!lstData.Contains(pData))
                    {
                        lstData.Add(pData);
                    }
                }
                else
                {
                    List<VLComponentData> lstData = new List<VLComponentData>();
                    lstData.Add(pData);
                    dicCompData[pData.vlGameObject] = lstData;
                }
            }
            return dicCompData;
        }

        Dictionary<string, VLComponentData> GetDicComponentData(List<VLComponentData> lstCompData)
        {
            Dictionary<string, VLComponentData> dicCompData = new Dictionary<string, VLComponentData>();
            if (lstCompData == null || lstCompData.Count == 0)
            {
                return dicCompData;
            }
            for(int i = 0; i < lstCompData.Count; i++)
            {
                VLComponentData pData = lstCompData[i];
                if (pData == null)
                {
                    continue;
                }
                // Later records with the same component guid replace earlier ones, so the last one
                // wins.
                dicCompData[pData.guid] = pData;
            }
            return dicCompData;
        }

        List<VLComponent> AddComponent(List<VLGameObject> listVLGameObject, Dictionary<string, List<VLComponentData>> dicCompData)
        {
            // Returns null rather than an empty list when there are no records; CreateComponent
            // turns that into an empty list.
            if (dicCompData == null || dicCompData.Count == 0)
            {
                return null;
            }
            List<VLComponent> listVLComp = new List<VLComponent>();
            foreach (VLGameObject vlGameObject in listVLGameObject)
            {
                if (vlGameObject == null)
                {
                    continue;
                }
                // Objects with no guid, or with no records grouped under their guid, get no
                // components.
                if (string.IsNullOrEmpty(vlGameObject.guid))
                {
                    continue;
                }
                if (!dicCompData.ContainsKey(vlGameObject.guid))
                {
                    continue;
                }
                List<VLComponentData> lstData = dicCompData[vlGameObject.guid];

                if (lstData == null || lstData.Count == 0)
                {
                    continue;
                }
                foreach (VLComponentData pData in lstData)
                {
                    if (pData == null)
                    {
                        continue;
                    }
                    if (string.IsNullOrEmpty(pData.guid))
                    {
                        continue;
                    }
                    string typeName = pData.scriptType;
                   
                    // The component type is resolved from the scriptType name and added without
                    // its Awake running. Records whose type yields no component are skipped.
                    VLComponent vlComp = vlGameObject.AddComponentNoAwake(typeName);
                    if (vlComp == null)
                    {
                        continue;
                    }
                    // The record's guid is copied onto the component so LoadComponentData can find
                    // its parameters.
                    vlComp.guid = pData.guid;
                    listVLComp.Add(vlComp);
                }
            }
            return listVLComp;
        }

        /// <summary>
        ///     创建VLTransform
        /// </summary>
        VLTransform AddTransform(VLGameObject pVLGameObject)
        {
            if (pVLGameObject == null)
            {
                return null;
            }
            // Returns null both for a null object and when a VLTransform already exists. An
            // existing transform, such as one created from component records, is therefore neither
            // duplicated nor returned for initialization.
            if (pVLGameObject.GetComponent<VLTransform>() != null)
            {
                return null;
            }
            return pVLGameObject.AddComponentNoAwake<VLTransform>();
        }

        /// <summary>
        ///     将生成的物体加入到VLGameObjectMgr
        /// </summary>

        void AddVLGameObject2Mgr(List<VLGameObject> listVLGO)
        {
            foreach (VLGameObject item in listVLGO)
            {
                if (listVLGO == null)
                {
                    continue;
                }
                VLGameObjectMgr.GetInstance().AddGameObject(item);
            }
        }

        /// <summary>
        ///     将根节点排在排在第一位
        /// </summary>
        /// <returns></returns>
        List<VLGameObjectData> Sort(VLPrefabDataMgr pPrefabDataMgr, List<VLGameObjectData> listVlgoData)
        {
            // Returns the list unchanged when there is no manager, no head, or no record whose
            // objID equals the head's rootGameObject. The list is reordered in place: for [A, B,
            // R] with R as root it becomes [R, A, B].
            if (pPrefabDataMgr == null)
            {
                return listVlgoData;
            }
            VLPrefabHead pHead = pPrefabDataMgr.GetPrefabHead();
            if (pHead == null)
            {
                return listVlgoData;
            }
            foreach (VLGameObjectData Data in listVlgoData)
            {
                if (Data == null)
                {
                    continue;
                }
                if (Data.objID != pHead.rootGameObject)
                {
                    continue;
                }
                // Breaking right after changing the list is required, because continuing a foreach
                // over a modified List would throw.
                listVlgoData.Remove(Data);
                listVlgoData.Insert(0, Data);
                break;
            }
            return listVlgoData;
        }

        void CreateComponent(List<VLGameObject> listVLGameObject, List<VLComponentData> lstCompData)
        {
            //创建组件
            List<VLComponent> listVLComp = AddComponent(listVLGameObject, lstCompData);
            // An empty list in place of null lets transforms still be added and initialized when
            // no components were loaded.
            if (listVLComp == null)
            {
                listVLComp = new List<VLComponent>();
            }
            //创建Transform
            List<VLComponent> listVLTransform = AddTransform(listVLGameObject);
            // Transforms come after the loaded components, so an object whose records already
            // produced a VLTransform keeps that one.
            if (listVLTransform != null)
            {
                listVLComp.AddRange(listVLTransform);
            }
            //初始化组件
            InitComponent(listVLComp);
        }

        /// <summary>
        ///     初始化组件
        /// </summary>
        void InitComponent(List<VLComponent> listComp)
        {
            // Components other than VLMonoBehaviour run InitComponent in list order. In
            // CreateComponent that order puts loaded components before added transforms.
            if (listComp == null || listComp.Count == 0)
            {
                return;
            }
            foreach (VLComponent vlComp in listComp)
            {
                if (vlComp is VLMonoBehaviour)
                {
                    //由CreateGameObject方法统一调用才会触发Start方法
                    continue;
                }
                vlComp.InitComponent();
            }
        }

        /// <summary>
        /// Adds a VLTransform to each object that lacks one and returns only the newly added ones.
        /// Returns null for a null or empty input.
        /// </summary>
        List<VLComponent> AddTransform(List<VLGameObject> lstGo)
        {
            if (lstGo == null || lstGo.Count == 0)
            {
                return null;
            }
            List<VLComponent> listVLTransform = new List<VLComponent>();
            for (int i = 0; i < lstGo.Count; i++)
            {
                VLTransform pTrans = AddTransform(lstGo[i]);
                if (pTrans != null)
                {
                    listVLTransform.Add(pTrans);
                }
            }
            return listVLTransform;
        }
    }
}
