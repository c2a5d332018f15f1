/*
 * Base lifecycle for asynchronous actions: each instance registers with an ActionController at
 * construction, and Play creates an ActionOperation and sets Status to Running before calling the
 * OnStart hook. Moving Status to Stop runs OnStop and raises OnComplete. Work usually runs as a
 * coroutine started on the controller through RunActionCoroutine, which stops the action when the
 * routine ends and records the operation being awaited, so stopping cascades to it. Parameters
 * live in a separate ParamBase object created by reflection from a nested Param type.
 */
using System;
using System.Collections;
using UnityEngine;

namespace AgentSystemAction
{
    public abstract class AsyncActionBase : IAsyncAction, IDisposable
    {

        /// <summary>
        /// Shared across all action types. Ids start at 1 and are handed out in order of first read
        /// of Id, not construction, so 0 never appears as an id.
        /// </summary>
        private static int curr_id = 1;
        private static int NextId { get { return curr_id++; } }
        private int id;
        public int Id
        {
            get
            {
                if (id == 0)
                {
                    id = NextId;
                }
                return id;
            }
        }

        private ActionStatus mStatus;
        public ActionStatus Status
        {
            get { return mStatus; }
            protected set
            {
                // Repeated assignments are ignored, so OnStop and OnComplete run once per
                // transition to Stop.
                if (mStatus == value)
                    return;
                mStatus = value;
                if (mStatus == ActionStatus.Stop)
                {
                    OnStop();
                    OnComplete?.Invoke(true);
                }
            }
        }

        private ParamBase m_pParam = null;
        public ParamBase TheParam
        {
            get
            {
                if (m_pParam == null)
                {
                    InstantiateParam();
                }
                return m_pParam;
            }
            set
            {
                if (value == m_pParam) { return; }
                m_pParam = value;
            }
        }

        /// <summary>
        /// sub class for paramters define
        /// </summary>
        /// 
        public T GetParam<T>() where T : ParamBase
        {
            // Returns null when the param object is not a T, for example when asking for another
            // action's Param type.
            T t = (TheParam as T);
            if (t == null)
            {
                return null;
            }
            return t;
        }

        /// <summary>
        /// can be overrided by sub class to init param
        /// use 'base.InstantiateParam()' at first
        /// 
        /// create param by param-type
        /// </summary>
        /// 
        public virtual void InstantiateParam()
        {
            if (m_pParam != null) { return; }
            // Looks the type up in the action's own assembly, so the Param class must be declared
            // there.
            m_pParam = Common.CreateObjectByClsName<ParamBase>(GetParamTypeFullName(), this.GetType().Assembly);
        }

        /// <summary>
        /// can be overrided by sub class to create param
        /// 
        /// the param type must be the same as the result of this method
        /// 返回动作参数类型名，不含程序集名
        /// 默认为【子类名+Param】，不存在时返回【ParamBase】的完整类型名
        /// </summary>
        /// 
        public virtual string GetParamTypeFullName()
        {
            Type actType = this.GetType();
            string sClsName = typeof(ParamBase).FullName;

            // Nested types use '+' in reflection names, for example
            // 'AgentSystemAction.LuaFunctionAction+Param'. Only a Param declared directly in this
            // class is found, so a subclass without its own Param gets a plain ParamBase rather
            // than its base class's Param.
            string sType = actType.FullName + "+Param";
            if (actType.Assembly.GetType(sType) == null)
            {
                return sClsName;
            }
            return sType;
        }

        /// <summary>
        /// serialize param to json data
        /// </summary>
        /// 
        public virtual string ParamToJsonData()
        {
            return TheParam.ToJsonData();
        }

        public virtual bool ParamFromJsonData(string objData)
        {
            // Overwrites the existing object's fields in place. Null or empty JSON returns false
            // and changes nothing.
            if (!TheParam.FromJsonDataOverwrite(objData))
            {
                return false;
            }
            ParamBase pParam = m_pParam;
            m_pParam = null;
            TheParam = pParam;
            return true;
        }

        public AsyncActionBase()
        {
            // Every action is registered with the global controller here, including GameObject
            // actions, whose own constructor runs after this one.
            actionController = ActionController.Instance;
            actionController.AddAction(this);
        }

        internal ActionController actionController;

        protected Coroutine mActionCoroutine;
        protected ActionOperation mActionCoroutineExecuting;
        protected ActionOperation mActionOper;

        public ActionOperation Play()
        {
            // Interruption is considered only while a previous run is still in progress.
            if (mActionOper != null && Status == ActionStatus.Running)
            {
                switch (this.GetParam<ParamBase>().interuptMode)
                {
                    case InteruptMode.DirectPlay:
                        // Starts over the running work without stopping it. Status is already
                        // Running, so OnStop and OnComplete do not fire, and the old operation
                        // keeps waiting until this action stops.
                        break;
                    case InteruptMode.StopPrev:
                        // Ends the previous run first, running OnStop and raising OnComplete
                        // before the new run starts.
                        Stop();
                        break;
                    case InteruptMode.NoInterupt:
                        return mActionOper;
                }
            }

            mActionOper = new ActionOperation(this);
            // Set before OnStart, so a subclass that stops synchronously inside OnStart leaves the
            // action stopped.
            Status = ActionStatus.Running;
            OnStart();
            return mActionOper;
        }

        protected virtual void OnStart()
        {

        }

        /// <summary>
        /// Restarts the action.
        /// </summary>
        protected virtual void OnRestart()
        {
            Stop();
        }

        /// <summary>
        /// Stops the action.
        /// </summary>
        public void Stop()
        {
            this.Status = ActionStatus.Stop;
        }

        protected virtual void OnStop()
        {
            if (mActionCoroutine != null)
            {
                StopCoroutine(mActionCoroutine);
            }
            // Stops the operation the routine is currently waiting on, so stopping a sequence or a
            // Then continuation also stops the action it was awaiting.
            if (mActionCoroutineExecuting != null && mActionCoroutineExecuting.keepWaiting)
            {
                mActionCoroutineExecuting.Stop();
            }

            mActionCoroutine = null;
            mActionCoroutineExecuting = null;
        }

        protected internal virtual void OnUpdate(float deltaTime)
        {

        }

        protected virtual UnityEngine.Coroutine StartCoroutine(IEnumerator routine)
        {
            return actionController.StartCoroutine(routine);
        }

        protected virtual void StopCoroutine(UnityEngine.Coroutine routine)
        {
            actionController.StopCoroutine(routine);
        }

        protected virtual void RunActionCoroutine(IEnumerator routine, bool syncActionStatus = true)
        {
            // A second call only logs a warning; it starts another coroutine and replaces the
            // stored handle.
            if (mActionCoroutine != null)
            {
                Debug.LogWarning("ActionCoroutine has already existed");
            }
            mActionCoroutine = StartCoroutine(ActionRoutine(routine, syncActionStatus)); ;
        }

        private IEnumerator ActionRoutine(IEnumerator routine, bool syncActionStatus = true)
        {
            object ret = null;

            while (routine.MoveNext())
            {
                ret = routine.Current;
                // Remembered so OnStop can stop the awaited action. Yielded values that are not an
                // ActionOperation clear it.
                mActionCoroutineExecuting = ret as ActionOperation;
                yield return ret;
            }
            if (syncActionStatus)
            {
                // The last yielded value becomes the result. A routine yielding 1 and then an
                // operation returns that operation; a routine that yields nothing returns null.
                mActionOper.result = ret;
                this.Status = ActionStatus.Stop;
            }
            mActionCoroutine = null;
        }

        #region IDisposable Support

        public event Action<bool> OnComplete;
        private bool disposedValue = false; // 要检测冗余调用

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (Status == ActionStatus.Running)
                    {
                        this.Stop();
                    }
                    // Queued removal: the controller drops the action at the end of its next
                    // Update.
                    actionController.RemoveAction(this);
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion  IDisposable Support        
    }

    /// <summary>
    /// Params that for actions
    /// 参数是动作对象的子类（用于参数传递），动作对象该有的参数都放到参数对象中去设定
    /// </summary>
    [Serializable]
    public class ParamBase
    {
        /// <summary>
        /// 动作打断模式：直接播放，停止上一个动作再播放，禁止打断
        /// </summary>
        public InteruptMode interuptMode;
        /// <summary>
        /// use 'JsonUtility.ToJson()'
        /// serialize param to json data
        /// </summary>
        /// 
        public virtual string ToJsonData()
        {
            return JsonUtility.ToJson(this);
        }

        /// <summary>
        /// use 'JsonUtility.FromJson(json, System.Type)'
        /// return null when fail
        /// </summary>
        /// 
        public virtual ParamBase FromJsonData(string objData)
        {
            if (string.IsNullOrEmpty(objData)) { return null; }
            // Builds a new instance of the runtime type rather than filling this one.
            return JsonUtility.FromJson(objData, this.GetType()) as ParamBase;
        }

        /// <summary>
        /// use 'JsonUtility.FromJsonOverwrite(json, object)' to init
        /// return if init or not
        /// 
        /// return false when fail
        /// </summary>
        /// 
        public virtual bool FromJsonDataOverwrite(string objData)
        {
            if (string.IsNullOrEmpty(objData)) { return false; }
            JsonUtility.FromJsonOverwrite(objData, this);
            return true;
        }

        /// <summary>
        /// can be overrided by sub class to deep clone param object
        /// 
        /// use 'param.ToJsonData()' and 'param.FromJsonData(string json)' to deep clone param object
        /// or use other way
        /// </summary>
        /// 
        public virtual ParamBase DeepClone()
        {
            // Round-trips through JSON, so the clone holds only the fields JsonUtility serializes.
            return FromJsonData(ToJsonData());
        }
    }
}
