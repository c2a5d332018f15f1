/*
 * Presents a one-button dialog that removes every action on the current page and records the
 * removal for undo. CopyButton needs OnEnter to have set btnClear; it hides the caller's button
 * and puts a clone in its place that simply closes the dialog. OnExit shows the original button
 * again. The dialog also closes itself when the editor state becomes Play, and it unsubscribes
 * from state changes and ModalProxy on exit.
 */
using SylaTec;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider;
using PriviZo.ActionComponent;
using EltaTix.UndoRedoOperations;
using System.Collections.Generic;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgclearaction.ab")]
    internal class DlgClearAction : DlgBase, IModal
    {
        private Button btnClear;
        protected override void OnEnter()
        {
            base.OnEnter();
            IsAutoClose = true;
            btnClear = transform.Find("Button").GetComponent<Button>();
            btnClear.onClick.AddListener(OnBtnClearClick);
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;
            RegisterModal();
        }
        protected override void OnExit()
        {
            base.OnExit();
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
            _originButton?.gameObject.SetActive(true);
            UnregisterModal();
        }
        private Button _originButton = null;
        public void CopyButton(Button origin)
        {
            if (origin == null)
                return;
            _originButton = origin;
            // btnClear is positioned relative to the origin button before the clone is made.
            AutoFollowingTarget.SetAnchorPosition(origin.transform as RectTransform, btnClear.transform as RectTransform);
            Button copyButton = GameObject.Instantiate(origin);
            origin.gameObject.SetActive(false);
            copyButton.transform.SetParent(transform, false);
            copyButton.onClick.RemoveAllListeners();
            // SetParent with false keeps local coordinates, so the world position is copied
            // afterwards to place the clone exactly over the hidden origin.
            copyButton.transform.position = origin.transform.position;
            copyButton.onClick.AddListener(() =>
            {
                UIManager.Instance.Close(this);
            });
            MouseHoverTip.AddMouseHoverTip(copyButton.gameObject, MultiLanguageDef.TIP_BtnDeleteAction, TextAnchor.MiddleLeft, true);
        }
        /// <summary>
        /// Only the Play state matters here: entering it closes the dialog, while None and Edit
        /// leave it open.
        /// </summary>
        private void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
            switch (e.CurState)
            {
                case FSMStateEnum.None:
                    break;
                case FSMStateEnum.Play:
                    UIManager.Instance.Close(this);
                    break;
                case FSMStateEnum.Edit:
                    break;
            }
        }
        private void OnBtnClearClick()
        {
            
            // Actions are cleared only when a current file and page exist, but the dialog closes
            // in every case.
            if (GalroRo.FileManager.Instance.CurrentFile != null && GalroRo.FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                // Each action's item and index are captured before removal, so the undo record can
                // restore the action at its former position. A repeated action in the list just
                // overwrites its own entries.
                Dictionary<ActionData, BaseInstance> itemsMap = new Dictionary<ActionData, BaseInstance>();
                Dictionary<ActionData, int> actionIndexsMap = new Dictionary<ActionData, int>();
                List<ActionData> allActions = GalroRo.FileManager.Instance.GetActions(GalroRo.FileManager.Instance.CurrentFile, GalroRo.FileManager.Instance.CurrentFile.CurrentPage);
                if (allActions != null && allActions.Count > 0)
                {
                    for (int i = 0; i < allActions.Count; i++)
                    {
                        var action = allActions[i];
                        if (action != null)
                        {
                            itemsMap[action] = GalroRo.FileManager.Instance.GetItem(GalroRo.FileManager.Instance.CurrentFile, GalroRo.FileManager.Instance.CurrentFile.CurrentPage, action.itemId);
                            actionIndexsMap[action] = GalroRo.FileManager.Instance.GetActionIndex(GalroRo.FileManager.Instance.CurrentFile, GalroRo.FileManager.Instance.CurrentFile.CurrentPage, action);
                        }
                    }
                }

                // Passing all of the page's items removes every action on the page. Each returned
                // action is then looked up in the maps built above.
                List<ActionData> actions = GalroRo.FileManager.Instance.RemoveAction(GalroRo.FileManager.Instance.CurrentFile, GalroRo.FileManager.Instance.CurrentFile.CurrentPage, GalroRo.FileManager.Instance.CurrentFile.CurrentPage.ListItems);
                if (actions != null && actions.Count > 0)
                {
                    var actionUndoRedoList = new System.Collections.Generic.List<ActionUndoRedoInfo>();
                    for (int i = 0; i < actions.Count; i++)
                    {
                        var action = actions[i];
                        if (action != null)
                        {
                            ActionUndoRedoInfo actionRedId = new ActionUndoRedoInfo();
                            actionRedId.actionData = action;
                            actionRedId.item = itemsMap[action];
                            actionRedId.actionIndex = actionIndexsMap[action];
                            actionUndoRedoList.Add(actionRedId);
                        }
                    }
                    // An undo operation and a statistics event are added only when RemoveAction
                    // returns a non-empty list; a null or empty result records nothing.
                    UndoRedoActionDelete actionOperation = new UndoRedoActionDelete(GalroRo.FileManager.Instance.CurrentFile,
                                        GalroRo.FileManager.Instance.CurrentFile.CurrentPage, actionUndoRedoList);
                    PriviZo.UndoRedo.UndoRedoManager.Instance.AddOperation(actionOperation);
                    PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ClearActionClick]);
                }
            }
            UIManager.Instance.Close(this);
        }

        #region IModel implement

        /// <summary>
        /// Registered in OnEnter and unregistered in OnExit, matching the dialog's lifetime.
        /// </summary>
        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }

        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }
        #endregion
    }
}
