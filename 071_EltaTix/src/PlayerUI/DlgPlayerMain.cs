/*
 * Runs the player's start screen: it wires the open-file and theme buttons, closes any file
 * already open and creates a new one, centres the container, and opens the top bar and play-mode
 * dialogs. It then listens for three events. When a file starts opening, the state machine is
 * switched to Edit. Any state other than Play closes this dialog. A resolution change re-centres
 * the container. OnExit removes exactly the handlers that OnEnter added.
 */
using GalroRo;
using SylaTec;
using PriviZo.Statistic;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EltaTix.PlayerUI
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgplayermain.ab")]
    internal class DlgPlayerMain : DlgBase
    {
        /// <summary>
        /// Root "Container" child; every button is looked up beneath it, and it is the rect
        /// re-centred on each resolution change.
        /// </summary>
        private RectTransform _containerRT;

        protected override void OnEnter()
        {
            base.OnEnter();

            _containerRT = transform.Find("Container") as RectTransform;

            var btnOpenFile = _containerRT.Find("Operation/BtnOpenFile").GetComponent<Button>();
            btnOpenFile.onClick.AddListener(OnBtnOpenClick);

            var btnSelectTheme = _containerRT.Find("Operation/BtnSelectTheme").GetComponent<Button>();
            btnSelectTheme.onClick.AddListener(OnBtnSelectTheme);
            // The theme button stays disabled until the first scene has finished loading.
            // RefreshSelectionState keeps the MultiSelectBehaviour visuals in step with
            // interactable.
            btnSelectTheme.interactable = false;
            btnSelectTheme.GetComponent<MultiSelectBehaviour>()?.RefreshSelectionState();

            SceneDataManager.Instance.WaitForFirstSceneLoadCompleted(() =>
            {
                // Unity's null check also covers a button destroyed before the callback runs.
                if (btnSelectTheme != null)
                {
                    btnSelectTheme.interactable = true;
                    btnSelectTheme.GetComponent<MultiSelectBehaviour>()?.RefreshSelectionState();
                }
            });

            // Entering with a file open closes it and has FileManager create a fresh one.
            if (FileManager.Instance.CurrentFile != null)
            {
                CloseFile.Close(FileManager.Instance.CurrentFile);
                FileManager.Instance.Create();
            }

            // Centres once for the current screen; OnResolutionChangedEvent repeats this with the
            // new size.
            CorrectConatinerPosition(Screen.width, Screen.height);

            UIManager.Instance.Open<DlgTopBar>();
            UIManager.Instance.Open<DlgPlayMode>();

            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransitionChanged;
            FileManager.Instance.OnFileOpenStart += OnFileOpenStart;
            UIResolutionViewer.Instance.OnResolutionChanged += OnResolutionChangedEvent;
        }

        protected override void OnExit()
        {
            base.OnExit();

            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransitionChanged;
            FileManager.Instance.OnFileOpenStart -= OnFileOpenStart;
            UIResolutionViewer.Instance.OnResolutionChanged -= OnResolutionChangedEvent;
        }

        private void OnBtnOpenClick()
        {
            var path = FilePickerUtility.OpenFilePicker(FileExtendHelper.Instance.GetPPTFileFilter(), "", "选择文件");

            // The callback closes whichever file FileManager reports as current at the moment it
            // runs.
            OpenFile.Open(path, () =>
            {
                if (FileManager.Instance.CurrentFile != null)
                {
                    CloseFile.Close(FileManager.Instance.CurrentFile);
                }

            });

            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareTitle_OpenPPT]);
        }

        private void OnBtnSelectTheme()
        {
            UIManager.Instance.Open<DlgScenePreview>();

            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.StartMenu_ThemeScenceSet], new Dictionary<string, string>
            {
                { "Enter","DlgPlayMain" }
            });

        }

        private void OnFileOpenStart(object sender, FileOpenStartEventArgs e)
        {
            // Edit is not Play, so if this transition is reported through
            // OnStateTransitionChanged, this dialog closes itself.
            PPTStateManager.Instance.Transite(FSMStateEnum.Edit);
        }

        private void OnStateTransitionChanged(object sender, StateTransitionEventArgs e)
        {
            if (e.CurState != FSMStateEnum.Play)
            {
                UIManager.Instance.Close(this);
            }
        }

        private void OnResolutionChangedEvent(object sender, ResolutionArgs e)
        {
            CorrectConatinerPosition(e.width, e.height);
        }

        private void CorrectConatinerPosition(int screenWidth, int screenHeight)
        {
            // The position is half the free width to the right and half the free height downward,
            // taken from a top-left anchor and pivot. Example: a 1920x1080 screen with an 800x600
            // container gives (560, -240).
            var pos = new Vector2(Mathf.RoundToInt((screenWidth - _containerRT.rect.width) * 0.5f), -Mathf.RoundToInt((screenHeight - _containerRT.rect.height) * 0.5f));
            _containerRT.anchoredPosition = pos;

            // Pins pivot and both anchors to the top-left, (0,1), so the offsets above are
            // measured from that corner.
            _containerRT.pivot = _containerRT.anchorMax = _containerRT.anchorMin = new Vector2(0, 1);
        }
    }
}
