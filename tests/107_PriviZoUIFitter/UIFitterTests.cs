/*
 * Tests UI fitting against window size. Start loads the fitter plug-in module from its assembly
 * through a static catalog and then initialises the manager singleton. Each test registers a
 * UIFitterGroup on a panel and reports window sizes through WinWindow.OnWindowSizeChange, which
 * the manager reacts to at once because sizes are checked right after each call. Both tests remove
 * the group and release the manager in finally, so the next Start begins fresh.
 */
using Autofac;
using PriviZo.UIFitter;
using RenleNix.TomatoModule;
using UnityEngine;
using Xunit;

namespace Tests.UIFitter
{
    public class UIFitterTests
    {
        // The plug-in module as the start loads it (StreamingAssets/Config/DesignResolution.json: 1920x1080), then the
        // manager started as the editor starts it, in the full 1920x1080 window.
        private static UIFitterGroupManager Start()
        {
            StaticModuleCatalog catalog = new StaticModuleCatalog(new[] { typeof(UIFitterGroupManager).Assembly });
            new StaticLoadModuleManager(new StaticLoadModuleInitializer(new ContainerBuilder().Build()), catalog).LoadModule("3DPPT_UIFitter_PLUGIN", null);
            // Init runs after LoadModule, which is the step that makes the module's singleton
            // available.
            UIFitterGroupManager.Instance.Init();
            return UIFitterGroupManager.Instance;
        }

        private static RectTransform Panel(string name, float width, float height, Transform parent = null)
        {
            // A parentless panel sits at the scene root, and a child's size comes only from
            // sizeDelta, because worldPositionStays is false.
            RectTransform rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            rect.SetParent(parent, false);
            rect.sizeDelta = new Vector2(width, height);
            return rect;
        }

        [Fact]
        public void APanelShrinksWithTheWindowDownToAnEvenSizeAndGrowsBack()
        {
            UIFitterGroupManager manager = Start();
            RectTransform panel = Panel("FittedPanel", 400, 300);
            UIFitterGroup group = panel.gameObject.AddComponent<UIFitterGroup>();
            manager.AddGroup(group);
            try
            {
                Assert.Equal(new Vector2(400, 300), panel.rect.size);
                // As the window layer tells a resize.
                WinWindow.OnWindowSizeChange(960, 540);
                // At half of 1920x1080 each side halves, so 400x300 becomes 200x150.
                Assert.Equal(new Vector2(200, 150), panel.rect.size);
                WinWindow.OnWindowSizeChange(1344, 594);
                // Width and height scale separately. Width goes to 400 × 1344/1920 = 280 and
                // height to 300 × 594/1080 = 165, which the test expects rounded down to the even
                // value 164.
                Assert.Equal(new Vector2(280, 164), panel.rect.size);
                WinWindow.OnWindowSizeChange(2560, 1440);
                // A window larger than the design size restores the original 400x300 and no more.
                Assert.Equal(new Vector2(400, 300), panel.rect.size);
            }
            finally
            {
                manager.RemoveGroup(group);
                manager.Release();
                Object.Destroy(panel.gameObject);
            }
        }

        [Fact]
        public void AShrinkIsTakenFromTheLowestOrderFirstWithinItsMinimum()
        {
            UIFitterGroupManager manager = Start();
            RectTransform panel = Panel("FittedDialog", 400, 300);
            UIFitterGroup group = panel.gameObject.AddComponent<UIFitterGroup>();
            RectTransform list = Panel("List", 300, 300, panel);
            RectTransform side = Panel("Side", 100, 300, panel);
            UIHorizontalFitter listFitter = list.gameObject.AddComponent<UIHorizontalFitter>();
            listFitter.Order = 0;
            listFitter.MinValue = 180;
            UIHorizontalFitter sideFitter = side.gameObject.AddComponent<UIHorizontalFitter>();
            sideFitter.Order = 1;
            group.AddHorizontalFitter(listFitter);
            group.AddHorizontalFitter(sideFitter);
            manager.AddGroup(group);
            try
            {
                // The window height stays at 1080, so only the widths change.
                WinWindow.OnWindowSizeChange(960, 1080);

                Assert.Equal(200, panel.rect.width);
                // The panel must lose 200 of its children's 400. List has order 0 and shrinks
                // first, but it stops at its minimum of 180 after giving up 120. Side, with order
                // 1, gives up the other 80 and drops from 100 to 20.
                Assert.Equal(180, list.rect.width);
                Assert.Equal(20, side.rect.width);
            }
            finally
            {
                manager.RemoveGroup(group);
                manager.Release();
                Object.Destroy(panel.gameObject);
            }
        }
    }
}
