/*
 * Shows a timed tip telling the user that the current file has a parse report, with a button to
 * open the details and a button to dismiss it. A 15-second countdown runs in FixedUpdate and
 * closes the report view when it reaches zero. Window minimising, full-screen style and the
 * editor's state machine pause or resume that countdown. Entering Play also hides the tip, and
 * returning to Edit shows it again. OnEnter subscribes to three events and OnExit removes the same
 * three, so the two must stay paired.
 */
using SylaTec;
using UnityEngine;
using UnityEngine.UI;
using System;
using Autofac;
using GalroRo;
using MultiLanguage;
using EltaTix.UI;
using PriviZo.DataProvider.BaseData;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgparsereporttip.ab", Single = true)]
    internal class DlgParseReportTip : DlgBase
    {
        /// <summary>
        /// Seconds left before the tip closes itself. Once it is at or below zero, FixedUpdate
        /// stops counting, so CloseView runs only once per RefreshTime.
        /// </summary>
        private float _timer;
        private bool _isPause = false;
        /// <summary>
        /// Whether the tip was visible when Play began. Only a Play transition sets this, and Edit
        /// reads it to decide whether to reshow the tip.
        /// </summary>
        private bool _preActiveState;

        protected override void OnEnter() 
        {
            base.OnEnter();
            transform.Find("Text").AddComponent<MultiLanguageHelper>()
                .UpdateLanguageKey("ParseReport_ReportTip");
            Button closeBtn = transform.Find("CloseBtn").GetComponent<Button>();
            closeBtn.onClick.AddListener(()=>{
                CloseView(false);
            });
            Button viewBtn = transform.Find("ViewBtn").GetComponent<Button>();
            viewBtn.transform.AddComponent<MultiLanguageHelper>()
                .UpdateLanguageKey("ParseReport_ViewDetail");
            viewBtn.onClick.AddListener(ViewBtnClickEvent);
            RefreshTime();
            // These handlers are removed in OnExit, so the tip receives no callbacks after it
            // closes.
            WndProcController.OnMinWindowEvent += OnMinWindowEvent;
            WindowController.Instance.OnWindowStyleChanged += OnWindowStyleChanged;
            SylaTec.PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransitionEvent;
        }

        protected override void OnExit() {
            base.OnExit();
            WndProcController.OnMinWindowEvent -= OnMinWindowEvent;
            WindowController.Instance.OnWindowStyleChanged -= OnWindowStyleChanged;
            SylaTec.PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransitionEvent;
        }

         private void OnStateTransitionEvent(object sender, StateTransitionEventArgs e)
        {          
            // Edit restores and Play hides. Every other state returns early, leaving visibility
            // and the pause flag unchanged.
            switch (e.CurState)
            {
                case FSMStateEnum.Edit:
                    if(_preActiveState)
                    {
                        Continue();
                        gameObject.SetActive(true);
                    }
                    return;
                case FSMStateEnum.Play:
                    break;
                default:
                    return;
            }
            // The state is recorded before hiding, because after SetActive(false)
            // activeInHierarchy would read false and the tip would never come back.
            _preActiveState = gameObject.activeInHierarchy;
            if(_preActiveState)
            {
                Pause();
                gameObject.SetActive(false);
            }
        }

        void OnMinWindowEvent(bool isMinize)
        {
            if (isMinize)
            {
                Pause();
            }
            else {
                Continue();
            }
        }

        /// <summary>
        /// Full screen (the show) only pauses; no style here resumes, so the timer stays stopped until a
        /// restore after minimising or a return to Preview.
        /// </summary>
        void OnWindowStyleChanged(object sender,WindowStyleEventArgs e) {
            if(e.Style == WStyle.FULLSCREEN)
            {
                Pause();
            }
        }

        void FixedUpdate()
        {
            // Unscaled time keeps the countdown independent of Time.timeScale. Example: with about
            // 0.02 s per fixed step, 15 s takes about 750 steps.
            if (_timer > 0 && gameObject.activeInHierarchy && !_isPause)
            {
                _timer -= Time.fixedUnscaledDeltaTime;
                if (_timer <= 0) {
                    CloseView(true);
                }
            }
        }

        public void RefreshTime()
        {
            _timer = 15;
        }

        private void Pause() 
        {
            _isPause = true;
        }

        private void Continue()
        {
            _isPause = false;
        }

        /// <summary>
        /// The flag goes only to the statistics call: true when the countdown expired, false from
        /// the close button. In both cases the report view for the current file is closed.
        /// </summary>
        private void CloseView(bool flag)
        {
            ParseReportStatistic.CloseReportTip(flag);
            string curFileId = ((BaseData)FileManager.Instance.CurrentFile.fileData).Id;
            var reportManager = DependencyInjection.Container.Resolve<ParseReportManager>();
            reportManager.CloseReportView(curFileId);           
        }

        private void ViewBtnClickEvent()
        {
            string curFileId = ((BaseData)FileManager.Instance.CurrentFile.fileData).Id;
            var hasUnsupportedItem = false;
            // The || operator short-circuits, so later managers are not queried once one reports
            // an unsupported item. If any lookup throws, the error is logged and the click does
            // nothing, so the tip stays open.
            try{
                hasUnsupportedItem =  ParseReportItemMgrBase<ParseReportFontItemMgr>.GetInstance(curFileId).HasUnsupportedItem() ||
                                        ParseReportItemMgrBase<ParseReportAnimItemMgr>.GetInstance(curFileId).HasUnsupportedItem() ||
                                        ParseReportItemMgrBase<ParseReportOtherItemMgr>.GetInstance(curFileId).HasUnsupportedItem();     
            }catch(Exception e){
                LogHelper.LogError(e, "");
                return;
            }
            if(hasUnsupportedItem)
            {
                UIManager.Instance.Open<DlgParseReportDetail>();
                ParseReportStatistic.ShowDetailReport();
                // This only deactivates the tip and leaves the report view open, while the detail
                // dialog is shown.
                gameObject.SetActive(false);
            }
            else
            {
                // The confirm button and the dialog's close button share this action, so either
                // one just closes the alert.
                Action cancelAction = () => {
                    UIManager.Instance.Close<DlgAlertBox>();
                };
                DlgAlertBox.CustomShow(new DlgAlertBox.CustomParam
                {
                    buttonArr = new DlgAlertBox.ButtonType[1] { DlgAlertBox.ButtonType.Center },
                    buttonTextArr = new string[]
                    {
                        MultiLanguageDef.Common_Confirm
                    },
                    buttonClickActionArr = new System.Action[]
                    {
                        cancelAction
                    },
                    buttonSpacing = 0,
                    OnCloseButtonClickAction = cancelAction,
                    titleText = MultiLanguageDef.COMMON_NOTIFY,
                    centerText = MultiLanguageManager.Instance.CurrentLanguageType switch
                    {
                        "SimplifiedChinese" => "没有需要替换的元素",
                        "TraditionalChinese" => "沒有需要替換的元素",
                        "English" => "There are no substitutions to check",
                        _ => null
                    }
                });
                // Having no unsupported items means there is nothing to review, so the report view
                // is closed right after the alert is shown.
                var reportManager = DependencyInjection.Container.Resolve<ParseReportManager>();
                reportManager.CloseReportView(curFileId);
            }
        }
    }
}
