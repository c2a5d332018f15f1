/*
 * Checks that on the Linux player every WinWindow call is a no-op. The test runs the window
 * layer's setup, hit-test, show, title, top-most, full-screen and release calls, then asserts that
 * no "(singleton)WinWindow" object was ever created.
 */
using System;
using UnityEngine;
using Xunit;

namespace Tests.WinWindowPart
{
    public class WinWindowTests
    {
        [Fact]
        public void OnTheLinuxPlayerTheWindowLayerStaysOff()
        {
            // The rest of the test is meaningful only on the Linux player, so the platform is
            // asserted first.
            Assert.Equal(RuntimePlatform.LinuxPlayer, Application.platform);
            var hitArea = new GameObject("TitleBar");
            try
            {
                // What 071's WindowController calls at start: on Windows it subclasses the window and hooks the mouse.
                WinWindow.OnInitActive(new IntPtr(1), false, true, -1, -1);
                WinWindow.AddNCHitTest(hitArea);
                WinWindow.ShowWindow(WStyle.MAXSIZE);
                WinWindow.SetWindowTitle("title");
                WinWindow.SetTopWindow();
                WinWindow.ExitFullScreen();
                WinWindow.Release();

                Assert.Null(GameObject.Find("(singleton)WinWindow"));
            }
            finally
            {
                // DestroyImmediate removes the hit area at once, so no frame needs to run.
                UnityEngine.Object.DestroyImmediate(hitArea);
            }
        }
    }
}
