using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autofac;
using EltaTix;
using EltaTix.VoiceControl;
using EltaTix.VoiceControl.DataModel;
using MultiLanguage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PriviZo.NetMonitor;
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
            UrlManager.GetCsUrl(UrlManager.CsUriType.None);
            var settings = (Dictionary<string, string>)typeof(UrlManager).GetField("dicNet", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            settings.TryGetValue("UC_Host093", out string host);
            settings.TryGetValue("UC_SCHEME", out string scheme);
            using (var uc = new ResourceServerFixture())
            {
                File.WriteAllText(Path.Combine(uc.Folder, "users.json"), new JObject { ["teacher@school.example"] = LoginTool.EncryptPassword("secret123") }.ToString());
                settings["UC_Host093"] = uc.Server.Url.Substring("http://".Length) + "/uc";
                settings["UC_SCHEME"] = "http://";
                var requests = new List<string>();
                uc.Server.Logged += line => { lock (requests) requests.Add(line); };
                LoginModule.Instance.SetUCHost();
                // The play mode's toolbar (EvvoTixPanel) hands itself to the editor's one DlgEvvoTixBtnPanel, whose login opens the panel.
                LoginModule.Instance.CLogoff();
                StartedProgram.Input("frames 60", "key F5", "frames 20");
                try
                {
                    DependencyInjection.Container.Resolve<DlgEvvoTixBtnPanel>().OnLoginClick();
                    StartedProgram.Input("frames 2", "type " + Panel + "UserNameInput teacher@school.example", "type " + Panel + "PasswordInput wrong-one",
                        "click " + Panel + "BtnLogin");
                    ResourceServerFixture.RunFramesUntil(() => Player.Player.Find(Panel + "ErrorTip").activeSelf);
                    Assert.False(LoginModule.Instance.isLogin);
                    lock (requests)
                    {
                        Assert.Contains("POST /uc/v0.93/tokens -> 400", requests);
                    }
                    Assert.True(Player.Player.Find(Panel + "BtnLogin").GetComponent<UnityEngine.UI.Button>().interactable);

                    StartedProgram.Input("type " + Panel + "PasswordInput secret123", "click " + Panel + "BtnLogin");
                    ResourceServerFixture.RunFramesUntil(() => LoginModule.Instance.isLogin);
                    StartedProgram.Input("frames 2");

                    Assert.Equal("teacher@school.example", LoginModule.Instance.GetUserName());
                    Assert.Null(Player.Player.Find("Canvas/LoginPanel(Clone)"));
                }
                finally
                {
                    new QUADARIO.RallaTor("RallaTorPlugin/LoginPanel").Logout();
                    Restore(settings, "UC_Host093", host);
                    Restore(settings, "UC_SCHEME", scheme);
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

        [Fact]
        public void TheTitleBarsVoiceSettingsAddAUsersVoiceCommandAndWriteItOnClosing()
        {
            const string View = "Canvas/VoiceSettingView(Clone)/bg/", Add = "Canvas/VoiceAddCustorm(Clone)/bg/";
            // A new deck of its own (the editor keeps three at most): the voice commands a deck saved earlier took are not its.
            StartedProgram.Input("frames 60");
            if (GalroRo.FileManager.Instance.FileCount == 3)
            {
                CloseCurrentDeck();
            }
            int decks = GalroRo.FileManager.Instance.FileCount;
            StartedProgram.Input("key LeftControl+N", "frames 10");
            Assert.Equal(decks + 1, GalroRo.FileManager.Instance.FileCount);
            StartedProgram.Input("click Canvas/DlgMain(Clone)/Titlebar/TitleRightBtnPanel/BtnVoice", "frames 5",
                "click " + View + "bottom/right1/voiceconfigcommonditem(Clone)/bg", "click " + View + "bottom/right2/custombtn", "frames 2",
                "type " + Add + "center/VoiceCommondInputField 翻到下一张", "click " + Add + "bottom/complete", "frames 2", "click " + View + "title/close", "frames 2");
            string written = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), Application.productName, "VoiceConfig", "VoiceSettingConfig.json");
            try
            {
                Assert.Null(Player.Player.Find("Canvas/VoiceSettingView(Clone)"));
                var command = JsonConvert.DeserializeObject<VoiceSetting>(File.ReadAllText(written)).Configs[0].Commands[0];
                VoiceControlOperation added = command.Items.Find(item => item.VoiceCommond == "翻到下一张");
                Assert.Equal(VoiceControlKeyWord.PageDown, command.KeyWord);
                Assert.Equal(VoiceOperationType.Custom, added.Type);
                Assert.Equal("小志同学", added.WakeupCommond);
            }
            finally
            {
                VoiceControlDataManager.Instance.RemoveCommand(VoiceControlDataManager.Instance.Configs[0].Commands[0].Items.Find(item => item.VoiceCommond == "翻到下一张")?.Guid);
                VoiceControlDataManager.Instance.Save();
                CloseCurrentDeck();
            }
        }

        [Fact]
        public void WithoutNetworkTheInsertMenusAIAssistantSaysSoAndOpensNoChooser()
        {
            string closed;
            using (var gone = new ResourceServerFixture())
            {
                closed = gone.Server.Url;
            }
            PriviZo.NetMonitor.NetMonitor monitor = NetMonitorSingleton.Instance;
            monitor.CreateChecker(new HttpClientCheckerFactory(new List<string> { closed + "/up.txt" }, 0.2f));
            try
            {
                ResourceServerFixture.RunFramesUntil(() => !monitor.HasNetwork);
                StartedProgram.Input("frames 60",
                    "click Canvas/DlgMain(Clone)/EditPanelMask/EditPanel/StartMenuBar/LeftContainer/ShortcutInsertMenubar(Clone)/AIAssistantMenuBar(Clone)/AIButton", "frames 2");

                Assert.Null(UIManager.Instance.GetExistDlg<DlgAIAssistantChoose>());
                string tip = Player.Player.Find("Canvas/DlgToast(Clone)/Container/Tip").GetComponent<UnityEngine.UI.Text>().text;
                Assert.NotEmpty(tip);
                Assert.Equal(MultiLanguageDef.AIAssistant_Tip_FailedGenerateAI, tip);
            }
            finally
            {
                monitor.CreateChecker(new UnityNetCheckerFactory());
            }
        }

        /// <summary>The current deck closed by its tab's close button (a deck left unsaved: "No" to saving it).</summary>
        private static void CloseCurrentDeck()
        {
            const string Tabs = "Canvas/DlgMain(Clone)/Titlebar/FilesPanel/FileTabList";
            Transform tabs = Player.Player.Find(Tabs).transform;
            MonoBehaviour tab = Enumerable.Range(1, tabs.childCount - 1).Select(i => tabs.GetChild(i).GetComponents<MonoBehaviour>().First(c => c.GetType().Name == "FileTab"))
                .First(t => (bool)t.GetType().GetMethod("CheckSameFile").Invoke(t, new object[] { GalroRo.FileManager.Instance.CurrentFile }));
            StartedProgram.Input("click " + Tabs + "/FileTab(Clone)[" + (tab.transform.GetSiblingIndex() - 1) + "]/Container/BtnCloseFile", "frames 5");
            if (Player.Player.Find("Canvas/DlgAlertBox(Clone)") != null)
            {
                StartedProgram.Input("click Canvas/DlgAlertBox(Clone)/DlgConfirm/PnlContent/PnlButton/BtnConfirmCenter", "frames 5");
            }
        }

        private static void Restore(Dictionary<string, string> settings, string key, string value)
        {
            settings.Remove(key);
            if (value != null)
            {
                settings[key] = value;
            }
        }
    }
}
