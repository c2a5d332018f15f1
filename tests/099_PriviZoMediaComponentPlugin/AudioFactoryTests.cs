/*
 * Builds an audio element from saved JSON through the dependency-injection container. It checks
 * the element's placement, size and player settings, and that a file the decoder cannot read is
 * reported through the static load-error event. The sound is first saved into the resource cache,
 * and the element data refers to it by the returned id. Main camera and dispatcher must exist
 * before the module is started. The root objects present beforehand are recorded so every root the
 * test adds, players and panels included, is destroyed at the end.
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
    public class AudioFactoryTests : IClassFixture<ResFactoryFixture>
    {
        private readonly ResFactoryFixture resources;

        public AudioFactoryTests(ResFactoryFixture resources)
        {
            this.resources = resources;
        }

        [Fact]
        public void SavedAudioIsBuiltHiddenWithItsPlayerAndPanelAndReportsAFileThatCannotBeOpened()
        {
            // A sound kept in the resource cache under its id (not a file the decoder can open).
            string file = Path.Combine(resources.Platform.Folder, "voice.mp3");
            // 64 zero bytes give a file that exists but cannot be decoded, which is the failure
            // the test waits for.
            File.WriteAllBytes(file, new byte[64]);
            Dictionary<string, string> saved = null;
            ResFactory.Instance.SaveLocalResourceToCache(file, (files, error) => saved = files, null);
            ResourceServerFixture.RunFramesUntil(() => saved != null);
            // The cache maps the new id to the file's absolute path, which the element's data must
            // resolve to.
            string id = Assert.Single(saved).Key;
            var before = new HashSet<GameObject>(SceneManager.GetActiveScene().GetRootGameObjects());
            // A camera is added only when none is tagged MainCamera, so an existing one is not
            // duplicated.
            if (Camera.main == null)
            {
                new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            }
            Assert.NotNull(ND3DPPTCommon.Loom.Current);
            Exception loadError = null;
            UnityEngine.Events.UnityAction<Exception, ItemAudio> onError = (e, item) => loadError = e;
            ItemAudio.OnLoadError += onError;
            ItemAudio audio = null;
            try
            {
                // The plug-in's module start points the media component at its bundles.
                new PriviZo.MediaComponentPlugin.MediaModule().Initialize(null);
                string json = DataConvertUtility.ConvertInstanceToJsonString(new ItemDataAudio { ResFile = id, Width = 80, Height = 60, volume = 0.5f, isLoop = true });
                // The container is built after the module has started and before the factory is
                // resolved by its key.
                DependencyInjection.Build(new[] { typeof(AudioFactory).Assembly });
                var page = new GameObject("Page");

                DependencyInjection.Container.ResolveKeyed<IElementFactory>("ItemAudio").Create(json, page, made => audio = (ItemAudio)made);

                Assert.Equal(saved[id], audio.ItemDataAudio.AbsolutePath);
                Assert.Same(page.transform, audio.Root.transform.parent);
                Assert.Equal(new Vector2(80, 60), ((RectTransform)audio.Root.transform).sizeDelta);
                // The collider spans the element's 80 x 60 with zero depth.
                Assert.Equal(new Vector3(80, 60, 0), audio.Root.GetComponent<BoxCollider>().size);
                // The element is built hidden, and the failed load keeps it hidden.
                Assert.False(audio.Root.activeSelf);

                ResourceServerFixture.RunFramesUntil(() => loadError != null);

                Assert.NotNull(loadError);
                Assert.False(audio.Root.activeSelf);
                // The player sits under a shared holder object, named after the element's id.
                var player = GameObject.Find("AudioPlayers").transform.Find("Audio=" + audio.Data.Id).GetComponent<QUASABEX.MediaPlayer.PPTMediaPlayer>();
                Assert.True(player.Isloop);
                Assert.Equal(0.5f, player.Volume);
                Assert.Same(MediaResources.UIFollow.transform, audio.AudioController.transform.parent);
            }
            finally
            {
                // The program's own teardown: its listeners on the module's events and its entry in the item registry go.
                audio?.Destroy();
                // One frame lets the element's deferred destruction finish before the leftover
                // roots are swept.
                PlayerLoopHost.RunFrame();
                ItemAudio.OnLoadError -= onError;
                foreach (GameObject made in SceneManager.GetActiveScene().GetRootGameObjects().Where(go => !before.Contains(go)))
                {
                    // DestroyImmediate removes the objects at once rather than at frame end, so
                    // the scene is back as it was for the next test.
                    UnityEngine.Object.DestroyImmediate(made);
                }
            }
        }
    }
}
