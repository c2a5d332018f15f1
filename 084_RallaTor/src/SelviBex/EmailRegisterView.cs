/*
 * Email registration panel: it reads the email field and the two password fields, checks them, and
 * sends an EmailRegisterSession when the shared RegisterView raises its register click.
 * RegisterView adds this component the first time the email toggle turns on, then calls
 * BiselviBexView, which subscribes to that click. OnDestroy removes that subscription and the
 * language listener. Session results are shown in the single error tip label and re-raised through
 * the static events, so listeners hear every instance. The last shown language key is kept in
 * _errorCode, so a language switch can translate the visible tip again.
 */
using Autofac;
using RallaTor;
using RallaTor.Scripts.Config;
using RallaTor.Scripts.Data;
using RallaTor.Scripts.Location;
using PriviZo.Network;
using PriviZo.Network.Login.Register.Data;
using PriviZo.Network.Login.Register.Email;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SelviBex
{
    internal class EmailRegisterView : MonoBehaviour
    {
        private InputField _inputFieldEmail;
        private InputField _inputPassword;
        private InputField _inputConfirmPassword;
        //错误提示
        private Text _otherErrTip;
        private RegisterView _registView;
        /// <summary>
        /// Language key of the tip last passed to ShowErrorTip, including register_success.
        /// ClearAllErrTip keeps it, but ChangeLanguage only uses it again while the label still
        /// shows text.
        /// </summary>
        private string _errorCode;

        /// <summary>
        /// Static, so a handler attached here gets results from every EmailRegisterView instance
        /// and stays attached until the subscriber removes it.
        /// </summary>
        internal static event Action<EmailRegisterResponseData> onRegisterSuccess;
        internal static event Action<ErrorData> onRegisterFailed;

        #region Unity Messages
        private void Awake()
        {
            _inputFieldEmail = transform.Find("EmailPanel/EmailInputField").GetComponent<InputField>();
            _inputPassword = transform.Find("PasswordPanel/PasswordInputField").GetComponent<InputField>();
            _inputConfirmPassword = transform.Find("ConfirmPasswordPanel/ConfirmPasswordInputField").GetComponent<InputField>();
            _otherErrTip = transform.Find("ErrorTip").GetComponent<Text>();

            // ChangeLanguage runs right after subscribing so the placeholders match the current
            // language at once. Later switches arrive through OnReflashLanguage.
            var languageManager = DependencyInjection.Container.Resolve<LanguageManager>();
            languageManager.OnReflashLanguage += ChangeLanguage;

            ChangeLanguage(languageManager.GetLanguageCode());
        }

        public void BiselviBexView(RegisterView view)
        {
            // Only the first view is bound. A second call returns early, so the click handler is
            // never subscribed twice and one click never sends two requests.
            if(_registView != null)
            {
                return;
            }

            _registView = view;
            _registView.onRegistClickEvent += RegisterBtnClickEvent;
        }

        private void OnDestroy()
        {
            var languageManager = DependencyInjection.Container.Resolve<LanguageManager>();
            languageManager.OnReflashLanguage -= ChangeLanguage;

            if (_registView != null)
            {
                _registView.onRegistClickEvent -= RegisterBtnClickEvent;
            }
        }

        #endregion

        #region 私有方法
        /// <summary>
        /// 刷新语言
        /// </summary>
        private void ChangeLanguage(string languageCode)
        {
            var languageManager = DependencyInjection.Container.Resolve<LanguageManager>();
            // The placeholder is a Graphic cast to Text. Unity's object truth test skips a field
            // that has no placeholder.
            if (_inputFieldEmail.placeholder) (_inputFieldEmail.placeholder as Text).text = languageManager.GetValueByKey("email_address");
            if (_inputPassword.placeholder) (_inputPassword.placeholder as Text).text = languageManager.GetValueByKey("enter_password");
            if (_inputConfirmPassword.placeholder) (_inputConfirmPassword.placeholder as Text).text = languageManager.GetValueByKey("enter_confirm_password");

            //如果当前存在错误提示
            if (!string.IsNullOrEmpty(_otherErrTip.text))
            {
                // An empty label means the tip was cleared, so there is nothing to translate.
                // Otherwise the stored key is looked up again in the new language.
                ShowErrorTip(_errorCode);
            }
        }

        /// <summary>
        /// 显示错误提示
        /// </summary>
        /// <param name="errorCode">语言key</param>
        public void ShowErrorTip(string errorCode)
        {
            _errorCode = errorCode;
            // A null or empty key clears the label and is also stored, so a later language switch
            // shows nothing.
            if (string.IsNullOrEmpty(errorCode))
            {
                _otherErrTip.text = null;
                return;

            }
            var languageManager = DependencyInjection.Container.Resolve<LanguageManager>();
            _otherErrTip.text = languageManager.GetValueByKey(errorCode);
        }

        /// <summary>
        /// 清掉所有错误提示
        /// </summary>
        public void ClearAllErrTip()
        {
            _otherErrTip.text = null;
        }

        /// <summary>
        /// 注册按钮点击
        /// </summary>
        private void RegisterBtnClickEvent()
        {
            //如果当前处于关闭状态
            if (!gameObject.activeInHierarchy) return;

            // Every created registration panel subscribes to the same RegisterView click, so the
            // activeInHierarchy check above leaves the request to whichever panel is shown. Old
            // tips are cleared before checking so a new failure replaces them.
            ClearAllErrTip();
            if (!CheckInfo()) return;

            var requestData = new EmailRegisterRequestData();
            // Null when there is no current location or no organization config; see GetOrgName.
            requestData.org_name = GetOrgName();
            requestData.email = _inputFieldEmail.text;
            requestData.password = _inputPassword.text;

            var languageManager = DependencyInjection.Container.Resolve<LanguageManager>();
            // Each click creates a new session, and this view subscribes to its result events. The
            // current language code goes with the request.
            EmailRegisterSession registSesion = new EmailRegisterSession(requestData, languageManager.GetLanguageCode(), false);
            registSesion.onRegisterSuccess += OnEmailRegisterSuccess;
            registSesion.onRegisterFailed += OnEmailRegisterFailed;
            registSesion.Register();
        }

        private string GetOrgName()
        {
            string vOrgName = null;
            var locationManager = DependencyInjection.Container.Resolve<LocationManager>();
            OrganizationConfig orgConfig = locationManager.CurrLocation?.OrganizationConfig;
            if (orgConfig != null)
            {
                vOrgName = orgConfig.org_name;
            }
            return vOrgName;
        }

        /// <summary>
        /// 检查参数
        /// </summary>
        private bool CheckInfo()
        {
            // Checks run in order and stop at the first failure, whose key is shown: empty email,
            // then a password mismatch, then each custom check. Only equality of the two password
            // fields is tested here; any other password rule can come only from the custom checks.
            if (string.IsNullOrEmpty(_inputFieldEmail.text))
            {
                ShowErrorTip("email_cannot_be_empty");
                return false;
            }

            string rigistPassword = _inputConfirmPassword.text;
            // 判断密码是否相同
            if (rigistPassword != _inputPassword.text)
            {
                ShowErrorTip("password_incorrect");
                return false;
            }
            // 自定义参数检查
            var list = RegistArgCheck.Instance.emailCustomCheckList;
            // Null entries, and entries without a customCheckFunc, are skipped. The first function
            // that returns false ends the check and shows that entry's languageKey.
            for (int i = 0; i < list.Count; i++)
            {
                RegistArgCheck.Check item = list[i];
                if (item != null && item.customCheckFunc != null)
                {
                    if (!item.customCheckFunc())
                    {
                        ShowErrorTip(item.languageKey);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 邮箱注册成功
        /// </summary>
        /// <param name="responseData"></param>
        private void OnEmailRegisterSuccess(EmailRegisterResponseData responseData)
        {
            // Success is also shown through the error tip label, using the register_success key.
            ShowErrorTip("register_success");
            onRegisterSuccess?.Invoke(responseData);
        }

        private void OnEmailRegisterFailed(ErrorData errorData)
        {
            // The server's error code is used directly as the language key for the tip.
            ShowErrorTip(errorData.code);
            onRegisterFailed?.Invoke(errorData);
        }
        #endregion

    }
}
