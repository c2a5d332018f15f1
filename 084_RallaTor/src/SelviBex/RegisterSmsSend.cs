/*
 * Sends the SMS verification code for mobile registration and handles the image identify code the
 * server can ask for first. Initialize attaches click handlers to the send button, the
 * identify-image button and the country dropdown; Release removes them and stops the countdown. A
 * send may come back through onIdentifyCodeNeedSend, which stores the session data, shows the
 * identify panel and fetches an image. The next send then carries the typed code and the session
 * id. A successful send clears that state, hides the panel and runs a resend countdown as a
 * NetworkTask.
 */
using Autofac;
using RallaTor.Scripts.Config;
using RallaTor.Scripts.Data;
using RallaTor.Scripts.Location;
using PriviZo.Network;
using PriviZo.Network.Login.Data;
using PriviZo.Network.Login.Register.Data;
using PriviZo.Network.Login.Register.Sms;
using System;
using System.Collections;
using UnityEngine;

namespace SelviBex
{
    /// <summary>
    /// 手机发送验证码
    /// </summary>
    internal class RegisterSmsSend
    {
        public static event Action onSendSmsSuccess;
        public static event Action<ErrorData> onSendSmsFailed;

        private SmsRegisterView _registerView;
        private string _vOrgId;
        private string _orgName;
        private string _countryCode;
        /// <summary>
        /// Countdown task started by the latest successful send; Release stops it.
        /// </summary>
        private NetworkTask _task;
        /// <summary>
        /// Non-null while an identify code is required. It is set when the server asks for one,
        /// replaced by each fetched image and cleared after a successful send.
        /// </summary>
        private SessionIDData _sessionIDData;

        /// <summary>
        /// 实例化对象
        /// </summary>
        /// <param name="smsRegisterView"></param>
        /// <exception cref="ArgumentNullException"></exception>
        public RegisterSmsSend(SmsRegisterView smsRegisterView)
        {
            _registerView = smsRegisterView ?? throw new ArgumentNullException(nameof(smsRegisterView));

            Initialize();
        }

        /// <summary>
        /// 释放对象
        /// </summary>
        public void Release()
        {
            _task?.Stop();
            _task = null;

            _registerView?.BtnSendSms?.onClick.RemoveListener(OnSendSms);
            _registerView?.BtnIdentifyCode?.onClick.RemoveListener(OnRefreshIdentifyCode);
            _registerView.DropdownCountryCode?.onValueChanged.RemoveListener(DropdownChanged);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Initialize()
        {
            _registerView?.BtnSendSms?.onClick.AddListener(OnSendSms);
            _registerView?.BtnIdentifyCode?.onClick.AddListener(OnRefreshIdentifyCode);

            _registerView.DropdownCountryCode?.onValueChanged.AddListener(DropdownChanged);
            // Runs the handler with the current selection, so _countryCode is filled before any
            // change.
            if (_registerView.DropdownCountryCode != null) DropdownChanged(_registerView.DropdownCountryCode.value);

            var locationManager = DependencyInjection.Container.Resolve<LocationManager>();
            OrganizationConfig orgConfig = locationManager.CurrLocation?.OrganizationConfig;
            if (orgConfig != null)
            {
                if (orgConfig.isVOrg)
                {
                    _vOrgId = orgConfig.org_id;
                }
                _orgName = orgConfig.org_name;
            }
        }

        private void DropdownChanged(int arg0)
        {
            var locationManager = DependencyInjection.Container.Resolve<LocationManager>();
            LocationModel model =  locationManager.GetLocationModel(arg0);
            if (model?.CountryCodesConfig != null)
            {
                if (model.CountryCodesConfig.CountryCodes != null && model.CountryCodesConfig.CountryCodes.Count > 0) 
                {
                    _countryCode = model.CountryCodesConfig.CountryCodes[0].CountryCode;
                }
            }
        }

        /// <summary>
        /// 检测参数
        /// </summary>
        /// <returns></returns>
        private bool CheckInfo()
        {
            // Only the mobile number is required before sending; the SMS code and password fields
            // are checked later, at registration.
            if (string.IsNullOrEmpty(_registerView.InputFieldMobileNum.text))
            {
                _registerView.ShowErrorCode("mobile_cannot_be_empty");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 点击发送验证码响应
        /// </summary>
        private void OnSendSms()
        {
            _registerView.ClearAllErrTip();

            // 检查参数
            if (!CheckInfo())
                return;

            var requestData = new SmsesRequestData();
            requestData.mobile = _registerView.InputFieldMobileNum.text;
            requestData.opType = SmsSype.Register;
            requestData.org_name = _orgName;
            requestData.country_code = _countryCode;
            // The identify code and session id are added, and the session is told to expect them,
            // only after the server has asked for an identify code.
            if(_sessionIDData != null)
            {
                requestData.identify_code = _registerView.InputIdentifyCode.text;
                requestData.session_id = _sessionIDData.session_id;
            }

            var session = new SmsSendSession(requestData, _sessionIDData != null, _vOrgId);
            session.onSmsSendSuccess += OnSmsSendSuccess;
            session.onSmsSendFailed += OnSmsSendFailed;
            session.onIdentifyCodeNeedSend += OnNeedGetIdentifyCode;
            session.SendSms();
        }

        /// <summary>
        /// 点击刷新验证码
        /// </summary>
        private void OnRefreshIdentifyCode()
        {
            // Passes the stored session data, which is null if the refresh button is clicked
            // before any identify code was requested.
            var session = new IdentifyCodeSession(_sessionIDData);
            session.onIdentifyCodeGetSuccess += OnIdentifyCodeGetSuccess;
            session.onIdentifyCodeGetFailed += OnIdentifyCodeGetFailed;

            session.GetIdentifyCode();
        }

        /// <summary>
        /// 倒计时
        /// </summary>
        /// <returns></returns>
        private IEnumerator Timer()
        {
            if((_registerView != null && _registerView.BtnSendSms != null && _registerView.TextBtnSendSms != null))
            {
                var languageMgr = DependencyInjection.Container.Resolve<LanguageManager>();
                var smsResend = languageMgr.GetValueByKey("sms_resend");

                // The loop shows 60 down to 0 and waits one real-time second after each value, so
                // the button stays disabled for about 61 seconds. WaitForSecondsRealtime keeps
                // counting even while Time.timeScale is zero.
                int time = 60;
                _registerView.BtnSendSms.interactable = false;
                do
                {
                    // The localized sms_resend text is used as a format string, with the remaining
                    // seconds as its argument.
                    _registerView.TextBtnSendSms.text = string.Format(smsResend, time);
                    time --;
                    yield return new WaitForSecondsRealtime(1);
                } while (time >= 0);

                _registerView.BtnSendSms.interactable = true;
                _registerView.TextBtnSendSms.text = languageMgr.GetValueByKey("sms_send");
            }
        }

        /// <summary>
        /// 发送验证码成功
        /// </summary>
        private void OnSmsSendSuccess()
        {
            // With the session data cleared, the next send goes out without an identify code until
            // the server asks for one again.
            _sessionIDData = null;
            _registerView?.InputIdentifyPanel?.gameObject.SetActive(false);
            _task = NetworkTask.CreateTask(Timer(), false);
            _task.Start();

            onSendSmsSuccess?.Invoke();
        }

        /// <summary>
        /// 发送验证码失败
        /// </summary>
        /// <param name="errorData"></param>
        private void OnSmsSendFailed(ErrorData errorData)
        {
            // When the identify panel is visible, a new image is fetched along with showing the
            // error, so the user can retry with a fresh code.
            if (_registerView?.InputIdentifyPanel?.gameObject.activeInHierarchy == true)
            {
                OnRefreshIdentifyCode();
            }

            _registerView.ShowErrorCode(errorData.code);
            onSendSmsFailed?.Invoke(errorData);
        }

        /// <summary>
        /// 需要验证码
        /// </summary>
        /// <param name="sessionIDData"></param>
        private void OnNeedGetIdentifyCode(SessionIDData sessionIDData)
        {
            // Storing the session data here makes the next OnSendSms include identify_code and
            // session_id.
            _sessionIDData = sessionIDData;
            _registerView?.InputIdentifyPanel?.gameObject.SetActive(true);
            OnRefreshIdentifyCode();
        }

        /// <summary>
        /// 获得验证码图片成功
        /// </summary>
        /// <param name="tex2D"></param>
        /// <param name="sessionIDData"></param>
        private void OnIdentifyCodeGetSuccess(Texture2D tex2D, SessionIDData sessionIDData)
        {
            // The returned session data replaces the stored one, so the typed code is sent with
            // the session that produced the image on screen.
            _sessionIDData = sessionIDData;
            _registerView.BtnIdentifyCode.GetComponent<UnityEngine.UI.RawImage>().texture = tex2D;
        }

        /// <summary>
        /// 获得验证码图片失败
        /// </summary>
        /// <param name="errorData"></param>
        private void OnIdentifyCodeGetFailed(ErrorData errorData)
        {

        }
    }    
}
