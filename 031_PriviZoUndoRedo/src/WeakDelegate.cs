using System;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.UndoRedo
{
    /// <summary>  
    /// Manage a weak event delegation.  
    /// </summary>  
    /// <typeparam name="T">Delegate type</typeparam>  
    /// <remarks>  
    ///  Type constraints are limited to .NET 3.5, otherwise:  
    ///  where T : System.EventArgs where S : EventHandler<T>  
    /// </remarks>  
    internal class WeakEvent<T> where T : class 
    {
        /// <summary>  
        /// Initialize the static instance of the event generic type.  
        /// </summary>  
        static WeakEvent()
        {
            // T must be a delegate type.  
            if (!typeof(T).IsSubclassOf(typeof(Delegate)))
            {
                // These checks run once per closed generic type, and a throw here surfaces as
                // TypeInitializationException on first use of that WeakEvent<T>.
                throw new ArgumentException("T must be a delegate type");
            }

            // Invoke is the signature method every delegate type declares; checking its parameters
            // enforces the (object sender, EventArgs-derived e) shape that Raise passes.
            MethodInfo invoke = typeof(T).GetMethod("Invoke");
            if (invoke == null || invoke.GetParameters().Length != 2)
            {
                throw new ArgumentException("T must be a delegate type taking 2 parameters");
            }

            // The first param must be of type 'object'.  
            if (invoke.GetParameters()[0].ParameterType != typeof(object))
            {
                throw new ArgumentException("The first delegate parameter must be of type 'object'");
            }

            // The second must derived from type 'System.EventArgs'.  
            ParameterInfo parameter = invoke.GetParameters()[1];
            if (!typeof(EventArgs).IsAssignableFrom(parameter.ParameterType))
            {
                throw new ArgumentException("The second delegate parameter must be derived from type 'EventArgs'");
            }

            //Has to return void  
            if (invoke.ReturnType != typeof(void))
            {
                throw new ArgumentException("The delegate return type must be void.");
            }
        }

        #region Delegation Management

        /// <summary>
        /// Each entry holds its target only through a WeakReference, so subscribing never keeps the
        /// listener alive; the MethodInfo is held strongly.
        /// </summary>
        List<WeakDelegate> listWeakDelegates = new List<WeakDelegate>();

        /// <summary>  
        /// Registers a new receiver to the multicast weak event.  
        /// </summary>  
        /// <param name="eventHandler">Delegate generic instance 
        /// Type constraints are limited to .NET 3.5, otherwise:  
        /// where T : System.EventArgs where S : EventHandler<T></param>  
        public void Add(T eventHandler)
        {
            if (eventHandler != null)
            {
                try
                {
                    Delegate d = eventHandler as Delegate;
                    lock (listWeakDelegates)
                    {
                        // Only Target and Method are kept, so a multicast delegate is reduced to
                        // its last method; for a static method Target is null and the entry is
                        // still valid.
                        WeakDelegate wd = new WeakDelegate(d.Target, d.Method);
                        listWeakDelegates.Add(wd);
                    }
                }
                catch
                {
                    ;
                }

            }
        }

        /// <summary>  
        /// Removes the specified receiver to the multicast weak event.  
        /// </summary>  
        /// <param name="eventHandler">Delegate generic instance 
        /// Type constraints are limited to .NET 3.5, otherwise:  
        /// where T : System.EventArgs where S : EventHandler<T></param>  
        public void Remove(T eventHandler)
        {
            if (eventHandler != null)
            {
                try
                {
                    Delegate d = eventHandler as Delegate;
                    lock (listWeakDelegates)
                    {
                        for (int i = listWeakDelegates.Count - 1; i >= 0; i--) 
                        {
                            WeakDelegate wr = listWeakDelegates[i];
                            object target = wr.Refrence.Target;
                            // Dead instance entries met during the backward scan are dropped on
                            // the way; walking from the end keeps indices valid after RemoveAt.
                            if (target == null && !wr.Method.IsStatic)
                            {
                                listWeakDelegates.RemoveAt(i);
                                continue;
                            }

                            // Matches on target identity plus MethodInfo, and stops at the first
                            // match from the end, so adding the same handler twice needs two
                            // removals.
                            if (target == d.Target && wr.Method == d.Method)
                            {
                                listWeakDelegates.RemoveAt(i);
                                break;
                            }
                        }
                    }

                }
                catch
                {
                    ;
                }
            }
        }

        /// <summary>  
        /// Gets rid of references that points to disposed receivers.  
        /// </summary>  
        private void ClearUp()
        {
            try
            {
                lock (listWeakDelegates)
                    listWeakDelegates.RemoveAll(e => e.Refrence != null && !e.Refrence.IsAlive && !e.Method.IsStatic);
            }
            catch 
            {
                ;
            }
        }

        #endregion

        #region Event Raiser

        /// <summary>  
        /// Raises the event to all receivers  
        /// </summary>  
        public void Raise(object sender, EventArgs e)
        {
            //Avoid race conditions.  
            WeakDelegate[] delegates = listWeakDelegates.ToArray();
            if (delegates == null || delegates.Length == 0)
                return;

            object[] param = new object[2] { sender, e };

            bool needToClearUp = false;

            for (int i = 0; i < delegates.Length; i++)
            {
                WeakDelegate wd = delegates[i];
                if (wd.Refrence != null)
                {
                    object target = wd.Refrence.Target;
                    // A null target is only invoked for static methods; an instance method whose
                    // target was collected is skipped and flags a clean-up instead.
                    if (target != null || wd.Method.IsStatic)
                    {
                        try
                        {
                            // Invoking through reflection wraps a listener's exception in
                            // TargetInvocationException, so the log shows the wrapper's message
                            // and stack.
                            wd.Method.Invoke(target, param);
                        }
                        catch (Exception ex)
                        {
                            // A failing listener is only logged; the loop goes on so the remaining
                            // listeners still receive the event.
                            string log = string.Format("Invoke Delegate Error! Target is {0}, Method is {1}", (null == target ? string.Empty : target.GetType().ToString()), wd.Method.Name);
                            string logDetail = string.Format("{0}:{1}\r\n{2}", ex.Source, ex.Message, ex.StackTrace);
                            Debug.LogError(string.Format("{0}\r\n{1}", log, logDetail));
                        }

                    }
                    else
                    {
                        needToClearUp = true;
                    }
                }
            }

            // Clean-up runs once after the loop, not per dead entry, so the list is only rescanned
            // when a collected target was actually seen.
            if (needToClearUp)
                ClearUp();
        }

        #endregion

        private class WeakDelegate
        {
            private WeakReference refrence;
            public WeakReference Refrence
            {
                get { return refrence; }
                set { refrence = value; }
            }
            private MethodInfo method;
            public MethodInfo Method
            {
                get { return method; }
                set { method = value; }
            }

            public WeakDelegate(object target, MethodInfo methodInfo)
            {
                refrence = new WeakReference(target);
                method = methodInfo;
            }
        }

    }

}
