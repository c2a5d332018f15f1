/*
 * Loads the one resource named by BuildParam as a GameObject and instantiates it into RealObject.
 * ProtectedLoad picks the path. In Default mode, a GUID BuildParam is loaded directly, while any
 * other value is first saved into the resource cache and each resulting key is loaded. Memory mode
 * skips loading and just reports success. Load chains an asset download to a GameObject load and
 * sets Progress and IsSuccess from the callbacks. It also keeps the download ID so Unload can stop
 * the request before the base cleanup.
 */
using System.Collections.Generic;
using UnityEngine;
using GarreLor;
namespace SceneMgr
{
    sealed class DefaultNode : SceneNode
    {
        /// <summary>
        /// Holds the ID returned by GetAssetFile in Load, which Unload passes to StopDownloadTask;
        /// it stays empty until Load has run.
        /// </summary>
        private string downloadID = "";

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="type">结点类型</param>
        public DefaultNode(SceneNodeType type)
            : base(type)
        {
        }
        /// <summary>
        /// 获取依赖资源ID
        /// </summary>
        /// <returns>依赖资源</returns>
        public override List<string> GetDependResourceIDs()
        {
            // The only dependency is BuildParam itself, so the list always has exactly one entry,
            // even when BuildParam is null or empty.
            List<string> resIDs = new List<string>();
            resIDs.Add(BuildParam);
            return resIDs;
        }

        /// <summary>
        /// protected
        /// </summary>
        /// <param name="data">参数</param>
        protected override void ProtectedLoad(object data = null)
        {
            if (mode == LoadMode.Default)
            {
                // A GUID is fetched directly. Any other value is wrapped in a BasicModel (LOD0, no
                // style, UNITY_PACKAGE category) and cached first.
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
                                // Each key in the returned dictionary becomes BuildParam and
                                // starts its own Load, so downloadID ends up with the ID of the
                                // last call. With an empty dictionary, nothing loads and IsSuccess
                                // is never set.
                                foreach (var pair in dicFiles)
                                {
                                    BuildParam = pair.Key;
                                    Load();
                                }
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
                // No download happens in Memory mode; the node is marked successful at once.
                this.IsSuccess = true;
            }
        }

        private void Load()
        {
            // The asset file is downloaded first, and the GameObject is loaded by the same
            // BuildParam only when the download's Error is null or empty.
            this.downloadID = ResFactory.Instance.GetAssetFile(BuildParam, (downloadData) =>
            {
                if (string.IsNullOrEmpty(downloadData.Error))
                {
                    ResFactory.Instance.LoadRes(LoaderResType.GameObject, 
                        BuildParam, (baseData) =>
                        {
                            GameObject obj = ExtractGameObjet(baseData, BuildParam);

                            // The loaded asset is instantiated only when a RealObject already
                            // exists, and the copy replaces it. IsSuccess becomes true even when
                            // extraction returned null.
                            if (obj != null && RealObject != null)
                            {
                                this.RealObject = GameObject.Instantiate(obj);
                            }
                            this.IsSuccess = true;
                        }, (progress) => { }, false);
                }
                else
                {
                    Logger.LogWarning(string.Format("Load Failed! Type: {0}, ResID: {1}",
                        this.Type, this.BuildParam));
                    this.IsSuccess = false;
                }
            }, (progress) =>
            {
                // progress is invoked to read the current value, which is cast to float for
                // Progress.
                this.Progress = (float)progress();
            }, false);
        }

        /// <summary>
        /// 提起结点的gameobject对象
        /// </summary>
        /// <param name="data">参数加载</param>
        /// <param name="resID">资源表示</param>
        /// <returns>返回结点对象</returns>
        private GameObject ExtractGameObjet(ResLoaderData data, string resID)
        {

            // as yields null when the loaded object is not a GameObject; that case is logged and
            // returns null.
            GameObject obj = data.Get() as GameObject;


            if (obj == null)
            {
                Logger.LogWarning("Extract Gameobject From " + resID + " Failed !");
                return null;
            }

            return obj;
        }

        /// <summary>
        /// 停止下载请求
        /// </summary>
        public override void Unload()
        {
            // Stops the pending download before the base teardown, using whatever ID Load last
            // stored, or the empty string if Load never ran.
            ResFactory.Instance.StopDownloadTask(downloadID);
            base.Unload();
        }

    }
}
