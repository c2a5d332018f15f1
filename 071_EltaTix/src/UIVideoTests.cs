/*
 * A test dialog that wires its buttons, slider, toggles and dropdowns to one ItemVideo media item,
 * passing each UI event straight to a matching method on that item. On entry it looks up each
 * control by child name under the dialog's transform and subscribes a handler. It also listens for
 * PPT state transitions and closes itself once the state becomes Play. The item comes from outside
 * through SetItemVideo, which must run before any control is used, since every handler
 * dereferences it.
 */
using UnityEngine;
using UnityEngine.UI;
using PriviZo.DataProvider.BaseData;
using SylaTec;
using PriviZo.MediaComponent;

namespace EltaTix
{
	[UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/testvideopanel.ab")]
	public class UIVideoTests : DlgBase
	{
		public Button btnVideoPlay;
		public Button btnVideoPause;
		public Button btnVideoScreenPlay;
		public Button btnVideoWindowPlay;
		public Button btnShowVideoCtrlPanel;
		public Button btnHideVideoCtrlPanel;
		public Button btnDeleteVideo;
		public Button btnChangePos;
		public Button btnReturn;
		public Slider sliderChangeVideoVolume;
		public Toggle toggleVideoLoopPlay;
		public Toggle toggleVideoEffect;
		public Dropdown dropdownChangeMediaMode;
		public Dropdown dropdownChangePlaySetting;

        public Transform transPageRoot;

        /// <summary>
        /// The single media item every handler acts on; it stays null until SetItemVideo is called.
        /// </summary>
        private PriviZo.MediaComponent.ItemVideo itemVideo;

        protected override void OnEnter()
		{
			base.OnEnter();

			// Lookup and listener registration run only while the field is still null, so entering
			// the dialog again does not add a second listener. A control already assigned in the
			// inspector gets no listener from this method.
			if (btnVideoPlay == null)
			{
				btnVideoPlay = transform.Find("BtnVideoPlay").GetComponent<Button>();
				btnVideoPlay.onClick.AddListener(OnVideoPlayBtnClick);
			}

			if (btnVideoPause == null)
			{
				btnVideoPause = transform.Find("BtnVideoPause").GetComponent<Button>();
				btnVideoPause.onClick.AddListener(OnVideoPauseBtnClick);
			}

			if (btnShowVideoCtrlPanel == null)
			{
				btnShowVideoCtrlPanel = transform.Find("BtnShowCtrlPanel").GetComponent<Button>();
				btnShowVideoCtrlPanel.onClick.AddListener(OnShowVideoCtrlPanelBtnClick);
			}

			if (btnHideVideoCtrlPanel == null)
			{
				btnHideVideoCtrlPanel = transform.Find("BtnHideCtrlPanel").GetComponent<Button>();
				btnHideVideoCtrlPanel.onClick.AddListener(OnHideVideoCtrlPanelBtnClick);
			}

			if (sliderChangeVideoVolume == null)
			{
				sliderChangeVideoVolume = transform.Find("VideoVolumeSlider").GetComponent<Slider>();
				sliderChangeVideoVolume.onValueChanged.AddListener(OnVideoVolumeChanged);
			}

			if (toggleVideoLoopPlay == null)
			{
				// The loop-play toggle is found under the generic child name "Toggle".
				toggleVideoLoopPlay = transform.Find("Toggle").GetComponent<Toggle>();
				toggleVideoLoopPlay.onValueChanged.AddListener(OnVideoLoopPlayChanged);
			}

			if (btnDeleteVideo == null)
			{
				btnDeleteVideo = transform.Find("BtnDeleteVideo").GetComponent<Button>();
				// The delete button is found and hidden, and no click listener is attached to it.
				btnDeleteVideo.gameObject.SetActive(false);
			}

			if (btnVideoScreenPlay == null)
			{
				btnVideoScreenPlay = transform.Find("BtnVideoFullScreen").GetComponent<Button>();
				btnVideoScreenPlay.onClick.AddListener(OnVideoScreenPlayBtnClick);
			}

			if (btnVideoWindowPlay == null)
			{
				btnVideoWindowPlay = transform.Find("BtnVideoWindow").GetComponent<Button>();
				btnVideoWindowPlay.onClick.AddListener(OnVideoWindowPlayBtnClick);
			}

			if (toggleVideoEffect == null)
			{
				toggleVideoEffect = transform.Find("ToggleEffect").GetComponent<Toggle>();
				toggleVideoEffect.onValueChanged.AddListener(OnVideoEffectChanged);
			}


			if (dropdownChangeMediaMode == null)
			{
				dropdownChangeMediaMode = transform.Find("DropdownMediaMode").GetComponent<Dropdown>();
				dropdownChangeMediaMode.onValueChanged.AddListener(OnMediaModeChanged);
			}

			if (dropdownChangePlaySetting == null)
			{
				dropdownChangePlaySetting = transform.Find("DropdownPlayingSetting").GetComponent<Dropdown>();
				dropdownChangePlaySetting.onValueChanged.AddListener(OnPlaySettingChanged);
			}

			if (btnChangePos == null)
			{
                btnChangePos = transform.Find("BtnChangePos").GetComponent<Button>();
                btnChangePos.onClick.AddListener(OnChangePos);
			}

			if (btnReturn == null)
			{
                btnReturn = transform.Find("BtnReturn").GetComponent<Button>();
                btnReturn.onClick.AddListener(OnBtnReturnClick);
			}

            // Paired with the unsubscribe in OnExit, so the singleton manager does not keep
            // calling into a closed dialog.
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;
        }

		protected override void OnExit()
		{
			base.OnExit();
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
        }

        private void OnStateTransition(object sender, StateTransitionEventArgs e)
		{
            // Only the Play state acts; it closes the dialog. None and Edit are ignored.
            switch (e.CurState)
            {
				case FSMStateEnum.None:
					break;
				case FSMStateEnum.Play:
					{
                        UIManager.Instance.Close(this);
					}
					break;
				case FSMStateEnum.Edit:
					break;
            }
		}

        private void OnBtnReturnClick()
		{
			// The main dialog is shown before this one closes.
			UIManager.Instance.ShowDlg<DlgMain>();
			UIManager.Instance.Close(this);
		}

        private void OnDeleteVideo()
		{
            itemVideo.Destroy();
        }

        /// <summary>
        /// Only stores the reference; the logging callbacks are attached separately by onComplete.
        /// </summary>
        public void SetItemVideo(PriviZo.MediaComponent.ItemVideo itemVideo) {
            this.itemVideo = itemVideo;
        }

        /// <summary>
        /// Needs SetItemVideo to have run first; each call registers another set of logging
        /// callbacks on the item.
        /// </summary>
        public void onComplete() {
            itemVideo.AddFullScreenBtnClickEvent(() => { LogHelper.Log("FullScreen Btn Click"); });
            itemVideo.AddWindowBtnClickEvent(() => { LogHelper.Log("Window Btn Click"); });
            itemVideo.AddMediaPlayEndEvent(() => { LogHelper.Log("MediaPlayEnd"); });
        } 

        public void OnVideoPlayBtnClick()
        {
            itemVideo.Play();
        }

        public void OnVideoPauseBtnClick()
        {
            itemVideo.Pause();
        }

        public void OnVideoScreenPlayBtnClick()
        {
            itemVideo.SetMediaPlrFullScreen();
        }

        public void OnVideoWindowPlayBtnClick()
        {
            itemVideo.SetMediaPlrWindow();
        }

        public void OnVideoEffectChanged(bool arg0) {
            itemVideo.SetMediaPlrSwitchEffect(arg0);
        }

        public void OnShowVideoCtrlPanelBtnClick()
        {
            itemVideo.SetMediaPlrCtrlsVisible(true);
        }

        public void OnHideVideoCtrlPanelBtnClick()
        {
            itemVideo.SetMediaPlrCtrlsVisible(false);
        }

        /// <summary>
        /// The slider value is passed unchanged, so the range the item receives is whatever min and
        /// max the slider is set to.
        /// </summary>
        public void OnVideoVolumeChanged(float arg0)
        {
            itemVideo.SetMediaVolume(arg0);
        }

        public void OnVideoLoopPlayChanged(bool arg0)
        {
            itemVideo.SetMediaPlrLoop(arg0);
        }

        public void OnMediaModeChanged(int arg0)
        {
            // The dropdown index is cast directly to MEDIA_MODE, so option order must match the
            // enum's numeric order: index 0 becomes the member with value 0.
            itemVideo.SetMediaPlrMode((MEDIA_MODE)arg0);
        }

        public void OnPlaySettingChanged(int arg0)
        {
            // Same direct cast as the media mode: dropdown option order must line up with
            // PLAYING_SETTING values.
            itemVideo.SetMediaPlrStartMode((PLAYING_SETTING)arg0);
        }

        public void OnChangePos() {
            // Moves the item to the fixed local position (100, 100, 0) and resets its rotation to
            // zero.
            itemVideo.LocalPosition = new Vector3(100, 100, 0);
            itemVideo.LocalRotation = Vector3.zero;
        }
	}
}
