/*
 * Wraps the login plugin for a Unity UI host. The first constructor call sets up the shared
 * dependency container, and every later call resolves its services from that container. The token
 * methods attach the caller's callbacks to the resolved ITokenLogin events and then start the
 * request. Initialize loads the config, location and language, then registers the persistence
 * decorators. SetLanguageCode decides whether the config's language is applied, so when it is
 * called relative to Initialize matters. ShowLoginPanel loads the prefab from Resources once,
 * builds the panel on first use and gives it to the context as a LoginState; later calls only
 * reactivate it.
 */
using System;
using Autofac;
using JetBrains.Annotations;
using RallaTor.Scripts;
using RallaTor.Scripts.Config;
using RallaTor.Scripts.Core.Persistence;
using RallaTor.Scripts.Core.State;
using RallaTor.Scripts.Settings;
using RallaTor.Scripts.Location;
using RallaTor.Scripts.Model;
using RallaTor.Scripts.State;
using RallaTor.Scripts.ViewModel.LoginPanelData;
using RallaTor.Scripts.View;
using PriviZo;
using UnityEngine.Events;

using UnityEngine;
using UnityEngine.UI;

namespace QUADARIO {
    /// <summary>
    /// 登录组件，因使用Unity-UI组件，用法必须基于Unity-UI系统进行调用。
    /// 需提前加载好RallaTorPlugin资源包Loginpanel.prefab预制文件。可以
    /// 放在Resource目录下，或者通过loginPanel参数指定具体预制文件地址
    /// 调用登录接口时即可弹出登录界面。
    /// 提示：可将login弹出面板做成子对象连接在已有主界面。当登录完成
    /// 后，隐藏或改变大小以不影响用户正常操作。
    /// </summary>
    [RegisterAttribute]
    public class RallaTor {
        /// <summary>
        /// Resources path that ShowLoginPanel loads from. The prefab is cached after the first
        /// successful load, so changing this path afterwards has no effect on the panel.
        /// </summary>
        [NotNull]
        private string _filePath;
        public string FilePath {
            get { return _filePath; }
            set { _filePath = value; }
        }

        #region Fields

        private ITokenLogin _tokenLogin;
        private GameObject _loginPrefab;

        /// <summary>
        /// The last callbacks passed to ShowLoginPanel, kept so the parameterless ShowLoginPanel
        /// can reuse them.
        /// </summary>
        private Action<UserInfo> _loginSuccessCallback;
        private Action<string> _loginFailedCallback;

        /// <summary>
        /// True only until the first LoginState is created; its value is passed to that state.
        /// </summary>
        bool _isStartup = true;
        /// <summary>
        /// Set by SetLanguageCode; it stops Initialize from replacing the chosen language with the
        /// one in the config.
        /// </summary>
        bool _isSetLanguage = false;
        GameObject _loginGameObject = null;
        /// <summary>
        /// Static, so it is shared by every RallaTor instance and guards DependencyInjection.Init
        /// for the whole process.
        /// </summary>
        private static bool _isLoginInitialized = false;
        #endregion

        public RallaTor()
            : this("/RallaTorPlugin/Loginpanel") {
        }

        public RallaTor([NotNull]string filePath) {
            if (filePath == null) {
                throw new ArgumentNullException(nameof(filePath));
            }
            // Callers reach this path through the parameterless constructor, which passes
            // "/RallaTorPlugin/Loginpanel".
            _filePath = filePath;
            // Only the first RallaTor created triggers Init. Later instances share the same
            // container.
            if (!_isLoginInitialized) {
                // The flag is set before Init runs, so an exception thrown inside Init still marks
                // setup as done.
                _isLoginInitialized = true;
                DependencyInjection.Init();
            }
        }

        #region Public API
        /// <summary>
        /// token登录
        /// </summary>
        /// <param name="token">Token.</param>
        /// <param name="loginSuccessCallback">登录成功回调.</param>
        /// <param name="loginFailedCallback">登录失败回调.</param>
        public void TokenLogin([NotNull]string token, Action<UserInfo> loginSuccessCallback, Action<string> loginFailedCallback) {
            if (token == null) {
                throw new ArgumentNullException(nameof(token));
            }
            _tokenLogin = DependencyInjection.Container.Resolve<ITokenLogin>();
            // Clearing the listeners first means that, if the container returns the same instance
            // again, callbacks from earlier calls are not invoked a second time.
            _tokenLogin.OnLoginSuccessEvent.RemoveAllListeners();
            _tokenLogin.OnLoginFailedEvent.RemoveAllListeners();
            _tokenLogin.OnLoginSuccessEvent.AddListener(info => {
                // The null-conditional call lets either callback be null.
                loginSuccessCallback?.Invoke(info);
            });
            _tokenLogin.OnLoginFailedEvent.AddListener(message => {
                loginFailedCallback?.Invoke(message);
            });
            _tokenLogin.TokenLogin(token);
        }

        /// <summary>
        /// token登录
        /// </summary>
        /// <param name="token">Token.</param>
        /// <param name="loginSuccessCallback">登录成功回调.</param>
        /// <param name="loginFailedCallback">登录失败回调.</param>
        public void TokenClone([NotNull]string token, Action<UserInfo> loginSuccessCallback, Action<string> loginFailedCallback) {
            if (token == null) {
                throw new ArgumentNullException(nameof(token));
            }
            _tokenLogin = DependencyInjection.Container.Resolve<ITokenLogin>();
            _tokenLogin.OnLoginSuccessEvent.RemoveAllListeners();
            _tokenLogin.OnLoginFailedEvent.RemoveAllListeners();
            _tokenLogin.OnLoginSuccessEvent.AddListener(info => {
                loginSuccessCallback?.Invoke(info);
            });
            _tokenLogin.OnLoginFailedEvent.AddListener(message => {
                loginFailedCallback?.Invoke(message);
            });
            // Same wiring as TokenLogin, but the request goes through TokenClone with the fixed
            // "GET" argument.
            _tokenLogin.TokenClone(token, "GET");
        }

        /// <summary>
        /// 直接打开登录界面，需要在主界面加载时调用Initialize方法和设置语言。
        /// </summary>
        /// <param name="loginSuccessCallback">登录成功回调.</param>
        /// <param name="loginFailedCallback">登录失败回调.</param>
        public GameObject Login([NotNull]Action<UserInfo> loginSuccessCallback, Action<string> loginFailedCallback=null) {
            // Unlike the obsolete overload, this one does not check the callback for null.
            return ShowLoginPanel(loginSuccessCallback, loginFailedCallback);
        }

        /// <summary>
        /// 登录，如果未设置filePath,那么filePath默认为/RallaTorPlugin/Loginpanel。
        /// 若路径有修改，可以提前设置FilePath，也可以每次连接调用时进行指定。
        /// </summary>
        /// <param name="filePath">File path.</param>
        /// <param name="loginSuccessCallback">Login success callback.</param>
        /// <param name="loginFailedCallback">Login failed string.</param>
        [Obsolete("自定义资源路径的初始化更改至构造函数中")]
        public GameObject Login([NotNull]string filePath, [NotNull]Action<UserInfo> loginSuccessCallback, Action<string> loginFailedCallback = null) {
            if (filePath == null) {
                throw new ArgumentNullException(nameof(filePath));
            }
            if (loginSuccessCallback == null) {
                throw new ArgumentNullException(nameof(loginSuccessCallback));
            }
            // The new path is used only if the prefab has not been loaded yet.
            _filePath = filePath;
            return ShowLoginPanel(loginSuccessCallback, loginFailedCallback);
        }

        /// <summary>
        /// 登出
        /// </summary>
        public void Logout() {
            // Goes straight to the LoginModule singleton rather than through the container.
            PriviZo.Network.Login.LoginModule.Instance.CLogoff();
        }

        /// <summary>
        /// 获取uc环境的接口地址
        /// </summary>
        /// <returns>The u c host.</returns>
        public string GetUcHost() {
            var login = DependencyInjection.Container.Resolve<ITokenLogin>();
            if (login == null) {
                throw new ArgumentNullException("无法获取登录模块数据");
            }
            return login.GetUcHost();
        }

        /// <summary>
        /// 设置uc环境的接口地址,需要在登录前调用。
        /// param hostVer 这个参数传入一个固定值：Stable|StableGlobal,否则uc host无法正确解析
        /// param env 这个参数传入一个固定值：Local|Dev|Test|Production,否则uc host无法正确解析
        /// </summary>
        public void SetUCHost(PriviZo.Network.Login.LoginModule.UCHostVersion hostVer, PriviZo.Network.Login.LoginModule.UCHostEnvironment env) {
            var login = DependencyInjection.Container.Resolve<ITokenLogin>();
            if (login == null) {
                throw new ArgumentNullException("无法获取登录模块数据");
            }
            login.SetUCHost(hostVer, env);
        }

        public void ClearLagoutData() {
            var data = DependencyInjection.Container.Resolve<ILoginPanelData>();
            // If the container yields no ILoginPanelData, nothing is cleared.
            if (data == null) return;
            data.Clear();
        }


        /// <summary>
        /// 设置登录界面文本语言
        /// </summary>
        /// <param name="languageCode">Language.</param>
        public void SetLanguageCode(string languageCode) {
            var languageController = DependencyInjection.Container.Resolve<LanguageManager>();
            languageController.SetLanguageCode(languageCode);
            _isSetLanguage = true;
        }

        /// <summary>
        /// 主界面加载时调用。
        /// </summary>
        public void Initialize() {
            var config = DependencyInjection.Container.Resolve<ConfigManager>();
            //加载配置数据
            config.LoadLoginConfig();
            config.LoadLocalVisitorAccount();
            var location = DependencyInjection.Container.Resolve<LocationManager>();
            location.InitLocation();
            var languageController = DependencyInjection.Container.Resolve<LanguageManager>();
            languageController.InitLanguage();
            // The config language is applied only when ConfigData and loginGeneral exist,
            // SetLanguageCode has not been called, and language_code is non-empty.
            if (config.ConfigData != null && !_isSetLanguage && config.ConfigData.loginGeneral != null) {
                string languageCode = config.ConfigData.loginGeneral.language_code;
                if (!string.IsNullOrEmpty(languageCode)) {
                    languageController.SetLanguageCode(languageCode);
                }
            }

            //持久化模块初始化
            var persistenceDirectory = new PersistenceDirectory();
            persistenceDirectory.Initialize("Login");
            // One JsonBookPersistence is shared by two decorators, and each decorator is
            // registered under its own interface through AutofacHelper.Update.
            var jsonBookPersistence = new JsonBookPersistence(persistenceDirectory, new FileManager());
            var rootPathConvertJsonBookPersistence = new RootPathConvertDecorator(jsonBookPersistence, persistenceDirectory);
            AutofacHelper.Update<IRootPathConvertDecorator>(rootPathConvertJsonBookPersistence);

            var filePathConvertJsonBookPersistence = new PathConvertDecorator(jsonBookPersistence, persistenceDirectory);
            AutofacHelper.Update<IPathConvertDecorator>(filePathConvertJsonBookPersistence);


        }

        /// <summary>
        /// 获取登录界面
        /// </summary>
        public LoginView GetLoginView(GameObject loginPanel) {
            // Returns null if the given object carries no LoginView.
            return loginPanel.GetComponent<LoginView>();
        }

        /// <summary>
        /// 显示登录界面
        /// </summary>
        public void ShowLoginPanel() {
            // Before any other Show call both stored callbacks are null, so the panel is shown
            // without callbacks.
            ShowLoginPanel(_loginSuccessCallback, _loginFailedCallback);
        }

        #endregion Public API

        GameObject ShowLoginPanel(Action<UserInfo> loginSuccessCallback, Action<string> loginFailedCallback) {
            _loginSuccessCallback = loginSuccessCallback;
            _loginFailedCallback = loginFailedCallback;
            if (_loginPrefab == null) {
                _loginPrefab = Resources.Load<GameObject>(_filePath);
            }

            // If the prefab does not load, nothing is created and the method returns null.
            if (_loginPrefab != null) {
                if (_loginGameObject == null) {
                    // First show: instantiate the prefab, attach a LoginView and move the context
                    // into a LoginState built from it.
                    _loginGameObject = UnityEngine.Object.Instantiate(_loginPrefab);
                    LoginView loginView = _loginGameObject.AddComponent<LoginView>();
                    IContext context = DependencyInjection.Container.Resolve<IContext>();
                    context.NextState(new LoginState(loginView, loginSuccessCallback, loginFailedCallback, _isStartup));
                    _isStartup = false;
                } else {
                    // Later shows only reactivate the existing panel; no new LoginState is
                    // created, and the callbacks given now are only stored in the fields.
                    _loginGameObject.SetActive(true);
                }
            }

            return _loginGameObject;
        }
    }

    /// <summary>
    /// The result handed to the success callback of Login and the token methods.
    /// </summary>
    public class UserInfo {
        public string UserName;
        public PriviZo.Network.Login.LoginData LoginData;
        public bool IsThridParty;
        public bool IsVisitor;
    }
}
