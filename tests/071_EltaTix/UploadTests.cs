using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using EltaTix;
using GalroRo;
using Newtonsoft.Json.Linq;
using PriviZo.NetMonitor;
using PriviZo.Network;
using PriviZo.PPTFile;
using Tests.FrameworkShell;
using Tests.Resources;
using Xunit;

namespace Tests.EltaTix
{
    /// <summary>
    /// A deck whose import reports items the editor does not support, uploaded from the parse report to the resource server.
    /// </summary>
    [Collection("Program")]
    public class UploadTests
    {
        private const string Detail = "Canvas/DlgParseReportDetail(Clone)/Image/";
        private const string Dialog = "Canvas/DlgUploadPPT(Clone)/BG/BG/";
        private static readonly string Dir = Path.Combine(Path.GetTempPath(), "upload-" + Guid.NewGuid().ToString("N"));

        public UploadTests()
        {
            Directory.CreateDirectory(Dir);
            StartedProgram.Until(() => global::SylaTec.LO.LOParseManager.Instance.IsEnable, 120);
        }

        /// <summary>A one-page deck LibreOffice makes from a flat ODP, its text in a font this machine does not have.</summary>
        private static string MakePptx(string name)
        {
            return DocumentTests.Pptx(Dir, name, "<draw:page draw:master-page-name=\"Default\"><draw:frame svg:x=\"2cm\" svg:y=\"1cm\" svg:width=\"10cm\" svg:height=\"2cm\"><draw:text-box><text:p><text:span text:style-name=\"T1\">Upload me</text:span></text:p></draw:text-box></draw:frame></draw:page>",
                "<style:style style:name=\"T1\" style:family=\"text\"><style:text-properties fo:font-family=\"Zyxwv Missing Sans\"/></style:style>");
        }

        /// <summary>
        /// The deck at path imported from the file menu, its parse report's notice viewed and the upload asked for there, with the
        /// upload's service (Config/ParseReport/ppt3d_server.json) and the network monitor pointed at the platform; then the
        /// upload dialog's confirm, after change (on the deck's file), until the dialog shows how it ended: its panel and text.
        /// </summary>
        private static string Upload(ResourceServerFixture platform, string path, Action change)
        {
            string config = Path.Combine(StartedProgram.DataPath, "StreamingAssets/Config/ParseReport/ppt3d_server.json");
            JObject service = JObject.Parse(File.ReadAllText(config));
            service["host"] = platform.Server.Url.Substring("http://".Length);
            File.WriteAllText(config, service.ToString());
            Directory.CreateDirectory(Path.Combine(platform.Folder, "files"));
            File.WriteAllText(Path.Combine(platform.Folder, "files", "up.txt"), "up");
            PriviZo.NetMonitor.NetMonitor monitor = NetMonitorSingleton.Instance;
            monitor.CreateChecker(new HttpClientCheckerFactory(new List<string> { platform.Server.Url + "/v0.1/static/up.txt" }, 0.2f));
            ResourceServerFixture.RunFramesUntil(() => monitor.HasNetwork);
            string ended = null;
            try
            {
                InParseReport(path, () =>
                {
                    StartedProgram.Input("click " + Detail + "UploadBtn", "frames 2");
                    change();
                    StartedProgram.Input("click " + Dialog + "OperatePanel/SureBtn");
                    StartedProgram.Until(() => Player.Player.Find(Dialog + "SuccessPanel").activeSelf || Player.Player.Find(Dialog + "FailedPanel").activeSelf, 60);
                    string panel = Player.Player.Find(Dialog + "SuccessPanel").activeSelf ? "SuccessPanel" : "FailedPanel";
                    ended = panel + ": " + Player.Player.Find(Dialog + panel + "/Text").GetComponent<UnityEngine.UI.Text>().text;
                    // The dialog closes itself 3 s after.
                    StartedProgram.Until(() => Player.Player.Find("Canvas/DlgUploadPPT(Clone)") == null, 30);
                });
                return ended;
            }
            finally
            {
                // The program's own checker again (its Config/NetMonitor/HttpConfig.json).
                new global::PriviZo.NetMonitorPlugin.NetMonitorPlugin().Initialize(null);
            }
        }

        /// <summary>
        /// The deck at path imported from the file menu and its parse report's notice viewed, then inReport on the report's
        /// detail; the report closed and the deck with it after.
        /// </summary>
        private static void InParseReport(string path, Action inReport)
        {
            FileInstance deck = null;
            try
            {
                StartedProgram.Input("choose " + path, "click Canvas/DlgMain(Clone)/FileBtn", "click Canvas/Dlg3DPPTSetting(Clone)/container/BtnOpenFile", "frames 3");
                StartedProgram.Until(() => (deck = PPTFileRecord.Instance.GetFile(path)) != null && FileManager.Instance.CurrentFile == deck && !FileOpeningCache.Instance.Contains(path), 300);
                StartedProgram.Until(() => Player.Player.Find("Canvas/DlgParseReportTip(Clone)") != null, 30);
                StartedProgram.Input("click Canvas/DlgParseReportTip(Clone)/ViewBtn", "frames 2");
                inReport();
            }
            finally
            {
                StartedProgram.Input("click " + Detail + "CancelBtn", "frames 2");
                if (deck != null && FileManager.Instance.GetFileIndex(deck) >= 0)
                {
                    StartedProgram.Input("click Canvas/DlgMain(Clone)/Titlebar/FilesPanel/FileTabList/FileTab(Clone)[" + FileManager.Instance.GetFileIndex(deck) + "]/Container/BtnCloseFile", "frames 3");
                }
                if (FileManager.Instance.FileCount == 0)
                {
                    // The import took the place of the untouched new deck: the next tests find a deck again.
                    StartedProgram.Input("click Canvas/DlgMain(Clone)/FileBtn", "click Canvas/Dlg3DPPTSetting(Clone)/container/BtnNewFile", "frames 3");
                }
            }
        }

        [Fact]
        public void ADoubleStrikethroughUnderAPlainUnderlineIsListedInTheParseReport()
        {
            string path = DocumentTests.Pptx(Dir, "struck", "<draw:page draw:master-page-name=\"Default\"><draw:frame svg:x=\"2cm\" svg:y=\"1cm\" svg:width=\"10cm\" svg:height=\"2cm\"><draw:text-box><text:p><text:span text:style-name=\"T1\">Struck</text:span></text:p></draw:text-box></draw:frame></draw:page>",
                "<style:style style:name=\"T1\" style:family=\"text\"><style:text-properties fo:font-family=\"DejaVu Sans\" style:text-underline-style=\"solid\" style:text-underline-width=\"auto\" style:text-underline-color=\"font-color\" style:text-line-through-style=\"solid\" style:text-line-through-type=\"double\"/></style:style>");
            InParseReport(path, () =>
            {
                // The rows of the report's other items (its only view here): a text's double strikethrough among them.
                UnityEngine.Transform rows = Player.Player.Find(Detail + "ShowPanel/Panel/MorePanel/BG/Scroll View/Viewport/Content").transform;
                var properties = new List<string>();
                foreach (UnityEngine.UI.Text text in rows.GetComponentsInChildren<UnityEngine.UI.Text>())
                {
                    if (text.name == "Property")
                    {
                        properties.Add(text.text);
                    }
                }
                Assert.Contains(global::MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_STRIKELINE") + "-"
                    + global::MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Strikethrough_Double"), properties);
            });
        }

        [Fact]
        public void ADeckWithUnsupportedItemsIsUploadedFromItsParseReportToTheServicesFolder()
        {
            string path = MakePptx("report");
            using (var platform = new ResourceServerFixture())
            {
                Assert.StartsWith("SuccessPanel", Upload(platform, path, () => { }));

                // In the service's folder, under the editor's version (no 3DPPTVersion.dat beside the program: 1.0.0.0).
                Assert.Equal(File.ReadAllBytes(path), File.ReadAllBytes(Path.Combine(platform.Folder, "files/ppt3d/1.0.0.0/report.pptx")));
            }
        }

        [Fact]
        public void ADeckWhoseFileWasRemovedSinceItsImportIsNotUploaded()
        {
            string path = MakePptx("moved");
            using (var platform = new ResourceServerFixture())
            {
                string ended = Upload(platform, path, () => File.Move(path, path + ".away"));

                Assert.Contains(ended, new[] { "FailedPanel: 本地文件不存在", "FailedPanel: File Not Exist" });

                Assert.False(Directory.Exists(Path.Combine(platform.Folder, "files/ppt3d")));
            }
        }
    }
}
