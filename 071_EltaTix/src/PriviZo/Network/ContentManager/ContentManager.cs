/*
 * Builds request URLs for a content service, sends them through NetworkRequest, and hands the
 * decoded response text back to caller-supplied callbacks. A single shared instance holds the
 * current chapter, the login used to sign some requests, and a cache of 3D and VL resource lists
 * keyed by URL. Each request passes its callbacks and any tag values to Connect. The matching
 * response handler reads them back by position through GetArg. Ebook loading is a chain: the first
 * XML response starts one request per page, and each page result is delivered through an event
 * rather than a callback. StopNetworkRequest cancels only the requests recorded by AddTask.
 */
using BestHTTP;
using LitJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PriviZo.ChapterSelection;
using PriviZo.Network.Login;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace PriviZo.Network.ContentManager
{
    /// <summary>
    /// 内容管理类
    /// </summary>
    public class ContentManager
    {
        /// <summary>
        /// Created on first access to Instance and kept for the life of the process, so the
        /// chapter, login and caches below are shared by every caller.
        /// </summary>
        private static ContentManager _instance;
        /// <summary>
        /// 单例
        /// </summary>
        public static ContentManager Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists. The inner check under
                // the lock stops two threads that both saw null from each constructing an
                // instance.
                if (_instance == null)
                {
                    lock (locker)
                    {
                        if (_instance == null) _instance = new ContentManager();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Raised by EbooksImageXmlCallBack once for every page request that OnLoadEbooksXml
        /// starts. Subscribe before that call, because results that arrive with no subscriber are
        /// dropped.
        /// </summary>
        public event Action<XmlElement> OnEbookImgeXmlLoadComplete;
        /// <summary>
        /// Raised with the response text of each OnLoadEbooksImageJson request. Nothing is passed
        /// back to the caller except through this event.
        /// </summary>
        public event Action<string> OnEbookImageJsonLoadComplete;

        #region ↓ 属性参数 ↓

        /// <summary>
        /// A static initializer, so it is set during type initialization, before any call to
        /// Instance can reach the lock.
        /// </summary>
        private static object locker = new object();


        /// <summary>
        /// 请求主机地址
        /// </summary>
        public static string EspHost = UrlManager.GetCsUrl(UrlManager.CsUriType.Esp_Host);
        public static string QuestionHost = UrlManager.GetCsUrl(UrlManager.CsUriType.Question_Host);
        public static string ContentHost = UrlManager.GetCsUrl(UrlManager.CsUriType.Cs_Host);
        /// <summary>
        /// The category gateway, the statistics (lifecycle) and the search suggestion hosts, as HelperNetUrl.ini names them.
        /// </summary>
        public static string GatewayHost = UrlManager.TryGetSetting("GATEWAYHOST", out string gateway) ? gateway : "gateway.content.example";
        /// <summary>
        /// Like GatewayHost, each host uses the fixed fallback when its setting is absent. Static
        /// initializers run once per type, so a setting changed later is not picked up.
        /// </summary>
        public static string LifecycleHost = UrlManager.TryGetSetting("LIFECYCLEHOST", out string lifecycle) ? lifecycle : "lifecycle.content.example";
        public static string PptServiceHost = UrlManager.TryGetSetting("PPTSERVICEHOST", out string pptService) ? pptService : "pptservice.content.example";

        /// <summary>
        /// 自增ID  针对三维素材备用的
        /// </summary>
        private int id = 0;

        /// <summary>
        /// 多媒体类型
        /// </summary>
        public enum RESOURCE_MEDIA_TYPE
        {
            /// <summary>
            /// Image is the first member and therefore the default value, which GetArg returns when
            /// the media type argument is missing.
            /// </summary>
            Image,
            Video,
            Animation,
            Audio,
        }

        /// <summary>
        /// 当前选择的章节ID
        /// </summary>
        public string ChapterID { get; set; }


        /// <summary>
        /// 当前选中的章节ID相关的数据的Url
        /// </summary>
        /// <param name="isAll"></param>
        /// <returns></returns>
        private string GetCurrRelation(bool isAll = false)
        {
            // When isAll is true or no chapter is selected, the result is empty, so list requests
            // that append it are not scoped to a chapter. Otherwise the Relation URL format
            // receives ChapterID as its only argument. For example, isAll false with ChapterID
            // "C1" yields the Relation format filled with "C1".
            if (isAll || string.IsNullOrEmpty(ChapterID))
            {
                return string.Empty;
            }
            else
            {
                string relation = string.Format(UrlManager.GetCsUrl(UrlManager.CsUriType.Relation), ChapterID);
                return relation;
            }
        }

        /// <summary>
        /// 所有任务集合
        /// </summary>
        private Dictionary<string, NetworkTask> _taskList = new Dictionary<string, NetworkTask>();

        /// <summary>
        /// 请求过得三维素材任务
        /// </summary>
        private List<string> _model3DRequestLsit = new List<string>();
        /// <summary>
        /// 缓存到的三维素材json
        /// </summary>
        private Dictionary<string, string> dicCacheResourceJson = new Dictionary<string, string>();
        /// <summary>
        /// 教案
        /// </summary>
        string _lessoPlanUrl = "/v0.7/lessonplans/actions/query?coverage=Org/nd/&words=&ext_words={0}&custom=ppts&limit=({1},{2})&include=TI,CG,LC,CR";

        #endregion

        /// <summary>
        /// Private so that all access goes through Instance and its shared state.
        /// </summary>
        private ContentManager()
        {

        }



        /// <summary>
        /// 通用请求回调  传递进来的参数类型为Action<String>
        /// </summary>
        /// <param name="request"></param>
        /// <param name="args"></param>
        public void CommonCallback(HTTPRequest request, object[] args)
        {
            // The whole response body is decoded as UTF-8 text. No status check is made here;
            // failures reach this class only through handlers set on onRequestFinishedError.
            string responseData = System.Text.Encoding.UTF8.GetString(request.Response.Data);
            responseData = JsonDataHandler(responseData);

            if (responseData != null)
            {
                // Callers that use this handler pass their UnityAction<string> as the first
                // Connect argument, so it is read back at index 0. A missing or wrongly typed
                // argument yields null, and no callback is made.
                UnityAction<string> callBack = GetArg<UnityAction<string>>(args, 0);
                if (callBack != null)
                {
                    callBack(responseData);
                }
            }
        }

        private void CategoriesTagError(HTTPRequest request, params object[] args)
        {
            Debug.LogError("CategoriesTagError-->" + request);
        }

        /// <summary>
        /// 通用请求错误回调
        /// </summary>
        /// <param name="request"></param>
        /// <param name="args"></param>
        private void CommonCallBackError(HTTPRequest request, object[] args)
        {
            Debug.LogError("request-->" + request);
            // The result is the literal text "StatusCode:-1". It goes to the same callback that
            // receives data on success, so consumers must recognise this text themselves.
            string responseError = string.Format("StatusCode:{0}", -1);
            UnityAction<string> callBack = GetArg<UnityAction<string>>(args, 0);
            if (callBack != null)
            {
                callBack(responseError);
            }
        }


        //////↓ 通用部分 ↓



        /// <summary>
        /// 加载课件分类
        /// </summary>
        /// <param name="call"></param>
        public void OnLoadCoursewaresCategories(UnityAction<string> call)
        {
            // Requests up to 200 categories in one page, starting at offset 0, with empty search
            // words.
            string url = "/v0.6/categories/CD/datas?words=&limit=(0,200)&coverage=Org/nd/";
            NetworkRequest task = new NetworkRequest(EspHost, url, CommonCallback);
            task.Connect(call);
        }

        /// <summary>
        /// 加载多媒体分类
        /// </summary>
        /// <param name="mediaType"></param>
        /// <param name="call"></param>
        public void OnLoadMediaCategories(RESOURCE_MEDIA_TYPE mediaType, UnityAction<string, RESOURCE_MEDIA_TYPE> call)
        {
            string mediaTypeStr = string.Empty;
            string mediaTypeId = string.Empty;
            // Picks the category code for the media type. These are the same codes that
            // OnLoadMediaList and the per-type total methods use.
            switch (mediaType)
            {
                case RESOURCE_MEDIA_TYPE.Image:
                    mediaTypeStr = "$RA0101";
                    break;
                case RESOURCE_MEDIA_TYPE.Video:
                    mediaTypeStr = "$RA0103";
                    break;
                case RESOURCE_MEDIA_TYPE.Animation:
                    mediaTypeStr = "$RA0104";
                    break;
                case RESOURCE_MEDIA_TYPE.Audio:
                    mediaTypeStr = "$RA0102";
                    break;
            }

            // Unlike the other media requests, this one goes to the gateway host. It shares
            // MediaListCallBack, so the type passed to Connect comes back as the second callback
            // argument.
            string host = GatewayHost;
            string url = "/v0.6/categories/relations?include=TI&words=&limit=(0,200)&coverage=Org/nd/&patternPath=CC/" + mediaTypeStr;
            NetworkRequest task = new NetworkRequest(host, url, MediaListCallBack);
            task.onRequestFinishedError = MediaListCallBackError;
            task.Connect(call, mediaType);
        }

        /// <summary>
        /// 年级标签数据
        /// </summary>
        /// <param name="parentTagId"></param>
        /// <param name="callBack"></param>
        public void LoadThreeFrontCategories(string parentTagId, UnityAction<string> callBack)
        {
            // The Authorization header is signed over this exact URL, GET and the model host. It
            // is built from _loginData, which this class assigns only in SilnetLogin's success
            // handler, so the header depends on that login having run first.
            string url = EltaTix.UI.ChapterEditor.ContentUrlManager._modelCategoryChildrenUrl;
            string Authorization = LoginModule.Instance.GetLoginSHeader(_loginData, HTTPMethods.Get, url, EltaTix.UI.ChapterEditor.ContentUrlManager._modelHost);
            NetworkRequest task = new NetworkRequest(EltaTix.UI.ChapterEditor.ContentUrlManager._modelHost, url, CommonCallback);
            task.Headers.Add("Authorization", Authorization);

            // The language header is sent only when a current language is set; otherwise the
            // request goes without it.
            string currLanguage = SylaTec.MultiLanguageDef.CurrentLanguage;
            if (!string.IsNullOrEmpty(currLanguage))
            {
                task.Headers.Add("language", currLanguage);
            }

            task.onRequestFinishedError = CommonCallBackError;
            task.Connect(callBack);
        }

        /// <summary>
        /// 数量总数
        /// </summary>
        /// <param name="callback"></param>
        public void GetCourseWareTotal(Action<int> callback)
        {
            // With no chapter selected, the count is reported as 0 at once and no request is made.
            if (string.IsNullOrEmpty(ChapterID))
            {
                callback?.Invoke(0);
                return;
            }

            string urlStr = string.Empty;
            // The ToLower call makes the test case-insensitive, so "NDIB" and "ndib" both take the
            // direct branch. That branch passes ChapterID itself as the category and appends no
            // relation suffix.
            if (ChapterID.ToLower().Contains("ndib"))
            {
                string url = "/v0.6/coursewares/actions/query?include=TI,CG,LC,CR&custom=ppts&global_lang=zh-CN&coverage=Org/485331322859/&category={0}&limit=(0,1)&words=";
                urlStr = string.Format(url, ChapterID);
            }
            else
            {
                // The Courseware format is filled with empty words, offset 0 and count 1, and then
                // scoped to the chapter. Only the total field of the reply is used, so one item is
                // enough.
                urlStr = string.Format(UrlManager.GetCsUrl(UrlManager.CsUriType.Lc_Resource_Courseware), "", 0, 1) + GetCurrRelation();
            }

            GetTotalCount(EspHost, urlStr, callback);
        }

        /// <summary>
        /// 数量总数
        /// </summary>
        /// <param name="callback"></param>
        public void GetEbookTotal(string teachingMatCode, Action<int> callback)
        {
            if (string.IsNullOrEmpty(teachingMatCode))
            {
                callback?.Invoke(0);
                return;
            }
            // The ebook list format takes the teaching material code, words, offset and count.
            // Here those are the code, "", 0 and 1, so the request asks for one item and reads
            // only its total.
            string url = string.Format(UrlManager.GetCsUrl(UrlManager.CsUriType.Lc_Resource_Ebooks), teachingMatCode, "", 0, 1);
            GetTotalCount(EspHost, url, callback);
        }

        /// <summary>
        /// 教案数量总数
        /// </summary>
        /// <param name="callback"></param>
        public void GetLessoPlanTotal(Action<int> callback)
        {
            if (string.IsNullOrEmpty(ChapterID))
            {
                callback?.Invoke(0);
                return;
            }
            // _lessoPlanUrl receives ext_words "" and limit (0,1), followed by the chapter
            // relation.
            string url = string.Format(_lessoPlanUrl, "", 0, 1) + GetCurrRelation();
            GetTotalCount(EspHost, url, callback);
        }

        /// <summary>
        /// 学科工具数量总数
        /// </summary>
        /// <param name="callback"></param>
        public void GetSubjectToolTotal(Action<int> callback)
        {
        }

        /// <summary>
        /// 三维数量总数
        /// </summary>
        /// <param name="callback"></param>
        public void GetThreeDTotal(Action<int> callback)
        {
            // The model resources URL gets tag_id "", page 1, size 1 and words "". This asks for
            // the first page with one item, only to read total_count.
            string url = string.Format("{0}&tag_id={1}&page={2}&size={3}&words={4}", EltaTix.UI.ChapterEditor.ContentUrlManager._modelCategoryResourcesUrl, "", 1, 1, "");
            NetworkRequest task = new NetworkRequest(EltaTix.UI.ChapterEditor.ContentUrlManager._modelHost, url, (response, args) =>
            {
                string json = System.Text.Encoding.UTF8.GetString(response.Response.Data);
                json = JsonDataHandler(json);
                // The parsed JSON must map to ThreeDdataList, and the count comes from its
                // total_count rather than from the items. This handler has no chapter check and no
                // error handler.
                EltaTix.ResourcesCenterData.DataModel.ThreeDdataList list = JObject.Parse(json).ToObject<EltaTix.ResourcesCenterData.DataModel.ThreeDdataList>();
                Action<int> callBack = GetArg<Action<int>>(args, 0);
                if (callBack == null) return;
                callBack(list.total_count);
            });
            // The URL is complete before it is signed. Changing it after this line would make the
            // signature not match the request.
            string Authorization = LoginModule.Instance.GetLoginSHeader(_loginData, HTTPMethods.Get, url, EltaTix.UI.ChapterEditor.ContentUrlManager._modelHost);
            task.Headers.Add("Authorization", Authorization);
            task.Connect(callback);
        }

        /// <summary>
        /// 基本习题
        /// </summary>
        /// <param name="callback"></param>
        public void GetBaseExercises(Action<int> callback)
        {
            if (string.IsNullOrEmpty(ChapterID))
            {
                callback?.Invoke(0);
                return;
            }
            string url = string.Format(UrlManager.GetCsUrl(UrlManager.CsUriType.Lc_Resource_Question), "", 0, 1) + GetCurrRelation();
            GetTotalCount(EspHost, url, callback);
        }

        /// <summary>
        /// 趣味习题
        /// </summary>
        /// <param name="callback"></param>
        public void GetColorfulExercises(Action<int> callback)
        {
            if (string.IsNullOrEmpty(ChapterID))
            {
                callback?.Invoke(0);
                return;
            }
            // Fun exercises are counted only when ChapterDataManager reports the last chapter as
            // chosen. Otherwise the count is reported as 0 without a request.
            if (!ChapterDataManager.Instance.IsLastChapterChose())
            {
                callback?.Invoke(0);
                return;
            }
            string url = string.Format(UrlManager.GetCsUrl(UrlManager.CsUriType.Lc_Resource_GameQuestion), "", 0, 1) + GetCurrRelation();
            GetTotalCount(EspHost, url, callback);
        }


        public void GetImageTotal(Action<int> callback)
        {
            if (string.IsNullOrEmpty(ChapterID))
            {
                callback?.Invoke(0);
                return;
            }
            // The type code and the extra filters match the Image case of OnLoadMediaList. The
            // total therefore agrees with that list when no categoryExclude is given. The video,
            // animation and audio totals below do the same for their types.
            string url = string.Format(UrlManager.GetCsUrl(UrlManager.CsUriType.Lc_Resource_Media), "$RA0101", "", 0, 1) + GetCurrRelation() + "&category_exclude=CF0002000000&custom=ppts";
            GetTotalCount(EspHost, url, callback);
        }

        public void GetVideoTotal(Action<int> callback)
        {
            if (string.IsNullOrEmpty(ChapterID))
            {
                callback?.Invoke(0);
                return;
            }
            string url = string.Format(UrlManager.GetCsUrl(UrlManager.CsUriType.Lc_Resource_Media), "$RA0103", "", 0, 1) + GetCurrRelation() + "&category_exclude=$F030043,CF0002000000&custom=ppts";
            GetTotalCount(EspHost, url, callback);
        }

        public void GetAnimationTotal(Action<int> callback)
        {
            if (string.IsNullOrEmpty(ChapterID))
            {
                callback?.Invoke(0);
                return;
            }
            string url = string.Format(UrlManager.GetCsUrl(UrlManager.CsUriType.Lc_Resource_Media), "$RA0104", "", 0, 1) + GetCurrRelation() + "&custom=ppts";
            GetTotalCount(EspHost, url, callback);
        }



        public void GetAudioTotal(Action<int> callback)
        {
            if (string.IsNullOrEmpty(ChapterID))
            {
                callback?.Invoke(0);
                return;
            }
            string url = string.Format(UrlManager.GetCsUrl(UrlManager.CsUriType.Lc_Resource_Media), "$RA0102", "", 0, 1) + GetCurrRelation() + "&custom=ppts";
            GetTotalCount(EspHost, url, callback);
        }

        /// <summary>
        /// 获取数量
        /// </summary>
        /// <param name="host"></param>
        /// <param name="url"></param>
        /// <param name="callback"></param>
        void GetTotalCount(string host, string url, Action<int> callback)
        {
            // Every count method funnels through here. ResListTotalCallBack reads the total from
            // the reply, and the callback passed to Connect is expected as the first argument.
            NetworkRequest task = new NetworkRequest(host, url, ResListTotalCallBack);
            task.Headers.Add("Content-Type", "application/json");
            task.Headers.Add("bsyskey", "YOUR_BSYS_KEY");
            task.Connect(callback);
        }

        private void ResListTotalCallBack(HTTPRequest request, object[] args)
        {
            string responseData = System.Text.Encoding.UTF8.GetString(request.Response.Data);
            responseData = JsonDataHandler(responseData);
            JObject temp = JObject.Parse(responseData);
            // Expects a top-level "total" field holding an integer. The parse throws if the field
            // is missing or not a number, and the callback is then not invoked.
            int total = int.Parse(temp["total"].ToString());

            Action<int> callBack = GetArg<Action<int>>(args, 0);
            if (callBack == null) return;
            callBack(total);
        }

        /// <summary>
        /// 请求点赞和下载数量
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="callback"></param>
        public void GetDownloadsAndLikes(string guid, UnityAction<string, string> callback)
        {
            // Repeated key parameters ask for both the downloads and the likes statistics of the
            // single resource rid in one call.
            string url = string.Format("/v0.6/resources/statisticals/tolist?custom=ppts&key=downloads&key=likes&rid={0}", guid);
            string host = LifecycleHost;
            NetworkRequest task = new NetworkRequest(host, url, (response, args) =>
            {
                string responseData = System.Text.Encoding.UTF8.GetString(response.Response.Data);
                responseData = JsonDataHandler(responseData);
                string UID = GetArg<string>(args, 0);
                UnityAction<string, string> callBack = GetArg<UnityAction<string, string>>(args, 1);
                if (callBack == null) return;
                callBack(UID, responseData);
            });
            // The guid goes to Connect ahead of the callback, and the handler returns it as the
            // first callback argument. This lets a caller with several lookups in flight match
            // each reply to its resource.
            task.Connect(guid, callback);
        }

        /// <summary>
        /// 点赞、下载请求
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="staticticalsCums"></param>
        /// <param name="resType"></param>
        /// <param name="loginData"></param>
        /// <param name="callback"></param>
        public void UpdataCumulative(string guid, List<EltaTix.ResourcesCenterData.DataModel.StatisticalsCumulative> staticticalsCums, string resType, LoginData loginData, UnityAction<HTTPRequest, object[]> callback)
        {
            string host = LifecycleHost;
            // For example, resType "questions" and guid "g" give
            // "/v0.6/questions/g/statisticals/cumulative?custom=ppts". The list is sent as a JSON
            // array body with PUT.
            string urlAddr = string.Format("/v0.6/{0}/{1}/statisticals/cumulative?custom=ppts", resType, guid);
            string datas = JsonConvert.SerializeObject(staticticalsCums);//序列化数据
            NetworkRequest networkTask = new NetworkRequest(host, urlAddr, callback, HTTPMethods.Put);
            networkTask.data = datas;
            // The signature is made for PUT over urlAddr and host, matching the request. A change
            // to the method or path must be made in both places.
            networkTask.Headers.Add("Authorization", LoginModule.Instance.GetLoginSHeader(loginData, HTTPMethods.Put, urlAddr, host));
            networkTask.Headers.Add("Aceept", "application/json");
            // Connect gets no arguments, because the caller's callback is the response handler
            // itself and receives the raw HTTPRequest.
            networkTask.Connect();
        }

        /// <summary>
        /// 获取分组配置
        /// </summary>
        /// <param name="callback"></param>
        public void LoadGroup(UnityAction<string> callback)
        {
            // A fixed group configuration is read from the gateway. The reply text goes to the
            // callback unchanged.
            string url = "/v0.6/categories_group_configs/groups?groups=101PPT_dev&global_lang=zh-CN";
            string host = GatewayHost;
            NetworkRequest task = new NetworkRequest(host, url, CommonCallback);
            Debug.Log("LoadGroup->" + task.host + task.url);
            task.Connect(callback);
        }

        /// <summary>
        /// 获取年级数据
        /// </summary>
        /// <param name="parentnName"></param>
        /// <param name="callback"></param>
        public void LoadGradeNew(string parentnName, UnityAction<string> callback)
        {
            // parentnName becomes the patternPath, and only enabled categories are requested.
            string url = string.Format("/v0.6/categories/relations?&patternPath={0}&enable=true", parentnName);
            string host = GatewayHost;
            NetworkRequest task = new NetworkRequest(host, url, CommonCallback);
            Debug.Log("LoadGradeNew->" + task.host + task.url);
            task.Connect(callback);
        }

        /// <summary>
        /// 获取学科数据
        /// </summary>
        /// <param name="pattern_path"></param>
        /// <param name="grade"></param>
        /// <param name="callback"></param>
        public void LoadSubjectNew(string pattern_path, string grade, UnityAction<string> callback)
        {
            // The grade is joined to the pattern path with a slash, so pattern_path "A" and grade
            // "B" give patternPath=A/B.
            string url = string.Format("/v0.6/categories/relations?patternPath={0}/{1}", pattern_path, grade);
            string host = GatewayHost;
            NetworkRequest task = new NetworkRequest(host, url, CommonCallback);
            Debug.Log("LoadSubjectNew->" + task.host + task.url);
            task.Connect(callback);
        }

        /// <summary>
        /// 获取新教材版本数据
        /// </summary>
        /// <param name="pattern_path"></param>
        /// <param name="subjectType"></param>
        /// <param name="callback"></param>
        public void LoadPublishingNew(string pattern_path, string subjectType, UnityAction<string> callback)
        {
            // The slash is added only when subjectType is non-empty. For example, "A" with "B"
            // gives patternPath=A/B, and "A" with "" gives patternPath=A.
            string url = string.Format("/v0.6/categories/relations?patternPath={0}{1}", pattern_path, string.IsNullOrEmpty(subjectType) ? "" : "/" + subjectType);
            string host = GatewayHost;
            NetworkRequest task = new NetworkRequest(host, url, CommonCallback);
            Debug.Log("获取新教材版本数据-->" + task.host + task.url);
            task.Connect(callback);
        }

        /// <summary>
        /// 获取年级数据
        /// </summary>
        /// <param name="callback"></param>
        public void LoadGrade(UnityAction<string> callback)
        {
            // The older grade, subject and publishing lookups below go to EspHost by appending
            // path segments to the K12 info base rather than using query parameters.
            string url = UrlManager.GetCsUrl(UrlManager.CsUriType.Cs_K12_Info) + "k12";
            NetworkRequest task = new NetworkRequest(EspHost, url, CommonCallback);
            task.Connect(callback);
        }

        /// <summary>
        /// 获取学科数据
        /// </summary>
        /// <param name="grade"></param>
        /// <param name="pattern_path"></param>
        /// <param name="callback"></param>
        public void LoadSubject(string grade, string pattern_path, UnityAction<string> callback)
        {
            // Note the argument order: pattern_path comes first in the path and grade second, the
            // reverse of the parameter list.
            string url = UrlManager.GetCsUrl(UrlManager.CsUriType.Cs_K12_Info) + pattern_path + "/" + grade;
            NetworkRequest task = new NetworkRequest(EspHost, url, CommonCallback);
            Debug.Log("LoadSubject->" + task.host + task.url);
            task.Connect(callback);
        }

        /// <summary>
        /// 获取教材版本数据
        /// </summary>
        /// <param name="subjectType"></param>
        /// <param name="pattern_path"></param>
        /// <param name="callback"></param>
        public void LoadPublishing(string subjectType, string pattern_path, UnityAction<string> callback)
        {
            string url = UrlManager.GetCsUrl(UrlManager.CsUriType.Cs_K12_Info) + pattern_path + "/" + subjectType;
            NetworkRequest task = new NetworkRequest(EspHost, url, CommonCallback);
            Debug.Log("获取教材版本数据-->" + task.host + task.url);
            task.Connect(callback);
        }

        /// <summary>
        /// 获取教材子版本数据
        /// </summary>
        /// <param name="teachingMaterialCode"></param>
        /// <param name="ext"></param>
        /// <param name="finalEvent"></param>
        /// <param name="callback"></param>
        public void loadTeachingMaterialInfo(string teachingMaterialCode, string ext, UnityAction<HTTPRequest, object[]> finalEvent, UnityAction<string> callback)
        {
            // The code and ext are appended directly to the teaching material base URL, with no
            // separator added here.
            string url = UrlManager.GetCsUrl(UrlManager.CsUriType.Cs_Tech_Mat) + teachingMaterialCode + ext;
            NetworkRequest task = new NetworkRequest(EspHost, url, TeachingMaterialInfoCallback);
            // finalEvent is attached as the final handler, separate from the data callback.
            task.onRequestFinishedFinal = finalEvent;
            Debug.Log("获取教材子版本数据:" + task.host + task.url);
            task.Connect(callback);
        }

        /// <summary>
        /// 教材子版本数据回调
        /// </summary>
        /// <param name="request"></param>
        /// <param name="args"></param>
        public void TeachingMaterialInfoCallback(HTTPRequest request, object[] args)
        {
            string responseData = System.Text.Encoding.UTF8.GetString(request.Response.Data);
            responseData = JsonDataHandler(responseData);
            // An empty JSON array body ("[]") is treated as no data, and the callback is not
            // called.
            if (responseData != null && responseData != "[]")
            {
                UnityAction<string> callBack = GetArg<UnityAction<string>>(args, 0);
                if (callBack != null)
                {
                    callBack(responseData);
                }
            }
        }

        /// <summary>
        /// 获取章节数据
        /// </summary>
        /// <param name="teachingMaterialID"></param>
        /// <param name="chapterID"></param>
        /// <param name="callback"></param>
        public void LoadChapters(string teachingMaterialID, string chapterID, UnityAction<string> callback)
        {
            // Path shape: base + teachingMaterialID + "/chapters/" + chapterID + "/subitems".
            string url = UrlManager.GetCsUrl(UrlManager.CsUriType.Cs_Chapter_Info) + teachingMaterialID + "/chapters/" + chapterID + "/subitems";
            NetworkRequest task = new NetworkRequest(EspHost, url, CommonCallback);
            Debug.Log("LoadChapters:" + task.host + task.url);
            task.Connect(callback);
        }

        /// <summary>
        /// 课件列表请求
        /// </summary>
        /// <param name="call"></param>
        /// <param name="startNum"></param>
        /// <param name="count"></param>
        /// <param name="words"></param>
        /// <param name="categoryExclude"></param>
        /// <param name="isAll"></param>
        public void OnLoadCoursewaresList(UnityAction<string> call, int startNum = 0, int count = 20, string words = "", string categoryExclude = "", bool isAll = false)
        {
            string url = string.Empty;
            // Search words are URL-escaped as UTF-8 before they are placed in the query.
            words = UnityEngine.Networking.UnityWebRequest.EscapeURL(words, System.Text.Encoding.UTF8);
            // For chapter IDs containing "ndib", the chapter is the category and both isAll and
            // categoryExclude are ignored. For example, startNum 20 and count 20 give
            // "&category=<ChapterID>&limit=(20,20)&words=<escaped words>".
            if (!string.IsNullOrEmpty(ChapterID) && ChapterID.ToLower().Contains("ndib"))
            {
                string urlFormat = "/v0.6/coursewares/actions/query?include=TI,CG,LC,CR&custom=ppts&global_lang=zh-CN&coverage=Org/485331322859/&category={0}&limit=({1},{2})&words={3}";
                url = string.Format(urlFormat, ChapterID, startNum, count, words);
            }
            else
            {
                // Otherwise the chapter relation (unless isAll) comes first, and a non-empty
                // categoryExclude is added as a category_exclude parameter after it.
                url = string.Format(UrlManager.GetCsUrl(UrlManager.CsUriType.Lc_Resource_Courseware), words, startNum, count) + GetCurrRelation(isAll);
                url += string.IsNullOrEmpty(categoryExclude) ? "" : "&category_exclude=" + categoryExclude;
            }
            NetworkRequest task = new NetworkRequest(EspHost, url, CommonCallback);
            task.Headers.Add("Content-Type", "application/json");
            task.Headers.Add("bsyskey", "YOUR_BSYS_KEY");
            // Failures send "StatusCode:-1" to the same call that receives list data.
            task.onRequestFinishedError = CommonCallBackError;
            task.Connect(call);
            Debug.Log("课件列表-->" + task.host + task.url);
        }

        /// <summary>
        /// 电子教材列表请求
        /// </summary>
        /// <param name="call"></param>
        /// <param name="teachingMatCode"></param>
        /// <param name="startNum"></param>
        /// <param name="count"></param>
        /// <param name="words"></param>
        /// <param name="isAll"></param>
        public void OnLoadEbooksList(UnityAction<string> call, string teachingMatCode, int startNum = 0, int count = 20, string words = "", bool isAll = false)
        {
            words = UnityEngine.Networking.UnityWebRequest.EscapeURL(words, System.Text.Encoding.UTF8);
            // The ebook list is scoped by teachingMatCode rather than by ChapterID, so
            // GetCurrRelation is not appended.
            string url = string.Format(UrlManager.GetCsUrl(UrlManager.CsUriType.Lc_Resource_Ebooks), teachingMatCode, words, startNum, count);
            NetworkRequest task = new NetworkRequest(EspHost, url, CommonCallback);
            Debug.Log("电子教材--->" + task.host + task.url);
            task.onRequestFinishedError = CommonCallBackError;
            task.Connect(call);
        }

        /// <summary>
        /// 电子教材第一步请求  拿到电子教材xml链接
        /// </summary>
        /// <param name="ebookXmlUrl"></param>
        public void OnLoadEbooksXml(string ebookXmlUrl)
        {
            // This is the first step of the ebook chain. The reply is handled by
            // EbooksXmlCallBack, and the results come back only through
            // OnEbookImgeXmlLoadComplete.
            NetworkRequest task = new NetworkRequest(ContentHost, ebookXmlUrl, EbooksXmlCallBack);
            task.Connect();
        }
        /// <summary>
        /// 电子教材第一步返回数据
        /// </summary>
        /// <param name="request"></param>
        /// <param name="args"></param>
        private void EbooksXmlCallBack(HTTPRequest request, object[] args)
        {
            string responseData = System.Text.Encoding.UTF8.GetString(request.Response.Data);
            XmlDocument xmlDoc = new XmlDocument();
            // With XmlResolver set to null, the parser resolves no external DTDs or entities while
            // loading the response.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(responseData);
            XmlElement rootElem = xmlDoc.DocumentElement;
            // The absolute XPath selects every page element under interactiveContent/pages. A
            // document with no such path starts no page requests and raises no events.
            XmlNodeList nodeLists = rootElem.SelectNodes("/interactiveContent/pages/page");
            foreach (XmlElement node in nodeLists)
            {
                string path = node.GetAttribute("href");
                // The "${ref-path}" placeholder is removed from each href. What remains is passed
                // as the path query value of the download URL.
                path = path.Replace("${ref-path}", string.Empty);
                string imageXmlUrl = UrlManager.GetCsUrl(UrlManager.CsUriType.Cs_Download) + "path=" + path;
                // One request per page is started without waiting. Events fire as replies
                // complete, and nothing here restores page order.
                OnLoadEbooksImageXml(imageXmlUrl);
            }
        }
        /// <summary>
        /// 电子教材第二部链接过去
        /// 拿到每张电子教材图片资源数据
        /// </summary>
        /// <param name="imageXmlUrl"></param>
        public void OnLoadEbooksImageXml(string imageXmlUrl)
        {
            NetworkRequest task = new NetworkRequest(ContentHost, imageXmlUrl, EbooksImageXmlCallBack);
            task.Connect();
        }
        private void EbooksImageXmlCallBack(HTTPRequest request, object[] args)
        {
            string responseData = System.Text.Encoding.UTF8.GetString(request.Response.Data);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(responseData);
            XmlElement rootElem = xmlDoc.DocumentElement;
            // The root element of each page document is handed over as is, and subscribers read
            // the image data from it.
            if (OnEbookImgeXmlLoadComplete != null)
                OnEbookImgeXmlLoadComplete(rootElem);
        }
        public void OnLoadEbooksImageJson(string ebooksImageJsonUrl)
        {
            NetworkRequest task = new NetworkRequest(ContentHost, ebooksImageJsonUrl, EbooksImageJsonCallBack);
            Debug.Log("OnLoadEbooksImageJson->" + task.host + task.url);
            task.Connect();
        }
        private void EbooksImageJsonCallBack(HTTPRequest request, object[] args)
        {
            string responseData = System.Text.Encoding.UTF8.GetString(request.Response.Data);
            responseData = JsonDataHandler(responseData);
            if (OnEbookImageJsonLoadComplete != null)
                OnEbookImageJsonLoadComplete(responseData);
        }

        /// <summary>
        /// 教案列表请求
        /// </summary>
        /// <param name="call"></param>
        /// <param name="startNum"></param>
        /// <param name="count"></param>
        /// <param name="words"></param>
        /// <param name="isAll"></param>
        public void OnLoadLessonplansList(UnityAction<string> call, int startNum = 0, int count = 20, string words = "", bool isAll = false)
        {
            words = UnityEngine.Networking.UnityWebRequest.EscapeURL(words, System.Text.Encoding.UTF8);
            // For example, words "", startNum 0 and count 20 fill _lessoPlanUrl with ext_words=
            // and limit=(0,20). The chapter relation follows unless isAll is true.
            string url = string.Format(_lessoPlanUrl, words, startNum, count) + GetCurrRelation(isAll);
            NetworkRequest task = new NetworkRequest(EspHost, url, CommonCallback);
            Debug.Log("教案-->" + task.host + task.url);
            task.Headers.Add("Content-Type", "application/json");
            task.Headers.Add("bsyskey", "YOUR_BSYS_KEY");
            task.onRequestFinishedError = CommonCallBackError;
            task.Connect(call);


        }

        /// <summary>
        /// 视频、图片 动画请求
        /// </summary>
        /// <param name="mediaType"></param>
        /// <param name="call"></param>
        /// <param name="startNum"></param>
        /// <param name="count"></param>
        /// <param name="words"></param>
        /// <param name="categoryExclude"></param>
        /// <param name="isAll"></param>
        public void OnLoadMediaList(RESOURCE_MEDIA_TYPE mediaType, UnityAction<string, RESOURCE_MEDIA_TYPE> call, int startNum = 0, int count = 20, string words = "", string categoryExclude = "", bool isAll = false)
        {
            string mediaTypeStr = string.Empty;
            string mediaTypeWhere = string.Empty;
            // Each type sets both the code placed in the format's first slot and a filter suffix
            // that goes after the relation.
            switch (mediaType)
            {
                case RESOURCE_MEDIA_TYPE.Image:
                    mediaTypeStr = "$RA0101";
                    mediaTypeWhere = "&category_exclude=CF0002000000&custom=ppts";
                    break;
                case RESOURCE_MEDIA_TYPE.Video:
                    mediaTypeStr = "$RA0103";
                    // Only Video and Audio take categoryExclude into the request. It is joined to
                    // the type code with " and ", so a value of "X" makes the first slot "$RA0103
                    // and X".
                    mediaTypeStr = string.IsNullOrEmpty(categoryExclude) ? mediaTypeStr : string.Format("{0} and {1}", mediaTypeStr, categoryExclude);
                    mediaTypeWhere = "&category_exclude=$F030043,CF0002000000&custom=ppts";
                    break;
                case RESOURCE_MEDIA_TYPE.Animation:
                    mediaTypeStr = "$RA0104";
                    mediaTypeWhere = "&custom=ppts";
                    break;
                case RESOURCE_MEDIA_TYPE.Audio:
                    mediaTypeStr = "$RA0102";
                    mediaTypeStr = string.IsNullOrEmpty(categoryExclude) ? mediaTypeStr : string.Format("{0} and {1}", mediaTypeStr, categoryExclude);
                    mediaTypeWhere = "&custom=ppts";
                    break;
            }
            words = UnityEngine.Networking.UnityWebRequest.EscapeURL(words, System.Text.Encoding.UTF8);
            // The final URL is the media format with type, escaped words, offset and count,
            // followed by the relation (empty when isAll is true or no chapter is set) and the
            // type's filter suffix.
            string url = string.Format(UrlManager.GetCsUrl(UrlManager.CsUriType.Lc_Resource_Media), mediaTypeStr, words, startNum, count) + GetCurrRelation(isAll) + mediaTypeWhere;
            NetworkRequest task = new NetworkRequest(EspHost, url, MediaListCallBack);
            task.onRequestFinishedError = MediaListCallBackError;
            task.Headers.Add("Content-Type", "application/json");
            task.Headers.Add("bsyskey", "YOUR_BSYS_KEY");
            // The media type is passed with the callback so that one listener can tell replies for
            // different types apart.
            task.Connect(call, mediaType);
            Debug.Log("多媒体:" + task.host + task.url);
        }

        void MediaListCallBack(HTTPRequest request, object[] args)
        {
            string responseData = System.Text.Encoding.UTF8.GetString(request.Response.Data);
            responseData = JsonDataHandler(responseData);
            UnityAction<string, RESOURCE_MEDIA_TYPE> callBack = GetArg<UnityAction<string, RESOURCE_MEDIA_TYPE>>(args, 0);
            if (callBack == null) return;
            // A missing type argument falls back to Image through GetArg's default.
            callBack(responseData, GetArg<RESOURCE_MEDIA_TYPE>(args, 1));
        }

        void MediaListCallBackError(HTTPRequest request, object[] args)
        {
            // The error reply also carries the media type, so a listener waiting on several types
            // can tell which one failed.
            string responseError = string.Format("StatusCode:{0}", -1);
            UnityAction<string, RESOURCE_MEDIA_TYPE> callBack = GetArg<UnityAction<string, RESOURCE_MEDIA_TYPE>>(args, 0);
            if (callBack == null) return;
            callBack(responseError, GetArg<RESOURCE_MEDIA_TYPE>(args, 1));
        }

        /// <summary>
        /// 更新点赞与下载
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="dataFrom"></param>
        /// <param name="resType"></param>
        /// <param name="updateType"></param>
        /// <param name="num"></param>
        public void UpdataCumulativeInfo(string guid, string dataFrom, string resType, string updateType, int num)
        {
            // Builds a single entry where key_title is updateType and key_value is num as text.
            // For example, "downloads" with 1 gives key_value "1". It is sent signed with the
            // stored _loginData.
            List<EltaTix.ResourcesCenterData.DataModel.StatisticalsCumulative> staticticalsCums = new List<EltaTix.ResourcesCenterData.DataModel.StatisticalsCumulative>();
            EltaTix.ResourcesCenterData.DataModel.StatisticalsCumulative staticticalsCum = new EltaTix.ResourcesCenterData.DataModel.StatisticalsCumulative();
            staticticalsCum.key_title = updateType;
            staticticalsCum.key_value = Convert.ToString(num);
            staticticalsCum.data_from = dataFrom;
            staticticalsCums.Add(staticticalsCum);
            Instance.UpdataCumulative(guid, staticticalsCums, resType, _loginData, new UnityAction<HTTPRequest, object[]>(UpdataCumulativeCallBack));
        }

        private void UpdataCumulativeCallBack(HTTPRequest request, object[] args)
        {
            // The reply is only decoded here; the caller gets no result back.
            string responseData = System.Text.Encoding.UTF8.GetString(request.Response.Data);
            responseData = JsonDataHandler(responseData);
        }

        /// <summary>
        /// 获取3d模型种类请求
        /// </summary>
        /// <param name="call"></param>
        public void OnLoad3DModelTypeList(UnityAction<string> call)
        {
            string url = UrlManager.GetCsUrl(UrlManager.CsUriType.Lc_Resource_3DModelType);
            NetworkRequest task = new NetworkRequest(EspHost, url, CommonCallback);
            task.Connect(call);
        }


        /// <summary>
        /// 获取三位模型列表请求
        /// </summary>
        /// <param name="modelType"></param>
        /// <param name="call"></param>
        /// <param name="modelTypeCode"></param>
        /// <param name="startNum"></param>
        /// <param name="count"></param>
        /// <param name="words"></param>
        /// <param name="isAll"></param>
        /// <param name="taskID"></param>
        public void OnLoad3DModelList(int modelType, UnityAction<string> call, string modelTypeCode = "", int startNum = 0, int count = 20, string words = "", bool isAll = false, string taskID = "")
        {
            // Words are concatenated without URL escaping, and the limit is written as
            // "(startNum,count)", so startNum 0 and count 20 give "&limit=(0,20)&category=".
            string url = UrlManager.GetCsUrl(UrlManager.CsUriType.Lc_Resource_3DModel) + words + "&limit=(" + startNum + "," + count + ")&category=";
            // Types 0 and 3 add the chapter relation; types 1 and 2 do not. Type 2 ends with the
            // caller's modelTypeCode. Any other value leaves the URL ending in "&category=".
            switch (modelType)
            {
                case 0:
                    url += "$RA0106 and $F070004&category=$RA0106 and $F080001" + GetCurrRelation(isAll);
                    break;
                case 1:
                    url += "$RT0209 and $F070004 and PF000001000000";
                    break;
                case 2:
                    url += "$RA0106 and $F080001 and " + modelTypeCode;
                    break;
                case 3:
                    url += "$RT0209 and $F070004&category=$RA0106 and $F070004&category=$RA0106 and $F080001" + GetCurrRelation(isAll);
                    break;
            }

            // _model3DRequestLsit holds URLs whose request is in flight. A repeat call for a URL
            // already in flight returns at once, and its callback is never invoked.
            if (!_model3DRequestLsit.Contains(url))
            {
                _model3DRequestLsit.Add(url);
                // A URL answered before is served from dicCacheResourceJson at once. Nothing in
                // this class removes cache entries, so repeats skip the network for the life of
                // the instance.
                if (dicCacheResourceJson.ContainsKey(url))
                {
                    if (call != null)
                    {
                        call(dicCacheResourceJson[url]);
                    }
                    // The URL was added just above only to mark it busy. It is removed again
                    // because no request is started on this path.
                    _model3DRequestLsit.Remove(url);
                    return;
                }

                if (string.IsNullOrEmpty(taskID))
                {
                    taskID = id.ToString();
                    id++;
                }
                // The URL is passed to Connect ahead of the callback so that
                // ThreeDModelListCallBack can key the cache on it. The task is recorded under the
                // same URL so that StopNetworkRequest can stop it.
                NetworkRequest task = new NetworkRequest(EspHost, url, ThreeDModelListCallBack);
                NetworkTask newTask = task.Connect(url, call);
                AddTask(newTask, url);
            }
        }

        /// <summary>
        /// 三维素材取到数据后的回调方法
        /// </summary>
        /// <param name="request"></param>
        /// <param name="args"></param>
        void ThreeDModelListCallBack(HTTPRequest request, object[] args)
        {
            // Shared by OnLoad3DModelList and OnLoadVLRes. Argument 0 is the URL key and argument
            // 1 is the callback.
            string url = GetArg<string>(args, 0);
            string responseData = System.Text.Encoding.UTF8.GetString(request.Response.Data);
            if (!dicCacheResourceJson.ContainsKey(url))
            {
                dicCacheResourceJson.Add(url, string.Empty);
            }
            // The stored value is overwritten with the newest body, so a later call for this URL
            // gets this reply from the cache.
            dicCacheResourceJson[url] = responseData;
            if (responseData != null)
            {
                UnityAction<string> callBack = GetArg<UnityAction<string>>(args, 1);
                if (callBack != null)
                {
                    callBack(responseData);
                }
            }
            // The URL is cleared from the in-flight list only after the callback has run, which
            // lets the same URL be requested again.
            _model3DRequestLsit.Remove(url);
        }


        /// <summary>
        /// 获取习题入口
        /// </summary>
        /// <param name="call"></param>
        /// <param name="startNum"></param>
        /// <param name="count"></param>
        /// <param name="words"></param>
        /// <param name="isAll"></param>
        public void OnLoadQuestionList(UnityAction<string> call, int startNum = 0, int count = 20, string words = "", bool isAll = false)
        {
            words = UnityEngine.Networking.UnityWebRequest.EscapeURL(words, System.Text.Encoding.UTF8);
            // Scoped to the chapter through GetCurrRelation unless isAll is true. The question
            // format takes words, offset and count.
            string url = string.Format(UrlManager.GetCsUrl(UrlManager.CsUriType.Lc_Resource_Question), words, startNum, count) + GetCurrRelation(isAll);
            NetworkRequest task = new NetworkRequest(EspHost, url, CommonCallback);
            task.Connect(call);
            task.onRequestFinishedError = CommonCallBackError;
            Debug.Log("习题连接:" + task.host + task.url);
        }

        /// <summary>
        /// 趣味习题
        /// </summary>
        /// <param name="call"></param>
        /// <param name="startNum"></param>
        /// <param name="count"></param>
        /// <param name="words"></param>
        /// <param name="isAll"></param>
        public void OnLoadGameQuestionList(UnityAction<string> call, int startNum = 0, int count = 20, string words = "", bool isAll = false)
        {
            words = UnityEngine.Networking.UnityWebRequest.EscapeURL(words, System.Text.Encoding.UTF8);
            // Same format shape as basic questions, but with the GameQuestion endpoint.
            string url = string.Format(UrlManager.GetCsUrl(UrlManager.CsUriType.Lc_Resource_GameQuestion), words, startNum, count) + GetCurrRelation(isAll);
            NetworkRequest task = new NetworkRequest(EspHost, url, CommonCallback);
            task.onRequestFinishedError = CommonCallBackError;
            Debug.Log("趣味习题连接:" + task.host + task.url);
            task.Connect(call);
        }

        /// <summary>
        /// 获取课件模板列表
        /// </summary>
        /// <param name="call"></param>
        /// <param name="startNum"></param>
        /// <param name="count"></param>
        /// <param name="words"></param>
        /// <param name="isAll"></param>
        public void OnLoadCoursewareTemplateList(UnityAction<string> call, int startNum = 0, int count = 20, string words = "", bool isAll = false)
        {
            // This and the two VR list methods fill words, offset and count only. They add no
            // chapter relation, and the words are not escaped here.
            string url = string.Format(UrlManager.GetCsUrl(UrlManager.CsUriType.Lc_Resource_CoursewareTemplate), words, startNum, count);
            NetworkRequest task = new NetworkRequest(EspHost, url, CommonCallback);
            task.Connect(call);
        }

        /// <summary>
        /// 获取VR资源
        /// </summary>
        /// <param name="call"></param>
        /// <param name="startNum"></param>
        /// <param name="count"></param>
        /// <param name="words"></param>
        /// <param name="isAll"></param>
        public void OnLoadVRResourceList(UnityAction<string> call, int startNum = 0, int count = 20, string words = "", bool isAll = false)
        {
            string url = string.Format(UrlManager.GetCsUrl(UrlManager.CsUriType.Lc_Resource_VRResource), words, startNum, count);
            NetworkRequest task = new NetworkRequest(EspHost, url, CommonCallback);
            task.Connect(call);
        }
        /// <summary>
        /// 获取虚拟教室课件列表
        /// </summary>
        /// <param name="call"></param>
        /// <param name="startNum"></param>
        /// <param name="count"></param>
        /// <param name="words"></param>
        /// <param name="isAll"></param>
        public void OnLoadVRCoursewareList(UnityAction<string> call, int startNum = 0, int count = 20, string words = "", bool isAll = false)
        {
            string url = string.Format(UrlManager.GetCsUrl(UrlManager.CsUriType.Lc_Resource_VRCourseware), words, startNum, count);
            NetworkRequest task = new NetworkRequest(EspHost, url, CommonCallback);
            task.Connect(call);
        }

        /// <summary>
        /// 获取生字卡数据
        /// </summary>
        /// <param name="call"></param>
        /// <param name="startNum"></param>
        /// <param name="count"></param>
        /// <param name="words"></param>
        /// <param name="isAll"></param>
        public void OnLoadWordCardList(UnityAction<string> call, int startNum = 0, int count = 500, string words = "", bool isAll = false)
        {
            // The default count of 500 fetches a large page of word cards in one request, scoped
            // to the chapter unless isAll is true.
            string url = string.Format(UrlManager.GetCsUrl(UrlManager.CsUriType.Lc_Resource_WordCard), words, startNum, count) + GetCurrRelation(isAll);
            NetworkRequest task = new NetworkRequest(EspHost, url, CommonCallback);
            task.onRequestFinishedError = CommonCallBackError;
            Debug.LogWarning("获取生字卡数据:" + task.host + task.url);
            task.Connect(call);
        }
        /// <summary>
        /// 加载学科工具
        /// </summary>
        /// <param name="subjectToolType"></param>
        /// <param name="body"></param>
        /// <param name="call"></param>
        public void OnLoadSubjectToolInfo(string subjectToolType, string body, UnityAction<string, string> call)
        {
            string url = string.Format(UrlManager.GetCsUrl(UrlManager.CsUriType.Local_Resource_Subject), subjectToolType);
            // POSTs body to a service expected at localhost:3001. The tool type goes to Connect
            // after the callback and is returned as the callback's second argument.
            NetworkRequest task = new NetworkRequest("localhost:3001", url, SubjectToolInfoCallBack, HTTPMethods.Post);
            task.data = body;
            task.Connect(call, subjectToolType);
            Debug.Log("loadSubjectInfo:" + task.host + task.url);
        }
        /// <summary>
        /// 加载学科工具的回调
        /// </summary>
        /// <param name="request"></param>
        /// <param name="args"></param>
        void SubjectToolInfoCallBack(HTTPRequest request, object[] args)
        {
            string responseData = System.Text.Encoding.UTF8.GetString(request.Response.Data);
            // A reply containing "Cannot" is taken to mean the local service could not serve the
            // tool. This is only logged, and the callback is not called.
            if (responseData.Contains("Cannot"))
            {
                Debug.Log("无法获取到学科工具,检查nodejs是否启动");
                return;
            }
            // Cuts out an embedded block from five characters before the first "[[{" through the
            // last "}]]". For example, with "[[{" at index 20 and "}]]" at index 50, 38 characters
            // are removed from index 15, which ends just after "}]]". The cut happens only when
            // both markers are found.
            int startIndex = responseData.IndexOf("[[{");
            int endIndex = responseData.LastIndexOf("}]]");
            if (startIndex != -1 && endIndex != -1)
            {
                responseData = responseData.Remove(startIndex - 5, (endIndex - startIndex) + 8);
            }
            if (responseData != null && responseData != "[]")
            {
                JsonData temp = JsonMapper.ToObject(responseData);
                // The remaining text must be a JSON object with a physic_path field. Each doubled
                // backslash in it becomes "/", so a path written as a\\b comes out as a/b.
                string physicPath = temp["physic_path"].ToString().Replace("\\\\", "/");

                UnityAction<string, string> callBack = GetArg<UnityAction<string, string>>(args, 0);
                string subjectToolType = GetArg<string>(args, 1);
                if (callBack == null) return;
                callBack(physicPath, subjectToolType);
            }
        }
        /// <summary>
        /// 加载vr场景资源
        /// </summary>
        /// <param name="category"></param>
        /// <param name="call"></param>
        /// <param name="startNum"></param>
        /// <param name="count"></param>
        /// <param name="words"></param>
        public string OnLoadVLRes(string category, UnityAction<string> call, int startNum = 0, int count = 20, string words = "")
        {
            // The VL resource format is filled in the order offset, count, words, category.
            string url = string.Format(UrlManager.GetCsUrl(UrlManager.CsUriType.VL_Resource), startNum, count, words, category);
            // This shares the in-flight list, the cache and the response handler with
            // OnLoad3DModelList, so the same rules apply. A URL already in flight is dropped, and
            // a cached URL is answered at once.
            if (!_model3DRequestLsit.Contains(url))
            {
                _model3DRequestLsit.Add(url);
                if (dicCacheResourceJson.ContainsKey(url))
                {
                    _model3DRequestLsit.Remove(url);
                    if (call != null)
                    {
                        call(dicCacheResourceJson[url]);
                    }
                    return url;
                }
                NetworkRequest task = new NetworkRequest(EspHost, url, ThreeDModelListCallBack);
                NetworkTask newTask = task.Connect(url, call);
                AddTask(newTask, url);
            }
            // The URL is returned on every path, including a dropped duplicate, so callers can use
            // it as a key for the request.
            return url;
        }
        /// <summary>
        /// 获取三D动画素材
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="call"></param>
        /// <param name="startNum"></param>
        /// <param name="count"></param>
        /// <param name="words"></param>
        public string OnLoadThreedAnimation(string identifier, UnityAction<string> call, int startNum = 0, int count = 20, string words = "")
        {
            // The format receives offset, count and identifier. The words parameter does not enter
            // the URL.
            string url = string.Format(UrlManager.GetCsUrl(UrlManager.CsUriType.ThreeDModelAni), startNum, count, identifier);
            NetworkRequest task = new NetworkRequest(EspHost, url, ThreeDAniCallBack);
            // This task is not recorded with AddTask, so StopNetworkRequest does not cancel it,
            // and its replies are not cached.
            NetworkTask newTask = task.Connect(url, call);
            return url;
        }
        /// <summary>
        /// 三维动画资源回调
        /// </summary>
        /// <param name="request"></param>
        /// <param name="args"></param>
        void ThreeDAniCallBack(HTTPRequest request, object[] args)
        {
            string url = GetArg<string>(args, 0);
            string responseData = System.Text.Encoding.UTF8.GetString(request.Response.Data);
            // The callback is made only when the body contains an "items" key and is not an empty
            // array. Any other reply is dropped without notice.
            if (responseData != null && responseData != "[]" && responseData.Contains("\"items\""))
            {
                UnityAction<string> callBack = GetArg<UnityAction<string>>(args, 1);
                if (callBack != null)
                {
                    callBack(responseData);
                }
            }
        }
        /// <summary>
        /// 获取生字卡下载的音标文件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="identifier"></param>
        /// <param name="call"></param>
        public void OnLoadWordCardDownloadInfo(string url, string identifier, UnityAction<string, string> call)
        {
            // The three download-info methods differ only in name. Each sends the given URL to
            // EspHost and tags the reply with identifier for DownloadInfoCallBack.
            NetworkRequest task = new NetworkRequest(EspHost, url, DownloadInfoCallBack);
            task.Connect(identifier, call);
        }
        /// <summary>
        /// 获取习题下载文件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="identifier"></param>
        /// <param name="call"></param>
        public void OnLoadQuestionDownloadInfo(string url, string identifier, UnityAction<string, string> call)
        {
            NetworkRequest task = new NetworkRequest(EspHost, url, DownloadInfoCallBack);
            task.Connect(identifier, call);
        }
        /// <summary>
        /// 加载趣味习题资源素材
        /// </summary>
        /// <param name="url"></param>
        /// <param name="identifier"></param>
        /// <param name="call"></param>
        public void OnLoadGameQuestionDownloadInfo(string url, string identifier, UnityAction<string, string> call)
        {
            NetworkRequest task = new NetworkRequest(EspHost, url, DownloadInfoCallBack);
            task.Connect(identifier, call);
        }
        /// <summary>
        /// 下载音标文件的回调
        /// </summary>
        /// <param name="request"></param>
        /// <param name="args"></param>
        void DownloadInfoCallBack(HTTPRequest request, object[] args)
        {
            string responseData = System.Text.Encoding.UTF8.GetString(request.Response.Data);
            if (responseData != null && responseData != "[]")
            {
                JsonData temp = JsonMapper.ToObject(responseData);
                // The access URL is handed on only once archive_state is "ready". A reply in any
                // other state produces no callback, so a caller waiting for readiness must ask
                // again.
                if (temp.ContainsKey("archive_state") && temp["archive_state"].ToString() == "ready")
                {
                    if (temp.ContainsKey("access_url"))
                    {
                        UnityAction<string, string> callBack = GetArg<UnityAction<string, string>>(args, 1);
                        if (callBack != null)
                        {
                            // The callback gets the access URL first and the identifier second,
                            // the reverse of the order given to Connect.
                            callBack(temp["access_url"].ToString(), GetArg<string>(args, 0));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 加载缩略图
        /// </summary>
        /// <param name="path"></param>
        /// <param name="fileNamepath"></param>
        /// <param name="callBack"></param>
        public void LoadThumbnail(string path, string fileNamepath, Action<string, byte[]> callBack)
        {
            // The handler passes back fileNamepath from the closure with the raw response bytes.
            // The body is not decoded as text, so image data arrives unchanged.
            NetworkRequest task = new NetworkRequest(ContentHost, path, (response, args) =>
            {
                string responseData = fileNamepath;
                Action<string, byte[]> _callBack = GetArg<Action<string, byte[]>>(args, 0);
                if (_callBack == null) return;
                _callBack(responseData, response.Response.Data);
            });
            task.Connect(callBack, fileNamepath);
        }

        /// <summary>
        /// 停止网络请求  切换章节的时候
        /// </summary>
        public void StopNetworkRequest()
        {
            // Only tasks recorded by AddTask are stopped, which are those from OnLoad3DModelList
            // and OnLoadVLRes. Each running one has its URL removed from the in-flight list, so
            // the same list can be requested again. The cache is left as it is.
            foreach (var item in _taskList)
            {
                if (item.Value.Running)
                {
                    item.Value.Stop();
                    if (_model3DRequestLsit.Contains(item.Key))
                    {
                        _model3DRequestLsit.Remove(item.Key);
                    }
                }
            }
            // Entries whose tasks had already finished are dropped here as well, so the map starts
            // empty for the next chapter.
            _taskList.Clear();
        }

        T GetArg<T>(object[] args, int index)
        {
            // The value is returned only when the slot exists and holds a T. A missing, null or
            // differently typed slot gives default(T): null for delegates and strings, and the
            // first member (Image) for RESOURCE_MEDIA_TYPE.
            if (args != null && args.Length > index && args[index] != null && args[index] is T)
            {
                return (T)args[index];
            }
            else
            {
                return default(T);
            }
        }




        #region ↓ 资源中心相关 ↓

        /// <summary>
        /// 登录数据
        /// </summary>
        public LoginData _loginData;

        #region 静默登录
        /// <summary>
        /// 静默登录
        /// </summary>
        /// <param name="loginSuccessCall">登录成功回调</param>
        /// <param name="loginFailCall">登录失败的回调</param>
        public void SilnetLogin(Action loginSuccessCall, Action loginFailCall = null)
        {
            string userName = EltaTix.UI.ChapterEditor.ContentUrlManager._loginName;
            string Password = EltaTix.UI.ChapterEditor.ContentUrlManager._password;
            string orgName = EltaTix.UI.ChapterEditor.ContentUrlManager._organization;
            // The user-center host version and environment are set before the login call, and the
            // login request uses them.
            LoginModule.Instance.SetUCHost(LoginModule.UCHostVersion.v1_0, LoginModule.UCHostEnvironment.PROD);
            LoginModule.Instance.CLoginS(userName, Password, orgName,
                logindata =>
                {
                    // The stored login data is what later Authorization headers are signed with,
                    // so signed requests should be made after this success callback runs.
                    _loginData = logindata;
                    loginSuccessCall?.Invoke();
                }
                ,
                (request, arg) =>
                {
                    // The fail callback runs only when the request did not reach the Finished
                    // state. A finished request that arrives here calls neither callback.
                    if (request.State != HTTPRequestStates.Finished)
                    {
                        loginFailCall?.Invoke();
                    }
                });
        }
        /// <summary>
        /// 获取包分类里面的目录
        /// </summary>
        /// <param name="tagId"></param>
        /// <param name="callBack"></param>
        public void LoadThreeModeDatasNew(string tagId, UnityAction<string> callBack, int page = 1, int size = 20, string words = "")
        {
            // The template ends with "&". For example, tagId "T", page 2, size 20 and empty words
            // give "...&tag_id=T&page=2&size=20&words=&".
            string url = EltaTix.UI.ChapterEditor.ContentUrlManager._modelCategoryResourcesUrl + "&tag_id={0}&page={1}&size={2}&words={3}&";
            words = UnityEngine.Networking.UnityWebRequest.EscapeURL(words, System.Text.Encoding.UTF8);
            url = string.Format(url, tagId, page, size, words);
            // The signature is made after formatting, so it covers the final URL including the
            // escaped words.
            string Authorization = LoginModule.Instance.GetLoginSHeader(_loginData, HTTPMethods.Get, url, EltaTix.UI.ChapterEditor.ContentUrlManager._modelHost);

            NetworkRequest task = new NetworkRequest(EltaTix.UI.ChapterEditor.ContentUrlManager._modelHost, url, CommonCallback);
            string currLanguage = SylaTec.MultiLanguageDef.CurrentLanguage;
            if (!string.IsNullOrEmpty(currLanguage))
            {
                task.Headers.Add("language", currLanguage);
            }
            task.Headers.Add("Authorization", Authorization);
            task.onRequestFinishedError = CommonCallBackError;
            task.Connect(callBack);
        }
        /// <summary>
        /// 三维素材全文检索
        /// </summary>
        /// <param name="tagId"></param>
        /// <param name="callBack"></param>
        /// <param name="page"></param>
        /// <param name="size"></param>
        /// <param name="words"></param>
        /// <returns></returns>
        public int LoadThreeModeSearchKey(string tagId, UnityAction<string> callBack, int page = 1, int size = 5, string words = "")
        {
            string url = EltaTix.UI.ChapterEditor.ContentUrlManager._modelCategoryResourcesUrl;
            // tag_id is added only for a non-empty tagId, so an empty one searches across all
            // tags.
            if (!string.IsNullOrEmpty(tagId))
            {
                url += "&tag_id=" + tagId;
            }
            url += "&page={0}&size={1}&words={2}";
            words = UnityEngine.Networking.UnityWebRequest.EscapeURL(words, System.Text.Encoding.UTF8);
            // The URL is finished before it is signed, keeping the Authorization header valid for
            // the exact request.
            url = string.Format(url, page, size, words);
            string Authorization = LoginModule.Instance.GetLoginSHeader(_loginData, HTTPMethods.Get, url, EltaTix.UI.ChapterEditor.ContentUrlManager._modelHost);
            NetworkRequest task = new NetworkRequest(EltaTix.UI.ChapterEditor.ContentUrlManager._modelHost, url, CommonCallback);
            string currLanguage = SylaTec.MultiLanguageDef.CurrentLanguage;
            if (!string.IsNullOrEmpty(currLanguage))
            {
                task.Headers.Add("language", currLanguage);
            }
            task.Headers.Add("Authorization", Authorization);
            task.onRequestFinishedError = CommonCallBackError;
            task.Connect(callBack);
            // The task's hash code is returned as a handle. A caller can compare it with a later
            // search to tell which request a reply belongs to.
            return task.GetHashCode();
        }
        /// <summary>
        /// 按多个guids获取包领域标签名称
        /// </summary>
        /// <param name="guids"></param>
        /// <param name="callBack"></param>
        public void LoadThreeModeOtherInfo(List<string> guids, UnityAction<string> callBack)
        {
            string host = LifecycleHost;
            System.Text.StringBuilder build = new System.Text.StringBuilder();
            foreach (string guid in guids)
            {
                // Each guid becomes a repeated rid parameter, so ["a","b"] produces
                // "&rid=a&rid=b". An empty list requests no rids.
                build.Append("&").Append("rid=").Append(guid);
            }
            string url = string.Format("/v0.6/assets/list?custom=ppts&include=TI,LC,CG{0}&global_lang=zh-CN", build.ToString());
            NetworkRequest task = new NetworkRequest(host, url, CommonCallback);
            Debug.Log("LoadThreeModeOtherInfo->" + task.host + task.url);
            task.onRequestFinishedError = CommonCallBackError;
            task.Connect(callBack);
        }
        /// <summary>
        /// 搜索联想词查询
        /// </summary>
        /// <param name="words"></param>
        /// <param name="callBack"></param>
        /// <param name="limit"></param>
        /// <returns></returns>
        public int OnSearchAssoicate(string words, UnityAction<string> callBack, int limit = 3)
        {
            words = UnityEngine.Networking.UnityWebRequest.EscapeURL(words, System.Text.Encoding.UTF8);
            string host = PptServiceHost;
            // The query asks for the first limit suggestions, starting at offset 0, with the total
            // count included.
            string url = string.Format("/v0.1/visitor/searchkeys?key={0}&$offset=0&$limit={1}&$count=true&os_type=4", words,limit);
            NetworkRequest task = new NetworkRequest(host, url, CommonCallback);
            task.Headers.Add("orgname", "v_org_k12_prod");
            Debug.Log("searchAssoicate:" + task.host + task.url);
            task.Connect(callBack);
            // Returns the task's hash code as a handle, as LoadThreeModeSearchKey does.
            return task.GetHashCode();
        }

        /// <summary>
        /// 基本习题详情
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="callBack"></param>
        public void LoadeBaseExercisesInfo(string guid, UnityAction<string> callBack)
        {
            string host = LifecycleHost;
            // Looks up one question by rid on the lifecycle host. Errors send "StatusCode:-1" to
            // the same callback.
            string url = string.Format("/v0.6/questions/list?custom=ppts&include=TI,LC,CG&rid={0}&global_lang=zh-CN", guid);
            NetworkRequest task = new NetworkRequest(host, url, CommonCallback);
            task.onRequestFinishedError = CommonCallBackError;
            task.Connect(callBack);
        }

        /// <summary>
        /// 趣味习题详情
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="callBack"></param>
        public void LoadeColorfulExercisesInfo(string guid, UnityAction<string> callBack)
        {
            string host = LifecycleHost;
            // Same shape as the basic exercise lookup, but for the courseware objects endpoint.
            string url = string.Format("/v0.6/coursewareobjects/list?custom=ppts&include=TI,LC,CG&rid={0}&global_lang=zh-CN", guid);
            NetworkRequest task = new NetworkRequest(host, url, CommonCallback);
            task.onRequestFinishedError = CommonCallBackError;
            task.Connect(callBack);
        }

        #endregion


        /// <summary>
        /// 对取到的数据做预处理，目前原样返回
        /// </summary>
        /// <param name="strIn"></param>
        /// <returns></returns>
        public static string JsonDataHandler(string strIn)
        {
            // 构造正则表达式 ':\s*null\s*' 
            Regex re = new Regex(":\\s*null\\s*");
            return strIn;
        }


        void AddTask(NetworkTask task, string taskID)
        {
            // An empty key is not recorded, so such a task cannot be stopped by
            // StopNetworkRequest.
            if (string.IsNullOrEmpty(taskID))
            {
                return;
            }
            // A key that is already present has its old task stopped (if still running) and
            // removed first. This keeps one task per URL and stops Add from throwing on a
            // duplicate key.
            if (_taskList.ContainsKey(taskID))
            {
                RemoveTask(taskID);
            }
            _taskList.Add(taskID, task);
        }

        void RemoveTask(string taskID)
        {
            if (_taskList.ContainsKey(taskID))
            {
                // The task is stopped only while it is running; a finished task is just removed
                // from the map.
                if (_taskList[taskID].Running)
                {
                    _taskList[taskID].Stop();
                }
                _taskList.Remove(taskID);
            }
        }

        #endregion
    }
}
