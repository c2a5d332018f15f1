using System;
using CEF;
using EvvoTix.CefHelper;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.CefHelper
{
    public class CefHelperTests
    {
        [Fact]
        public void TheAppWindowIsLookedUpThroughUser32SoTheLinuxPlayerStartsNoBrowser()
        {
            var heard = new System.Collections.Generic.List<string>();
            Application.LogCallback listener = (text, stack, type) => heard.Add(type + " " + text);
            Application.logMessageReceived += listener;
            try
            {
                // The error is logged, not thrown: the web elements that call it still get made.
                global::EvvoTix.CefHelper.CefHelper.InitializeCef();
            }
            finally
            {
                Application.logMessageReceived -= listener;
            }

            Assert.False(WebPluginMgr.IsInitialize);
            Assert.Contains(heard, line => line.StartsWith("Error ") && line.Contains("EnumWindows"));
        }

        [Fact]
        public void ThumbnailShowsItsPictureUntilAPageIsOpenedAtTheScreenSizeOfWindows()
        {
            var root = new GameObject("Web", typeof(RectTransform), typeof(RawImage));
            var thumbnail = new GameObject("thumbnail", typeof(RectTransform), typeof(RawImage));
            thumbnail.transform.SetParent(root.transform, false);
            new GameObject("loading", typeof(RectTransform)).transform.SetParent(root.transform, false);
            var picture = new Texture2D(4, 4);
            try
            {
                NdrWebUIComponent web = root.AddComponent<NdrWebUIComponent>();

                web.SetThumbnail(picture, true);
                Assert.True(thumbnail.activeSelf);
                Assert.Same(picture, thumbnail.GetComponent<RawImage>().texture);

                // The page is clamped to the screen size (user32 GetSystemMetrics, Windows only); the thumbnail is hidden first.
                Assert.ThrowsAny<TypeLoadException>(() => web.OpenUrl("about:blank", 4000, 3000, UrlType.Custom));
                Assert.False(thumbnail.activeSelf);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(root);
                UnityEngine.Object.DestroyImmediate(picture);
            }
        }
    }
}
