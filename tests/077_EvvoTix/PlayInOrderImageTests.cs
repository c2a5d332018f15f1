using System;
using EvvoTix;
using EvvoTix.CefHelper;
using UnityEngine;
using Xunit;

namespace Tests.PlayInOrder
{
    public class PlayInOrderImageTests
    {
        [Fact]
        public void DevicePageIsBuiltToFillItsParentAndOpensOnlyOnWindows()
        {
            var parent = new GameObject("Panel", typeof(RectTransform));
            try
            {
                // The page is opened at once, clamped to the screen size that user32 gives (Windows only).
                Assert.ThrowsAny<TypeLoadException>(() => PlayInOrderImageManager.Instance.SetImgActive(true, parent.transform));

                Transform web = parent.transform.Find("UIWebImage");
                Assert.NotNull(web.GetComponent<NdrWebUIComponent>());
                Assert.Equal(Vector2.one, ((RectTransform)web).anchorMax);
                Assert.Equal(Vector2.zero, ((RectTransform)web).sizeDelta);
                Assert.False(PlayInOrderImageManager.Instance.CurActive);
                // The device code of the page comes from the package settings StreamingAssets holds.
                Assert.Equal(string.Empty, PackageSettingMgr.Instance.WebImageID);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(parent);
            }
        }
    }
}
