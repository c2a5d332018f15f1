/*
 * Wraps the native mobile-control SDK behind one process-wide manager that a Unity host drives.
 * Init prepares the config and receive-file folders, makes sure a machine key exists in the
 * current user's registry, then starts a login. Whichever of the login success handler, the
 * failure handler or a one-second timeout coroutine runs first initialises the SDK, registers the
 * presentation window and reports the result through the stored callback; _initInvoked keeps that
 * to one run. After that, the public methods forward page, play-state, thumbnail, toast, brush,
 * file-transfer, language and pass-through requests to MobileSdkMgr, most of them as JSON
 * parameter objects.
 */
using System;
using System.Collections;
using System.IO;
using BestHTTP;
using ND3DPPTCommon;
using PriviZo.Network;
using PriviZo.Network.Login;
using UnityEngine;

namespace PriviZo.MobileControl
{
    public class MobileControlMgr
    {
        /// <summary>
        /// Guards creation of the singleton: the outer null check in Instance skips the lock once
        /// the instance exists, and the inner check stops two threads that both saw null from each
        /// creating a manager.
        /// </summary>
        private static object locker = new object();

        private static MobileControlMgr _instance;

        public static MobileControlMgr Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new MobileControlMgr();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Set only by OnLoginSuccess and cleared by UnInit. While it is null, Init starts a new
        /// login instead of initialising the SDK directly, and a failed or timed-out login
        /// initialises the SDK with it still null.
        /// </summary>
        private LoginData _loginData;

        /// <summary>
        /// Window handle passed to the page and play-state calls and, converted to 32-bit values,
        /// into the window info sent after initialisation.
        /// </summary>
        private IntPtr _hPresWnd;

        private PPTInfoObject pptInfoObject;

        /// <summary>
        /// Lazily created cache of the presentation info. Every pptinfo update changes this one
        /// object and sends it whole, so a name update also resends the current slide count and
        /// rects. UnInit clears the backing field, so the next access restores these defaults.
        /// </summary>
        private PPTInfoObject PPTInfoObject
        {
            get
            {
                if (pptInfoObject == null)
                {
                    pptInfoObject = new PPTInfoObject()
                    {
                        ppt_name = "演示文档",
                        slide_count = 1,
                        slide_edit_size = new PPTInfoObject.Size()
                        {
                            width = 960,
                            height = 640,
                        },
						slide_show_rect = new PPTInfoObject.Rect()
						{
							left = 20,
							top = 0,
							right = 1900,
							bottom = 1200,
						},
                    };
                }

                return pptInfoObject;
            }
        }

        private string _language;

        /// <summary>
        /// Kept because the login handlers and CheckLogin run later than Init and must still report
        /// the init result.
        /// </summary>
        private Action<bool> _initCallback;

        /// <summary>
        /// Shared by OnLoginSuccess, OnloginFaild and CheckLogin: the first of them to run sets it
        /// and performs the SDK initialisation, and the others skip it. Reset to false each time
        /// Init starts a login.
        /// </summary>
        private bool _initInvoked;

        /// <summary>
        /// Private, so instances come only from Instance.
        /// </summary>
        private MobileControlMgr()
        {
        }

        // 初始化PPT SDK 
        // configPath config path;
        public void Init(IntPtr hPresWnd, string configPath, Action<bool> callback, string language)
        {
            _initCallback = callback;
            // A null or empty language falls back to zh_CN, and the value is kept for every later
            // InitSdk call.
            _language = !string.IsNullOrEmpty(language) ? language : "zh_CN";
            LogHelper.Log("MobileControlMgr InitSDk");
            // 检查 指定路径
            CheckPath(configPath);
            // A zero handle is only logged; initialisation continues and the zero value is still
            // stored and later sent as window info.
            if (hPresWnd == IntPtr.Zero)
            {
                LogHelper.LogError("Main Windows Handler is zero");
            }

            _hPresWnd = hPresWnd;
            LogHelper.Log("MobileControlMgr Init");

            // 读取或生成 machine key
            string keyName = "Machine_Key";
            string machineKey = RegeditTool.GetRegisterValue(
                "SOFTWARE\\DefaultCompany\\3DPPT",
                keyName,
                RegeditTool.RegistryKeyRoot.CurrentUser);

            // On the first run, or after the value has been removed, a new code from
            // GenerateCheckCode(64) is written under the same key path, so later runs read the
            // same value back.
            if (string.IsNullOrEmpty(machineKey))
            {
                machineKey = MathMethods.GenerateCheckCode(64);
                RegeditTool.CreateRegisterKey(keyName,
                    machineKey,
                    "SOFTWARE\\DefaultCompany\\3DPPT",
                    RegeditTool.RegistryKeyRoot.CurrentUser);
            }

            // With no stored login data, a login is started and initialisation is left to its
            // callbacks or to CheckLogin. With login data from an earlier run, the SDK is
            // initialised right here, without touching _initInvoked.
            if (_loginData == null)
            {
                // 登录
                string loginUser = "mobile.user@company.example";
                LogHelper.Log(string.Format("Start Login {0}", loginUser));
                _initInvoked = false;
                // The current environment type is read before switching to PROD for this login
                // request, and it is restored right after CLoginS is called, so LoginModule's
                // environment setting is left as it was.
                int envType = LoginModule.Instance.GetUCEnvironmentType();
                LoginModule.Instance.SetUCHost(LoginModule.UCHostVersion.v1_0, LoginModule.UCHostEnvironment.PROD);
                LoginModule.Instance.CLoginS(
                    loginUser,
                    "<password>",
                    "<org-name>",
                    OnLoginSuccess,
                    OnloginFaild);
                LoginModule.Instance.SetUCHost(LoginModule.UCHostVersion.v1_0, (LoginModule.UCHostEnvironment) envType);
                // Starts the one-second fallback, which initialises the SDK if neither login
                // callback has run by then.
                Task.CreateTask(CheckLogin(), true);
            }
            else
            {
                // The window info is sent only when SDK init succeeds, and the callback gets true
                // only if both steps succeed; for example, init true but SetPPTInfoWnd false
                // reports false.
                bool success = MobileSdkMgr.Instance.InitSdk(_loginData, _language);
                if (success)
                {
                    var info = new PPTInfoObject.wndInfo();
                    info.edit_wnd = _hPresWnd.ToInt32();
                    info.play_wnd = _hPresWnd.ToInt32();
                    success = success && SetPPTInfoWnd(info);
                }

                _initCallback?.Invoke(success);
            }
        }

        /// <summary>
        /// Clears the login data and the cached presentation info before shutting down the SDK, so
        /// the next Init logs in again and pptinfo starts from the defaults.
        /// </summary>
        public void UnInit()
        {
            _loginData = null;
            pptInfoObject = null;
            MobileSdkMgr.Instance.UnInitSDk();
        }


        IEnumerator CheckLogin()
        {
            // Unity's WaitForSeconds counts scaled time, so the delay follows Time.timeScale.
            yield return new WaitForSeconds(1f);
            // This runs only if no login callback has initialised the module yet; if login
            // succeeds after this point, only the login data is stored.
            if (_loginData == null && !_initInvoked)
            {
                _initInvoked = true;
                // _loginData is null on this path, so the SDK is initialised without login data.
                bool success = MobileSdkMgr.Instance.InitSdk(_loginData, _language);
                if (success)
                {
                    var info = new PPTInfoObject.wndInfo();
                    info.edit_wnd = _hPresWnd.ToInt32();
                    info.play_wnd = _hPresWnd.ToInt32();
                    success = success && SetPPTInfoWnd(info);
                }

                _initCallback?.Invoke(success);
            }
        }

        /// <summary>
        /// An empty configPath falls back to Unity's Application.dataPath. Both folder paths are
        /// stored in RunEnvir before creation is tried, so they stay set even if creation fails and
        /// the error is only logged.
        /// </summary>
        private void CheckPath(string configPath)
        {
            // 默认 环境 APPpath 的 MobileConfig
            if (string.IsNullOrEmpty(configPath))
            {
                configPath = Application.dataPath;
            }

            // 加入MOBILE配置目录
            RunEnvir.ConfigCachePath = Path.Combine(configPath, "MobileConfig");
            if (!Directory.Exists(RunEnvir.ConfigCachePath))
            {
                try {
                    Directory.CreateDirectory(RunEnvir.ConfigCachePath);
                }
                catch (Exception e) {
                    LogHelper.LogError(e);
                }
            }

            RunEnvir.ReceFilePath = Path.Combine(configPath, "MobileReceFile");
            if (!Directory.Exists(RunEnvir.ReceFilePath))
            {
                try {
                    Directory.CreateDirectory(RunEnvir.ReceFilePath);
                }
                catch (Exception e) {
                    LogHelper.LogError(e);
                }
            }

            // Any Cache folder under the receive-file folder is deleted recursively on each Init,
            // removing files left from an earlier session; a failure is logged and Init continues.
            string cachePath = Path.Combine(RunEnvir.ReceFilePath, "Cache");
            if (Directory.Exists(cachePath))
            {
                try
                {
                    DirectoryInfo dir = new DirectoryInfo(cachePath);
                    dir.Delete(true);
                }
                catch (Exception e)
                {
                    LogHelper.LogError(e);
                }
            }

        }

        /// <summary>
        /// The login data is stored even when initialisation already ran from CheckLogin, so the
        /// next Init call takes the direct initialisation path with it.
        /// </summary>
        private void OnLoginSuccess(LoginData loginData)
        {
            LogHelper.Log("Login Success !! ");
            _loginData = loginData;
            if (_initInvoked) return;
            _initInvoked = true;
            bool success = MobileSdkMgr.Instance.InitSdk(_loginData, _language);
            if (success)
            {
                var info = new PPTInfoObject.wndInfo();
                info.edit_wnd = _hPresWnd.ToInt32();
                info.play_wnd = _hPresWnd.ToInt32();
                success = success && SetPPTInfoWnd(info);
            }

            _initCallback?.Invoke(success);
        }

        private void OnloginFaild(HTTPRequest request, object[] ob)
        {
            // The failure is logged, the module is still initialised below and the init callback
            // gets the result of that initialisation.
            if (request?.Response != null)
            {
                LogHelper.Log("Login failed !! " + request.Response.DataAsText);
            }
            else
            {
                LogHelper.Log("Login failed !! ");
            }

            if (_initInvoked) return;
            _initInvoked = true;
            bool success = MobileSdkMgr.Instance.InitSdk(_loginData, _language);
            if (success)
            {
                var info = new PPTInfoObject.wndInfo();
                info.edit_wnd = _hPresWnd.ToInt32();
                info.play_wnd = _hPresWnd.ToInt32();
                success = success && SetPPTInfoWnd(info);
            }

            _initCallback?.Invoke(success);
        }


        // 切换编辑 和播放 模式 uid:8.1 8.1以上版本 uid可为“”
        public bool SwitchState(bool isPlay, string uid)
        {
            // No argument checks here; uid is passed on as given, empty or not, and the SDK
            // manager's result is returned.
            return MobileSdkMgr.Instance.PagePlayStateChanged(_hPresWnd, isPlay, uid);
        }

        // 切换页码 num必须大于0
        public bool PageChanaged(int num)
        {
            // Page numbers start at 1, so 0 or a negative value returns false without contacting
            // the SDK.
            if (num <= 0) return false;
            return MobileSdkMgr.Instance.PageChanaged(_hPresWnd, num);
        }

        // 获得网络二维码
        public Texture2D GetQRCodeTexture(int width = 256, int height = 256, int targetWidth = 210, int targetSpace = 23)
        {

            // The content string comes from the SDK, and the texture is built by QRCodeHelper,
            // which returns null for empty content.
            string content = MobileSdkMgr.Instance.GetQRCodeContent();
            return QRCodeHelper.GetQRCodeTexture(content, width, width, targetWidth, targetSpace);
        }

        // 发送时消息 session为空就是群发
        public bool SendToast(string session, string toast)
        {
            if (string.IsNullOrEmpty(toast)) return false;
            return MobileSdkMgr.Instance.SendToast(session, toast);
        }

        // 发送文件给 移动端 pageNum >0； path为缩略图绝对路径地址  IsHD是否是高清
        public bool SendThumbFile(string session, int pageNum, string path, bool isHD)
        {
            // Both session and path must be non-empty here; SendThumbFileForward below sends with
            // an empty session instead.
            if (string.IsNullOrEmpty(session) || string.IsNullOrEmpty(path)) return false;
            return MobileSdkMgr.Instance.SendThumbFile(session, path, pageNum, isHD);
        }


        /// <summary>
        /// Same as SendThumbFile but with an empty session string, so the caller needs no session.
        /// </summary>
        public bool SendThumbFileForward(int pageNum, string path, bool isHD)
        {
            if (string.IsNullOrEmpty(path)) return false;
            return MobileSdkMgr.Instance.SendThumbFile("", path, pageNum, isHD);
        }


        // 只更新文件名
        public bool SetPPTName(string pptName)
        {
            // An empty name returns false and leaves the cache unchanged; otherwise only the name
            // changes and the whole cached object is sent.
            if (string.IsNullOrEmpty(pptName)) return false;
            PPTInfoObject.ppt_name = pptName;
            return MobileSdkMgr.Instance.SetParamJson(ParamType.pptinfo, PPTInfoObject);
        }

        // 只更新页数
        public bool SetPageCount(int pageCount)
        {
            if (pageCount <= 0) return false;
            PPTInfoObject.slide_count = pageCount;
            return MobileSdkMgr.Instance.SetParamJson(ParamType.pptinfo, PPTInfoObject);
        }

        // 更新文件名和页数
        public bool SetPPTInfo(string pptName, int pageCount, string uid)
        {
            if (string.IsNullOrEmpty(pptName) || pageCount <= 0) return false;
            PPTInfoObject.ppt_name = pptName;
            PPTInfoObject.slide_count = pageCount;
            // Unlike the single-field setters, this passes uid on to SetParamJson.
            return MobileSdkMgr.Instance.SetParamJson(ParamType.pptinfo, PPTInfoObject, uid);
        }

		// 设置PPTInfo
		public bool SetPPTInfoWnd(PPTInfoObject.wndInfo currentWndInfo)
		{
			// A separate copy is sent so that its show rect covers the full screen and
			// isUpdateThumb is false. The cache takes the same window and rect but does not have
			// isUpdateThumb set here. With a 1920×1080 screen, both rects become left 0, top 0,
			// right 1920, bottom 1080.
			PPTInfoObject info = new PPTInfoObject
			{
				ppt_name = PPTInfoObject.ppt_name,
				slide_count = PPTInfoObject.slide_count,
				slide_edit_size = PPTInfoObject.slide_edit_size,
				window = currentWndInfo,
				isUpdateThumb = false,
				slide_show_rect = new PPTInfoObject.Rect
				{
					left = 0,
					top = 0,
					right = Screen.width,
					bottom = Screen.height
				}
			};

			PPTInfoObject.window = currentWndInfo;
			PPTInfoObject.slide_show_rect = new PPTInfoObject.Rect()
			{
				left = 0,
				top = 0,
				right = Screen.width,
				bottom = Screen.height
			};
			return MobileSdkMgr.Instance.SetParamJson(ParamType.pptinfo, info);
		}

		// 设置PPTInfo　所有参数
		public bool SetPPTInfo(string pptName, int pageSize, PPTInfoObject.Size editSize, PPTInfoObject.Rect showRect)
        {
            // Any invalid argument leaves the cache unchanged and sends the current values
            // instead, so the call can still return true after logging the error. Valid arguments
            // replace the cache with a new object, which drops window info stored earlier by
            // SetPPTInfoWnd.
            if (string.IsNullOrEmpty(pptName) || pageSize <= 0 || editSize == null || showRect == null)
            {
                LogHelper.LogError("SetPPTInfo args error;set default args");
            }
            else
            {
                pptInfoObject = new PPTInfoObject()
                {
                    ppt_name = pptName,
                    slide_count = pageSize,
                    slide_edit_size = editSize,
                    slide_show_rect = showRect,
                };
            }

            return MobileSdkMgr.Instance.SetParamJson(ParamType.pptinfo, PPTInfoObject);
        }

        /// ////////////// 笔触相关
        // 打开手机笔触界面 showLeft 是否打开左手 不打开右手
        public bool SetPPTBrushOpen(bool showLeft)
        {
            // Each brush call sends a MobileBrush whose oper names the action; only open also sets
            // value, to left or right.
            var info = new MobileBrush();
            info.oper = "open";
            if (showLeft)
            {
                info.value = "left";
            }
            else
            {
                info.value = "right";
            }

            return MobileSdkMgr.Instance.SetParamJson(ParamType.brush, info);
        }

        // 清除手机笔触
        public bool SetPPTBrushClear()
        {
            var info = new MobileBrush();
            info.oper = "clear";
            return MobileSdkMgr.Instance.SetParamJson(ParamType.brush, info);
        }

        // 关闭手机界面
        public bool SetPPTBrushClose()
        {
            var info = new MobileBrush();
            info.oper = "close";
            return MobileSdkMgr.Instance.SetParamJson(ParamType.brush, info);
        }

        // 隐藏手机笔触界面
        public bool SetPPTBrushHide()
        {
            var info = new MobileBrush();
            info.oper = "hide";
            return MobileSdkMgr.Instance.SetParamJson(ParamType.brush, info);
        }

        // 显示手机笔触界面
        public bool SetPPTBrushShow()
        {
            var info = new MobileBrush();
            info.oper = "show";
            return MobileSdkMgr.Instance.SetParamJson(ParamType.brush, info);
        }

        // 文件传输相关
        // 设置文件传输信息(PC用于建立链接使用 show_x ,show_y对应你显示按钮的屏幕坐标，需要Y坐标是反向的, qrCodePath文件传输链接二维码图片绝对路径,valueParam文件传输所需Token，可以为空) sample(0,0,c://xx,“123321”)
        public bool SetPPTFileTransfer(string qrCodePath, float showX, float showY, string valueParam)
        {
            LogHelper.Log("SetPPTFileTransfer--showX:"+showX+",showY:"+showY+",valueParam:"+valueParam+",qrCodePath:"+qrCodePath);
            // Only response_menu_pos is filled, carrying the button position, the QR image path
            // and the value. PPTFiletransferCurrenFile below sends the same object type with only
            // response_send_current_file filled.
            var info = new PPTFiletransfer
            {
                response_menu_pos = new PPTFiletransfer.ResponseMenuPos()
                {
                    QR_code_path = qrCodePath,
                    show_x = showX,
                    show_y = showY,
                    value = valueParam,
                }
            };
            return MobileSdkMgr.Instance.SetParamJson(ParamType.file_transfer, info);
        }

        // 告知当前传输的文件
        public bool PPTFiletransferCurrenFile(string filePath)
        {
            LogHelper.Log("PPTFiletransferCurrenFile--filePath:"+filePath);
            var info = new PPTFiletransfer
            {
                response_send_current_file = new PPTFiletransfer.ResponseSendCurrentFile()
                {
                    name = filePath,
                }
            };
            return MobileSdkMgr.Instance.SetParamJson(ParamType.file_transfer, info);
        }

        public bool SetMobileLanguage(string language)
        {
            if (string.IsNullOrEmpty(language)) return false;
            LogHelper.Log("Mobile SetMobileLanguage:"+language);
            SetLanguageObject info = new SetLanguageObject
            {
                value = language
            };
            // Stored before sending, so later SDK initialisation uses the new language even if
            // this send returns false.
            _language = language;
            return MobileSdkMgr.Instance.SetParamJson(ParamType.setLanguage, info);
        }

        public bool SendPassThroughData(string data)
        {
            // data is not checked and goes out as the object's value field.
            PassThroughObject info = new PassThroughObject
            {
                value = data
            };
            return MobileSdkMgr.Instance.SetParamJson(ParamType.pc2mobile_pass_through, info);
        }
    }
}
