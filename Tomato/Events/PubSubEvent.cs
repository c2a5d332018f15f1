// The project's own Tomato event without a payload: its subscribers run when it is published.
using System;
using System.Collections.Generic;

namespace Tomato.Events
{
    public class PubSubEvent : EventBase
    {
        private readonly List<Action> _subscribers = new List<Action>();

        public void Subscribe(Action action)
        {
            _subscribers.Add(action);
        }

        public void Publish()
        {
            foreach (Action action in _subscribers.ToArray())
            {
                action();
            }
        }
    }
}
