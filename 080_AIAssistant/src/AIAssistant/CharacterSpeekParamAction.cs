/*
 * A command action that writes both its Entrance and Exeunt strings into CharacterAllConfig's
 * speech settings when it runs, yielding one frame only under MultiCommand.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using MessageCommandFrame;
using Common;

namespace AIAssistant
{
    public class CharacterSpeekParamAction : IActionCoroutine
    {
        string _Entrance;
        string _Exeunt;

        public string Entrance { set { _Entrance = value; } get { return _Entrance; } }
        public string Exeunt { set { _Exeunt = value; } get { return _Exeunt; } }

        public IEnumerator DoCoroutine()
        {
            // Written unconditionally: a null or empty Entrance or Exeunt overwrites the stored
            // speech, unlike CharacterParamAction.
            CharacterAllConfig.Instance.CharacterEntranceSpeek = Entrance;
            CharacterAllConfig.Instance.CharacterExeuntSpeek = Exeunt;

            if (ConfigManager.Instance.SettingData.MultiCommand)
                yield return null;
        }

        public void OnCancel()
        {

        }

        void Start()
        {

        }
        public void BuildCommand(ref MessageCommand command)
        {

        }
        public void AbortAction(object param)
        {
        }
    }
}
