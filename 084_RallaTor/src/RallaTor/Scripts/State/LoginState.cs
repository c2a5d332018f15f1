/*
 * State that opens the login screen. It keeps the view and outcome callbacks given at
 * construction, and each time StateHandler runs it builds a fresh LoginViewModel from them and
 * initializes it.
 */
using System;
using Autofac;
using RallaTor.Scripts.Core.State;
using RallaTor.Scripts.View;
using RallaTor.Scripts.ViewModel;
using QUADARIO;

namespace RallaTor.Scripts.State
{
    [Register]
    public class LoginState : IState
    {

        private readonly Action<UserInfo> _loginSuccessCallback;

        private readonly Action<string> _loginFailedCallback;

        private readonly LoginView _loginView;

        private readonly bool _isStartup;

        public LoginState(LoginView loginView, Action<UserInfo> loginSuccessCallback, Action<string> loginFailedCallback,
            bool isStartup)
        {
            if (loginView == null) throw new ArgumentNullException("loginView");
            // Only the view and the success callback are required; the failure callback may be
            // null, and the startup flag is passed through to the view model.
            if (loginSuccessCallback == null)
                throw new ArgumentNullException("loginSuccessCallback");


            _loginView = loginView;
            _loginSuccessCallback = loginSuccessCallback;
            _loginFailedCallback = loginFailedCallback;

            _isStartup = isStartup;
        }

        public void StateHandler(IContext context)
        {
            // The context is only checked for null; the view model gets everything from the stored
            // fields.
            if (context == null) throw new ArgumentNullException("context");
            var loginViewModel = new LoginViewModel(_loginView, _loginSuccessCallback, _loginFailedCallback,
                _isStartup);
            loginViewModel.Initialize();
        }
    }
}
