/*
 * Wires the welcome screen's three buttons. Each handler first destroys the welcome view. The
 * login button then resolves and shows the login dialog, whose callback only logs, and the visitor
 * button moves the app context to LogoutState.
 */
using Autofac;
using RallaTor.Scripts.Core;
using RallaTor.Scripts.Core.State;
using RallaTor.Scripts.State;
using RallaTor.Scripts.View;
using System;
using UnityEngine;

namespace RallaTor.Scripts.ViewModel
{
    public class WelcomeViewModel:AbstractViewModel
    {
        private readonly WelcomeView welcomeView;
        public WelcomeViewModel(WelcomeView view)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }
            welcomeView = view;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void BindingViewModel()
        {
            welcomeView.BtnLogIn.onClick.AddListener(OnLoginClick);
            welcomeView.BtnRegister.onClick.AddListener(OnRegisterClick);
            welcomeView.BtnVisitor.onClick.AddListener(OnVisitorClick);
        }

        public void OnLoginClick()
        {
            // DestroyImmediate removes the view in the same frame, before the next screen is
            // opened.
            GameObject.DestroyImmediate(welcomeView.gameObject);
            var loginView = DependencyInjection.Container.Resolve<IShowLoginDialog>();
            loginView.Show(() =>
            {
                UnityEngine.Debug.Log("登录窗口打开成功");
            });
        }
        public void OnRegisterClick()
        {
            GameObject.DestroyImmediate(welcomeView.gameObject);
            var context = DependencyInjection.Container.Resolve<IContext>();
        }

        public void OnVisitorClick()
        {
            GameObject.DestroyImmediate(welcomeView.gameObject);
            var context= DependencyInjection.Container.Resolve<IContext>();
            context.NextState(new LogoutState());
        }
    }
}
