/*
 * Dialog listing the scene tracks available as page backgrounds, with the current page's track
 * marked. OnEnter wires the close and "more" buttons, attaches a CalcCornerPos anchored to the
 * left of PageViewList and adds a BackgroundChangeList to the scroll view. While enabled, the
 * dialog joins the main dialog's left container, follows edit-panel changes for its vertical
 * offset and disables page-list collapsing. It also listens for track config loads, page track
 * changes and page switches to reselect or rebuild the list, and OnDisable undoes each of these.
 */
using ND3DPPTCommon.Extension;
using GalroRo;
using SylaTec;
using System.Collections.Generic;
using PriviZo.PPTSceneModule;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgbackgroundchange.ab")]
    public class DlgBackgroundChange : DlgModelBase
    {
        private BackgroundChangeList _backgroundChangeList;

        protected override void OnEnter()
        {
            base.OnEnter();

            // The close and more handlers are attached through FindComponent by child path.
            TransformHelper.FindComponent<Button>(this.transform, "Container/Title/BtnClose", OnCloseEvent);
            var buttonLook = TransformHelper.FindComponent<Button>(this.transform, "Container/Bottom/More", OnMoreTheme);
            if (buttonLook == null)
            {
                Debug.LogError(" ## Uni Output ## cls:DlgBackgroundChange func:OnEnter info: Button DlgBackgroundChange not found !! ");
            }
            // The more button is shown only when the module UI enables "BackgroundChangeMore".
            // While shown, it stays non-interactive until the first scene has loaded, and its
            // selection visuals are refreshed after each interactable change.
            buttonLook?.gameObject.SetActive(ModuleUIManager.Instance.IsItemActive("BackgroundChangeMore"));
            if (buttonLook?.gameObject.activeSelf ?? false)
            {
                buttonLook.interactable = false;
                buttonLook.GetComponent<MultiSelectBehaviour>()?.RefreshSelectionState();
                SceneDataManager.Instance.WaitForFirstSceneLoadCompleted(() =>
                {
                    // The callback may run after this dialog is gone, so the button is checked
                    // again before use.
                    if (buttonLook != null)
                    {
                        buttonLook.interactable = true;
                        buttonLook.GetComponent<MultiSelectBehaviour>()?.RefreshSelectionState();
                    }
                });
            }

            // Kept in a field so OnEnable, OnDisable and OnEditPanelChanged can set its YOffset.
            _calcCornerPosComp = gameObject.GetComponent<CalcCornerPos>();
            if (_calcCornerPosComp == null)
            {
                _calcCornerPosComp = gameObject.AddComponent<CalcCornerPos>();
            }

            // PageViewList may not be open; if it is null, the target is left unset (setting it to null
            // would move this dialog out of its canvas).
            var pageViewList = UIManager.Instance.GetExistDlg<PageViewList>();
            CalcCornerPos calcCornerPos = gameObject.GetComponent<CalcCornerPos>();
            calcCornerPos.LeftRight = LeftRight.Left;
            if (pageViewList != null)
                calcCornerPos.Target = pageViewList.GetComponent<RectTransform>();

            // The list component is created on each enter and dropped in OnExit; RefreshData skips
            // the update while it is null.
            _backgroundChangeList = gameObject.transform.Find("Container/Scroll View").AddComponent<BackgroundChangeList>();
        }

        CalcCornerPos _calcCornerPosComp;

        protected override void OnEnable()
        {
            base.OnEnable();

            var dlgMain = UIManager.Instance.GetExistDlg<DlgMain>();
            // Only a main dialog that is also an ILeftContainer takes part in left-side docking.
            // If its edit area is hidden, the edit panel height becomes the initial vertical
            // offset.
            if (dlgMain != null && dlgMain as ILeftContainer != null)
            {//添加进左边容器队列  用于panel的吸附
                dlgMain.EditPanelEvt += OnEditPanelChanged;
                if (!dlgMain.IsShowEditArea && _calcCornerPosComp != null)
                {
                    _calcCornerPosComp.YOffset = dlgMain.GetEditPanelSize().y;
                }
                (dlgMain as ILeftContainer).AppendInLeftContainer(this, 1);
            }

            PageViewList comp = UIManager.Instance.GetExistDlg<PageViewList>();
            if (comp != null)
            {
                // Page-list collapsing is disabled while this dialog is enabled and re-enabled in
                // OnDisable.
                comp.EnablePageViewCollapse(false);
            }
            else
            {
                Debug.LogWarning(" ## Uni Output ## cls:DlgBackgroundChange func:OnEnter info: Dlg not found pageViewList !! ");
            }
            // Each subscription here is removed in OnDisable, so enable and disable stay paired
            // and handlers are not registered twice.
            SceneTrackController.Instance.OnSceneTrackConfigLoaded += Instance_OnSceneTrackConfigLoaded;
            SceneTrackController.Instance.OnPageTrackChanged += OnPageTrackChanged;
            FileManager.Instance.OnSwitchPage += OnSwitchPage;
            // Builds the list right away, so it reflects the current page each time the dialog is
            // shown.
            RefreshData();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            DlgMain dlgMain = UIManager.Instance.GetExistDlg<DlgMain>();
            if (dlgMain != null && dlgMain as ILeftContainer != null)
            {
                if (dlgMain.EditPanelEvt != null)
                {
                    dlgMain.EditPanelEvt -= OnEditPanelChanged;
                }

                // Resets the vertical offset, so a later enable starts from zero.
                if (_calcCornerPosComp != null)
                {
                    _calcCornerPosComp.YOffset = 0;
                }
                (dlgMain as ILeftContainer).RemoveFromLeftContainer(this);
            }

            PageViewList pageViewList = UIManager.Instance.GetExistDlg<PageViewList>();
            if (pageViewList != null)
            {
                pageViewList.EnablePageViewCollapse(true);
            }
            SceneTrackController.Instance.OnSceneTrackConfigLoaded -= Instance_OnSceneTrackConfigLoaded;
            SceneTrackController.Instance.OnPageTrackChanged -= OnPageTrackChanged;
            FileManager.Instance.OnSwitchPage -= OnSwitchPage;
        }

        protected override void OnExit()
        {
            base.OnExit();
            _backgroundChangeList = null;
        }

        private void OnSwitchPage(object obj, PageSwitchEventArgs args)
        {
            // Reselects the row for the new page's track; nothing happens if no file or page is
            // current.
            if (FileManager.Instance.CurrentFile?.CurrentPage != null)
                SelectData(FileManager.Instance.CurrentFile.CurrentPage.TrackIndex);
        }

        private void OnPageTrackChanged(object sender, SceneTrackChangedEvent e)
        {
            // Only changes to the track of the page currently shown move the selection; changes on
            // other pages are ignored.
            if (e.Target != null && e.Target == FileManager.Instance.CurrentFile?.CurrentPage)
            {
                SelectData(e.Target.TrackIndex);
            }
        }

        private void Instance_OnSceneTrackConfigLoaded()
        {
            RefreshData();
        }

        void SelectData(int trackIndex)
        {
            // When the list's SelectData reports failure, the whole list is rebuilt from
            // GetDataList.
            if (!_backgroundChangeList.SelectData(trackIndex))
            {
                RefreshData();
            }
        }

        private void RefreshData()
        {
            _backgroundChangeList?.SetDataList(GetDataList());
        }

        private void OnCloseEvent()
        {
            DlgMain dlgMain = UIManager.Instance.GetExistDlg<DlgMain>();
            DlgDisplayTemplate dlgDisplayTemplate = UIManager.Instance.GetExistDlg<DlgDisplayTemplate>();
            if (dlgMain != null)
            {
                // When no template dialog is open, the main dialog's bottom panel offset is
                // reduced by this dialog's width; for example, a 360-wide dialog passes -360.
                if (dlgDisplayTemplate == null)
                {
                    var width = gameObject.GetComponent<RectTransform>().sizeDelta.x;
                    dlgMain.SetBottomPanelOffset(-width);
                }
            }
            else
            {
                Debug.Log("## Uni Output ## cls:DlgBackgroundChange func:OnCloseEvent info: Dlg main not found ");
            }
            UIManager.Instance.Close(this);
            // Records the close statistic after the dialog has been closed.
            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Background_Change_Close]);//UnisSnder统计
        }

        private void OnMoreTheme()
        {
            // Logs the theme-scene event with this dialog as the entry source, then opens the
            // scene preview.
            PriviZo.Statistic.StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.statisticData[StatisticEventType.StartMenu_ThemeScenceSet], new System.Collections.Generic.Dictionary<string, string>() { { "Enter", "DlgBackgorundChange" } });
            UIManager.Instance.Open<DlgScenePreview>();
        }

        /// <summary>
        /// Builds one entry per scene track index from 0 to count-1 and marks as selected only the
        /// index equal to the current page's TrackIndex. For example, with 4 tracks and a page on
        /// track 2, only the third entry is selected; with no open page, none are.
        /// </summary>
        private List<BackgroundChangeData> GetDataList()
        {
            var res = new List<BackgroundChangeData>();

            var trackCount = SceneTrackManager.Instance.GetSceneTrackCount();
            var icons = SceneDataManager.Instance.CurrentScene?.Icons;

            for (var i = 0; i < trackCount; i++)
            {
                var selected = FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null &&
                               FileManager.Instance.CurrentFile.CurrentPage.TrackIndex == i;
                res.Add(new BackgroundChangeData()
                {
                    Selected = selected,
                    TrackIndex = i
                });
            }
            return res;
        }

        private void SetPos(RectTransform rectTrans, float x, float y)
        {
            Vector2 v = new Vector2(x, y);
            if (rectTrans != null)
            {
                rectTrans.anchoredPosition = v;
            }
        }

        /// <summary>
        /// While the edit panel is hidden, the dialog's vertical offset follows delta; when the
        /// panel is shown, the offset goes back to zero.
        /// </summary>
        void OnEditPanelChanged(float delta, bool isShow)
        {
            RectTransform currentRect = gameObject.GetComponent<RectTransform>();
            if (currentRect == null) return;
            if (!isShow)
            {
                if (_calcCornerPosComp != null)
                {
                    _calcCornerPosComp.YOffset = delta;
                }
                return;
            }

            if (_calcCornerPosComp != null)
            {
                _calcCornerPosComp.YOffset = 0;
            }
        }
    }
}
