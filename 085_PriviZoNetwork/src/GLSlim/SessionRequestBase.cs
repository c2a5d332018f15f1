/*
 * Posts the session type and device id as JSON over HTTPS to the UC host. The parsed SessionIDData
 * goes to requester.OnSessionCallBack, and a failure goes to OnSessionRequestError.
 */
using BestHTTP;
using PriviZo.Network.Json;
using PriviZo.Network.Login;
using PriviZo.Network.Login.Data;

namespace PriviZo.Network.GLSlim
{
    /// <summary>
    /// Asks the UC for a session (POST {version}/session) and hands the answer to the requester.
    /// </summary>
    public class SessionRequestBase
    {
        public void GetSession(SessionType sessionType, string deviceId, ISessionRequest requester)
        {
            SessionRequestData data = new SessionRequestData
            {
                session_type = (int)sessionType,
                device_id = deviceId
            };
            // The UC version prefix is joined directly to the session route, with no separator
            // added here.
            string url = LoginModule.Instance.GetUCVersion() + UrlManager.GetUrl(UrlManager.UriType.Session);
            NetworkRequest request = new NetworkRequest(LoginModule.Instance.GetUCHost(), url, (req, args) =>
            {
                requester.OnSessionCallBack(JsonConvert.ToObject<SessionIDData>(req.Response.DataAsText));
            }, HTTPMethods.Post);
            request.data = JsonConvert.ToJson(data);
            request.scheme = "https://";
            request.onRequestFinishedError += requester.OnSessionRequestError;
            // Headers are added last, after data and scheme are set, just before Connect sends the
            // request.
            LoginTool.AddHeaders(request);
            request.Connect();
        }
    }
}
