/*
 * Loads a scene node whose content comes from a pluggable custom-type factory. When a factory is
 * registered for the node's type, ProtectedLoad hands the build parameter straight to it.
 * Otherwise the resource is first downloaded to learn its file name: a .3dp file replaces this
 * node with a Link3DP root node, and any other extension picks a factory by file name before the
 * same factory load runs. Progress is split between the download and the factory load, and the
 * download id is kept so Unload can stop a download.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using CustomTypeInterface;
using UnityEngine;
using GarreLor;

namespace SceneMgr
{
    //除了模型/场景/动画外的节点
    class CustomTypeNode : SceneNode
    {
        /// <summary>
        /// Looked up by node type in the constructor and may be null; in that case
        /// LoadUnknowCustomType later replaces it with a lookup by the downloaded file name.
        /// </summary>
        private FactoryInfo factory;
        /// <summary>
        /// Set from the downloaded file's extension; when true, a successful load retypes the node
        /// as Link3DP or Model from the loaded object's name.
        /// </summary>
        private bool isAssetBundle;
        /// <summary>
        /// Share of the total progress given to the download, with the factory load filling the
        /// rest. With 0.5, a download at 40% reports 0.2, a finished download 0.5, and a factory
        /// load at 60% after it 0.5 + 0.5 * 0.6 = 0.8.
        /// </summary>
        float downloadAssetWeight = 0.5f;
        float downloadAssetProgress = 0.0f;
        /// <summary>
        /// Id returned by ResFactory for the requested download; stays empty when nothing was
        /// requested.
        /// </summary>
        string downloadID = "";
        public override string GetFactoryBuildParam()
        {
            // Only a loaded, successful node in Default mode asks the factory; a fresh value is
            // cached in BuildParam, and a null answer keeps the previous one.
            if(factory != null && mode == LoadMode.Default && RealObject != null && IsSuccess)
            {
                string buildParam = factory.CustomTypeFactory.GetBuildParam(RealObject);
                if(buildParam != null)
                {
                    BuildParam = buildParam;
                    return BuildParam;
                }
                else
                {
                    return BuildParam;
                }
            }
            return BuildParam;
        }

        public override IHierarchy HierarchyRoot
        {
            get { return factory?.HierarchyRoot; }
        }

        public CustomTypeNode(SceneNodeType type)
            :base(type)
        {
            factory = CustomTypeLoader.Instance.FindFactory(Type);
        }

        public override List<string> GetDependResourceIDs()
        {
            if(factory != null)
            {
                // Without a factory the result is null rather than an empty list.
                return factory.CustomTypeFactory.GetDependResourceIDs(base.RealObject);
            }
            return null;
        }

        public override void Unload()
        {
            // Copies the current BuildParam into buildParam, which both load paths read, so a
            // reload in a non-Memory mode uses the latest value.
            if (mode != LoadMode.Memory)
            {
                buildParam = BuildParam;
            }
            // An id is present only after GetFileNameByResId ran, so only loads without a
            // type-based factory reach this call.
            if(!string.IsNullOrEmpty(downloadID))
            {
                ResFactory.Instance.StopDownloadTask(downloadID);
            }
            base.Unload();
        }

        protected override void ProtectedLoad(object data = null)
        {
            if (factory != null)
            {
                LoadSceneNodeByFactory(data);
            }
            else
            {
                LoadUnknowCustomType(data);
            }
        }

        /// <summary>
        /// Completion callback of the factory load; it decides which GameObject the node keeps and
        /// then sets IsSuccess in every case, failure included.
        /// </summary>
        private void OnLoadCustomTypeFinished(bool isSuccess, GameObject obj)
        {
            if (isSuccess)
            {
                if (isAssetBundle)
                {
                    // A loaded object named "SceneRoot" marks the bundle as a 3DP scene.
                    Type = obj.name.Equals("SceneRoot") ? SceneNodeType.Link3DP : SceneNodeType.Model;
                }
                // With no RealObject the loaded object is destroyed; in Memory mode the existing
                // RealObject keeps its identity and only takes the name and, if present, a
                // RectTransform; in other modes the loaded object becomes RealObject.
                if (RealObject == null)
                {
                    GameObject.Destroy(obj);
                }
                else if (mode == LoadMode.Memory)
                {
                    RealObject.name = obj.name;
                    if (obj.GetComponent<RectTransform>() != null)
                    {
                        RealObject.AddComponent<RectTransform>();
                    }
                    GameObject.Destroy(obj);
                }
                else
                {
                    RealObject = obj;
                }
                Logger.Log(string.Format("CustomTypeFactory load success! FactoryInfo:{0}", factory.ToString()));
            }
            else
            {
                Logger.LogWarning(string.Format("CustomTypeFactory load failed! FactoryInfo:{0}", factory.ToString()));
            }
            IsSuccess = isSuccess;
        }

        private void OnCustomTypeProgressUpdated(float progress)
        {
            // Progress reports arriving after success are ignored so Progress cannot move back.
            if (IsSuccess == true)
            {
                return;
            }
            // When no download preceded the load, downloadAssetProgress is 0 and this term alone
            // spans 0 to 0.5.
            Progress = downloadAssetProgress + (1 - downloadAssetWeight) * progress;
        }

        private void OnDownloadAssetFileFinished()
        {
            // Sets the download share to its full weight whether or not the download succeeded.
            OnDownloadAssetFileProgressUpdated(1.0f);
        }

        private void OnDownloadAssetFileProgressUpdated(float progress)
        {
            this.downloadAssetProgress = downloadAssetWeight * progress;
            Progress = downloadAssetProgress;
        }

        private void GetFileNameByResId(string resId, Action<string> finished)
        {
            string fileName = string.Empty;
            // The callback runs for success and failure alike: fileName stays empty on error, and
            // finished always receives it.
            downloadID = ResFactory.Instance.GetAssetFile(resId, (downloadData) =>
              {
                  if ((string.IsNullOrEmpty(downloadData.Error)) && (!string.IsNullOrEmpty(downloadData.LocalPath)))
                  {
                      fileName = System.IO.Path.GetFileName(downloadData.LocalPath);
                  }
                  else
                  {
                      Logger.LogWarning(string.Format("Download Resource Failed : {0},\r\n ErrorMessage:{1}", resId, downloadData.Error));
                  }
                  OnDownloadAssetFileFinished();
                  finished?.Invoke(fileName);
              }, (downloadProgress) =>
              {
                  // The progress value arrives as a delegate that must be invoked to read it.
                  OnDownloadAssetFileProgressUpdated((float)downloadProgress.Invoke());
              }, false, "");
        }

        private void LoadSceneNodeByFactory(object data)
        {
            if(factory?.CustomTypeFactory != null)
            {
                // Memory mode marks success at once without calling the factory; modes other than
                // Default and Memory leave IsSuccess unchanged.
                if (mode == LoadMode.Default)
                {
                    factory.CustomTypeFactory.Load(this.buildParam, (isSuccessed,go) =>
                      {
                          OnLoadCustomTypeFinished(isSuccessed, go);
                      }, OnCustomTypeProgressUpdated, data);
                }
                else if(mode==LoadMode.Memory)
                {
                    IsSuccess = true;
                }
            }
            else
            {
                IsSuccess = false;
            }
        }

        private void LoadUnknowCustomType(object data)
        {
            // Here buildParam is a resource id; the downloaded file's extension decides how the
            // node loads.
            GetFileNameByResId(this.buildParam, (fileName) =>
              {
                  Logger.Log(string.Format("Downloaded file extension:{0}",fileName));
                  if (fileName.EndsWith(".3dp", StringComparison.OrdinalIgnoreCase))
                  {
                      LoadAs3DP(buildParam,data);
                      return;
                  }
                  // An empty fileName from a failed download matches neither extension and is
                  // passed to FindFactory as is.
                  isAssetBundle = fileName.EndsWith(".assetbundle", StringComparison.OrdinalIgnoreCase);
                  factory = CustomTypeLoader.Instance.FindFactory(fileName);
                  // The node type becomes the enum member whose name equals factory.Type (a
                  // case-sensitive match), otherwise Unknown, while rawType keeps the string
                  // itself.
                  if ((factory != null) && (!string.IsNullOrEmpty(factory.Type)))
                  {
                      Type = SceneNodeType.Unknown;
                      if(Enum.IsDefined(typeof(SceneNodeType),factory.Type))
                      {
                          Type = (SceneNodeType)Enum.Parse(typeof(SceneNodeType), factory.Type);
                      }
                      rawType = factory.Type;
                  }
                  // Runs even when no factory was found; LoadSceneNodeByFactory then sets
                  // IsSuccess to false.
                  LoadSceneNodeByFactory(data);
              });

        }

        private void LoadAs3DP(string filePath,object data = null)
        {
            // A Link3DP node takes this node's Guid in the root, is registered in the descriptor
            // pool, and loads buildParam reporting through this node's finish and progress
            // callbacks.
            var newNode = RootSceneNode.ReplaceSceneNode(Guid,SceneNodeType.Link3DP);
            SceneNodeDescriptorPool.Instance.AddSceneNodeDescriptor(newNode);
            newNode.Load(buildParam, mode, this.LoadFinishedCallback, ProgressUpdatedCallback, null);
        }
    }
}
