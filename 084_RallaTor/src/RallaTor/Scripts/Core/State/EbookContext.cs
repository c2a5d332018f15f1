/*
 * Keeps the current IState and a stack of earlier states, and runs each state's StateHandler when
 * that state becomes active.
 */
using System;
using System.Collections.Generic;
using Autofac;

namespace RallaTor.Scripts.Core.State
{
    [Register(Singleton = true)]
    public class EbookContext : IContext
    {
        public IState CurrentState { get; private set; }

        private Stack<IState> _lastStateStack;

        public EbookContext()
        {
            _lastStateStack = new Stack<IState>();
        }

        public void NextState(IState nextState)
        {
            if (nextState == null)
                throw new ArgumentNullException("nextState");
            // On the first transition there is no current state, so the new state itself is
            // pushed, and a later PreviousState returns to it.
            IState curState = CurrentState == null ? nextState : CurrentState;
            _lastStateStack.Push(curState);
            CurrentState = nextState;
            CurrentState.StateHandler(this);
        }

        public void PreviousState()
        {
            if (_lastStateStack == null || _lastStateStack.Count == 0)
                return;
            IState lastState = _lastStateStack.Pop();
            // Unlike NextState, this runs the handler before CurrentState changes, so the handler
            // still sees the state being left.
            lastState.StateHandler(this);
            CurrentState = lastState;

        }
    }
}
