/*
 * A command action that, when run, moves the current character's GameObject to the local position
 * given at construction; nothing moves when no character is current.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MessageCommandFrame;
using Common;

namespace AIAssistant
{
    public class CharacterPositionChangeAction : IActionCoroutine
    {
        private Vector3 _position;

        public CharacterPositionChangeAction(Vector3 position)
        {
            _position = position;
        }

        public void AbortAction(object param)
        {
        }

        public void BuildCommand(ref MessageCommand command)
        {
        }

        public IEnumerator DoCoroutine()
        {
            if (CharacterModuleManager.Instance.CurCharacter != null)
            {
                // localPosition is relative to the object's parent, not world space.
                CharacterModuleManager.Instance.CurCharacter.CharacterObj.transform.localPosition = _position;
            }
            
            if (ConfigManager.Instance.SettingData.MultiCommand)
                yield return null;
        }

        public void OnCancel()
        {
        }
    }
}
