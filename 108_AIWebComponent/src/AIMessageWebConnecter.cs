/*
 * Sends one text message as a push event. The message is embedded in a fixed JSON template and
 * posted with signed headers to the conference push endpoint, and the raw response text goes to
 * the optional callback.
 */
using System;
using BestHTTP;
using PriviZo.Network;

namespace AIWebComponent
{
    public class AIMessageWebConnecter
    {
        /// <summary>
        /// replace_message is the placeholder that SendMessageToWebServer swaps for the escaped
        /// message.
        /// </summary>
        public static string CONTENT_TEMP = "{\"push_type\":31,\"push_event_id\":1,\"push_event_msg\":\"replace_message\"}";
        static public void SendMessageToWebServer(string message, Action<string> callback = null)
        {
            // Escapes double quotes so the message stays inside the JSON string: say "hi" becomes
            // say \"hi\".
            message = message.Replace("\"", "\\\"");

            var pushContent = CONTENT_TEMP.Replace("replace_message", message);

            var pushHost = AIWebModule.Instance.Param.GetConferenceHost();
            var pushUrl = AIWebModule.Instance.Param.GetPushEventUrl();
            var pushSDPID = AIWebModule.Instance.Param.GetConferenceSDPID();
            var PushRequest = new NetworkRequest(pushHost, pushUrl, (request, objs) =>
                {
                    if (callback != null)
                    {
                        callback(request.Response.DataAsText);
                    }
                },
                HTTPMethods.Post);
            var PushResponse_auth =
                AIWebModule.Instance.Param.GetAuthorization(HTTPMethods.Post, pushUrl, pushHost);
            PushRequest.Headers.Add("Authorization", PushResponse_auth);
            PushRequest.Headers.Add("taldanex-app-id", pushSDPID);
            PushRequest.Headers.Add("Accept", "application/json");
            PushRequest.Headers.Add("Content-Type", "application/json");
            PushRequest.scheme = AIWebModule.Instance.Param.GetConferenceScheme();
            PushRequest.data = pushContent;

            PushRequest.Connect();
        }
    }
}
