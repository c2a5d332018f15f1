/*
 * Implements an event whose subscribers are held through weak references to their target objects,
 * so a subscription does not keep the subscriber alive. Add splits each handler into its target
 * and method, and Raise invokes every live entry by reflection from a snapshot array. Entries
 * whose target has been collected are pruned by Remove, or after a Raise that met one. The static
 * constructor checks once per closed type that T is a void delegate taking an object sender and an
 * EventArgs-derived argument, so a bad T fails with a type initialization error on first use.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.Clipboard
{
    class WeakEvent<T> where T : class
    {
        static WeakEvent()
        {
            if (!typeof(T).IsSubclassOf(typeof(Delegate))) throw new ArgumentException("T must be a delegate type");

            MethodInfo invoke = typeof(T).GetMethod("Invoke");

            if (invoke == null || invoke.GetParameters().Length != 2) throw new ArgumentException("T must be a delegate type taking 2 parameters");

            ParameterInfo senderParameter = invoke.GetParameters()[0];
            if (senderParameter.ParameterType != typeof(object)) throw new ArgumentException("The first delegate parameter must be of type 'object'");

            ParameterInfo argsParameter = invoke.GetParameters()[1];
            if (!(typeof(System.EventArgs).IsAssignableFrom(argsParameter.ParameterType))) throw new ArgumentException("The second delegate parameter must be derived from type 'EventArgs'");

            if (invoke.ReturnType != typeof(void)) throw new ArgumentException("The delegate return type must be void.");
        }

        /// <summary>
        /// Stores one entry per call from the Target and Method the Delegate exposes; adding the
        /// same handler twice stores two entries, and both are called. Any exception is swallowed,
        /// leaving the handler unregistered.
        /// </summary>
        public void Add(T eventHandler)
        {
            if (eventHandler != null)
            {
                try
                {
                    Delegate d = eventHandler as Delegate;

                    lock (this.listWeakDelegates)
                    {
                        WeakDelegate weakDelegate = new WeakDelegate(d.Target, d.Method);
                        listWeakDelegates.Add(weakDelegate);
                    }
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Walks backward so that RemoveAt does not shift entries still to be visited. On the way
        /// it drops entries whose instance target was collected, then removes only the last-added
        /// match, so one Remove undoes one of two identical Adds.
        /// </summary>
        public void Remove(T eventHandler)
        {
            if (eventHandler != null)
            {
                try
                {
                    Delegate d = eventHandler as Delegate;

                    lock (this.listWeakDelegates)
                    {
                        for (int index = listWeakDelegates.Count - 1; index >= 0; index--)
                        {
                            WeakDelegate weakDelegate = listWeakDelegates[index];

                            object target = weakDelegate.Refrence.Target;

                            // A static method's target is null by design, so a null target means
                            // the target was collected only for instance methods.
                            if (target == null && !weakDelegate.Method.IsStatic)
                            {
                                listWeakDelegates.RemoveAt(index);
                                continue;
                            }

                            // Targets are compared by reference and methods by MethodInfo
                            // equality; two static handlers match on the method alone, since both
                            // targets are null.
                            if (target == d.Target && weakDelegate.Method == d.Method)
                            {
                                listWeakDelegates.RemoveAt(index);
                                break;
                            }

                        }
                    }
                }
                catch
                {

                }

            }
        }

        List<WeakDelegate> listWeakDelegates = new List<WeakDelegate>();

        private void ClearUp()
        {
            try
            {
                lock (this.listWeakDelegates)
                {

                    // Same liveness rule as Remove: static entries stay, and instance entries
                    // whose target is gone are dropped.
                    listWeakDelegates.RemoveAll(weakDelegate => weakDelegate.Refrence != null && weakDelegate.Refrence.IsAlive == false && !weakDelegate.Method.IsStatic);
                }
            }
            catch
            {

            }


        }

        public void Raise(object sender, EventArgs e)
        {
            // Copying to an array lets handlers subscribe or unsubscribe during the call without
            // disturbing the loop.
            WeakDelegate[] delegates = listWeakDelegates.ToArray();

            if (delegates == null || delegates.Length == 0)
                return;

            // The same argument array is passed to every handler.
            object[] parameters = { sender, e };

            bool needsRemove = false;
            foreach (WeakDelegate weakDelegate in delegates)
            {
                if (weakDelegate.Refrence != null)
                {
                    object target = weakDelegate.Refrence.Target;

                    if (target != null || weakDelegate.Method.IsStatic )
                    {
                        try
                        {
                            // Reflection wraps a handler's exception in TargetInvocationException,
                            // so the log shows that wrapper; the remaining handlers still run.
                            weakDelegate.Method.Invoke(target, parameters);
                        }
                        catch (Exception exp)
                        {
                            //方法名称
                            string otherInfo = string.Format("Invoke Delegate Error! Target is {0}, Method is {1}", target == null ? string.Empty : target.GetType().ToString(), weakDelegate.Method.Name);
                            string errorInfo = string.Format("{0}:{1}\r\n{2}", exp.Source, exp.Message, exp.StackTrace);
                            Debug.LogError(string.Format("{0}\r\n{1}", otherInfo, errorInfo));
                        }
                    }
                    else
                    {
                        // Cleanup waits until all handlers have run, so the loop over the snapshot
                        // never touches the live list.
                        needsRemove = true;
                    }
                }
            }

            if (needsRemove)
            {
                ClearUp();
            }
        }

        /// <summary>
        /// Pairs a weak reference to the target with a strong reference to the method, so only the
        /// target can be collected.
        /// </summary>
        class WeakDelegate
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
                // For a static handler the target is null, so the weak reference never yields a
                // target and the liveness checks rely on Method.IsStatic.
                this.refrence = new WeakReference(target);
                method = methodInfo;
            }
        }
    }
}
