/*
 * Sets up and tears down the 3D scene for slides. Init first initializes the image background,
 * then copies the scene configuration out of the app assets as a task, and only after that
 * initializes the online resource list, scene data, scene resources and the PPT scene controller,
 * in that order. When the controller reports the scene created, the scene track controller is
 * pointed at the default scene's folder and given GetPPTRatio to scale pages, and track changes
 * are forwarded to the page objects.
 */
using Autofac;
using ND3DPPTCommon;
using GalroRo;
using SylaTec;
using PriviZo.PPTFile;
using PriviZo.PPTSceneModule;
using System;
using System.Collections;
using System.IO;

namespace ValsaRo
{
    internal class SceneComponent : IComponent
    {
        public string ComponentName
        {
            get { return "场景"; }
        }

        public void Init(string tempDirctory)
        {
            // Image Bg
            ImageBgComponent.ImageScene.Instance.Initialize(IntPtr.Zero);
            string scenesDirPath = "Config/Scenes";
            string targetPath = Path.Combine(tempDirctory, scenesDirPath);
            // The copy target is tempDirctory/Config/Scenes; the later init calls read Config
            // under the same directory, so they are chained through callbacks to run only after
            // the copy.
            Task.CreateTask(AnsycCopyAssetFile(scenesDirPath, targetPath, () =>
            {
                //登录星落后会触发，因此需要先把逻辑取消掉
                OnlineResListManager.Instance.LoginCompleteEvent = null;
                //异步需要创建缓存后再创建场景
                OnlineResListManager.Instance.Initialize(() =>
                {
                    // Runs only once the online resource list has initialized; configPath is the
                    // parent of the copied scenes folder.
                    string configPath = Path.Combine(tempDirctory, "Config");
                    SceneDataManager.Instance.Init(configPath);
                    SceneResourceManager.Instance.Init(configPath);
                    PPTSceneController.Instance.Initialize(configPath, targetPath, OnPPTSceneCreated);
                });
            }), true);
        }

        /// <summary>
        /// A coroutine that copies the asset folder only when the target is missing or empty, so an
        /// already filled folder is reused; the callback runs in both cases, so initialization
        /// never waits on a copy it does not need.
        /// </summary>
        IEnumerator AnsycCopyAssetFile(string dir, string targetPath, Action callback)
        {
            if (!Directory.Exists(targetPath) ||
                Directory.GetFileSystemEntries(targetPath).Length == 0)
            {
                // Yields once before the copy call.
                yield return null;
                AndroidSender.CopyAssetFile(dir, targetPath);
            }

            if (callback != null)
                callback();
        }

        /// <summary>
        /// Releases the image background, then the scene controller, data and resources, and
        /// finally clears the scene tracks.
        /// </summary>
        public void Release()
        {
            //Image Bg
            ImageBgComponent.ImageScene.Instance.Release();

            PPTSceneController.Instance.Release();
            SceneDataManager.Instance.Release();
            SceneResourceManager.Instance.Release();
            SceneTrackController.Instance.Clear();
        }

        void OnPPTSceneCreated()
        {
            // The track folder is ScenesPath joined with the default scene id.
            string defSceneId = PPTSceneController.Instance.GetDefaultSceneDataId();
            string pptFileScenePath = PPTSceneController.Instance.ScenesPath;
            string track = Path.Combine(pptFileScenePath, defSceneId);
            SceneTrackController.Instance.Initialize(track, GetPPTRatio);
            // Removing before adding keeps a single subscription even when the scene is created
            // more than once.
            SceneTrackController.Instance.OnPageTrackChanged -= OnPageTrackChanged;
            SceneTrackController.Instance.OnPageTrackChanged += OnPageTrackChanged;
        }

        void OnPPTSceneLoadCompleted(string folder, bool isSuccess)
        {
            if (!string.IsNullOrEmpty(folder) && isSuccess)
            {
                string pptFileScenePath = PPTSceneController.Instance.ScenesPath;
                string track = Path.Combine(pptFileScenePath, folder);
                SceneTrackController.Instance.Clear();
                SceneTrackController.Instance.Initialize(track, GetPPTRatio);
                PageScaleController.Instance.SetPageScale(1.0f);

                if (FileManager.Instance.CurrentFile != null)
                {
                    //动态构建场景轨道
                    for (int i = 0; i < FileManager.Instance.CurrentFile.PageCount; i++)
                    {
                        var page = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, i);
                        if (page != null)
                        {
                            if (i == 0)
                            {
                                ImageBgComponent.ImageScene.Instance.HidePageBackdropImage(page);
                            }

                            int pageIndex = FileManager.Instance.GetPageIndex(FileManager.Instance.CurrentFile, page);
                            SceneTrackController.Instance.SetPageSceneTrack(page, pageIndex, -1, -1, page.PanoramaKey);

                            //设置对象位置
                            SceneTrackController.Instance.SetGObjByPPTPoint(page.Root, SceneTrackController.Instance.GetSceneTrackByPage(page),i);
                        }
                    }

                    if (FileManager.Instance.CurrentFile.CurrentPage != null)
                    {
                        var sceneTrack =
                            SceneTrackController.Instance.GetSceneTrackByPage(FileManager.Instance.CurrentFile.CurrentPage);

                        //设置对象位置
                        SceneTrackController.Instance.SetGObjByPPTPoint(FileManager.Instance.CurrentFile.CurrentPage.Root,
                            sceneTrack, FileManager.Instance.CurrentFile.CurrentPageIndex);
                        SceneTrackController.Instance.SetGObjByCamPoint(CameraManager.MainCamera.gameObject, sceneTrack);
                    }
                }
            }

            RefreshPageSnapshot();
        }

        void OnPageTrackChanged(object sender, SceneTrackChangedEvent e)
        {
            PriviZo.PPTPage.PageInstance page = e.Target;
            if (page != null)
            {
                // Stores the new track index on the page, then positions its root on that track
                // using the page's index in the current file.
                page.TrackIndex = e.SceneTrackIndex;
                var track = e.SceneTrack;
                SceneTrackController.Instance.SetGObjByPPTPoint(page.Root,track,FileManager.Instance.CurrentFile.GetPageIndex(page));
                if (page.Root!=null)
                {
                    // Multiplies whatever scale the root has after positioning, so a value of 0.5
                    // turns a scale of 2 into 1.
                    page.Root.transform.localScale *= page.DisplayTemplatePageSizeValue;
                }
            }
        }

        float GetPPTRatio(FileInstance file, int pageIndex)
        {
            // Adapts the ratio callback SceneTrackController expects, taking world mode and layout
            // version from SceneTrackManager.
            return MobileEditorUtility.GetRatioInPPTX2Screen(file, pageIndex, SceneTrackManager.Instance.isWorld, SceneTrackManager.Instance.Version);
        }

        void RefreshPageSnapshot()
        {
            // Snapshots every page of the current file in order; nothing happens without a current
            // file.
            if (FileManager.Instance.CurrentFile!=null)
            {
                int pageCount = FileManager.Instance.CurrentFile.PageCount;
                for (int i = 0; i < pageCount; i++)
                {
                    var page = FileManager.Instance.CurrentFile.GetPage(i);
                    SnapshotHelper.SnapshotPage(page);
                }
            }
        }
    }
}
