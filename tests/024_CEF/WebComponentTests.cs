/*
 * Starts the CEF web plug-in in a temporary folder and checks that web components load pages,
 * render them, report text and load errors, and keep their views apart. WebScene's constructor
 * creates the kit folders, an EventSystem and a canvas and calls WebPluginMgr.Init; Component adds
 * a web component to that canvas. Dispose destroys the objects, releases the plug-in and deletes
 * the folder. Page loads complete over later frames, so the tests pump them with
 * UcPeer.RunFramesUntil until the expected responses or messages arrive. The failed-start test
 * builds its own folders and releases the plug-in itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CEF;
using Tests.PriviZoNetwork;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests.CEF
{
    /// <summary>
    /// The web plug-in started as the editor starts it (071 AppManager, 067 CefHelper: its window, the kit folders), in a
    /// scene with its EventSystem and a canvas; Dispose closes the components, releases the plug-in and removes the scene.
    /// </summary>
    internal sealed class WebScene : IDisposable
    {
        /// <summary>
        /// A random name under the temp folder, deleted with everything in it by Dispose.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly GameObject _eventSystem;
        private readonly GameObject _canvas = new GameObject("Canvas", typeof(Canvas));

        public WebScene()
        {
            // CreateDirectory also makes the missing CefWebKit parent, so both folders passed to
            // Init exist.
            Directory.CreateDirectory(Dir + "/CefWebKit/CoursePlayer");
            _eventSystem = new GameObject("EventSystem", typeof(EventSystem));
            // The kit folder is passed with a trailing slash and the player folder without; a
            // false return fails the test before any component is made.
            Assert.True(WebPluginMgr.Init(new IntPtr(1), Dir + "/CefWebKit/", Dir + "/CefWebKit/CoursePlayer", ""));
        }

        /// <summary>A web component on a RawImage in the canvas, keeping the loaded responses it reports.</summary>
        public NdWebUIComponent Component(List<UrlResponse> loaded)
        {
            var image = new GameObject("Web", typeof(RectTransform), typeof(RawImage));
            // Passing false keeps the image's local position, rotation and scale instead of its
            // world values.
            image.transform.SetParent(_canvas.transform, false);
            var web = image.AddComponent<NdWebUIComponent>();
            web.OnUrlResponse.AddListener(r =>
            {
                // Successful and failed loads both arrive with this action and differ in result;
                // other actions are dropped.
                if (r.action == ResponseAct.UrlLoaded)
                {
                    loaded.Add(r);
                }
            });
            return web;
        }

        public void Dispose()
        {
            UnityEngine.Object.DestroyImmediate(_canvas);
            UnityEngine.Object.DestroyImmediate(_eventSystem);
            WebPluginMgr.Release();
            Directory.Delete(Dir, true);
        }
    }

    public class WebComponentTests
    {
        [Fact]
        public void PageOpenedBeforeTheBrowserIsReadyLoadsOnceItIsAndIsShownAtItsSize()
        {
            using (var scene = new WebScene())
            {
                // The page's visible text is the heading and the trailing word; the script calls
                // go(), which the page never defines.
                File.WriteAllText(scene.Dir + "/page.html", "<html><body><h1>Hello</h1><script>go()</script> page</body></html>");
                var loaded = new List<UrlResponse>();
                var copies = new List<string>();
                NdWebUIComponent web = scene.Component(loaded);
                // Only copy-data messages numbered 50004, the reply that GetText leads to here,
                // are recorded.
                web.OnReceiveCopyData.AddListener((message, json) => { if (message == 50004) copies.Add(message + " " + json); });
                var image = web.GetComponent<RawImage>();

                // A Windows path: its backslashes become slashes.
                Assert.True(web.OpenUrl(scene.Dir + "\\page.html", 400, 300, UrlType.Custom));
                // Waits until both the load response and a texture are there.
                UcPeer.RunFramesUntil(() => loaded.Count > 0 && image.texture != null);
                web.GetText();
                UcPeer.RunFramesUntil(() => copies.Count > 0);

                Assert.True(loaded[0].result);
                // The reported URL holds the path with forward slashes.
                Assert.Contains(scene.Dir + "/page.html", (string)loaded[0].data);
                Assert.True(web.IsLoaded);
                Assert.Equal(new Vector2(400, 300), new Vector2(image.texture.width, image.texture.height));
                Assert.Equal(Color.white, ((Texture2D)image.texture).GetPixel(10, 10));
                // The reported text is "Hello page", the heading and the trailing word without the
                // script, tagged with this component's viewID.
                Assert.Equal("50004 {\"id\":" + web.viewID + ",\"info\":\"Hello page\"}", copies[0]);

                web.OpenUrl(scene.Dir + "/missing.html", 400, 300, UrlType.Custom);
                UcPeer.RunFramesUntil(() => loaded.Count > 1);
                // A missing file still produces a UrlLoaded response, with result false.
                Assert.False(loaded[1].result);
            }
        }

        [Fact]
        public void InitWhoseCoreStartThrowsLeavesThePlugInUninitialized()
        {
            // Its own folders rather than WebScene, because WebScene asserts that Init succeeds.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir + "/CefWebKit/CoursePlayer");
            // The kit was destroyed: it is not made again, and the core's start throws.
            NdWebCoreKit.applicationIsQuitting = true;
            try
            {
                Assert.False(WebPluginMgr.Init(new IntPtr(1), dir + "/CefWebKit/", dir + "/CefWebKit/CoursePlayer", ""));
                // A false return leaves IsInitialize false too.
                Assert.False(WebPluginMgr.IsInitialize);
            }
            finally
            {
                NdWebCoreKit.applicationIsQuitting = false;
                // Release runs even though Init failed, and the quitting flag is put back first so
                // later tests can create the kit again.
                WebPluginMgr.Release();
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void WordCardLoadsWhenItsScriptRunsAndEachComponentHearsOnlyItsOwnView()
        {
            using (var scene = new WebScene())
            {
                File.WriteAllText(scene.Dir + "/card.html", "<html></html>");
                var cardLoaded = new List<UrlResponse>();
                var pageLoaded = new List<UrlResponse>();
                NdWebUIComponent card = scene.Component(cardLoaded);
                NdWebUIComponent page = scene.Component(pageLoaded);

                card.OpenWordCard("file://" + scene.Dir + "/card.html", "showCard('apple')", 200, 100);
                page.OpenUrl("about:blank", 100, 100, UrlType.Custom);
                UcPeer.RunFramesUntil(() => cardLoaded.Count > 0 && pageLoaded.Count > 0);
                // Ten more frames give a second, unwanted card load time to arrive before the
                // single-response checks.
                for (int i = 0; i < 10; i++)
                {
                    PlayerLoopHost.RunFrame();
                }
                // The card's page load is not its end: the card is loaded by its script's run, once.
                Assert.Single(cardLoaded);
                Assert.Contains("apple", (string)cardLoaded[0].data);
                Assert.Single(pageLoaded);
                // The two components have different views, and neither list picked up the other's
                // load.
                Assert.NotEqual(card.viewID, page.viewID);

                // The next card on the open tool page only runs its script.
                card.OpenWordCard("file://" + scene.Dir + "/card.html", "showCard('pear')", 200, 100);
                UcPeer.RunFramesUntil(() => cardLoaded.Count > 1);
                Assert.Contains("pear", (string)cardLoaded[1].data);
                Assert.True(card.IsLoaded);
            }
        }
    }
}
