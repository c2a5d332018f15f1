/*
 * Concrete actions built on AsyncActionBase. CallbackAction runs a delegate and stays Running
 * until SignalStop is called. LuaFunctionAction starts a Lua function through AgentContext and
 * polls its status table each frame. RoutineAction drives a supplied enumerator, and
 * SequenceAction plays a list of actions one after another, waiting for each to stop. The
 * coroutine-based actions stop automatically when their routine ends, with the last yielded value
 * as the result.
 */
using System;
using System.Collections.Generic;
using NLua;
using UnityEngine;

namespace AgentSystemAction
{
    public class CallbackAction : AsyncActionBase
    {
        public class Param : ParamBase
        {

        }

        protected System.Action mInvoker;
        public System.Action Invoker
        {
            get
            {
                return mInvoker;
            }
            set
            {
                mInvoker = value;
            }
        }

        public CallbackAction()
        {

        }

        public void SignalStop(object result = null)
        {
            // Ignored unless the action is running. Setting Stop runs OnStop and raises
            // OnComplete.
            if (this.Status == ActionStatus.Running)
            {
                this.mActionOper.result = result;
                this.Status = ActionStatus.Stop;
            }
        }

        protected override void OnStart()
        {
            if (Invoker == null)
            {
                throw new System.InvalidOperationException("Invoker can not be null in CallbackAction");
            }
            base.OnStart();
            Invoker?.Invoke();
        }
    }

    public class LuaFunctionAction : AsyncActionBase
    {
        public class Param : ParamBase
        {
            public LuaFunction luaFunction;
            public object[] luaParams = null;

            public Param()
            {
                // This default lets a new Play start a second Lua run without stopping the one in
                // progress.
                interuptMode = InteruptMode.DirectPlay;
            }
        }

        private LuaTable mAsyncStatus;
        protected override void OnStart()
        {
            RunActionCoroutine(LuaAction());
        }

        System.Collections.IEnumerator LuaAction()
        {
            mAsyncStatus = AgentContext.Instance.AsyncRun(this.GetParam<Param>()?.luaFunction, this.GetParam<Param>()?.luaParams);
            // Keeps waiting while the Lua status table reports keepWaiting as true. A null table,
            // or a missing or false field, ends the routine, and ActionRoutine then marks the
            // action stopped.
            while (mAsyncStatus != null && mAsyncStatus["keepWaiting"] != null && (bool)mAsyncStatus["keepWaiting"])
            {
                yield return null;
            }
        }

        protected override void OnStop()
        {
            // Hands the status table to the Lua Abort function; a null table does nothing.
            AgentContext.Instance.AsyncAbort(mAsyncStatus);
        }
    }
    public class RoutineAction : AsyncActionBase
    {
        public class Param : ParamBase
        {

        }

        protected System.Collections.IEnumerator mRoutine;

        public RoutineAction(System.Collections.IEnumerator routine)
        {
            mRoutine = routine;
        }

        /// <summary>
        /// Takes effect at the next Play; a routine that is already running keeps going.
        /// </summary>
        public void SetRoutine(System.Collections.IEnumerator routine)
        {
            mRoutine = routine;
        }

        protected override void OnStart()
        {
            base.OnStart();

            RunActionCoroutine(mRoutine);
        }
    }

    public class SequenceAction : AsyncActionBase
    {
        protected System.Collections.Generic.List<IAsyncAction> mActionList = new System.Collections.Generic.List<IAsyncAction>();

        public SequenceAction(System.Collections.Generic.List<IAsyncAction> actionList)
        {
            mActionList = actionList;
        }

        protected override void OnStart()
        {
            base.OnStart();
            RunActionCoroutine(SequenceRoutine());
        }

        protected virtual System.Collections.IEnumerator SequenceRoutine()
        {
            foreach (var action in mActionList)
            {
                // Waits for each child's operation in turn. The last child's operation becomes the
                // sequence's result.
                yield return action.Play();
            }
        }
    }
}
