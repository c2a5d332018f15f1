/*
 * Test dialog that drives one ItemAudio through on-screen controls. OnEnter looks up each control
 * whose field is still null by child name and wires it to a handler that forwards to the ItemAudio
 * stored by SetItemAudio. The handlers use itemAudio without a null check, so SetItemAudio must
 * run before any control is used. OnEnter also subscribes to the PPT state manager's transition
 * event and OnExit removes that subscription; entering the Play state closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using PriviZo.MediaComponent;
using PriviZo.DataProvider;
using SylaTec;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/testaudiopanel.ab")]
    public class UIAudioTests : DlgBase
    {
        /// <summary>
        /// These fields may already be assigned in the inspector. OnEnter looks up and wires a
        /// control only when its field is null, so a pre-assigned control gets no listener from
        /// this class.
        /// </summary>
        public Button btnAudioPlay;
        public Button btnAudioPause;
        public Button btnShowAudioCtrlPanel;
        public Button btnHideAudioCtrlPanel;
        public Button btnDeleteAduio;
        public Button btnReturn;
        public Slider sliderChangeAudioVolume;
        public Toggle toggleAudioLoopPlay;
        public Transform transPageRoot;

        private GameObject audioObj;
        private ItemAudio itemAudio;
        protected override void OnEnter()
        {
            base.OnEnter();

            // The lookup and AddListener run only while the field is null. On a later OnEnter the
            // field is already set, so the same handler is not added a second time.
            if(btnAudioPlay == null)
            {
                btnAudioPlay = transform.Find("BtnVideoPlay").GetComponent<Button>();
                btnAudioPlay.onClick.AddListener(OnAudioPlayBtnClick);
            }

            if(btnAudioPause == null)
            {
                btnAudioPause = transform.Find("BtnVideoPause").GetComponent<Button>();
                btnAudioPause.onClick.AddListener(OnAudioPauseBtnClick);
            }

            if(btnShowAudioCtrlPanel == null)
            {
                btnShowAudioCtrlPanel = transform.Find("BtnShowCtrlPanel").GetComponent<Button>();
                btnShowAudioCtrlPanel.onClick.AddListener(OnShowAudioCtrlPanelBtnClick);
            }

            if(btnHideAudioCtrlPanel == null)
            {
                btnHideAudioCtrlPanel = transform.Find("BtnHideCtrlPanel").GetComponent<Button>();
                btnHideAudioCtrlPanel.onClick.AddListener(OnHideAudioCtrlPanelBtnClick);
            }

            if(sliderChangeAudioVolume == null)
            {
                sliderChangeAudioVolume= transform.Find("AudioVolumeSlider").GetComponent<Slider>();
                sliderChangeAudioVolume.onValueChanged.AddListener(OnAudioVolumeChanged);
            }

            if(toggleAudioLoopPlay == null)
            {
                toggleAudioLoopPlay = transform.Find("Toggle").GetComponent<Toggle>();
                toggleAudioLoopPlay.onValueChanged.AddListener(OnAudioLoopPlayChanged);
            }

            if(btnDeleteAduio == null)
            {
                // The delete button is found and hidden, and no click listener is attached to it.
                btnDeleteAduio = transform.Find("BtnDeleteAudio").GetComponent<Button>();
                btnDeleteAduio.gameObject.SetActive(false);
            }

            if(btnReturn == null)
            {
                btnReturn = transform.Find("BtnReturn").GetComponent<Button>();
                btnReturn.onClick.AddListener(OnBtnReturnClick);
            }

            // This subscription is balanced by the removal in OnExit. The singleton manager holds
            // the handler only while the dialog is between OnEnter and OnExit.
            SylaTec.PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;
        }

        protected override void OnExit()
        {
            base.OnExit();
            SylaTec.PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
        }

        private void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
            // Only a transition into Play does anything: it closes this dialog. None, Edit and
            // every other state are ignored.
            switch (e.CurState)
            {
                        case FSMStateEnum.None:
                            break;
                        case FSMStateEnum.Play:
                            UIManager.Instance.Close(this);
                            break;
                        case FSMStateEnum.Edit:
                            break;              
                        default:
                            break;
                    }
        }

        /// <summary>
        /// 设置相应的媒体对象
        /// </summary>
        /// <param name="itemAudio"></param>
        /// <param name="audioObj"></param>
        public void SetItemAudio(ItemAudio itemAudio, GameObject audioObj)
        {
            // Both references are stored as given. Every playback, volume, loop and control-panel
            // handler below calls into this itemAudio.
            this.itemAudio = itemAudio;
            this.audioObj = audioObj;
        }

        private void OnBtnReturnClick()
        {
            // The main dialog is shown before this one is closed.
            UIManager.Instance.ShowDlg<DlgMain>(true);
            UIManager.Instance.Close(this);
        }

        private void OnDeleteAduio()
        {
            itemAudio.Destroy();
        }

        private void OnAudioCreateCompleted()
        {
            // The play-end callback only writes a log line.
            itemAudio.AddMediaPlayEndEvent(()=> 
            {
                LogHelper.Log("itemAudio MediaPlayEnd");
            });
        }

        private void OnAudioPlayBtnClick()
        {
            itemAudio.Play();
        }

        private void OnAudioPauseBtnClick()
        {
            itemAudio.Pause();
        }

        private void OnShowAudioCtrlPanelBtnClick()
        {
            itemAudio.SetMediaPlrCtrlsVisible(true);
        }

        private void OnHideAudioCtrlPanelBtnClick()
        {
            itemAudio.SetMediaPlrCtrlsVisible(false);
        }

        private void OnAudioVolumeChanged(float arg0)
        {
            // The slider value is passed on unchanged, so the volume range is whatever min and max
            // the slider is configured with.
            itemAudio.SetMediaVolume(arg0);
        }

        private void OnAudioLoopPlayChanged(bool arg0)
        {
            // The toggle state switches looping on or off directly.
            itemAudio.SetMediaPlrLoop(arg0);
        }
    }
}
