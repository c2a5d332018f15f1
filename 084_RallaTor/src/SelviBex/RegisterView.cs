/*
 * Register screen that switches between the SMS and email panels, enables the register button only
 * while the agreement toggle is on, and broadcasts register clicks. Each panel component is added
 * the first time its toggle turns on and is then bound to this view. Both panels may therefore end
 * up listening to onRegistClickEvent, and each ignores the click while its panel is hidden. The
 * close button destroys the whole screen, and the agreement popup is parented under it.
 */
using UnityEngine;
using UnityEngine.UI;
using Autofac;
using RallaTor.Scripts.Config;

namespace SelviBex
{
	internal class RegisterView : MonoBehaviour
	{
		private GameObject _mobileRegObj;
		private GameObject _emailRegObj;
		private Button _closeBtn;
		private Button _registBtn;
		private Button _protocolBtn;

		/// <summary>
		/// Raised by Regist on every register click; the subscribers are the panel components bound
		/// through BiselviBexView.
		/// </summary>
		public event System.Action onRegistClickEvent;
        #region Unity Messages

        private void Awake()
		{
			Transform toggleGroupTr = transform.Find("ToggleGroup");
			Toggle phoneTog = toggleGroupTr.transform.Find("MobileTog").GetComponent<Toggle>();
			Toggle emailTog = toggleGroupTr.transform.Find("EmailTog").GetComponent<Toggle>();
			Transform mainPanelTr = transform.Find("MainPanel");

			_mobileRegObj = mainPanelTr.Find("SmsRegisterPanel").gameObject;
			_emailRegObj = mainPanelTr.Find("EmailRegisterPanel").gameObject;
			_closeBtn = mainPanelTr.Find("BtnPanel/CloseBtn").GetComponent<Button>();
			_registBtn = mainPanelTr.Find("BtnPanel/RegistBtn").GetComponent<Button>();
            _protocolBtn = mainPanelTr.Find("ProtocolPanel/ProtocolBtn").GetComponent<Button>();

            Toggle protocolTog = mainPanelTr.Find("ProtocolPanel/Toggle").GetComponent<Toggle>();
			protocolTog.onValueChanged.AddListener(delegate (bool arg0) { _registBtn.interactable = arg0; });
			// The toggles are reset to off before their handlers are attached, so these resets run
			// no panel logic. The register button stays disabled until the agreement toggle is
			// turned on.
			protocolTog.isOn = false;
            _registBtn.interactable = false;
            phoneTog.isOn = false;
			emailTog.isOn = false;

			phoneTog.onValueChanged.AddListener(MobileTogEnable);
			emailTog.onValueChanged.AddListener(EmailTogEnable);

			//注册事件
			_registBtn.onClick.AddListener(Regist);
			_closeBtn.onClick.AddListener(CloseView);
            _protocolBtn.onClick.AddListener(OpenProtocolView);

			#region 字体颜色处理
			//字体颜色处理
			Color enableColor = new Color32(50, 50, 50, 255);
			Color disableColor = new Color32(175, 175, 175, 255);
			Text mobileTxt = phoneTog.transform.Find("Label").GetComponent<Text>();
			phoneTog.onValueChanged.AddListener((bool b) =>
			{
				mobileTxt.color = b ? enableColor : disableColor;
			});
			Text emailTxt = emailTog.transform.Find("Label").GetComponent<Text>();
			emailTog.onValueChanged.AddListener((bool b) =>
			{
				emailTxt.color = b ? enableColor : disableColor;
			});
			#endregion
			// Turning the mobile toggle on after all listeners exist shows the SMS panel, creates
			// its component and sets its label colour, making mobile the default mode.
			phoneTog.isOn = true;
			emailTog.isOn = false;

			var languageManager = DependencyInjection.Container.Resolve<LanguageManager>();
			languageManager.OnReflashLanguage += ChangeLanguage;
			ChangeLanguage(languageManager.GetLanguageCode());
		}

		private void OnDestroy()
		{
			var languageManager = DependencyInjection.Container.Resolve<LanguageManager>();
			languageManager.OnReflashLanguage -= ChangeLanguage;
		}

		private void ChangeLanguage(string languageCode)
		{
			var languageManager = DependencyInjection.Container.Resolve<LanguageManager>();

			Text closeTxt = _closeBtn.GetComponentInChildren<Text>();
			closeTxt.text = languageManager.GetValueByKey("return");

			Text registTxt = _registBtn.GetComponentInChildren<Text>();
			registTxt.text = languageManager.GetValueByKey("register_now");

			Text protocolText = _protocolBtn.GetComponentInChildren<Text>();
			protocolText.text = languageManager.GetValueByKey("regist_protocolAgree");
		}
        #endregion

        #region Click Event
        /// <summary>
        /// 手机类型切换
        /// </summary>
        /// <param name="enable"></param>
        private void MobileTogEnable(bool enable)
		{
			// The off event of the toggle being deselected is ignored; only the toggle being
			// turned on switches panels.
			if (!enable) return;

			_mobileRegObj.SetActive(true);
			_emailRegObj.SetActive(false);

			// The component is added only once. The panel is activated first, so the new
			// component's Awake runs during AddComponent.
			if (_mobileRegObj.GetComponent<SmsRegisterView>()) return;
			SmsRegisterView smsRegisterView = _mobileRegObj.AddComponent<SmsRegisterView>();
			smsRegisterView.BiselviBexView(this);
        }

		/// <summary>
		/// 邮箱类型切换
		/// </summary>
		/// <param name="enable"></param>
		private void EmailTogEnable(bool enable)
		{
			if (!enable) return;

			_mobileRegObj.SetActive(false);
			_emailRegObj.SetActive(true);

			if (_emailRegObj.GetComponent<EmailRegisterView>()) return;
			EmailRegisterView emailRegisterView = _emailRegObj.AddComponent<EmailRegisterView>();
			// Binding subscribes the email view to onRegistClickEvent, and BiselviBexView ignores
			// any repeat bind.
			emailRegisterView.BiselviBexView(this);
		}

        private void OpenProtocolView()
        {
			var obj = RegistProtocolView.OpenRegistProtocolView("RallaTorPlugin/RegistrationProtocolPanel").transform;
			// As a child of this view, the popup is destroyed along with the screen when it
			// closes.
			obj.SetParent(transform);
			obj.localPosition = Vector3.zero;
        }
        #endregion

        /// <summary>
        /// 注册
        /// </summary>
        private void Regist()
		{
			onRegistClickEvent?.Invoke();
		}

		/// <summary>
		/// 关闭面板
		/// </summary>
		private void CloseView()
		{
			// Destroying the root also destroys the panel components; EmailRegisterView's
			// OnDestroy then removes its click and language subscriptions.
			Destroy(gameObject);
		}
	}
}
