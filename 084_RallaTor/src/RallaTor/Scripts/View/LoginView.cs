/*
 * Holds references to the login panel's widgets. Awake fills each one by looking up a fixed child
 * path under this object's transform and taking the component of the requested type. Paths are
 * relative and may be nested with '/', so the view must sit on the panel root, whose children
 * carry exactly these names. Fields typed GameObject are reached through the child's Transform.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RallaTor.Scripts.View
{
    /// <summary>
    /// 登录界面: the login panel's controls, looked up in the panel when the view is added to it. A control the panel
    /// lacks stays null.
    /// </summary>
    public class LoginView : MonoBehaviour
    {
        public Text LoginTitleText;
        public Button BtnClose;
        public Dropdown DropdownLocationSelect;
        public LoginInputField UserNameInput;
        public Text UsernameHolderText;
        public Button BtnClearInput;
        public LoginInputField PasswordInput;
        public Text PasswordHolderText;
        public Toggle RememberPasswordToggle;
        public Text RememberPwdText;
        public Toggle AutoLoginToggle;
        public Text AutoLoginText;
        public Button BtnForgetPassword;
        public Text ForgetPwdText;
        public Button BtnLogin;
        public Text LoginBtnText;
        public Button BtnVLogin;
        public Text VisitorBtnText;
        public Text NoAccountText;
        public Button BtnRegisterRightNow;
        public Text RegisterText;
        public GameObject ErrorTipPanel_InputError;
        public Text ErrorTipText;
        public Button BtnforgetPassword2;
        public Transform ThirdPartyLogin;
        public Text ThirdPlatformText;
        public Transform TpBtnPanel;
        public GameObject BtnMore;
        public Transform MoreTpBtnPanel;
        public GameObject TipPanel;

        /// <summary>
        /// Every field is assigned here, so a value set in the Inspector is replaced, with null if
        /// its path is not found.
        /// </summary>
        private void Awake()
        {
            LoginTitleText = Find<Text>("Title");
            BtnClose = Find<Button>("BtnClose");
            DropdownLocationSelect = Find<Dropdown>("Location");
            UserNameInput = Find<LoginInputField>("UserNameInput");
            UsernameHolderText = Find<Text>("UserNameInput/Placeholder");
            BtnClearInput = Find<Button>("UserNameInput/BtnClearInput");
            PasswordInput = Find<LoginInputField>("PasswordInput");
            PasswordHolderText = Find<Text>("PasswordInput/Placeholder");
            RememberPasswordToggle = Find<Toggle>("RememberPassword");
            RememberPwdText = Find<Text>("RememberPassword/Label");
            AutoLoginToggle = Find<Toggle>("AutoLogin");
            AutoLoginText = Find<Text>("AutoLogin/Label");
            BtnForgetPassword = Find<Button>("BtnForgetPassword");
            ForgetPwdText = Find<Text>("BtnForgetPassword/Text");
            BtnLogin = Find<Button>("BtnLogin");
            LoginBtnText = Find<Text>("BtnLogin/Text");
            BtnVLogin = Find<Button>("BtnVLogin");
            VisitorBtnText = Find<Text>("BtnVLogin/Text");
            NoAccountText = Find<Text>("NoAccount");
            BtnRegisterRightNow = Find<Button>("BtnRegisterRightNow");
            RegisterText = Find<Text>("BtnRegisterRightNow/Text");
            // GameObject is not a Component, so it is taken from the child's Transform; ?. keeps
            // the field null when the child is missing.
            ErrorTipPanel_InputError = Find<Transform>("ErrorTip")?.gameObject;
            ErrorTipText = Find<Text>("ErrorTip/Text");
            // This second forget-password button sits inside the error tip, separate from
            // BtnForgetPassword.
            BtnforgetPassword2 = Find<Button>("ErrorTip/BtnForgetPassword");
            ThirdPartyLogin = Find<Transform>("ThirdPartyLogin");
            ThirdPlatformText = Find<Text>("ThirdPartyLogin/Title");
            TpBtnPanel = Find<Transform>("ThirdPartyLogin/TpBtnPanel");
            BtnMore = Find<Transform>("ThirdPartyLogin/BtnMore")?.gameObject;
            MoreTpBtnPanel = Find<Transform>("ThirdPartyLogin/MoreTpBtnPanel");
            TipPanel = Find<Transform>("TipPanel")?.gameObject;
        }

        private T Find<T>(string path) where T : Component
        {
            // transform.Find follows a slash-separated path relative to this object and does not
            // search any deeper than the path says.
            Transform child = transform.Find(path);
            // Returns whatever GetComponent gives, which compares equal to null when the child has
            // no T.
            return child == null ? null : child.GetComponent<T>();
        }
    }
}
