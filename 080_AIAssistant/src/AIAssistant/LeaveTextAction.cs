/*
 * A command action that stores a leave text, from the constructor or a later SetLeaveText, and
 * writes it as the character's exeunt speech when run. The value set last before DoCoroutine is
 * the one written, null included.
 */
using UnityEngine;
using System.Collections;
using MessageCommandFrame;
using Common;

namespace AIAssistant
{
    public class LeaveTextAction : IActionCoroutine
    {
        private string _strLeaveText;

        public LeaveTextAction(string strLt)
        {
            SetLeaveText(strLt);
        }

        public void SetLeaveText(string strLt)
        {
            _strLeaveText = strLt;
        }

        public IEnumerator DoCoroutine()
        {
            CharacterAllConfig.Instance.CharacterExeuntSpeek = _strLeaveText;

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
