/*
 * Loads the resource named by BuildParam as a Unity scene and uses the resulting GameObject as the
 * node's RealObject. ProtectedLoad chooses between a direct load for GUIDs and caching a local
 * resource first. In Memory mode it only reports success. Load runs an asset download and then a
 * UnityScene load, and sets Progress and IsSuccess from the callbacks. The download ID is kept so
 * Unload can stop the request.
 */
using System.Collections.Generic;
using UnityEngine;
using GarreLor;
namespace SceneMgr
{
    class UnitySceneNode : SceneNode
    {
        /// <summary>
        /// Set by Load from GetAssetFile and passed to StopDownloadTask in Unload; it stays empty
        /// if no load started.
        /// </summary>
        private string downloadID = "";
        public UnitySceneNode(SceneNodeType type)
            : base(type)
        {
        }
        /// <summary>
        /// 获取依赖资源ID
        /// </summary>
        /// <returns>依赖资源</returns>
        public override List<string> GetDependResourceIDs()
        {
            // The node depends only on BuildParam, so the list always holds that one entry.
            List<string> resIDs = new List<string>();
            resIDs.Add(BuildParam);
            return resIDs;
        }
        /// <summary>
        /// 模版方法
        /// </summary>
        /// <param name="data"></param>
        protected override void ProtectedLoad(object data = null)
        {
            if (mode == LoadMode.Default)
            {
                // A GUID goes straight to Load. Any other value is cached as a UNITY_PACKAGE model
                // at LOD0 first.
                if (SceneUtil.IsValidGuid(BuildParam))
                    Load();
                else
                {
                    string tempBuidParam = BuildParam;
                    BasicModel rootModel = new BasicModel(tempBuidParam, LODValue.LOD0,
                        ResStyle.NONE, FileCategory.UNITY_PACKAGE.ToString());
                    ResFactory.Instance.SaveLocalResourceToCacheByModel(rootModel,
                        (dicFiles, errMsg) =>
                        {
                            if (string.IsNullOrEmpty(errMsg))
                            {
                                // Every key overwrites BuildParam, so only the last key of the
                                // dictionary is loaded.
                                foreach (var pair in dicFiles)
                                {
                                    BuildParam = pair.Key;
                                }
                                // Load runs once, even when the dictionary was empty, in which
                                // case BuildParam keeps its earlier value.
                                Load();
                            }
                            else
                            {
                                Logger.LogWarning(string.Format("Load Failed!type:{0},resID:{1}", this.Type, this.BuildParam));
                                this.IsSuccess = false;
                            }
                        }, null);
                }
            }
            else if (mode == LoadMode.Memory)
            {
                this.IsSuccess = true;
            }
        }
        private UnityEngine.GameObject ExtractGameObjet(ResLoaderData data, string resID)
        {

            GameObject obj = data.Get() as GameObject;


            if (obj == null)
            {
                Logger.LogWarning("Extract Gameobject From " + resID + " Failed !");
                return null;
            }

            return obj;
        }
        private void Load()
        {
            this.downloadID = ResFactory.Instance.GetAssetFile(BuildParam, (downloadData) =>
                {
                    if (string.IsNullOrEmpty(downloadData.Error))
                    {
                        // The resource is loaded as UnityScene, not GameObject, after the download
                        // finishes without error.
                        ResFactory.Instance.LoadRes(LoaderResType.UnityScene,
                            BuildParam, (baseData) =>
                            {
                                GameObject obj = ExtractGameObjet(baseData, BuildParam);

                                // With no RealObject, the loaded object is destroyed and the
                                // callback returns without setting IsSuccess.
                                if (this.RealObject == null)
                                {
                                    GameObject.Destroy(obj);
                                    return;
                                }

                                if (obj != null)
                                {
                                    string name = obj.name;
                                    if (obj != null)
                                    {
                                        // The loaded object is used directly, not instantiated,
                                        // and replaces RealObject under its original name.
                                        this.RealObject = obj;
                                        this.RealObject.name = name;
                                    }
                                    this.IsSuccess = true;
                                }
                                else
                                {
                                    // A load that yields no GameObject marks the node as failed.
                                    this.IsSuccess = false;
                                }
                            }, (progress) => { }, false);
                    }
                    else
                    {
                        Logger.LogWarning(string.Format("Load Failed!type:{0},resID:{1}", this.Type, this.BuildParam));
                        this.IsSuccess = false;
                    }
                }, (progress) =>
                {
                    // The progress delegate is invoked and its value cast to float.
                    this.Progress = (float)progress();
                }, false);
        }

        public override void Unload()
        {
            // Cancels the download by the stored ID before the base class tears the node down.
            ResFactory.Instance.StopDownloadTask(downloadID);
            base.Unload();
        }
    }
}
