/*
 * Logs into the UC service with a WeChat authorization code in two steps. UCWeChatLogin keeps the
 * LoginData and callbacks in fields and trades the code, app id and secret for a WeChat access
 * token. OnUCWeChatLogin then copies the openid and access token into the third-party request,
 * marks the platform, and sends the UC token exchange with the stored callbacks.
 */
using System;
using PriviZo.Network.UC;
using BestHTTP;
using UnityEngine;
using UnityEngine.Events;

namespace PriviZo.Network.Login
{

    public class WeChatLogin
    {
        LoginData _logindata;
        UnityAction<LoginData> _callback;
        UnityAction<HTTPRequest, object[]> _error;

        public void UCWeChatLogin(string code, string appSecret, ThirdTokenRequestData requestData, LoginData logindata = null, UnityAction<LoginData> callback = null, UnityAction<HTTPRequest, object[]> error = null)
        {
            _logindata = logindata ?? new LoginData("", "");
            _callback = callback;
            _error = error;

            WeChatCodeRequest wechatLogin = new WeChatCodeRequest();
            // The app id comes from requestData, the same object later sent to the UC host.
            wechatLogin.GetAccessToken(requestData.app_id, appSecret, code, (UnityAction<WeChatTokenResponseData>)((WeChatTokenResponseData data) => { OnUCWeChatLogin(data, requestData); }), error);
        }

        void OnUCWeChatLogin(WeChatTokenResponseData data, ThirdTokenRequestData requestData)
        {
            ThirdTokenRequest tokenRequest = new ThirdTokenRequest();
            requestData.open_id = data.openid;
            requestData.third_access_token = data.access_token;
            requestData.source_plat = "weixin";

            NetworkRequest request= tokenRequest.ThirdToken(requestData, _logindata, _callback, _error);
            request.Connect();
        }
    }

    /// <summary>
    /// Reply of the code-for-token call; only openid and access_token are read here.
    /// </summary>
    [Serializable]
    public class WeChatTokenResponseData
    {
        public string access_token;
        public string expires_in;
        public string refresh_token;
        public string openid;
        public string scope;
        public string unionid;
    }
}
