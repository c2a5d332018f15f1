/*
 * Keeps a global presentation state as one FSMStateEnum value and notifies listeners around each
 * change. PPTStateManager is a lazily created singleton that must be given Initialize before
 * CurState or Transite are used. Initialize fills an FSMSystem that maps enum values to FSMState
 * objects with entry and exit hooks. Transite raises the before-event, lets FSMSystem run the old
 * state's leave hook and the new state's enter hook, then raises the after-event.
 */
using ND3DPPTCommon;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SylaTec
{
    /// <summary>
    /// Base for per-state hooks; both do nothing unless overridden.
    /// </summary>
    public abstract class FSMState
    {
        public virtual void DoBeforeEntering() { }
        public virtual void DoBeforeLeaving() { }
    }

    /// <summary>
    /// 状态机系统
    /// </summary>
    public class FSMSystem
    {
        /// <summary>
        /// None is registered in the constructor, so _curState always has an entry to look up.
        /// </summary>
        private Dictionary<FSMStateEnum, FSMState> _stateDic;
        private FSMStateEnum _curState;
        public FSMStateEnum CurState { get { return _curState; } }

        public FSMSystem()
        {
            _stateDic = new Dictionary<FSMStateEnum, FSMState>();
            _stateDic.Add(FSMStateEnum.None, new NoneState());
            _curState = FSMStateEnum.None;
        }

        /// <summary>
        /// The first registration for an id wins and later ones are ignored; a null state may be
        /// stored, and its hooks are then skipped.
        /// </summary>
        public void AddState(FSMStateEnum id, FSMState fSMState)
        {
            if (!_stateDic.ContainsKey(id))
            {
                _stateDic.Add(id, fSMState);
            }
        }

        /// <summary>
        /// An unregistered id is ignored: no hooks run and the state stays. For a registered id the
        /// leave hook runs before the enter hook, and _curState changes only after both, so hooks
        /// still read the old CurState.
        /// </summary>
        public void Transition(FSMStateEnum id)
        {
            if (_stateDic.ContainsKey(id))
            {
                if (_stateDic[_curState] != null)
                {
                    _stateDic[_curState].DoBeforeLeaving();
                }
                if (_stateDic[id] != null)
                {
                    _stateDic[id].DoBeforeEntering();
                }

                _curState = id;
            }
        }
    }

    public class NoneState : FSMState
    {
        public override void DoBeforeEntering()
        {
            base.DoBeforeEntering();
        }

        public override void DoBeforeLeaving()
        {
            base.DoBeforeLeaving();
        }
    }

    public class PPTStateManager
    {
        private static PPTStateManager _instance;
        private static readonly object locker = new object();
        /// <summary>
        /// Double-checked locking: the lock is taken only while _instance is null, and the inner
        /// check stops two threads from each creating an instance.
        /// </summary>
        public static PPTStateManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new PPTStateManager();
                        }
                    }
                }
                return _instance;
            }
        }

        private FSMSystem stateFSMSystem;
        private WeakEvent<EventHandler<StateTransitionEventArgs>> weakEventOnStateTransition = new WeakEvent<EventHandler<StateTransitionEventArgs>>();
        private WeakEvent<EventHandler<StateBeforeTransitionEventArgs>> weakEventOnBeforeStateTransition = new WeakEvent<EventHandler<StateBeforeTransitionEventArgs>>();

        private PPTStateManager()
        {

        }

        public event EventHandler<StateTransitionEventArgs> OnStateTransitionChanged
        {
            add { weakEventOnStateTransition.Add(value); }
            remove { weakEventOnStateTransition.Remove(value); }
        }

        public event EventHandler<StateBeforeTransitionEventArgs> OnBeforeStateTransition
        {
            add { weakEventOnBeforeStateTransition.Add(value); }
            remove { weakEventOnBeforeStateTransition.Remove(value); }
        }

        /// <summary>
        /// Only the first call builds the FSMSystem, and later calls are ignored whatever they
        /// pass. With null states the FSMSystem still exists, holding only None.
        /// </summary>
        public void Initialize(Dictionary<FSMStateEnum, FSMState> states)
        {
            if (stateFSMSystem == null)
            {
                stateFSMSystem = new FSMSystem();

                if (states == null)
                {
                    LogHelper.Log("State can't null.", LogHelper.LogType.Error);
                    return;
                }

                foreach (var stateKv in states)
                {
                    stateFSMSystem.AddState(stateKv.Key, stateKv.Value);
                }
            }
        }

        /// <summary>
        /// Needs Initialize to have run, since stateFSMSystem is null before that.
        /// </summary>
        public FSMStateEnum CurState { get { return stateFSMSystem.CurState; } }

        /// <summary>
        /// 切换状态
        /// </summary>
        /// <param name="fSMStateEnum"></param>
        /// <returns></returns>
        public bool Transite(FSMStateEnum fSMStateEnum)
        {
            // Returns false and raises nothing when the target equals the current state, and true
            // otherwise. Registration is not checked, and FSMSystem leaves the state unchanged for
            // an unknown id. Exceptions are logged and rethrown.
            try
            {
                bool result = false;
                FSMStateEnum preState = stateFSMSystem.CurState;
                if (preState != fSMStateEnum)
                {
                    result = true;
                    var eventArgs = new StateBeforeTransitionEventArgs();
                    eventArgs.CurState = preState;
                    eventArgs.TargetState = fSMStateEnum;
                    // Raised before Transition, so handlers still see CurState as preState.
                    weakEventOnBeforeStateTransition.Raise(this, eventArgs);

                    stateFSMSystem.Transition(fSMStateEnum);

                    var eventArgs1 = new StateTransitionEventArgs();
                    eventArgs1.PreState = preState;
                    eventArgs1.CurState = fSMStateEnum;
                    weakEventOnStateTransition.Raise(this, eventArgs1);
                }

                return result;
            }
            catch (Exception ex)
            {
                LogHelper.LogError("###Uni Cs:PPTStateManager, func:Transite, error: " + ex.Message);
                throw;
            }
        }
    }

    public class StateTransitionEventArgs : EventArgs
    {
        private FSMStateEnum preState = FSMStateEnum.None;
        public FSMStateEnum PreState
        {
            get { return preState; }
            set { preState = value; }
        }

        private FSMStateEnum curState = FSMStateEnum.None;
        public FSMStateEnum CurState
        {
            get { return curState; }
            set { curState = value; }
        }
    }

    public class StateBeforeTransitionEventArgs : EventArgs
    {
        private FSMStateEnum targetState = FSMStateEnum.None;
        public FSMStateEnum TargetState
        {
            get { return targetState; }
            set { targetState = value; }
        }

        private FSMStateEnum curState = FSMStateEnum.None;
        public FSMStateEnum CurState
        {
            get { return curState; }
            set { curState = value; }
        }
    }
}
