using BestHTTP;
using PriviZo.Network.Login.Data;
using UnityEngine;

namespace PriviZo.Network.GLSlim
{
    /// <summary>
    /// The base of a UC request made under a session (a session id and DES key asked first): the session
    /// state, and the session and identify-code answers that a flow does not handle itself.
    /// </summary>
    public class RequestWithSession
    {
        protected bool _needSession;
        protected SessionIDData _session;
        protected string _identifyCode;

        public virtual void OnIdentifyCodeTexCallBack(Texture2D tex)
        {
        }

        public virtual void OnIdentifyCodeValidCallBack(bool status)
        {
        }

        public virtual void OnSessionRequestError(HTTPRequest req, params object[] args)
        {
            Debug.LogError("UC session request failed: " + Answer(req));
        }

        public virtual void OnIdentifyCodeRequestError(HTTPRequest req, params object[] args)
        {
            Debug.LogError("UC identify code request failed: " + Answer(req));
        }

        public virtual void OnIdentifyCodeValidRequestError(HTTPRequest req, params object[] args)
        {
            Debug.LogError("UC identify code check failed: " + Answer(req));
        }

        private static string Answer(HTTPRequest req)
        {
            return req == null || req.Response == null ? "no answer" : req.Response.DataAsText;
        }
    }
}
