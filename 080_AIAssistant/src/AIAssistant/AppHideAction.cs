/*
 * Adds a leave speech, a leave animation or both to a MessageCommand. BuildCommand attaches the
 * leave animation to a SpeekAction already in the command, adds a new SpeekAction that carries it,
 * or adds a standalone AnimationAction. It then sets the interaction queue and appends its own
 * start, complete and cancel handlers to the command. DoCoroutine runs ActionStart, which calls
 * onActionEnd unless the action was aborted first or was built with quitAfterHide, and then marks
 * it complete. When MultiCommand is on, it yields one frame.
 */
using System.Collections;
using CharacterComponent;
using MessageCommandFrame;
using UnityEngine;
using UnityEngine.Events;
using System;

namespace AIAssistant
{
    public class AppHideAction : IActionCoroutine
    {
        private MessageCommand _command;
        private SpeekAction speekAction;
        private string leaveSpeech = string.Empty;
        /// <summary>
        /// Defaults to the exit animation, so the speech-only constructors still add an exit
        /// animation.
        /// </summary>
        private string leaveAnim = AnimationUtility.AnimType_Exeunt;
        private bool isComplete = false;
        private bool isFile = false;
        /// <summary>
        /// When set, ActionStart skips onActionEnd.
        /// </summary>
        private bool quitAfterHide = false;
        private System.Action<string> onSpeekFail = null;
        private System.Action onActionEnd = null;
        private System.Action onActionStart = null;


        public AppHideAction()
            : base()
        {

        }

        public AppHideAction(bool quit)
        {
            quitAfterHide = quit;
            QuitApp(quit);
        }

        /// <summary>
        /// With isFile true, leaveSpeech is used as an audio file path through SpeekAction's file
        /// constructor; leaveAnim keeps its default.
        /// </summary>
        public AppHideAction(string leaveSpeech, System.Action<string> onSpeekFail = null, System.Action onEnd = null, System.Action onStart = null, bool isFile = false)
        {
            this.leaveSpeech = leaveSpeech;
            this.onSpeekFail = onSpeekFail;
            onActionEnd = onEnd;
            onActionStart = onStart;
            this.isFile = isFile;
        }

        /// <summary>
        /// This overload has no isFile, so leaveSpeech is always treated as text.
        /// </summary>
        public AppHideAction(string leaveSpeech, string leaveAnim, System.Action<string> onSpeekFail = null, System.Action onEnd = null, System.Action onStart = null)
        {
            this.leaveSpeech = leaveSpeech;
            this.leaveAnim = leaveAnim;
            this.onSpeekFail = onSpeekFail;
            onActionEnd = onEnd;
            onActionStart = onStart;
        }

        public void QuitApp(bool bQuit)
        {
            if (bQuit)
            {
            }
        }

		public void BuildCommand(ref MessageCommand command)
		{
			// Build some action, speech and animation of end.
			if (!string.IsNullOrEmpty (leaveSpeech)) 
			{
				// A speech already in the command wins: leaveSpeech is not used, and the existing
				// action only gets the leave animation if it has none. speekAction now refers to
				// that action, so AbortAction reaches it.
				if (command.ContainsAction<SpeekAction>(out speekAction)) 
				{
					if (speekAction.animationAction == null && !string.IsNullOrEmpty(leaveAnim)) 
					{
						speekAction.animationAction = new AnimationAction (leaveAnim, "-1", 1);
					}
				} 
				else
				{
                    if (isFile)
                    {
                        // The file constructor is used, so no bubble text or auto-hide setting is
                        // passed.
                        speekAction = new SpeekAction(leaveSpeech, onSpeekFail, onActionStart);
                    }
                    else
                    {
                        // An empty bubble text makes SpeekAction show the speech text itself, and
                        // the bubble hides automatically.
                        speekAction = new SpeekAction(leaveSpeech, "", true, onSpeekFail, onActionStart);
                    }
					if (!string.IsNullOrEmpty (leaveAnim)) 
					{
						speekAction.animationAction = new AnimationAction (leaveAnim, "-1", 1);
					}
					command.AddAction (speekAction);
				}
			}
			else if (!string.IsNullOrEmpty (leaveAnim))
			{
				AnimationAction animAction = null;
				// An AnimationAction already in the command is left as it is, and nothing more is
				// added.
				if (!command.ContainsAction<AnimationAction>(out animAction))
				{
					SpeekAction speechAction = null;
					// The return value is not used here; the null check below decides the case.
					command.ContainsAction<SpeekAction>(out speechAction);
					if (speechAction == null) 
					{
						animAction = new AnimationAction (leaveAnim, "-1", 1);
						command.AddAction (animAction);
					}
					else if (speechAction.animationAction == null)
					{
						// An existing speech that has no animation gets the leave animation; one
						// that already has an animation keeps it.
						speechAction.animationAction = new AnimationAction (leaveAnim, "-1", 1);
					}	
				}
			}
			command.QueueName = StrConfig.CMDQUEUE_InterAction;
			// Delegate.Combine appends to any handlers already on the command instead of replacing
			// them; if there were none, the result is just the new delegate.
			command.OnCommandStart = (UnityEngine.Events.UnityAction<MessageCommand>)Delegate.Combine (command.OnCommandStart, new UnityEngine.Events.UnityAction<MessageCommand> (OnCommandStart));
			command.OnCommandComplete = (UnityEngine.Events.UnityAction<MessageCommand>)Delegate.Combine (command.OnCommandComplete, new UnityEngine.Events.UnityAction<MessageCommand> (OnCommandEnd));
			command.OnCommandCancel = (UnityAction<MessageCommand>)Delegate.Combine (command.OnCommandCancel, new UnityAction<MessageCommand> (OnCommandCancel));
			_command = command;
		}

        public void AbortAction(object param)
        {
            // Setting this before DoCoroutine runs stops ActionStart from calling onActionEnd.
            isComplete = true;
            if (speekAction != null)
            {
                speekAction.AbortAction(param);
            }
        }

		public IEnumerator DoCoroutine()
		{
			ActionStart ();
            // With MultiCommand on, the coroutine takes one extra frame; otherwise it finishes in
            // the step where it started.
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
			if (quitAfterHide) 
			{
			}
			else if (!isComplete)
			{
                if (onActionEnd != null)
                {
                    onActionEnd();
                }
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
