/*
 * Tests the microblog panel end to end against a local peer that answers for the services. It
 * checks the timeline request and its signed headers, and five posts shown one at a time with
 * previous and next paging. It also checks the avatar and thumbnail downloads, and a preview
 * dialog that loads each picture at its full width and pages through a post's pictures.
 */
using System;
using System.Linq;
using EvvoTix.MicroBlog;
using Tests.EvvoTix;
using Tests.PriviZoNetwork;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests.MicroBlog
{
    public class MicroblogTests
    {
        // Six posts of the square timeline; the first has two pictures (their sizes under addition.imageSize).
        private const string Timeline = "{\"count\":6,\"items\":[" +
            "{\"id\":\"p0\",\"uid\":42,\"name\":\"Ann\",\"content\":\"First post\",\"date\":\"2026-12-01\",\"image_list\":\"d1,d2\"," +
            "\"addition\":\"{\\\"d1\\\":\\\"jpg\\\",\\\"d2\\\":\\\"png\\\",\\\"imageSize\\\":{\\\"d1\\\":{\\\"width\\\":800,\\\"height\\\":600},\\\"d2\\\":{\\\"width\\\":640,\\\"height\\\":480}}}\"}," +
            "{\"id\":\"p1\",\"uid\":43,\"name\":\"Bo\",\"content\":\"Second\"},{\"id\":\"p2\",\"uid\":44},{\"id\":\"p3\",\"uid\":45},{\"id\":\"p4\",\"uid\":46},{\"id\":\"p5\",\"uid\":47}]}";

        /// <summary>
        /// Calls the Button's pointer-click handler directly with an event on the current
        /// EventSystem, so its click runs without real input.
        /// </summary>
        private static void Click(Transform button)
        {
            button.GetComponent<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
        }

        // The microblog panel opened by the editor's button (071 DlgEvvoTixBtnPanel) for a signed-in user, the services'
        // hosts reached through the tests' peer as the process's web proxy; the posts are in once the timeline answered.
        private static void WithPanel(Action<Transform, LocalPeer> test)
        {
            var parent = new GameObject("Canvas", typeof(RectTransform));
            using (new SignedIn())
            using (LocalPeer services = new LocalPeer(false).AsProxy())
            {
                // Every request gets status 200: timeline paths receive the six-post body,
                // everything else an empty body.
                services.Handler = r => UcPeer.Reply(200, r.Path.StartsWith("/v0.1/timelines/") ? Timeline : "");
                try
                {
                    MicroblogsModule.Instance.ShowMicroblogs(parent.transform);
                    Transform content = parent.transform.Find("DlgMicroblogPanel(Clone)/RectContent");
                    // Waits for posts in the content and for at least eight recorded requests, so
                    // later downloads are recorded before the test inspects them.
                    UcPeer.RunFramesUntil(() => content.childCount > 0 && services.Requests.Length >= 8);
                    test(parent.transform, services);
                }
                finally
                {
                    // Clearing the data manager and resetting the module's panel and event leave
                    // the singleton module with no reference to this destroyed panel before the
                    // next test.
                    MicroblogDataManager.Instance.ClearItem();
                    UnityEngine.Object.DestroyImmediate(parent);
                    MicroblogsModule.Instance.DlgMbPanel = null;
                    MicroblogsModule.Instance.OnGetMicroblogFinishEvent = null;
                }
            }
        }

        [Fact]
        public void TimelineIsAskedWithTheUsersHeaderAndItsPostsShownOneAtATime()
        {
            WithPanel((parent, services) =>
            {
                Transform panel = parent.Find("DlgMicroblogPanel(Clone)");
                Transform content = panel.Find("RectContent");
                LocalPeer.Request timeline = services.Requests.First(r => r.Path.StartsWith("/v0.1/timelines/"));
                // Expects page 0 of the square timeline with a count, a Host header naming the
                // microblog service, and a MAC Authorization carrying the signed-in user's id.
                Assert.Equal("/v0.1/timelines/square/0?$count=true", timeline.Path);
                Assert.Equal("microblog.service.example", timeline.Headers["Host"]);
                Assert.StartsWith("MAC id=\"AT1\",nonce=", timeline.Headers["Authorization"]);
                // Avatars are fetched from the CDN host by uid, 42 for the first post, at size 80.
                Assert.Contains(services.Requests, r => r.Path == "/v0.1/static/cscommon/avatar/42/42.jpg?size=80" && r.Headers["Host"] == "cdncs.service.example");

                // Five posts are loaded, the first shown.
                Assert.Equal(5, content.childCount);
                // Only the first child is active. BtnPre starts disabled because there is no
                // earlier post.
                Assert.Equal(new[] { true, false, false, false, false }, Enumerable.Range(0, 5).Select(i => content.GetChild(i).gameObject.activeSelf));
                Assert.Equal("Ann", content.GetChild(0).Find("TxtName").GetComponent<Text>().text);
                Assert.Equal("First post", content.GetChild(0).Find("TxtContent").GetComponent<Text>().text);
                Assert.False(panel.Find("BtnPre").GetComponent<Button>().interactable);

                Click(panel.Find("BtnNext"));
                Assert.True(content.GetChild(1).gameObject.activeSelf);
                Assert.False(content.GetChild(0).gameObject.activeSelf);
                Assert.True(panel.Find("BtnPre").GetComponent<Button>().interactable);

                // Closing deactivates the panel rather than destroying it.
                Click(panel.Find("BtnClose"));
                Assert.False(panel.gameObject.activeSelf);
            });
        }

        [Fact]
        public void APostsPictureOpensThePreviewThatPagesThroughItsPictures()
        {
            WithPanel((parent, services) =>
            {
                Transform post = parent.Find("DlgMicroblogPanel(Clone)/RectContent").GetChild(0);
                Transform pictures = post.Find("ImageList");
                // The hidden template and a thumbnail per picture, each asked at the thumbnail size.
                Assert.Equal(3, pictures.childCount);
                // Thumbnails are requested at size 240 from the cs host, and the expected path for
                // d2 uses ext=jpg.
                Assert.Contains(services.Requests, r => r.Path == "/v0.1/download?dentryId=d2&size=240&ext=jpg&profile=true" && r.Headers["Host"] == "cs.service.example");

                // Child 0 is the template, so child 1 is the first picture, d1.
                Click(pictures.GetChild(1));
                Transform preview = parent.Find("DlgMbPreviewImgPanel(Clone)");
                Assert.True(preview.Find("LoadingCircle").gameObject.activeSelf);
                // The loading circle hides once the full picture has arrived.
                UcPeer.RunFramesUntil(() => !preview.Find("LoadingCircle").gameObject.activeSelf);

                // The full picture is requested at its width from imageSize: 800 for d1 here, and
                // 640 for d2 later.
                Assert.Contains(services.Requests, r => r.Path == "/v0.1/download?dentryId=d1&size=800&ext=jpg&profile=true");
                // On the first of two pictures only BtnNext is enabled; after paging forward, only
                // BtnPrev is.
                Assert.False(preview.Find("BtnPrev").GetComponent<Button>().interactable);
                Assert.True(preview.Find("BtnNext").GetComponent<Button>().interactable);

                Click(preview.Find("BtnNext"));
                UcPeer.RunFramesUntil(() => services.Requests.Any(r => r.Path.Contains("dentryId=d2&size=640")));
                Assert.True(preview.Find("BtnPrev").GetComponent<Button>().interactable);
                Assert.False(preview.Find("BtnNext").GetComponent<Button>().interactable);

                // A click on the preview itself closes it by deactivating it.
                Click(preview);
                Assert.False(preview.gameObject.activeSelf);
            });
        }
    }
}
