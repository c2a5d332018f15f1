/*
 * A coroutine action that switches the character to one looked up by name, then waits until the
 * character module reports that the switch to that target has ended. The target data is fetched
 * once in the constructor; if the name matches nothing, the coroutine ends at once without
 * switching. During command building, it replaces the animation of a SpeekAction that already has
 * one with a greeting animation, and it routes the command to the interaction queue.
 */
using UnityEngine;
using Guid = System.Guid;
using System;
using MessageCommandFrame;

namespace AIAssistant
{
    public class SwitchCharacterAction : IActionCoroutine
    {
        private string _characterName;
        private CharacterDataEx targetCharacterData;
        private bool isSwitchComplete = false;

        private string animType = AnimationUtility.AnimType_Greet;
        private string animParam = "0";

        public SwitchCharacterAction(string characteName)
        {
            _characterName = characteName;
            // Looked up once here; when no local character has this name the value is null, and
            // the switch is never started.
            targetCharacterData = CharacterModuleManager.Instance.LocalCharacterDataSet.GetItem(_characterName);
        }

        public System.Collections.IEnumerator DoCoroutine()
        {
            Start();
            // This polls once per frame. The flag is set only by OnSwitchEnd, so the command keeps
            // running until the end event for this target arrives, unless no target was found.
            while (!isSwitchComplete && targetCharacterData != null)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        private void Start()
        {
            if (targetCharacterData != null)
            {
                string slicedGuid = "";

                // The current character's Url becomes the source guid; with no current character,
                // the source guid stays empty.
                if (CharacterModuleManager.Instance.CurCharacter != null)
                {
                    slicedGuid = CharacterModuleManager.Instance.CurCharacter.DataEx.Url;
                }
                // Subscribing before SwitchCharacter is called means an end event raised during
                // that call still reaches OnSwitchEnd.
                CharacterModuleManager.Instance.onCharacterSwitchEnd += OnSwitchEnd;
                CharacterSwitchData targetCharacterSwitch = new CharacterSwitchData();
                targetCharacterSwitch.SetGuid(targetCharacterData.Url);
                targetCharacterSwitch.SetPluginType((int)targetCharacterData.CharacterPluginType);
                targetCharacterSwitch.SetSex(targetCharacterData.Sex);
                targetCharacterSwitch.SetName(targetCharacterData.Name);
                CharacterSwitchData srcCharacteSwitch = new CharacterSwitchData();
                srcCharacteSwitch.SetGuid(slicedGuid);
                CharacterModuleManager.Instance.SwitchCharacter(targetCharacterSwitch, srcCharacteSwitch, true);
            }
        }

        private void OnSwitchEnd(CharacterEx target, CharacterEx res)
        {
            // Events for other targets are ignored; the handler unsubscribes itself only on a
            // matching ID, so the subscription lasts until that event arrives.
            if (target.DataEx.ID == targetCharacterData.ID)
            {
                CharacterModuleManager.Instance.onCharacterSwitchEnd -= OnSwitchEnd;
                isSwitchComplete = true;
            }
        }

        public void OnCancel()
        {

        }

        public void BuildCommand(ref MessageCommand command)
        {
            SpeekAction speekAction = null;
            if (!command.ContainsAction<SpeekAction>(out speekAction))
            {
            }
            else
            {
                // Only a SpeekAction that already carries an animation gets it replaced with the
                // greeting animation, using parameter "0" and loop count 1; speech without an
                // animation is left as is.
                if (speekAction.animationAction != null)
                {
                    speekAction.animationAction = new AnimationAction(this.animType, this.animParam, 1);
                }
            }
            // The queue name is set whether or not a SpeekAction was found.
            command.QueueName = StrConfig.CMDQUEUE_InterAction;
        }

        public void AbortAction(object param)
        {

        }
    }
}
