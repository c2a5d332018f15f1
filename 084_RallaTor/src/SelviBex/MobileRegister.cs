/*
 * Drives mobile-number registration for an SmsRegisterView without being a component itself: it
 * reads the view's input fields, checks them and sends a MobileRegisterSession. BiselviBexView
 * subscribes it to RegisterView's register click, and Initialize subscribes it to the view's
 * country dropdown. Release removes both subscriptions, so it has to be called before the object
 * is dropped. The organization name, virtual organization id and country code are kept in fields
 * and copied into each request. Results are shown through the view's ShowErrorCode and re-raised
 * through static events shared by all instances.
 */
using System;
using Autofac;
using RallaTor;
using RallaTor.Scripts.Config;
using RallaTor.Scripts.Data;
using RallaTor.Scripts.Location;
using PriviZo.Network;
using PriviZo.Network.Login.Register.Data;
using PriviZo.Network.Login.Register.Sms;

namespace SelviBex
{
    internal class MobileRegister
    {
        private SmsRegisterView _registerView;
        /// <summary>
        /// Set only when the current organization config is marked isVOrg. Otherwise it stays null
        /// and is passed to MobileRegisterSession as null.
        /// </summary>
        private string _vOrgId;
        private string _orgName;
        private string _countryCode;
        private RegisterView _registView;

        public static event Action<SmsRegisterResponseData> onRegisterSuccess;
        public static event Action<ErrorData> onRegisterFailed;

        /// <summary>
        /// 实例化手机注册对象
        /// </summary>
        public MobileRegister(SmsRegisterView smsRegisterView)
        {
            // A null view throws ArgumentNullException before any listener is added.
            _registerView = smsRegisterView ?? throw new ArgumentNullException(nameof(smsRegisterView));

            Initialize();
        }

        public void BiselviBexView(RegisterView view)
        {
            // The first bound RegisterView wins. Later calls are ignored, so OnRegister is
            // subscribed only once.
            if(_registView != null)
            {
                return;
            }

            _registView = view;
            _registView.onRegistClickEvent += OnRegister;
        }

        /// <summary>
        /// 释放对象
        /// </summary>
        public void Release()
        {
            if (_registView != null)
            {
                _registView.onRegistClickEvent -= OnRegister;
            }

            _registerView.DropdownCountryCode.onValueChanged.RemoveListener(DropdownChanged);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Initialize()
        {
            var locationManager = DependencyInjection.Container.Resolve<LocationManager>();
            // Read once, at construction; a later location change does not update the organization
            // fields.
            OrganizationConfig orgConfig = locationManager.CurrLocation?.OrganizationConfig;
            if (orgConfig != null)
            {
                if (orgConfig.isVOrg)
                {
                    _vOrgId = orgConfig.org_id;
                }
                _orgName = orgConfig.org_name;
            }

            _registerView.DropdownCountryCode.onValueChanged.AddListener(DropdownChanged);
            // Runs the handler once with the current selection, so the country code is set before
            // the user touches the dropdown.
            DropdownChanged(_registerView.DropdownCountryCode.value);
        }

        private void DropdownChanged(int arg0)
        {
            var locationManager = DependencyInjection.Container.Resolve<LocationManager>();
            LocationModel model = locationManager.GetLocationModel(arg0);
            if (model?.CountryCodesConfig != null)
            {
                if (model.CountryCodesConfig.CountryCodes != null && model.CountryCodesConfig.CountryCodes.Count > 0)
                {
                    // Only the first country code of the chosen location is used; when the list is
                    // null or empty the previous code stays, and if the initial selection has none it is null.
                    _countryCode = model.CountryCodesConfig.CountryCodes[0].CountryCode;
                }
            }
        }

        /// <summary>
        /// 点击注册响应
        /// </summary>
        private void OnRegister()
        {
            // Every created registration panel hears the same click, so the handler does nothing
            // while the mobile panel is hidden.
            if (!_registerView.gameObject.activeInHierarchy)
                return;

            _registerView.ClearAllErrTip();

            if (CheckInfo())
            {
                Register();
            }
        }

        /// <summary>
        /// 注册过程
        /// </summary>
        private void Register()
        {
            var requestData = new SmsRegisterRequestData();
            requestData.org_name = _orgName;
            requestData.mobile = _registerView.InputFieldMobileNum.text;
            requestData.password = _registerView.InputPassword.text;
            requestData.mobile_code = _registerView.InputFieldSmsCode.text;
            // Country code from the most recent dropdown selection that had codes.
            requestData.country_code = _countryCode;

            // A new session is created for each attempt; _vOrgId may be null here.
            MobileRegisterSession registSesion = new(requestData, _vOrgId, false);
            registSesion.onRegisterSuccess += OnMobileRegisterSuccess;
            registSesion.onRegisterFailed += OnMobileRegisterFailed;
            registSesion.Register();
        }

        private void OnMobileRegisterSuccess(SmsRegisterResponseData responseData)
        {
            _registerView.ShowErrorCode("register_success");
            onRegisterSuccess?.Invoke(responseData);
        }

        private void OnMobileRegisterFailed(ErrorData errorData)
        {
            _registerView.ShowErrorCode(errorData.code);
            onRegisterFailed?.Invoke(errorData);
        }

        /// <summary>
        /// 检查参数
        /// </summary>
        /// <returns></returns>
        private bool CheckInfo()
        {
            // Checks stop at the first failure: empty mobile number, empty SMS code, password
            // mismatch, then each entry of mobileCustomCheckList. Null entries and entries without
            // a function are skipped.
            if (string.IsNullOrEmpty(_registerView.InputFieldMobileNum.text))
            {
                _registerView.ShowErrorCode("mobile_cannot_be_empty");
                return false;
            }

            if (string.IsNullOrEmpty(_registerView.InputFieldSmsCode.text))
            {
                _registerView.ShowErrorCode("sms_verification_code");
                return false;
            }

            string rigistPassword = _registerView.InputConfirmPassword.text;
            // 判断密码是否相同
            if (rigistPassword != _registerView.InputPassword.text)
            {
                _registerView.ShowErrorCode("password_incorrect");
                return false;
            }

            // 自定义参数检查
            var list = RegistArgCheck.Instance.mobileCustomCheckList;
            for (int i = 0; i < list.Count; i++)
            {
                RegistArgCheck.Check item = list[i];
                if (item != null && item.customCheckFunc != null)
                {
                    if (!item.customCheckFunc())
                    {
                        _registerView.ShowErrorCode(item.languageKey);
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
