/*
 * Shows the recent files from a resolved RecentlyFileManager as a list of clickable items, with
 * refresh and clear buttons. OnEnter binds fields, wires the buttons and their hover tips, builds
 * the list and registers a right-button-up listener, which OnExit removes again.
 * OnRecentlyFileInfoData rebuilds the whole list on each call: it destroys every item under
 * _dataTr, then creates one item per loaded entry and wires its buttons to handlers. Those
 * handlers change the manager's data and call the rebuild again, so the list always shows the
 * state after the change. A left click opens a file or shows a backup or delete box, and a right
 * click opens a context menu at the mouse.
 */
using Autofac;
using DG.Tweening;
using ND3DPPTCommon;
using ND3DPPTCommon.Extension;
using SylaTec;
using PriviZo;
using PriviZo.Components.RecentFileList;
using PriviZo.InputEvent;
using PriviZo.Statistic;
using PriviZo.UIFitter;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgrecentlyfile.ab", ResName = "DlgRecentlyFile.prefab")]
    public class DlgRecentlyFile : DlgModelBase
    {
        /// <summary>
        /// Item components made by the last rebuild, one per child of _dataTr; it is cleared
        /// together with those children and read by HideRecentlyItemTips.
        /// </summary>
        List<RecentlyFileItem> _recentlyFileLists = new List<RecentlyFileItem>();
        [TransformBindAttribute("ShowPanel")]
        public RectTransform _showPanel;

        [TransformBindAttribute("ShowPanel/TopPanel/TxtTitle")]
        Text _txtTitle;

        [TransformBindAttribute("ShowPanel/TopPanel/BtnRefresh")]
        Button _btnRefresh;

        [TransformBindAttribute("ShowPanel/TopPanel/BtnDelete")]
        Button _btnDelete;

        /// <summary>
        /// A single tooltip panel shared by the refresh and delete buttons; ShowBtnTip moves it,
        /// sets its text and toggles it.
        /// </summary>
        [TransformBindAttribute("ShowPanel/TopPanel/TipBtnPanel")]
        Transform _tipTransf;

        [TransformBindAttribute("ShowPanel/TopPanel/TipBtnPanel/Text")]
        Text _txtTip;

        [TransformBindAttribute("ShowPanel/BodyPanel/Scroll View/Viewport/Content")]
        RectTransform _dataTr;

        [TransformBindAttribute("ShowPanel/BodyPanel")]
        Transform _bodyPanel;

        /// <summary>
        /// Holds the context menu opened by the latest right click on an item; it is reassigned on
        /// each such click.
        /// </summary>
        public DlgRecenetlyFileRightButton dlgRecenetlyFileRightButton;

        UIFitterGroup _adaptGroup;

        /// <summary>
        /// Invoked after every left click on an item, whether a file was opened, a box was shown or
        /// the item had no file info.
        /// </summary>
        public System.Action RecentlyOnCloseAction;

        protected override void OnEnter()
        {
            base.OnEnter();
            // The fields below, such as _btnRefresh and _txtTitle, are read right after this call,
            // so it has to come first.
            UiBind.AutoSetField(this, transform);
            _btnRefresh?.onClick.AddListener(OnBtnRefreshClick);
            _btnDelete?.onClick.AddListener(OnBtnDeleteClick);
            // RecentlyTest is called on the manager before the first list build.
            DependencyInjection.Container.Resolve<RecentlyFileManager>().RecentlyTest();
            OnRecentlyFileInfoData();
            _txtTitle.text = MultiLanguageDef.DlgRecentlyFile_Title;

            ShowBtnTip(_btnDelete.transform, MultiLanguageDef.DlgRecentlyFile_ClearRecord);
            ShowBtnTip(_btnRefresh.transform, MultiLanguageDef.DlgRecentlyFile_UpdateRecord);
            // The listener is removed in OnExit, so right clicks stop opening menus once the
            // dialog has exited.
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Up, EMouseKey.Right, OnMouseRightClickUp);
        }

        private void Instance_OnLanguageChanged(object sender, System.EventArgs e)
        {
            _txtTitle.text = MultiLanguageDef.DlgRecentlyFile_Title;
        }

        protected override void OnExit()
        {
            base.OnExit();
            // Closes the context menu that OnMouseRightClickUp may have opened.
            UIManager.Instance.Close<DlgRecenetlyFileRightButton>();
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Up, EMouseKey.Right, OnMouseRightClickUp);
        }

        /// <summary>
        /// 点击删除所有记录
        /// </summary>
        void OnBtnDeleteClick()
        {
            DependencyInjection.Container.Resolve<RecentlyFileManager>().RemoveAll();
            // Rebuilds at once so the cleared records disappear from the list.
            OnRecentlyFileInfoData();
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.RecentlyFile_ClearAllRecord]);
        }
        /// <summary>
        /// 点击刷新按钮
        /// </summary>
        void OnBtnRefreshClick()
        {
            OnRecentlyFileInfoData();
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.RecentlyFile_Refresh]);
        }

        public void Init(RectTransform rt)
        {
            int ratio = ScreenResolutionHelper.ScaleRatio;
            // Puts the panel at the far corner of rt, lowered by 60 scaled units. Example: a
            // 200×100 rt with a centred pivot and anchors at one point has rect (-100,-50) and
            // sizeDelta (200,100), so with ratio 2 the result is (100, 50-120) = (100,-70).
            _showPanel.anchoredPosition = new Vector2(rt.rect.x + rt.sizeDelta.x, rt.rect.y + rt.sizeDelta.y - 60 * ratio);
        }

        void OnRecentlyFileInfoData()
        {
            // The start time lets the log line at the end report how long the rebuild took.
            var time = Time.realtimeSinceStartup;
            ClearRecentlyFileInfos();
            List<RecentFile> recentlyFile = DependencyInjection.Container.Resolve<RecentlyFileManager>().LoadByMonth();
            // The old items are already destroyed at this point, so a null result leaves the list
            // empty.
            if (recentlyFile == null) return;

            // Each RecentFile is cast to RecentlyFileInfo; an entry of another type throws
            // InvalidCastException and stops the rebuild partway.
            foreach (RecentlyFileInfo file in recentlyFile)
            {
                var obj = RCUtil.LoadAsset<GameObject>("/ThirdPlugins/3DPPTEditor/dlgrecentlyfile.ab", "RecentlyFileItem.prefab");
                var item = GameObject.Instantiate(obj);
                // Passing false keeps the prefab's local layout values instead of its world
                // position.
                item.transform.SetParent(_dataTr.transform, false);
                var comp = item.AddComponent<RecentlyFileItem>();
                comp.Init();
                comp.SetHistoryFileInfo(file);
                comp.SetupHoverEvent(file);
                // Each lambda captures the comp of its own pass, so a click acts on that item.
                // Both delete buttons lead to OnItemDelete, and both pin buttons lead to
                // OnItemTop, which reads isSetTop to tell which way to go.
                comp.btnDelete?.onClick.AddListener(() => { OnItemDelete(comp); });
                comp.btnTop?.onClick.AddListener(() => { OnItemTop(comp); });
                comp.btnNoTop?.onClick.AddListener(() => { OnItemTop(comp); });
                comp.btnFailureDel?.onClick.AddListener(() => { OnItemDelete(comp); });
                comp.btnRestore?.onClick.AddListener(() => { OnItemRestore(comp); });
                UIEventListen.Get(item).onClick = (PointerEventData data) =>
                {
                    // Only the left button selects; right clicks are handled by
                    // OnMouseRightClickUp instead.
                    if (data.button == PointerEventData.InputButton.Left)
                    {
                        OnItemSelected(comp);
                    }
                };

                _recentlyFileLists.Add(comp);
            }
            LogHelper.Log(string.Format("OnHistoryFileInfoData Time {0}", Time.realtimeSinceStartup - time));
        }

        void HideRecentlyItemTips()
        {
            foreach (var item in _recentlyFileLists)
            {
                item.HideTips();
            }
        }

        /// <summary>
        /// 从回收站恢复
        /// </summary>
        private void OnItemRestore(RecentlyFileItem recentlyFileItem)
        {
            RecentlyFileInfo fileInfo = recentlyFileItem.currentFileInfo;
            if (fileInfo == null) return;
            // The file is restored only if the manager has a backup for its id; the statistic is
            // logged either way, and the list is not rebuilt here.
            if (DependencyInjection.Container.Resolve<RecentlyFileManager>().IsBackup(fileInfo.FileId))
            {
                DependencyInjection.Container.Resolve<RecentlyFileManager>().RestoreFile(fileInfo.FileId);
            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.RecentlyFile_Restore]);
        }

        void OnItemSelected(RecentlyFileItem recentlyFileItem)
        {
            RecentlyFileInfo fileInfo = recentlyFileItem.currentFileInfo;
            if (fileInfo != null)
            {
                // An entry the manager reports as failed gets a backup box if a backup exists, or
                // else a delete box. Confirming that box removes the entry and rebuilds the list.
                // An entry that has not failed is opened by its path.
                bool isFailure = DependencyInjection.Container.Resolve<RecentlyFileManager>().Faillure(fileInfo);
                if (isFailure)
                {
                    if (DependencyInjection.Container.Resolve<RecentlyFileManager>().IsBackup(fileInfo.FileId))
                    {
                        DependencyInjection.Container.Resolve<RecentlyFileManager>().ShowBackupBox(fileInfo.FileId, MultiLanguageDef.DlgRecentlyFile_TipFileDelete);
                    }
                    else
                    {
                        DependencyInjection.Container.Resolve<RecentlyFileManager>().ShowDeleteBox(fileInfo.FileId, MultiLanguageDef.DlgRecentlyFile_TipFileDelete, () =>
                        {
                            DependencyInjection.Container.Resolve<RecentlyFileManager>().Remove(fileInfo);
                            OnRecentlyFileInfoData();
                        });
                    }
                }
                else
                {
                    DependencyInjection.Container.Resolve<RecentlyFileManager>().OpenRecentlyFile(fileInfo.FilePath);
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.RecentlyFile_OpenFile]);
                }
            }
            if (RecentlyOnCloseAction != null)
                RecentlyOnCloseAction();
        }

        private void OnItemFailures(RecentlyFileItem recentlyFileItem)
        {
            RecentlyFileInfo fileInfo = recentlyFileItem.currentFileInfo;
            if (fileInfo != null)
            {
                bool isFailure = DependencyInjection.Container.Resolve<RecentlyFileManager>().Faillure(fileInfo);
                if (isFailure)
                {

                }
            }
        }

        void ClearRecentlyFileInfos()
        {
            // GetChild indexes stay valid because Unity's Destroy takes effect at the end of the
            // frame, so the old children stay in place until then, ahead of the items the rebuild
            // adds.
            for (int i = _dataTr.childCount - 1; i >= 0; i--)
            {
                Destroy(_dataTr.GetChild(i).gameObject);
            }
            _recentlyFileLists.Clear();
        }

        void OnItemTop(RecentlyFileItem recentlyFileItem)
        {
            if (recentlyFileItem != null && recentlyFileItem.currentFileInfo != null)
            {
                // IsPinned takes the item's isSetTop value as read here. When it is true the
                // cancel-fixed event is logged, otherwise the fixed-to-list event, and then the
                // list is rebuilt with the new flag.
                recentlyFileItem.currentFileInfo.IsPinned = recentlyFileItem.isSetTop;
                if (recentlyFileItem.isSetTop)
                {
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.RecentlyFile_CancleFixed]);
                }
                else
                {
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.RecentlyFile_FixedToList]);
                }
                OnRecentlyFileInfoData();
            }
        }

        void OnItemDelete(RecentlyFileItem recentlyFileItem)
        {

            if (recentlyFileItem != null && recentlyFileItem.currentFileInfo != null)
            {
                DependencyInjection.Container.Resolve<RecentlyFileManager>().Remove(recentlyFileItem.currentFileInfo);
                OnRecentlyFileInfoData();
                StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.RecentlyFile_DeleteFromList]);
            }
        }

        private void OnMouseRightClickUp(MouseManager.ResonseInfo eventinfo)
        {
            // Acts only while this dialog has focus, and only if the target object itself carries
            // RecentlyFileItem, which the rebuild adds to each item's root.
            if (FocusControl.Instance.CurrentFocus is DlgRecentlyFile)
            {
                RecentlyFileItem comp = eventinfo.objTarget.GetComponent<RecentlyFileItem>();
                if (comp != null)
                {
                    dlgRecenetlyFileRightButton = UIManager.Instance.Open<DlgRecenetlyFileRightButton>();
                    dlgRecenetlyFileRightButton.GetItemFromList(comp);
                    // The menu calls OnRefreshRecenetlyFile through this event to rebuild the list
                    // after it changes an entry.
                    dlgRecenetlyFileRightButton.RefreshRecenetlyFile += OnRefreshRecenetlyFile;
                    SetPosition(dlgRecenetlyFileRightButton.transform);

                    HideRecentlyItemTips();
                    StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.RecentlyFile_RightClick]);
                }
            }
        }

        private void OnRefreshRecenetlyFile()
        {
            OnRecentlyFileInfoData();
        }

        void SetPosition(Transform _transform)
        {
            RectTransform rectTransform = _transform as RectTransform;
            // Forces a layout pass so that the width and height read next are current right after
            // the menu opens.
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);

            float width = rectTransform.rect.width;
            float height = rectTransform.rect.height;

            Vector3 vTemp = Input.mousePosition;

            // The menu is moved to the left of the cursor if it would pass the right edge; a
            // cursor already past the edge snaps it flush against that edge. Example: screen 1920
            // wide, menu 200 wide, mouse x 1800 gives 2000 > 1920, so x becomes 1600.
            if (vTemp.x + width > Screen.width)
            {
                if (vTemp.x < Screen.width)
                {
                    vTemp.x = vTemp.x - width;
                }
                else
                {
                    vTemp.x = Screen.width - width;
                }
            }

            // The menu is moved up by its height if it would hang below the bottom. Example:
            // height 300, mouse y 100 gives y 400; a y of 0 or less becomes 300.
            if (vTemp.y < height)
            {
                if (vTemp.y > 0)
                {
                    vTemp.y += height;
                }
                else
                    vTemp.y = height;
            }

            if (vTemp.x < 0)
            {
                vTemp.x = 0f;
            }

            if (vTemp.y > Screen.height)
            {
                vTemp.y = Screen.height;
            }

            vTemp.x = Mathf.RoundToInt(vTemp.x);
            // Subtracting Screen.height turns the bottom-up mouse y into a negative offset
            // measured down from the top. With a 1080-high screen, the y of 400 above becomes
            // -680.
            vTemp.y = Mathf.RoundToInt(vTemp.y - Screen.height);
            rectTransform.anchoredPosition3D = vTemp;
        }

        void ShowBtnTip(Transform target, string content)
        {
            // On hover, the shared tip is placed from the mouse x and the button's rect. Example:
            // mouse x 500.4 gives x 418, and a 40-high button with a centred pivot (rect.y -20)
            // gives y -20+40-42 = -22. The last button entered sets the text.
            UIEventListen.Get(target?.gameObject).onEnter = (data) =>
            {
                RectTransform rectTransform = target as RectTransform;
                UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);

                float width = rectTransform.rect.width;
                float height = rectTransform.rect.height;

                Vector3 vTemp = Input.mousePosition;
                RectTransform tipRt = _tipTransf as RectTransform;
                vTemp.x = Mathf.RoundToInt(vTemp.x) - 82;
                vTemp.y = rectTransform.rect.y + height - 42;
                tipRt.anchoredPosition3D = vTemp;

                _txtTip.text = content;
                _tipTransf?.gameObject.SetActive(true);
            };
            UIEventListen.Get(target?.gameObject).onExit = (data) =>
            {
                _tipTransf?.gameObject.SetActive(false);
            };

        }

    }
}
