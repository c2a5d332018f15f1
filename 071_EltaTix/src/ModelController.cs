/*
 * A singleton that turns models received from MobileModel into items on the current page.
 * Initialize creates a template object once and subscribes to receipts. A receipt with code 1 is
 * handed to ModelManager.CreateModel, whose id callback loads a scene node into a temporary scene.
 * That node's LOD renderers or children are copied under a clone of the template, given a box
 * collider and placed. The copy is then added as an ItemModel, and the temporary scene is deleted.
 * Release undoes the subscription and releases ModelManager.
 */
using System;
using GalroRo;
using Newtonsoft.Json.Linq;
using SceneMgr;
using UnityEngine;
using Newtonsoft.Json;

namespace EltaTix
{
    public class ModelController
    {
        public static ModelController Instance
        {
            get
            {
                // Double-checked locking, so concurrent first calls create only one instance.
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new ModelController();
                        }
                    }
                }
                return instance;
            }
        }
        static ModelController instance = null;
        static object locker = new object();
        private ModelController() { }

        GameObject _cacheGObj;

        public void Initialize()
        {
            if (_cacheGObj == null)
            {
                // An empty object that is cloned as the root of each regenerated model.
                _cacheGObj = new GameObject();
                _cacheGObj.name = "ModelControllerCache";
            }
            // Each call adds the handler again, so Initialize is paired with Release.
            MobileModel.Instance.OnReceiveModelEvent += OnReceiveModel;
        }

        public void Release()
        {
            MobileModel.Instance.OnReceiveModelEvent -= OnReceiveModel;
            ModelManager.Instance.Release();
        }

        public void OnReceiveModel(int code, string json)
        {
            Debug.Log(" ## Uni Output ## cls:ModelController func:OnReceiveModel info: receive model " + json);
            // Only code 1 with non-empty JSON is processed.
            if (code == 1 && !string.IsNullOrEmpty(json))
            {
                ModelManager.Instance.CreateModel(json, (check, id) =>
                {
                    AsyncCreateModel(id, (state, obj, sNode, info) =>
                    {
                        if(code == 1)
                        {
                            // The inner state is not checked here. InsertItemModel returns early
                            // when obj is null, which is the case after a failed load.
                            InsertItemModel(obj);
                        }
                        if (sNode != null)
                        {
                            // The temporary scene is deleted once the copy exists, whether or not
                            // an item was inserted.
                            SceneManager.Instance.DeleteScene(sNode as SceneMgr.Scene);
                        }
                    });                
                });
            }
        }

        void InsertItemModel(GameObject obj)
        {
            if (obj == null) { return; }

            var itemModelData = new PriviZo.Model.ItemDataModel();

            var itemModel = new PriviZo.Model.ItemModel(itemModelData);
            itemModel.Data = itemModelData;
            // Root is the regenerated copy, which outlives the deleted scene.
            itemModel.Root = obj;
            var fileManager = GalroRo.FileManager.Instance;
            var file = GalroRo.FileManager.Instance.CurrentFile;
            var page = GalroRo.FileManager.Instance.CurrentFile.CurrentPage;
            System.Collections.Generic.List<PriviZo.DataProvider.BaseData.BaseInstance> list = new System.Collections.Generic.List<PriviZo.DataProvider.BaseData.BaseInstance>();
            list.Add(itemModel);
            // Added to the current page of the current file. The same item is then passed to
            // ArtificialOperationItem, resolved from the container.
            fileManager.AddItem(file, page, list);
            Autofac.ResolutionExtensions.Resolve<ArtificialOperationItem>(Autofac.DependencyInjection.Container).OnAddItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, itemModel);
        }

        void SetModelCollider(GameObject modelObj, GameObject rootObj)
        {
            if (modelObj == null || rootObj == null) { return; }
            // Scale is reset before the child's collider is fetched or added. Its size and center
            // are copied to the root's collider, and the child's collider is destroyed so only the
            // root keeps one.
            modelObj.transform.localScale = Vector3.one;
            var o = SylaTec.ExtensionMethod.GetOrAddComponent<BoxCollider> (modelObj);
            var r = SylaTec.ExtensionMethod.GetOrAddComponent<BoxCollider>(rootObj);
            if (o != null && r != null)
            {
                r.size = new Vector3(o?.size.x ?? 0, o?.size.y ?? 0, o?.size.z ?? 0);
                r.center = new Vector3(o?.center.x ?? 0, o?.center.y ?? 0, o?.center.z ?? 0);
                GameObject.Destroy(o);
            }
        }

        void SetModelLocation(GameObject obj, Vector3 pos, Vector3 rot, Vector3 scale)
        {
            if (obj == null) { return; }
            obj.transform.localPosition = pos;
            obj.transform.localEulerAngles = rot;
            obj.transform.localScale = scale;
        }

        void AsyncCreateModel(string id, System.Action<int, GameObject, object, string> callback)
        {
            // A new scene is made per request and handed to the callback as its object argument so
            // the caller can delete it.
            SceneMgr.Scene fileScene = SceneManager.Instance.CreateScene(false);
            fileScene.CreateSceneNode(id, SceneNodeType.MultiPrecisionModel,
                (sceneNode, isSuccess) =>
                {
                    GameObject rootRe = null;
                    if (isSuccess)
                    {
                        // A loaded object with a LODGroup takes the LOD path; anything else has
                        // its direct children copied.
                        if (sceneNode.RealObject.GetComponent<LODGroup>() != null)
                        {
                            Debug.Log(" ## Uni Output ## cls:ModelController func:AsyncCreateModel info: Create LOD Model !! ");
                            rootRe = RegenerateLODModel(sceneNode.RealObject);
                        }
                        else
                        {
                            rootRe = RegenerateCommonModel(sceneNode.RealObject);
                        }
                        // Fixed placement: position (0, -80, 0), rotation -60 about y, uniform
                        // scale 50.
                        SetModelLocation(rootRe, new Vector3(0, -80, 0), new Vector3(0, -60, 0), Vector3.one * 50);
                    }
                    if(callback != null)
                    {
                        // State is 1 on success, but rootRe can still be null if regeneration
                        // returned nothing.
                        callback(isSuccess ? 1 : 0, rootRe, fileScene, "success");
                    }
                    SylaTec.AssetUnloadHelper.UnloadUnusedAssets();
                },
                (sceneNode) =>
                {                    
                }
                );
        }

        GameObject RegenerateLODModel(GameObject lodGObj)
        {
            GameObject rootObj = null;

            if (lodGObj == null)
            {
                Debug.Log("## Uni Output ## cls:ModelController func:RegenerateLODModel info: lod GameObject Target is null !! ");
                return rootObj;
            }
            var lodGp = lodGObj.GetComponent<LODGroup>();
            if (lodGp != null)
            {
                int lodCount = lodGp.lodCount;
                if (lodCount <= 0)
                {
                    Debug.Log("## Uni Output ## cls:ModelController func:RegenerateLODModel info: LOD count is invalid !! ");
                    return null;
                }

                // The copy is rooted on a clone of the template.
                GameObject rGObj = GameObject.Instantiate(_cacheGObj);
                LODGroup lodG = rGObj.AddComponent<LODGroup>();
                var allLods = lodGp.GetLODs();
                if (allLods != null)
                {
                    for (int i = 0; i < allLods.Length; i++)
                    {
                        var renders = allLods[i].renderers;
                        if (renders != null)
                        {
                            for (int m = 0; m < renders.Length; m++)
                            {
                                var subRoot = GameObject.Instantiate(renders[m].gameObject); 
                                // The array entry is replaced with the clone's renderer, so
                                // SetLODs on the new group points at copies and not at the
                                // originals in the temporary scene.
                                renders[m] = subRoot.GetComponent<Renderer>();
                                subRoot.transform.SetParent(rGObj.transform);
                                // This runs for the first renderer of every LOD level, so the last
                                // level's first renderer sets the final root collider.
                                if (m == 0)
                                {
                                    SetModelCollider(subRoot, rGObj);
                                }
                            }
                        }
                    }
                    lodG.SetLODs(allLods);
                }
                else
                {
                    Debug.Log("## Uni Output ## cls:ModelController func:RegenerateLODModel info: src LOD model is empty !! ");
                }
                rootObj = rGObj;
            }
            else
            {
                Debug.Log("## Uni Output ## cls:ModelController func:RegenerateLODModel info: lod GameObject donot have LOD Component !! ");
            }
            return rootObj;
        }

        GameObject RegenerateCommonModel(GameObject gObj)
        {
            GameObject rootObj = null;

            if (gObj == null)
            {
                Debug.Log("## Uni Output ## cls:ModelController func:RegenerateLODModel info: lod GameObject Target is null !! ");
                return rootObj;
            }

            if (gObj != null)
            {
                int childCount = gObj.transform.childCount;
                // With no children the result is null, so the callback passes a null object and
                // nothing is inserted.
                if (childCount <= 0)
                {
                    Debug.Log("## Uni Output ## cls:ModelController func:RegenerateLODModel info: LOD count is invalid !! ");
                    return null;
                }
                GameObject rGObj = GameObject.Instantiate(_cacheGObj);

                for (int i = 0; i < childCount; i++)
                {
                    Transform childTran = gObj.transform.GetChild(i);
                    if (childTran != null)
                    {
                        var subRoot = GameObject.Instantiate(childTran.gameObject);
                        subRoot.transform.SetParent(rGObj.transform);
                        // Only the first child's bounds shape the root collider.
                        if (i == 0)
                        {
                            SetModelCollider(subRoot, rGObj);
                        }
                    }
                }
                rootObj = rGObj;
            }
            return rootObj;
        }
    }
}
