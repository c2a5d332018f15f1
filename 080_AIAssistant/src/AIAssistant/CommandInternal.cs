/*
 * Static helpers that each wrap one or more actions in a new MessageCommand, hook the caller's
 * callbacks onto the command's events or onto the action, call Build, and then hand the command to
 * the shared MessageCommandInvoker queue. In every method, all actions and event handlers are
 * added before Build is called, and the command is enqueued only after Build. Callers choose the
 * queue key where commandKey is offered; Show, Hide and SwitchCharacter always enqueue under an
 * empty key. ExecuteMessage is the exception: it passes raw message text to a command manager
 * chosen by a setting instead of building actions here.
 */
using System;
using MessageCommandFrame;
using UnityEngine;

namespace AIAssistant
{
    public class CommandInternal
    {
        /// <summary>
        /// Queues a command holding a single animation with loop count 1; onStart and onEnd are
        /// attached to the command's start and complete events, not to the action.
        /// </summary>
        public static void PlayAnimation(string animationType, string animParam = "0", string commandKey = "", UnityEngine.Events.UnityAction<MessageCommand> onStart = null, UnityEngine.Events.UnityAction<MessageCommand> onEnd = null)
        {
            MessageCommand command = new MessageCommand();
            AnimationAction action = new AnimationAction(animationType, animParam, 1);
            command.AddAction(action);
            command.OnCommandStart += onStart;
            command.OnCommandComplete += onEnd;
            command.Build();
            MessageCommandInvoker.Instance.CommandEnqueue(command, commandKey);
        }


        /// <summary>
        /// Null or empty text returns without queueing anything. onStart and onSpeekFail go to the
        /// SpeekAction itself, while onEnd and onCancel are attached to the command's complete and
        /// cancel events.
        /// </summary>
        public static void Speek(
            string txt,
            bool clearBubble = false,
            string anim = "",
            string commandKey = "",
            System.Action onStart = null,
            UnityEngine.Events.UnityAction<MessageCommand> onEnd = null,
            System.Action<string> onSpeekFail = null,
            UnityEngine.Events.UnityAction<MessageCommand> onCancel = null)
        {
            if (string.IsNullOrEmpty(txt))
                return;

            MessageCommand command = new MessageCommand();
            SpeekAction action = null;
            // Empty bubble text with true as the third argument is the same shape
            // ParseSpeechCommand uses for plain speech.
            action = new SpeekAction(txt,"",true, onSpeekFail, onStart);
            // Without an animation name the speech carries no animation of its own.
            if (!string.IsNullOrEmpty(anim))
            {
                action.animationAction = new AnimationAction(anim, "-1", 1);//传 -1表示无限循环
            }
            command.AddAction(action as SpeekAction);
            command.OnCommandCancel += onCancel;
            command.OnCommandComplete += onEnd;
            command.Build();

            MessageCommandInvoker.Instance.CommandEnqueue(command, commandKey);
        }

        /// <summary>
        /// Unlike Speek, the text is not checked for empty, a separate bubble text and auto-hide
        /// flag go to the action, an animation is attached even when anim is empty, and no cancel
        /// callback is offered.
        /// </summary>
        public static void Speek2(
            string txt,
            string bubbleText,
            bool isBubbleAutoHide,
            string anim = "",
            string commandKey = "",
            System.Action onStart = null,
            UnityEngine.Events.UnityAction<MessageCommand> onEnd = null,
            System.Action<string> onSpeekFail = null)
        {
            MessageCommand command = new MessageCommand();

            SpeekAction action = new SpeekAction(txt, bubbleText, isBubbleAutoHide, onSpeekFail, onStart);
            action.animationAction = new AnimationAction(anim, "-1", 1);//传 -1表示无限循环
            command.AddAction(action as SpeekAction);
            command.OnCommandComplete += onEnd;
            command.Build();

            MessageCommandInvoker.Instance.CommandEnqueue(command, commandKey);
        }

        /// <summary>
        /// Builds the SpeekAction from a file path through its two-callback constructor instead of
        /// from text; an empty path returns without queueing.
        /// </summary>
        public static void Speek3(
          string filePath,
          bool clearBubble = false,
          string anim = "",
          string commandKey = "",
          System.Action onStart = null,
          UnityEngine.Events.UnityAction<MessageCommand> onEnd = null,
          System.Action<string> onSpeekFail = null)
        {

            if (string.IsNullOrEmpty(filePath))
                return;

            MessageCommand command = new MessageCommand();
            SpeekAction action = null;
            action = new SpeekAction(filePath, onSpeekFail, onStart);
            if (!string.IsNullOrEmpty(anim))
            {
                action.animationAction = new AnimationAction(anim, "-1", 1);//传 -1表示无限循环
            }
            command.AddAction(action as SpeekAction);
            // The completion handler is wrapped, so onEnd is checked for null at the moment the
            // event fires instead of being subscribed directly.
            command.OnCommandComplete += cmd =>
            {
                if(onEnd !=null)
                    onEnd(cmd);
            };
            command.Build();

            MessageCommandInvoker.Instance.CommandEnqueue(command, commandKey);
        }

        /// <summary>
        /// Queues an AppShowAction that carries the greeting, with isFile passed through to it; an
        /// empty greeting queues nothing.
        /// </summary>
        public static void Show(
           string greetText,
           System.Action onStart = null,
           UnityEngine.Events.UnityAction<MessageCommand> onEnd = null,
           System.Action<string> onSpeekFail = null,
           bool isFile = false)
        {
            if (string.IsNullOrEmpty(greetText))
                return;

            MessageCommand command = new MessageCommand();
            AppShowAction action = new AppShowAction(greetText, onSpeekFail, onStart, isFile);
            command.AddAction(action as AppShowAction);
            command.OnCommandComplete += onEnd;
            command.Build();

            MessageCommandInvoker.Instance.CommandEnqueue(command, "");
        }

        /// <summary>
        /// With MultiCommand on, the message goes to the list manager and nulls are passed in place
        /// of both callbacks; otherwise it goes to the single-command manager along with the
        /// callbacks.
        /// </summary>
        public static void ExecuteMessage(string message, string tag = "", UnityEngine.Events.UnityAction<MessageCommand> onCommandStart = null, UnityEngine.Events.UnityAction<MessageCommand> OnCommandComplete = null)
        {
            if (ConfigManager.Instance.SettingData.MultiCommand)
                MessageCommandListManager.Instance.BuildAndRunCommandList(message, tag, null, null);
            else
                MessageCommandManager.Instance.BuildAndRunCommand(message, tag, onCommandStart, OnCommandComplete);
        }

        public static void Hide(
            string leaveSpeech = "",
            string leaveAnim = "default",
            System.Action onStart = null,
            UnityEngine.Events.UnityAction<MessageCommand> onEnd = null,
            System.Action<string> onSpeekFail = null,
            bool isFile = false)
        {
            // With no leave speech nothing is queued, so a leave animation on its own never
            // triggers a hide from here.
            if (string.IsNullOrEmpty(leaveSpeech))
                return;

            MessageCommand command = new MessageCommand();
            AppHideAction action = null;
            // The literal "default" selects the constructor that takes isFile; any other value is
            // passed as the leave animation, and isFile is not forwarded.
            if (leaveAnim == "default")
                action = new AppHideAction(leaveSpeech, onSpeekFail, null, onStart, isFile);
            else
                action = new AppHideAction(leaveSpeech, leaveAnim, onSpeekFail, null, onStart);
            command.AddAction(action);
            command.OnCommandComplete += onEnd;
            command.Build();

            MessageCommandInvoker.Instance.CommandEnqueue(command, "");
        }

        public static void SwitchCharacter(string name, string speech = "", UnityEngine.Events.UnityAction<MessageCommand> onStart = null, UnityEngine.Events.UnityAction<MessageCommand> onEnd = null)
        {
            MessageCommand command = new MessageCommand();

            // The optional speech is added before the switch action, and
            // SwitchCharacterAction.BuildCommand looks for a SpeekAction in the same command.
            if (!string.IsNullOrEmpty(speech))
            {
                SpeekAction action2 = new SpeekAction(speech, "", true, null, null);
                command.AddAction(action2);
            }

            SwitchCharacterAction action = new SwitchCharacterAction(name);
            command.AddAction(action);

            command.OnCommandStart += onStart;
            command.OnCommandComplete += onEnd;
            command.Build();

            MessageCommandInvoker.Instance.CommandEnqueue(command, "");
        }

    }
}
