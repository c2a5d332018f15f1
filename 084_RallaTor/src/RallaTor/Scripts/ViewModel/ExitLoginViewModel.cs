/*
 * Logout screen logic over an ExitLoginView: it attaches click handlers to four buttons and links
 * text colors on the login and register buttons. One button shows the exit confirmation popup in
 * place of the login-or-register panel; confirming exit brings that panel back and hides the popup
 * and the logged-in panel. The login, register and state-check handlers have empty bodies.
 */
using System;
using UnityEngine;
using RallaTor.Scripts.View;
using System.Runtime.CompilerServices;
using RallaTor.Scripts.Core;
using RallaTor.Scripts.Data;

namespace RallaTor.Scripts.ViewModel
{
    /// <summary>
    /// 登出界面的ViewModel
    /// </summary>
    public class ExitLoginViewModel : AbstractViewModel
    {
        private readonly ExitLoginView _exitLoginView;

        /// <summary>
        /// Throws ArgumentNullException when the view is null.
        /// </summary>
        public ExitLoginViewModel(ExitLoginView view)
        {
            if (view == null) throw new ArgumentNullException("view");
            _exitLoginView = view;
        }

        public override void Initialize()
        {
            // base.Initialize runs first, then the login state check, whose body is empty.
            base.Initialize();
            LoginStateChecker();
        }

        protected override void BindingViewModel()
        {
            _exitLoginView.BtnShowExitPanel.onClick.AddListener(OnShowExitPanelClick);
            _exitLoginView.BtnExitLogin.onClick.AddListener(OnExitLoginClick);
            _exitLoginView.BtnLogin.onClick.AddListener(OnLogInClick);
            _exitLoginView.BtnRegister.onClick.AddListener(OnRegisterClick);

            //设置按钮的颜色:使用内部的ButtonTextColorSetter组件设置按钮的颜色
            ButtonTextColorSetter.LinkAllButtonTextColor(_exitLoginView.BtnLogin.gameObject, new Color(0.99215686f, 0.972549f, 1f, 1f), new Color(0.27450982f, 0.21176471f, 0.3372549f, 1f), new Color(0.15686275f, 0.10980392f, 0.20784314f, 1f));
            // Same three colors as the login button above, applied to the register button's text.
            ButtonTextColorSetter.LinkAllButtonTextColor(_exitLoginView.BtnRegister.gameObject, new Color(0.99215686f, 0.972549f, 1f, 1f), new Color(0.27450982f, 0.21176471f, 0.3372549f, 1f), new Color(0.15686275f, 0.10980392f, 0.20784314f, 1f));
        }

        private void LoginStateChecker()
        {
        }

        /// <summary>
        /// Opens the exit confirmation popup and hides the login-or-register panel.
        /// </summary>
        private void OnShowExitPanelClick()
        {
            _exitLoginView.ExitPopupPanel.SetActive(true);
            _exitLoginView.LoginOrRegisterPanel.SetActive(false);
        }

        /// <summary>
        /// Confirming exit returns to the login-or-register panel and hides both the popup and the
        /// logged-in panel.
        /// </summary>
        private void OnExitLoginClick()
        {
            _exitLoginView.LoginOrRegisterPanel.SetActive(true);
            _exitLoginView.ExitPopupPanel.SetActive(false);
            _exitLoginView.AlreadyLoginPanel.SetActive(false);
        }

        private void OnLogInClick()
        {
        }

        private void OnRegisterClick()
        {
        }
    }
}
