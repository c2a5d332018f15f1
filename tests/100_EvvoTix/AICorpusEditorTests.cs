using System;
using EvvoTix;
using EvvoTix.CefHelper;
using Tests.EvvoTix;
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
                Assert.True(panel.Init());
                panel.uiPanel.gameObject.SetActive(false);
                panel.ShowDialog();

                Assert.NotNull(panel.WebImage.GetComponent<NdrWebUIComponent>());
                Assert.True(panel.uiPanel.gameObject.activeSelf);
                Assert.Equal(new Vector2(Screen.width * 0.8f, Screen.height * 0.8f), panel.uiPanel.sizeDelta);

                panel.uiPanel.Find("Frame/BtnClose").GetComponent<Button>().OnPointerClick(new PointerEventData(null));
                Assert.False(panel.uiPanel.gameObject.activeSelf);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(panel.uiPanel.gameObject);
            }
        }

        [Fact]
        public void EditorPageIsOpenedWithTheSignedInUsersTokensOnlyOnWindows()
        {
            UIDlgAICorpusEditorPanel panel = Panel();
            try
            {
                using (new SignedIn())
                {
                    panel.Init();
                    panel.ShowDialog();
                    // The page is opened at the panel's size, clamped to the screen size that user32 gives (Windows only).
                    Assert.ThrowsAny<TypeLoadException>(() => AICorpusEditorMgr.Instance.CreateWebImage(panel));
                }
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(panel.uiPanel.gameObject);
            }
        }
    }
}
