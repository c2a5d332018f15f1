/*
 * Runs the plug-in's login panel against a local UC peer. The test types an account into the
 * panel's view, clicks login and waits until the callback gives a UserInfo. A second test checks
 * that entering the welcome state publishes its window event on the program's event bus. The login
 * test removes its panel, its session and the saved Login folder, so later tests start signed out.
 */
using System.IO;
using Autofac;
using QUADARIO;
using RallaTor.Scripts.Core.ComponentEvents;
using RallaTor.Scripts.Core.State;
using RallaTor.Scripts.State;
using RallaTor.Scripts.View;
using Tests.PriviZoNetwork;
using UnityEngine;
using Xunit;

namespace Tests.RallaTor
{
    public class RallaTorTests
    {
        /// <summary>
        /// The token reply the peer sends back, also used by the login tests.
        /// </summary>
        private const string Token = "{\"user_id\":\"1001\",\"access_token\":\"AT1\",\"refresh_token\":\"RT1\",\"mac_key\":\"KEY1\",\"mac_algorithm\":\"hmac-sha-256\",\"expires_at\":\"2030-01-01T00:00:00.000+0800\",\"server_time\":\"2026-01-01T00:00:00.000+0800\"}";

        [Fact]
        public void TheLoginPanelSignsInWithTheTypedAccount()
        {
            LocalPeer uc = UcPeer.Start();
            // Only POST to /v0.93/tokens gets 201, so the login succeeds only if the panel sends
            // that exact request.
            uc.Handler = r => UcPeer.Reply(r.Method == "POST" && r.Path == "/v0.93/tokens" ? 201 : 404, Token);
            // As the editor's menu opens it (071 DlgEvvoTixBtnPanel), the plug-in set up first as its host does.
            var login = new QUADARIO.RallaTor("RallaTorPlugin/LoginPanel");
            login.Initialize();
            UserInfo user = null;
            // Login returns the panel it opened and reports the signed-in user through the
            // callback.
            GameObject panel = login.Login(info => user = info);
            try
            {
                LoginView view = login.GetLoginView(panel);
                view.UserNameInput.text = "teacher@school.example";
                view.PasswordInput.text = "secret123";
                view.BtnLogin.onClick.Invoke();
                UcPeer.RunFramesUntil(() => user != null);

                Assert.Equal("teacher@school.example", user.UserName);
                Assert.Equal("AT1", user.LoginData.access_token);
                // The most recent request is the token request, which must carry the organisation
                // the plug-in sets.
                Assert.Contains("\"org_name\":\"ND\"", uc.Requests[uc.Requests.Length - 1].Body);
            }
            finally
            {
                // Logout, destroying the panel and one frame for the destruction, then deleting
                // the Login folder under persistentDataPath, leave no session or saved login
                // behind.
                login.Logout();
                Object.Destroy(panel);
                PlayerLoopHost.RunFrame();
                string saved = Path.Combine(Application.persistentDataPath, "Login");
                if (Directory.Exists(saved))
                {
                    Directory.Delete(saved, true);
                }
            }
        }

        [Fact]
        public void TheWelcomeStateAnnouncesItsWindowOnTheProgramEventBus()
        {
            // Constructing the plug-in registers its types in the program's container, which the
            // resolves below rely on.
            new QUADARIO.RallaTor("RallaTorPlugin/LoginPanel");
            int started = 0;
            DependencyInjection.Container.Resolve<Tomato.Events.IEventAggregator>().GetEvent<StartWelcomeWindowEvent>().Subscribe(() => started++);

            DependencyInjection.Container.Resolve<IContext>().NextState(DependencyInjection.Container.Resolve<WelcomeState>());

            // A count of exactly 1 shows that the state change published the event once.
            Assert.Equal(1, started);
        }
    }
}
