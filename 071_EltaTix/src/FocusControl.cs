/*
 * Tracks which IFocusable holds input focus in a Unity scene, and gives focused MonoBehaviours a
 * base that turns keyboard shortcuts into editing actions. A left or right mouse-button press
 * reaches OnMouseClick. That method walks from the hit transform up its parents to the first
 * IFocusable component, or uses the main focusable when nothing was hit, and passes the result to
 * SetFocus. SetFocus tells the old target it lost focus and the new one it got focus, appends the
 * new one to a focus history and raises OnFocusChanged. When a focusable goes away, usually
 * through FocusItem.OnDestroy, it is dropped from the history and focus returns to the newest
 * remaining entry. A focused FocusItem registers with the keyboard and clipboard controllers and
 * dispatches shortcuts according to how many keys were pressed.
 */
using PriviZo.InputEvent;
using UnityEngine;
using System.Collections.Generic;
using ND3DPPTCommon;
using System;
using Autofac;

namespace EltaTix
{
    /// <summary>
    /// Process-wide focus state: the current focus, a fallback main focusable and a history list.
    /// All of it is reached through Instance.
    /// </summary>
    public class FocusControl
    {
        /// <summary>
        /// Uses double-checked locking, so only one instance is ever built. Building it subscribes
        /// to mouse events, so click-driven focus starts working only after the first access.
        /// </summary>
        public static FocusControl Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new FocusControl();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// The setter is private, so focus changes only through SetFocus and Release.
        /// </summary>
        public IFocusable CurrentFocus
        {
            get
            {
                return currentFocus;
            }
            private set
            {
                currentFocus = value;
            }
        }

        private IFocusable currentFocus = null;
        /// <summary>
        /// Fallback target, used only when a mouse press hits no object. Release does not clear it.
        /// </summary>
        private IFocusable mainFocusable = null;

        /// <summary>
        /// The add and remove accessors of OnFocusChanged forward to this WeakEvent. SetFocus
        /// raises it.
        /// </summary>
        private WeakEvent<EventHandler<UIFocusChangedEventArgs>> onFocusChanged = new WeakEvent<EventHandler<UIFocusChangedEventArgs>>();
        public event EventHandler<UIFocusChangedEventArgs> OnFocusChanged
        {
            add
            {
                onFocusChanged.Add(value);
            }
            remove
            {
                onFocusChanged.Remove(value);
            }
        }

        private static FocusControl instance = null;
        private static object locker = new object();

        /// <summary>
        /// Focus history with the newest entry last. Every access locks on the list itself.
        /// AddFocuseable never appends an item equal to the last entry, but the same item can
        /// appear in non-adjacent places, as in [A, B, A].
        /// </summary>
        private List<IFocusable> listFocusables = new List<IFocusable>();

        /// <summary>
        /// Private, so Instance is the only way to build the object. Routes left and right
        /// button-down events to OnMouseClick.
        /// </summary>
        FocusControl()
        {
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Down, EMouseKey.Left, OnMouseClick);
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Down, EMouseKey.Right, OnMouseClick);
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Down, EMouseKey.Left, OnMouseClick);
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Down, EMouseKey.Right, OnMouseClick);
        }

        /// <summary>
        /// Drops the current focus and clears the history, but keeps mainFocusable and raises no
        /// OnFocusChanged. If LostFocus throws, the error is logged, CurrentFocus keeps its value,
        /// and the history is still cleared.
        /// </summary>
        public void Release()
        {
            try
            {
                if (CurrentFocus != null)
                {
                    CurrentFocus.LostFocus();
                    CurrentFocus = null;
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex, "");
            }

            RemoveAllFocusable();
        }

        /// <summary>
        /// A hit object with no IFocusable on it or on its parents yields null, and focus stays
        /// unchanged. The main focusable is used only when nothing at all was hit.
        /// </summary>
        private void OnMouseClick(MouseManager.ResonseInfo eventinfo)
        {
            IFocusable focusable = null;
            if (eventinfo.objTarget != null)
            {
                focusable = GetFocusable(eventinfo.objTarget.transform);
            }
            else if (mainFocusable != null)
            {
                focusable = mainFocusable;
            }

            if (focusable != null)
            {
                SetFocus(focusable);
            }
        }

        /// <summary>
        /// Recursive. On each transform it takes the first MonoBehaviour, in GetComponents order,
        /// that implements IFocusable, then tries the parent. It returns null after passing the
        /// root without a match.
        /// </summary>
        private IFocusable GetFocusable(Transform transTarget)
        {
            IFocusable target = null;
            MonoBehaviour[] temp = transTarget.GetComponents<MonoBehaviour>();
            if ((temp != null) && (temp.Length) > 0)
            {
                for (int i = 0; i < temp.Length; i++)
                {
                    if (temp[i] is IFocusable)
                    {
                        target = temp[i] as IFocusable;
                        break;
                    }
                }
            }

            if (target == null)
            {
                if (transTarget.parent != null)
                {
                    target = GetFocusable(transTarget.parent);
                }
            }
            return target;
        }

        /// <summary>
        /// A null argument is ignored, so the main focusable can be replaced but never cleared.
        /// </summary>
        public void SetMainFocus(IFocusable focusable)
        {
            if (focusable != null)
            {
                mainFocusable = focusable;
            }
        }

        /// <summary>
        /// Does nothing for null or for the current focus, compared by reference. Each stage has
        /// its own try block, so an exception in LostFocus, GotFocus or an event handler is logged
        /// and never stops the later stages. Example: current A, SetFocus(B) calls A.LostFocus,
        /// sets CurrentFocus to B, calls B.GotFocus, extends the history to [..., A, B], then
        /// raises the event with PreFocus A and CurrentFocus B.
        /// </summary>
        public void SetFocus(IFocusable focusable)
        {
            if (focusable != null)
            {

                if (CurrentFocus != focusable)
                {
                    var preFocus = CurrentFocus;
                    try
                    {
                        if (CurrentFocus != null)
                        {
                            CurrentFocus.LostFocus();
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(string.Format("Set Current Focus CurrentFocus {0} LostFocus error", CurrentFocus?.GetType()));
                        LogHelper.LogError(ex, "");
                    }

                    try
                    {
                        // CurrentFocus is assigned before GotFocus runs. If GotFocus throws, B
                        // stays current but AddFocuseable is skipped, so B does not appear in the
                        // history, and the event is still raised.
                        CurrentFocus = focusable;

                        if (focusable != null)
                        {
                            CurrentFocus.GotFocus();
                            AddFocuseable(focusable);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(string.Format("Set Current Focus CurrentFocus {0} GotFocus error", CurrentFocus?.GetType()));
                        LogHelper.LogError(ex, "");
                    }

                    try
                    {
                        // PreFocus is null the first time anything gets focus.
                        UIFocusChangedEventArgs arg = new UIFocusChangedEventArgs();
                        arg.PreFocus = preFocus;
                        arg.CurrentFocus = CurrentFocus;
                        onFocusChanged.Raise(this, arg);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(ex, "");
                    }
                }

            }
        }

        /// <summary>
        /// Calls LostFocus on the given item whether or not it is current, then removes it from the
        /// history. CurrentFocus itself changes only if RemoveFocusable finds another entry to move
        /// to.
        /// </summary>
        public void LostFocus(IFocusable focusable)
        {
            if (focusable != null)
            {
                try
                {
                    focusable.LostFocus();
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(ex, "");
                }

                RemoveFocusable(focusable);
            }
        }

        /// <summary>
        /// Appends unless the list already ends with this same item. This keeps repeated SetFocus
        /// calls from stacking up identical adjacent entries.
        /// </summary>
        private void AddFocuseable(IFocusable focusable)
        {
            if (focusable != null)
            {
                lock (listFocusables)
                {
                    try
                    {
                        bool needAdd = true;
                        if (listFocusables.Count > 0)
                        {
                            if (listFocusables[listFocusables.Count - 1] == focusable)
                            {
                                needAdd = false;
                            }
                        }

                        if (needAdd)
                        {
                            listFocusables.Add(focusable);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(ex, "");
                    }

                }
            }
        }

        /// <summary>
        /// Removes every occurrence of the item, then takes the newest remaining entry as the new
        /// target. It then walks from the end and deletes entries equal to the one just after them,
        /// since removal can leave duplicates side by side. Example: [A, B, A, C] minus B gives [A,
        /// A, C], target C, and the walk collapses it to [A, C]. The last entry survives the
        /// collapse, so the target still matches the list's end.
        /// </summary>
        private void RemoveFocusable(IFocusable focusable)
        {
            if (focusable != null)
            {
                IFocusable targetFocusable = null;
                lock (listFocusables)
                {
                    try
                    {
                        // An item that is not in the history causes no removal and no refocus.
                        if (listFocusables.Contains(focusable))
                        {
                            for (int i = listFocusables.Count - 1; i >= 0; i--)
                            {
                                if (listFocusables[i] == focusable)
                                {
                                    listFocusables.RemoveAt(i);
                                }
                            }

                            if (listFocusables.Count > 0)
                            {
                                targetFocusable = listFocusables[listFocusables.Count - 1];
                                IFocusable preFocusable = null;
                                for (int i = listFocusables.Count - 1; i >= 0; i--)
                                {
                                    if (listFocusables[i] != preFocusable)
                                    {
                                        preFocusable = listFocusables[i];
                                    }
                                    else
                                    {
                                        listFocusables.RemoveAt(i);
                                    }

                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.LogError(ex, "");
                    }

                }

                // Refocusing happens after the lock is released. SetFocus locks the list again in
                // AddFocuseable, and it does nothing if the target is already current.
                if (targetFocusable != null)
                {
                    SetFocus(targetFocusable);
                }
            }
        }

        /// <summary>
        /// Clears only the history. CurrentFocus and mainFocusable are untouched.
        /// </summary>
        private void RemoveAllFocusable()
        {
            lock (listFocusables)
            {
                if (listFocusables.Count > 0)
                {
                    listFocusables.Clear();
                }
            }
        }
    }

    /// <summary>
    /// Carried by OnFocusChanged. Both values are copied from FocusControl at the moment the event
    /// is raised.
    /// </summary>
    public class UIFocusChangedEventArgs : EventArgs
    {
        private IFocusable preFocus = null;
        public IFocusable PreFocus
        {
            get
            {
                return preFocus;
            }
            set
            {
                preFocus = value;
            }
        }

        private IFocusable currentFocus = null;
        public IFocusable CurrentFocus
        {
            get
            {
                return currentFocus;
            }
            set
            {
                currentFocus = value;
            }
        }

    }

    /// <summary>
    /// Base MonoBehaviour for focusable scene objects. It implements the focus, keyboard and
    /// clipboard responder interfaces, and subclasses change behaviour by overriding the virtual
    /// On* handlers.
    /// </summary>
    public class FocusItem : MonoBehaviour, IFocusable, IKeyboardResponser, IClipboardResponser
    {
        /// <summary>
        /// Makes this item the current keyboard and clipboard responder, routes keyboard events for
        /// its gameObject to OnKeyboardEventListener, and clears the current page animation. An
        /// override that skips base loses all of this.
        /// </summary>
        public virtual void GotFocus()
        {
            KeyboardGeneralControl.Instance.SetCurrentResponser(this);
            KeyboardInputControl.Instance.AddResponseKeyboardTarget(gameObject, OnKeyboardEventListener);
            ClipboardResponControl.Instance.SetCurrentResponser(this);
            PageAnimationManager.Instance.SetCurrentPageAnimation(null);
        }

        /// <summary>
        /// Undoes only the keyboard target registration. The responder registrations made in
        /// GotFocus are removed in OnDestroy.
        /// </summary>
        public virtual void LostFocus()
        {
            KeyboardInputControl.Instance.RemoveResponseKeyboardTarget(gameObject);
        }

        /// <summary>
        /// Keyboard events delivered through the responder interface take the same dispatch path as
        /// those delivered to the gameObject target.
        /// </summary>
        public void Response(KeyboardManager.ResonseInfo eventinfo)
        {
            OnKeyboardEventListener(eventinfo);
        }

        /// <summary>
        /// Unity calls this when the object is destroyed. Passing it to FocusControl.LostFocus
        /// calls LostFocus on it and removes it from the history, which can move focus to an
        /// earlier item.
        /// </summary>
        void OnDestroy()
        {
            KeyboardGeneralControl.Instance.RemoveResponser(this);
            FocusControl.Instance.LostFocus(this);
            ClipboardResponControl.Instance.RemoveResponser(this);
        }

        /// <summary>
        /// Dispatches on the number of pressed keys. Two keys map to copy, cut, paste, undo, redo,
        /// hyperlink and select-all, and one key maps to delete and page navigation. Any other
        /// count, including zero, is checked only against ResetItem. Within each group the first
        /// matching shortcut wins, and a null eventinfo is ignored.
        /// </summary>
        protected virtual void OnKeyboardEventListener(KeyboardManager.ResonseInfo eventinfo)
        {
            if (eventinfo != null)
            {
                if (eventinfo.keys.Count == 2)
                {
                    if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Copy, eventinfo))
                    {
                        // While image-cut mode is active, the pending cut is confirmed first, so
                        // the clipboard operation acts on the applied result. Cut and paste repeat
                        // the same step.
                        if (DependencyInjection.Container.Resolve<ImageCutEditController>().IsImageCutMode)
                        {
                            DependencyInjection.Container.Resolve<ImageCutEditController>().ConfirmCut(ImageCutEditController.CutOperateType.None, true, false, false);
                        }

                        OnCopy();
                    }
                    else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Cut, eventinfo))
                    {
                        if (DependencyInjection.Container.Resolve<ImageCutEditController>().IsImageCutMode)
                        {
                            DependencyInjection.Container.Resolve<ImageCutEditController>().ConfirmCut(ImageCutEditController.CutOperateType.None, true, false, false);
                        }

                        OnCut();
                    }
                    else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Paste, eventinfo))
                    {
                        if (DependencyInjection.Container.Resolve<ImageCutEditController>().IsImageCutMode)
                        {
                            DependencyInjection.Container.Resolve<ImageCutEditController>().ConfirmCut(ImageCutEditController.CutOperateType.None, true, false, false);
                        }

                        OnPaste();
                    }
                    else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Undo, eventinfo))
                    {
                        OnUndo();
                    }
                    else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Redo, eventinfo))
                    {
                        OnRedo();
                    }
                    else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Hyperlink, eventinfo))
                    {
                        OnHyperlink();

                        // Records a statistic event after the hyperlink handler runs.
                        PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShortcutKey_Ctrl_K]);
                    }
                    else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.SelectAll, eventinfo))
                    {
                        OnSelectAll();
                    }
                }
                else if (eventinfo.keys.Count == 1)
                {
                    if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Delete, eventinfo))
                    {
                        OnDelete();
                    }
                    else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.ItemNextPage, eventinfo))
                    {
                        // Page navigation works only in the Edit state. The page at the current
                        // index plus one is switched to only when GetPage returns one. Focus then
                        // moves to AppManager.Instance even if no page changed.
                        if (SylaTec.PPTStateManager.Instance.CurState == SylaTec.FSMStateEnum.Edit)
                        {
                            if (GalroRo.FileManager.Instance.CurrentFile != null)
                            {
                                PriviZo.PPTPage.PageInstance page = GalroRo.FileManager.Instance.GetPage(GalroRo.FileManager.Instance.CurrentFile, GalroRo.FileManager.Instance.CurrentFile.CurrentPageIndex + 1);
                                if (page != null)
                                {
                                    GalroRo.FileManager.Instance.SwitchCurrentPage(GalroRo.FileManager.Instance.CurrentFile, page);
                                }
                            }
                            FocusControl.Instance.SetFocus(AppManager.Instance);
                        }
                    }
                    else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.ItemPrePage, eventinfo))
                    {
                        if (SylaTec.PPTStateManager.Instance.CurState == SylaTec.FSMStateEnum.Edit)
                        {
                            if (GalroRo.FileManager.Instance.CurrentFile != null)
                            {
                                // The same as next-page, but with the current index minus one.
                                PriviZo.PPTPage.PageInstance page = GalroRo.FileManager.Instance.GetPage(GalroRo.FileManager.Instance.CurrentFile, GalroRo.FileManager.Instance.CurrentFile.CurrentPageIndex - 1);
                                if (page != null)
                                {
                                    GalroRo.FileManager.Instance.SwitchCurrentPage(GalroRo.FileManager.Instance.CurrentFile, page);
                                }
                            }
                            FocusControl.Instance.SetFocus(AppManager.Instance);
                        }
                    }
                }
                else
                {
                    // Reached when the key count is neither one nor two.
                    if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.ResetItem, eventinfo))
                    {
                        SylaTec.ResetItemManager.Instance.ResetSeletedItemsPosition();
                    }
                }
            }
        }

        public virtual void OnCopy()
        {
            ClipboardCopy.Instance.CopyItems();
        }

        /// <summary>
        /// Calls the virtual OnCopy, so an override of copy also changes what cut places on the
        /// clipboard. Deletion then needs a current file, a current page and a non-empty selection.
        /// The delete is passed to ArtificialOperationItem before FileManager removes the items.
        /// </summary>
        public virtual void OnCut()
        {
            OnCopy();

            List<PriviZo.DataProvider.BaseData.BaseInstance> lstBaseInstance = DependencyInjection.Container.Resolve<SylaTec.ItemSelection>().GetSelectedItems();
            if (GalroRo.FileManager.Instance.CurrentFile != null && GalroRo.FileManager.Instance.CurrentFile.CurrentPage != null && lstBaseInstance != null && lstBaseInstance.Count > 0)
            {
                DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnDeleteItems(GalroRo.FileManager.Instance.CurrentFile, GalroRo.FileManager.Instance.CurrentFile.CurrentPage, lstBaseInstance);
                GalroRo.FileManager.Instance.RemoveItem(GalroRo.FileManager.Instance.CurrentFile, GalroRo.FileManager.Instance.CurrentFile.CurrentPage, lstBaseInstance);
            }
        }

        /// <summary>
        /// Returns the number of currently selected items, or 0 when the selection list is null.
        /// GetCutCopyTargetCount reports this value.
        /// </summary>
        public virtual int GetCount()
        {
            int repCount = 0;
            List<PriviZo.DataProvider.BaseData.BaseInstance> lstBaseInstance = DependencyInjection.Container.Resolve<SylaTec.ItemSelection>().GetSelectedItems();
            if (lstBaseInstance != null)
            {
                repCount = lstBaseInstance.Count;
            }
            return repCount;
        }

        public virtual void OnPaste()
        {
            PriviZo.Clipboard.ClipboardManager.Instance.InvokePaste();
        }

        /// <summary>
        /// Performs the same two-step delete as OnCut, without copying. It does nothing when there
        /// is no file, page or selection.
        /// </summary>
        protected virtual void OnDelete()
        {
            if (GalroRo.FileManager.Instance.CurrentFile != null && GalroRo.FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                List<PriviZo.DataProvider.BaseData.BaseInstance> lstBaseInstance = DependencyInjection.Container.Resolve<SylaTec.ItemSelection>().GetSelectedItems();
                if (lstBaseInstance != null && lstBaseInstance.Count > 0)
                {
                    DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnDeleteItems(GalroRo.FileManager.Instance.CurrentFile, GalroRo.FileManager.Instance.CurrentFile.CurrentPage, lstBaseInstance);
                    GalroRo.FileManager.Instance.RemoveItem(GalroRo.FileManager.Instance.CurrentFile, GalroRo.FileManager.Instance.CurrentFile.CurrentPage, lstBaseInstance);
                }
            }
        }

        /// <summary>
        /// Wraps Undo in a named profiler record. OnRedo does the same for Redo.
        /// </summary>
        protected virtual void OnUndo()
        {
            ProfilerLog.StartRecord("撤销");
            PriviZo.UndoRedo.UndoRedoManager.Instance.Undo();
            ProfilerLog.EndRecord();
        }

        protected virtual void OnRedo()
        {
            ProfilerLog.StartRecord("恢复");
            PriviZo.UndoRedo.UndoRedoManager.Instance.Redo();
            ProfilerLog.EndRecord();
        }

        /// <summary>
        /// Opens the hyperlink dialog only when a hyperlink instance is returned and the
        /// DlgHyperlinkMain module item is active. The second argument tells the dialog whether the
        /// instance is a CharInfoHyperlinkHelper.
        /// </summary>
        protected virtual void OnHyperlink()
        {
            PriviZo.Hyperlink.IHyperlinkInstance item = HyperLinkRule.Instance.GetHyperlinkInstance();
            if (item != null && SylaTec.ModuleUIManager.Instance.IsItemActive("DlgHyperlinkMain"))
            {
                DlgHyperlinkMain dlgHyperlinkMain = UIManager.Instance.Open<DlgHyperlinkMain>();
                dlgHyperlinkMain.SetCurrentItem(item, item is CharInfoHyperlinkHelper);
            }
        }

        /// <summary>
        /// Skipped on the tail page. Gathers the Root of every item on the current page, for
        /// indices 0 to ListItems.Count - 1, and skips null items or roots. The list is created
        /// only when something is found, so Select is never called with an empty set.
        /// </summary>
        protected virtual void OnSelectAll()
        {
            if (!PlayControl.Instance.IsTailPage && GalroRo.FileManager.Instance.CurrentFile != null && GalroRo.FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                List<GameObject> reObjectsList = null;

                for (int i = 0; i < GalroRo.FileManager.Instance.CurrentFile.CurrentPage.ListItems.Count; i++)
                {
                    PriviZo.DataProvider.BaseData.BaseInstance item = GalroRo.FileManager.Instance.CurrentFile.CurrentPage.GetItem(i);
                    if (item != null && item.Root != null)
                    {
                        if (reObjectsList == null)
                        {
                            reObjectsList = new List<GameObject>();
                        }

                        reObjectsList.Add(item.Root);
                    }
                }

                if (reObjectsList != null && reObjectsList.Count > 0)
                {
                    BasicOperation.SelectionManager.Instance.Select(reObjectsList);
                }
            }
        }

        /// <summary>
        /// Copy, Cut, Paste and GetCutCopyTargetCount are the clipboard-responder entry points.
        /// They forward to the virtual handlers so that subclass overrides apply.
        /// </summary>
        public void Copy()
        {
            OnCopy();
        }

        public void Cut()
        {
            OnCut();
        }

        public void Paste()
        {
            OnPaste();
        }

        public int GetCutCopyTargetCount()
        {
            return GetCount();
        }
    }
}
