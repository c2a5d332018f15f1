/*
 * Drives the started editor through clicks on scene paths, fed to StartedProgram.Input, to test
 * language settings, online sign-in, update checks, log upload and search. Tests that need a
 * server point the program's network settings at a local ResourceServerFixture. Settings returns
 * the live settings dictionary taken by reflection. Each test saves the original values and puts
 * them back with Restore in a finally block, so later tests see the program as configured.
 * UploadLogs is shared by the three log tests and returns the tip text the about dialog shows once
 * the upload has finished.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using EltaTix;
using EltaTix.ResourcesCenterData;
using MultiLanguage;
using Newtonsoft.Json;
using PriviZo.NetMonitor;
using PriviZo.Network;
using PriviZo.Network.Login;
using SylaTec;
using Tests.FrameworkShell;
using Tests.Resources;
using UnityEngine.UI;
using Xunit;

namespace Tests.EltaTix
{
    /// <summary>
    /// The editor's account, settings and online services, by the Player's input on the started editor.
    /// </summary>
    [Collection("Program")]
    public class AccountTests
    {
        /// <summary>
        /// Path prefix of the public settings dialog's panel, used by ChooseLanguage.
        /// </summary>
        private const string Setup = "Canvas/DlgPublicSetup(Clone)/Panel/";

        [Fact]
        public void TheLanguageChosenInTheSettingsIsWrittenAndApplied()
        {
            // Item 2 is English. The finally block picks item 0 again so the interface is back in
            // Chinese for later tests.
            ChooseLanguage(2, "English");
            try
            {
                // The choice must reach both the saved settings file and the running language
                // manager, and applying it closes the dialog.
                string written = File.ReadAllText(PublicSettingManager.Instance.PublicSettingConfigPath);
                Assert.Equal(LanguageType.English, JsonConvert.DeserializeObject<PublicSettingModel>(written).language);
                Assert.Equal(MultiLanguageDef.ConvertLanguage(LanguageType.English), MultiLanguageManager.Instance.CurrentLanguageType);
                Assert.Null(UIManager.Instance.GetExistDlg<DlgPublicSetup>());
            }
            finally
            {
                ChooseLanguage(0, "简体中文");
            }
        }

        [Fact]
        public void TheOnlineResourceListSignsInAtTheSignInServiceItsSettingsName()
        {
            var settings = Settings();
            // The original values are kept, null if absent, so Restore can put them back.
            settings.TryGetValue("UC_Host093", out string host);
            settings.TryGetValue("UC_SCHEME", out string scheme);
            using (var platform = new ResourceServerFixture())
            {
                var requests = new List<string>();
                platform.Server.Logged += line => { lock (requests) requests.Add(line); };
                settings["UC_Host093"] = platform.Server.Url.Substring("http://".Length) + "/uc";
                settings["UC_SCHEME"] = "http://";
                LoginModule.Instance.SetUCHost();
                // The network is up: the monitor finds the server's file.
                Directory.CreateDirectory(Path.Combine(platform.Folder, "files"));
                File.WriteAllText(Path.Combine(platform.Folder, "files", "up.txt"), "up");
                PriviZo.NetMonitor.NetMonitor monitor = NetMonitorSingleton.Instance;
                // The checker is given up.txt at the server's static path, and frames run until
                // the monitor reports a network before the resource list starts.
                monitor.CreateChecker(new HttpClientCheckerFactory(new List<string> { platform.Server.Url + "/v0.1/static/up.txt" }, 0.2f));
                ResourceServerFixture.RunFramesUntil(() => monitor.HasNetwork);
                try
                {
                    bool done = false;
                    OnlineResListManager.Instance.Initialize(() => done = true);
                    ResourceServerFixture.RunFramesUntil(() => done);

                    lock (requests)
                    {
                        // The server logs each request as method, path and status, and a 201 on
                        // the tokens path shows the sign-in created a token.
                        Assert.Contains(requests, line => line.StartsWith("POST /uc/v0.93/tokens -> 201"));
                    }
                    // An authorization value starting with MAC id= shows a token is now held for
                    // signing requests.
                    Assert.StartsWith("MAC id=", global::NorriFen.Authorization.Instance.GetAuthorization("GET", "/v0.6/assets/list", "127.0.0.1"));
                }
                finally
                {
                    // The sign-in host and the default network checker are restored even if an
                    // assertion failed.
                    Restore(settings, "UC_Host093", host);
                    Restore(settings, "UC_SCHEME", scheme);
                    LoginModule.Instance.SetUCHost();
                    monitor.CreateChecker(new UnityNetCheckerFactory());
                }
            }
        }

        [Fact]
        public void CheckingForUpdatesByHandHearsNothingNewAndClearsTheBadge()
        {
            // The tip is turned on first so that the manual check's clearing of it can be seen.
            AppManager.SetSettingShowTip(true);

            StartedProgram.Input("frames 2", "click Canvas/DlgMain(Clone)/FileBtn", "click Canvas/Dlg3DPPTSetting(Clone)/container/BtnCheckUpdate", "frames 2");

            Assert.False(AppManager.GetSettingShowTip());
            Assert.Null(UIManager.Instance.GetExistDlg<UIUpdateTipPanel>());
            Assert.Null(UIManager.Instance.GetExistDlg<Dlg3DPPTSetting>());
        }

        [Fact]
        public void TheAboutDialogUploadsTheUsersLogsToTheLogServer()
        {
            using (var platform = new ResourceServerFixture())
            {
                string tip = UploadLogs(platform.Server.Url);

                // Exactly one uploaded archive must exist, and its first byte is 'P', the start of
                // the PK signature that zip files begin with.
                string zip = Assert.Single(Directory.GetFiles(Path.Combine(platform.Folder, "logs"), "*_userLog.zip"));
                Assert.Equal((byte)'P', File.ReadAllBytes(zip)[0]);
                Assert.Equal(MultiLanguageDef.AboutUs_UpLoadLogSuccess, tip);
            }
        }

        [Fact]
        public void AnUnreachableLogServerIsReportedAndTheUploadCanBeTriedAgain()
        {
            string address;
            // The server is started and disposed at once, so its address has nothing listening and
            // the upload must fail.
            using (var platform = new ResourceServerFixture())
            {
                address = platform.Server.Url;
            }

            Assert.Equal(MultiLanguageDef.AboutUs_UpLoadLogFail, UploadLogs(address));
        }

        [Fact]
        public void ALogWhoseUploadFailedIsSentWithTheNextUpload()
        {
            // A millisecond timestamp gives this log a fresh name to look for in the archive.
            string log = "retry" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".log";
            File.WriteAllText(Path.Combine(PublicSettingManager.Instance.LogPath, log), "written before the server was reached");
            string address;
            using (var gone = new ResourceServerFixture())
            {
                address = gone.Server.Url;
            }
            Assert.Equal(MultiLanguageDef.AboutUs_UpLoadLogFail, UploadLogs(address));

            // A second, live server then receives an archive that includes the log from the failed
            // attempt.
            using (var platform = new ResourceServerFixture())
            {
                Assert.Equal(MultiLanguageDef.AboutUs_UpLoadLogSuccess, UploadLogs(platform.Server.Url));
                using (ZipArchive zip = ZipFile.OpenRead(Assert.Single(Directory.GetFiles(Path.Combine(platform.Folder, "logs"), "*_userLog.zip"))))
                {
                    Assert.Contains(zip.Entries, entry => entry.Name == log);
                }
            }
        }

        /// <summary>
        /// A new log of the user's, then the about dialog's upload to the log server at the address (the LOG_UPLOAD
        /// setting) until the dialog hears back (its button usable again); the tip it shows then.
        /// </summary>
        private static string UploadLogs(string address)
        {
            // LOG_UPLOAD is redirected to the upload script at the given address and restored in
            // the finally block.
            var settings = Settings();
            settings.TryGetValue("LOG_UPLOAD", out string configured);
            settings["LOG_UPLOAD"] = address + "/ppt/errorLog3DPPT.php";
            // A new log file ensures there is always something to upload.
            File.WriteAllText(Path.Combine(PublicSettingManager.Instance.LogPath, "acct" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".log"), "opened the about dialog");
            const string about = "Canvas/DlgAboutUs(Clone)/Background/";
            try
            {
                StartedProgram.Input("frames 2", "click Canvas/DlgMain(Clone)/FileBtn", "click Canvas/Dlg3DPPTSetting(Clone)/container/BtnAboutUs",
                    "click " + about + "BtnUploadLog");
                Button upload = Player.Player.Find(about + "BtnUploadLog").GetComponent<Button>();
                // The upload button becomes interactable again once the dialog has heard back, and
                // only then is the tip text read.
                ResourceServerFixture.RunFramesUntil(() => upload.interactable);
                return Player.Player.Find(about + "LoadingTips").GetComponent<Text>().text;
            }
            finally
            {
                // The setting is restored and the dialog closed even when the upload or the wait
                // fails.
                Restore(settings, "LOG_UPLOAD", configured);
                StartedProgram.Input("frames 2", "click " + about + "BtnClose");
            }
        }

        [Fact]
        public void ASearchWithNoWordsAsksNothingAndShowsTheStartIcon()
        {
            const string resources = "Canvas/DlgMain(Clone)/OptionPanel/Right/RightContainer/EduResList(Clone)/";
            // The expand button is clicked only when the resource types are hidden.
            if (!Player.Player.Find(resources + "EduResTypesContainer").activeInHierarchy)
            {
                StartedProgram.Input("click " + resources + "PanelControl/BtnExpand");
            }
            StartedProgram.Input("click " + resources + "EduResTypesContainer/SearchContainer/BtnSearch", "frames 2");
            // The main window puts the search list in its right panel or the container in it, by the dialogs shown there before.
            UnityEngine.Transform list = UIManager.Instance.GetExistDlg<SearchListView>().transform;
            // The search list's path includes RightContainer only when that is its parent's name.
            string search = "Canvas/DlgMain(Clone)/OptionPanel/Right/" + (list.parent.name == "RightContainer" ? "RightContainer/" : "") + "SearchList(Clone)/";
            StartedProgram.Input("click " + search + "T1/SearchPanel/SearchWidget(Clone)/SearchBtn", "frames 2");
            try
            {
                // An empty search shows the default icon, hides the page widget and leaves the
                // stored keyword empty.
                Assert.True(Player.Player.Find(search + "T4/DefaultIcon").activeSelf);
                Assert.False(Player.Player.Find(search + "T4/Grid/PageWidget").activeSelf);
                Assert.Equal(string.Empty, ResourcesCenterDataMgr.Instance._searchKeyword);
            }
            finally
            {
                StartedProgram.Input("click " + search + "T1/BackBtn", "frames 2");
            }
        }

        /// <summary>The network settings the program read (HelperNetUrl.ini), which the tests point at their own server.</summary>
        private static Dictionary<string, string> Settings()
        {
            // Called only for its side effect, with its return discarded, before the private
            // static dicNet field is read by reflection. The cast yields that same dictionary
            // object, so writes to it change the settings the program reads.
            UrlManager.GetCsUrl(UrlManager.CsUriType.None);
            return (Dictionary<string, string>)typeof(UrlManager).GetField("dicNet", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        private static void Restore(Dictionary<string, string> settings, string key, string value)
        {
            // A key absent before stays absent: it is removed, and put back only when an original
            // value was saved.
            settings.Remove(key);
            if (value != null)
            {
                settings[key] = value;
            }
        }

        private static void ChooseLanguage(int index, string name)
        {
            // Each dropdown item is found by a path name built from its index and its label.
            string dropdown = Setup + "SetupPanel/LanguageSetupPanel/LanguageBlock/LanguageDropDown";
            StartedProgram.Input(
                "frames 5",
                "click Canvas/DlgMain(Clone)/FileBtn",
                "click Canvas/Dlg3DPPTSetting(Clone)/container/BtnPublicSetup",
                "frames 2",
                "click " + Setup + "OptionBar/LanguageSetup",
                "click " + dropdown,
                "click " + dropdown + "/Dropdown List/Viewport/Content/Item " + index + ": " + name,
                "click " + Setup + "Bottom/BtnApply",
                "frames 2");
        }
    }
}
