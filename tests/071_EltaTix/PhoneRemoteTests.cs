using EltaTix;
using SylaTec;
using Tests.FrameworkShell;
using UnityEngine.UI;
using Xunit;

namespace Tests.EltaTix
{
    /// <summary>
    /// The phone remote's pairing dialog as the play mode's sidebar opens it. (MobileModel.Init, which starts the phone
    /// SDK, runs only on Windows (AppManager.Init_Mobile): here the dialog opens without a code.)
    /// </summary>
    [Collection("Program")]
    public class PhoneRemoteTests
    {
        private const string Sidebar = "Canvas/DlgPlayMode(Clone)/SidebarContainer/";
        private const string Toggle = "/Container/FunctionList/Scroll View/Viewport/Content/ToggleMobileConnect";

        [Fact]
        public void ThePlaySidebarsPhoneToggleOpensThePairingDialogWhoseCloseTurnsBothTogglesOff()
        {
            StartedProgram.Input("frames 60", "key F5", "frames 20", "click " + Sidebar + "Left" + Toggle, "frames 5");
            try
            {
                Assert.NotNull(UIManager.Instance.GetExistDlg<UIDlgMobileQRCodePanel>());
                Assert.True(Player.Player.Find(Sidebar + "Right" + Toggle).GetComponent<Toggle>().isOn);

                StartedProgram.Input("click Canvas/UIDlgMobileQRCodePanel(Clone)/Container/BtnClose", "frames 5");
                Assert.Null(UIManager.Instance.GetExistDlg<UIDlgMobileQRCodePanel>());
                Assert.False(Player.Player.Find(Sidebar + "Left" + Toggle).GetComponent<Toggle>().isOn);
                Assert.False(Player.Player.Find(Sidebar + "Right" + Toggle).GetComponent<Toggle>().isOn);
            }
            finally
            {
                StartedProgram.Input("key Escape", "frames 20");
            }
            Assert.Equal(FSMStateEnum.Edit, PPTStateManager.Instance.CurState);
        }
    }
}
