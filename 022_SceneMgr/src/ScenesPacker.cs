/*
 * Builds a scene package. Each scene is saved to a .3dp file in a timestamped save folder, that
 * file is imported into the ResFactory cache, and the returned cache key becomes the scene root's
 * BuildParam and an entry in a temporary index.3dp root. When the last import callback arrives,
 * the index is written into a timestamped temp folder, the needed resources are exported from the
 * cache into that folder, and the folder is zipped to fileName. CreateFolder sets saveFolder and
 * tempFolder, which Pack and ExportResToCache both use, so Pack must run before the export step
 * reads them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ResTransfer;
using UnityEngine;
using UnityEngine.UI;
using GarreLor;

namespace SceneMgr
{
    class ScenesPacker
    {
        string fileName;
        string saveFolder = "";
        string tempFolder = "";
        string TEMP_DIR = Application.persistentDataPath + "/temp/";
        string SAVE_DIR = Application.persistentDataPath + "/save/";
        string INDEX_3DP = "index.3dp";
        public ScenesPacker(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// listScenes limits the package to those scenes; otherwise every scene in SceneManager is
        /// used, and an empty set reports false at once. IsPackRes chooses whether each scene's
        /// dependent resources are exported as well.
        /// </summary>
        public void Pack(LoadSavePackageEvent packFinished, PackageProgressEvent loadProgress, bool IsPackRes = true, List<Scene> listScenes = null)
        {
            try
            {
                // Counts import callbacks still outstanding. It starts at the scene count, and the
                // callback that brings it to zero finishes the pack.
                int iCount;

                CreateFolder();
                var rootNode = SceneNodeFactory.CreateSceneNode(SceneNodeType.Link3DP) as RootNode;
                string indexFilePath = tempFolder + INDEX_3DP;
                List<Scene> scenes = new List<Scene>();
                if (listScenes != null)
                {
                    iCount = listScenes.Count;
                    scenes = listScenes;
                }
                else
                {
                    iCount = SceneManager.Instance.Scenes.Count;
                    scenes = SceneManager.Instance.Scenes;
                }
                if (iCount == 0)
                {
                    rootNode.Destroy();
                    packFinished(false);
                    return;
                }
                // Shared by all import callbacks: any single failed import fails the whole pack,
                // but only after every callback has arrived.
                bool importFailed = false;
                for (int i = 0; i < scenes.Count; ++i)
                {
                    var scene = scenes[i];
                    // For example, SceneID "s1" is saved to saveFolder + "s1.3dp".
                    string buildPath = saveFolder + scene.SceneID + ".3dp";
                    scene.SaveToLocalFile(buildPath);
                    ResFactory.Instance.SaveLocalResourceToCacheByModel(new BasicModel(buildPath, LODValue.LOD0, GarreLor.ResStyle.NONE, FileCategory.CONFIG_FILE, false), (dicFiles, errMsg) =>
                    {
                        if (string.IsNullOrEmpty(errMsg))
                        {
                            // Every returned key is assigned in turn, so if the dictionary holds
                            // more than one entry, the last one wins.
                            foreach (KeyValuePair<String, BasicModel> filePath in dicFiles)
                            {
                                scene.RootSceneNode.BuildParam = filePath.Key;

                                // The index maps each scene ID to its cache key; ScenesLoader
                                // reads these single-segment keys back as scene entries.
                                rootNode.SetInfo(scene.SceneID, scene.RootSceneNode.BuildParam);
                            }
                        }
                        else
                        {
                            importFailed = true;
                        }
                        iCount--;
                        if (iCount == 0)
                        {
                            if (importFailed)
                            {
                                rootNode.Destroy();
                                if (packFinished != null)
                                    packFinished(false);
                                return;
                            }
                            //整个文件需要的资源都已导入缓存,调用 ExportResFromCache
                            rootNode.SaveToLocalFile(indexFilePath, null, false);
                            ExportResToCache(packFinished, loadProgress, IsPackRes, scenes);
                            // The index root is destroyed right after the export is started; the
                            // export only uses the collected ID list.
                            rootNode.Destroy();
                        }

                    }, null);
                }
            }
            catch (Exception e)
            {
                // Only exceptions thrown synchronously here reach this handler; failures inside
                // the callbacks report through their own completion paths.
                Debug.Log(e);
                packFinished(false);
            }
        }

        /// <summary>
        /// Records that a scene's root object sits under an object that belongs to another scene
        /// node. It stores the key "parent/&lt;rootGuid&gt;" with the value
        /// "&lt;parentSceneRootGuid&gt;/&lt;parentNodeGuid&gt;", the form
        /// ScenesLoader.SetSceneRootParent reads.
        /// </summary>
        void SaveSceneRootParent(Scene scene, RootNode root)
        {
            if (scene.RootSceneNode.RealObject.transform.parent != null)
            {
                GameObject parentObject = scene.RootSceneNode.RealObject.transform.parent.gameObject;
                if (parentObject != null && parentObject.GetComponent<SceneNodeTagComponent>() != null)
                {
                    SceneNodeDescriptor descriptor = SceneManager.Instance.FindSceneNode(parentObject);
                    if (descriptor.Scene != null)
                    {
                        root.SetInfo("parent/" + scene.RootSceneNode.Guid, descriptor.SceneRoot.Guid + "/" + descriptor.Guid);
                    }
                }
            }
        }

        /// <summary>
        /// With IsPackRes false, only the scene files' own BuildParams are exported, and they are
        /// taken from all SceneManager scenes rather than from saveScenes. With IsPackRes true,
        /// GetAllListResIDS collects the scenes' resources and their dependencies.
        /// </summary>
        void ExportResToCache(LoadSavePackageEvent packFinished,PackageProgressEvent loadProgress, bool IsPackRes = true, List<Scene> saveScenes = null)
        {
            List<string> listResIDS = new List<string>();
            if (!IsPackRes)
            {
                foreach (var scene in SceneManager.Instance.Scenes)
                {
                    listResIDS.Add(scene.RootSceneNode.BuildParam);
                }
            }
            else
            {
                listResIDS = GetAllListResIDS(saveScenes);
            }
            // After the export, tempFolder is zipped into fileName. On success both working
            // folders are deleted; on failure they stay on disk.
            ExportResFromCache(listResIDS, tempFolder, (listGuids, errMsg) =>
            {
                // This temporary GameObject hosts the ZipController and is destroyed in the
                // compress callback.
                GameObject go = new GameObject("ZipController");
                ZipController zipController = go.AddComponent<ZipController>();
                zipController.CompressPackageEvent += delegate (bool success)
                {
                    if (packFinished != null)
                        packFinished(success);
                    if (loadProgress != null)
                        loadProgress(1f);
                    if (success)
                    {
                        Directory.Delete(saveFolder, true);
                        Directory.Delete(tempFolder, true);
                    }
                    UnityEngine.Object.Destroy(go);
                };
                zipController.StartCompress(tempFolder, fileName);
            }, progress =>
            {
                // Export progress is passed on unscaled, and a final 1 is sent after the zip
                // finishes.
                if (loadProgress != null)
                    loadProgress(progress);
            });
        }

        void ExportResFromCache(List<String> listResID, string destPath, ExportCacheFinish finish, Action<float> progressAction)
        {
            ResFactory.Instance.ExportResFromCache(listResID, destPath, finish, progressAction);
        }

        /// <summary>
        /// The save folder and the temp folder share the same timestamp name, so one pack's two
        /// folders can be matched.
        /// </summary>
        void CreateFolder()
        {
            if (!Directory.Exists(TEMP_DIR))
                Directory.CreateDirectory(TEMP_DIR);
            if (!Directory.Exists(SAVE_DIR))
                Directory.CreateDirectory(SAVE_DIR);
            DateTime currentTime = DateTime.Now;
            string timeString = currentTime.ToString("yyyyMMddhhmmssfff");
            saveFolder = SAVE_DIR + timeString + "/";
            tempFolder = TEMP_DIR + timeString + "/";
            Directory.CreateDirectory(saveFolder);
            Directory.CreateDirectory(tempFolder);
        }

        /// <summary>
        /// Each scene contributes its ResID first, then the BuildParams and dependency IDs found in
        /// its nodes. Those node IDs skip duplicates and anything SceneUtil.IsValidGuid rejects,
        /// but the scene's own ResID is added without either check.
        /// </summary>
        List<string> GetAllListResIDS(List<Scene> saveScenes = null)
        {
            List<Scene> scenes = new List<Scene>();
            List<string> listAllResIDS = new List<string>();
            if (saveScenes != null)
            {
                scenes = saveScenes;
            }
            else
            {
                scenes = SceneManager.Instance.Scenes;
            }

            for (int i = 0; i < scenes.Count; i++)
            {
                listAllResIDS.Add(scenes[i].ResID);
                List<string> listSceneNodeDatas = GetSceneNodeData(scenes[i].RootSceneNode.SceneNodes);
                for (int j = 0; j < listSceneNodeDatas.Count; ++j)
                {
                    if (!listAllResIDS.Contains(listSceneNodeDatas[j]) && SceneUtil.IsValidGuid(listSceneNodeDatas[j]))
                    {
                        listAllResIDS.Add(listSceneNodeDatas[j]);
                    }
                }
            }
            return listAllResIDS;
        }

        /// <summary>
        /// Recurses into Link3DP and Copy3DP nodes through their SceneNodes list; other node types
        /// report their dependencies through GetDependResourceIDs, which may return null.
        /// Dependency IDs are deduplicated within this call, but each node's own BuildParam is
        /// added without a duplicate check.
        /// </summary>
        List<string> GetSceneNodeData(List<SceneNode> sceneNodes)
        {
            List<string> listSceneNodeData = new List<string>();
            foreach (var item in sceneNodes)
            {
                if (!string.IsNullOrEmpty(item.BuildParam))
                {
                    listSceneNodeData.Add(item.BuildParam);
                }
                List<string> listdepends = new List<string>();

                if (item.Type == SceneNodeType.Link3DP || item.Type == SceneNodeType.Copy3DP)
                {
                    RootNode rootNode = item as RootNode;
                    listdepends = GetSceneNodeData(rootNode.SceneNodes);
                }
                else
                {
                    listdepends = item.GetDependResourceIDs();
                }
                if (listdepends != null)
                {
                    for (int i = 0; i < listdepends.Count; ++i)
                    {
                        if (!listSceneNodeData.Contains(listdepends[i]))
                        {
                            listSceneNodeData.Add(listdepends[i]);
                        }
                    }
                }
            }
            return listSceneNodeData;
        }

    }
}
