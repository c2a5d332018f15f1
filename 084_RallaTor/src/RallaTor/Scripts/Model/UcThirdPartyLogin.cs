/*
 * Runs password, visitor and refresh-token logins against LoginModule or VLoginModule, and turns
 * results into a UserInfo carried by OnLoginSuccessEvent or a message carried by
 * OnLoginFailedEvent. An OrganizationConfig's isVOrg flag decides the route. LoginModule calls
 * report back through the onLoginComplete and onLoginFailed events subscribed in the constructor,
 * while VLoginModule calls take per-request callbacks. SetVisitorAccount stores visitor
 * credentials as given, and VisitorLogin decrypts them with the ICoder only when it runs.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Autofac;
using QUADARIO;
using LitJson;
using RallaTor.Scripts.Core.Coder;
using RallaTor.Scripts.Data;
using PriviZo.Network.Login;
using UnityEngine;
using UnityEngine.Events;

namespace RallaTor.Scripts.Model
{
    using PriviZo.Network.Login;

    [Register(Singleton = true)]
    public class UcThirdPartyLogin : ILogin
    {
        public LoginSuccessEvent OnLoginSuccessEvent { get; set; } = new LoginSuccessEvent();
        public LoginFailedEvent OnLoginFailedEvent { get; set; } = new LoginFailedEvent();

        private string _visitorUsername;
        private string _visitorPassword;
        private OrganizationConfig _visitorOrganization;

        public UcThirdPartyLogin()
        {
            // LoginModule is initialised with the device id inside the callback; the event
            // subscriptions below happen once because the class is a singleton.
            DeviceManager.GetDeviceId((deviceId) => { LoginModule.Instance.Init(null, deviceId); });

            LoginModule.Instance.onLoginComplete += LoginSuccess;
            LoginModule.Instance.onLoginFailed += LoginFailed;
        }

        public void Login(string userName, string password, OrganizationConfig org)
        {
            // Routes by organization type; org must not be null, because its isVOrg flag is read
            // before any check.
            if (org.isVOrg)
            {
                VLogin(userName, password, org);
            }
            else
            {
                Login(userName, password, org.org_name);
            }
        }

        private void Login(string userName, string password, string orgname)
        {
            // Both credentials are checked before any network call; an empty value throws rather
            // than raising OnLoginFailedEvent.
            if (string.IsNullOrEmpty(userName))
            {
                throw new ArgumentNullException("userName");
            }
            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentNullException("password");
            }
            LoginModule.Instance.CLogin(userName, password, orgname);
        }

        private void VLogin(string userName, string password, OrganizationConfig org)
        {
            if (string.IsNullOrEmpty(userName))
            {
                throw new ArgumentNullException("userName");
            }
            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentNullException("password");
            }
            if (org == null)
            {
                throw new ArgumentNullException("org");
            }
            // VLogin needs both org_id and org_name; success goes to VLoginSuccess as a
            // non-visitor, and failure goes to the shared LoginFailed.
            VLoginModule.Instance.VLogin(userName, password, org.org_id, org.org_name, (data) =>
            {
                VLoginSuccess(data, false);
            }, LoginFailed);
        }

        public bool IsVisitorLogin
        {
            get { return _isVisitorLogin; }
        }

        public void SetVisitorAccount(string username, string password, OrganizationConfig org)
        {
            // HasVisitorAccount is true only when both credentials are non-empty, but all three
            // values are stored either way, so a later call replaces any earlier account.
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                HasVisitorAccount = false;
            }
            else
            {
                HasVisitorAccount = true;
            }

            _visitorUsername = username;
            _visitorPassword = password;
            _visitorOrganization = org;
        }

        private bool _isVisitorLogin = false;

        internal bool HasVisitorAccount = false;

        public void VisitorLogin()
        {
            // Set before the attempt, so IsVisitorLogin reads true while the request is still
            // pending.
            _isVisitorLogin = true;
            string username = "";
            string password = "";
            var coder = DependencyInjection.Container.Resolve<ICoder>();
            // Decryption uses the injected ICoder; without a coder, or with either stored value
            // empty, both credentials stay empty strings and are sent as such.
            if (coder != null && !string.IsNullOrEmpty(_visitorUsername) && !string.IsNullOrEmpty(_visitorPassword))
            {
                username = coder.DecryptDES(_visitorUsername, "");
                password = coder.DecryptDES(_visitorPassword, "");
            }

            // _visitorOrganization must have been set through SetVisitorAccount with a non-null
            // org, as its isVOrg flag is read here.
            if (_visitorOrganization.isVOrg)
            {
                VLoginModule.Instance.VLogin(username, password, _visitorOrganization.org_id,
                    _visitorOrganization.org_name, (data) =>
                    {
                        VLoginSuccess(data,true);
                    }, LoginFailed);
            }
            else
            {
                LoginModule.Instance.CLogin(username, password, _visitorOrganization.org_name, true);
            }
        }

        public void RefreshLogin(string username, string refreshToken)
        {
            LoginModule.Instance.RefreshTokenLogin(username, refreshToken, 0);
        }

        public void Logout()
        {
            LoginModule.Instance.CLogoff();
        }

        public string ThirdPartyUrl(LoginModule.ThirdPlatformType type)
        {
            return LoginModule.Instance.GetThirdPlatformLoginURL(type);
        }

        /// <summary>
        /// Turns a failed request into a failure message. A missing request is only logged, and a
        /// missing response gives a fixed network message. Otherwise the code field of a JSON body
        /// replaces the response message: a body of {"code":1002} reports "1002".
        /// </summary>
        private void LoginFailed(BestHTTP.HTTPRequest request, params object[] args)
        {
            if (request == null)
            {
                Debug.LogError("request is null");
            }
            else if (request.Response == null)
            {
                Debug.LogError("request.Response is null");
                OnLoginFailedEvent?.Invoke("网络异常");
            }
            else
            {
                string error = request.Response.Message;
                if (!string.IsNullOrEmpty(request.Response.DataAsText))
                {
                    Debug.LogError(request.Response.DataAsText);
                    JsonData errorJsonData = JsonMapper.ToObject(request.Response.DataAsText);
                    if (errorJsonData.Contains("code"))
                    {
                        JsonData dataCode = errorJsonData["code"];
                        if (dataCode != null)
                        {
                            error = dataCode.ToString();
                        }
                    }

                    OnLoginFailedEvent?.Invoke(error);
                }
            }
        }

        private void TPLoginFailed(BestHTTP.HTTPRequest request, params object[] args)
        {
            if (request.Response == null)
            {
                OnLoginFailedEvent?.Invoke("Token内容可能出现了错误，请确认");
            }
            else
            {
                OnLoginFailedEvent?.Invoke(request.Response.Message);
            }
        }

        private void TpLoginSuccess()
        {
            LoginData data = LoginModule.Instance.GetLoginData();
            QUADARIO.UserInfo userInfo = new UserInfo()
            {
                UserName = LoginModule.Instance.GetUserName(),
                LoginData = data,
                IsThridParty = true,
            };
            OnLoginSuccessEvent?.Invoke(userInfo);
        }

        /// <summary>
        /// Reads optional flags from the module's event arguments: args[0] as the visitor flag and
        /// args[1] as the third-party flag, each left false when missing or not a bool. For
        /// example, args {true} yields IsVisitor true and IsThridParty false.
        /// </summary>
        private void LoginSuccess(params object[] args)
        {
            var isVisitor = false;
            var isThridParty = false;
            if (args != null && args.Length != 0)
            {
                if (args[0] is bool)
                {
                    isVisitor = (bool) args[0];
                }
            }

            if (args != null && args.Length > 1)
            {
                if (args[1] is bool)
                {
                    isThridParty = (bool) args[1];
                }
            }

            LoginData data = LoginModule.Instance.GetLoginData();
            UserInfo userInfo = new UserInfo()
            {
                UserName = LoginModule.Instance.GetUserName(),
                LoginData = data,
                IsThridParty = isThridParty,
                IsVisitor = isVisitor
            };
            OnLoginSuccessEvent?.Invoke(userInfo);
        }

        /// <summary>
        /// Fills the user info from LoginModule's user name and login data, marked non-third-party,
        /// with the visitor flag given by the caller.
        /// </summary>
        private void VLoginSuccess(LoginResponseData data, bool isVisitor)
        {
            LoginResponseData vData = VLoginModule.Instance.GetVUserData();
            UserInfo userInfo = new UserInfo()
            {
                UserName = LoginModule.Instance.GetUserName(),
                LoginData = LoginModule.Instance.GetLoginData(),
                IsThridParty = false,
                IsVisitor = isVisitor
            };
            OnLoginSuccessEvent?.Invoke(userInfo);
        }
    }
}
