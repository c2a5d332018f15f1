/*
 * MonoBehaviour for the SMS registration form. Awake finds the child controls by fixed paths,
 * fills the country dropdown, hides the picture-code panel and subscribes to language refreshes;
 * it then creates the SMS-send and mobile-register helpers, each given this view. OnDestroy undoes
 * the subscription and releases both helpers. ChangeLanguage rewrites the placeholders and button
 * text, and redraws a visible error through ShowErrorCode, which remembers the last code so it can
 * be shown again in the new language.
 */
using System.Collections.Generic;
using Autofac;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using RallaTor.Scripts;
using RallaTor.Scripts.Config;
using RallaTor.Scripts.Location;

namespace SelviBex {
    class SmsRegisterView : MonoBehaviour {
        //init
        Text _otherErrorTip;
        public Dropdown DropdownCountryCode { get; private set; }
        public InputField InputFieldMobileNum { get; private set; }
        public InputField InputFieldSmsCode { get; private set; }
        public Button BtnSendSms { get; private set; }
        public InputField InputPassword { get; private set; }
        public InputField InputConfirmPassword { get; private set; }
        public InputField InputIdentifyCode { get; private set; }
        public Button BtnIdentifyCode { get; private set; }
        public Transform InputIdentifyPanel { get; private set; }
        public Text TextBtnSendSms { get; private set; }

        RegisterSmsSend _smsRegist;
        MobileRegister _mobileRegist;
        /// <summary>
        /// Last code passed to ShowErrorCode, kept so ChangeLanguage can redraw the error.
        /// </summary>
        string _errorCode;

        void Awake() {
            // These paths must match the prefab hierarchy; if a child is missing, Find returns
            // null and GetComponent throws NullReferenceException.
            DropdownCountryCode = transform.Find("CountryCodePanel/CountryCodeDropdown").GetComponent<Dropdown>();
            InputFieldMobileNum = transform.Find("MobileNumPanel/MobileNumInputField").GetComponent<InputField>();
            InputFieldSmsCode = transform.Find("SmsCodePanel/Panel/SmsCodeInputField").GetComponent<InputField>();
            BtnSendSms = transform.Find("SmsCodePanel/Panel/SendSmsBtn").GetComponent<Button>();

            TextBtnSendSms = BtnSendSms.GetComponentInChildren<Text>();

            InputPassword = transform.Find("PasswordPanel/PasswordInputField").GetComponent<InputField>();
            InputConfirmPassword = transform.Find("ConfirmPasswordPanel/ConfirmPasswordInputField").GetComponent<InputField>();

            // The picture-code panel is optional: when it is absent, the ?. calls leave both of
            // its fields null.
            InputIdentifyPanel = transform.Find("IdentifyCodePanel");
            InputIdentifyCode = InputIdentifyPanel?.Find("Panel/IdentifyCodeInputField").GetComponent<InputField>();
            BtnIdentifyCode = InputIdentifyPanel?.Find("Panel/IdentifyCode").GetComponent<Button>();

            _otherErrorTip = transform.Find("ErrorTip").GetComponent<Text>();

            InitLocationDropdown(DropdownCountryCode);

            InputIdentifyPanel?.gameObject.SetActive(false);

            var languageController = DependencyInjection.Container.Resolve<LanguageManager>();
            languageController.OnReflashLanguage += ChangeLanguage;//注册语言刷新事件
            // Applies the current language immediately instead of waiting for the next refresh
            // event.
            ChangeLanguage(languageController.GetLanguageCode());

            // The helpers are created last, after every control field has been set, since both
            // receive this view.
            _smsRegist = new RegisterSmsSend(this);
            _mobileRegist = new MobileRegister(this);
        }

        public void BiselviBexView(RegisterView view) {
            // Depends on Awake having created _mobileRegist first.
            _mobileRegist.BiselviBexView(view);
        }

        void OnDestroy() {
            var languageController = DependencyInjection.Container.Resolve<LanguageManager>();
            // Unsubscribing keeps the language manager from calling into a destroyed view.
            languageController.OnReflashLanguage -= ChangeLanguage;//注销语言刷新事件

            _smsRegist.Release();
            _mobileRegist.Release();
        }

        void ChangeLanguage(string languageCode) {
            var languageController = DependencyInjection.Container.Resolve<LanguageManager>();
            //直接更改有值的text内容和placehold内容
            if (InputFieldMobileNum.placeholder)
                (InputFieldMobileNum.placeholder as Text).text = languageController.GetValueByKey("enter_mobile");
            if (InputPassword.placeholder)
                (InputPassword.placeholder as Text).text = languageController.GetValueByKey("enter_password");
            if (InputConfirmPassword.placeholder)
                (InputConfirmPassword.placeholder as Text).text = languageController.GetValueByKey("enter_confirm_password");
            // Extra null test because this field is null when the picture-code panel is absent.
            if (InputIdentifyCode != null && InputIdentifyCode.placeholder)
                (InputIdentifyCode.placeholder as Text).text = languageController.GetValueByKey("picture_verification_code");
            if (InputFieldSmsCode.placeholder)
                (InputFieldSmsCode.placeholder as Text).text = languageController.GetValueByKey("sms_verification_code");

            Text btnSendSmsText = TextBtnSendSms;
            if (btnSendSmsText)
                btnSendSmsText.text = languageController.GetValueByKey("sms_send");

            // The error is redrawn only when one is showing, using the stored code rather than the
            // old text.
            if (!string.IsNullOrEmpty(_otherErrorTip.text)) {
                ShowErrorCode(_errorCode);
            }
        }

        public void ShowErrorCode(string errorCode) {
            _errorCode = errorCode;
            // A null or empty code clears both the tip and the stored code.
            if (string.IsNullOrEmpty(errorCode)) {
                _otherErrorTip.text = null;
                return;
            }

            var languageController = DependencyInjection.Container.Resolve<LanguageManager>();
            // The code itself is the localization key, for example "account_locked".
            _otherErrorTip.text = languageController.GetValueByKey(errorCode);
        }

        public void ClearAllErrTip() {
            _otherErrorTip.text = null;
        }


        void InitLocationDropdown(Dropdown dropdown) {
            if (dropdown == null) return;
            var locationManager = DependencyInjection.Container.Resolve<LocationManager>();
            // When no location list exists, the dropdown keeps its current options; otherwise they
            // are replaced by the location titles, in list order.
            if (locationManager.LocationList != null && locationManager.LocationList.Locations != null) {
                List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
                locationManager.LocationList.Locations.ForEach(x => {
                    var option = new Dropdown.OptionData(x.Title);
                    options.Add(option);
                });
                dropdown.ClearOptions();
                dropdown.AddOptions(options);
            }
        }
    }
}
