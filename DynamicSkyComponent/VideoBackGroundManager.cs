using System;
using System.Collections.Generic;
using System.IO;
using RenderHeads.Media.AVProVideo;
using UnityEngine;

namespace DynamicSkyComponent
{
    /// <summary>
    /// The pages' background videos (the dynamic sky is video 9): each page root gets its video object from
    /// the prefab, playing StreamingAssets/ThirdPlugins/DynamicSky/VideoScene_{id}.mp4; applying one tells
    /// OnVideoSceneAppliedEvent.
    /// </summary>
    public class VideoBackGroundManager
    {
        private static readonly VideoBackGroundManager instance = new VideoBackGroundManager();

        public static VideoBackGroundManager Instance
        {
            get { return instance; }
        }

        public event Action<MediaPlayer> OnVideoSceneAppliedEvent;

        public Dictionary<GameObject, VideoBackGround> PageVideoBgs { get; private set; }

        private GameObject _prefab;

        private VideoBackGroundManager()
        {
            PageVideoBgs = new Dictionary<GameObject, VideoBackGround>();
        }

        public void Init(GameObject prefab)
        {
            _prefab = prefab;
        }

        /// <summary>
        /// Shows the video of that id behind the page (made under parent the first time) and plays it.
        /// </summary>
        public void OnSetVideoSceneBG(int videoId, GameObject pageRoot, int videoType, Transform parent)
        {
            if (pageRoot == null)
            {
                return;
            }
            VideoBackGround bg;
            if (!PageVideoBgs.TryGetValue(pageRoot, out bg) || bg.videoGo == null)
            {
                GameObject go = _prefab != null ? UnityEngine.Object.Instantiate(_prefab) : new GameObject("DynamicVideo");
                go.transform.SetParent(parent, false);
                FitCamera fitCamera = go.GetComponent<FitCamera>();
                bg = new VideoBackGround
                {
                    videoGo = go,
                    player = go.GetComponentInChildren<MediaPlayer>() ?? go.AddComponent<MediaPlayer>(),
                    fitCamera = fitCamera != null ? fitCamera : go.AddComponent<FitCamera>()
                };
                PageVideoBgs[pageRoot] = bg;
            }
            bg.videoId = videoId;
            bg.videoType = videoType;
            bg.videoGo.SetActive(true);
            string path = Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/DynamicSky/VideoScene_" + videoId + ".mp4");
            bg.player.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, path, true);
            if (OnVideoSceneAppliedEvent != null)
            {
                OnVideoSceneAppliedEvent(bg.player);
            }
        }

        public GameObject GetVideoGo(GameObject pageRoot)
        {
            VideoBackGround bg;
            if (pageRoot != null && PageVideoBgs.TryGetValue(pageRoot, out bg))
            {
                return bg.videoGo;
            }
            return null;
        }

        /// <summary>
        /// The type of the page's video: 1 the dynamic sky, 0 a plain video, -1 none.
        /// </summary>
        public int GetVideoType(GameObject pageRoot)
        {
            VideoBackGround bg;
            if (pageRoot != null && PageVideoBgs.TryGetValue(pageRoot, out bg))
            {
                return bg.videoType;
            }
            return -1;
        }

        /// <summary>
        /// Stops and hides the page's video, whatever it is.
        /// </summary>
        public void OnCloseVideoBg(GameObject pageRoot)
        {
            VideoBackGround bg;
            if (pageRoot != null && PageVideoBgs.TryGetValue(pageRoot, out bg) && bg.videoGo != null)
            {
                bg.player.Stop();
                bg.videoGo.SetActive(false);
            }
        }

        /// <summary>
        /// Stops and hides the page's video when it is the dynamic sky.
        /// </summary>
        public void OnCloseDynamicSky(GameObject pageRoot)
        {
            if (GetVideoType(pageRoot) == 1)
            {
                OnCloseVideoBg(pageRoot);
            }
        }
    }
}
