using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests.SmashPlayer
{
    public class SmashPlayerTests
    {
        [Fact]
        public void AVideoThatCannotBeOpenedReportsItsLoadFailure()
        {
            string file = Path.Combine(Path.GetTempPath(), "smash-" + Guid.NewGuid().ToString("N") + ".mp4");
            File.WriteAllBytes(file, new byte[64]);
            var go = new GameObject("Video");
            try
            {
                // The program reads Loom.Current at its start (071 AppManager), which makes the main-thread dispatcher.
                Assert.NotNull(ND3DPPTCommon.Loom.Current);
                var video = go.AddComponent<SmashVideoPlayer>();
                bool failed = false;
                video.onInitializeFailed.AddListener(() => failed = true);

                video.Load(file);
                for (int i = 0; i < 200 && !failed; i++)
                {
                    PlayerLoopHost.RunFrame();
                    System.Threading.Thread.Sleep(5);
                }

                Assert.True(failed);
                Assert.False(video.Initialized);
                Assert.Contains("OpenInput Failed", video.exceptionInitializeFailed.Message);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(go);
                File.Delete(file);
            }
        }
    }
}
