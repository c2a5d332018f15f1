/*
 * Shows a modal right-click menu whose rows come from a caller-supplied list of MenuElement
 * objects. CreateMenu clears the old rows and skips elements whose feature key ModuleUIManager
 * reports inactive. It trims separators left next to those, parents each created row under this
 * transform, optionally gives every row the widest preferred width, and then places the menu at
 * the mouse inside the screen. While open, the menu is registered with ModalProxy and subscribed
 * to PPTStateManager transitions, and while focused it receives keyboard events. Escape in Edit,
 * EndShow in Play, or any state transition closes it, and OnExit undoes the registrations.
 */
using System.Collections.Generic;
using UnityEngine;
using SylaTec;
using static PriviZo.InputEvent.KeyboardManager;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgcontextmenu.ab")]
    class DlgContextMenu : DlgModelBase, IModal
    {
        /// <summary>
        /// Holds the very list object passed to CreateMenu, so the separator removals there also
        /// change the caller's list. OnExit walks it to release each element's mouse listener.
        /// </summary>
        private List<MenuElement> elementList = new List<MenuElement>();

        protected override void OnEnter()
        {
            base.OnEnter();
            // Any state change closes the menu. The handler is removed in OnExit so the singleton
            // stops calling into a closed dialog.
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;
            IsAutoClose = true;
            RegisterModal();
        }

        protected override void OnExit()
        {
            base.OnExit();
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
            if (elementList != null)
            {
                for (int i = 0; i < elementList.Count; i++)
                {
                    // Runs for every element in the list, including those skipped as inactive,
                    // which got no GameObject.
                    elementList[i].DestoryMouseListener();
                }
            }
            else
            {
                LogHelper.Log("##  Cs: DlgContextMenu ,func: OnExit ,Error: elementList is null  ##", (LogHelper.LogType.Info));
            }

            AssetUnloadHelper.UnloadUnusedAssets();
            UnregisterModal();
        }

        /// <summary>
        /// 创建右键菜单,只需要传入需要右键菜单的类型，不包含右键中子菜单
        /// </summary>
        /// <param name="list"></param>
        public void CreateMenu(List<MenuElement> list, bool isAutoAdapter = false)
        {
            // Auto-adapt collects the created row rects here, because they can only be widened
            // after the loop has found the widest preferred width.
            List<RectTransform> adapterItemsList = null;
            float maxPreferedWidth = 0;
            if (isAutoAdapter)
            {
                adapterItemsList = new List<RectTransform>();
            }
            if (list != null && list.Count > 0)
            {
                // ClearMenu empties the current elementList and destroys existing rows before the
                // new list takes its place. Passing that same list object back would therefore
                // empty it before the loop runs.
                ClearMenu();
                elementList = list;
                for (int i = 0; i < list.Count; i++)
                {
                    MenuElement menuElement = list[i];
                    // An inactive element gets no row but stays in the list. The branches below
                    // only tidy separators next to it.
                    if (!IsElementActive(menuElement))
                    {
                        // A hidden first element followed by a separator loses that separator, so
                        // the menu does not open with a line.
                        if (i == 0 && list.Count > 1)
                        {
                            if (list[i + 1] is MenuItemSplitLine)
                            {
                                list.RemoveAt(i + 1);
                            }
                        }
                        else if (i > 0 && i < list.Count - 1)
                        {
                            // A hidden element between two separators removes the one after it.
                            // Example: [Copy, Line, Link, Line, Paste] with Link hidden at i=2
                            // removes index 3, giving [Copy, Line, Link, Paste], and the next pass
                            // at i=3 sees Paste.
                            if (list[i - 1] is MenuItemSplitLine && list[i + 1] is MenuItemSplitLine)
                            {
                                list.RemoveAt(i + 1);
                            }
                        }
                        else if (i == list.Count)
                        {
                            if (list[i - 1] is MenuItemSplitLine)
                            {
                                list.RemoveAt(i - 1);
                            }
                        }
                    }
                    else
                    {
                        // SetParent keeps world position by default, so local position and scale
                        // are reset afterwards. This lets the menu's layout place each row at
                        // prefab scale.
                        GameObject tempObj = menuElement.Create();
                        if (tempObj != null)
                        {
                            tempObj.transform.SetParent(this.transform);
                            tempObj.transform.localPosition = Vector3.zero;
                            tempObj.transform.localScale = Vector3.one;
                            if (isAutoAdapter)
                            {
                                // Tracks the largest PreferredWidht among the rows actually
                                // created.
                                if (maxPreferedWidth < menuElement.PreferredWidht)
                                {
                                    maxPreferedWidth = menuElement.PreferredWidht;
                                }
                                if (adapterItemsList != null)
                                {
                                    adapterItemsList.Add(tempObj.transform as RectTransform);
                                }
                            }
                        }
                        else
                        {
                            LogHelper.Log("##  Cs: DlgContextMenu ,func: CreateMenu ,Error: gameobject is null  ##", (LogHelper.LogType.Info));
                        }
                    }
                }
                if (isAutoAdapter)
                {
                    if (adapterItemsList != null && adapterItemsList.Count > 0)
                    {
                        for (int i = 0; i < adapterItemsList.Count; i++)
                        {
                            // Width becomes the widest value while height keeps the row's own.
                            // Example: preferred widths 120, 180 and 150 give all three rows a
                            // width of 180.
                            adapterItemsList[i].sizeDelta = new Vector2(maxPreferedWidth, adapterItemsList[i].rect.height);
                        }
                    }
                }
            }
            else
            {
                LogHelper.Log("##  Cs: DlgContextMenu ,func: CreateMenu ,Error: list is null  ##", (LogHelper.LogType.Info));
            }

            // Positioning runs even when the list was null or empty, so the menu still moves to
            // the cursor.
            SetPosition();
        }

        /// <summary>
        /// Maps element types to ModuleUIManager feature keys. Several types share one key, such as
        /// the five form items on "MenuItem_Form" or the copy variants on "MenuItemCopy", so one
        /// key shows or hides the whole group. Checks run in order, and the first matching type
        /// decides. Types matched by no check return true and are always shown.
        /// </summary>
        private bool IsElementActive(MenuElement element)
        {
            if (element is MenuItemChartSetting) return SylaTec.ModuleUIManager.Instance.IsItemActive("MenuItemChartSetting");
            if (element is MenuItemCustomAnimation) return SylaTec.ModuleUIManager.Instance.IsItemActive("MenuItemCustomAnimation");
            // This type is only checked when its MenuItemName contains "文字". Otherwise it falls
            // through to the checks below.
            if (element is MenuItemPrefabWithoutChildMenu)
                if ((element as MenuItemPrefabWithoutChildMenu).MenuItemName.Contains("文字")) return SylaTec.ModuleUIManager.Instance.IsItemActive("MenuItemPrefabWithoutChildMenu_Text");
            if (element is MenuItemInsertFormCell || element is MenuItemDeleteFormRow || element is MenuItemDeleteFormColumn || element is MenuItemDeleteForm || element is MenuItemFormSetting) return SylaTec.ModuleUIManager.Instance.IsItemActive("MenuItem_Form");
            if (element is MenuItemOnTransition) return SylaTec.ModuleUIManager.Instance.IsItemActive("MenuItemOnTransition");
            if (element is MenuItemShapeFormat) return SylaTec.ModuleUIManager.Instance.IsItemActive("MenuItem_Shape");
            if (element is MenuItemHyperlink) return SylaTec.ModuleUIManager.Instance.IsItemActive("MenuItemHyperlink");
            if (element is MenuItemHyperlinkCopy) return SylaTec.ModuleUIManager.Instance.IsItemActive("MenuItemHyperlinkCopy");
            if (element is MenuItemHyperlinkDelete) return SylaTec.ModuleUIManager.Instance.IsItemActive("MenuItemHyperlinkDelete");
            if (element is MenuItemHyperlinkOpen) return SylaTec.ModuleUIManager.Instance.IsItemActive("MenuItemHyperlinkOpen");
            if (element is MenuItemImageBorder) return SylaTec.ModuleUIManager.Instance.IsItemActive("MenuItemImageBorder");
            if (element is MenuItemSetVideoStyle) return SylaTec.ModuleUIManager.Instance.IsItemActive("MenuItemSetVideoStyle");
            if (element is MenuItemReplaceToVideo) return SylaTec.ModuleUIManager.Instance.IsItemActive("MenuItemReplaceToVideo");
            if (element is MenuItemReplaceToImage) return SylaTec.ModuleUIManager.Instance.IsItemActive("MenuItemReplaceToImage");
            if (element is MenuItemPhotoWallSetting) return SylaTec.ModuleUIManager.Instance.IsItemActive("MenuItemPhotoWallSetting");
            if (element is MenuItemCopyAndPasteItems || element is MenuItemCopyForm || element is MenuItemCopyItems || element is MenuItemCopyPages || element is MenuItemCopyText) return SylaTec.ModuleUIManager.Instance.IsItemActive("MenuItemCopy");
            if (element is MenuItemCutForm || element is MenuItemCutItems || element is MenuItemCutPages || element is MenuItemCutText) return SylaTec.ModuleUIManager.Instance.IsItemActive("MenuItemCut");
            if (element is MenuItemPasteItems || element is MenuItemPastePages || element is MenuItemPasteText) return SylaTec.ModuleUIManager.Instance.IsItemActive("MenuItemPaste");
            return true;
        }

        /// <summary>
        /// 清除右键菜单
        /// </summary>
        public void ClearMenu()
        {
            if (elementList != null)
            {
                elementList.Clear();
            }
            Transform trans = this.transform;
            // Counts down because DestroyImmediate removes each child at once and shifts the later
            // indices. Counting up would skip every other child.
            for (int i = trans.childCount - 1; i >= 0; i--)
            {
                DestroyImmediate(trans.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Sets the anchored position directly, with no clamping to the screen.
        /// </summary>
        public void SetPosition(Vector3 position)
        {
            (this.transform as RectTransform).anchoredPosition3D = position;
        }

        public void SetPosition(Transform trans)
        {
            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so index 3 is
            // the target's bottom-right corner. It is converted to screen pixels with the UI
            // camera and then moved left by the menu's own width. trans must be a RectTransform,
            // or the cast yields null.
            var cornors = new Vector3[4];
            (trans as RectTransform).GetWorldCorners(cornors);
            var pos = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, cornors[3]);
            pos.x -= (this.transform as RectTransform).rect.width;
            SetPosition(pos);
        }

        /// <summary>
        /// 设置右键菜单位置（在界面范围内）
        /// </summary>
        private void SetPosition()
        {
            var target = this.transform as RectTransform;
            // The layout is rebuilt first so the rect's width and height include the rows
            // CreateMenu just added, not the previous layout.
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(target);
            var width = target.rect.width;
            var height = target.rect.height;
            // The checks treat the mouse point as the menu's top-left corner, with the menu
            // reaching width to the right and height downward in screen pixels whose origin is
            // bottom-left.
            var pos = Input.mousePosition;
            // Flips to the left of the cursor when the menu would cross the right edge. Example:
            // Screen.width 1920, width 200, x 1800 gives x 1600. A cursor beyond the edge pins the
            // menu flush right.
            if (pos.x + width > Screen.width)
            {
                if (pos.x < Screen.width)
                {
                    pos.x = pos.x - width;
                }
                else
                {
                    pos.x = Screen.width - width;
                }
            }
            // Flips upward when the menu would cross the bottom edge. Example: y 50 and height 300
            // give y 350. A cursor at or below zero gives y equal to height.
            if (pos.y < height)
            {
                if (pos.y > 0)
                {
                    pos.y = pos.y + height;
                }
                else
                {
                    pos.y = height;
                }
            }
            // Final clamps keep the corner on screen when the menu is wider than the space left of
            // the cursor or taller than the screen.
            if (pos.x < 0)
            {
                pos.x = 0;
            }
            if (pos.y > Screen.height)
            {
                pos.y = Screen.height;
            }
            // Rounds to whole pixels before applying.
            pos.x = Mathf.RoundToInt(pos.x);
            pos.y = Mathf.RoundToInt(pos.y);
            target.anchoredPosition3D = pos;
        }

        public override void GotFocus()
        {
            base.GotFocus();
            // Registration is keyed by this gameObject and is removed under the same key in
            // LostFocus, so keys arrive only while the menu has focus.
            KeyboardInputControl.Instance.AddResponseKeyboardTarget(this.gameObject ,OnKeyboardEventListener);
        }

        public override void LostFocus()
        {
            base.LostFocus();
            KeyboardInputControl.Instance.RemoveResponseKeyboardTarget(this.gameObject);
        }

        private void OnKeyboardEventListener(ResonseInfo eventinfo)
        {
            if (eventinfo != null)
            {
                // Only the Edit and Play states react; in any other state keys are ignored.
                switch (PPTStateManager.Instance.CurState)
                {
                    case FSMStateEnum.Edit:
                        if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Esc, eventinfo))
                        {
                            UIManager.Instance.Close(this);
                        }
                        break;
                    case FSMStateEnum.Play:
                        if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.EndShow, eventinfo))
                        {
                            UIManager.Instance.Close(this);
                        }
                        break;
                }
            }
        }

        private void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
            // Every transition closes the menu, whatever the sender or arguments.
            UIManager.Instance.Close(this);
        }

        /// <summary>
        /// These IModal calls are paired in OnEnter and OnExit.
        /// </summary>
        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }

        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }
    }
}
