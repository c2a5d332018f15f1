/*
 * Implements a one-step promise that runs PromiseEvent when started, records its result on Resolve
 * and passes that result to a single chained successor through NextNode. A successor linked before
 * Resolve is started by Resolve. A successor linked after Resolve is started at once by the
 * NextNode setter with the stored output, so linking and resolving may happen in either order. The
 * static all and Race members only forward to the non-generic Promise class.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace HDAvatarEditer
{
    public class Promise<T> : IPromise
    {
        T OutputData;
        public Action<Promise<T>, object> PromiseEvent = null;

        IPromise _NextNode = null;

        public Promise(Action<Promise<T>, object> pe = null)
        {
            PromiseEvent = pe;
        }

        public IPromise NextNode
        {
            set 
            {
                _NextNode = value; 
                // A link made after the promise has finished would never be reached by Resolve, so
                // the setter starts it here with the stored OutputData.
                if(IsEventFinished)
                {
                    if (NextNode != null)
                        NextNode.Start(OutputData);
                }
            }
            get
            {
                return _NextNode;
            }
        }

        public bool IsEventFinished { get; set;  }

        public bool IsEventModify { get; set; }

        public static Promise<TYPE> all<TYPE>(Action<Promise<TYPE>, object> Func, params IPromise[] PromiseList) 
        {
            return Promise.all<TYPE>(Func, PromiseList);
        }

        public static Promise<TYPE> all<TYPE>(IPromise[] PromiseList, Action<Promise<TYPE>, object> Func)
        {
            return Promise.all<TYPE>(PromiseList, Func);
        }

        public void Start(object inputdata = null)
        {
            // After Resolve has set IsEventFinished, any further Start calls only log and return.
            if (IsEventFinished)
            {
                Debug.Log(string.Format("finished promise {0} start event reentered!", ToString()));
                return;
            }

            PromiseEvent(this, inputdata);
        }

        public void Resolve(T Resultdata)
        {
            IsEventFinished = true;
            OutputData = Resultdata;
            if (NextNode != null)
            {
                var node = NextNode;
                // Clearing the link before starting the node means a second Resolve call will not
                // start the same successor again.
                NextNode = null;
                node.Start(Resultdata);
            }
        }


        public Promise<TYPE> then<TYPE>(Action<Promise<TYPE>, object> func)
        {
            var newpromise = new Promise<TYPE>(null);

            // The callback gets the new promise and must call its Resolve for the chain to
            // continue.
            newpromise.PromiseEvent = (curpromise, data) =>
            {
                func(newpromise, data);
            };

            // then replaces any earlier successor, so each promise drives at most one next node.
            NextNode = newpromise;

            return newpromise;
        }

        public static Promise<TYPE> Race<TYPE>(List<IPromise> promiselist, Action<Promise<TYPE>> func)
        {
            return Promise.Race<TYPE>(promiselist, func);
        }
    }
}
