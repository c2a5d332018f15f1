/*
 * Brings the character on stage with an entrance animation, adding an optional greeting speech to
 * a MessageCommand. BuildCommand reuses a SpeekAction already in the command and only fills in its
 * animation. Otherwise it adds a new SpeekAction for the parsed greeting, or a bare
 * AnimationAction when there is no greeting and the command has none. It then sets the interaction
 * queue and appends its handlers. DoCoroutine only activates the current character, if there is
 * one, and may yield one frame; the speech and animation are added to the command as actions of
 * their own.
 */
using MessageCommandFrame;
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using System;
using CharacterComponent;

namespace AIAssistant
{
    public class AppShowAction : IActionCoroutine
    {
        private MessageCommand _command;
        private string showSpeech = string.Empty;
        private string showAnim = AnimationUtility.AnimType_Entrance;
        private System.Action<string> onSpeekFail;
        private System.Action onStart;
        private bool isComplete = false;
        private bool isFile = false;
        private SpeekAction speekAction = null;

        public AppShowAction()
            : base()
        {

        }

        public AppShowAction(string greetText, System.Action<string> onSpeekFail = null, System.Action onStart = null, bool isFile = false)
        {
            showSpeech = greetText;
            this.onSpeekFail = onSpeekFail;
            this.onStart = onStart;
            this.isFile = isFile;
        }

        public void BuildCommand(ref MessageCommand command)
        {
            // When the command already speaks, showSpeech is not used, even if it is not empty.
            if (command.ContainsAction<SpeekAction>(out speekAction))
            {
                if (speekAction.animationAction == null)
                {
                    speekAction.animationAction = new AnimationAction(showAnim, "-1", 1);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(showSpeech))
                {
                    //解析富文本，保留单语言文本用于播报，其余文本用于字幕
                    string speech = string.Empty;
                    string bubbleText = string.Empty;
                    CommonUtility.ParseRichTextForSpeek(showSpeech, out speech, out bubbleText);
                    // With isFile, the parsed speech string is used as the audio file path, and
                    // bubbleText is not passed on.
                    if (isFile)
                    {
                        speekAction = new SpeekAction(speech, onSpeekFail, onStart);
                    }
                    else
                    {
                        // The bubble shows the rich-text remainder and hides automatically.
                        speekAction = new SpeekAction(speech, bubbleText, true, onSpeekFail, onStart);
                    }
                    speekAction.animationAction = new AnimationAction(showAnim, "-1", 1);
                    command.AddAction(speekAction);
                }
                else
                {
                    AnimationAction animAction = null;
                    // An animation already in the command is kept, so the entrance animation is
                    // not added twice.
                    if (!command.ContainsAction<AnimationAction>(out animAction))
                    {
                        animAction = new AnimationAction(showAnim, "-1", 1);
                        command.AddAction(animAction);
                    }
                }
            }
            command.QueueName = StrConfig.CMDQUEUE_InterAction;
            command.OnCommandStart = (UnityAction<MessageCommand>)Delegate.Combine(command.OnCommandStart, new UnityAction<MessageCommand>(OnCommandStart));
            command.OnCommandComplete = (UnityAction<MessageCommand>)Delegate.Combine(command.OnCommandComplete, new UnityAction<MessageCommand>(OnCommandEnd));
            command.OnCommandCancel = (UnityAction<MessageCommand>)Delegate.Combine(command.OnCommandCancel, new UnityAction<MessageCommand>(OnCommandCancel));
            _command = command;
        }


        public void AbortAction(object param)
        {

            // speekAction holds the speech that BuildCommand found or created; aborting reaches
            // only that speech, not a standalone animation action.
            if (speekAction != null)
            {
                speekAction.AbortAction(param);
            }
        }

        public IEnumerator DoCoroutine()
        {
            ActionStart();
            if (ConfigManager.Instance.SettingData.MultiCommand)
                yield return null;
        }

        public void OnCancel()
        {

        }

        /// <summary>
        /// ActionStarts this instance.
        /// </summary>
        private void ActionStart()
        {
            // With no character loaded, nothing is activated, but the action still completes.
            if (CharacterModuleManager.Instance.CurCharacter != null)
            {
                CharacterModuleManager.Instance.CurCharacter.SetActive(true);
            }
            isComplete = true;
        }

        private void OnCommandStart(MessageCommand command)
        {

        }

        private void OnCommandEnd(MessageCommand command)
        {

        }

        private void OnCommandCancel(MessageCommand curMsgCmd)
        {


        }
    }
}
