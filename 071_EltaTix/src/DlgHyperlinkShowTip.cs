/*
 * Positions and pads a tooltip bubble for hyperlink text. OnEnter caches the Container and
 * Container/Text rect transforms, and RefreashTextTip uses both, so it must run after OnEnter. It
 * sets the text, rebuilds layout, then sizes padding and placement from the rebuilt rect.
 */
using UnityEngine;
using SylaTec;
using UnityEngine.UI;
using EltaTix.UI.ScreenAdapt;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlghyperlinkshowtip.ab")]
    class DlgHyperlinkShowTip : DlgBase
    {
        private RectTransform TextContainer;
        private RectTransform Container;

        protected override void OnEnter()
        {
            base.OnEnter();
            Container = transform.Find("Container")?.GetComponent<RectTransform>();
            TextContainer = transform.Find("Container/Text")?.GetComponent<RectTransform>();
        }

        protected override void OnExit()
        {
            base.OnExit();
        }

        public void RefreashTextTip(Vector2 position, string text)
        {
            var t = TextContainer.GetComponent<Text>();
            if (t != null)
            {
                t.text = text;
                // The Text is rebuilt before the Container so that the container rect read below
                // already reflects the new text.
                LayoutRebuilder.ForceRebuildLayoutImmediate(TextContainer);
                LayoutRebuilder.ForceRebuildLayoutImmediate(Container);
            }
            var rect = Container.rect;
            var group = Container.GetComponent<VerticalLayoutGroup>();

            // The cast applies before the division. A height of 130 gives 2, so top padding is 12
            // and bottom is 20; a height of 40 gives 0, which is clamped to 1.
            int verCount = (int)rect.height / 60;
            if (verCount<1)
            {
                verCount = 1;
            }

            group.padding.top = 3 * verCount + 6;
            group.padding.bottom = 7 * verCount + 6;

            position.x += rect.width / 2;
            position.y -= rect.height / 2 + 5;
            Container.anchoredPosition = position;
        }
    }
}
