/*
 * Logs in against the V user center. The VLogin overloads wrap VLoginS, which posts a
 * LoginRequestData to the org's token endpoint on the host for the current VUCEnvironment.
 * OnVLogin parses the reply and calls the callback carried with the request. The VLogin callbacks
 * then copy the result into LoginModule.Instance.Login and cache it for GetVUserData.
 * VUCEnvironment has to be set before logging in, because each request reads it to choose the
 * host.
 */
using BestHTTP;
using PriviZo.Network;
using PriviZo.Network.Json;
using UnityEngine.Events;

namespace PriviZo.Network.Login
{

    public class VLoginModule
    {
        private static VLoginModule _instance;
        private string _version = "/v0.1";

        private LoginResponseData _vUserData;
        private UrlManager.VUCHostType _vUCEnvironment;

        /// <summary>
        /// Created on first access; the lock is taken only while constructing.
        /// </summary>
        public static VLoginModule Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (locker)
                    {
                        _instance = new VLoginModule();
                    }
                }
                return _instance;
            }
        }
        public UrlManager.VUCHostType VUCEnvironment
        {
            get
            {
                return _vUCEnvironment;
            }
            set
            {
                _vUCEnvironment = value;
            }
        }


        private static object locker = new object();

        public LoginResponseData GetVUserData()
        {
            return _vUserData;
        }

        public VLoginModule()
        {

        }

        /// <summary>
        /// Takes a plain password. LoginModule's Login record gets the plain username and password
        /// only on success, but its loginRequestData, which holds the encrypted password, is set as
        /// soon as the request is sent.
        /// </summary>
        public void VLogin(string login_name, string password, string v_org_id, string org_name = "", UnityAction<LoginResponseData> callback = null, UnityAction<HTTPRequest, object[]> error = null)
        {
            LoginRequestData requestData = VLoginS(login_name, password, v_org_id, org_name, data =>
             {
                 LoginModule.Instance.Login.username = login_name;
                 LoginModule.Instance.Login.password = password;
                 LoginTool.ParseLoginInfo(data, LoginModule.Instance.Login);
                 LoginModule.Instance.Login.loginResponseData = data;

                 _vUserData = data;

                 if (callback != null) callback(data);
             }, error);
            LoginModule.Instance.Login.loginRequestData = requestData;
        }

        /// <summary>
        /// Takes an already built request, whose password is sent exactly as given, and stores it
        /// in loginRequestData only after a successful reply.
        /// </summary>
        public void VLogin(LoginRequestData vLoginData, string v_org_id, UnityAction<LoginResponseData> callback = null, UnityAction<HTTPRequest, object[]> error = null)
        {
            VLoginS(vLoginData, v_org_id, data =>
            {
                LoginTool.ParseLoginInfo(data, LoginModule.Instance.Login);
                LoginModule.Instance.Login.loginRequestData = vLoginData;
                LoginModule.Instance.Login.loginResponseData = data;

                _vUserData = data;

                if (callback != null) callback(data);
            }, error);
        }

        public LoginRequestData VLoginS(string login_name, string password, string v_org_id, string org_name = "", UnityAction<LoginResponseData> callback = null, UnityAction<HTTPRequest, object[]> error = null)
        {
            LoginRequestData vLoginData = new LoginRequestData();
            vLoginData.login_name = login_name;
            vLoginData.password = LoginTool.EncryptPassword(password);
            // An empty org_name leaves the field unset on the request instead of assigning an
            // empty value.
            if (!string.IsNullOrEmpty(org_name))
            {
                vLoginData.org_name = org_name;
            }

            VLoginS(vLoginData, v_org_id, callback, error);
            return vLoginData;
        }

        public void VLoginS(LoginRequestData vLoginData, string v_org_id, UnityAction<LoginResponseData> callback = null, UnityAction<HTTPRequest, object[]> error = null)
        {
            string vUCHost = UrlManager.GetVHost(_vUCEnvironment);
            string host = vUCHost.Remove(0, vUCHost.IndexOf("//") + 2);
            string scheme = vUCHost.Remove(vUCHost.IndexOf("//") + 2);

            string path = _version + string.Format(UrlManager.GetUrl(UrlManager.UriType.VToken), v_org_id);
            string vLoginJson = JsonConvert.ToJson(vLoginData);

            NetworkRequest networkRequest = new NetworkRequest(host, path, OnVLogin, HTTPMethods.Post);
            // The error action is handed straight to the request and never passes through this
            // class.
            networkRequest.onRequestFinishedError = error;
            networkRequest.scheme = scheme;
            networkRequest.data = vLoginJson;

            // The success callback is passed to Connect so that OnVLogin can retrieve it from args
            // with LoginTool.GetArg.
            networkRequest.Connect(callback);
        }

        public void OnVLogin(HTTPRequest request, params object[] args)
        {
            // Returns silently when there is no request or response, and discards the parsed data
            // when no callback was supplied, so _vUserData is only updated through the VLogin
            // wrappers.
            if (request != null && request.Response != null)
            {
                string responseData = request.Response.DataAsText;

                LoginResponseData loginResponseData = JsonConvert.ToObject<LoginResponseData>(responseData);

                var callback = LoginTool.GetArg<UnityAction<LoginResponseData>>(args);
                if (callback == null) return;
                callback(loginResponseData);
            }
        }
    }
}
