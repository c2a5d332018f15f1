/*
 * A command action that copies entrance and exeunt speech and animation names into
 * CharacterAllConfig when it runs. Only non-empty values are written, so any value left null or
 * empty keeps the current setting. The coroutine yields one frame only when the MultiCommand
 * setting is on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using MessageCommandFrame;
using Common;

namespace AIAssistant
{
    public class CharacterParamAction : IActionCoroutine
    {
        string _Entrance_Speek;
        string _Exeunt_Speek;
        string _Entrance_Animation;
        string _Exeunt_Animation;

        public string EntranceSpeek { set { _Entrance_Speek = value; } get { return _Entrance_Speek; } }
        public string EntranceAnimation { set { _Entrance_Animation = value; } get { return _Entrance_Animation; } }

        public string ExeuntSpeek { set { _Exeunt_Speek = value; } get { return _Exeunt_Speek; } }
        public string ExeuntAnimation { set { _Exeunt_Animation = value; } get { return _Exeunt_Animation; } }

        public IEnumerator DoCoroutine()
        {
            // Example: with EntranceSpeek set and ExeuntSpeek empty, only the entrance speech
            // changes.
            if (!string.IsNullOrEmpty(EntranceSpeek))
                CharacterAllConfig.Instance.CharacterEntranceSpeek = EntranceSpeek;
            if (!string.IsNullOrEmpty(ExeuntSpeek))
                CharacterAllConfig.Instance.CharacterExeuntSpeek = ExeuntSpeek;
            if (!string.IsNullOrEmpty(EntranceAnimation))
                CharacterAllConfig.Instance.CharacterEntranceAnimation = EntranceAnimation;
            if (!string.IsNullOrEmpty(ExeuntAnimation))
                CharacterAllConfig.Instance.CharacterExeuntAnimation = ExeuntAnimation;

            // With MultiCommand off the coroutine ends without yielding, so its caller sees it
            // finish in the same frame it starts.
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
