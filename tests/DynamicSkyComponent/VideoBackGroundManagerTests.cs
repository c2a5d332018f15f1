/*
 * Gives a page a background video, then checks four things: where the video object sits, its type,
 * the player sent with the applied event, and its file path. It also checks that closing the
 * dynamic sky hides the video only after the page was set with type 1.
 */
using System.IO;
using DynamicSkyComponent;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using Xunit;

namespace Tests.DynamicSky
{
    public class VideoBackGroundManagerTests
    {
        [Fact]
        public void APageGetsItsVideoBehindItAndOnlyTheDynamicSkyIsClosedAsSky()
        {
            var page = new GameObject("Page1");
            MediaPlayer applied = null;
            // Records the `MediaPlayer` passed by `OnVideoSceneAppliedEvent`; it is unsubscribed
            // in `finally`.
            System.Action<MediaPlayer> onApplied = player => applied = player;
            VideoBackGroundManager.Instance.OnVideoSceneAppliedEvent += onApplied;
            try
            {
                // Scene number 3 becomes `VideoScene_3.mp4` under `ThirdPlugins/DynamicSky` in
                // streaming assets; the page's own transform is the parent.
                VideoBackGroundManager.Instance.OnSetVideoSceneBG(3, page, 0, page.transform);
                GameObject video = VideoBackGroundManager.Instance.GetVideoGo(page);
                Assert.Same(page.transform, video.transform.parent);
                Assert.Equal(0, VideoBackGroundManager.Instance.GetVideoType(page));
                Assert.Same(video.GetComponent<MediaPlayer>(), applied);
                Assert.Equal(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/DynamicSky/VideoScene_3.mp4"), applied.m_VideoPath);

                // With type 0 the video stays active after `OnCloseDynamicSky`.
                VideoBackGroundManager.Instance.OnCloseDynamicSky(page);
                Assert.True(video.activeSelf);

                // Setting the same page again reuses its video object, and with type 1 closing now
                // deactivates it.
                VideoBackGroundManager.Instance.OnSetVideoSceneBG(9, page, 1, page.transform);
                Assert.Same(video, VideoBackGroundManager.Instance.GetVideoGo(page));
                VideoBackGroundManager.Instance.OnCloseDynamicSky(page);
                Assert.False(video.activeSelf);
            }
            finally
            {
                VideoBackGroundManager.Instance.OnVideoSceneAppliedEvent -= onApplied;
                // Removes the page's entry so the singleton keeps no reference to the destroyed
                // page.
                VideoBackGroundManager.Instance.PageVideoBgs.Remove(page);
                Object.DestroyImmediate(page);
            }
        }
    }
}
