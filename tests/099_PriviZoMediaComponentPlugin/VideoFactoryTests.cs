/*
 * Builds a video element from saved JSON through the dependency-injection container. It checks its
 * paths, name, parent and position and the volume handed to its player. It also checks that a file
 * the decoder cannot open is reported through the static load-error callback. The film is saved
 * into the resource cache first, and the element refers to it by the returned id. The root objects
 * present beforehand are recorded so everything added, players and panels included, is destroyed
 * at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autofac;
using CalsaVoCommon;
using GarreLor;
using PriviZo.DataProvider.DataConvert;
using PriviZo.MediaComponent;
using PriviZo.MediaComponentPlugin;
using Tests.Resources;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.MediaPlugin
{
    public class VideoFactoryTests : IClassFixture<ResFactoryFixture>
    {
        private readonly ResFactoryFixture resources;

        public VideoFactoryTests(ResFactoryFixture resources)
        {
            this.resources = resources;
        }

        [Fact]
        public void SavedVideoIsBuiltWithItsPlayerViewAndPanelAndReportsAFileThatCannotBeOpened()
        {
            // A film kept in the resource cache under its id (not a file the decoder can open).
            string file = Path.Combine(resources.Platform.Folder, "film.mp4");
            // 64 zero bytes give a file that exists but cannot be opened by the decoder.
            File.WriteAllBytes(file, new byte[64]);
            Dictionary<string, string> saved = null;
            ResFactory.Instance.SaveLocalResourceToCache(file, (files, error) => saved = files, null);
            ResourceServerFixture.RunFramesUntil(() => saved != null);
            string id = Assert.Single(saved).Key;
            var before = new HashSet<GameObject>(SceneManager.GetActiveScene().GetRootGameObjects());
            if (Camera.main == null)
            {
                new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            }
            Assert.NotNull(ND3DPPTCommon.Loom.Current);
            Exception loadError = null;
            // OnLoadError is assigned, not added to, so it replaces any other handler; finally
            // sets it back to null.
            ItemVideo.OnLoadError = (e, item) => loadError = e;
            ItemVideo video = null;
            try
            {
                new PriviZo.MediaComponentPlugin.MediaModule().Initialize(null);
                // Position and volume get distinct values so each can be traced into the built
                // root and its player.
                string json = DataConvertUtility.ConvertInstanceToJsonString(new ItemDataVideo { ResFile = id, LocalPosition = new Vector3(1, 2, 3), volumn = 0.25f });
                DependencyInjection.Build(new[] { typeof(VideoFactory).Assembly });
                var page = new GameObject("Page");

                DependencyInjection.Container.ResolveKeyed<IElementFactory>("ItemVideo").Create(json, page, made => video = (ItemVideo)made);

                Assert.Equal(saved[id], video.ItemVideoData.AbsolutePath);
                // Both the absolute path and the video path resolve from the cached id to the same
                // saved file.
                Assert.Equal(saved[id], video.ItemVideoData.VideoPath);
                Assert.Equal("Video=" + video.Data.Id, video.Root.name);
                Assert.Same(page.transform, video.Root.transform.parent);
                Assert.Equal(new Vector3(1, 2, 3), video.Root.transform.localPosition);
                // The player is found under the shared player holder rather than under the
                // element's root.
                var player = GameObject.Find("VideoPlayerList").GetComponentInChildren<QUASABEX.MediaPlayer.PPTMediaPlayer>();
                Assert.Equal(0.25f, player.Volume);
                // The control panel may be inactive, so GetComponentInChildren is asked with true
                // to include it.
                Assert.Same(MediaResources.UIFollow.transform, MediaResources.UIFollow.GetComponentInChildren<UIMediaPlayerCtrlPanel>(true).transform.parent);

                ResourceServerFixture.RunFramesUntil(() => loadError != null);

                // The failure is recognised by the message from the decoder's open step.
                Assert.Contains("OpenInput Failed", loadError.Message);
            }
            finally
            {
                // The program's own teardown: its listeners on the module's events and its entry in the item registry go.
                video?.Destroy();
                // One frame lets the element's deferred destruction finish before the leftover
                // roots are swept.
                PlayerLoopHost.RunFrame();
                ItemVideo.OnLoadError = null;
                foreach (GameObject made in SceneManager.GetActiveScene().GetRootGameObjects().Where(go => !before.Contains(go)))
                {
                    UnityEngine.Object.DestroyImmediate(made);
                }
            }
        }
    }
}
