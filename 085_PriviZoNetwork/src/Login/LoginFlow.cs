/*
 * Logs in with a LoginData either directly or through a session handshake. A session is used when
 * the caller asks for one or when LoginModule's host version type is 1. In that case
 * SessionRequestBase is given this object and calls OnSessionCallBack with a session id. That
 * method encrypts the password with the id and sends the login, and OnLoginSession decrypts the
 * returned fields with the same id. Both routes report through the callback with code 1.
 */
using PriviZo.Network.Login.Data;
using BestHTTP;
using PriviZo.Network.GLSlim;
using UnityEngine;
using UnityEngine.Events;

namespace PriviZo.Network.Login
{
    public class LoginFlow : RequestWithSession, ISessionRequest
    {
        private LoginData _loginData;
        private UnityAction<int, LoginData> _callback;
        public LoginFlow(LoginData loginInfo, UnityAction<int, LoginData> callback = null, bool needSession = false)
        {
            _loginData = loginInfo;
            _callback = callback;
            _needSession = needSession;
        }
        public void Logins()
        {
            // Version type 1 is UCHostVersion.v1_0, which forces the session route even when the
            // constructor was given needSession false.
            if (LoginModule.Instance.GetUCHostVersionType() == 1)
            {
                _needSession = true;
            }
            if (_needSession == true)
            {
                SessionRequestBase sessionrequest = new SessionRequestBase();
                // Passes this object as the ISessionRequest, so the session result comes back
                // through OnSessionCallBack.
                sessionrequest.GetSession(SessionType.Login, LoginModule.Device_id, this);
            }
            else
            {
                NetworkRequest request = LoginRequest.CLoginS(_loginData, delegate (LoginData data)
                {
                    if (_callback != null) _callback(1, data);  //1 login
                }, null);
                request.Connect();
            }
        }
        private void OnLoginSession(LoginData loginData)
        {
            // Decrypts with the session id stored in OnSessionCallBack, so _session must be set
            // before this response arrives.
            _loginData.user_id = MathMethods.DecryptDES(loginData.user_id, _session.session_id);
            _loginData.mac_key = MathMethods.DecryptDES(loginData.mac_key, _session.session_id);
            _loginData.auth_id = MathMethods.DecryptDES(loginData.auth_id, _session.session_id);
            _loginData.auth_items = MathMethods.DecryptDES(loginData.auth_items, _session.session_id);
            if (_callback != null) _callback(1, _loginData);
        }

        //! 实现ISessionRequest的方法
        public void OnSessionCallBack(SessionIDData data)
        {
            // The password is encrypted by LoginTool, then DES-encrypted with the session id. If
            // the session is not normal, no login is sent and the callback never fires.
            string pw = LoginTool.EncryptPassword(_loginData.password);
            _loginData.loginRequestData.password = MathMethods.EncryptDES(pw, data.session_id);
            _loginData.loginRequestData.session_id = data.session_id;
            _session = data;
            if (data.is_normal)
            {
                NetworkRequest request = LoginRequest.CLoginS(_loginData, OnLoginSession, null);
                request.Connect();
            }
        }
        public virtual void IdentifyCodeValid(string identifyCode)
        {
            _identifyCode = identifyCode;
        }

    }
}
