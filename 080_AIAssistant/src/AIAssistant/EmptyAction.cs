/*
 * An action whose build, run, abort and cancel steps all do nothing; the speech parser adds it
 * when an interruption slot is set.
 */
using UnityEngine;
using MessageCommandFrame;

namespace AIAssistant
{
    public class EmptyAction : IAction
    {
        public void BuildCommand(ref MessageCommand command)
        {

        }

        public void AbortAction(object param)
        {

        }

        public void Do()
        {

        }

        public void OnCancel()
        {

        }
    }
}
