/*
 * Static bridge between pages and VideoBackGroundManager: it sets and clears a page's video
 * background or dynamic sky on the page root. Init hands the manager a prefab from the dynamic sky
 * bundle and subscribes two handlers; Release removes them, and calling Init twice without Release
 * would subscribe each handler twice. A snapshot of the current page is taken whenever a video
 * scene is applied, and before a page snapshot the page's video is fitted to that page's camera
 * pose.
 */
using RenderHeads.Media.AVProVideo;
using System;
using UnityEngine;

using DynamicSkyComponent;
using PriviZo.DataProvider.BaseData;
using ND3DPPTCommon;
using GalroRo;
using PriviZo.PPTPage;
using PriviZo.PPTSceneModule;
using PriviZo.Snapshot;
using SylaTec;

namespace EltaTix
{
	public class VideoBgPageManger
	{
        public static void Init()
        {
            // Any failure is logged and swallowed; a throw before the subscriptions leaves both
            // handlers unsubscribed.
            try
            {
                var path = Application.streamingAssetsPath + "/ThirdPlugins/3DPPTEditor/dynamicsky.ab";
                var perfabGo = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(path, "DynamicVideo");
                VideoBackGroundManager.Instance.Init(perfabGo);

                VideoBackGroundManager.Instance.OnVideoSceneAppliedEvent += SnapShot;
                SnapshotManager.Instance.OnSnapshotStart += OnSnapshotStart;
            }
            catch (Exception e)
            {
                LogHelper.LogError(e);

            }
        }

        public static void Release()
        {
            VideoBackGroundManager.Instance.OnVideoSceneAppliedEvent -= SnapShot;
            SnapshotManager.Instance.OnSnapshotStart -= OnSnapshotStart;
        }

        private static void OnSnapshotStart(object sender, SnapshotEventArgs e)
        {
            if (e.Target is GameObject)
            {
                var video = VideoBackGroundManager.Instance.GetVideoGo(e.Target as GameObject);
                if (video)
                {
                    var page = e.Target as GameObject;
                    // Page ids come from the object name after its first four characters: a root
                    // named Page12 gives id 12.
                    if (page.name.Contains("Page"))
                    {
                        var pageId = page.name.Remove(0, 4);
                        PageInstance pageInstance =  FileManager.Instance.CurrentFile.GetPageById(pageId);
                        if (pageInstance != null)
                        {
                            SceneTrack track = SceneTrackController.Instance.GetSceneTrackByPage(pageInstance);
                            // A temporary object carries the track's camera position and rotation
                            // so Fit can read them as a Transform; it is destroyed right after.
                            var temp = new GameObject("temp");
                            temp.transform.position = track.GetCameraPos();
                            temp.transform.eulerAngles = track.GetCameraRot();
                            VideoBackGroundManager.Instance.PageVideoBgs[page].fitCamera.Fit(
                                CameraManager.MainCamera, temp.transform);
                            GameObject.Destroy(temp);
                        }

                    }
                }
            }
        }

        private static void SnapShot(MediaPlayer player)
        {
            // The player argument is not read; the snapshot is always of the file's current page.
            SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.CurrentPage);
        }
        public static void SetPageDynamicSky(PageInstance page)
        {
            SetPageVideoBG(page, 9);
        }

        public static void SetPageVideoBG(PageInstance page, int videoId)
        {
            // Id 9, the value SetPageDynamicSky passes, maps to type 1; every other id maps to
            // type 0.
            var videoType = videoId == 9 ? 1 : 0;
            SetPageVideoBG(page,videoId,videoType);
        }

        public static void SetPageVideoBG(PageInstance page, int videoId, int videoType)
        {
            DynamicSkyComponent.VideoBackGroundManager.Instance.OnSetVideoSceneBG(videoId, page.Root, videoType, page.Root.transform);
            var video = DynamicSkyComponent.VideoBackGroundManager.Instance.GetVideoGo(page.Root);
            // Scale is divided by the root's x scale: with a root scale of 2 the video's local
            // scale becomes 0.5, giving world scale 1 under an evenly scaled root.
            video.transform.localScale = Vector3.one / page.Root.transform.localScale.x;
        }

        public static void ClosePageVideoBG(PageInstance page)
        {
            DynamicSkyComponent.VideoBackGroundManager.Instance.OnCloseVideoBg(page.Root);
        }

      
        public static void ClosePageDynamicSky(PageInstance page)
        {
            DynamicSkyComponent.VideoBackGroundManager.Instance.OnCloseDynamicSky(page.Root);
        }
    }
}
