/*
 * Connects the AI assistant to page playback through the IPlayComponent hooks. Entering play state
 * schedules the assistant's Enter action and subscribes to tail-page and action-start events.
 * Exiting play state removes those subscriptions, closes the toast and resets the AI. Page-switch
 * requests go through CheckCanSwitch, which may play the assistant's exit talk first and then
 * perform the switch itself from the talk's completion callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PriviZo.ActionComponent;
using GalroRo;
using SylaTec;
using UnityEngine;
using UnityEngine.Events;

namespace EltaTix
{
    public class PlayAIAssistantComponent : IPlayComponent
    {
        public void OnEnterPlayState(int curPageIndex)
        {
            ND3DPPTCommon.Task.CreateTask(DoPerformAction(), true);
            PlayControl.Instance.OnSwitchTailPage += Instance_OnSwitchTailPage;
            PlayControl.Instance.SwitchLeaveTailPage += Instance_SwitchLeaveTailPage;
            ActionModuleEvent.OnActionStartEvent.AddListener(OnActionStart);
        }

        /// <summary>
        /// Yields twice before performing the Enter action, so the action runs after the task has
        /// resumed two times rather than during OnEnterPlayState.
        /// </summary>
        private IEnumerator DoPerformAction()
        {
            yield return null;
            yield return null;
            AIManager.Instance.PerformAction(AIAssistantComponent.AITalkingDataType.Enter);
        }
        public void OnExitPlayState(int prevPageIndex, int curPageIndex)
        {
            PlayControl.Instance.OnSwitchTailPage -= Instance_OnSwitchTailPage;
            PlayControl.Instance.SwitchLeaveTailPage -= Instance_SwitchLeaveTailPage;
            UIManager.Instance.Close<DlgToast>();
            AIManager.Instance.AIReset();
            ActionModuleEvent.OnActionStartEvent.RemoveListener(OnActionStart);
        }

        /// <summary>
        /// Any action start resets the assistant, but only when it is already in the Exit state.
        /// </summary>
        private void OnActionStart(ActionData arg0)
        {
            if (AIManager.Instance.AIState == EAIState.Exit)
                AIManager.Instance.AIReset();
        }

        /// <summary>
        /// Leaving the tail page plays the Enter action again. Reaching the tail page instead
        /// closes the toast and assistant menu dialogs and resets the AI.
        /// </summary>
        void Instance_SwitchLeaveTailPage(object sender, EventArgs e)
        {
            AIManager.Instance.PerformAction(AIAssistantComponent.AITalkingDataType.Enter);
        }

        void Instance_OnSwitchTailPage(object sender, EventArgs e)
        {
            UIManager.Instance.Close<DlgToast>();
            UIManager.Instance.Close<DlgAIAssistantMenu>();
            AIManager.Instance.AIReset();
        }

        public void OnFileSwitchStart() { }

        /// <summary>
        /// type selects the deferred switch: 0 for the previous page, 1 for the next page, and 2
        /// for targetPageIndex. For types 0 and 1 the callback calls SwitchLastPage or
        /// SwitchNextPage, so targetPageIndex is only used for type 2. The method returns true only
        /// when the exit talk is played and the switch is left to its callback. With no visible
        /// assistant, or on the tail page, it hides the role camera and returns false. In every
        /// other case it resets and hides the assistant and returns false.
        /// </summary>
        bool CheckCanSwitch(int type,int targetPageIndex=0)
        {
            if (AIManager.Instance.CurrentAI == null || !AIManager.Instance.CurrentAI.Root.activeInHierarchy || PlayControl.Instance.IsTailPage)
            {
                AIManager.Instance.RoleCamera.gameObject.SetActive(false);
                return false;
            }
            else if (AIManager.Instance.AIState != EAIState.Exit && AITalkingDataManager.Instance.ExitTalk.IsActive && !string.IsNullOrEmpty(AITalkingDataManager.Instance.ExitTalk.Content.Trim()))
            {
                AIManager.Instance.PerformAction(AIAssistantComponent.AITalkingDataType.Exit, () =>
                {
                    // The play state is checked again when the exit talk ends, so no page switch
                    // happens if play mode was left in the meantime.
                    if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
                    {
                        AIManager.Instance.IsMin = false;
                        AIManager.Instance.HideAICharacter();
                        switch (type)
                        {
                            case 0:
                                PlayControl.Instance.SwitchLastPage();
                                break;
                            case 1:
                                PlayControl.Instance.SwitchNextPage();
                                break;
                            case 2:
                                PlayControl.Instance.SwitchPage(targetPageIndex);
                                break;
                        }
                    }
                });
                return true;
            }
            else
            {
                AIManager.Instance.AIReset();
                AIManager.Instance.HideAICharacter();
                return false;
            }
        }

        /// <summary>
        /// On page 0 it returns false without touching the assistant. On page 3 it calls
        /// CheckCanSwitch(0, 2).
        /// </summary>
        public bool OnSwitchLastPage(int curPageIndex)
        {
            if (curPageIndex == 0)
            {
                return false;
            }
            else
            {
                return CheckCanSwitch(0, curPageIndex - 1);
            }
        }
        /// <summary>
        /// No upper bound is checked here, and the curPageIndex + 1 it passes is not used by the
        /// next-page branch.
        /// </summary>
        public bool OnSwitchNextPage(int curPageIndex)
        {
            return CheckCanSwitch(1, curPageIndex + 1);
        }

        public bool OnSwitchToPage(int targetPageIndex)
        {
            return CheckCanSwitch(2, targetPageIndex);
        }

        public void OnSwitchPageImmediate(int curPageIndex)
        {
          
        }

        /// <summary>
        /// Each page switch start closes the toast and hides the assistant character.
        /// </summary>
        public void OnSwitchPageStart(int fromPageIndex, int toPageIndex)
        {
            UIManager.Instance.Close<DlgToast>();
            AIManager.Instance.HideAICharacter();
        }

        public void OnCurrentPageChange(int fromPageIndex, int toPageIndex) { }

        public void OnSwitchPageEnd(int fromPageIndex, int toPageIndex) { }

        /// <summary>
        /// Both pre-switch action checks return false for this component.
        /// </summary>
        public bool CheckHasActionBeforeSwitchLastPage(int curPageIndex)
        {
            return false;
        }

        public bool CheckHasActionBeforeSwitchNextPage(int curPageIndex)
        {
            return false;
        }
    }
}
