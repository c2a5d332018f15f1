/*
 * Two checks of the web helper and its UI component. One starts the browser helper off Windows and
 * expects the web plug-in to stay uninitialized, with nothing logged. The other expects the
 * component's thumbnail to show until a page opens, and the page to be sized to the screen instead
 * of the requested size. Each test builds its own temporary state and removes it in its finally
 * block: a folder holding the expected CefWebKit/CoursePlayer layout, or a GameObject tree with
 * thumbnail and loading children.
 */
using System;
using System.IO;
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
        public void TheAppWindowIsMatchedByTitleOnWindowsOnlySoTheLinuxPlayerStartsNoBrowser()
        {
            // The trailing slash lets dir be joined to sub-folders by plain concatenation, as the
            // next line does. The random name keeps separate runs apart.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + "/";
            Directory.CreateDirectory(dir + "CefWebKit/CoursePlayer");
            var heard = new System.Collections.Generic.List<string>();
            // Every Unity log message is recorded with its type, so the test can assert that
            // refusing the null window logs nothing at all, not even a warning.
            Application.LogCallback listener = (text, stack, type) => heard.Add(type + " " + text);
            Application.logMessageReceived += listener;
            try
            {
                // This process's windows are listed (user32), but its window is taken by its title on the Windows player or
                // editor only: here no window is found and the web plug-in refuses a null window.
                global::EvvoTix.CefHelper.CefHelper.InitializeCef(dir);
            }
            finally
            {
                // The listener is removed in finally, so it stops collecting messages even when
                // InitializeCef throws.
                Application.logMessageReceived -= listener;
                Directory.Delete(dir, true);
            }

            // The plug-in stays uninitialized, and the empty list shows the refusal was silent.
            Assert.False(WebPluginMgr.IsInitialize);
            Assert.Empty(heard);
        }

        [Fact]
        public void ThumbnailShowsItsPictureUntilAPageIsOpenedNoLargerThanTheScreen()
        {
            // The web scene is disposed at the end of the method by the using declaration, after
            // the finally block has destroyed the objects.
            using var scene = new Tests.CEF.WebScene();
            var root = new GameObject("Web", typeof(RectTransform), typeof(RawImage));
            var thumbnail = new GameObject("thumbnail", typeof(RectTransform), typeof(RawImage));
            thumbnail.transform.SetParent(root.transform, false);
            new GameObject("loading", typeof(RectTransform)).transform.SetParent(root.transform, false);
            var picture = new Texture2D(4, 4);
            try
            {
                // The component is added only after the thumbnail and loading children exist under
                // root.
                NdrWebUIComponent web = root.AddComponent<NdrWebUIComponent>();

                // The thumbnail child is shown and gets the picture itself, not a copy, as
                // Assert.Same checks.
                web.SetThumbnail(picture, true);
                Assert.True(thumbnail.activeSelf);
                Assert.Same(picture, thumbnail.GetComponent<RawImage>().texture);

                // 4000 x 3000 is requested, which is larger than the test screen, so the two
                // equality checks below show the content clamped to Screen.width and
                // Screen.height.
                Assert.True(web.OpenUrl("about:blank", 4000, 3000, UrlType.Custom));
                Assert.False(thumbnail.activeSelf);
                Assert.Equal(Screen.width, web.WebComponent.WebContent.Width);
                Assert.Equal(Screen.height, web.WebComponent.WebContent.Height);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(root);
                UnityEngine.Object.DestroyImmediate(picture);
            }
        }
    }
}
