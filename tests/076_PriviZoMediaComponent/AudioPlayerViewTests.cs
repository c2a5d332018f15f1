/*
 * Plays an inserted audio element end to end. An ffmpeg-made tone is saved into the resource
 * cache, and the media module and the dependency container build an ItemAudio from its serialized
 * data. The test presses the panel's play button, then raises the window's drag begin and end
 * events and checks the play state after each. Scene root objects present before the test are
 * remembered so that the finally block destroys only those the test created.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Autofac;
using CalsaVoCommon;
using GarreLor;
using PriviZo.DataProvider.DataConvert;
using PriviZo.MediaComponent;
using PriviZo.MediaComponentPlugin;
using QUASABEX.MediaPlayer;
using Tests.Resources;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests.MediaComponent
{
    public class AudioPlayerViewTests : IClassFixture<ResFactoryFixture>
    {
        private readonly ResFactoryFixture resources;

        public AudioPlayerViewTests(ResFactoryFixture resources)
        {
            this.resources = resources;
        }

        [Fact]
        public void PlayingAudioPausesWhileTheWindowIsDraggedAndPlaysOnWhenTheDragEnds()
        {
            // A two-second tone made by Debian's ffmpeg, kept in the resource cache as the editor keeps an inserted sound.
            string file = Path.Combine(resources.Platform.Folder, "tone.mp3");
            // -y overwrites a tone left by an earlier run, and waiting for exit means the file is
            // complete before it is cached.
            using (var ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", "-v error -y -f lavfi -i sine=frequency=440 -t 2 " + file) { UseShellExecute = false }))
            {
                ffmpeg.WaitForExit();
            }
            Dictionary<string, string> saved = null;
            // The cache reports on a later frame, so frames are pumped until the map comes back;
            // Assert.Single requires exactly one entry, and its key becomes the element's ResFile.
            ResFactory.Instance.SaveLocalResourceToCache(file, (files, error) => saved = files, null);
            ResourceServerFixture.RunFramesUntil(() => saved != null);
            string id = Assert.Single(saved).Key;
            var before = new HashSet<GameObject>(SceneManager.GetActiveScene().GetRootGameObjects());
            Assert.NotNull(ND3DPPTCommon.Loom.Current);
            ItemAudio audio = null;
            try
            {
                new PriviZo.MediaComponentPlugin.MediaModule().Initialize(null);
                string json = DataConvertUtility.ConvertInstanceToJsonString(new ItemDataAudio { ResFile = id, Width = 80, Height = 60, volume = 0.5f });
                DependencyInjection.Build(new[] { typeof(AudioFactory).Assembly });
                // The keyed factory creates the element under a fresh "Page" object and hands it
                // back through the callback; the next line pumps frames until the element's root
                // is active.
                DependencyInjection.Container.ResolveKeyed<IElementFactory>("ItemAudio").Create(json, new GameObject("Page"), made => audio = (ItemAudio)made);
                ResourceServerFixture.RunFramesUntil(() => audio.Root.activeSelf);
                // The player is found by the name "Audio=" plus the element's data Id under the
                // AudioPlayers object.
                var player = GameObject.Find("AudioPlayers").transform.Find("Audio=" + audio.Data.Id).GetComponent<PPTMediaPlayer>();

                // The user presses the panel's play button; the panel follows the clip's state each frame.
                AppUtility.FindDeepChild(audio.AudioController.gameObject, "BtnPlayAudio", true).GetComponent<Button>().onClick.Invoke();
                // Waiting for over 100 ms of playback, then running one more frame, lets the
                // panel's per-frame update see a running clip before the state is read.
                ResourceServerFixture.RunFramesUntil(() => player.initialized && player.SeekTimeMs > 100);
                PlayerLoopHost.RunFrame();
                Assert.Equal(ItemAudio.AudioPlayBackState.playing, audio.GetPlayState());

                // The window's drag starts: the sound pauses; it ends: the sound plays on.
                MediaModuleEvent.OnWinWindowBeginDragHandler.Invoke();
                Assert.Equal(ItemAudio.AudioPlayBackState.paused, audio.GetPlayState());
                // The state is read straight after each Invoke with no frame run in between, so
                // the pause and the resume must take effect inside the handlers.
                MediaModuleEvent.OnWinWindowEndDragHandler.Invoke();
                Assert.Equal(ItemAudio.AudioPlayBackState.playing, audio.GetPlayState());
                // The tone plays to its end before the element goes.
                ResourceServerFixture.RunFramesUntil(() => audio.GetPlayState() == ItemAudio.AudioPlayBackState.stoped);
            }
            finally
            {
                audio?.Destroy();
                PlayerLoopHost.RunFrame();
                // Only roots absent from the snapshot taken before the test are destroyed, leaving
                // the scene as later tests found it.
                foreach (GameObject made in SceneManager.GetActiveScene().GetRootGameObjects().Where(go => !before.Contains(go)))
                {
                    Object.DestroyImmediate(made);
                }
            }
        }
    }
}
