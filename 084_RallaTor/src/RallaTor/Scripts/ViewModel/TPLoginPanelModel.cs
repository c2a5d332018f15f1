/*
 * Builds the third-party login buttons on the login view and passes their callbacks on to the
 * login module. Initialize collects platform entries from the config by name. CreateButtons then
 * shows the platforms listed by the current location: four go in the main panel and the rest go
 * behind a "more" button that reveals its panel on hover. Clicking a button only records its
 * platform in _tpType. OnTpLoginCallBack later reads that field to decide which URL prefix to
 * accept and what to forward to LoginModule. Hover tips come from TipsManager, and button images
 * are loaded from StreamingAssets.
 */
using System;
using System.Collections.Generic;
using Autofac;
using RallaTor.Scripts.Data;
using RallaTor.Scripts.Location;
using RallaTor.Scripts.Model;
using RallaTor.Scripts.Settings;
using RallaTor.Scripts.View;
using PriviZo.Network.Login;
using static PriviZo.Network.Login.LoginModule;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace RallaTor.Scripts.ViewModel
{
    public class TPLoginPanelModel
    {
        private readonly LoginView _loginView;
        private readonly ILogin _login;
        /// <summary>
        /// Platform config entries keyed by their name field. CreateButtons matches the names in
        /// the location's list against these keys.
        /// </summary>
        private Dictionary<string, ThirdPlatLoginBaseData> _tpList = new Dictionary<string, ThirdPlatLoginBaseData>();
        /// <summary>
        /// Buttons currently placed in the panels. Every CreateButtons call destroys them and
        /// builds them again.
        /// </summary>
        private List<Button> _btns=new List<Button>();
        /// <summary>
        /// Platform of the last clicked button, read by OnTpLoginCallBack. Until a button is
        /// clicked it holds the enum's default value.
        /// </summary>
        private ThirdPlatformType _tpType;

        public TPLoginPanelModel(LoginView loginView, ILogin login)
        {
            _loginView = loginView;
            _login = login;
        }

        public void Initialize()
        {
            var configmanager = DependencyInjection.Container.Resolve<ConfigManager>();

            // With no ConfigData or no ThirdPlatLogin, no platforms are registered. CreateButtons
            // still runs, so the panels are reset and hidden as needed.
            if (configmanager.ConfigData != null && configmanager.ConfigData.ThirdPlatLogin != null)
            {
                // Only non-null entries are added. Dictionary.Add throws if two configured
                // platforms have the same name.
                AddTpInfo(configmanager.ConfigData.ThirdPlatLogin.wechat);
                AddTpInfo(configmanager.ConfigData.ThirdPlatLogin.weibo);
                AddTpInfo(configmanager.ConfigData.ThirdPlatLogin.qq);
                AddTpInfo(configmanager.ConfigData.ThirdPlatLogin.edmodo);
                AddTpInfo(configmanager.ConfigData.ThirdPlatLogin.facebook);
            }
            CreateButtons();

        }

        private void ShowMoreTp(bool show)
        {
            _loginView.MoreTpBtnPanel.gameObject.SetActive(show);
        }
        /// <summary>
        /// Each call destroys the previous buttons first, so repeated calls don't pile up buttons.
        /// </summary>
        internal void CreateButtons()
        {
            ClearBtns();

            var locationManager = DependencyInjection.Container.Resolve<LocationManager>();
            var thirdlogin = locationManager.CurrLocation.ThirdPlatLogin;

            if (thirdlogin != null)
            {
                // Buttons are created in the order of the location's list. Names with no config
                // entry are skipped.
                for (int i = 0; i < thirdlogin.Count; i++)
                {
                    if (_tpList.ContainsKey(thirdlogin[i]))
                    {
                        var btn = CreateTPButton(_tpList[thirdlogin[i]]);
                        _btns.Add(btn);
                    }
                }
            }
            for (int i = 0; i < _btns.Count; i++)
            {
                // Example: six matching platforms put buttons 0 to 3 in TpBtnPanel and buttons 4
                // and 5 in MoreTpBtnPanel, and BtnMore is then shown.
                if (i < 4)
                {
                    _btns[i].transform.SetParent(_loginView.TpBtnPanel, false);
                }
                else
                {
                    _btns[i].transform.SetParent(_loginView.MoreTpBtnPanel, false);
                }
            }
            if (_btns.Count > 4)
            {
                _loginView.BtnMore.SetActive(true);
                // Moves BtnMore to the end of its parent's children, so it is laid out after its
                // siblings.
                _loginView.BtnMore.transform.SetAsLastSibling();
                var moreBtn = _loginView.BtnMore.GetComponent<CustomButton>();
                if (!moreBtn)
                {
                    moreBtn = _loginView.BtnMore.AddComponent<CustomButton>();
                }
                // Handlers are reset before new ones are added, so repeated CreateButtons calls
                // don't stack show and hide callbacks.
                moreBtn.onPointerEnter = null;
                moreBtn.onPointerExit = null;
                moreBtn.onPointerEnter+=(a=> { ShowMoreTp(true); });
                moreBtn.onPointerExit += (a => { ShowMoreTp(false); });
            }
            else
            {
                _loginView.BtnMore.SetActive(false);
            }

            // The panel is hidden when the location lists no platforms. When it lists any, even
            // names with no config entry, the panel is shown except on Android and iPhone, where
            // its current state is left unchanged.
            if (thirdlogin == null || thirdlogin.Count==0)
            {
                _loginView.ThirdPartyLogin.gameObject.SetActive(false);
            }
            else
            {
                if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
                {
                    _loginView.ThirdPartyLogin.gameObject.SetActive(true);
                }
            }
        }

        private void ClearBtns()
        {
            if (_btns != null)
            {
                for (int i = 0; i < _btns.Count; i++)
                {
                    GameObject.Destroy(_btns[i].gameObject);
                }
                _btns.Clear();
            }
        }

        /// <summary>
        /// The prefab is loaded from Resources once and reused for every button.
        /// </summary>
        private GameObject tpBtnPrefab;
        private Button CreateTPButton(ThirdPlatLoginBaseData data)
        {
            if(tpBtnPrefab == null)
            {
                var resPath = LoginConst.LoginResPath + "BtnTP";
                tpBtnPrefab = Resources.Load<GameObject>(resPath);
            }
            var go = UnityEngine.Object.Instantiate(tpBtnPrefab);
            var btn = go.AddComponent<CustomButton>();
            // A click only records the platform. Login continues when OnTpLoginCallBack later
            // receives the callback data.
            btn.onClick.AddListener(() =>
            {
                ThirdPartLogin(data.GetTpType());
                
            });
            // The tip text is chosen by platform type. An unlisted type gives an empty tip, which
            // TipsManager.ShowTips ignores.
            btn.onPointerEnter += (a=> {
            //进入显示提示框
                    var type = data.GetTpType();
                    var tip = GetTpTip(type);
                    TipsManager.ShowTips(tip,_loginView.transform);
            });
            btn.onPointerExit += (a => {
                //退出隐藏
                    TipsManager.HiddenTips();
            });
            var text = btn.transform.GetComponentInChildren<Text>();
            
            // With no normal icon, or one that fails to load, the button falls back to its name as
            // text with a colour-tint transition.
            if (string.IsNullOrEmpty(data.icon_normal))
            {
                text.text = data.name;
                btn.transition = Selectable.Transition.ColorTint;
            }
            else
            {
                var spriteNormal = GetSprite(data.icon_normal);

                if (spriteNormal==null)
                {
                    text.text = data.name;
                    btn.transition = Selectable.Transition.ColorTint;
                }
                else
                {
                    if (text)
                    {
                        text.gameObject.SetActive(false);
                    }
                    var img = btn.transform.GetComponent<Image>();
                    img.sprite = spriteNormal;
                    // Sprite swap is used. The hover, press and disabled sprites load from their
                    // own paths and are null when a path is empty or fails to load.
                    btn.transition = Selectable.Transition.SpriteSwap;
                    var spriteState = btn.spriteState;
                    spriteState.highlightedSprite = GetSprite(data.icon_hover);
                    spriteState.pressedSprite = GetSprite(data.icon_press);
                    spriteState.disabledSprite = GetSprite(data.icon_disable);
                    btn.spriteState = spriteState;
                }
            }
           

            return btn;
        }
        /// <summary>
        /// WEIXIN and WEIXINSERVER share the WeChat tip. Any other type returns an empty string.
        /// </summary>
        private string GetTpTip(ThirdPlatformType type)
        {
            var tip = string.Empty;
            switch (type)
            {
                case ThirdPlatformType.QQ:
                    tip = LoginConst.QQTips;
                    break;
                case ThirdPlatformType.WEIXIN:
                case ThirdPlatformType.WEIXINSERVER:
                    tip = LoginConst.WeChatTips;
                    break;
                case ThirdPlatformType.SINAWB:
                    tip = LoginConst.WeiboTips;
                    break;
                case ThirdPlatformType.EDMODO:
                    tip = LoginConst.EdmodoTips;
                    break;
                case ThirdPlatformType.FACEBOOK:
                    tip = LoginConst.FacebookTips;
                    break;
            }
            return tip;
        }
        /// <summary>
        /// 本地加载图片
        /// </summary>
        private Sprite GetSprite(string path)
        {
            // An empty path returns null without making a request.
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            var filePath = Application.streamingAssetsPath+LoginConst.LoginAssetPath + path;
            var cache = new WWW(filePath);

            // Loops on isDone, so the method returns only after the load has finished or failed.
            while (true)
            {
                if (cache.isDone)
                {
                    break;
                }
            }
            // A load error is logged and the method returns null.
            if (cache.error != null)
            {
                Debug.LogError(cache.error);
            }
            else if (cache.texture != null)
            {
                // The sprite uses a fixed 70×70 rect from the texture's bottom-left corner, with
                // its pivot at Vector2.zero.
                var aa=Sprite.Create(cache.texture, new Rect(0, 0, 70, 70), Vector2.zero);

                return aa;
            }

            return null;
        }

        /// <summary>
        /// Null entries are ignored and only entries that exist are keyed by name.
        /// </summary>
        private void AddTpInfo(ThirdPlatLoginBaseData data)
        {
            if (data!=null)
            {
                _tpList.Add(data.name, data);
            }
        }

        private void ThirdPartLogin(ThirdPlatformType type)
        {
            _tpType = type;
        }

        private void OnBrowserInited()
        {
        }

        /// <summary>
        /// Fills the URL template from _login using string.Format and per-platform config. Edmodo
        /// supplies org_name as {0}. Facebook supplies client_id, redirect_uri and state. Both
        /// WeChat types supply app_id, the escaped redirect_uri and state. If the config entry is
        /// missing, or the type is another one, the template is returned unformatted.
        /// </summary>
        private string GetThirdPartyUrl(ThirdPlatformType type)
        {
            string url = _login.ThirdPartyUrl(type);
            var location= DependencyInjection.Container.Resolve<LocationManager>();
            var env = DependencyInjection.Container.Resolve<ConfigManager>();

            switch (type)
            {
                case ThirdPlatformType.EDMODO:
                {
                    if (env.ConfigData!=null && env.ConfigData.ThirdPlatLogin!=null && env.ConfigData.ThirdPlatLogin.edmodo!=null)
                    {
                            var edmodo = env.ConfigData.ThirdPlatLogin.edmodo;
                        url = string.Format(url, edmodo.org_name);
                    }
                        break;
                }
                case ThirdPlatformType.FACEBOOK:
                {
                        if (env.ConfigData != null && env.ConfigData.ThirdPlatLogin != null && env.ConfigData.ThirdPlatLogin.facebook!= null)
                        {
                            var Facebook = env.ConfigData.ThirdPlatLogin.facebook;
                            url = string.Format(url, Facebook.client_id,Facebook.redirect_uri, Facebook.state);
                        }
                    break;
                }
                case ThirdPlatformType.WEIXINSERVER:
                {
                        env = DependencyInjection.Container.Resolve<ConfigManager>();

                        if (env.ConfigData != null && env.ConfigData.ThirdPlatLogin != null && env.ConfigData.ThirdPlatLogin.wechat != null)
                        {
                            var weChat = env.ConfigData.ThirdPlatLogin.wechat;
                            // The redirect URI is URL-escaped before it is placed into the WeChat
                            // URL template.
                            var decodeRedirectUri = WWW.EscapeURL(weChat.redirect_uri);
                            url = string.Format(url, weChat.app_id, decodeRedirectUri, weChat.state);
                        }
                        break;
                }
                case ThirdPlatformType.WEIXIN:
                {
                        env = DependencyInjection.Container.Resolve<ConfigManager>();

                        if (env.ConfigData != null && env.ConfigData.ThirdPlatLogin != null && env.ConfigData.ThirdPlatLogin.wechat != null)
                        {
                            var weChat = env.ConfigData.ThirdPlatLogin.wechat;
                            var decodeRedirectUri = WWW.EscapeURL(weChat.redirect_uri);
                            url = string.Format(url, weChat.app_id, decodeRedirectUri, weChat.state);
                        }
                        break;
                }
            }
            return url;
        }

        /// <summary>
        /// 第三方回调 登录成功后的回调页面在这里解析
        /// </summary>
        /// <param name="data"></param>
        public void OnTpLoginCallBack(string data)
        {
            try
            {
                // Branches on the platform recorded by the last click. Each branch checks that the
                // callback starts with the expected prefix and returns without calling LoginModule
                // when it doesn't.
                switch (_tpType)
                {
                    case ThirdPlatformType.WEIXINSERVER:
                        {
                            var config = DependencyInjection.Container.Resolve<ConfigManager>();
                            if (config.ConfigData != null && config.ConfigData.ThirdPlatLogin != null && config.ConfigData.ThirdPlatLogin.wechat != null)
                            {
                                var weChat = config.ConfigData.ThirdPlatLogin.wechat;
                                // WEIXINSERVER forwards the raw callback string itself, not a
                                // token request.
                                if (data.StartsWith(weChat.redirect_uri))
                                {
                                    LoginModule.Instance.OnTPLoginCallBack(data, _tpType,false,true);
                                }
                                else
                                {
                                    return;
                                }
                            }
                            break;
                        }
                    case ThirdPlatformType.WEIXIN:
                        {
                            var config = DependencyInjection.Container.Resolve<ConfigManager>();
                            if (config.ConfigData != null && config.ConfigData.ThirdPlatLogin != null && config.ConfigData.ThirdPlatLogin.wechat != null)
                            {
                                var weChat = config.ConfigData.ThirdPlatLogin.wechat;
                                // The app secret is set on LoginModule before the prefix check, so
                                // it is set even when the callback doesn't match.
                                LoginModule.WeChatAppSecret = weChat.app_secret;
                                if (data.StartsWith(weChat.redirect_uri))
                                {
                                    // Forwards a request object carrying the app id, the whole
                                    // callback string as third_access_token, and the org name.
                                    var tokenData = new ThirdTokenRequestData {app_id = weChat.app_id,third_access_token = data,org_name=weChat.org_name};
                                    LoginModule.Instance.OnTPLoginCallBack(tokenData, _tpType,false,true);
                                }
                            }
                            else
                            {
                                return;
                            }
                            break;
                        }
                    case ThirdPlatformType.EDMODO:
                    {
                            // Edmodo compares against a fixed prefix rather than a value from the
                            // config.
                            if (data.StartsWith("https://auth.login.example/oauth/inject-token.html?type=edmodo&token="))
                            {
                                LoginModule.Instance.OnTPLoginCallBack(data, _tpType,false,true);
                            }
                            else
                            {
                                return;
                            }
                            break;
                        }
                    case ThirdPlatformType.FACEBOOK:
                    {
                            var config = DependencyInjection.Container.Resolve<ConfigManager>();
                            var facebook = config.ConfigData.ThirdPlatLogin.facebook;
                            // Facebook reads its expected prefix from redirect_uri in the config.
                            // Its token request carries client_id as the app id and the whole
                            // callback string.
                            if (data.StartsWith(facebook.redirect_uri))
                            {
                                if (config.ConfigData != null && config.ConfigData.ThirdPlatLogin != null  && config.ConfigData.ThirdPlatLogin.facebook!=null)
                                {
                                    var tokenData = new ThirdTokenRequestData();
                                    tokenData.app_id = facebook.client_id;
                                    tokenData.third_access_token = data;
                                    LocationManager location = DependencyInjection.Container.Resolve<LocationManager>();
                                    tokenData.org_name = facebook.org_name;
                                    LoginModule.Instance.OnTPLoginCallBack(tokenData, _tpType,false,true);

                                }
                            }
                            else
                            {
                                return;
                            }
                            break;
                            

                        }
                    // QQ, Weibo and any other type share one fixed prefix check and forward the
                    // raw callback string.
                    case ThirdPlatformType.QQ:
                    case ThirdPlatformType.SINAWB:
                    default:
                        {
                            if (data.StartsWith("http://sso.login.example"))
                            {
                                LoginModule.Instance.OnTPLoginCallBack(data, _tpType,false,true);
                            }
                            else
                            {
                                return;
                            }
                            break;
                        }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns responseData unchanged for Edmodo, for Facebook, and for any response that
        /// doesn't contain the fixed host.
        /// </summary>
        private string TpUrlParse(string responseData,ThirdPlatformType type)
        {
            var readData = responseData;
            switch (type)
            {
                case ThirdPlatformType.EDMODO:
                {
                    break;
                }
                case ThirdPlatformType.FACEBOOK:
                {
                    break;
                }
                default:
                {
                        //如果返回值是url通过正则表达式获取session_id 用于登录
                    if (responseData.Contains("http://ppt.login.example/"))
                    {
                        // The lookbehind and the lazy match take the text between "session_id="
                        // and the first "&fromway=". Example: "...session_id=ab12&fromway=pc"
                        // gives "ab12".
                        var patternStr = "(?<=session_id=).*?(?=&fromway=)";
                        var regex = System.Text.RegularExpressions.Regex.Matches(responseData, patternStr);
                        if (regex.Count > 0)
                        {
                            readData = regex[0].Value;
                        }
                        else
                        {

                            // If nothing matches, an error is logged and the original response is
                            // returned.
                            Debug.LogError("登录失败");
                        }
                    }

                    break;
                }
            }
            return readData;
        }
    }
}
