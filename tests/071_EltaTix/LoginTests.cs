using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Autofac;
using EltaTix;
using Newtonsoft.Json.Linq;
using PriviZo.Network;
using PriviZo.Network.Login;
using SylaTec;
using Tests.FrameworkShell;
using Tests.Resources;
using UnityEngine;
using Xunit;

namespace Tests.EltaTix
{
    /// <summary>
    /// The editor's sign-in, onboarding guide, crash notice and voice assistant, by the Player's input on the started editor.
    /// </summary>
    [Collection("Program")]
    public class LoginTests
    {
        private const string Panel = "Canvas/LoginPanel(Clone)/";

        [Fact]
        public void ThePlayToolbarsLoginPanelRefusesAWrongPasswordAndSignsInWithTheRightOne()
        {
            var settings = (Dictionary<string, string>)typeof(UrlManager).GetField("dicNet", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            string host = settings["UC_Host093"];
            using (var uc = new ResourceServerFixture())
            {
                File.WriteAllText(Path.Combine(uc.Folder, "users.json"), new JObject { ["teacher@school.example"] = LoginTool.EncryptPassword("secret123") }.ToString());
                settings["UC_Host093"] = uc.Server.Url.Substring("http://".Length) + "/uc";
                LoginModule.Instance.SetUCHost();
                // The play mode's toolbar (EvvoTixPanel) hands itself to the editor's one DlgEvvoTixBtnPanel, whose login opens the panel.
                StartedProgram.Input("frames 60", "key F5", "frames 20");
                try
                {
                    DependencyInjection.Container.Resolve<DlgEvvoTixBtnPanel>().OnLoginClick();
                    StartedProgram.Input("frames 2", "type " + Panel + "UserNameInput teacher@school.example", "type " + Panel + "PasswordInput wrong-one",
                        "click " + Panel + "BtnLogin");
                    ResourceServerFixture.RunFramesUntil(() => Player.Player.Find(Panel + "ErrorTip").activeSelf);
                    Assert.False(LoginModule.Instance.isLogin);
                    Assert.Equal(global::RallaTor.LoginConst.PASSWORD_NOT_CORRECT, Player.Player.Find(Panel + "ErrorTip/Text").GetComponent<UnityEngine.UI.Text>().text);

                    StartedProgram.Input("type " + Panel + "PasswordInput secret123", "click " + Panel + "BtnLogin");
                    ResourceServerFixture.RunFramesUntil(() => LoginModule.Instance.isLogin);
                    StartedProgram.Input("frames 2");

                    Assert.Equal("teacher@school.example", LoginModule.Instance.GetUserName());
                    Assert.Null(Player.Player.Find("Canvas/LoginPanel(Clone)"));
                }
                finally
                {
                    new QUADARIO.RallaTor("RallaTorPlugin/LoginPanel").Logout();
                    settings["UC_Host093"] = host;
                    LoginModule.Instance.SetUCHost();
                    StartedProgram.Input("key Escape", "frames 20");
                    string saved = Path.Combine(Application.persistentDataPath, "Login");
                    if (Directory.Exists(saved))
                    {
                        Directory.Delete(saved, true);
                    }
                }
                Assert.False(LoginModule.Instance.isLogin);
            }
        }
    }
}
