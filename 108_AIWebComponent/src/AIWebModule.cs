/*
 * Central entry point for the AI web client. A lazily created singleton holds an AIWebParam, which
 * Initialize must set before any request. If the parameters lack an access token or MAC key,
 * Initialize logs in through AIWebLogin and copies the returned credentials into them. AIWebParam
 * turns its env value into hosts, schemes, paths and app ids, and signs requests with
 * GetAuthorization. AIWebRequest sends one question either to the corpus service (followed by the
 * intent service for NDAI results) or to the chat service, and AIWebUtility parses and rewrites
 * the JSON between steps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using BestHTTP;
using LitJson;
using PriviZo.Network;
using PriviZo.Network.Login;
using UnityEngine;
using UnityEngine.Events;

namespace AIWebComponent
{
    public class AIWebModule
    {
        /// <summary>
        /// Created on first access to Instance and never replaced.
        /// </summary>
        private static AIWebModule _instance;

        public static AIWebModule Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from each constructing
                // one.
                if (_instance == null)
                {
                    lock (locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new AIWebModule();
                        }
                    }
                }

                return _instance;
            }
        }

	    public object DebugLoginModule { get; private set; }

	    /// <summary>
	    /// Requests in flight, keyed by a fresh GUID; each request's completion handler removes its
	    /// own entry.
	    /// </summary>
	    private Dictionary<string, AIWebRequest> _requestList = new Dictionary<string, AIWebRequest>();

        /// <summary>
        /// Private, so the only instance is the one Instance creates.
        /// </summary>
        private AIWebModule() { }

        /// <summary>
        /// Null until Initialize runs; AIWebRequest.Request checks for this and refuses to send.
        /// </summary>
        public AIWebParam Param {  get { return _webParam;  } }

        public void Initialize(AIWebParam param = null,Action<bool> callback = null, Action<AIWebParam> callbackParam = null)
        {
	        // A null argument is replaced by defaults, so Param is never null after Initialize.
	        _webParam = param;

	        if (_webParam == null)
	        {
		        _webParam = new AIWebParam();
	        }

	        // Login is needed whenever either the access token or the MAC key is empty; supplying
	        // both skips the login round trip.
	        if (_webParam.NeedLogin())
	        {
		        AIWebLogin.Login(_webParam.userName, _webParam.password, _webParam.loginEnv, _webParam.organization, (suc) =>
		        {

			        // Credentials are copied even when login reported failure; the callback
			        // receives suc to tell the caller whether they are usable.
			        _webParam.SetLoginData(AIWebLogin.UserID, AIWebLogin.AccessToken, AIWebLogin.MacKey);

			        callback?.Invoke(suc);

			        // callbackParam fires only on this login path, never when login is skipped.
			        callbackParam?.Invoke(_webParam);
		        });
	        }
	        else
	        {
		        // Without a login, the callback reports success at once and callbackParam is not
		        // called.
		        callback?.Invoke(true);
	        }
        }

        public void RequestAIWebServer(string content, Action<string, string> successAction, Action<string> failedAction = null)
        {
            // Null or empty content fails immediately through failedAction, with no network call
            // and no list entry.
            if (string.IsNullOrEmpty(content))
            {
                failedAction?.Invoke("Request content is null!");

                return;
            }

            // A unique key, so concurrent requests with identical content do not collide in the
            // list.
            string id = Guid.NewGuid().ToString();

	        AIWebRequest request = new AIWebRequest()
	        {
		        requestContent = content,
		        requestSuccessAction = successAction,
		        requestFailedAction = failedAction,
		        onRequestComplete = () =>
                {
                    if (_requestList.ContainsKey(id))
                    {
                        _requestList.Remove(id);
                    }
                }
            };

	        // Sending starts before the entry is added; the completion handler later removes it by
	        // id.
	        request.Request();

	        if (!_requestList.ContainsKey(id))
	        {
		        _requestList.Add(id, request);
	        }
        }

        public void OpenAIBackendInExplorer(string skillId)
        {
	        string backendURL = GetAIBackEndUrl(skillId);
	        // Hands the built URL to Process.Start, so the operating system opens it with whatever
	        // handler it associates.
	        Process.Start(backendURL);

        }
        
        public string GetAIBackEndUrl(string skillId)
        {
	        // The placeholders are scheme, skill host, app id and a fixed path segment; the query
	        // string is appended afterwards.
	        string frameURL = "{0}{1}#/ai/my-skill/{2}/{3}/event_template?";
	        string backendURL = string.Format(frameURL, Param.GetCommonScheme(), Param.GetSkillHost(), Param.appid, 4154);
	        backendURL = string.Format("{0}access_token={1}&mac_key={2}&refresh_token={3}&user_id={4}", backendURL, Param.accessToken, Param.macKey, "refreshToken", Param.userId);
	        return backendURL;
        }

        /// <summary>
        /// The listener is attached before Start; the returned poller keeps running until the
        /// caller disposes it.
        /// </summary>
        public AIConferencePolling StartAIConferencePolling(Action<string> onEventListener)
        {
            var polling = new AIConferencePolling();
            polling.RegisterEventListener(onEventListener);
            polling.Start();

            return polling;
        }

        public void CreateFeedback(string intent, string answer, string items, Action<bool> callback)
        {
            // Creates a new AIFeedback per call, so each call has its own timeout and finished
            // flag.
            var feedback = new AIFeedback();
            feedback.CreateFeedback(intent, answer, items, callback);
        }

        /// <summary>
        /// Static fields are initialised before Instance's getter first runs, so locker is ready
        /// even though it is declared below.
        /// </summary>
        private static object locker = new object();
        private AIWebParam _webParam;
    }


	/// <summary>
	/// Thin wrapper over LoginModule. It sets the host, installs completion and failure handlers
	/// that report true or false, and starts a login; the credential properties read whatever
	/// LoginModule currently holds.
	/// </summary>
	internal static class AIWebLogin
	{
		public static string MacKey { get { return LoginModule.Instance.GetMackey(); } }
		public static string AccessToken { get { return LoginModule.Instance.GetAccessToken(); } }
		public static string UserID { get { return LoginModule.Instance.GetUserId(); } }

		public static void Login(string userName, string password,LoginModule.UCHostEnvironment env, string org, Action<bool> callback)
		{
			// log in, will call the callback after login
			LoginModule.Instance.SetUCHost(LoginModule.UCHostVersion.v1_0, env);

			// The handlers are assigned, not added, so a later Login replaces the callback of an
			// earlier one that is still waiting.
			LoginModule.Instance.onLoginComplete = (object[] arg) =>
			{
				callback?.Invoke(true);
			};
			LoginModule.Instance.onLoginFailed = (HTTPRequest request, object[] error) =>
			{
				callback?.Invoke(false);
			};

			if (string.IsNullOrEmpty(org))
			{
				// An empty organisation is filled in from the environment: PREPROD gets its own
				// value and every other environment gets the production one.
				org = env == LoginModule.UCHostEnvironment.PREPROD ? "ORG_ESP_APP_PREPROD" : "ORG_ESP_APP_PROD" ;
			}

			LoginModule.Instance.CLogin(userName, password, org);
		}

		public static bool HASHLOGIN = false;
	}

    /// <summary>
    /// Connection settings and credentials, plus the routing that maps env to hosts, schemes, URL
    /// paths and app ids for each backend. Fields are public and are read each time a request is
    /// built, so changing env or credentials only affects later requests.
    /// </summary>
    public class AIWebParam
    {
        public string userName = "demo.user@example.com";
        public string password = "YOUR_PASSWORD";
        public string organization;
        public string appid = "";
        public Env env = Env.prod;
        public LoginModule.UCHostEnvironment loginEnv = LoginModule.UCHostEnvironment.PROD;

        public string app_pushtype = "1";

        /// <summary>
        /// Replaced by SetLoginData after a login; also used in the corpus, chat and backend URLs.
        /// </summary>
        public string userId = "212014";
        /// <summary>
        /// These two fields decide NeedLogin and feed GetAuthorization.
        /// </summary>
        public string accessToken = string.Empty;
        public string macKey = string.Empty;

        /// <summary>
        /// Initialize calls this with LoginModule's values after a login attempt.
        /// </summary>
        public void SetLoginData(string userid, string acc, string mack)
        {
	        userId = userid;
	        accessToken = acc;
	        macKey = mack;
        }


        public bool NeedLogin()
        {
	        bool need = false;
	        if (string.IsNullOrEmpty(accessToken) || string.IsNullOrEmpty(macKey))
	        {
		        need = true;
	        }

	        return need;
        }

        #region Router

        public string GetCorpusHost()
        {
            string host = "";
            // Each host getter returns an empty string for an Env value it does not list.
            switch (env)
            {
                case Env.dev:
                    host = "control.dev.example";
                    break;
                case Env.debug:
                    host = "control.debug.example";
                    break;
                case Env.preProd:
                    host = "control.beta.example";
                    break;
                case Env.prod:
                    host = "control.prod.example";
                    break;
            }

            return host;
        }

        public string GetCorpusUrl()
        {
            // Example: appid a and userId u give /v0.2.1/app/a/user/u/chat.
            var url = string.Format("/v0.2.1/app/{0}/user/{1}/chat", appid, userId);
            return url;
        }

        public string GetIntentHost()
        {
            string host = "";
            switch (env)
            {
                case Env.dev:
                    host = "cmd.dev.example";
                    break;
                case Env.debug:
                    host = "cmd.debug.example";
                    break;
                case Env.preProd:
                    host = "cmd.beta.example";
                    break;
                case Env.prod:
                    host = "cmd.prod.example"; 
                    break;
            }

            return host;
        }

        public string GetIntentUrl()
        {
            return "/v0.2/c/products/skills/events/actions";
        }

        public string GetChatHost()
        {
            string host = "";
            switch (env)
            {
                // dev, debug and preProd all share the beta chat host; only prod differs.
                case Env.dev:
	            case Env.debug:
	            case Env.preProd:
                    host = "control.beta.example";
                    break;
                case Env.prod:
                    host = "control.prod.example";
                    break;
            }

            return host;
        }

	    public string GetSkillHost()
	    {
		    string host = "";
		    switch (env)
		    {
				case Env.dev:
		            host = "skill-admin.dev.example";
		            break;
			    case Env.debug:
				    host = "skill-admin.debug.example";
				    break;
			    // preProd uses the prod skill-admin host.
			    case Env.preProd:
				    host = "skill-admin.prod.example";
				    break;
			    case Env.prod:
                    host = "skill-admin.prod.example";
                    break;
		    }

		    return host;
	    }

        public string GetChatUrl(string question)
        {
            // question and userId go into the query as given, without URL encoding.
            return string.Format("/newchat?question={0}&customerId={1}", question, userId);
        }

        #endregion

        #region Authorization

        public string GetAuthorization(HTTPMethods method, string url, string host)
        {
            // A fresh nonce per call means each request needs its own header. The url and host
            // passed in feed the HMAC, so they must match the request that carries the header.
            var nonce = MathMethods.GetNonce();
            // For example, HTTPMethods.Post becomes "POST".
            var httpMethod = method.ToString().ToUpper();
            var hmac = MathMethods.Hmac(macKey, nonce, httpMethod, url, host);
            var authorization = MathMethods.Authorization(accessToken, nonce, hmac);

            return authorization;
        }

        #endregion

        #region AIConference
        public string GetConferenceHost()
        {
            string host = "";
            switch (env)
            {
                case Env.dev:
                    host = "conference.dev.example";
                    break;
                case Env.debug:
                    host = "conference.debug.example";
                    break;
                case Env.preProd:
                    host = "conference.beta.example";
                    break;
                case Env.prod:
                    host = "conference.prod.example";
                    break;
            }

            return host;
        }

        public string GetConferenceRegisterIDUrl()
        {
            return "/v0.1/c/push_events/register_id/1/create";
        }

        public string GetPollingEventUrl(string registerID)
        {
            // The register id from AIConferencePolling is inserted into the path as given.
            return string.Format("/v0.1/visitor/push_events/{0}", registerID);
        }

        public string GetConferenceScheme()
        {
            string scheme = "";
            switch (env)
            {
                case Env.dev:
                case Env.debug:
                    scheme = "http://";
                    break;

                case Env.preProd:
                case Env.prod:
                    scheme = "https://";
                    break;
            }

            return scheme;
        }

        public string GetConferenceSDPID()
        {
            // dev, debug and preProd keep this default; only prod switches to its own id.
            string taldanexID = "YOUR_CONFERENCE_TALDANEX_APP_ID";
            switch (env)
            {
                case Env.dev:
                case Env.debug:
                case Env.preProd:
                    break;
                case Env.prod:
                    taldanexID = "YOUR_PROD_TALDANEX_APP_ID";
                    break;
            }

            return taldanexID;
        }

        #endregion

        #region Feedback

        public string GetFeedbackHost()
	    {
		    string host = "";
		    switch (env)
		    {
			    case Env.dev:
				    host = "feedback-qa.dev.example";
				    break;
			    case Env.debug:
				    host = "feedback.debug.example";
				    break;
			    case Env.preProd:
				    host = "feedback.beta.example";
				    break;
			    case Env.prod:
				    host = "feedback.prod.example";
				    break;
		    }

		    return host;
	    }

	    public string GetFeedbackScheme()
	    {
		    string scheme = "";
		    switch (env)
		    {
				// dev http,
			    case Env.dev:
				// debug http,
			    case Env.debug:
				    scheme = "http://";
				    break;
				// preprod https,
			    case Env.preProd:
				//prod https,
			    case Env.prod:
				    scheme = "https://";
				    break;
		    }

		    return scheme;
		    
	    }

	    public string GetFeedbackUrl()
	    {
		    return "/v0.1/c/assistants/labels/feedbacks";
	    }

	    public string BuildFeedbackMessage(string intent, string answer, string items)
	    {
            // intent and answer are placed inside quotes without escaping, while items is inserted
            // raw and must already be valid JSON. Example: greet, hi and [1] give {"intent":
            // "greet","answer": "hi","items":[1]}.
            StringBuilder requestJson = new StringBuilder("{\"intent\": \"");
            requestJson.Append(intent);
            requestJson.Append("\",\"answer\": \"");
            requestJson.Append(answer);
            requestJson.Append("\",\"items\":");
            requestJson.Append(items);
            requestJson.Append("}");

            return requestJson.ToString();
        }
        #endregion

	    public string GetPushEventUrl()
	    {
            return "/v0.1/c/push_events";
	    }
        #region ObjectStore

        public string GetObjectStoreHost()
	    {
		    string host = "";
		    switch (env)
		    {
			    case Env.dev:
				    host = "object-store.dev.example";
				    break;
			    case Env.debug:
				    host = "object-store.debug.example";
				    break;
			    case Env.preProd:
				    host = "object-store.beta.example";
				    break;
			    case Env.prod:
				    host = "object-store.prod.example";
				    break;
		    }

		    return host;
	    }

	    public string GetObjectStoreUrl(string strComponentId, string strObjectId, string strOffset, string strLimit, string strVersion = "")
	    {
            // An empty strVersion falls back to v0.1. Example: component c, object o, offset 0 and
            // limit 999 give
            // /v0.1/c/components/c/objects/o/datas/keys?$offset=0&$limit=999&$count=true.
            var url = string.Format("/{0}/c/components/{1}/objects/{2}/datas/keys?$offset={3}&$limit={4}&$count=true", string.IsNullOrEmpty(strVersion) ? "v0.1": strVersion, strComponentId, strObjectId, strOffset, strLimit);
            return url;
	    }

	    public string GetObjectStoreSDPID()
	    {
		    // Every env returns this same value.
		    string taldanexID = "YOUR_PROD_TALDANEX_APP_ID";
		    switch (env)
		    {
			case Env.dev:
			case Env.debug:
			case Env.preProd:
				break;
			case Env.prod:
			    break;
		    }

		    return taldanexID;
	    }
        #endregion

        #region Common

        public string GetCommonScheme()
	    {
		    string scheme = "";
		    switch (env)
		    {
				// dev http,
			    case Env.dev:
				// debug http,
			    case Env.debug:
				    scheme = "http://";
				    break;
				// preprod https,
			    case Env.preProd:
				//prod https,
			    case Env.prod:
				    scheme = "https://";
				    break;
		    }

		    return scheme;
		    
	    }

        #endregion
    }

    /// <summary>
    /// Carries one question through the AI services. AIWebModule.RequestAIWebServer fills the
    /// public fields, and Request chooses the route from Param.appid. The step that finishes last
    /// calls requestSuccessAction with the original content and the answer, then calls
    /// onRequestComplete.
    /// </summary>
    public class AIWebRequest
    {
        public string requestContent;

        public Action<string, string> requestSuccessAction;

        public Action<string> requestFailedAction;

        public Action onRequestComplete;

        public void Request()
        {
            // Param is null only before Initialize has run.
            if (AIWebModule.Instance.Param == null)
            {
                UnityEngine.Debug.LogError("Please Do AIWebModule.Initialize() before others!");
                return;
            }

            // A configured appid routes the question through the corpus service; without one it
            // goes to the chat service.
            if (!string.IsNullOrEmpty(AIWebModule.Instance.Param.appid))
            {
                //request data
                RequestOnce();
            }
            else
            {
                RequestChatServer();
            }
        }

        void RequestOnce()
        {
            var url = AIWebModule.Instance.Param.GetCorpusUrl();
            var host = AIWebModule.Instance.Param.GetCorpusHost();
            var once_rq = new NetworkRequest(host, url, (resquest, objs) =>
            {
                var resp = resquest.Response.DataAsText;
                var respType = AIWebUtility.GetResponseType(resp);
                // Only an NDAI service result, which GetResponseType maps to DNAI, triggers the
                // second call; completion is then left to RequestIntentServer.
                if (respType == ServiceType.DNAI)
                {
                    RequestIntentServer(resp);
                }
                else
                {
                    // Any other service type ends the request here, and the corpus reply is passed
                    // on unchanged.
                    if (requestSuccessAction != null) requestSuccessAction(requestContent, resquest.Response.DataAsText);
                    if (onRequestComplete != null) onRequestComplete();
                }
            }, HTTPMethods.Post);
            once_rq.scheme = AIWebModule.Instance.Param.GetCommonScheme();
            var once_auth = AIWebModule.Instance.Param.GetAuthorization(HTTPMethods.Post, url, host);
            once_rq.Headers.Add("Authorization", once_auth);
            once_rq.Headers.Add("taldanex-app-id", "YOUR_TALDANEX_APP_ID");
            once_rq.Headers.Add("Accept", "application/json");
            once_rq.Headers.Add("Content-Type", "application/json");
            // requestContent is placed inside the JSON string without escaping.
            var once_data = "{\"question\":\"" + requestContent + "\"}";
            once_rq.data = once_data;
            once_rq.Connect();
        }

        void RequestIntentServer(string data)
        {
            var intentHost = AIWebModule.Instance.Param.GetIntentHost();
            var intentUrl = AIWebModule.Instance.Param.GetIntentUrl();
            var intent_request = new NetworkRequest(intentHost, intentUrl, (request, obj) =>
            {
	            if (requestSuccessAction != null) requestSuccessAction(requestContent, request.Response.DataAsText);
	            if (onRequestComplete != null) onRequestComplete();
            }, HTTPMethods.Post);
            var intent_auth = AIWebModule.Instance.Param.GetAuthorization(HTTPMethods.Post, intentUrl, intentHost);
            intent_request.Headers.Add("Authorization", intent_auth);
            intent_request.Headers.Add("taldanex-app-id", "YOUR_TALDANEX_APP_ID");
            intent_request.Headers.Add("Accept", "application/json");
            intent_request.Headers.Add("Content-Type", "application/json");
            intent_request.scheme = AIWebModule.Instance.Param.GetCommonScheme();
            // The corpus reply becomes the intent request body after app id, platform and event
            // fields are added to its param object.
            var intent_data = AIWebUtility.GetFormatedRequest(data, AIWebModule.Instance.Param.appid);
            intent_request.data = intent_data;
            intent_request.Connect();
        }

        void RequestChatServer()
        {
            // A GET with no authorization headers; the question travels in the query string.
            var rq = new NetworkRequest(AIWebModule.Instance.Param.GetChatHost(), AIWebModule.Instance.Param.GetChatUrl(requestContent), (request, objs) =>
            {
                if (requestSuccessAction != null)
                {
                    // The reply is converted only when a success action exists to receive it.
                    var response = AIWebUtility.GetMessage(request.Response.DataAsText);
                    requestSuccessAction(requestContent, response);
                }

                if (onRequestComplete != null) onRequestComplete();
            }, HTTPMethods.Get);
            // Always https here, unlike the env-dependent schemes elsewhere.
            rq.scheme = "https://";

            rq.Connect();
        }
    }

    /// <summary>
    /// Static LitJson helpers that read and rewrite service replies for AIWebRequest and
    /// AIConferencePolling.
    /// </summary>
    public class AIWebUtility
    {
        /// <summary>
        /// Reads "service": NDAI maps to DNAI, and Chat, KP and CustomizeQA map to their like-named
        /// values; a missing key or any other value gives None. Parsing is not wrapped in
        /// try/catch, so invalid JSON throws to the caller.
        /// </summary>
        public static ServiceType GetResponseType(string response)
        {
            ServiceType type = ServiceType.None;
            var serKey = "service";
            JsonData resData = JsonMapper.ToObject(response);
            if (resData.ContainsKey(serKey))
            {
                var service = resData[serKey].ToString();
                if (service == "NDAI")
                {
                    type = ServiceType.DNAI;
                }
                else if (service == "Chat")
                {
                    type = ServiceType.Chat;
                }
                else if (service == "KP")
                {
                    type = ServiceType.KP;
                }
                else if (service == "CustomizeQA")
                {
                    type = ServiceType.CustomizeQA;
                }
            }
            return type;
        }

        /// <summary>
        /// When an "answer" key exists, the reply is wrapped in a fixed NDAI-style template with
        /// the answer as speechText, so the chat route yields the same shape as the intent route.
        /// Without that key, the input comes back unchanged.
        /// </summary>
        public static string GetMessage(string data)
        {
            string v1format = data;
            JsonData jdata = JsonMapper.ToObject(data);
            if (jdata.ContainsKey("answer"))
            {
                string answer = jdata["answer"].ToString();
                v1format = "{\"rc\":0,\"text\":\"\",\"service\":\"NDAI\",\"template\":\"\",\"param\":{\"intent\":\"answer\",\"slots\":[]},\"semantic\":[{\"intent\":\"3D_Character_Speech\",\"slots\":[{\"key\":\"speechText\",\"normValue\":\"" + answer + "\"}]}],\"data\":[],\"answer\":{\"text\":\"\"}}";
            }
            return v1format;
        }

        public static string GetFormatedRequest(string resource, string appid)
        {
            // With no "param" key, the input is still re-serialised and returned.
            string formatResource = resource;
            JsonData rq = JsonMapper.ToObject(resource);
            string paramKey = "param";
            if (rq.ContainsKey(paramKey))
            {
                // Example: {"param":{"intent":"x"}} with appid a becomes a param object holding
                // intent x, app_id a, platform Windows, event_type 1 and event_identity x.
                rq[paramKey].Add("app_id", appid);
                rq[paramKey].Add("platform", "Windows");
                rq[paramKey].Add("event_type", 1);
                string intentKey = "intent";
                if (rq[paramKey].ContainsKey(intentKey))
                {
                    rq[paramKey].Add("event_identity", rq[paramKey][intentKey].ToString());
                }
            }
            formatResource = rq.ToJson();
            return formatResource;
        }

        public static string GetRegisterIDFromData(string data)
        {
            // Without a "register_id" key, the whole input is returned as the id.
            string regID = data;
            JsonData rq = JsonMapper.ToObject(data);
            if (rq.ContainsKey("register_id"))
            {
                regID = rq["register_id"].ToString();
            }

            return regID;
        }

        /// <summary>
        /// Returns false only when "res" is true and "msg" equals ERR_NOTFOUND, which makes the
        /// poller re-register. Every other case returns true, with msg left empty unless msg holds
        /// push_event_msg; {"res":true,"msg":{"push_event_msg":"hi"}} sets msg to hi.
        /// </summary>
        public static bool GetMessageFromEventData(string data, out string msg)
        {
            bool getMsg = true;
            msg = "";
            JsonData rq = JsonMapper.ToObject(data);
            if (rq.ContainsKey("res"))
            {
                bool res = true;
                // A "res" value that does not parse as a boolean leaves res false, so such a reply
                // returns true with an empty msg.
                bool.TryParse(rq["res"].ToString(), out res);
                if (res && rq.ContainsKey("msg"))
                {
                    var resMsg = rq["msg"];
                    if (resMsg.ToString() == AIConferencePolling.ERR_NOTFOUND)
                    {
                        getMsg = false;
                    }
                    else
                    {
                        if (resMsg != null && resMsg.ContainsKey("push_event_msg"))
                        {
                            msg = resMsg["push_event_msg"].ToString();
                        }
                    }
                }
            }
            return getMsg;
        }

    }
}
