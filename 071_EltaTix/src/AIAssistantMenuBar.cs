/*
 * Drives the menu-bar button that starts the AI assistant. OnInitialise finds the button, icon and
 * label, loads three sprites, sets the starting state and subscribes to AIManager and FileManager
 * events, which OnDestroy later detaches. The button is usable only while a current file with a
 * current page exists, and the file events re-check this as files close, switch or change page.
 */
using System;
using BasicOperation;
using ND3DPPTCommon;
using GalroRo;
using SylaTec;
using PriviZo.NetMonitor;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EltaTix
{
    public class AIAssistantMenuBar : MenuBarBase
    {
        private Button _aiBtn;
        private Image _image;
        private Text _text;
        private Sprite _enableSprite;
        private Sprite _disableSprite;
        private Sprite _alpha;
        private string _iconPath;

        /// <summary>
        /// Raised after every click, whichever branch ran, so listeners fire even when only a toast
        /// or alert was shown.
        /// </summary>
        public UnityAction OnAIButtonClickEvent;

        //初始化菜单栏相关监听
        protected override void OnInitialise()
        {
            base.OnInitialise();
            _aiBtn = this.transform.FindComponent<Button>("AIButton", OnAIButtonClick);
            _image = this.transform.FindComponent<Image>("AIButton/Icon");
            _text = this.transform.FindComponent<Text>("AIButton/AIButtonText");

            // Each sprite name gets the ScreenResolutionHelper.AddDirExtension suffix and is
            // loaded from the bundle at AIManager's abPath.
            _enableSprite = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Sprite>(AIManager.Instance.abPath, $"icon-menubar-aiassistant{ScreenResolutionHelper.AddDirExtension}");
            _disableSprite = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Sprite>(AIManager.Instance.abPath, $"icon-menubar-aiassistant-dis{ScreenResolutionHelper.AddDirExtension}");
            _alpha = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Sprite>(AIManager.Instance.abPath, $"alpha{ScreenResolutionHelper.AddDirExtension}");
            _alpha = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Sprite>(AIManager.Instance.abPath, $"alpha");
            // Only the disabled state is set here; with a file and page open, the button keeps the
            // state the prefab gave it.
            if (FileManager.Instance.CurrentFile == null || FileManager.Instance.CurrentFile.CurrentPage == null)
            {
                SetInteractable(false);
            }
            // Subscribed after the initial check so later events keep the state current; OnDestroy
            // must detach each of these four handlers.
            AIManager.Instance.OnCurrentCharacterChanged += OnCurrrentCharacterChanged;
            FileManager.Instance.OnFileCloseStart += Instance_OnFileCloseStart;
            FileManager.Instance.OnSwitchPage += Instance_OnSwitchPage;
            FileManager.Instance.OnFileSwitchCompeleted += Instance_OnFileSwitchCompeleted;
            SetLanguage();
        }

        private void OnDestroy()
        {
            AIManager.Instance.OnCurrentCharacterChanged -= OnCurrrentCharacterChanged;
            FileManager.Instance.OnFileCloseStart -= Instance_OnFileCloseStart;
            FileManager.Instance.OnSwitchPage -= Instance_OnSwitchPage;
            FileManager.Instance.OnFileSwitchCompeleted -= Instance_OnFileSwitchCompeleted;
        }

        /// <summary>
        /// Keeps the button, label colour and icon in step: grey 221 text with the enabled icon
        /// when usable, grey 125 with the disabled icon otherwise.
        /// </summary>
        private void SetInteractable(bool isInteractable)
        {
            _aiBtn.interactable = isInteractable;
            if (isInteractable)
            {
                Color32 normalColor= new Color32(221,221,221,255);
                _text.color = normalColor;
                _image.sprite = _enableSprite;
            }
            else
            {
                Color32 disableColor= new Color32(125,125,125,255);
                _text.color = disableColor;
                _image.sprite = _disableSprite;
            }
        }
        protected override void SetLanguage()
        {
            _text.text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Dlgplaymode_SideBar_AIAssistant");
        }

        /// <summary>
        /// True shows the button's highlighted sprite, but only while the assistant is in the Show
        /// state; false swaps in the transparent sprite.
        /// </summary>
        private void OnCurrrentCharacterChanged(bool obj)
        {
            if (obj)
            {
                 if (AIManager.Instance.AIState == EAIState.Show)
                {
                    _aiBtn.image.sprite = _aiBtn.spriteState.highlightedSprite;
                }
            }else
            {
                _aiBtn.image.sprite = _alpha;
            }
        }

        /// <summary>
        /// With no current AI, a network connection is needed before the selection is cleared and
        /// choosing begins; otherwise a toast reports failure.
        /// </summary>
        private void OnAIButtonClick()
        {
            if (AIManager.Instance.CurrentAI == null)
            {
                if (NetMonitorSingleton.Instance.HasNetwork)
                {
                    SelectionManager.Instance.ClearSelection();
                    AIManager.Instance.EnterChoose(true);
                }else
                {
                    DlgToast.ShowToast(MultiLanguageDef.AIAssistant_Tip_FailedGenerateAI);
                }
               
            }else
            {
                // An AI is already present, so an alert says another can't be added; its single
                // centre button and its close button both just close it.
                DlgAlertBox.CustomParam param = new DlgAlertBox.CustomParam
                {
                    buttonArr = new DlgAlertBox.ButtonType[]{DlgAlertBox.ButtonType.Center},
                    buttonTextArr =new string[]{MultiLanguageDef.AIAssistant_CantAddTipConfirm},
                    buttonClickActionArr = new Action[]{CloseAIAddAlertTip},
                    buttonSpacing = 0,
                    centerText = MultiLanguageDef.AIAssistant_CantAddTip,
                    OnCloseButtonClickAction = CloseAIAddAlertTip,
                    titleText =MultiLanguageDef.COMMON_NOTIFY
                };
                DlgAlertBox.CustomShow(param);
            }
            OnAIButtonClickEvent?.Invoke();
        }

        private void CloseAIAddAlertTip()
        {
            UIManager.Instance.Close<DlgAlertBox>();
        }

        /// <summary>
        /// Only the current file closing disables the button; closing another open file leaves it
        /// alone.
        /// </summary>
        private void Instance_OnFileCloseStart(object sender, FileCloseEventArgs e)
        {
            if (e.File == FileManager.Instance.CurrentFile)
            {
                SetInteractable(false);
            }
        }

        private void Instance_OnSwitchPage(object sender, PageSwitchEventArgs e)
        {
            // Only page switches in the current file matter; any exception is logged rather than
            // propagated.
            try
            {
                if (e.File == FileManager.Instance.CurrentFile)
                {
                    SetInteractable(FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null);
                }
            }catch(Exception ex)
            {
                LogHelper.LogError(ex, "");
            }
            
        }

        private void Instance_OnFileSwitchCompeleted(object sender, FileSwitchEventArgs e)
        {
            // The newly current file may have no page, so the state is re-evaluated.
            SetInteractable(FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null);
        }
    }
}
