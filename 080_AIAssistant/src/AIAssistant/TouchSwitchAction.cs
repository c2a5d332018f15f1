/*
 * A command action built with an int type; running it yields one frame when MultiCommand is on and
 * otherwise ends at once.
 */
using System.Collections;
using CharacterComponent;
using MessageCommandFrame;
using Common;

namespace AIAssistant
{
    public class TouchSwitchAction : IActionCoroutine
    {
        private int type;
        public TouchSwitchAction(int type)
        {
            this.type = type;
        }
        public void BuildCommand(ref MessageCommand command)
        {
        }

        public void AbortAction(object param)
        {
        }

        public void OnCancel()
        {
        }

        /// <summary>
        /// Explicit interface implementation: callable only through an IActionCoroutine reference.
        /// </summary>
        IEnumerator IActionCoroutine.DoCoroutine()
        {
            if (ConfigManager.Instance.SettingData.MultiCommand)
                yield return null;
        }
    }
}
