/*
 * Floats an open/close button pair beside the screen bounds of a set of scene instances and, on
 * open, shows a context menu with reset, copy/paste and delete entries under the open button.
 * SetItems supplies the instances, and LateUpdate repositions the button container and the open
 * menu every frame. Opening and closing swap which button is visible, and each sends one statistic
 * event per instance. Every subscription made in OnEnter is removed in OnExit. The dialog hides
 * itself while a screen effect runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using BasicOperation;
using PriviZo.DataProvider.BaseData;
using SylaTec;
using CameraManager = SylaTec.CameraManager;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgplayitemmenu.ab")]
    class DlgPlayItemMenu : DlgBase
    {
        /// <summary>
        /// Instances the menu acts on; null or empty means OnOpenMenu builds no menu.
        /// </summary>
        private List<BaseInstance> _tempItem = null;
        /// <summary>
        /// Static, so it is shared by every instance of this dialog; true while the context menu is
        /// shown, gating both its repositioning and the close statistics.
        /// </summary>
        private static bool _lastIsShow = false;
        /// <summary>
        /// The open context menu, or null when none is shown.
        /// </summary>
        private DlgNoFocusContextMenu _dlgContenxtMenu = null;

        private RectTransform _contianerRT = null;

        private Button _btnOpen;
        private Button _btnClose;

        protected override void OnEnter()
        {
            base.OnEnter();
            // The child named Container is required; its anchored position is what
            // RefreshItemMenuPosition moves.
            _contianerRT = this.transform.Find("Container") as RectTransform;
            _btnOpen = _contianerRT.FindDeepChildComponent<Button>("BtnOpen", true);
            _btnClose = _contianerRT.FindDeepChildComponent<Button>("BtnClose", true);

            _btnOpen.onClick.AddListener(OnOpenMenu);
            _btnClose.onClick.AddListener(OnCloseMenu);

            ResetItemManager.Instance.OnResetItemStateChanged += Instance_OnResetItemStateChanged;
            PresenterViewController.Instance.OnScreenEffectStartEvent += OnScreenEffectStart;
            PresenterViewController.Instance.OnScreenEffectCompletedEvent += OnScreenEffectCompleted;
        }

        /// <summary>
        /// When reset availability changes while the menu is open, the menu is closed and rebuilt
        /// so the reset entry's active state follows CanResetItem; with no menu open nothing
        /// happens.
        /// </summary>
        private void Instance_OnResetItemStateChanged(bool canUse)
        {
            if (_dlgContenxtMenu != null)
            {
                UIManager.Instance.Close(_dlgContenxtMenu);
                _dlgContenxtMenu = null;
                OnOpenMenu();
            }
        }
        protected override void OnExit()
        {
            base.OnExit();

            if (_dlgContenxtMenu != null)
            {
                UIManager.Instance.Close(_dlgContenxtMenu);
                _dlgContenxtMenu = null;
            }
            ResetItemManager.Instance.OnResetItemStateChanged -= Instance_OnResetItemStateChanged;

            PresenterViewController.Instance.OnScreenEffectStartEvent -= OnScreenEffectStart;
            PresenterViewController.Instance.OnScreenEffectCompletedEvent -= OnScreenEffectCompleted;
        }

        private void LateUpdate()
        {
            // Runs in LateUpdate so the container tracks the instances after their per-frame
            // movement.
            RefreshItemMenuPosition(_tempItem);
            if (_lastIsShow && _dlgContenxtMenu != null)
            {
                RefreshContextMenuPosition(_dlgContenxtMenu);
            }
        }

        public void SetItems(List<BaseInstance> item, bool autoOpenMenu)
        {
            _tempItem = item;

            if (item != null && item.Count > 0)
            {
                RefreshItemMenuPosition(item);
            }
            // Because _lastIsShow is cleared just here, whether the menu opens depends on
            // autoOpenMenu alone.
            _lastIsShow = false;//固定不自动弹出
            if (autoOpenMenu || _lastIsShow )
            {
                OnOpenMenu();
            }
            else
            {
                OnCloseMenu();
            }
        }

        /// <summary>
        /// Skipped for a null list or an inactive dialog, so nothing moves while a screen effect
        /// hides it.
        /// </summary>
        private void RefreshItemMenuPosition(List<BaseInstance> item)
        {
            if (item != null && base.gameObject.activeSelf)
            {
                List<GameObject> listObj = new List<GameObject>(item.Count);
                for (int i = 0; i < item.Count; i++)
                {
                    listObj.Add(item[i].Root);
                }

                GizmoControlBounds bd = GizmoGeneral.GetGizmo2DBounds(listObj, false);
                // Places the container 10 pixels beyond the gizmo padding right of the bounds; y
                // becomes an offset from the top edge, e.g. upperRight.y 800 on a 1080-pixel
                // screen gives -280.
                Vector2 ctPos = new Vector2(bd.upperRight.x + EasyGizmoManager.GIZMO_FRAME_PADDING +10f,
                                            bd.upperRight.y - Screen.height);
                // Rounded to whole pixels.
                ctPos.x = Mathf.RoundToInt(ctPos.x);
                ctPos.y = Mathf.RoundToInt(ctPos.y);
                _contianerRT.anchoredPosition = ctPos;
            }
        }
        private void OnOpenMenu()
        {
            // The open button is hidden and the close button shown even when there are no items to
            // list.
            SetToggleActive(false);
            if (_tempItem != null && _tempItem.Count > 0)
            {
                if (_dlgContenxtMenu == null)
                {
                    _dlgContenxtMenu = UIManager.Instance.Open<DlgNoFocusContextMenu>();
                    _dlgContenxtMenu.onExitAction += OnCloseContextMenu;
                }
                else
                {
                    // An existing menu is cleared and refilled instead of reopened, so
                    // onExitAction stays subscribed only once.
                    _dlgContenxtMenu.ClearMenu();
                }
                List<MenuElement> listElement = new List<MenuElement>();
                if (IsAllSameType(_tempItem))
                {
                }
                // A split line is added only when other entries precede it.
                if (listElement.Count > 0)
                {
                    listElement.Add(new MenuItemSplitLine());
                }
                // The reset entry is always present; when CanResetItem is false it is added with
                // IsActive false.
                if (ResetItemManager.Instance.CanResetItem)
                {
                    listElement.Add(new MenuItemResetItem());
                }
                else
                {
                    MenuItemResetItem result = new MenuItemResetItem();
                    result.IsActive = false;
                    listElement.Add(result);
                }
                MenuItemCopyAndPasteItems itemCopyAndPaste = new MenuItemCopyAndPasteItems();
                // isAutoCloseSelf is turned off for these entries and SetAutoClose for the menu;
                // closing is driven by BtnClose, OnExit or a reset-state change.
                itemCopyAndPaste.isAutoCloseSelf = false;
                listElement.Add(itemCopyAndPaste);
                MenuItemDeleteItem itemDelete = new MenuItemDeleteItem();
                itemDelete.isAutoCloseSelf = false;
                listElement.Add(itemDelete);
                _dlgContenxtMenu.CreateMenu(listElement);  
                _dlgContenxtMenu.SetAutoClose(false);

                RefreshContextMenuPosition(_dlgContenxtMenu);
                _lastIsShow = true;

                // One Play_OpenMenu event per instance, tagged with its runtime type name; two
                // instances of one type send two events with the same Type.
                if (_tempItem != null && _tempItem.Count > 0)
                {
                    for (int i = 0; i < _tempItem.Count; i++)
                    {
                        Dictionary<string, string> statisticMap = new Dictionary<string, string>();
                        Type type = _tempItem[i].GetType();
                        string typeName = type.Name;
                        statisticMap.Add("Type", typeName);
                        PriviZo.Statistic.StatisticManager.Instance.StatisticEventMap(
                            StatisticEventImpl.Instance.statisticData[StatisticEventType.Play_OpenMenu], statisticMap);
                    }
                }
            }
        }
        private void OnCloseMenu()
        {
            SetToggleActive(true);
            UIManager.Instance.Close(_dlgContenxtMenu);
            _dlgContenxtMenu = null;
            // Close statistics are sent only if the menu was shown; SetItems clears _lastIsShow
            // before calling this, so closes from SetItems report nothing.
            if (_lastIsShow && _tempItem != null && _tempItem.Count > 0)
            {
                for (int i = 0; i < _tempItem.Count; i++)
                {
                    Dictionary<string, string> statisticMap = new Dictionary<string, string>();
                    Type type = _tempItem[i].GetType();
                    string typeName = type.Name;
                    statisticMap.Add("Type", typeName);
                    PriviZo.Statistic.StatisticManager.Instance.StatisticEventMap(
                        StatisticEventImpl.Instance.statisticData[StatisticEventType.Play_CloseMenu], statisticMap);
                }
            }
            _lastIsShow = false;
        }
        /// <summary>
        /// Handles a menu closing itself: it is unsubscribed, forgotten only if it is the current
        /// menu, and the open button is restored.
        /// </summary>
        private void OnCloseContextMenu(DlgBase dlg)
        {
            if (dlg != null)
            {
                dlg.onExitAction -= OnCloseContextMenu;
                if (dlg == _dlgContenxtMenu)
                {
                    _dlgContenxtMenu = null;
                }
            }
            SetToggleActive(true);
        }

        /// <summary>
        /// 刷新内容菜单的位置
        /// </summary>
        private void RefreshContextMenuPosition(DlgNoFocusContextMenu dlgMenu)
        {
            // GetWorldCorners fills bottom-left first, so the menu is anchored at the button's
            // bottom-left corner, 6 pixels lower and rounded.
            Vector3[] worldCorners = new Vector3[4];
            (_btnOpen.transform as RectTransform).GetWorldCorners(worldCorners);
            Vector2 sPos = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, worldCorners[0]);
            sPos.x = Mathf.RoundToInt(sPos.x);
            sPos.y = Mathf.RoundToInt(sPos.y - 6);
            (dlgMenu.transform as RectTransform).anchoredPosition = sPos;
        }
        private void SetToggleActive(bool active)
        {
            if (_btnOpen != null)
            {
                _btnOpen.gameObject.SetActive(active);
            }
            if (_btnClose != null)
            {
                _btnClose.gameObject.SetActive(!active);
            }
        }

        /// <summary>
        /// True for null, empty or single-item lists; exact runtime types are compared, so [A, A,
        /// B] returns false at index 2.
        /// </summary>
        private bool IsAllSameType(List<BaseInstance> items)
        {
            if (items != null && items.Count > 1)
            {
                Type firstType = items[0].GetType();
                for (int i = 1; i < items.Count; i++)
                {
                    if (!firstType.Equals(items[i].GetType()))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private void OnScreenEffectStart()
        {
            // Hiding the whole dialog also stops LateUpdate repositioning until the effect
            // completes.
            transform.gameObject.SetActive(false);
        }
        private void OnScreenEffectCompleted()
        {
            transform.gameObject.SetActive(true);
        }
    }
}
