/*
 * Logs into the UC service with a Facebook access token in two steps. UCFacebookLogin stores the
 * LoginData and both callbacks in fields, then asks FacebookUserIDRequest for the user's id. When
 * that returns, OnUCFacebookLogin fills the third-party token request with the id and platform
 * name, records the display name and picture URL in the LoginData, and sends the token exchange
 * with the stored callbacks. Because state lives in fields, an instance serves one login at a
 * time.
 */
using BestHTTP;
using PriviZo.Network.UC;
using System;
using UnityEngine;
using UnityEngine.Events;

namespace PriviZo.Network.Login
{
    public class FacebookLogin
    {
        LoginData _logindata;
        UnityAction<LoginData> _callback;
        UnityAction<HTTPRequest, object[]> _error;

        public void UCFacebookLogin(string access_token,ThirdTokenRequestData requestData, LoginData logindata = null, UnityAction<LoginData> callback = null, UnityAction<HTTPRequest, object[]> error = null)
        {
            _logindata = logindata ?? new LoginData("", "");
            _callback = callback;
            _error = error;

            FacebookUserIDRequest facebookLogin = new FacebookUserIDRequest();

            // The same error callback goes to both the id lookup and the later token exchange, so
            // it can be called for either step.
            facebookLogin.GetUserID(access_token, (UnityAction<FacebookUserResponseData>)((FacebookUserResponseData a) => { OnUCFacebookLogin(a, requestData); }), error);
        }

        void OnUCFacebookLogin(FacebookUserResponseData data, ThirdTokenRequestData requestData)
        {
            ThirdTokenRequest tokenRequest = new ThirdTokenRequest();
            requestData.open_id = data.id;
            requestData.source_plat = "facebook";

            _logindata.nickName = data.name;
            // An existing user_picture entry is overwritten, so a reused LoginData gets this
            // user's picture URL.
            if (_logindata.args.ContainsKey("user_picture"))
            {
                _logindata.args["user_picture"] = string.Format(UrlManager.GetThirdPlat(UrlManager.ThirdPlatUrl.FacebookUserPicture), data.id);
            }
            else
            {
                _logindata.args.Add("user_picture", string.Format(UrlManager.GetThirdPlat (UrlManager.ThirdPlatUrl.FacebookUserPicture), data.id));
            }

            NetworkRequest request = tokenRequest.ThirdToken(requestData, _logindata, _callback, _error);
            request.Connect();
        }
    }

    [Serializable]
    public class FacebookUserResponseData
    {
        public string name;
        public string id;
    }
}
