/*
 * Keeps one shared facade over the resource services: it reads the NDR and CS hosts from a JSON
 * file under streaming assets (or takes them as arguments), holds the current user ID and MAC
 * token, and turns caller requests into calls on NDRRequestInterface, CSRequestInterface,
 * ResourceApi, ResUploadMgr and the task managers, answering through delegate callbacks. A
 * config-based Init must succeed before requests are made, because it pushes the hosts into the
 * request interfaces and subscribes to token updates. The stored user ID gates uploads and
 * resource creation. Create and update paths register a ResTaskID with ResTaskMgr, which
 * StopAllUploadTask clears to interrupt running uploads, and most query methods check paging, cap
 * page size at 500 and build filter strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using UnityEngine;
using ResTransfer.Common.HttpClient;
using ResTransfer.Common.RequestInterface;
using ResTransfer.TaskMgr;

using ResTransfer.RequestInterface;
using ResTransfer.RequestService;
using ResTransfer.Upload;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;

using ResTransfer.UserCenter;
using ResTransfer.HttpClient.NDRHttpClient;
using ResTransfer.HttpClient.QUANONEXHttpClient;
using Context;

namespace ResTransfer
{
    /// <summary>
    /// One instance exists per process, reached through the static Instance property. The private
    /// constructor blocks any other construction, so every caller shares the same hosts, user ID
    /// and progress table.
    /// </summary>
    public class ResTransferCompontent
    {
        /// <summary>
        /// Created lazily on the first Instance read and kept in a static field for the rest of the
        /// process, so state set by Init persists for all later callers.
        /// </summary>
        private static ResTransferCompontent instance;

        /// <summary>
        /// Base URL of the NDR service, ending in '/' once CheckPathOrUrl has run. It is written
        /// only by the Init overloads and SetNDRHost, and those also hand it to
        /// NDRRequestInterface.SetHost, so the field and the request interface stay in step only
        /// when the host changes through those methods.
        /// </summary>
        private string m_strNDRHost = string.Empty;
        /// <summary>
        /// Base URL of the CS service, kept with a trailing '/'. Besides going to
        /// CSRequestInterface.SetHost, it is the prefix GetURLByFilePath builds on.
        /// </summary>
        private string m_strCSHost = string.Empty;
        /// <summary>
        /// ID of the current user. It stays empty until SetMacToken, ChangeToken or a successful
        /// Login sets it. UploadFileToCS and every CreateResource overload check it before doing
        /// work, and it is passed as the owner ID to ResourceApi and ResUploadMgr calls.
        /// </summary>
        private string m_strUserID = string.Empty;
        /// <summary>
        /// Stored by the obsolete Init and by SetUCHost and read back only by GetUCHost; no request
        /// built in this class uses it.
        /// </summary>
        private string m_strUCHost = string.Empty;
        private string m_CachePath = string.Empty;
        /// <summary>
        /// Progress callbacks keyed by download ID. GetResPreviewFile and GetResourceFile add
        /// entries. OnComponentUpdate calls each non-null entry and sets it to null, rather than
        /// removing it, once GetDownloadProgress reports 1 or more.
        /// </summary>
        private Dictionary<string, Action<DownloadProgress>> progressDic = new Dictionary<string, Action<DownloadProgress>>();
        private Dictionary<string, string> FileDic = new Dictionary<string, string>();

        /// <summary>
        /// Guards against repeated initialization. The obsolete Init sets it at its start, so even
        /// a call that ends in the cache-path error counts as done. The config-based overloads set
        /// it only after every step has succeeded, so a failed attempt can be retried.
        /// </summary>
        private bool m_bIsInit = false;

        [Obsolete("下载业务不再支持，该接口失效")]
        public string GetCachePath()
        {
            return m_CachePath;
        }

        /// <summary>
        /// The first read creates the instance and later reads return the same object; nothing here
        /// resets it.
        /// </summary>
        public static ResTransferCompontent Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ResTransferCompontent();
                }
                return instance;
            }
        }

        /// <summary>
        /// Does no setup of its own: fields start from their initializers, and hosts, the token
        /// listener and the token are applied only by the Init and Set methods.
        /// </summary>
        private ResTransferCompontent()
        {
        }

        //监听token更新
        private const string ChangeTokenMessage = "OnUserInfoUpdate";
        /// <summary>
        /// Subscribes ChangeToken to the 'OnUserInfoUpdate' message through MessageHelper. Only the
        /// config-based Init overloads call it, after a successful setup, and the m_bIsInit guard
        /// keeps a second Init from subscribing the handler again.
        /// </summary>
        private void AddListenerTokenChange()
        {
            MessageHelper.AddListener(ChangeTokenMessage, new MessageHandler(ChangeToken));
        }

        /// <summary>
        /// Rebuilds the platform token from the user info stored in the application context bundle
        /// and applies it the same way SetMacToken does: it updates m_strUserID, hands the token to
        /// UCManager and seeds NetworkTime with the token's server time. It runs whenever the
        /// user-info message fires, so token refreshes reach uploads without an explicit
        /// SetMacToken call.
        /// </summary>
        private void ChangeToken()
        {
            // The 'as' cast yields null when GetBundle returns something other than a
            // Context.Bundle. The early return below then leaves the current token and user ID
            // untouched.
            var bundle = ((Context.Context)Context.ApplicationContext.Instance).GetBundle() as Context.Bundle;

            if (bundle == null)
                return;

            // Values are read by their full 'UserInfo.*' keys. Four of them feed the UcMacToken
            // constructor, the refresh token is set separately, and the name is used only in the
            // log line.
            var accessToken = bundle.GetValue<string>("UserInfo.AccessToken");
            var macKey = bundle.GetValue<string>("UserInfo.MacKey");
            string refreshToken = bundle.GetValue<string>("UserInfo.RefreshToken");
            var serverTime = bundle.GetValue<DateTime>("UserInfo.ServerTime");
            var userId = bundle.GetValue<string>("UserInfo.UserId");
            var userName = bundle.GetValue<string>("UserInfo.UserName");

            Debug.Log(string.Format("[RestranformToken]  serverTime={0}, userId={1}, userName={2}", serverTime, userId, userName));

            // The constructor takes access token, server time, MAC key and user ID in that order;
            // the refresh token has no constructor slot and is assigned as a property afterwards.
            var tokenInfo = new UcMacToken(accessToken, serverTime, macKey, userId);
            tokenInfo.RefreshToken = refreshToken;

            // m_strUserID comes from tokenInfo.UserId, so the upload and create guards see the new
            // user as soon as this handler has run.
            m_strUserID = tokenInfo.UserId;
            UCManager.Instance.SetUcMacToken(tokenInfo);
            NetworkTime.Init(tokenInfo.ServerTime);

        }

        /// <summary>
        /// 业务组件初始化
        /// </summary>
        /// <param name="strNDRHost">NDR服务器地址或者传入argData.fileList文件本地地址</param>
        /// <param name="strCSHost">CS服务器地址</param>
        /// <param name="strUCHost">UC服务器地址</param>
        /// <param name="strUserName">用户ID</param>
        /// <param name="strPwd">密码</param>
        /// <param name="strCachePath">缓存地址</param>
        /// <param name="finished">完成回调，返回用户ID</param>
        [Obsolete("该接口不建议使用，请使用另一个初始化接口")]
        public void Init(string strNDRHost, string strCSHost, string strUCHost, string strUserName, string strPwd, string strCachePath, CompoentInitFinished finished = null)
        {
            // 防止多次初始化
            if (m_bIsInit)
            {
                // A repeated call does no work and reports empty strings to finished, so the
                // caller cannot tell it apart from a fresh init without a login.
                if (finished != null)
                    finished(string.Empty, "");
                return;
            }
            m_bIsInit = true;

            m_strNDRHost = CheckPathOrUrl(strNDRHost);
            m_strCSHost = CheckPathOrUrl(strCSHost);
            m_strUCHost = CheckPathOrUrl(strUCHost);
            strCachePath = CheckPathOrUrl(strCachePath);

            //配置网络并发数
            ServicePointManager.FindServicePoint(new System.Uri(m_strNDRHost)).ConnectionLimit = 5;
            // The request interfaces keep the host statically, so after this call every NDR and CS
            // request uses these addresses. The connection limit of 5 is set per host URI, and new
            // Uri throws UriFormatException for a host that is not an absolute URI.
            ResTransfer.Common.RequestInterface.NDRRequestInterface.SetHost(this.m_strNDRHost);
            ServicePointManager.FindServicePoint(new System.Uri(this.m_strCSHost)).ConnectionLimit = 5;
            ResTransfer.RequestInterface.CSRequestInterface.SetHost(this.m_strCSHost);

            //若缓存地址为空则返回错误码
            if (string.IsNullOrEmpty(strCachePath))
            {
                if (finished != null)
                    finished("", "缓存目录不能为空");
                return;
            }
            //跟据传入参数登陆并保存用户ID
            if (!string.IsNullOrEmpty(strUserName))
            {
                // With a user name, the outcome comes from Login's callback, which delivers the
                // user ID on success and the error text otherwise.
                Login(strUserName, strPwd, finished);
            }
            else
            {
                // Without a user name, init ends here with an empty ID and an empty error, and
                // m_strUserID is left as it was.
                if (finished != null)
                    finished("", "");
            }
        }


        /// <summary>
        /// 业务组件初始化
        /// </summary>
        /// <param name="cachePath">缓存地址</param>
        /// <param name="token">登录平台参数</param>
        /// <returns>是否初始化成功</returns>
        public bool Init(string cachePath, UcMacToken token = null)
        {

            // 防止多次初始化
            if (m_bIsInit)
            {
                // Already initialized: it only logs a warning and reports success.
                Debug.LogWarning("ResTransferCompontent 已被初始化");
                // On this early return the token argument is not applied, so after the first init
                // SetMacToken is the way to change the token.
                return true;
            }

            //读取配置文件

            var strFilePath = "ResTransferCompontent/ResManagerConfig.json";

            if (Application.platform == RuntimePlatform.Android)
            {
              
                WWW www = new WWW("jar:file://" + Application.dataPath + "!/assets/" + strFilePath);
                // The loop polls isDone with no yield, so Init blocks the calling thread until WWW
                // has finished reading the file.
                do
                {

                } while (!www.isDone);


                // JObject.Parse sits outside the try block, so malformed JSON or an empty read
                // throws out of Init instead of producing a false return.
                var config = JObject.Parse(www.text);
                try
                {
                    this.m_strNDRHost = config["NdrHost"].ToString();
                    this.m_strCSHost = config["CsHost"].ToString();
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex.Message);
                    Debug.LogError("读取配置文件失败");
                    return false;
                }
                Debug.Log("cs = " + this.m_strCSHost + "  ndr = " + this.m_strNDRHost);
            }
            else
            {
                // On other platforms the file is an ordinary file under streamingAssetsPath and is
                // read synchronously as UTF-8. If it is absent, Init logs the full path and
                // returns false.
                var _strFilePath = Application.streamingAssetsPath + "/" + strFilePath;
                if (File.Exists(_strFilePath))
                {
                    var config = JObject.Parse(File.ReadAllText(_strFilePath, Encoding.UTF8));
                    try
                    {
                        this.m_strNDRHost = config["NdrHost"].ToString();
                        this.m_strCSHost = config["CsHost"].ToString();
                    }
                    catch (System.Exception ex)
                    {
                        Debug.LogError(ex.Message);
                        Debug.LogError("读取配置文件失败");
                        return false;
                    }
                }
                else
                {
                    Debug.LogError(_strFilePath + " is not exist");
                    return false;
                }
            }
            // Keys that exist but hold empty strings get through the try block, so this check is
            // what rejects them.
            if (string.IsNullOrEmpty(this.m_strNDRHost) || string.IsNullOrEmpty(this.m_strCSHost))
            {
                Debug.LogError("配置文件参数读取失败");
                return false;
            }

            // Normalization comes after the emptiness check because CheckPathOrUrl would turn an
            // empty string into '/', which would hide the error.
            m_strNDRHost = CheckPathOrUrl(m_strNDRHost);
            m_strCSHost = CheckPathOrUrl(m_strCSHost);


            //配置网络并发数
            ServicePointManager.FindServicePoint(new System.Uri(m_strNDRHost)).ConnectionLimit = 5;
            // From here on, requests go to the configured hosts. Each host's connection limit is
            // set to 5 before its SetHost call.
            ResTransfer.Common.RequestInterface.NDRRequestInterface.SetHost(m_strNDRHost);
            ServicePointManager.FindServicePoint(new System.Uri(this.m_strCSHost)).ConnectionLimit = 5;
            ResTransfer.RequestInterface.CSRequestInterface.SetHost(this.m_strCSHost);

            // Token updates are subscribed only after configuration has succeeded, so a failed
            // Init leaves no listener behind and a retry does not add a second one.
            AddListenerTokenChange();

            if (token != null)
            {
                // An optional token is applied through SetMacToken, which sets m_strUserID.
                // Without one, the user ID waits for the 'OnUserInfoUpdate' message or an explicit
                // SetMacToken call.
                SetMacToken(token);
            }

            // Set last, so every false return above leaves the component uninitialized and Init
            // may be called again.
            m_bIsInit = true;

            return true;
        }

        /// <summary>
        /// 业务组件初始化
        /// </summary>
        /// <returns>是否初始化成功</returns>
        public bool Init()
        {
            // 防止多次初始化
            if (m_bIsInit)
            {
                Debug.LogWarning("ResTransferCompontent 已被初始化");
                return true;
            }
            //读取配置文件
           
            var strFilePath = "ResTransferCompontent/ResManagerConfig.json";

            // This is the same config loading as in the token overload, including the blocking WWW
            // read on Android, so changes to config keys or paths have to be made in both places.
            if (Application.platform == RuntimePlatform.Android)
            {
                WWW www = new WWW("jar:file://" + Application.dataPath + "!/assets/" + strFilePath);
                do
                {

                } while (!www.isDone);


                var config = JObject.Parse(www.text);
                try
                {
                    this.m_strNDRHost = config["NdrHost"].ToString();
                    this.m_strCSHost = config["CsHost"].ToString();
                }
                catch (System.Exception ex)
                {
                    Debug.LogError(ex.Message);
                    Debug.LogError("读取配置文件失败");
                    return false;
                }
                Debug.Log("cs = " + this.m_strCSHost + "  ndr = " + this.m_strNDRHost);
            }
            else
            {
                var _strFilePath = Application.streamingAssetsPath + "/" + strFilePath;
                if (File.Exists(_strFilePath))
                {
                    var config = JObject.Parse(File.ReadAllText(_strFilePath, Encoding.UTF8));
                    try
                    {
                        this.m_strNDRHost = config["NdrHost"].ToString();
                        this.m_strCSHost = config["CsHost"].ToString();
                    }
                    catch (System.Exception ex)
                    {
                        Debug.LogError(ex.Message);
                        Debug.LogError("读取配置文件失败");
                        return false;
                    }
                }
                else
                {
                    Debug.LogError(_strFilePath + " is not exist");
                    return false;
                }
            }
            // As in the other overload, empty values are rejected before CheckPathOrUrl can turn
            // them into '/'.
            if (string.IsNullOrEmpty(this.m_strNDRHost) || string.IsNullOrEmpty(this.m_strCSHost))
            {
                Debug.LogError("配置文件参数读取失败");
                return false;
            }

            m_strNDRHost = CheckPathOrUrl(this.m_strNDRHost);
            m_strCSHost = CheckPathOrUrl(this.m_strCSHost);

            //配置网络并发数
            ServicePointManager.FindServicePoint(new System.Uri(m_strNDRHost)).ConnectionLimit = 5;
            ResTransfer.Common.RequestInterface.NDRRequestInterface.SetHost(this.m_strNDRHost);
            ServicePointManager.FindServicePoint(new System.Uri(this.m_strCSHost)).ConnectionLimit = 5;
            ResTransfer.RequestInterface.CSRequestInterface.SetHost(this.m_strCSHost);

            // This overload applies no token, so the user ID arrives only through the message or a
            // later SetMacToken call.
            AddListenerTokenChange();

            // Set only after success, so a failed attempt can be repeated.
            m_bIsInit = true;

            return true;
        }

        /// <summary>
        /// 设置NRD端的地址
        /// </summary>
        /// <param name="strNDRHost"></param>
        public void SetNDRHost(string strNDRHost)
        {
            // Null or empty input is ignored and the previous host stays in effect. Otherwise the
            // new host replaces the one NDRRequestInterface uses for every later request.
            if (!string.IsNullOrEmpty(strNDRHost))
            {
                m_strNDRHost = CheckPathOrUrl(strNDRHost);
                //配置网络并发数
                ServicePointManager.FindServicePoint(new System.Uri(m_strNDRHost)).ConnectionLimit = 5;
                ResTransfer.Common.RequestInterface.NDRRequestInterface.SetHost(this.m_strNDRHost);
            }
        }
        /// <summary>
        /// 设置CS服务端的地址
        /// </summary>
        /// <param name="strCSHost"></param>
        public void SetCSHost(string strCSHost)
        {
            // The CS host follows the same rule as SetNDRHost: empty input keeps the current
            // value, and a new value also raises the connection limit for that URI to 5.
            if (!string.IsNullOrEmpty(strCSHost))
            {
                m_strCSHost = CheckPathOrUrl(strCSHost);
                //配置网络并发数
                ServicePointManager.FindServicePoint(new System.Uri(this.m_strCSHost)).ConnectionLimit = 5;
                ResTransfer.RequestInterface.CSRequestInterface.SetHost(this.m_strCSHost);
            }
        }
        /// <summary>
        /// 设置Uc服务端的地址
        /// </summary>
        /// <param name="strUCHost"></param>
        [Obsolete("该接口不再支持")]
        public void SetUCHost(string strUCHost)
        {
            if (!string.IsNullOrEmpty(strUCHost))
            {
                // Only the field changes; the value comes back through GetUCHost and is used by no
                // request here.
                m_strUCHost = CheckPathOrUrl(strUCHost);

            }
        }

        /// <summary>
        /// 设置登录平台参数
        /// </summary>
        /// <param name="token"></param>
        public void SetMacToken(UcMacToken token)
        {
            // A null token is logged and ignored, so the previous user ID and token stay in place.
            if (token == null)
            {
                Debug.LogError("Token is null");
                return;
            }
            // Setting m_strUserID unlocks UploadFileToCS and CreateResource. UCManager receives
            // the token and NetworkTime is seeded from token.ServerTime, matching what ChangeToken
            // does for message-driven updates.
            m_strUserID = token.UserId;
            UCManager.Instance.SetUcMacToken(token);
            NetworkTime.Init(token.ServerTime);
        }
        /// <summary>
        /// 获取NDR服务器地址
        /// </summary>
        /// <returns></returns>
        public string GetNDRHost()
        {
            return m_strNDRHost;
        }
        /// <summary>
        /// 获取CS服务器地址
        /// </summary>
        /// <returns></returns>
        public string GetCSHost()
        {
            return m_strCSHost;
        }
        /// <summary>
        /// 获取Uc服务器地址
        /// </summary>
        /// <returns></returns>
        [Obsolete("该接口不再支持")]
        public string GetUCHost()
        {
            return m_strUCHost;
        }

        /// <summary>
        /// 数据组件线程必须在主线程里
        /// </summary>
        [Obsolete("此接口失效，请直接获取")]
        public void OnComponentUpdate()
        {
            // The keys are copied first so that assigning progressDic[id] inside the loop does not
            // disturb an enumeration over the dictionary itself.
            var keyList = new List<string>(progressDic.Keys);
            foreach (var id in keyList)
            {
                var action = progressDic[id];
                if (action != null)
                {
                    {
                        // DownloadProgress receives a lambda rather than a number, so
                        // GetDownloadProgress is read only when the callback asks for the value.
                        // The foreach variable id is what the lambda captures for this entry.
                        action(new DownloadProgress(() => { return GetDownloadProgress(id); }));
                        if (GetDownloadProgress(id) >= 1 && progressDic.ContainsKey(id))
                        {
                            // A finished entry is set to null rather than removed, and the null
                            // check above then skips it on later updates.
                            progressDic[id] = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 用户登录
        /// </summary>
        /// <param name="strUserName">用户名</param>
        /// <param name="strPwd">密码</param>
        /// <param name="finished">完成回调，返回用户ID</param>
        [Obsolete("请使用平台登录模块进行登录操作")]
        public void Login(string strUserName, string strPwd, CompoentInitFinished finished)
        {
            // The password goes through UcClient.EncryptPassword before it reaches
            // UCManager.Login, and the four null arguments are passed on as they are.
            strPwd = UcClient.EncryptPassword(strPwd);
            UCManager.Instance.Login(strUserName, strPwd, null, null, null, null, new UCManager.LoginFinished((UcUser ucUser, string strError) =>
            {
                if (ucUser != null)
                {
                    // On failure ucUser is null and the previous user ID is kept, so finished may
                    // receive an older ID together with the error text.
                    m_strUserID = ucUser.UserId;
                }
                finished(m_strUserID, strError);
            }));
        }

        /// <summary>
        /// 是否已登录
        /// </summary>
        /// <returns></returns>
        [Obsolete("登陆业务不再支持")]
        public bool IsLogin()
        {
            // Login state is inferred only from a non-empty user ID, which SetMacToken,
            // ChangeToken or Login set. No token validity is checked.
            if (string.IsNullOrEmpty(m_strUserID))
            {
                return false;
            }
            return true;
        }

        #region  下载业务

        public string GetURLByFilePath(string strFileServerPath)
        {
            string strFileUrl = m_strCSHost + "/v0.1/realUrl?path=/" + strFileServerPath.Substring(strFileServerPath.IndexOf("/") + 1);
            return strFileUrl;
        }


        /// <summary>
        /// 获取缩略图文件（强制下载,与时间戳无关）
        /// 数据中心组件调用服务
        /// </summary>
        /// <param name="strResourceID">传入固定条件的字符串数据</param>
        /// <param name="strSavePath">文件保存路径</param>
        /// <param name="finished">成功失败回调</param>
        /// <param name="progressAction">进度回调</param>
        /// <param name="isAlwaysDown">是否强制下载</param>
        /// <returns>调用后返回DownloadId key DownloadID</returns>
        [Obsolete("下载业务不再支持，请使用资源工厂下载")]
        public string GetResPreviewFile(string strResourceID, string strSavePath, GetResFileFinished finished = null, Action<DownloadProgress> progressAction = null, bool isAlwaysDown = false)
        {
            List<DownloadInfoData> ListData = new List<DownloadInfoData>();
            // The request is fixed to the SOURCE file type, the CROSS platform, no LOD and no
            // style, with a fixed Unity version string; only the caller's resource ID and save
            // path vary.
            DownloadInfoData infoData = new DownloadInfoData(strResourceID, strSavePath, ResFileType.SOURCE, ResPlatform.CROSS, ResLod.NONE, "U3D2017.4.5f1", ResStyle.NONE);
            ListData.Add(infoData);
            // The download ID comes from the DownloadInfoData and is the value returned, so the
            // caller can match it against the key of the progress callback.
            string strDownloadID = infoData.DownloadID;
            //获取列表文件信息,调用SDK CS服务组件
            Dictionary<string, string> dicFileList = new Dictionary<string, string>();
            Dictionary<string, string> dicAvailableTask = new Dictionary<string, string>();
            List<string> listGuids = new List<string>();
            //分类文件处理
            List<DownloadResult> listResult = new List<DownloadResult>();
            if (listResult.Count == 1 && finished != null)
            {
                finished(listResult[0]);
                return strDownloadID;
            }

            // The detail request reports two failures through finished: a failed lookup, with the
            // service's error message, and a resource whose preview dictionary is empty.
            Common.RequestInterface.NDRRequestInterface.GetResDetail(strResourceID, new GetResourceDetailFinished((ResourceInfoData retInfoData) =>
            {
                if (!retInfoData.IsSuccess)
                {
                    DownloadResult result = new DownloadResult(strDownloadID, strResourceID, "", retInfoData.ErrorMsg);
                    if (finished != null)
                        finished(result);
                    return;
                }
                if (retInfoData.preview.Count == 0)
                {
                    DownloadResult result = new DownloadResult(strDownloadID, strResourceID, "", "资源没有缩略图");
                    if (finished != null)
                        finished(result);
                    return;
                }
            }));

            if (progressAction != null)
            {
                // Registering under the download ID lets OnComponentUpdate invoke progressAction
                // on its later calls.
                progressDic[strDownloadID] = progressAction;
            }
            return strDownloadID;
        }

        /// <summary>
        /// 获取文件（强制下载,与时间戳无关）
        /// 数据中心组件调用服务
        /// </summary>
        /// <param name="inforData">下载信息</param>
        /// <param name="finished">成功失败回调</param>
        /// <param name="progressAction">进度回调</param>
        /// <param name="isAlwaysDown">是否强制下载</param>
        /// <returns>调用后返回DownloadId key DownloadID</returns>
        [Obsolete("下载业务不再支持，请使用资源工厂下载")]
        public string GetResourceFile(DownloadInfoData inforData, GetResFileFinished finished = null, Action<DownloadProgress> progressAction = null, bool isAlwaysDown = false)
        {
            List<DownloadInfoData> ListData = new List<DownloadInfoData>();
            ListData.Add(inforData);
            // The returned ID is the caller's own inforData.DownloadID, which is also used as the
            // key of the progress callback.
            string strDownloadID = inforData.DownloadID;
            //获取列表文件信息,调用SDK CS服务组件
            Dictionary<string, string> dicFileList = new Dictionary<string, string>();
            Dictionary<string, string> dicAvailableTask = new Dictionary<string, string>();
            List<string> listGuids = new List<string>();
            //分类文件处理
            List<DownloadResult> listResult = new List<DownloadResult>();
            if (listResult.Count == 1 && finished != null)
            {
                finished(listResult[0]);
                return strDownloadID;
            }
            //单资源下载

            Common.RequestInterface.NDRRequestInterface.GetResDetail(inforData.ResourceId, new GetResourceDetailFinished((ResourceInfoData retInfoData) =>
            {
                if (!retInfoData.IsSuccess)
                {
                    // A failed detail lookup is reported as the resource not existing, whatever
                    // error the service gave.
                    DownloadResult result = new DownloadResult(inforData.DownloadID, inforData.ResourceId, "", "资源不存在");
                    finished(result);
                    return;
                }
                string strFileTag = GetFileTag(inforData.FileType.ToString(), inforData.Platform, inforData.LodType, inforData.U3DVersion, inforData.StyleType);
            }));
            if (progressAction != null)
            {
                progressDic[strDownloadID] = progressAction;
            }
            return strDownloadID;
        }

        /// <summary>
        /// 获取文件URL（强制下载,与时间戳无关）
        /// 数据中心组件调用服务
        /// </summary>
        /// <param name="strURL">传入文件文件URL地址</param>
        /// <param name="strSavePath">文件保存路径</param>
        /// <param name="finished">成功失败回调</param>
        /// <param name="isAlwaysDown">是否强制下载</param>
        /// <returns>调用后返回DownloadId key DownloadID</returns>
        [Obsolete("下载业务不再支持，请使用资源工厂下载")]
        public string GetResFileByUrl(string strURL, string strSavePath, GetResFileFinished finished = null, bool isAlwaysDown = false)
        {
            // A new GUID is created on every call, so each call gets a distinct ID even for the
            // same URL.
            string DownloadID = Guid.NewGuid().ToString();
            if (string.IsNullOrEmpty(strURL))
            {
                // An empty or null URL is answered synchronously with a missing-parameter result
                // carrying that ID.
                DownloadResult result = new DownloadResult(DownloadID, strURL, "", "参数缺失");
                if (finished != null)
                    finished(result);
                return DownloadID;
            }


            return DownloadID;
        }

        /// <summary>
        /// 根据资源ID获取本地路径，该接口已失效
        /// </summary>
        [Obsolete("下载业务不再支持，请使用资源工厂下载")]
        public string GetResPathByID(string strResourceID)
        {
            return "";
        }

        /// <summary>
        /// 批量获取文件列表（强制下载,与时间戳无关）
        /// 数据中心组件调用服务
        /// </summary>
        /// <param name="ListData">下载信息列表</param>
        /// <param name="finished">成功失败回调</param>
        /// <param name="isAlwaysDown">是否强制下载</param>
        /// <returns>调用后返回DownloadId key DownloadID</returns>
        [Obsolete("下载业务不再支持，请使用资源工厂下载")]
        public Dictionary<string, string> GetResourceFiles(List<DownloadInfoData> ListData, GetResFilesFinished finished = null, bool isAlwaysDown = false)
        {
            Dictionary<string, string> dicFileList = new Dictionary<string, string>();
            Dictionary<string, string> dicAvailableTask = new Dictionary<string, string>();
            List<string> listGuids = new List<string>();
            //获取列表文件信息,调用SDK CS服务组件



            //分类文件处理
            List<DownloadResult> listResult = new List<DownloadResult>();
            if (listResult.Count == ListData.Count)
            {
                finished(listResult);
                return dicFileList;
            }
            GetResInfoListByGuids(listGuids, new GetResListFinished((ResListInfoData resList) =>
            {
                //任务分解
                if (!resList.IsSuccess || resList.listRes.Count == 0)
                {
                    // When the lookup fails or finds nothing, each pending task is turned into a
                    // not-found result. finished fires once the result count reaches the number of
                    // requested entries.
                    foreach (var task in dicAvailableTask)
                    {
                        DownloadResult result = new DownloadResult(task.Key, task.Value, "", "未找到该资源");
                        listResult.Add(result);

                        if (listResult.Count == ListData.Count)
                        {
                            finished(listResult);
                            return;
                        }
                    }

                }

                //资源不存在生成下载任务
                if (resList.listRes.Count != listGuids.Count)
                {
                    // When fewer resources come back than GUIDs were requested, the missing GUIDs
                    // are found by difference. Requesting [a, b, c] and receiving [a, c] adds one
                    // not-found result for b, with an empty download ID.
                    List<string> listTask = new List<string>();
                    for (int i = 0; i < resList.listRes.Count; i++)
                    {
                        ResourceInfoData tem = resList.listRes[i];
                        listTask.Add(tem.ResourceID);
                    }
                    List<string> ListTemp = new List<string>();
                    for (int i = 0; i < listGuids.Count; i++)
                    {
                        if (!listTask.Contains(listGuids[i]))
                        {
                            ListTemp.Add(listGuids[i]);
                        }
                    }
                    for (int i = 0; i < ListTemp.Count; i++)
                    {
                        DownloadResult result = new DownloadResult("", ListTemp[i], "", "未找到该资源");
                        listResult.Add(result);
                    }
                }
                for (int i = 0; i < resList.listRes.Count; i++)
                {
                    ResourceInfoData tem = resList.listRes[i];
                    for (int id = 0; id < ListData.Count; id++)
                    {
                        DownloadInfoData tempdata = ListData[id];
                        if (tempdata.ResourceId == tem.ResourceID)
                        {
                            string strFileTag = GetFileTag(tempdata.FileType.ToString(), tempdata.Platform, tempdata.LodType, tempdata.U3DVersion);
                        }
                    }
                }
            }));

            return dicFileList;
        }


        /// <summary>
        /// 批量获取文件列表（强制下载,与时间戳无关）
        /// 数据中心组件调用服务
        /// </summary>
        /// <param name="ListData">下载信息列表</param>
        /// <param name="localfinished">本地文件回调</param>
        /// <param name="finished">成功失败回调</param>
        /// <param name="isAlwaysDown">是否强制下载</param>
        /// <returns>调用后返回DownloadId key DownloadID</returns>
        [Obsolete("下载业务不再支持，请使用资源工厂下载")]
        public Dictionary<string, string> GetResourceFiles(List<DownloadInfoData> ListData, GetLocalResFilesFinished localfinished, GetResFilesFinished finished, bool isAlwaysDown = false)
        {
            //获取列表文件信息,调用SDK CS服务组件
            Dictionary<string, string> dicFileList = new Dictionary<string, string>();
            Dictionary<string, string> dicAvailableTask = new Dictionary<string, string>();
            List<string> listGuids = new List<string>();
            List<DownloadResult> listResult = new List<DownloadResult>();
            List<DownloadResult> listLocalResult = new List<DownloadResult>();



            //分类文件处理
            if (listResult.Count == ListData.Count)
            {
                finished(listResult);
                return dicFileList;
            }
            for (int i = 0; i < ListData.Count; i++)
            {
                string strFileTag = GetFileTag(ListData[i].FileType.ToString(), ListData[i].Platform, ListData[i].LodType, ListData[i].U3DVersion);
            }
            // localfinished is invoked synchronously with the local result list, before the remote
            // lookup is started.
            localfinished(listLocalResult);
            GetResInfoListByGuids(listGuids, new GetResListFinished((ResListInfoData Listres) =>
                {
                    //任务分解
                    if (!Listres.IsSuccess)
                    {
                        foreach (var task in dicAvailableTask)
                        {
                            DownloadResult result = new DownloadResult(task.Key, task.Value, "", "未找到该资源");
                            listResult.Add(result);
                            if (listResult.Count == ListData.Count)
                            {
                                finished(listResult);
                                return;
                            }
                        }

                    }

                    for (int i = 0; i < Listres.listRes.Count; i++)
                    {
                        ResourceInfoData tem = Listres.listRes[i];
                        for (int id = 0; id < ListData.Count; id++)
                        {
                            DownloadInfoData tempdata = ListData[id];
                            if (tempdata.ResourceId == tem.ResourceID)
                            {
                                string strFileTag = GetFileTag(tempdata.FileType.ToString(), tempdata.Platform, tempdata.LodType, tempdata.U3DVersion);
                            }
                        }
                    }
                    if (ListData.Count == 0)
                        return;

                    for (int i = 0; i < Listres.listRes.Count; i++)
                    {
                        ResourceInfoData tem = Listres.listRes[i];
                        for (int id = 0; id < ListData.Count; id++)
                        {
                            DownloadInfoData tempdata = ListData[id];
                            if (tempdata.ResourceId == tem.ResourceID)
                            {
                                string strFileTag = GetFileTag(tempdata.FileType.ToString(), tempdata.Platform, tempdata.LodType, tempdata.U3DVersion);
                            }
                        }
                    }
                }));

            return dicFileList;
        }

        /// <summary>
        /// 获取缩略图列表（强制下载，与时间戳无关）
        /// 数据中心组件调用服务
        /// </summary>
        /// <param name="ListData">下载信息列表</param>
        /// <param name="finished">成功失败回调</param>
        /// <param name="isAlwaysDown">是否强制下载</param>
        /// <returns>调用后返回DownloadId key DownloadID</returns>
        [Obsolete("下载业务不再支持，请使用资源工厂下载")]
        public Dictionary<string, string> GetResPreviewFiles(List<DownloadInfoData> ListData, GetResFilesFinished finished = null, bool isAlwaysDown = false)
        {
            //获取列表文件信息,调用SDK CS服务组件
            Dictionary<string, string> dicFileList = new Dictionary<string, string>();
            Dictionary<string, string> dicAvailableTask = new Dictionary<string, string>();
            List<string> listGuids = new List<string>();



            //分类文件处理
            List<DownloadResult> listResult = new List<DownloadResult>();
            if (listResult.Count == ListData.Count)
            {
                finished(listResult);
                return dicFileList;
            }
            GetResInfoListByGuids(listGuids, new GetResListFinished((ResListInfoData resList) =>
            {
                //任务分解
                if (!resList.IsSuccess)
                {
                    foreach (var task in dicAvailableTask)
                    {
                        DownloadResult result = new DownloadResult(task.Key, task.Value, "", "未找到该资源");
                        listResult.Add(result);

                        if (listResult.Count == ListData.Count)
                        {
                            finished(listResult);
                            return;
                        }
                    }

                }

                for (int i = 0; i < resList.listRes.Count; i++)
                {
                    ResourceInfoData tem = resList.listRes[i];
                    for (int id = 0; id < ListData.Count; id++)
                    {
                        DownloadInfoData tempdata = ListData[id];
                        if (tempdata.ResourceId == tem.ResourceID)
                        {
                            // Each returned resource that matches a requested entry and has an
                            // empty preview dictionary yields a no-thumbnail result. finished
                            // fires only when the results cover every requested entry and a
                            // callback was given.
                            if (tem.preview.Count == 0)
                            {
                                DownloadResult result = new DownloadResult(tempdata.DownloadID, tempdata.ResourceId, "", "资源没有缩略图");
                                listResult.Add(result);
                                if (listResult.Count == ListData.Count && finished != null)
                                {
                                    finished(listResult);
                                    return;
                                }
                            }
                        }
                    }

                }
            }));

            return dicFileList;
        }

        /// <summary>
        /// 停止下载任务
        /// </summary>
        /// <param name="strTaskID"></param>
        [Obsolete("下载业务不再支持，请使用资源工厂下载")]
        public void StopDownloadTask(string strTaskID)
        {
        }

        /// <summary>
        /// 获取下载速度接口
        /// </summary>
        /// <param name="strTaskID"></param>
        /// <returns></returns>
        [Obsolete("下载业务不再支持，请使用资源工厂下载")]
        public long GetDownloadSpeed(string strTaskID)
        {
            return 0;
        }

        /// <summary>
        /// 获取下载进度接口
        /// </summary>
        /// <param name="strTaskID"></param>
        /// <returns></returns>
        [Obsolete("下载业务不再支持，请使用资源工厂下载")]
        public float GetDownloadProgress(string strTaskID)
        {
            return 0;
        }

        /// <summary>
        /// 停止所有下载任务
        /// </summary>
        [Obsolete("下载业务不再支持，中断下载管理失效")]
        public void StopAllDownloadTask()
        {
        } 
        #endregion

        #region 上传业务
        /// <summary>
        /// 停止上传任务
        /// </summary>
        /// <param name="strTaskID"></param>
        public void StopUploadTask(string strTaskID)
        {
            // Stops one upload by its ID through UploadTaskMgr. The task that UploadFileToCS
            // registered in ResTaskMgr is not touched here.
            TaskMgr.UploadTaskMgr.Instance.StopUploadTask(strTaskID);
        }

        /// <summary>
        /// 停止所有上传任务
        /// </summary>
        public void StopAllUploadTask()
        {
            // ResTaskMgr is cleared first. UploadFileToCS calls CheckResTaskIsRequest when its
            // upload finishes, so clearing the task makes a still-running upload report the
            // interrupted error instead of success.
            ResTaskMgr.Instance.StopAllResTask();
            TaskMgr.UploadTaskMgr.Instance.StopAllUploadTask();
        }

        /// <summary>
        /// 上传文件到CS服务器
        /// </summary>
        /// <param name="files">上传文件列表</param>
        /// <param name="finished">成功失败回调</param>
        /// <param name="strCoverage">覆盖范围类型</param>
        public void UploadFileToCS(List<FileInfoData> files, UploadFinished finished = null, string strCoverage = "Org/nd/")
        {
            // The user check needs both an empty user ID and a callback. With finished null the
            // method continues, and the upload request is sent with the empty user ID.
            if (string.IsNullOrEmpty(m_strUserID) && finished != null)
            {
                Debug.LogError("未获取到用户ID， 上传CS服务器前请先登录");
                UploadResult noUserResult = new UploadResult();
                noUserResult.bSuccess = false;
                noUserResult.ErrMsg = "未获取到用户ID， 上传CS服务器前请先登录";
                finished(noUserResult);
                return;
            }
            // A fresh GUID identifies this batch in ResTaskMgr. It is deleted on every completion
            // path except the interrupted one, where StopAllUploadTask has already removed it.
            string taskID = Guid.NewGuid().ToString();
            ResTaskMgr.Instance.AddResTask(taskID);
            for (int i = 0; i < files.Count; i++)
            {
                // Only files that carry both an upload ID and a progress callback are registered.
                // The shared ProgressActions table is keyed by upload ID, so a reused ID
                // overwrites an earlier callback.
                if (files[i].strUploadID != null && files[i].ProgressAction != null)
                {
                    ResUploadMgr.Instance.ProgressActions[files[i].strUploadID] = files[i].ProgressAction;
                }
            }
            // The first step asks ResourceApi for an upload session for this user and coverage.
            // Files are sent only after a session ID comes back.
            ResourceApi.Instance.SendUploadRequest("none", m_strUserID, strCoverage, new ResourceApi.GetUploadResponceFinish((UploadResponceBody getUrlResult) =>
            {
                // A null reply, an error message or a missing session ID all end the batch with
                // the same session error, and the task is removed.
                if (getUrlResult == null || !string.IsNullOrEmpty(getUrlResult.errorMsg) || string.IsNullOrEmpty(getUrlResult.session_id))
                {
                    UploadResult sessionResult = new UploadResult();
                    sessionResult.bSuccess = false;
                    sessionResult.ErrMsg = "上传错误，获取session失败";
                    if (finished != null)
                        finished(sessionResult);
                    ResTaskMgr.Instance.DelResTask(taskID);
                    return;
                }
                ResUploadService.Instance.UploadFiles(files, getUrlResult, new UploadFinished((UploadResult uploadResult) =>
                {
                    // Either a false bSuccess or a non-empty ErrMsg counts as failure, and only
                    // the message is copied into a new result.
                    if (!uploadResult.bSuccess || !string.IsNullOrEmpty(uploadResult.ErrMsg))
                    {
                        UploadResult failResult = new UploadResult();
                        failResult.bSuccess = false;
                        failResult.ErrMsg = uploadResult.ErrMsg;
                        if (finished != null)
                            finished(failResult);
                        ResTaskMgr.Instance.DelResTask(taskID);
                        return;
                    }
                    // This is checked after the upload completed. If the task ID is gone,
                    // StopAllUploadTask ran in the meantime, and the batch is reported as
                    // interrupted even though UploadFiles reported success.
                    if (!ResTaskMgr.Instance.CheckResTaskIsRequest(taskID))
                    {
                        UploadResult stopResult = new UploadResult();
                        stopResult.bSuccess = false;
                        stopResult.ErrMsg = "上传任务被中断";
                        if (finished != null)
                            finished(stopResult);
                        return;
                    }
                    // On success, the service's own UploadResult is passed to the caller
                    // unchanged.
                    if (finished != null)
                        finished(uploadResult);
                    ResTaskMgr.Instance.DelResTask(taskID);
                }), new UploadProgressActions((Dictionary<string, float> progressDict) =>
                {
                    // Each registered upload ID that appears in this progress report gets an
                    // UploadProgress that reads progressDict[id] lazily. Once an ID reaches 1 or
                    // more, its callback is set to null so later reports skip it. The key list is
                    // copied because the table is written inside the loop.
                    foreach (string uploadID in new List<string>(ResUploadMgr.Instance.ProgressActions.Keys))
                    {
                        foreach (string id in progressDict.Keys)
                        {
                            Action<UploadProgress> progressAction = ResUploadMgr.Instance.ProgressActions[uploadID];
                            if (uploadID == id && progressAction != null)
                            {
                                progressAction(new UploadProgress(() => { return progressDict[id]; }));
                                if (progressDict[id] >= 1 && ResUploadMgr.Instance.ProgressActions.ContainsKey(id))
                                {
                                    ResUploadMgr.Instance.ProgressActions[id] = null;
                                }
                            }
                        }
                    }
                }));
            }));
        }

        /// <summary>
        /// 模型上传方法
        /// </summary>
        /// <param name="fileData">模型文件</param>
        /// <param name="strPreivew">模型缩略图</param>
        /// <param name="resData">资源信息，包含LOGO信息等</param>
        /// <param name="finished">成功失败回调</param>
        /// <param name="strCoverage">覆盖范围类型</param>
        public void CreateResource(FileInfoData fileData, string strPreivew, ResourceInfoData resData, CreateResourceFinished finished = null, bool bUniqueResName = true, string strCoverage = "Org/nd/")
        {
            // Checks run in the order user ID, title, coverage list, and each error is written
            // into resData itself, which is handed back as the result. Every check also requires
            // finished to be non-null, so without a callback the checks are skipped.
            if (string.IsNullOrEmpty(m_strUserID) && finished != null)
            {
                resData.IsSuccess = false;
                resData.ErrorMsg = "用户ID为空，请登录";
                finished(resData);
                return;
            }
            if (string.IsNullOrEmpty(resData.title) && finished != null)
            {
                resData.IsSuccess = false;
                resData.ErrorMsg = "资源标题不能为空";
                finished(resData);
                return;
            }
            if (resData.coverages.Count < 1 && finished != null)
            {
                resData.IsSuccess = false;
                resData.ErrorMsg = "覆盖范围缺失";
                finished(resData);
                return;
            }

            // The resource's ResTaskID is registered before any request. On this path it is
            // removed only when the title search fails or finds duplicates.
            ResTaskMgr.Instance.AddResTask(resData.ResTaskID);
            List<FileInfoData> listFileData = new List<FileInfoData>();
            listFileData.Add(fileData);

            // The preview path becomes a PartResPreview logo item. It is appended to an existing
            // non-empty logo list; a null or empty list is replaced by a new one-item list.
            LogoInfoItem logoItem = new LogoInfoItem(strPreivew, LogoType.PartResPreview, CamPosition.NONE, LogoSize.NONE);
            if (resData.logoInfoData != null && resData.logoInfoData.Count > 0)
            {
                resData.logoInfoData.Add(logoItem);
            }
            else
            {
                List<LogoInfoItem> logoList = new List<LogoInfoItem>();
                logoList.Add(logoItem);
                resData.logoInfoData = logoList;
            }
            // The strCoverage argument is overwritten by the first coverage entry of resData.
            // Callers therefore choose coverage through resData.coverages, and the parameter value
            // has no effect from here on.
            strCoverage = resData.coverages[0].GetCoverage();

            // With bUniqueResName false, ResUploadMgr.CreateResource is called directly, with no
            // title search, even if a resource with the same title exists.
            if (!bUniqueResName)
            {
                ResUploadMgr.Instance.CreateResource(m_strUserID, listFileData, strCoverage, resData, (result) =>
                {
                    if (finished != null)
                        finished(result);
                });
                return;
            }
            // The search filter combines lifecycle status and exact title. With status 'CREATED'
            // and title 'Chair' it is 'status eq CREATED&prop=title eq Chair'. The title is
            // inserted as given.
            string strSeachTitle = "status eq " + resData.lifeCycle.status + "&prop=" + "title eq " + resData.title;
            string strParentCategoryID = ResourceApi.Instance.GetChildCategory(resData);


            // A page size of 2 is enough here: the branches below decide on nTotal and read
            // listRes[0] only when exactly one match exists.
            Common.RequestInterface.NDRRequestInterface.GetResListByCategory("", "0", "2", strParentCategoryID, strCoverage, strSeachTitle, (findResult) =>
            {
                if (!findResult.IsSuccess)
                {
                    ResTaskMgr.Instance.DelResTask(resData.ResTaskID);
                    resData.IsSuccess = false;
                    resData.ErrorMsg = findResult.ErrorMsg;
                    if (finished != null)
                        finished(resData);
                    return;
                }
                // A total of 0 creates a new resource. More than 1 is refused, because the target
                // cannot be chosen, and the task is removed. Otherwise the single match is updated
                // in place.
                if (findResult.nTotal == 0)
                {
                    ResUploadMgr.Instance.CreateResource(m_strUserID, listFileData, strCoverage, resData, (result) =>
                    {
                        if (finished != null)
                            finished(result);
                    });
                }
                else if (findResult.nTotal > 1)
                {
                    ResTaskMgr.Instance.DelResTask(resData.ResTaskID);
                    resData.IsSuccess = false;
                    resData.ErrorMsg = "3D素材库存在多份同名资源";
                    if (finished != null)
                        finished(resData);
                    return;
                }
                else
                {
                    // The match's ID is copied into resData so the update targets it. Its
                    // technical info and preview replace the caller's values whenever the match
                    // has them.
                    ResourceInfoData info = findResult.listRes[0];
                    resData.ResourceID = info.ResourceID;
                    if (info.techInfoData != null)
                    {
                        resData.techInfoData = info.techInfoData;
                    }
                    if (info.preview != null)
                    {
                        resData.preview = info.preview;
                    }

                    // A logo tagged 'png' is moved from resData's logo list into the file list
                    // before the update, and RemovePreviewFile prunes the list again in the
                    // callback.
                    ChangePngToFileInfoData(resData, listFileData);
                    ResUploadMgr.Instance.UpdateResAndFiles(m_strUserID, info.ResourceID, listFileData, resData, strCoverage, (result) =>
                    {
                        RemovePreviewFile(listFileData);
                        if (finished != null)
                            finished(result);
                    });
                }
            });
        }

        /// <summary>
        /// 模型上传方法
        /// </summary>
        /// <param name="listFileData">模型文件列表</param>
        /// <param name="strPreview">模型缩略图路径</param>
        /// <param name="resData">模型信息</param>
        /// <param name="finished">失败回调</param>
        /// <param name="strCoverage">覆盖范围类型</param>
        public void CreateResource(List<FileInfoData> listFileData, string strPreview, ResourceInfoData resData, CreateResourceFinished finished = null, bool bUniqueResName = true, string strCoverage = "Org/nd/")
        {
            // The checks are the same as in the single-file overload, in the same order, and
            // likewise run only when finished is given.
            if (string.IsNullOrEmpty(m_strUserID) && finished != null)
            {
                resData.IsSuccess = false;
                resData.ErrorMsg = "用户ID为空，请登录";
                finished(resData);
                return;
            }
            if (string.IsNullOrEmpty(resData.title) && finished != null)
            {
                resData.IsSuccess = false;
                resData.ErrorMsg = "资源标题不能为空";
                finished(resData);
                return;
            }
            if (resData.coverages.Count < 1 && finished != null)
            {
                resData.IsSuccess = false;
                resData.ErrorMsg = "覆盖范围缺失";
                finished(resData);
                return;
            }

            // The caller's list is used directly, so ChangePngToFileInfoData and RemovePreviewFile
            // below modify the caller's own list.
            ResTaskMgr.Instance.AddResTask(resData.ResTaskID);

            LogoInfoItem logoItem = new LogoInfoItem(strPreview, LogoType.PartResPreview, CamPosition.NONE, LogoSize.NONE);
            if (resData.logoInfoData != null && resData.logoInfoData.Count > 0)
            {
                resData.logoInfoData.Add(logoItem);
            }
            else
            {
                List<LogoInfoItem> logoList = new List<LogoInfoItem>();
                logoList.Add(logoItem);
                resData.logoInfoData = logoList;
            }
            // As in the other overloads, coverage is taken from resData.coverages[0] and the
            // argument's value is ignored.
            strCoverage = resData.coverages[0].GetCoverage();
            if (!bUniqueResName)
            {
                ResUploadMgr.Instance.CreateResource(m_strUserID, listFileData, strCoverage, resData, (result) =>
                {
                    if (finished != null)
                        finished(result);
                });
                return;
            }

            string strSeachTitle = "status eq " + resData.lifeCycle.status + "&prop=" + "title eq " + resData.title;
            string strParentCategoryID = ResourceApi.Instance.GetChildCategory(resData);

            //限制nPageSize = 500; 若出现大于500重名现象，则需要考虑修改逻辑
            Common.RequestInterface.NDRRequestInterface.GetResListByCategory("", "0", "500", strParentCategoryID, strCoverage, strSeachTitle, (findResult) =>
            {
                // Up to 500 matches are fetched, but the branches below use only nTotal and
                // listRes[0].
                if (!findResult.IsSuccess)
                {
                    ResTaskMgr.Instance.DelResTask(resData.ResTaskID);
                    resData.IsSuccess = false;
                    resData.ErrorMsg = findResult.ErrorMsg;
                    finished(resData);
                    return;
                }
                if (findResult.nTotal == 0)
                {
                    ResUploadMgr.Instance.CreateResource(m_strUserID, listFileData, strCoverage, resData, (result) =>
                    {
                        if (finished != null)
                            finished(result);
                    });
                }
                else if (findResult.nTotal > 1)
                {
                    ResTaskMgr.Instance.DelResTask(resData.ResTaskID);
                    resData.IsSuccess = false;
                    resData.ErrorMsg = "3D素材库存在多份同名资源，无法确定唯一";
                    finished(resData);
                    return;
                }
                else
                {
                    ResourceInfoData info = findResult.listRes[0];
                    resData.ResourceID = info.ResourceID;
                    if (info.techInfoData != null)
                    {
                        resData.techInfoData = info.techInfoData;
                    }
                    if (info.preview != null)
                    {
                        resData.preview = info.preview;
                    }

                    ChangePngToFileInfoData(resData, listFileData);
                    ResUploadMgr.Instance.UpdateResAndFiles(m_strUserID, info.ResourceID, listFileData, resData, strCoverage, (result) =>
                    {
                        RemovePreviewFile(listFileData);
                        if (finished != null)
                            finished(result);
                    });
                }
            });
        }

        /// <summary>
        /// 仅实例化方法
        /// </summary>
        /// <param name="resData">模型信息，包含缩略图或素材删除图（必须),资源名称必须</param>
        /// <param name="finished">失败回调</param>
        /// <param name="strCoverage">覆盖范围类型</param>
        public void CreateResource(FileInfoData fileData, ResourceInfoData resData, CreateResourceFinished finished = null, bool bUniqueResName = true, string strCoverage = "Org/nd/")
        {
            if (string.IsNullOrEmpty(m_strUserID) && finished != null)
            {
                resData.IsSuccess = false;
                resData.ErrorMsg = "用户ID为空，请登录";
                finished(resData);
                return;
            }
            if (string.IsNullOrEmpty(resData.title) && finished != null)
            {
                resData.IsSuccess = false;
                resData.ErrorMsg = "资源标题不能为空";
                finished(resData);
                return;
            }
            if (resData.coverages.Count < 1 && finished != null)
            {
                resData.IsSuccess = false;
                resData.ErrorMsg = "覆盖范围缺失";
                finished(resData);
                return;
            }

            // A fresh one-element list wraps fileData so the shared create and update calls can
            // take a list.
            ResTaskMgr.Instance.AddResTask(resData.ResTaskID);

            List<FileInfoData> listFileData = new List<FileInfoData>();
            listFileData.Add(fileData);
            // Here the preview comes from resData.PreviewFile. When it is empty, no logo item is
            // added and resData's logo list is left as it is.
            if (!string.IsNullOrEmpty(resData.PreviewFile))
            {
                LogoInfoItem logoItem = new LogoInfoItem(resData.PreviewFile, LogoType.PartResPreview, CamPosition.NONE, LogoSize.NONE);
                if (resData.logoInfoData != null && resData.logoInfoData.Count > 0)
                {
                    resData.logoInfoData.Add(logoItem);
                }
                else
                {
                    List<LogoInfoItem> logoList = new List<LogoInfoItem>();
                    logoList.Add(logoItem);
                    resData.logoInfoData = logoList;
                }
            }

            strCoverage = resData.coverages[0].GetCoverage();
            if (!bUniqueResName)
            {
                ResUploadMgr.Instance.CreateResource(m_strUserID, listFileData, strCoverage, resData, (result) =>
                {
                    if (finished != null)
                        finished(result);
                });
                return;
            }
            string strSeachTitle = "status eq " + resData.lifeCycle.status + "&prop=" + "title eq " + resData.title;
            string strParentCategoryID = ResourceApi.Instance.GetChildCategory(resData);

            // This is the same duplicate-title search as in the first overload, again with a page
            // size of 2.
            Common.RequestInterface.NDRRequestInterface.GetResListByCategory("", "0", "2", strParentCategoryID, strCoverage, strSeachTitle, (findResult) =>
            {
                if (!findResult.IsSuccess)
                {
                    ResTaskMgr.Instance.DelResTask(resData.ResTaskID);
                    resData.IsSuccess = false;
                    resData.ErrorMsg = findResult.ErrorMsg;
                    finished(resData);
                    return;
                }
                if (findResult.nTotal == 0)
                {
                    ResUploadMgr.Instance.CreateResource(m_strUserID, listFileData, strCoverage, resData, (result) =>
                    {
                        if (finished != null)
                            finished(result);
                    });
                }
                else if (findResult.nTotal > 1)
                {
                    ResTaskMgr.Instance.DelResTask(resData.ResTaskID);
                    resData.IsSuccess = false;
                    resData.ErrorMsg = "3D素材库存在多份同名资源";
                    finished(resData);
                    return;
                }
                else
                {
                    ResourceInfoData info = findResult.listRes[0];
                    resData.ResourceID = info.ResourceID;
                    if (info.techInfoData != null)
                    {
                        resData.techInfoData = info.techInfoData;
                    }
                    if (info.preview != null)
                    {
                        resData.preview = info.preview;
                    }

                    ChangePngToFileInfoData(resData, listFileData);
                    ResUploadMgr.Instance.UpdateResAndFiles(m_strUserID, info.ResourceID, listFileData, resData, strCoverage, (result) =>
                    {
                        RemovePreviewFile(listFileData);
                        if (finished != null)
                            finished(result);
                    });
                }
            });
        }

        /// <summary>
        /// 仅实例化方法
        /// </summary>
        /// <param name="resData">模型信息，包含缩略图或素材删除图（必须),资源名称必须,若文件列表为空，则只能更新实例信息</param>
        /// <param name="finished">失败回调</param>
        /// <param name="strCoverage">覆盖范围类型</param>
        public void CreateResource(List<FileInfoData> listFileData, ResourceInfoData resData, CreateResourceFinished finished = null, bool bUniqueResName = true, string strCoverage = "Org/nd/")
        {
            if (string.IsNullOrEmpty(m_strUserID) && finished != null)
            {
                resData.IsSuccess = false;
                resData.ErrorMsg = "用户ID为空，请登录";
                finished(resData);
                return;
            }
            if (string.IsNullOrEmpty(resData.title) && finished != null)
            {
                resData.IsSuccess = false;
                resData.ErrorMsg = "资源标题不能为空";
                finished(resData);
                return;
            }
            if (resData.coverages.Count < 1 && finished != null)
            {
                resData.IsSuccess = false;
                resData.ErrorMsg = "覆盖范围缺失";
                finished(resData);
                return;
            }

            ResTaskMgr.Instance.AddResTask(resData.ResTaskID);
            // Preview handling matches the single-file overload that takes no preview argument.
            if (!string.IsNullOrEmpty(resData.PreviewFile))
            {
                LogoInfoItem logoItem = new LogoInfoItem(resData.PreviewFile, LogoType.PartResPreview, CamPosition.NONE, LogoSize.NONE);
                if (resData.logoInfoData != null && resData.logoInfoData.Count > 0)
                {
                    resData.logoInfoData.Add(logoItem);
                }
                else
                {
                    List<LogoInfoItem> logoList = new List<LogoInfoItem>();
                    logoList.Add(logoItem);
                    resData.logoInfoData = logoList;
                }
            }
            strCoverage = resData.coverages[0].GetCoverage();
            if (!bUniqueResName)
            {
                ResUploadMgr.Instance.CreateResource(m_strUserID, listFileData, strCoverage, resData, (result) =>
                {
                    if (finished != null)
                        finished(result);
                });
                return;
            }
            string strSeachTitle = "status eq " + resData.lifeCycle.status + "&prop=" + "title eq " + resData.title;
            string strParentCategoryID = ResourceApi.Instance.GetChildCategory(resData);

            //限制nPageSize = 500; 若出现大于500重名现象，则需要考虑修改逻辑
            Common.RequestInterface.NDRRequestInterface.GetResListByCategory("", "0", "500", strParentCategoryID, strCoverage, strSeachTitle, (findResult) =>
            {
                if (!findResult.IsSuccess)
                {
                    ResTaskMgr.Instance.DelResTask(resData.ResTaskID);
                    resData.IsSuccess = false;
                    resData.ErrorMsg = findResult.ErrorMsg;
                    finished(resData);
                    return;
                }
                if (findResult.nTotal == 0)
                {
                    ResUploadMgr.Instance.CreateResource(m_strUserID, listFileData, strCoverage, resData, (result) =>
                    {
                        if (finished != null)
                            finished(result);
                    });
                }
                else if (findResult.nTotal > 1)
                {
                    ResTaskMgr.Instance.DelResTask(resData.ResTaskID);
                    resData.IsSuccess = false;
                    resData.ErrorMsg = "3D素材库存在多份同名资源，无法确定唯一";
                    finished(resData);
                    return;
                }
                else
                {
                    ResourceInfoData info = findResult.listRes[0];
                    resData.ResourceID = info.ResourceID;
                    if (info.techInfoData != null)
                    {
                        resData.techInfoData = info.techInfoData;
                    }
                    if (info.preview != null)
                    {
                        resData.preview = info.preview;
                    }

                    // listFileData may be null here. ChangePngToFileInfoData then only removes the
                    // png logo, and RemovePreviewFile does nothing.
                    ChangePngToFileInfoData(resData, listFileData);
                    ResUploadMgr.Instance.UpdateResAndFiles(m_strUserID, info.ResourceID, listFileData, resData, strCoverage, (result) =>
                    {
                        RemovePreviewFile(listFileData);
                        if (finished != null)
                            finished(result);
                    });
                }
            });
        } 
        #endregion

        #region 素材工厂接口
        /// <summary>
        /// 模型删除方法
        /// </summary>
        /// <param name="strResourceID">模型对应的OID标识</param>
        /// <param name="finished">调用成功失败回调</param>
        public void DeleteResource(string strResourceID, DeleteResourceFinished finished = null)
        {
            // Existence is confirmed through GetResDetail first, which also fetches coverages. A
            // failed lookup is reported with its own success flag and message, and no delete is
            // sent.
            GetResDetail(strResourceID, new GetResourceDetailFinished((resInfoData) =>
            {
                if (!resInfoData.IsSuccess || !string.IsNullOrEmpty(resInfoData.ErrorMsg))
                {
                    if (finished != null)
                        finished(resInfoData.IsSuccess, resInfoData.ErrorMsg);
                    return;
                }

                ResTransfer.Common.RequestInterface.NDRRequestInterface.DeleteResource(strResourceID, (isSuccess, errormsg) =>
                {
                    if (finished != null)
                    {
                        finished(isSuccess, errormsg);
                    }

                    // The delete error is passed to finished and also logged.
                    if (!string.IsNullOrEmpty(errormsg))
                    {
                        Debug.LogError(errormsg);
                    }
                });
            }));
        }
        /// <summary>
        /// 模型更新方法-仅更新模型文件
        /// </summary>
        /// <param name="strResourceID">要更新的模型ID标识</param>
        /// <param name="listFileData">模型文件数据</param>
        /// <param name="finished">调用成功失败回调</param>
        public void UpdateResourceFile(string strResourceID, List<FileInfoData> listFileData, UpdateResourceFinished finished = null, string strCoverage = "Org/nd/")
        {
            // The current resource record is fetched and used as the metadata for the update, so
            // only the files come from the caller.
            GetResDetail(strResourceID, new GetResourceDetailFinished((infoData) =>
            {
                // A lookup with IsSuccess false goes to finished. One that only carries an error
                // message goes there only when finished is set; otherwise the update proceeds.
                if (!infoData.IsSuccess || (!string.IsNullOrEmpty(infoData.ErrorMsg) && finished != null))
                {
                    finished(infoData);
                    return;
                }

                ResTaskMgr.Instance.AddResTask(infoData.ResTaskID);

                // The fetched logos are detached, so UpdateResAndFiles receives infoData with no
                // logo list, and they are put back on infoData in the callback. A record without
                // logos stays null.
                List<LogoInfoItem> listLogoData = null;

                if (infoData != null)
                {
                    if (infoData.logoInfoData != null)
                    {
                        listLogoData = infoData.logoInfoData;
                        infoData.logoInfoData = null;
                    }
                }

                // The resource ID comes from the fetched record, and the owner is the current
                // m_strUserID.
                ResUploadMgr.Instance.UpdateResAndFiles(m_strUserID, infoData.ResourceID, listFileData, infoData, strCoverage, (result) =>
                {
                    if (listLogoData != null)
                    {
                        infoData.logoInfoData = listLogoData;
                    }
                    if (finished != null)
                        finished(result);
                }
                );
            }));
        }
        /// <summary>
        /// 模型更新方法-更新文件及Hash等技术参数及属性标签
        /// </summary>
        /// <param name="strResourceID">要更新的资源ID标识</param>
        /// <param name="listFileData">模型文件数据</param>
        /// <param name="infoData">更新资源信息包括实例更新信息及缩略图标签等</param>
        /// <param name="finished">调用成功失败回调</param>
        public void UpdateResource(string strResourceID, List<FileInfoData> listFileData, ResourceInfoData infoData, UpdateResourceFinished finished = null, string strCoverage = "Org/nd")
        {
            // The caller's infoData supplies both the task ID registered here and the metadata
            // sent with the files. Unlike UpdateResourceFile, no detail lookup comes first.
            ResTaskMgr.Instance.AddResTask(infoData.ResTaskID);

            // Logos are held back from this update the same way as in UpdateResourceFile and are
            // restored on the caller's object afterwards.
            List<LogoInfoItem> listLogoData = null;

            if (infoData != null)
            {
                if (infoData.logoInfoData != null)
                {
                    listLogoData = infoData.logoInfoData;
                    infoData.logoInfoData = null;
                }
            }
            ResUploadMgr.Instance.UpdateResAndFiles(m_strUserID, strResourceID, listFileData, infoData, strCoverage, (result) =>
            {
                if (listLogoData != null)
                {
                    infoData.logoInfoData = listLogoData;
                }
                if (finished != null)
                    finished(result);
            }
            );
        }
        /// <summary>
        /// 模型更新方法-仅更新模型实例化信息,主要为更新标签作用
        /// </summary>
        /// <param name="strResourceID">模型ID</param>
        /// <param name="infoData">更新资源信息包括实例更新信息及缩略图标签等</param>
        /// <param name="finished">失败回调</param>
        public void UpdateResourceInfo(string strResourceID, ResourceInfoData infoData, UpdateResourceFinished finished = null)
        {
            // The detail is read straight from NDRRequestInterface, without the coverage lookup
            // that GetResDetail adds. The error checks run only when finished is given.
            ResTransfer.Common.RequestInterface.NDRRequestInterface.GetResDetail(strResourceID, (resDetail) =>
            {
                if (finished != null)
                {
                    if (!resDetail.IsSuccess || !string.IsNullOrEmpty(resDetail.ErrorMsg))
                    {
                        finished(resDetail);
                        return;
                    }
                }

                // Technical info is always taken from the server record, replacing any
                // techInfoData the caller set, and the ID is forced to strResourceID before
                // conversion.
                infoData.techInfoData = resDetail.techInfoData;
                infoData.ResourceID = strResourceID;
                ResInforBody bodyData = ResourceApi.Instance.ChangeToResInfoBody(infoData);
                // The body from ChangeToResInfoBody carries the identifier used as the update key,
                // and the service's reply goes to finished.
                ResTransfer.Common.RequestInterface.NDRRequestInterface.UpdateResInfo(bodyData.identifier, bodyData, (result) =>
                {
                    if (finished != null)
                        finished(result);
                });
            });

        }

        /// <summary>
        /// 修改LifyCycle 状态
        /// </summary>
        /// <param name="strResourceID"></param>
        /// <param name="resStatus"></param>
        [Obsolete("此接口已过时，建议使用异步操作 ChangeResourceLifyCycle(string strResourceID, ResLifeCycleStatus resStatus, ChangeLifeCycleFinished finished)")]
        public void ChangeResourceLifyCycle(string strResourceID, ResLifeCycleStatus resStatus)
        {
            //修改根据GUID获取更改为CS服务获取
            GetResDetail(strResourceID, (infoData) =>
            {
                if (infoData != null)
                {
                    if (!infoData.IsSuccess || !string.IsNullOrEmpty(infoData.ErrorMsg))
                    {
                        Debug.Log(infoData.ErrorMsg);
                        return;
                    }
                    // The status is the enum name, so ResLifeCycleStatus.CREATED gives 'CREATED'.
                    // The update is sent with an empty callback, so the caller learns no outcome.
                    infoData.lifeCycle.status = resStatus.ToString();
                }
                UpdateResourceInfo(strResourceID, infoData, (result) =>
                {
                });
            });
        }

        /// <summary>
        /// 修改LifyCycle 状态
        /// </summary>
        /// <param name="strResourceID"></param>
        /// <param name="resStatus"></param>
        public void ChangeResourceLifyCycle(string strResourceID, ResLifeCycleStatus resStatus, ChangeLifeCycleFinished finished)
        {
            //修改根据GUID获取更改为CS服务获取
            GetResDetail(strResourceID, (infoData) =>
            {
                // Three kinds of outcome reach finished: a null detail, a failed detail, and the
                // result of the update.
                if (infoData == null)
                {
                    Debug.Log("获取资源详情错误");
                    finished(false, "获取资源详情错误");
                    return;
                }

                if (!infoData.IsSuccess || !string.IsNullOrEmpty(infoData.ErrorMsg))
                {
                    Debug.Log(infoData.ErrorMsg);
                    finished(false, infoData.ErrorMsg);
                    return;
                }

                infoData.lifeCycle.status = resStatus.ToString();


                UpdateResourceInfo(strResourceID, infoData, (result) =>
                {
                    if (result != null)
                    {
                        // Success is judged by the returned record's status matching the requested
                        // name. A non-null record with another status reports its ErrorMsg, and a
                        // null record gives a generic failure.
                        if (result.lifeCycle.status == resStatus.ToString())
                        {
                            finished(true, "");
                            return;
                        }
                        else
                        {
                            Debug.Log(result.ErrorMsg);
                            finished(false, result.ErrorMsg);
                            return;
                        }
                    }
                    finished(false, "修改资源状态失败");
                });
            });
        }

        /// <summary>
        /// 按照资源ID和资源Logo信息为单位进行增加操作
        /// </summary>
        /// <param name="strResourceID"></param>
        /// <param name="logoItem"></param>
        public void UpdateResLogoItem(string strResourceID, LogoInfoItem logoItem, UpdateResourceLogoFinished finished = null, string strCoverage = "Org/nd/")
        {
            GetResDetail(strResourceID, (infoData) =>
            {

                // The lookup check is the same as in UpdateResourceFile, and a failure is reported
                // as (false, error message).
                if (!infoData.IsSuccess || (!string.IsNullOrEmpty(infoData.ErrorMsg) && finished != null))
                {
                    bool result = false;
                    finished(result, infoData.ErrorMsg);
                    return;
                }
                // Unlike DelResLogoItem, this path registers the fetched record's ResTaskID before
                // updating.
                ResTaskMgr.Instance.AddResTask(infoData.ResTaskID);
                List<LogoInfoItem> tem = new List<LogoInfoItem>();
                tem.Add(logoItem);
                // The record's logo list is replaced by a one-item list, and UpdateResAndFiles
                // gets a null file list, so this call sends one logo with the existing metadata
                // and no files.
                infoData.logoInfoData = tem;
                ResUploadMgr.Instance.UpdateResAndFiles(m_strUserID, infoData.ResourceID, null, infoData, strCoverage, (result) =>
                {
                    // The outcome is mapped to (false, error) or (true, '').
                    if (!result.IsSuccess || (!string.IsNullOrEmpty(result.ErrorMsg) && finished != null))
                    {
                        bool tem1 = false;
                        finished(tem1, result.ErrorMsg);
                        return;
                    }
                    if (finished != null)
                        finished(true, "");
                }
                );
            });
        }


        /// <summary>
        /// 按照资源ID替换资源Logo信息
        /// </summary>
        /// <param name="strResourceID"></param>
        /// <param name="listLogoItem"></param>
        public void UpdateResLogoData(string strResourceID, List<LogoInfoItem> listLogoItem, UpdateResourceLogoFinished finished = null, string strCoverage = "Org/nd/")
        {
            GetResDetail(strResourceID, new GetResourceDetailFinished((infoData) =>
            {
                if (!infoData.IsSuccess || (!string.IsNullOrEmpty(infoData.ErrorMsg) && finished != null))
                {
                    bool result = false;
                    finished(result, infoData.ErrorMsg);
                    return;
                }
                ResTaskMgr.Instance.AddResTask(infoData.ResTaskID);
                // The caller's whole list replaces the record's logo list by reference before the
                // update, which sends no files.
                infoData.logoInfoData = listLogoItem;
                ResUploadMgr.Instance.UpdateResAndFiles(m_strUserID, infoData.ResourceID, null, infoData, strCoverage, (result) =>
                {
                    if (!result.IsSuccess || (!string.IsNullOrEmpty(result.ErrorMsg) && finished != null))
                    {
                        bool tem = false;
                        finished(tem, result.ErrorMsg);
                        return;
                    }
                    if (finished != null)
                        finished(true, "");
                }
                );
            }));
        }

        public void DelResLogoItem(string strResourceID, LogoInfoItem logoItem, UpdateResourceLogoFinished finished = null)
        {
            GetResDetail(strResourceID, new GetResourceDetailFinished((infoData) =>
            {
                if (!infoData.IsSuccess || (!string.IsNullOrEmpty(infoData.ErrorMsg) && finished != null))
                {
                    bool result = false;
                    finished(result, infoData.ErrorMsg);
                    return;
                }
                // The single item is wrapped in a list for ResUploadMgr.DeleteResLogos, together
                // with the fetched record. No ResTask is registered, so StopAllUploadTask has
                // nothing to clear for this call.
                List<LogoInfoItem> tem = new List<LogoInfoItem>();
                tem.Add(logoItem);
                ResUploadMgr.Instance.DeleteResLogos(infoData, tem, (result) =>
                {
                    if (!result.IsSuccess || (!string.IsNullOrEmpty(result.ErrorMsg) && finished != null))
                    {
                        bool tem1 = false;
                        finished(tem1, result.ErrorMsg);
                        return;
                    }
                    if (finished != null)
                        finished(true, "");
                }
                );
            }));
        }


        public void GetResLogoInfo(string strResourceID, LogoInfoItem logoItem, GetResLogoInfoFinished finished = null)
        {
            GetResDetail(strResourceID, new GetResourceDetailFinished((infoData) =>
            {
                if (!infoData.IsSuccess || (!string.IsNullOrEmpty(infoData.ErrorMsg) && finished != null))
                {
                    bool result = false;
                    finished(result, infoData.ErrorMsg);
                    return;
                }
                // The item's logo tag is the key into the fetched record's preview dictionary. A
                // found key gives (true, URL); a missing one gives (false, '').
                string tag = logoItem.GetLogoTag();
                if (infoData.preview.ContainsKey(tag))
                {
                    string tmpLogoUrl = infoData.preview[tag];
                    if (finished != null)
                    {
                        bool result = true;
                        string logo = tmpLogoUrl;
                        finished(result, logo);
                    }
                }
                else
                {
                    if (finished != null)
                    {
                        bool result = false;
                        string tmpLogoUrl = "";
                        finished(result, tmpLogoUrl);
                    }
                }

            }));
        }

        /// <summary>
        /// 根据资源ID获取资源详情信息
        /// </summary>
        /// <param name="strResourceID"></param>
        /// <param name="finished"></param>
        public void GetResDetail(string strResourceID, GetResourceDetailFinished finished = null)
        {
            // The raw detail callback is wrapped to add coverages. A successful detail triggers a
            // second request for the 'assets' coverage of the same ID, and finished fires only
            // after that returns. A failed detail is passed on at once, without coverages.
            GetResourceDetailFinished resInfoFinish = new GetResourceDetailFinished((response) =>
            {
                if (finished != null)
                {
                    if (response != null)
                    {
                        if (!response.IsSuccess || !string.IsNullOrEmpty(response.ErrorMsg))
                        {
                            finished(response);
                            return;
                        }

                        // 获取资源覆盖范围
                        Common.RequestInterface.NDRRequestInterface.GetResCoverage("assets", strResourceID, (resCoverageinfor) =>
                        {

                            // Coverages are rebuilt from scratch, so any list already on the
                            // response is replaced, and a null coverage reply leaves an empty
                            // list. Each record's strategy, target, target_title and target_type
                            // are copied onto a CoverageItem.
                            response.coverages = new List<CoverageItem>();
                            if (resCoverageinfor != null)
                            {
                                for (int i = 0; i < resCoverageinfor.Count; i++)
                                {
                                    CoverageItem tmpCoverageR = new CoverageItem();
                                    tmpCoverageR.strategy = resCoverageinfor[i].strategy;
                                    tmpCoverageR.target = resCoverageinfor[i].target;
                                    tmpCoverageR.targetTitle = resCoverageinfor[i].target_title;
                                    tmpCoverageR.targetType = resCoverageinfor[i].target_type;
                                    response.coverages.Add(tmpCoverageR);
                                }
                            }
                            finished(response);
                        });

                    }
                    else
                    {
                        // A null detail is turned into a failure record naming the requested ID,
                        // so finished never receives null from this method.
                        ResourceInfoData emptyRes = new ResourceInfoData();
                        emptyRes.IsSuccess = false;
                        emptyRes.ErrorMsg = "查询资源详情失败，资源ID为：" + strResourceID;
                        finished(emptyRes);
                    }
                }
            });
            // The request is sent even when finished is null; the wrapper then drops the result
            // and makes no coverage request.
            Common.RequestInterface.NDRRequestInterface.GetResDetail(strResourceID, resInfoFinish);
        }

        /// <summary>
        /// 根据分类编码获取分类总数
        /// </summary>
        /// <param name="strCategoryCode"></param>
        /// <param name="strParentCategoryID"></param>
        /// <param name="strKeyWords"></param>
        /// <param name="finished"></param>
        public void GetResCategoryCount(string strCategoryCode, string strParentCategoryID = "ROOT", string strKeyWords = "", GetCountFinished finished = null)
        {
            // Page 0 with size 999 is requested only for its nTotal, and a null reply counts as 0.
            Common.RequestInterface.NDRRequestInterface.GetResCategory(strCategoryCode, strParentCategoryID, "0", "999", strKeyWords, (reponse) =>
            {
                if (reponse != null && finished != null)
                {
                    finished(reponse.nTotal);
                }
                else if (finished != null)
                {
                    finished(0);
                }
            });
        }
        public void GetResCategory(string strCategoryCode, string strParentCategoryID, int nOffset, int nPageSize, string strKeyWords, GetResCategoryInfoFinished finished)
        {

            // Negative values fail synchronously. A page size of 0 passes here, unlike the
            // resource list queries, which require at least 1.
            if (nOffset < 0 || nPageSize < 0)
            {
                CategoryInfoData resData = new CategoryInfoData();
                resData.IsSuccess = false;
                resData.ErrorMsg = "索引或者分页值不能小于0";
                finished(resData);
                return;
            }
            // Page sizes above 500 are cut to 500, so 800 becomes 500 and the caller must page on
            // using the returned count.
            if (nPageSize > 500)
            {
                nPageSize = 500;
            }
            Common.RequestInterface.NDRRequestInterface.GetResCategory(strCategoryCode, strParentCategoryID, nOffset.ToString(), nPageSize.ToString(), strKeyWords, (reponse) =>
            {
                finished(reponse);
            });
        }

        /// <summary>
        /// 根据分类ID获取资源总数
        /// </summary>
        /// <param name="strCategoryID"></param>
        /// <param name="strKeyWords"></param>
        /// <param name="finished"></param>
        /// <param name="resStatus"></param>
        /// <param name="strCoverage"></param>
        /// <returns></returns>
        public int GetResCountByCategory(string strCategoryID, string strKeyWords, GetCountFinished finished = null, ResLifeCycleStatus resStatus = ResLifeCycleStatus.CREATED, string strCoverage = "Org/nd/OWNER")
        {
            // The count arrives only through finished, from the nTotal of a list query. The int
            // return value is always 0, because the query completes later. The 999 page size is
            // cut to 500 by GetResListByCategory.
            GetResListByCategory(strCategoryID, strKeyWords, 0, 999, (reponse) =>
             {
                 if (reponse != null && finished != null)
                 {
                     finished(reponse.nTotal);
                 }
                 else if (finished != null)
                 {
                     finished(0);
                 }
             }, resStatus, strCoverage);

            return 0;
        }
        /// <summary>
        /// 按照普通模式查询方式获取资源
        /// </summary>
        /// <param name="strCategoryID"></param>
        /// <param name="strKeyWords"></param>
        /// <param name="nOffset"></param>
        /// <param name="nPageSize"></param>
        /// <param name="finished"></param>
        /// <param name="strCoverage"></param>
        /// <param name="resStatus"></param>
        public void GetResListByCategory(string strCategoryID, string strKeyWords, int nOffset, int nPageSize, GetResListFinished finished, ResLifeCycleStatus resStatus = ResLifeCycleStatus.CREATED, string strCoverage = "Org/nd/OWNER")
        {
            // The offset must be 0 or more and the page size at least 1. Otherwise finished gets a
            // failure at once and no request is made.
            if (nOffset < 0 || nPageSize <= 0)
            {
                ResListInfoData resData = new ResListInfoData();
                resData.IsSuccess = false;
                resData.ErrorMsg = "索引值不能小于0，分页值不能小于等于0";
                if (finished != null)
                    finished(resData);
                return;
            }
            if (nPageSize > 500)
            {
                nPageSize = 500;
            }
            // The filter selects one lifecycle status, 'status eq CREATED' with the default.
            string strSearchTitle = "status eq " + resStatus.ToString();


            NDRRequestInterface.GetResListByCategory(strKeyWords, nOffset.ToString(), nPageSize.ToString(), strCategoryID, strCoverage, strSearchTitle, (reponse) =>
            {
                if (finished != null)
                {
                    finished(reponse);
                }
            });
        }

        /// <summary>
        /// 精确查找资源,搜索方式通过tags标签数组关系取搜索
        /// </summary>
        /// <param name="listTags"></param>
        /// <param name="relations"></param>
        /// <param name="nOffset"></param>
        /// <param name="nPageSize"></param>
        /// <param name="finished"></param>
        /// <param name="resStatus"></param>
        public void GetResListByTagsPreciseSearch(string strCategoryID, List<string> listTags, int nOffset, int nPageSize, GetResListFinished finished, TagRelation relations = TagRelation.AND, ResLifeCycleStatus resStatus = ResLifeCycleStatus.CREATED, string strCoverage = "Org/nd/OWNER")
        {
            if (nOffset < 0 || nPageSize <= 0)
            {
                ResListInfoData resData = new ResListInfoData();
                resData.IsSuccess = false;
                resData.ErrorMsg = "索引值不能小于0，分页值不能小于等于0";
                if (finished != null)
                    finished(resData);
                return;
            }
            if (nPageSize > 500)
            {
                nPageSize = 500;
            }
            string strSearchTitle = "status eq " + resStatus.ToString();
            string strKeyWords = "";
            string strSymbolCombine = "";
            // AND joins the tags with ' and ' inside one value, and OR starts a new tags parameter
            // for each tag. For ['red', 'chair'], AND gives 'red and chair' and OR gives
            // 'red&tags=chair'. A null or empty list leaves the keywords empty.
            if (relations == TagRelation.AND)
            {
                strSymbolCombine = " and ";
            }
            else if (relations == TagRelation.OR)
            {
                strSymbolCombine = "&tags=";
            }

            if (listTags != null && listTags.Count > 0)
            {
                for (int i = 0; i < listTags.Count; i++)
                {
                    strKeyWords += listTags[i];
                    if (i < listTags.Count - 1)
                    {
                        strKeyWords += strSymbolCombine;
                    }
                }
            }

            NDRRequestInterface.GetResList(strKeyWords, nOffset.ToString(), nPageSize.ToString(), strCategoryID, strCoverage, strSearchTitle, (response) =>
            {
                if (finished != null)
                {
                    finished(response);
                }
            });
        }

        /// <summary>
        /// 模糊查找资源,可设置反激关系，整体持相对模糊关系。
        /// </summary>
        /// <param name="listTags"></param>
        /// <param name="symbol"></param>
        /// <param name="nOffset"></param>
        /// <param name="nPageSize"></param>
        /// <param name="finished"></param>
        /// <param name="resStatus"></param>
        public void GetResListByTagsFuzzySearch(string strCategoryID, List<string> listTags, int nOffset, int nPageSize, GetResListFinished finished, Operator symbol = Operator.Equal, ResLifeCycleStatus resStatus = ResLifeCycleStatus.CREATED, string strCoverage = "Org/nd/OWNER")
        {
            if (nOffset < 0 || nPageSize <= 0)
            {
                ResListInfoData resData = new ResListInfoData();
                resData.IsSuccess = false;
                resData.ErrorMsg = "索引值不能小于0，分页值不能小于等于0";
                if (finished != null)
                    finished(resData);
                return;
            }
            if (nPageSize > 500)
            {
                nPageSize = 500;
            }
            string strSearchTitle = "status eq " + resStatus.ToString();
            string strSeachProp = "";
            // Equal is handed to the precise search with OR, so finished is called from there and
            // nothing below runs.
            if (symbol == Operator.Equal)
            {
                GetResListByTagsPreciseSearch(strCategoryID, listTags, nOffset, nPageSize, finished, TagRelation.OR, resStatus, strCoverage);
                return;
            }
            else if (symbol == Operator.Like)
            {
                strSeachProp = "&prop=tags like ";
            }
            // For Like, each tag adds its own 'tags like' property to the status filter. ['red',
            // 'chair'] gives 'status eq CREATED&prop=tags like red&prop=tags like chair', and the
            // keyword argument is left empty.
            if (listTags != null && listTags.Count > 0)
            {
                for (int i = 0; i < listTags.Count; i++)
                {
                    strSearchTitle += strSeachProp;
                    strSearchTitle += listTags[i];
                }
            }
            //调用构建的GetResList接口
            NDRRequestInterface.GetResList("", nOffset.ToString(), nPageSize.ToString(), strCategoryID, strCoverage, strSearchTitle, (reponse) =>
            {
                if (finished != null)
                {
                    finished(reponse);
                }
            });
        }

        /// <summary>
        /// （废弃，目前没使用该接口）
        /// </summary>
        /// <param name="nTask">N task.</param>
        [Obsolete("此接口失效")]
        public void SetMaxRequestTask(int nTask)
        {
        }

        /// <summary>
        /// 多条件的搜索查询，建议该接口不要使用
        /// </summary>
        /// <param name="listCategoryID"></param>
        /// <param name="listWords"></param>
        /// <param name="nOffset"></param>
        /// <param name="nPageSize"></param>
        /// <param name="finished"></param>
        /// <param name="strCoverage"></param>
        /// <param name="resStatus"></param>
        [Obsolete("该接口不建议使用，由于业务改变，后续会根据使用场景提供优化的接口")]
        public void GetResListMultiCondition(List<string> listCategoryID, List<string> listWords, int nOffset, int nPageSize, GetResListFinished finished = null, ResLifeCycleStatus resStatus = ResLifeCycleStatus.CREATED, string strCoverage = "Org/nd/OWNER")
        {

            // Category IDs are joined with ' AND ' and words with ',', then passed as the category
            // and the keywords. ['c1', 'c2'] and ['a', 'b'] become 'c1 AND c2' and 'a,b'.
            string strCategoryID = "";
            string strSeachTitle = "";
            if (listCategoryID != null)
            {
                for (int i = 0; i < listCategoryID.Count; i++)
                {
                    strCategoryID += listCategoryID[i];
                    if (i != listCategoryID.Count - 1)
                    {
                        strCategoryID += " AND ";
                    }
                }
            }

            if (listWords != null)
            {
                for (int i = 0; i < listWords.Count; i++)
                {
                    strSeachTitle += listWords[i];
                    if (i != listWords.Count - 1)
                    {
                        strSeachTitle += ",";
                    }
                }
            }
            GetResListByCategory(strCategoryID, strSeachTitle, nOffset, nPageSize, (reponse) =>
            {
                if (finished != null)
                {
                    finished(reponse);
                }
            }, resStatus, strCoverage);
        }

        /// <summary>
        /// 该接口不建议使用，由于业务改变，后续会根据使用场景提供优化的接口
        /// </summary>
        /// <param name="listCategoryID"></param>
        /// <param name="listWords"></param>
        /// <param name="nOffset"></param>
        /// <param name="nPageSize"></param>
        /// <param name="finished"></param>
        /// <param name="strCoverage"></param>
        /// <param name="resStatus"></param>
        [Obsolete("该接口不建议使用，由于业务改变，后续会根据使用场景提供优化的接口")]
        public void GetResListMultiConditionWithTag(List<string> listCategoryID, List<string> listWords, int nOffset, int nPageSize, GetResListFinished finished = null, ResLifeCycleStatus resStatus = ResLifeCycleStatus.CREATED, string strCoverage = "Org/nd/OWNER")
        {
            //在此将传入的条件组建成具体的列表类型，为传入筛选条件
            string strCategoryID = "";
            string strSeachTitle = "";
            if (listCategoryID != null)
            {
                for (int i = 0; i < listCategoryID.Count; i++)
                {
                    strCategoryID += listCategoryID[i];
                    if (i != listCategoryID.Count - 1)
                    {
                        strCategoryID += " AND ";
                    }
                }
            }

            if (listWords != null)
            {
                for (int i = 0; i < listWords.Count; i++)
                {
                    strSeachTitle += listWords[i];
                    if (i != listWords.Count - 1)
                    {
                        strSeachTitle += " and ";
                    }
                }
            }
            // Words are joined with ' and ' and prefixed with '&tags=', so ['a', 'b'] becomes
            // '&tags=a and b' as the keyword argument. A null list still yields '&tags='.
            strSeachTitle = "&tags=" + strSeachTitle;

            GetResListByCategory(strCategoryID, strSeachTitle, nOffset, nPageSize, (reponse) =>
            {
                if (finished != null)
                {
                    finished(reponse);
                }
            }, resStatus, strCoverage);
        }


        /// <summary>
        /// 该接口不建议使用，由于业务改变，后续会根据使用场景提供优化的接口
        /// </summary>
        /// <param name="listCategoryID"></param>
        /// <param name="listWords"></param>
        /// <param name="wordsSymbol"></param>
        /// <param name="nOffset"></param>
        /// <param name="nPageSize"></param>
        /// <param name="finished"></param>
        /// <param name="strCoverage"></param>
        /// <param name="resStatus"></param>
        [Obsolete("该接口不建议使用，由于业务改变，后续会根据使用场景提供优化的接口")]
        public void GetResListMultiConditionWithSymbol(List<string> listCategoryID, List<string> listWords, string wordsSymbol, int nOffset, int nPageSize, GetResListFinished finished = null, ResLifeCycleStatus resStatus = ResLifeCycleStatus.CREATED, string strCoverage = "Org/nd/OWNER")
        {
            //在此将传入的条件组建成具体的列表类型，为传入筛选条件
            string strCategoryID = "";
            string strSeachTitle = "";

            if (listCategoryID != null)
            {
                for (int i = 0; i < listCategoryID.Count; i++)
                {
                    strCategoryID += listCategoryID[i];
                    if (i != listCategoryID.Count - 1)
                    {
                        strCategoryID += " AND ";
                    }
                }
            }

            if (listWords != null)
            {
                string tempString = "";
                for (int i = 0; i < listWords.Count; i++)
                {
                    string tSearchData = listWords[i];
                    // A word ending in wordsSymbol loses that suffix and is also emitted as a
                    // separate tags parameter. Every word, trimmed or not, then goes into one '
                    // and ' list. With symbol '*' and ['a*', 'b'] the keywords become
                    // '&tags=a&tags=a and b'.
                    if (tSearchData.EndsWith(wordsSymbol))
                    {
                        int index = tSearchData.LastIndexOf(wordsSymbol);
                        if (index != -1)
                        {
                            tSearchData = tSearchData.Remove(index);
                            strSeachTitle += "&tags=" + tSearchData;

                        }
                    }
                    tempString += tSearchData + " and ";
                }
                // The trailing ' and ' left by the loop is cut off before the list is appended.
                if (tempString.EndsWith(" and "))
                {
                    int index = tempString.LastIndexOf(" and ");
                    if (index != -1)
                    {
                        tempString = tempString.Remove(index);
                    }
                }
                strSeachTitle += "&tags=" + tempString;
            }
            GetResListByCategory(strCategoryID, strSeachTitle, nOffset, nPageSize, (reponse) =>
            {
                if (finished != null)
                {
                    finished(reponse);
                }
            }, resStatus, strCoverage);
        }



        /// <summary>
        /// 获取资源关联的ID
        /// </summary>
        /// <param name="strResourceID"></param>
        /// <param name="finished"></param>
        /// <param name="resStatus"></param>
        /// <param name="strCoverage"></param>
        public void GetResRelations(string strResourceID, GetResRelationIDsFinished finished = null, ResLifeCycleStatus resStatus = ResLifeCycleStatus.CREATED, string strCoverage = "Org/nd/OWNER")
        {
            string strSeachTitle = "status eq " + resStatus.ToString();
            List<string> listTask = new List<string>();
            // listTask is handed to GetResRelationsList and checked in the callback. Results are
            // delivered only while it holds 0 or 1 entries, and a null result is dropped.
            ResourceApi.Instance.GetResRelationsList(listTask, strResourceID, strCoverage, strSeachTitle, (result) =>
                {
                    if (finished != null && result != null)
                    {
                        if (listTask.Count == 1 || listTask.Count == 0)
                        {
                            // Duplicate IDs are removed, so [x, y, x] gives x and y once each.
                            result = result.Distinct().ToList();
                            finished(result);
                        }
                    }
                });
        }

        /// <summary>
        /// 获取分类的 tags 标签
        /// </summary>
        /// <param name="strCategoryID"></param>
        /// <param name="finished"></param>
        [Obsolete("此接口失效")]
        public void GetResCategoryTags(string strCategoryID, GetTagsFinished finished = null)
        {
            ResourceApi.Instance.GetCategoryTags(strCategoryID, (result) =>
            {
                if (finished != null && result != null)
                {
                    finished(result);
                }
            });
        }

        /// <summary>
        /// 根据条件搜索文件
        /// </summary>
        /// <param name="strCategoryID"></param>
        /// <param name="strKeyWords"></param>
        /// <param name="nOffset"></param>
        /// <param name="nPageSize"></param>
        /// <param name="strProp"></param>
        /// <param name="listEx"></param>
        /// <param name="finished"></param>
        /// <param name="strCoverage"></param>
        public void SearchFile(string strCategoryID, string strKeyWords, int nOffset, int nPageSize, string strProp, List<string> listEx, GetResListFinished finished = null, string strCoverage = "Org/nd/OWNER")
        {
            string strSearchEx = "";
            // Each excluded category becomes its own parameter, so ['x', 'y'] gives
            // '&category_exclude=x&category_exclude=y'. listEx must not be null, paging is passed
            // on unchecked, and a null reply is dropped without calling finished.
            for (int i = 0; i < listEx.Count; i++)
            {
                strSearchEx += "&category_exclude=" + listEx[i];
            }
            NDRRequestInterface.SearchFiles(strKeyWords, nOffset.ToString(), nPageSize.ToString(), strCategoryID, strCoverage, strSearchEx, strProp, (reponse) =>
            {
                if (reponse != null && finished != null)
                {
                    finished(reponse);
                }
            });
        }

        /// <summary>
        /// 查询指定分类下所有资源信息
        /// </summary>
        /// <param name="strCategoryID"></param>
        /// <param name="finished"></param>
        /// <param name="resStatus"></param>
        /// <param name="strCoverage"></param>
        public void GetAllResInfoByCategory(string strCategoryID, GetResListFinished finished, ResLifeCycleStatus resStatus = ResLifeCycleStatus.CREATED, string strCoverage = "Org/nd/OWNER")
        {
            // A first query with page size 1 is made only to learn nTotal; its records are not
            // used.
            GetResListByCategory(strCategoryID, "", 0, 1, (resCountResult) =>
            {
                if (resCountResult.IsSuccess)
                {
                    ResListInfoData resultAllRes = new ResListInfoData();
                    resultAllRes.nTotal = resCountResult.nTotal;
                    int nOffset = 0;
                    int nPageSize = 500;
                    // Pages of 500 are requested, and the count is nTotal / 500 + 1. A total of
                    // 1200 gives 3 pages at offsets 0, 500 and 1000; 1000 also gives 3, with the
                    // last page empty; 0 gives 1.
                    int requestCount = resCountResult.nTotal / nPageSize + 1;
                    int nCount = 0;
                    for (int i = 0; i < requestCount; i++)
                    {
                        nOffset = nPageSize * i;
                        GetResListByCategory(strCategoryID, "", nOffset, nPageSize, (retResData) =>
                        {
                            // All pages are requested without waiting, so their replies are
                            // appended in arrival order. The shared counter fires finished once
                            // every page has replied.
                            nCount += 1;
                            if (retResData.IsSuccess)
                            {
                                resultAllRes.listRes.AddRange(retResData.listRes);
                                resultAllRes.IsSuccess = true;
                            }
                            else
                            {
                                resultAllRes.IsSuccess = false;
                                resultAllRes.ErrorMsg = retResData.ErrorMsg;
                            }
                            if (nCount == requestCount)
                            {
                                // A success on a later page sets IsSuccess back to true, so this
                                // final check on ErrorMsg is what marks the whole result failed
                                // when any page failed.
                                if (!string.IsNullOrEmpty(resultAllRes.ErrorMsg))
                                {
                                    resultAllRes.IsSuccess = false;
                                }
                                finished(resultAllRes);
                            }
                        }, resStatus, strCoverage);
                    }
                }
                else
                {
                    finished(resCountResult);
                }
            }, resStatus, strCoverage);
        }
        /// <summary>
        /// 根据所传分类,获取上传分类数据
        /// </summary>
        /// <param name="strCategoryCode"></param>
        /// <param name="strCategoryID"></param>
        /// <param name="finished"></param>
        public void GetCategoryList(string strCategoryCode, string strCategoryID, GetResCategoryInfoFinished finished)
        {
            // '&is_all=true' rides on the category ID argument, adding a query flag to the
            // request. The offset of 0 and page size of 1 are fixed.
            NDRRequestInterface.GetResCategory(strCategoryCode, strCategoryID + "&is_all=true", "0", "1", "", (reponse) =>
            {
                if (finished != null)
                {
                    finished(reponse);
                }
            });
        }

        /// <summary>
        /// 获取本分类下的文件名字
        /// </summary>
        /// <param name="strCategoryID"></param>
        /// <param name="strResName"></param>
        /// <param name="finished"></param>
        /// <param name="resStatus"></param>
        /// <param name="strCoverage"></param>
        [Obsolete("此接口失效")]
        public void GetUniqueResName(string strCategoryID, string strResName, GetUniqueName finished, ResLifeCycleStatus resStatus = ResLifeCycleStatus.CREATED, string strCoverage = "Org/nd/OWNER")
        {
            if (string.IsNullOrEmpty(strCategoryID) || string.IsNullOrEmpty(strResName))
            {
                if (finished != null)
                    finished(strResName, "分类或者资源名称不能为空");
            }

            // Titles like the name are matched within one status, ordered by title descending. For
            // 'Box' with the default status the filter is 'status eq CREATED&prop=title like
            // Box&orderby=title desc'.
            string searchTitle = "status eq " + resStatus.ToString() + "&prop=title like " + strResName + "&orderby=title desc";

            Common.RequestInterface.NDRRequestInterface.GetResListByCategory("", "0", "500", strCategoryID, strCoverage, searchTitle, (resultList) =>
            {
                if (!resultList.IsSuccess)
                {
                    if (finished != null)
                        finished(strResName, "");
                    return;
                }
                // With no similar title, the name is returned unchanged with an empty error. A
                // failed first query also returns the original name.
                if (resultList.nTotal == 0)
                {
                    if (finished != null)
                        finished(strResName, "");
                    return;
                }
                ResListInfoData resultAllRes = new ResListInfoData();
                resultAllRes.nTotal = resultList.nTotal;
                string strNewResName = "";
                int nOffset = 0;
                int nPageSize = 500;
                // The page count is the same as in GetAllResInfoByCategory, nTotal / 500 + 1, and
                // each page is requested independently.
                int requestCount = resultList.nTotal / nPageSize + 1;
                int nCount = 0;
                List<string> listName = new List<string>();
                for (int i = 0; i < requestCount; i++)
                {
                    nOffset = nPageSize * i;
                    Common.RequestInterface.NDRRequestInterface.GetResListByCategory("", nOffset.ToString(), nPageSize.ToString(), strCategoryID, strCoverage, searchTitle, (retResData) =>
                        {
                            if (!retResData.IsSuccess && finished != null)
                            {
                                finished(strResName, retResData.ErrorMsg);
                                return;
                            }
                            nCount += 1;
                            // ResourceApi.GetUniqueNewName proposes one name per page, and the
                            // suffixes of all proposals are compared once the last page has
                            // answered.
                            strNewResName = ResourceApi.Instance.GetUniqueNewName(strResName, retResData.listRes);
                            listName.Add(strNewResName);
                            int index = 0;
                            if (nCount == requestCount)
                            {
                                for (int j = 0; j < listName.Count; j++)
                                {
                                    // The number after the last "_" of each collected name is
                                    // compared, and the largest wins. With strResName "Box", names
                                    // "Box_3" and "Box_7" give "Box_7". Names without "_" leave
                                    // index at 0, giving "Box_0".
                                    string[] name = listName[j].Split('_');
                                    if (name.Length >= 2)
                                    {
                                        int num;
                                        if (int.TryParse(name[name.Length - 1], out num) && index < num)
                                        {
                                            index = num;
                                        }

                                    }

                                }
                                strNewResName = strResName + "_" + index;
                                if (finished != null)
                                    finished(strNewResName, "");
                            }
                        });
                }
            });
        }

        /// <summary>
        /// 根据资源ID集合批量获取资源详细信息
        /// </summary>
        /// <param name="listGuids"></param>
        /// <param name="finished"></param>
        public void GetResInfoListByGuids(List<string> listGuids, GetResListFinished finished)
        {
            // IDs are sent in batches of 100, each with the fields string 'TI,LC,CG', and the
            // replies are merged into one ResListInfoData.
            string strFields = "TI,LC,CG";
            int nTaskCount = listGuids.Count;
            int nStart = 0;
            int nCapacity = 100;
            int requestCount = 0;
            List<List<string>> taskNum = new List<List<string>>();
            // The batch count rounds up: 250 IDs give 3 batches, 200 give 2, and 100 or fewer,
            // including 0, give 1.
            if (nTaskCount > nCapacity)
            {
                if (nTaskCount % nCapacity == 0)
                {
                    requestCount = nTaskCount / nCapacity;
                }
                else
                {
                    requestCount = nTaskCount / nCapacity + 1;
                }
            }
            else
            {
                requestCount = 1;
            }
            int nCount = 0;
            ResListInfoData resListInfor = new ResListInfoData();
            resListInfor.IsSuccess = true;
            for (int i = 0; i < requestCount; i++)
            {
                int num = nCapacity;
                // The last batch takes the remainder, so 250 IDs leave 50 for batch 3. With 0 IDs
                // the single batch has 0 entries, and an empty ID string is still sent.
                if (i == requestCount - 1 && (nTaskCount % nCapacity != 0 || nTaskCount == 0))
                {
                    num = nTaskCount % nCapacity;
                }

                string[] tem = new string[num];
                nStart = nCapacity * i;
                // CopyTo takes num IDs starting at 100 * i, so the batches do not overlap.
                listGuids.CopyTo(nStart, tem, 0, num);
                List<string> tem1 = tem.ToList();
                string strRids = "";
                for (int id = 0; id < tem1.Count; id++)
                {
                    strRids += tem1[id];
                    if (id != tem1.Count - 1)
                    {
                        // IDs are joined with '&rid=' so that each ID after the first becomes its
                        // own rid parameter; [a, b] gives 'a&rid=b'.
                        strRids += "&rid=";
                    }
                }
                Common.RequestInterface.NDRRequestInterface.GetResInfoList(strFields, strRids, (retListRes=>
                 {
                     // Batch replies are merged in arrival order. A failed batch marks the whole
                     // result failed, with the message of the last failing batch, and finished
                     // fires once all batches have replied.
                     nCount++;
                     if (!retListRes.IsSuccess)
                     {
                         resListInfor.IsSuccess = false;
                         resListInfor.ErrorMsg = retListRes.ErrorMsg;
                     }
                     resListInfor.listRes.AddRange(retListRes.listRes);
                     if (nCount == requestCount)
                     {
                         finished(resListInfor);
                     }
                 }));
            }
        }

        public void GetResourceCoverages(string ResourceID, GetCoverageFinished finished)
        {
            // Returns the raw coverage records for the 'assets' type, unlike GetResDetail, which
            // copies them into CoverageItem objects.
            Common.RequestInterface.NDRRequestInterface.GetResCoverage("assets", ResourceID, (resCoverageinfor) =>
            {
                finished(resCoverageinfor);
            });

        }

        /// <summary>
        /// 设置网络请求超时时间配置
        /// </summary>
        /// <param name="num">超时时间设置（目前暂时按照秒进行计数,接口无返回数值）</param>
        public void SetRequestTimeout(int num)
        {
            // Negative values are logged and ignored, and 0 is accepted. The value is stored in
            // the static HttpClientAdapt.RequestTimeout, so it applies to every later request from
            // any caller.
            if (num < 0)
            {
                Debug.Log("设置的网络请求超时时数不能小于0秒");
                return;
            }
            else
            {
                HttpClientAdapt.RequestTimeout = num;
            }
        }
        #endregion


        #region private
        private string CheckPathOrUrl(string strData)
        {
            if (!strData.EndsWith("/"))
            {
                strData += "/";
            }
            return strData;
        }

        private string CheckCachePath(string tmpCachePath)
        {
            string cachePath = "";
            if (string.IsNullOrEmpty(tmpCachePath))
            {
                Debug.LogError("缓存地址不能为空");
                return cachePath;
            }
            // A missing trailing separator is added first, and backslashes are then turned into
            // '/', so C:\data\cache becomes 'C:/data/cache/'. Empty input is logged and yields ''.
            if (!tmpCachePath.EndsWith("\\") && !tmpCachePath.EndsWith("/"))
            {
                tmpCachePath += "/";
            }
            if (tmpCachePath.Contains("\\"))
            {
                tmpCachePath = tmpCachePath.Replace("\\", "/");
            }
            cachePath = tmpCachePath;
            return cachePath;
        }
        private string UseConfigCache(string configCache)
        {
            string cachePath = "";
            if (string.IsNullOrEmpty(configCache))
            {
                Debug.LogError("配置路径为空");
                return cachePath;
            }
            // Literal names of Unity path properties are resolved to the real paths with a
            // trailing '/', so 'Application.persistentDataPath' gives the persistent data path
            // plus '/'. Any other text is returned unchanged, with no slash added.
            switch (configCache)
            {
                case "Application.dataPath":
                    cachePath = Application.dataPath + "/";
                    break;
                case "Application.streamingAssetsPath":
                    cachePath = Application.streamingAssetsPath + "/";
                    break;
                case "Application.persistentDataPath":
                    cachePath = Application.persistentDataPath + "/";
                    break;
                case "Application.temporaryCachePath":
                    cachePath = Application.temporaryCachePath + "/";
                    break;
                default:
                    cachePath = configCache;
                    break;
            }
            return cachePath;
        }

        private string GetJson(object o)
        {
            return JsonConvert.SerializeObject(o);
        }

        private T GetObject<T>(string v) where T : class
        {
            return JsonConvert.DeserializeObject<T>(v);
        }


        /// <summary>
        /// Builds the tag that names one file variant from the file type plus an optional platform,
        /// LOD, Unity version and style. filetype is compared to ResFileType names, and an unknown
        /// type yields ''.
        /// </summary>
        public string GetFileTag(string filetype, string strPlatForm, string strLodType, string strUnityVersion = "", string strStyleType = "")
        {
            string strFileTag = "";
            string strSymbol = "_";
            if (filetype == ResFileType.SOURCE.ToString())
            {
                strFileTag = "source";
                // Source and config tags skip a 'NONE' style, so SOURCE with style 'NONE' gives
                // 'source' and with style 'A' gives 'source_A'.
                if (!string.IsNullOrEmpty(strStyleType) && strStyleType != "NONE")
                {
                    strFileTag = strFileTag + strSymbol + strStyleType;
                }

            }
            else if (filetype == ResFileType.UNITY_PACKAGE.ToString())
            {
                strFileTag = "package";
                // Package tags add a style only after a non-empty Unity version, and 'NONE' is not
                // filtered here. Version '2018.4' with style 'NONE' gives 'package_2018.4_NONE',
                // and an empty version gives plain 'package'.
                if (!string.IsNullOrEmpty(strUnityVersion))
                {
                    strFileTag = strFileTag + strSymbol + strUnityVersion;
                    if (!string.IsNullOrEmpty(strStyleType))
                    {
                        strFileTag = strFileTag + strSymbol + strStyleType;
                    }
                }

            }
            else if (filetype == ResFileType.CONFIG.ToString())
            {
                strFileTag = "config";
                if (!string.IsNullOrEmpty(strStyleType) && strStyleType != "NONE")
                {
                    strFileTag = strFileTag + strSymbol + strStyleType;
                }
            }
            else if (filetype == ResFileType.PLATFORM_FILE.ToString())
            {
                // Platform-file tags start from the platform name and append LOD, version and
                // style in that order, skipping empty values and 'NONE'. Platform 'CROSS', LOD
                // 'NONE', version '2018.4' and style 'NONE' give 'CROSS_2018.4'.
                strFileTag = strPlatForm;
                if (!string.IsNullOrEmpty(strLodType) && strLodType != "NONE")
                {
                    strFileTag = strFileTag + strSymbol + strLodType;
                }
                if (!string.IsNullOrEmpty(strUnityVersion))
                {
                    strFileTag = strFileTag + strSymbol + strUnityVersion;
                }
                if (!string.IsNullOrEmpty(strStyleType) && strStyleType != "NONE")
                {
                    strFileTag = strFileTag + strSymbol + strStyleType;
                }
            }
            return strFileTag;
        }

        private void GetCndCsHost(string defaultHost, GetHostFinished finish)
        {
        }

        private void ChangePngToFileInfoData(ResourceInfoData resData, List<FileInfoData> listFileData)
        {
            string pngUrl = "";
            if (resData != null)
            {
                if (resData.logoInfoData != null)
                {
                    for (int i = 0; i < resData.logoInfoData.Count; i++)
                    {
                        // Only the first logo tagged 'png' is handled. It is removed from the logo
                        // list and, when a file list is given, its path is appended as a new
                        // FileInfoData, so the png travels with the files of the following update
                        // rather than as a logo.
                        if (resData.logoInfoData[i].GetLogoTag() == "png")
                        {
                            pngUrl = resData.logoInfoData[i].strFilePath;
                            resData.logoInfoData.Remove(resData.logoInfoData[i]);
                            // With no file list, the logo is still removed and the loop stops.
                            if (listFileData == null)
                                break;
                            FileInfoData tes = new FileInfoData(pngUrl);
                            listFileData.Add(tes);
                            return;
                        }
                    }
                }

            }
        }

        private void RemovePreviewFile(List<FileInfoData> listFileData)
        {
            if (listFileData != null)
            {
                for (int i = 0; i < listFileData.Count; i++)
                {
                    // Entries whose GetFileTag() is empty are dropped. The CreateResource update
                    // paths call this in the UpdateResAndFiles callback, on the list that
                    // ChangePngToFileInfoData may have extended.
                    if (string.IsNullOrEmpty(listFileData[i].GetFileTag()))
                    {
                        listFileData.Remove(listFileData[i]);
                    }
                }
            }
        }
        #endregion
    }

}
