/*
 * Tests the corpus editor dialog. It finds its web image and close button in a hand-built panel,
 * opens at 80% of the screen and closes on its button. It then loads its page at the panel's size
 * with the signed-in user's tokens in the URL. Panel builds the view hierarchy each test needs.
 * The web scene and the signed-in user are scoped with using, so they end with the test.
 */
using System;
using CEF;
using EvvoTix;
using EvvoTix.CefHelper;
using Tests.EvvoTix;
using Tests.PriviZoNetwork;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests.AICorpusEditor
{
    public class AICorpusEditorTests
    {
        // The panel's view as the editor's button panel (071) hands it over: the web image and the close button somewhere below it.
        private static UIDlgAICorpusEditorPanel Panel()
        {
            // The hierarchy is root, then Frame, then WebImage with a RawImage and BtnClose with a
            // Button, which Init looks up by path.
            var root = new GameObject("DlgAICorpusEditor", typeof(RectTransform));
            var frame = new GameObject("Frame", typeof(RectTransform));
            frame.transform.SetParent(root.transform, false);
            new GameObject("WebImage", typeof(RectTransform), typeof(RawImage)).transform.SetParent(frame.transform, false);
            new GameObject("BtnClose", typeof(RectTransform), typeof(Image), typeof(Button)).transform.SetParent(frame.transform, false);
            return new UIDlgAICorpusEditorPanel { uiPanel = (RectTransform)root.transform };
        }

        [Fact]
        public void DialogFindsItsWebImageShowsAtMostOfTheScreenAndItsButtonClosesIt()
        {
            UIDlgAICorpusEditorPanel panel = Panel();
            try
            {
                // Init returns true only when it has found its parts.
                Assert.True(panel.Init());
                // The panel is hidden first so the next check proves ShowDialog is what activates
                // it.
                panel.uiPanel.gameObject.SetActive(false);
                panel.ShowDialog();

                // ShowDialog adds the web component to the image.
                Assert.NotNull(panel.WebImage.GetComponent<NdrWebUIComponent>());
                Assert.True(panel.uiPanel.gameObject.activeSelf);
                // On a 1920 x 1080 screen this is 1536 x 864.
                Assert.Equal(new Vector2(Screen.width * 0.8f, Screen.height * 0.8f), panel.uiPanel.sizeDelta);

                // OnPointerClick is invoked directly, so no event system or raycast is needed.
                panel.uiPanel.Find("Frame/BtnClose").GetComponent<Button>().OnPointerClick(new PointerEventData(null));
                Assert.False(panel.uiPanel.gameObject.activeSelf);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(panel.uiPanel.gameObject);
            }
        }

        [Fact]
        public void EditorPageIsOpenedAtThePanelsSizeWithTheSignedInUsersTokens()
        {
            // The web scene is disposed when the method ends, after finally has destroyed the
            // panel.
            using var web = new Tests.CEF.WebScene();
            UIDlgAICorpusEditorPanel panel = Panel();
            try
            {
                using (new SignedIn())
                {
                    panel.Init();
                    panel.ShowDialog();
                    var urls = new System.Collections.Generic.List<string>();
                    // Only UrlChange responses are kept; the first is the page the editor opens.
                    panel.WebImage.GetComponent<NdrWebUIComponent>().OnUrlResponse.AddListener(r => { if (r.action == ResponseAct.UrlChange) urls.Add((string)r.data); });

                    AICorpusEditorMgr.Instance.CreateWebImage(panel);
                    UcPeer.RunFramesUntil(() => urls.Count > 0);

                    IWebContent page = panel.WebImage.GetComponent<NdrWebUIComponent>().WebComponent.WebContent;
                    // The web content's size must equal the panel's size, which ShowDialog set.
                    Assert.Equal(panel.uiPanel.sizeDelta, new Vector2(page.Width, page.Height));
                    Assert.Contains("access_token=AT1&mac_key=KEY1&refresh_token=RT1&user_id=1001", urls[0]);
                }
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(panel.uiPanel.gameObject);
            }
        }
    }
}
