/*
 * Unpacks a scene package. The zip is extracted into a fresh timestamped folder under
 * persistentDataPath/temp, its contents are imported into the ResFactory cache, and every
 * top-level scene listed in the package's index.3dp is then created and loaded from memory.
 * Progress covers the import in the range 0 to 0.5, and a final 1 is sent once every scene load
 * has reported. CreateFolder sets tempFolder, and Load calls it first because every later step
 * reads that folder.
 */
using ICSharpCode.SharpZipLib.Zip;
using ResTransfer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using GarreLor;

namespace SceneMgr
{
    class ScenesLoader
    {
        string fileName;
        string tempFolder = "";
        /// <summary>
        /// Computed per instance from Unity's persistentDataPath; each package gets its own
        /// subfolder under it.
        /// </summary>
        string TEMP_DIR = Application.persistentDataPath + "/temp/";
        string INDEX_3DP = "index.3dp";
        public ScenesLoader(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// IsReset clears every scene in SceneManager before extraction starts. A failed unzip or a
        /// failed import reports false with a null scene list. A temporary GameObject hosts the
        /// ZipController and is destroyed when the unzip callback runs.
        /// </summary>
        public void Load(LoadPackageEvent loadFinished, PackageProgressEvent loadProgress, bool IsReset = true)
        {
            CreateFolder();
            if(IsReset)
            {
                SceneManager.Instance.Clear();
            }
            GameObject go = new GameObject("ZipController");
            ZipController zipController = go.AddComponent<ZipController>();
            zipController.UnZipPackageEvent += delegate (bool success)
            {
                if (success)
                {
                    // The temp folder is deleted inside the import callback on both paths, right
                    // after LoadAll3DP has been started or the failure has been reported.
                    ImportResToCache(tempFolder,(listGuids,errMsg)=>
                    {
                        //这里将整个包的缓解导入了res中，并且统一Load
						if(string.IsNullOrEmpty(errMsg))
                        LoadAll3DP(loadFinished, loadProgress);
                        else
                            loadFinished(false, null);
                        //刪除temp文件夹
                        Directory.Delete(tempFolder, true);
                    },progress=> 
                    {
                        // Maps import progress into the first half of the range; for example,
                        // import progress 0.4 is reported as 0.2.
                        if (loadProgress != null)
                            loadProgress(progress*0.5f);
                    },true);
               }
                else
                {
                    loadFinished(success, null);
                }
				// This runs right after the import is started, not after it completes. The import
				// callbacks do not use go.
				UnityEngine.Object.Destroy(go);
            };

            zipController.StartUnZip(fileName, tempFolder);
        }

        void ImportResToCache(string sourcePath,ImportCacheFinish finish ,Action<float> progressAction,bool bCover = true)
        {
            ResFactory.Instance.ImportResToCache(sourcePath, finish, progressAction, bCover);
        }
        /// <summary>
        /// Reads index.3dp into a temporary Link3DP root whose Infos map keys to values. Only keys
        /// made of a single '/'-separated segment are scene entries: "abc" is kept, while
        /// "parent/abc" (the form SaveSceneRootParent in ScenesPacker writes) is skipped.
        /// </summary>
        void LoadAll3DP(LoadPackageEvent loadFinished, PackageProgressEvent loadProgress)
        {
            RootNode sceneNode = SceneNodeFactory.CreateSceneNode(SceneNodeType.Link3DP) as RootNode;

            string filePath = tempFolder + INDEX_3DP;
            if (filePath != string.Empty)
            {
                sceneNode.LoadFromLocalFile(filePath, LoadMode.Memory);
            }
            List<string> filePathList = new List<string>();
            List<string> sceneIDS = new List<string>();
            IDictionaryEnumerator iter = sceneNode.Infos.GetEnumerator();
            while (iter.MoveNext())
            {
                string[] s = (iter.Key as string).Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                if (s.Length == 1)
                {
                    sceneIDS.Add(iter.Key.ToString());
                    filePathList.Add(iter.Value.ToString());
                }
            }

            // iCount counts scene loads still outstanding. Each finish callback lowers it by one,
            // and the callback that reaches zero reports the result, with bFinish keeping that
            // report from happening twice. bAllSuccess turns false if any scene failed.
            int iCount = sceneIDS.Count;
            bool bFinish = true;
            bool bAllSuccess = true;
            List<Scene> scenes = new List<Scene>();
            for (int i = 0; i < filePathList.Count; i++)
            {
                string sceneId = sceneIDS[i];
                // If a scene with this ID already exists, the new scene gets a random Guid so the
                // two IDs do not clash.
                if (SceneManager.Instance.IsContainScene(sceneId))
                    sceneId = Guid.NewGuid().ToString();
                var scene = SceneManager.Instance.InternalCreateScene(sceneId, false);
                scenes.Add(scene);
                scene.LoadSceneFinishedEvent +=
                (Scene page, bool success) =>
                {
                    iCount--;
                    if (!success)
                        bAllSuccess = false;
                    if (iCount == 0)
                    {
                        if (bFinish)
                        {
                            bFinish = false;
                            if (loadProgress != null)
                                loadProgress(1);
                            loadFinished(bAllSuccess, scenes);
                            // The temporary index node is destroyed only after every scene has
                            // reported.
                            sceneNode.Destroy();
                        }
                    }
                };
                scene.Load(filePathList[i], LoadMode.Memory, null, null);
            }
        }

        /// <summary>
        /// Restores parenting stored under "parent/&lt;guid&gt;" keys, whose value has the form
        /// "&lt;sceneRootGuid&gt;/&lt;nodeGuid&gt;", and s[1] is the child scene root's guid. When
        /// both value parts are equal, the child scene's root object goes under the other scene's
        /// root; otherwise it goes under the named node inside that scene. Both scenes must already
        /// exist in SceneManager.
        /// </summary>
        void SetSceneRootParent(RootNode root)
        {
            IDictionaryEnumerator iter = root.Infos.GetEnumerator();
            while (iter.MoveNext())
            {
                string[] s = (iter.Key as string).Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                if (s.Length > 1)
                {
                    string[] sett = (iter.Value as string).Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                    Scene sceneSett = null;
                    Scene sceneGet = null;
                    foreach (Scene scene in SceneManager.Instance.Scenes)
                    {
                        if (scene.RootSceneNode.Guid == sett[0])
                            sceneSett = scene;
                        if (scene.RootSceneNode.Guid == s[1])
                            sceneGet = scene;
                    }
                    if (sett[0] != sett[1])
                    {
                        sceneGet.RootSceneNode.RealObject.transform.SetParent(sceneSett.RootSceneNode.GetSceneNode(sett[1]).RealObject.transform);
                    }
                    else
                    {
                        sceneGet.RootSceneNode.RealObject.transform.SetParent(sceneSett.RootSceneNode.RealObject.transform);
                    }
                }
            }
        }

        /// <summary>
        /// Each call creates a new folder named from the local time, down to milliseconds, with the
        /// pattern yyyyMMddhhmmssfff.
        /// </summary>
        void CreateFolder()
        {
            if (!Directory.Exists(TEMP_DIR))
                Directory.CreateDirectory(TEMP_DIR);
            DateTime currentTime = DateTime.Now;
            string timeString = currentTime.ToString("yyyyMMddhhmmssfff");
            tempFolder = TEMP_DIR + timeString + "/";
            if (!Directory.Exists(tempFolder))
                Directory.CreateDirectory(tempFolder);
        }
    }
}
