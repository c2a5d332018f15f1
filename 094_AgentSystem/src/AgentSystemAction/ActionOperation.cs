/*
 * Lets a Unity coroutine wait on an action: keepWaiting stays true while the owning action is
 * Running, and the owner stores its result here when it ends. The ThenDo and Then overloads
 * immediately start a RoutineAction that first waits on this operation. It then runs the callback,
 * Lua function or next action, and the new action's operation is returned for further chaining.
 */
using System;
using System.Collections;
using NLua;
using UnityEngine;

namespace AgentSystemAction
{
    public class ActionOperation : CustomYieldInstruction
    {
        public IAsyncAction Owner { get; private set; }

        public object result { get; set; }

        public float progress { get; set; }

        public override bool keepWaiting
        {
            // Reads the owner's live status, so an operation from an earlier Play stops waiting
            // whenever the action is stopped.
            get { return Owner.Status == ActionStatus.Running; }
        }

        public ActionOperation(IAsyncAction action)
        {
            if (action == null) { throw new ArgumentNullException("action"); };
            this.Owner = action;
        }

        public void Stop()
        {
            Owner.Stop();
        }

        public ActionOperation ThenDo(Action callback)
        {
            RoutineAction continueAction = new RoutineAction(thenRoutine(callback));
            return continueAction.Play();
        }

        public ActionOperation Then(LuaFunction callback)
        {
            LuaFunctionAction continueAction = new LuaFunctionAction();
            continueAction.GetParam<LuaFunctionAction.Param>().luaFunction = callback;

            RoutineAction para = new RoutineAction(thenRoutine(continueAction));
            return para.Play();
        }

        public ActionOperation ThenDo(IAsyncAction nextAction)
        {
            RoutineAction continueAction = new RoutineAction(thenRoutine(nextAction));
            return continueAction.Play();
        }

        IEnumerator thenRoutine(IAsyncAction nextAction)
        {
            yield return this;
            yield return nextAction.Play();
        }

        IEnumerator thenRoutine(LuaFunctionAction nextAction)
        {
            yield return this;
            // Passes this operation's result as the only Lua argument, or no arguments when the
            // result is null.
            nextAction.GetParam<LuaFunctionAction.Param>().luaParams = result != null ? new object[] { result } : null;
            yield return nextAction.Play();
        }

        IEnumerator thenRoutine(Action nextAction)
        {
            yield return this;
            nextAction?.Invoke();
        }
    }
}
