/*
 * Drives the account login panel: it reads saved per-user, per-region records from
 * ILoginPanelData, fills the LoginView inputs and toggles, checks input through IInputViewer, and
 * starts a login or token refresh through the ILogin service resolved from
 * DependencyInjection.Container. ILogin reports back through its success and failure events;
 * success stores a new record (encoded password and refresh token only when remember-password is
 * on), closes the panel and calls the caller's success callback, while failure shows a timed
 * localized error tip and re-enables the login buttons. Region choice goes through
 * LocationManager, which also supplies the organization and the register and forgot-password web
 * addresses.
 */
using QUADARIO;
using System;
using Autofac;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Events;
using RallaTor.Scripts.Model;
using System.Collections;
using RallaTor.Scripts.View;
using RallaTor.Scripts.Core;
using RallaTor.Scripts.Data;
using System.Runtime.CompilerServices;
using RallaTor.Scripts.Config;
using RallaTor.Scripts.Location;
using System.Collections.Generic;
using RallaTor.Scripts.Core.Coder;
using UnityEngine.EventSystems;
using RallaTor.Scripts.ViewModel.InputAuthorization;
using RallaTor.Scripts.ViewModel.LoginPanelData;

namespace RallaTor.Scripts.ViewModel
{
    /// <summary>
    /// 登录界面的VM:登录过程中使用到的数据处理与校验
    /// 绑定所有控件对应的事件
    /// </summary>
    public class LoginViewModel : AbstractViewModel
    {
        /// <summary>
        /// Third-party login part, created in Initialize; OnLocationSelected asks it to rebuild its
        /// buttons and OnCloseClick drops it.
        /// </summary>
        private TPLoginPanelModel _tpLoginPanelModel;

        private readonly LoginView _loginView;

        private readonly IInputViewer _inputViewer;
        private readonly ILoginPanelData _loginPanelData;
        private readonly Action<UserInfo> _loginSuccessCallback;
        private readonly Action<string> _loginFailedCallback;
        private readonly bool _isStartUp;
        private readonly ILogin _login;

        /// <summary>
        /// Encodes remembered passwords before they are stored and decodes them when a saved record
        /// fills the password field.
        /// </summary>
        private ICoder _coder;

        /// <summary>
        /// Resolves LocationManager on every read and returns the current region's organization, or
        /// null when no region is set; both Login and the saved record read it.
        /// </summary>
        private Data.OrganizationConfig Organization
        {
            get
            {
                LocationManager _locationManager = DependencyInjection.Container.Resolve<LocationManager>();
                if (_locationManager.CurrLocation == null)
                {
                    return null;
                }
                return _locationManager.CurrLocation.OrganizationConfig;
            }
        }

        /// <summary>
        /// Password text captured when login is clicked; on success LoginDataProcessor encodes it
        /// into the saved record.
        /// </summary>
        private string _recoverEncryptPassword = string.Empty;
        /// <summary>
        /// Running coroutine task for the error tip; a previous one is stopped before a new one
        /// starts, so only one tip timer runs at a time.
        /// </summary>
        private Task _showTipTask;
        /// <summary>
        /// Seconds the error tip stays visible.
        /// </summary>
        private float _errorTime = 4f;

        /// <summary>
        /// Selects the refresh-token branch of StartLogin; edits to the name or password, the
        /// remember toggle and SetLoginData all reset it to false.
        /// </summary>
        private bool _useToken = false;

        /// <summary>
        /// Record popped in Initialize; StartLogin reads its refresh token when _useToken is set.
        /// </summary>
        private UserLoginData _currUserLoginData;

        /// <summary>
        /// Throws ArgumentNullException for a null view, success callback, container, login
        /// service, input validator or panel data; the failure callback may be null. Both login
        /// buttons start enabled.
        /// </summary>
        public LoginViewModel(LoginView view, Action<UserInfo> loginSuccessCallback, Action<string> loginFailedCallback, bool isStartUp)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }
            _loginView = view;

            if (loginSuccessCallback == null)
            {
                throw new ArgumentNullException("loginSuccessCallback");
            }
            _loginSuccessCallback = loginSuccessCallback;
            _loginFailedCallback = loginFailedCallback;

            var container = DependencyInjection.Container;
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }
            _login = container.Resolve<ILogin>();
            if (_login == null)
            {
                throw new ArgumentNullException("_login");
            }

            IInputViewer iinputViewer = container.Resolve<IInputViewer>();
            ILoginPanelData iloginPanelData = container.Resolve<ILoginPanelData>();
            if (iinputViewer == null)
            {
                throw new ArgumentNullException("iinputViewer");
            }
            if (iloginPanelData == null)
            {
                throw new ArgumentNullException("iloginPanelData");
            }
            _inputViewer = iinputViewer;
            _loginPanelData = iloginPanelData;

            _isStartUp = isStartUp;
            _coder = container.Resolve<ICoder>();
            _loginView.BtnLogin.interactable = true;
            _loginView.BtnVLogin.interactable = true;
        }

        public override void Initialize()
        {
            base.Initialize();

            // Order matters: saved records are deserialized before LoginDataInitialize pops one,
            // and that record fills the toggles before CheckAutoLogin reads the auto-login toggle.
            _loginPanelData.DeSerialize();
            LoginDataInitialize();
            CheckAutoLogin();

            //绑定账号系统的登录成功与失败的事件
            _login.OnLoginSuccessEvent.RemoveAllListeners();
            _login.OnLoginFailedEvent.RemoveAllListeners();
            // Listeners were cleared just above, so these two handlers are the only ones receiving
            // results from the resolved login object.
            _login.OnLoginSuccessEvent.AddListener(LoginOnOnLoginSuccessEvent);
            _login.OnLoginFailedEvent.AddListener(LoginOnOnLoginFailedEvent);
            if (_loginView)SetTextOrLanguage(_loginView);

            _tpLoginPanelModel = new TPLoginPanelModel(_loginView, _login);
            _tpLoginPanelModel.Initialize();

            // Relocalizes the panel whenever the language is refreshed; OnDestroy removes this
            // handler.
            DependencyInjection.Container.Resolve<LanguageManager>().OnReflashLanguage += OnReflashLoginLanguage;
        }

        private void OnDestroy()
        {
            DependencyInjection.Container.Resolve<LanguageManager>().OnReflashLanguage -= OnReflashLoginLanguage;
        }

        private void OnReflashLoginLanguage(string code)
        {
            if (_loginView)SetTextOrLanguage(_loginView);
        }

        /// <summary>
        /// Sets each label from LanguageManager by its LoginConst key, skipping labels the view
        /// lacks; the title and the login button share one key.
        /// </summary>
        private void SetTextOrLanguage(LoginView view)
        {
            LanguageManager languageManager = DependencyInjection.Container.Resolve<LanguageManager>();
            if (view.LoginTitleText) view.LoginTitleText.text = languageManager.GetValueByKey(LoginConst.LOGIN_NAME);
            if (view.LoginBtnText) view.LoginBtnText.text = languageManager.GetValueByKey(LoginConst.LOGIN_NAME);
            if (view.UsernameHolderText) view.UsernameHolderText.text = languageManager.GetValueByKey(LoginConst.LOGIN_ENTER_USER);
            if (view.PasswordHolderText) view.PasswordHolderText.text = languageManager.GetValueByKey(LoginConst.LOGIN_ENTER_PASSWORD);
            if (view.VisitorBtnText) view.VisitorBtnText.text = languageManager.GetValueByKey(LoginConst.LOGIN_VISITORS);
            if (view.RememberPwdText) view.RememberPwdText.text = languageManager.GetValueByKey(LoginConst.LOGIN_REMEMBER_PASSWORD);
            if (view.ForgetPwdText) view.ForgetPwdText.text = languageManager.GetValueByKey(LoginConst.LOGIN_FORGOT_PASSWORD);
            if (view.RegisterText) view.RegisterText.text = languageManager.GetValueByKey(LoginConst.LOGIN_REGISTER);
            if (view.AutoLoginText) view.AutoLoginText.text = languageManager.GetValueByKey(LoginConst.LOGIN_AUTOMATIC);
            if (view.NoAccountText) view.NoAccountText.text = languageManager.GetValueByKey(LoginConst.LOGIN_NO_ACCOUNT);
            if (view.ThirdPlatformText) view.ThirdPlatformText.text = languageManager.GetValueByKey(LoginConst.LOGIN_THIRDPARTY_LOGIN);
        }

        /// <summary>
        /// Optional controls are guarded so a layout can omit them; both forget-password buttons
        /// share one handler, and the username tip shows on pointer enter and hides on exit or
        /// press.
        /// </summary>
        protected override void BindingViewModel()
        {
            _loginView.BtnClose?.onClick.AddListener(OnCloseClick);
            _loginView.BtnLogin?.onClick.AddListener(OnLoginClick);
            _loginView.BtnVLogin?.onClick.AddListener(OnVisitorLoginClick);
            _loginView.BtnRegisterRightNow?.onClick.AddListener(OnRegisterRightNow);
            _loginView.BtnForgetPassword?.onClick.AddListener(OnForgetPassword);
            _loginView.BtnforgetPassword2?.onClick.AddListener(OnForgetPassword);
            _loginView.RememberPasswordToggle?.onValueChanged.AddListener(OnRemeberPasswordValueChanged);
            _loginView.AutoLoginToggle?.onValueChanged.AddListener(OnAutoLoginValueChanged);
            _loginView.BtnClearInput?.onClick.AddListener(OnClearInputClick);
            _loginView.UserNameInput?.onEndEdit.AddListener(OnUserNameInputEnd);
            _loginView.UserNameInput?.onValueChanged.AddListener(OnUserNameInputing);
            _loginView.PasswordInput?.onValueChanged.AddListener(OnPasswordInputing);
            _loginView.UserNameInput?.onSubmit.AddListener(OnUserNameSubmit);
            _loginView.PasswordInput?.onSubmit.AddListener(OnPasswordSubmit);
            _loginView.UserNameInput?.onPointerEnter.AddListener(ShowLoginNameTip);
            _loginView.UserNameInput?.onPointerExit.AddListener(HiddenLoginNameTip);
            _loginView.UserNameInput?.onPointerDown.AddListener(HiddenLoginNameTip);

            if (_loginView.DropdownLocationSelect != null)
            {
                InitLocationDropdown();
                _loginView.DropdownLocationSelect.onValueChanged.AddListener(OnLocationSelected);
            }

            if (_loginView.UserNameInput!=null)_loginView.UserNameInput.gameObject.AddComponent<InputFieldNavigator>();
            if (_loginView.PasswordInput!=null)_loginView.PasswordInput.gameObject.AddComponent<InputFieldNavigator>();
        }

        /// <summary>
        /// The name-format tip is not shown while the field has focus.
        /// </summary>
        void ShowLoginNameTip(PointerEventData arg0)
        {
            if (!_loginView.UserNameInput.isFocused)
            {
                TipsManager.ShowTips(LoginConst.LoginNameInputTip, _loginView.transform, 0);
            }
        }

        void HiddenLoginNameTip(PointerEventData arg0)
        {
            TipsManager.HiddenTips();
        }

        /// <summary>
        /// 切换到登录界面时，检查一次自动登录开关
        /// </summary>
        private void CheckAutoLogin()
        {
            // Auto-login runs only when the panel was opened at startup and the toggle is on,
            // which SetLoginData restores from a remembered record.
            if (_loginView.AutoLoginToggle != null && _loginView.AutoLoginToggle.isOn && _isStartUp)
            {
                OnLoginClick();
            }
        }

        /// <summary>
        /// Pops the saved record with no key, points LocationManager at its region, fills the
        /// inputs only when remember-password was set, and selects that region in the dropdown;
        /// with no record nothing changes.
        /// </summary>
        private void LoginDataInitialize()
        {
            _currUserLoginData = _loginPanelData.Pop();

            if (_currUserLoginData == null)
            {
                return;
            }

            DependencyInjection.Container.Resolve<LocationManager>().SetLocation(_currUserLoginData.location);
            if (_currUserLoginData.isRemeberPassword)
            {
                SetLoginData(_currUserLoginData);
            }
            if(_loginView.DropdownLocationSelect != null) _loginView.DropdownLocationSelect.value = _currUserLoginData.location;
        }

        /// <summary>
        /// Runs when name editing ends: looks up the record keyed by the typed name and the
        /// selected region index, so a name typed with region index 1 matches only the record saved
        /// for that name at index 1.
        /// </summary>
        private void LoadLoginData(string username)
        {
            LoginPanelData.LoginPanelData.UserKey userkey = new LoginPanelData.LoginPanelData.UserKey();
            userkey.userName = username;
            // Without a region dropdown no saved record can match, so nothing is loaded.
            if (_loginView.DropdownLocationSelect == null)
            {
                return;
            }
            userkey.location = _loginView.DropdownLocationSelect.value;

            UserLoginData userLoginData = _loginPanelData.Pop(userkey);

            // Fields are filled only for a matching region whose record has remember-password set.
            if (userLoginData != null && _loginView.DropdownLocationSelect != null && userLoginData.location == _loginView.DropdownLocationSelect.value)
            {
                if (userLoginData.isRemeberPassword)
                {
                    SetLoginData(userLoginData);
                }
            }
        }

        private void SetLoginData(UserLoginData userLoginData)
        {
            if (userLoginData == null)
            {
                return;
            }

            //从本地缓存里面获取输入框的数据
            if(_loginView.UserNameInput != null)_loginView.UserNameInput.text = userLoginData.userName;
            // These follow the name on purpose: if setting the name fires OnUserNameInputing,
            // which clears the password and both toggles, these lines restore them.
            if(_loginView.RememberPasswordToggle != null)_loginView.RememberPasswordToggle.isOn = userLoginData.isRemeberPassword;
            if(_loginView.AutoLoginToggle != null)_loginView.AutoLoginToggle.isOn = userLoginData.isAutoLogin;
            // Stored passwords are encoded, so they are decoded before display.
            if(_loginView.PasswordInput != null)_loginView.PasswordInput.text = _coder.Decode(userLoginData.encryptPassword);
            _useToken = false;
        }

        private void OnUserNameInputEnd(string str)
        {
            if (!string.IsNullOrEmpty(str))
            {
                LoadLoginData(str);
            }
        }

        /// <summary>
        /// Any edit to the name drops the filled credentials: password, both toggles and token use
        /// are cleared, and the clear button shows only while the name is non-empty.
        /// </summary>
        private void OnUserNameInputing(string str)
        {
            if(_loginView.PasswordInput != null)_loginView.PasswordInput.text = string.Empty;
            if(_loginView.RememberPasswordToggle != null)_loginView.RememberPasswordToggle.isOn = false;
            if(_loginView.AutoLoginToggle != null)_loginView.AutoLoginToggle.isOn = false;
            _useToken = false;
            _loginView.BtnClearInput?.gameObject.SetActive(!string.IsNullOrEmpty(str));
        }

        /// <summary>
        /// Enter in the name field moves focus to the password field; Enter there starts login.
        /// </summary>
        private void OnUserNameSubmit()
        {
            EventSystem.current.SetSelectedGameObject(_loginView.PasswordInput.gameObject);
        }

        private void OnPasswordInputing(string arg0)
        {
            _useToken = false;
        }

        private void OnPasswordSubmit()
        {
            OnLoginClick();
        }

        private void OnClearInputClick()
        {
            if (_loginView.UserNameInput != null)
            {
                _loginView.UserNameInput.text = string.Empty;
            }
            if(_loginView.PasswordInput != null)_loginView.PasswordInput.text = string.Empty;
            if (_loginView.BtnClearInput != null) _loginView.BtnClearInput.gameObject.SetActive(false);
        }

        /// <summary>
        /// Stops the tip timer so it does not touch the view after destruction, drops the
        /// third-party part and destroys the whole panel; a successful login also closes through
        /// here.
        /// </summary>
        private void OnCloseClick()
        {
            if (_showTipTask != null)
            {
                _showTipTask.Stop();
                _showTipTask = null;
            }
            _tpLoginPanelModel = null;
            if (_loginView != null)
            {
                UnityEngine.Object.Destroy(_loginView.gameObject);
            }
        }

        private void OnLoginClick()
        {
            // 下面代码检验哪里出错了
            if (_loginView.UserNameInput != null && _loginView.PasswordInput != null)
            {
                var userNameError = _inputViewer.IsUserNameInputFormatMatch(_loginView.UserNameInput.text);
                var passwordError = _inputViewer.IsPasswordInputFormatMatch(_loginView.PasswordInput.text);

                //如果有一个错误，那么中断登录
                if (userNameError == InputError.Null || passwordError == InputError.Null)
                {
                    if (_showTipTask != null) _showTipTask.Stop();
                    // A null error code makes ShowForWhile hide the second forget-password button.
                    _showTipTask = Task.CreateTask(ShowForWhile(_errorTime, null), true);
                    return;
                }
            }

            // Kept as typed until success, when LoginDataProcessor encodes it for storage if
            // remember-password is on.
            _recoverEncryptPassword = _loginView.PasswordInput.text;
            StartLogin();
            // Both buttons stay disabled until the login service reports success or failure, whose
            // handlers re-enable them.
            _loginView.BtnLogin.interactable = false;
            _loginView.BtnVLogin.interactable = false;
        }

        /// <summary>
        /// Visitor login runs only for a UcThirdPartyLogin that has a visitor account; otherwise
        /// the panel just closes.
        /// </summary>
        private void OnVisitorLoginClick()
        {
            _loginView.BtnLogin.interactable = false;
            _loginView.BtnVLogin.interactable = false;
            if (_login is UcThirdPartyLogin)
            {
                if ((_login as UcThirdPartyLogin).HasVisitorAccount)
                {
                    _login.VisitorLogin();
                    return;
                }
            }
            OnCloseClick();
        }

        /// <summary>
        /// Opens the region's registration web page when one is configured, otherwise places a
        /// register panel from the RallaTorPlugin/RegisterPanel path under the login view, keeping
        /// its local layout since worldPositionStays is false.
        /// </summary>
        private void OnRegisterRightNow()
        {
            LocationManager locationManager = DependencyInjection.Container.Resolve<LocationManager>();
            if (locationManager.CurrLocation != null && !string.IsNullOrEmpty(locationManager.CurrLocation.RegisterWebURL))
            {
                Application.OpenURL(locationManager.CurrLocation.RegisterWebURL);
            }
            else
            {
                var panelObj = SelviBex.CreateRegisterPanel("RallaTorPlugin/RegisterPanel");
                panelObj.transform.SetParent(_loginView.transform, false);
            }
            
        }

        /// <summary>
        /// Uses the region's forgot-password page when set; otherwise WaitForWhile shows the tip
        /// panel for one second.
        /// </summary>
        private void OnForgetPassword()
        {
            LocationManager locationManager = DependencyInjection.Container.Resolve<LocationManager>();
            if (locationManager.CurrLocation != null && !string.IsNullOrEmpty(locationManager.CurrLocation.ForgetPasswordWebURL))
            {
                Application.OpenURL(locationManager.CurrLocation.ForgetPasswordWebURL);
            }
            else
            {
                Task.CreateTask(WaitForWhile(), true);
            }
        }

        /// <summary>
        /// With OnAutoLoginValueChanged this keeps auto-login implying remember-password: turning
        /// remember off turns auto off, and turning auto on turns remember on.
        /// </summary>
        private void OnRemeberPasswordValueChanged(bool isOn)
        {
            if (!isOn)
            {
                if (_loginView.AutoLoginToggle != null) _loginView.AutoLoginToggle.isOn = false;
            }
            _useToken = false;
        }

        private void OnAutoLoginValueChanged(bool isOn)
        {
            if (isOn)
            {
                if (_loginView.RememberPasswordToggle != null) _loginView.RememberPasswordToggle.isOn = true;
            }
        }

        /// <summary>
        /// Returns early when the index is in range and already the current region; otherwise it
        /// switches region, clears both toggles and both inputs, and rebuilds the third-party
        /// buttons.
        /// </summary>
        private void OnLocationSelected(int value)
        {
            LocationManager locationManager = DependencyInjection.Container.Resolve<LocationManager>();
            if (locationManager.LocationList.Locations.Count>value && locationManager.CurrLocation== locationManager.LocationList.Locations[value])
            {
                return;
            }

            locationManager.SetLocation(value);

            if (_loginView.AutoLoginToggle != null) _loginView.AutoLoginToggle.isOn = false;
            if(_loginView.RememberPasswordToggle != null)_loginView.RememberPasswordToggle.isOn = false;
            if (_loginView.UserNameInput != null) _loginView.UserNameInput.text = string.Empty;
            if(_loginView.PasswordInput != null)_loginView.PasswordInput.text = string.Empty;
            _tpLoginPanelModel?.CreateButtons();
        }

        /// <summary>
        /// Builds one option per region title and sizes the dropdown to the widest title measured
        /// at 14pt Arial, capped at 500, plus 40, with height 30. Example: titles measuring 120 and
        /// 180 give width 220; a 650-wide title gives 540.
        /// </summary>
        private void InitLocationDropdown()
        {
            LocationManager locationManager = DependencyInjection.Container.Resolve<LocationManager>();
            if (locationManager.LocationList != null && locationManager.LocationList.Locations != null)
            {
                List<Dropdown.OptionData> listOption = new List<Dropdown.OptionData>();
                int maxWidth = 0;
                for (int i = 0; i < locationManager.LocationList.Locations.Count; i++)
                {
                    string str = locationManager.LocationList.Locations[i].Title;
                    int width = GetFontlen(str, 14, "Arial");
                    if (width > maxWidth)
                    {
                        maxWidth = width;
                    }
                    Dropdown.OptionData option = new Dropdown.OptionData(str);
                    listOption.Add(option);
                }
                _loginView.DropdownLocationSelect.ClearOptions();
                if (_loginView.DropdownLocationSelect != null)
                {
                    _loginView.DropdownLocationSelect.AddOptions(listOption);
                }
                maxWidth = Mathf.Min(maxWidth, 500);
                //调整宽度
                _loginView.DropdownLocationSelect.GetComponent<RectTransform>().sizeDelta = new Vector2(maxWidth+40, 30);
            }
        }

        /// <summary>
        /// Requests the glyphs in an OS font of the given size and sums each character's advance to
        /// get the string's horizontal width; advances 7, 8 and 7 give 22, and an empty string
        /// gives 0.
        /// </summary>
        public static int GetFontlen(string str, int size,string fontStr = "Arial")
        {
            int len = 0;
            Font ft = Font.CreateDynamicFontFromOSFont(fontStr, size);
            ft.RequestCharactersInTexture(str);
            for (int i = 0; i < str.Length; i++)
            {
                CharacterInfo charInfo;
                ft.GetCharacterInfo(str[i], out charInfo);
                len += charInfo.advance;
            }
            return len;
        }

        /// <summary>
        /// Does nothing when either input is missing or empty. With _useToken set it refreshes
        /// using the saved record's refresh token; otherwise it logs in with name, password and the
        /// current organization.
        /// </summary>
        private void StartLogin()
        {
            if (_loginView.UserNameInput != null && _loginView.PasswordInput != null)
            {
                if (!string.IsNullOrEmpty(_loginView.UserNameInput.text) && !string.IsNullOrEmpty(_loginView.PasswordInput.text))
                {
                    string usercode = _loginView.UserNameInput.text;
                    if (_useToken)
                    {
                        _login.RefreshLogin(usercode,_currUserLoginData.refreshToken);
                    }
                    else
                    {
                        _login.Login(usercode, _loginView.PasswordInput.text, Organization);
                    }                  
                }
            }
        }

        /// <summary>
        /// Writes the selected region index into the record returned by Pop() and persists the
        /// records; does nothing when there is no record.
        /// </summary>
        private void LoginDataProcessor()
        {
            UserLoginData data = _loginPanelData.Pop();

            if(data == null)
            {
                return;
            }
            data.location = _loginView.DropdownLocationSelect.value;
            _loginPanelData.Serialize();
        }

        

        /// <summary>
        /// Builds the record saved after a successful password login. The encoded password, refresh
        /// token and organization name are kept only when remember-password is on; the region comes
        /// from the dropdown or, without one, from LocationManager. It is pushed under a
        /// name-plus-region key, so one name keeps separate records per region, and Serialize
        /// persists it.
        /// </summary>
        private void LoginDataProcessor(UserInfo userInfo, string encryptPassword)
        {
            if (userInfo == null)
            {
                return;
            }

            UserLoginData data = new UserLoginData()
            {
                userName = userInfo.UserName,
                encryptPassword = _loginView.RememberPasswordToggle.isOn ? _coder.Encode(encryptPassword) : string.Empty,
                refreshToken = _loginView.RememberPasswordToggle.isOn ? userInfo.LoginData?.refresh_token : string.Empty,
                org = _loginView.RememberPasswordToggle.isOn ? Organization.org_name : string.Empty,
                isVOrg = Organization.isVOrg,
                location = _loginView.DropdownLocationSelect != null ? _loginView.DropdownLocationSelect.value : DependencyInjection.Container.Resolve<LocationManager>().GetCurLocationIndex(),
                isRemeberPassword = _loginView.RememberPasswordToggle.isOn,
                isAutoLogin = _loginView.AutoLoginToggle != null && _loginView.AutoLoginToggle.isOn
            };

            LoginPanelData.LoginPanelData.UserKey userKey = new LoginPanelData.LoginPanelData.UserKey();
            userKey.userName = data.userName;
            userKey.location = data.location;

            _loginPanelData.Push(userKey, data);

            _loginPanelData.Serialize();
        }

        /// <summary>
        /// Shows the tip panel for one second, checking the view again after the wait because the
        /// panel may have been destroyed meanwhile.
        /// </summary>
        private IEnumerator WaitForWhile()
        {                    
            _loginView?.TipPanel?.SetActive(true);            
            yield return new WaitForSeconds(1f);
            if (_loginView != null)
            {
                _loginView?.TipPanel?.SetActive(false);
            }
        }

        /// <summary>
        /// Needs the error text, the second forget-password button and the error panel, otherwise
        /// does nothing. The text is localized from the code's key, the forget-password button
        /// appears only for a non-null code, and the panel hides after the given seconds.
        /// </summary>
        private IEnumerator ShowForWhile(float times,string error)
        {
            if (_loginView == null || _loginView.ErrorTipText == null || _loginView.BtnforgetPassword2 == null || _loginView.ErrorTipPanel_InputError == null) { yield break; }
            string errorKey = LoginConst.GetErrorKey(error);
            LanguageManager languageMgr = DependencyInjection.Container.Resolve<LanguageManager>();
            string errorText = languageMgr.GetValueByKey(errorKey);
            _loginView.ErrorTipText.text = errorText;
            if (error != null)
            {
                _loginView.BtnforgetPassword2.gameObject.SetActive(true);
            }
            else
            {
                _loginView.BtnforgetPassword2.gameObject.SetActive(false);
            }
            _loginView?.ErrorTipPanel_InputError?.SetActive(true);
            yield return new WaitForSeconds(times);
            _loginView?.ErrorTipPanel_InputError?.SetActive(false);
        }

        /// <summary>
        /// Replaces any running tip with one for this code, passes the code to the optional failure
        /// callback and re-enables both login buttons.
        /// </summary>
        private void LoginOnOnLoginFailedEvent(string code)
        {
            if (_showTipTask != null) _showTipTask.Stop();
            _showTipTask = Task.CreateTask(ShowForWhile(_errorTime, code), true);
            _loginFailedCallback?.Invoke(code);
            _loginView.BtnLogin.interactable = true;
            _loginView.BtnVLogin.interactable = true;
        }

        /// <summary>
        /// Only password logins are saved; third-party and visitor results skip the record. The
        /// panel closes before the success callback runs.
        /// </summary>
        private void LoginOnOnLoginSuccessEvent(UserInfo info)
        {
            if (!info.IsThridParty && !info.IsVisitor)
            {
                LoginDataProcessor(info, _recoverEncryptPassword);
            }
            OnCloseClick();
            _loginSuccessCallback?.Invoke(info);
            _loginView.BtnLogin.interactable = true;
            _loginView.BtnVLogin.interactable = true;
        }
    }
}
