/*
 * Shows and hides the in-play item menu dialog in step with selection and editing activity.
 * Register subscribes to selection, gizmo, mouse-drag, undo/redo and transition events, and
 * Release detaches the same handlers and closes the menu, so the two belong in pairs. Starting a
 * drag, a gizmo manipulation or a transition closes the menu. Finishing a drag or gizmo edit, or
 * completing an undo, redo or operation clear, reopens it for the current selection.
 */
using System;
using System.Collections.Generic;
using Autofac;
using BasicOperation;
using ND3DPPTCommon;
using GalroRo;
using SylaTec;
using PriviZo.DataProvider.BaseData;
using PriviZo.UndoRedo;
using UnityEngine;

namespace EltaTix
{
    [Autofac.Register(Singleton = true)]
    internal class ItemMenuControl
    {
        /// <summary>
        /// Each call adds the handlers again, so a second Register without Release makes every
        /// event run its handler twice.
        /// </summary>
        public void Register()
        {
            Autofac.DependencyInjection.Container.Resolve<ItemSelection>().onSelectedItemsChanged += OnSelectedItemsChange;

            OperationManager.Instance.AddGizmo2DEventListener(OnGizmo2DEventInvoke);
            OperationManager.Instance.AddGizmo3DEventListener(OnGizmo3DEventInvoke);

            BasicOperationModule.Instance.OnMouseDragStart += OnMouseDragStart;
            BasicOperationModule.Instance.OnMouseDragEnd += OnMouseDragEnd;

            UndoRedoManager.Instance.OnRedoCompeleted += OnRedoCompeleted;
            UndoRedoManager.Instance.OnUndoCompeleted += OnUndoCompeleted;
            UndoRedoManager.Instance.OnOperationClear += OnOperationClear;

            TransitionPlayControl.Instance.OnTransitStart += OnTransEffectPathStart;
        }

        public void Release()
        {
            Autofac.DependencyInjection.Container.Resolve<ItemSelection>().onSelectedItemsChanged -= OnSelectedItemsChange;

            OperationManager.Instance.RemoveGizmo2DEventListener(OnGizmo2DEventInvoke);
            OperationManager.Instance.RemoveGizmo3DEventListener(OnGizmo3DEventInvoke);

            BasicOperationModule.Instance.OnMouseDragStart -= OnMouseDragStart;
            BasicOperationModule.Instance.OnMouseDragEnd -= OnMouseDragEnd;

            UndoRedoManager.Instance.OnRedoCompeleted -= OnRedoCompeleted;
            UndoRedoManager.Instance.OnUndoCompeleted -= OnUndoCompeleted;
            UndoRedoManager.Instance.OnOperationClear -= OnOperationClear;

            TransitionPlayControl.Instance.OnTransitStart -= OnTransEffectPathStart;

            // Releasing the control also asks UIManager to close the dialog, so it is not left
            // showing after the handlers are gone.
            CloseShowingItemMenu();
        }

        /// <summary>
        /// A null or empty selection closes the menu; any other selection still has to pass the
        /// conditions in ShowItemMenu.
        /// </summary>
        private void OnSelectedItemsChange(List<BaseInstance> items)
        {
            if (items == null || items.Count == 0)
            {
                CloseShowingItemMenu();
            }
            else
            {
                ShowItemMenu(items, false);
            }
        }

        private void ShowItemMenu(List<BaseInstance> items, bool autoOpenMenu)
        {
            // The menu opens only in SIMPLEPLAYER mode, with a non-empty list, while AIManager
            // reports no selection and the black screen is not shown; otherwise nothing happens,
            // and a menu that is already open stays as it is.
            if (RunEnvironment.Instance.PlayModeType == PlayModeType.SIMPLEPLAYER && items != null && items.Count > 0 && !AIManager.Instance.IsSelected && !ScreenEffectControl.Instance.IsBlackBackShow)
            {
                var dlgPlayItemMenu = UIManager.Instance.Open<DlgPlayItemMenu>();
                dlgPlayItemMenu.SetItems(items, autoOpenMenu);
            }
        }

        private void OnGizmo2DEventInvoke(GizmoKind gizmoKind, GizmoEventType gizmoEventType)
        {
            // For 2D gizmos the end of an edit is signalled by EndDrag.
            if (gizmoEventType == GizmoEventType.BeginDrag)
            {
                OnStartOperation();
            }
            else if (gizmoEventType == GizmoEventType.EndDrag)
            {
                OnEndOperation();
            }
        }

        /// <summary>
        /// 3D gizmos close the menu on BeginDrag but reopen it only on EndTransform, not on
        /// EndDrag.
        /// </summary>
        private void OnGizmo3DEventInvoke(Gizmo3DKind gizmoKind, GizmoEventType gizmoEventType, GameObject gameObject)
        {
            if (gizmoEventType == GizmoEventType.BeginDrag)
            {
                OnStartOperation();
            }
            else if (gizmoEventType == GizmoEventType.EndTransform)
            {
                OnEndOperation();
            }
        }

        private void OnMouseDragStart(object sender, EventArgs e)
        {
            OnStartOperation();
        }

        private void OnMouseDragEnd(object sender, EventArgs e)
        {
            OnEndOperation();
        }

        private void OnStartOperation()
        {
            CloseShowingItemMenu();
        }

        /// <summary>
        /// The selection is read fresh from ItemSelection, so the menu reflects whatever is
        /// selected once the operation has finished.
        /// </summary>
        private void OnEndOperation()
        {
            ShowItemMenu(DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems(), false);
        }

        /// <summary>
        /// After a redo the menu is rebuilt from the current selection; these handlers are
        /// protected virtual so a subclass can replace the behaviour.
        /// </summary>
        protected virtual void OnRedoCompeleted(object sender, RedoEventArgs arg)
        {
            ShowItemMenu(DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems(), false);
        }

        protected virtual void OnUndoCompeleted(object sender, UndoEventArgs arg)
        {
            ShowItemMenu(DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems(), false);
        }

        protected virtual void OnOperationClear(object sender, EventArgs arg)
        {
            ShowItemMenu(DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems(), false);
        }

        /// <summary>
        /// A transition only closes the menu; it reopens on the next selection change, finished
        /// drag or gizmo edit, or undo, redo or clear event.
        /// </summary>
        private void OnTransEffectPathStart(object sender, EventArgs e)
        {
            CloseShowingItemMenu();
        }

        private void CloseShowingItemMenu()
        {
            UIManager.Instance.Close<DlgPlayItemMenu>();
        }
    }
}
