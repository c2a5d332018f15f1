/*
 * Stores a target behaviour and a method name set in the inspector. Execute sends that message to
 * the target's GameObject with the sender as argument.
 */
using System;
using UnityEngine;

namespace Localization.Loc
{
    [Serializable]
    public class EventCallback
    {
        public MonoBehaviour Target;
        public string MethodName = String.Empty;

        public void Execute(UnityEngine.Object Sender = null)
        {
            // The Target check uses Unity's object test, so a destroyed target counts as absent.
            // Nothing is sent outside play mode.
            if (Target && Application.isPlaying)
            {
                Target.gameObject.SendMessage(MethodName, Sender, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
