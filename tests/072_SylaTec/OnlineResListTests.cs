/*
 * Starts OnlineResListManager with a network monitor whose checker polls a file on the test
 * server, so the network counts as up only while that file exists. While offline, Initialize's
 * callback has run before it returns and the signer has no token. Writing files/up.txt brings the
 * network up: the account then signs in at the UC peer, the MAC header carries the access token,
 * and the classification is read from categories/STAR.json. The second test starts online, with a
 * sign-in reply that lacks a MAC key, and waits for the callback. Each finally releases the
 * manager, logs off and puts the Unity checker back, since all of these are shared singletons.
 */
using System.Collections.Generic;
using System.IO;
using NorriFen;
using PriviZo.NetMonitor;
using PriviZo.Network.Login;
using ResClassify.Scripts;
using SylaTec;
using Tests.PriviZoNetwork;
using Tests.Resources;
using Xunit;

namespace Tests.SylaTec
{
    // The online resource lists as the editor starts them (071 AppManager.Init_OnlineRes: OnlineResListManager.Initialize
    // with a callback) while offline: the callback runs at once; when the network comes up the account signs in at the
    // UC peer, its token goes to 090's MAC signer and the classification is read from the resource server.
    public class OnlineResListTests : IClassFixture<ResTransferFixture>
    {
        private readonly ResTransferFixture fixture;

        public OnlineResListTests(ResTransferFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void OfflineTheCallbackRunsAtOnceAndTheNetworkComingUpSignsInAndReadsTheClassification()
        {
            string folder = fixture.Platform.Folder;
            Directory.CreateDirectory(Path.Combine(folder, "categories"));
            File.WriteAllText(Path.Combine(folder, "categories", "STAR.json"),
                "[{\"identifier\":\"c1\",\"title\":\"Furniture\",\"parent\":\"ROOT\"},{\"identifier\":\"c2\",\"title\":\"Chairs\",\"parent\":\"c1\"}]");
            // Only POST /v0.93/tokens gets 201 with the signed-in token body; every other request
            // gets 404.
            UcPeer.Start().Handler = r => UcPeer.Reply(r.Method == "POST" && r.Path == "/v0.93/tokens" ? 201 : 404, Tests.EvvoTix.SignedIn.Token);
            Authorization.Instance.Init(null, null, System.DateTime.Now, System.DateTime.Now);
            // The network is "up" while the server holds files/up.txt.
            global::PriviZo.NetMonitor.NetMonitor monitor = NetMonitorSingleton.Instance;
            monitor.CreateChecker(new HttpClientCheckerFactory(new List<string> { fixture.Platform.Server.Url + "/v0.1/static/up.txt" }, 0.2f));
            // Waits for the checker to report no network, since up.txt is not on the server yet.
            UcPeer.RunFramesUntil(() => !monitor.HasNetwork);
            bool called = false;
            try
            {
                // Cleared so handlers left by an earlier test do not run on this sign-in.
                OnlineResListManager.Instance.LoginCompleteEvent = null;
                OnlineResListManager.Instance.Initialize(() => called = true);
                Assert.True(called);
                // No sign-in has happened yet, so the header is empty.
                Assert.Equal("", Authorization.Instance.GetAuthorization("GET", "/x", "host"));

                Directory.CreateDirectory(Path.Combine(folder, "files"));
                File.WriteAllText(Path.Combine(folder, "files", "up.txt"), "up");
                ResourceServerFixture.RunFramesUntil(() => ResClassifyComponent.Instance.Classifies.Count > 0);

                Assert.StartsWith("MAC id=\"AT1\"", Authorization.Instance.GetAuthorization("GET", "/x", "host"));
                // Only the entry whose parent is ROOT is listed; Chairs, under c1, is not.
                Assert.Equal(new[] { "Furniture" }, ResClassifyComponent.Instance.Classifies.ConvertAll(c => c.title));
            }
            finally
            {
                OnlineResListManager.Instance.Release();
                LoginModule.Instance.CLogoff();
                monitor.CreateChecker(new UnityNetCheckerFactory());
            }
        }

        [Fact]
        public void OnlineASignInWithoutAMacKeyStillRunsTheCallback()
        {
            // The body has user_id and access_token but no MAC key.
            UcPeer.Start().Handler = r => UcPeer.Reply(r.Method == "POST" && r.Path == "/v0.93/tokens" ? 201 : 404, "{\"user_id\":\"1001\",\"access_token\":\"AT1\"}");
            Directory.CreateDirectory(Path.Combine(fixture.Platform.Folder, "files"));
            File.WriteAllText(Path.Combine(fixture.Platform.Folder, "files", "online.txt"), "up");
            global::PriviZo.NetMonitor.NetMonitor monitor = NetMonitorSingleton.Instance;
            monitor.CreateChecker(new HttpClientCheckerFactory(new List<string> { fixture.Platform.Server.Url + "/v0.1/static/online.txt" }, 0.2f));
            UcPeer.RunFramesUntil(() => monitor.HasNetwork);
            bool called = false;
            try
            {
                OnlineResListManager.Instance.LoginCompleteEvent = null;
                OnlineResListManager.Instance.Initialize(() => called = true);
                // While online the callback comes later, so frames are run until it has.
                UcPeer.RunFramesUntil(() => called);

                Assert.True(called);
            }
            finally
            {
                OnlineResListManager.Instance.Release();
                LoginModule.Instance.CLogoff();
                monitor.CreateChecker(new UnityNetCheckerFactory());
            }
        }
    }
}
