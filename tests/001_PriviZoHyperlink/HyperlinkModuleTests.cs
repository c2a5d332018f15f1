/*
 * Checks hyperlink controllers through the shared HyperlinkModule instance and their own
 * callbacks. The page test registers a rule on the module's event that turns each link's data into
 * a page-switch controller logging to one list, invokes three links and compares the log in order.
 * The URL test aims a controller at a loopback port that nothing listens on and runs frames until
 * a callback fires.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using PriviZo.Hyperlink;
using UnityEngine;
using Xunit;

namespace Tests.Hyperlink
{
    public class HyperlinkModuleTests
    {
        [Fact]
        public void PageLinkSwitchesToThePageItsRuleFinds()
        {
            var log = new List<string>();
            // With current at 2, a next-page link resolves to 3 and logs "page 3"; a last-page
            // link falls to -1, and the log expects only "fail" for it, with no page switch.
            int current = 2;
            Func<IHyperlinkData, IHyperlinkController> rule = data =>
            {
                var controller = new HyperlinkSwitchPageController(data);
                controller.GetPageIndexFunc = page => page.SwitchPageType == HyperlinkSwitchPageType.SwitchNextPage ? current + 1
                    : page.SwitchPageType == HyperlinkSwitchPageType.SwitchTitlePage ? page.PageIndex : -1;
                controller.SwitchPageAction = index => log.Add("page " + index);
                controller.OnHyperlinkSuccess = () => log.Add("success");
                controller.OnHyperlinkFail = () => log.Add("fail");
                return controller;
            };
            HyperlinkModule.Instance.Initialize();
            HyperlinkModule.Instance.OnGetHyperlinkControllerEvent += rule;
            try
            {
                HyperlinkModule.Instance.InvokeHyperlink(new HyperlinkSwitchPageData { SwitchPageType = HyperlinkSwitchPageType.SwitchNextPage });
                HyperlinkModule.Instance.InvokeHyperlink(new HyperlinkSwitchPageData { SwitchPageType = HyperlinkSwitchPageType.SwitchTitlePage, PageIndex = 0 });
                HyperlinkModule.Instance.InvokeHyperlink(new HyperlinkSwitchPageData { SwitchPageType = HyperlinkSwitchPageType.SwitchLastPage });
            }
            finally
            {
                // The module is one shared instance, so the rule is removed even if an invocation
                // throws; otherwise later tests would still get this controller.
                HyperlinkModule.Instance.OnGetHyperlinkControllerEvent -= rule;
            }

            Assert.Equal(new[] { "page 3", "success", "page 0", "success", "fail" }, log);
            // A title-page link's name is expected to count pages from one: index 4 gives the name
            // ending in 5.
            Assert.Equal("幻灯片5", new HyperlinkSwitchPageData { SwitchPageType = HyperlinkSwitchPageType.SwitchTitlePage, PageIndex = 4 }.HyperlinkName);
        }

        [Fact]
        public void UrlThatCannotBeReachedFailsWithoutOpening()
        {
            // Port 0 lets the system pick a free port; stopping the listener at once leaves that
            // port closed, so the connection is expected to be refused.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var data = new HyperlinkOpenURLData { Url = "127.0.0.1:" + port + "/page" };
            var controller = new HyperlinkOpenURLController(data);
            bool? succeeded = null;
            controller.OnHyperlinkSuccess = () => succeeded = true;
            controller.OnHyperlinkFail = () => succeeded = false;

            controller.HyperlinkInvoke();
            for (int i = 0; i < 300 && succeeded == null; i++)
            {
                System.Threading.Thread.Sleep(10);
                PlayerLoopHost.RunFrame();
            }

            Assert.False(succeeded);
            // Data with no URL is expected to fail at once, without any frames: the fail callback
            // turns the earlier false back to null.
            new HyperlinkOpenURLController(new HyperlinkOpenURLData()) { OnHyperlinkFail = () => succeeded = null }.HyperlinkInvoke();
            Assert.Null(succeeded);
        }
    }
}
