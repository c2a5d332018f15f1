/*
 * A command action that plays an expression on the current character and finishes when the
 * animation reports its end. DoCoroutine waits, within one shared three-second budget, first for a
 * character and then for its Animator controller. It then starts the expression with OnAnimEnd as
 * the callback and polls _isAnimComplete each frame. As an ISlave it can be reset and rerun by
 * MasterSlaveNodeAction, and AbortAction replays the expression type with defaultExpression as its
 * parameter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CharacterComponent;
using UniRx;
using MessageCommandFrame;
using Common;

namespace AIAssistant
{
    public class ExpressionAction : IActionCoroutine, ISlave
    {
        private string animType;
        public string AnimType { get { return animType; } }
        private string animParam;
        private Animator animator;
        private float waitTime = 3f;
        private string defaultExpression = "165c0927-b014-4dcb-adce-a6a79f6d707c";

        private bool _isAnimComplete = false;

        public ExpressionAction(string animtype, string animParam = "0")
        {
            animType = animtype;
            this.animParam = animParam;
        }

        public IEnumerator DoCoroutine()
        {
            // time is not reset between the two waits, so both share one waitTime budget; with a
            // fixedDeltaTime of 0.02 that is 150 frames in total.
            float time = 0;
            while (CharacterModuleManager.Instance.CurCharacter == null)
            {
                time += Time.fixedDeltaTime;
                if (time >= waitTime)
                {
                    break;
                }
                yield return null;
            }
            // Gave up with no character: mark complete and end without playing.
            if (CharacterModuleManager.Instance.CurCharacter == null)
            {
                _isAnimComplete = true;
                yield break;
            }
            animator = CharacterModuleManager.Instance.CurCharacter.CharacterObj.GetComponentInChildren<Animator>();
            // A character with no Animator skips this wait; one whose controller never arrives
            // still reaches Start after the timeout.
            while (animator != null && animator.runtimeAnimatorController == null)
            {
                time += Time.fixedDeltaTime;
                if (time >= waitTime)
                {
                    break;
                }
                yield return null;
            }
            Start();
            while (true)
            {
                if (_isAnimComplete)
                {
                    break;
                }
                yield return null;
            }
        }

        public void OnCancel()
        {
            //按顺序执行了的命令取消了
            CharacterModuleManager.Instance.PlayAnimCurrenCharacter(AnimationUtility.AnimType_Idle, "0");
        }

        void Start()
        {
            CharacterModuleManager.Instance.PlayExpressionCurrenCharacter(animType, animParam, OnAnimStart, OnAnimEnd);
        }
        void OnAnimStart()
        {

        }
        void OnAnimError(string error)
        {
            _isAnimComplete = true;
            string name = CharacterModuleManager.Instance.CurCharacter.DataEx.Name;
            DebugLog.Error("AnimationAction :: Character " + name + " play " + animType + " error:" + error);
        }
        void OnAnimEnd(AnimationEndType endType)
        {
            _isAnimComplete = true;
        }

        public void BuildCommand(ref MessageCommand command)
        {
            // Routes this action to the interaction queue.
            command.QueueName = StrConfig.CMDQUEUE_InterAction;
        }
        public void AbortAction(object param)
        {
            CharacterModuleManager.Instance.PlayExpressionCurrenCharacter(animType, defaultExpression);
        }
        public void ResetForLSlaveLoop()
        {
            // Clears the completion flag so the next DoCoroutine run waits for a fresh animation
            // end.
            _isAnimComplete = false;
        }
    }
}
