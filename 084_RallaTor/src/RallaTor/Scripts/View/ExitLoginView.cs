using UnityEngine;
using UnityEngine.UI;

namespace RallaTor.Scripts.View
{
    /// <summary>
    /// The signed-in panel: its buttons and the panels it switches between, set by its view.
    /// </summary>
    public class ExitLoginView : MonoBehaviour
    {
        public Button BtnShowExitPanel;
        public Button BtnExitLogin;
        public Button BtnLogin;
        public Button BtnRegister;
        public GameObject ExitPopupPanel;
        public GameObject LoginOrRegisterPanel;
        public GameObject AlreadyLoginPanel;
    }
}
