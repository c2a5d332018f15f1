using System.IO;
using EltaTix;
using MultiLanguage;
using Newtonsoft.Json;
using SylaTec;
using Tests.FrameworkShell;
using Xunit;

namespace Tests.EltaTix
{
    /// <summary>
    /// The editor's account, settings and online services, by the Player's input on the started editor.
    /// </summary>
    [Collection("Program")]
    public class AccountTests
    {
        private const string Setup = "Canvas/DlgPublicSetup(Clone)/Panel/";

        [Fact]
        public void TheLanguageChosenInTheSettingsIsWrittenAndApplied()
        {
            ChooseLanguage(2, "English");
            try
            {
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

        private static void ChooseLanguage(int index, string name)
        {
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
