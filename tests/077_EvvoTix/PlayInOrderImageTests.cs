/*
 * Opens a WebScene, then calls SetImgActive(true, panel), which adds a child named UIWebImage with
 * a web component and a Canvas. The frame is a portrait 1080 by 1920, while the web page opened in
 * it is 1080 wide and as tall as the screen. The second test sizes the panel to 400 by 300 and
 * checks that the frame keeps 1080 by 1920 rather than following the panel.
 */
using System;
using CEF;
using EvvoTix;
using EvvoTix.CefHelper;
using UnityEngine;
using Xunit;

namespace Tests.PlayInOrder
{
    public class PlayInOrderImageTests
    {
        [Fact]
        public void DevicePageIsShownInItsPortraitFrameAndOpenedNoTallerThanTheScreen()
        {
            using var scene = new Tests.CEF.WebScene();
            var parent = new GameObject("Panel", typeof(RectTransform));
            try
            {
                PlayInOrderImageManager.Instance.SetImgActive(true, parent.transform);

                Transform web = parent.transform.Find("UIWebImage");
                IWebContent page = web.GetComponent<NdrWebUIComponent>().WebComponent.WebContent;
                // The page's height is Screen.height, not the frame's 1920.
                Assert.Equal(new Vector2(1080, Screen.height), new Vector2(page.Width, page.Height));
                Assert.Equal(new Vector2(1080, 1920), ((RectTransform)web).sizeDelta);
                Assert.NotNull(web.GetComponent<Canvas>());
                Assert.True(web.gameObject.activeSelf);
                Assert.True(PlayInOrderImageManager.Instance.CurActive);
                // The device code of the page comes from the package settings StreamingAssets holds.
                Assert.Equal(string.Empty, PackageSettingMgr.Instance.WebImageID);
            }
            finally
            {
                // The panel is destroyed before the WebScene, which the using declaration disposes
                // only when the method ends.
                UnityEngine.Object.DestroyImmediate(parent);
            }
        }

        [Fact]
        public void DevicePageKeepsItsPortraitSizeUnderASizedPanel()
        {
            using var scene = new Tests.CEF.WebScene();
            var parent = new GameObject("Panel", typeof(RectTransform));
            ((RectTransform)parent.transform).sizeDelta = new Vector2(400, 300);
            try
            {
                PlayInOrderImageManager.Instance.SetImgActive(true, parent.transform);

                var web = (RectTransform)parent.transform.Find("UIWebImage");
                Assert.Equal(new Vector2(1080, 1920), web.rect.size);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(parent);
            }
        }
    }
}
