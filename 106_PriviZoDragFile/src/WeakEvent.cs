/*
 * Keeps event subscribers without holding them alive: each handler is split into a weak reference
 * to its target and the MethodInfo to call. The static constructor checks once per closed type
 * that T is a void delegate taking (object, EventArgs-derived). Add and Remove edit the list under
 * a lock on the list itself. Raise calls each live entry by reflection and, if it met a collected
 * target, ClearUp then drops such entries. Entries for static methods have no target, and they are
 * kept and invoked with null.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace PriviZo.DragFile
{
    /// <summary>
    /// Weak event listener that allows the owner to be garbage collected if its only remaining link is an event handler.
    /// </summary>

    internal class WeakEvent<T> where T : class
    {
        /// <summary>
        /// For a static method the stored target is null, so IsAlive is false; every check of this
        /// class tests Method.IsStatic before treating an entry as dead.
        /// </summary>
        class WeakDelegate
        {
            private WeakReference refrence;
            private MethodInfo method;
            public WeakReference Refrence
            {
                get { return refrence; }
                set { refrence = value; }
            }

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

        private List<WeakDelegate> listWeakDelegates = new List<WeakDelegate>();
        /// <summary>
        /// Any failed check throws from the type initializer, so the first use of that
        /// WeakEvent&lt;T&gt; fails with a TypeInitializationException;
        /// EventHandler&lt;TEventArgs&gt; passes every check.
        /// </summary>
        static WeakEvent()
        {
            if (!typeof(T).IsSubclassOf(typeof(Delegate)))
                throw new ArgumentException("T must be a delegate type");
            MethodInfo mi = typeof(T).GetMethod("Invoke");

            if (mi == null || mi.GetParameters().Length != 2)
                throw new ArgumentException("T must be a delegate type taking 2 parameters");

            ParameterInfo obj = mi.GetParameters()[0];
            if (obj.ParameterType != typeof(object))
                throw new ArgumentException("The first delegate parameter must be of type 'object'");

            ParameterInfo ge = mi.GetParameters()[1];
            if (!typeof(EventArgs).IsAssignableFrom(ge.ParameterType))
                throw new ArgumentException("The second delegate parameter must be derived from type 'EventArgs'");

            //Delegate 为引用类型 获得其返回类型
            if (mi.ReturnType != typeof(void))
                throw new ArgumentException("The delegate return type must be void.");
        }

        /// <summary>
        /// Only Target and Method are kept, so for a multicast delegate only its last method is
        /// stored. Adding the same handler twice stores two entries, and failures are swallowed.
        /// </summary>
        public void Add(T eventHandler)
        {
            if (eventHandler != null)
            {
                try
                {
                    Delegate del = (Delegate)(object)eventHandler;
                    lock (listWeakDelegates)
                    {
                        WeakDelegate weakHandler = new WeakDelegate(del.Target, del.Method);
                        listWeakDelegates.Add(weakHandler);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Walks backwards so that RemoveAt never shifts an index still to be visited. Dead entries
        /// met on the way are dropped too. Only the first match from the end is removed, so a
        /// handler added twice needs two Remove calls; static handlers match because both targets
        /// are null.
        /// </summary>
        public void Remove(T eventHandler)
        {
            if (eventHandler != null)
            {
                try
                {
                    Delegate del = (Delegate)(object)eventHandler;
                    lock (listWeakDelegates)
                    {
                        for (int i = listWeakDelegates.Count - 1; i >= 0; --i)
                        {
                            WeakDelegate weakHandler = listWeakDelegates[i];
                            object target = weakHandler.Refrence.Target;

                            //The weak target held by the listener has already been garbage collected, remove it.
                            if (target == null && !weakHandler.Method.IsStatic)
                            {
                                listWeakDelegates.RemoveAt(i);
                                continue;
                            }

                            //The delegate we're removing corresponds to this listener, so there's no point in continuing.
                            if (target == del.Target
                                && weakHandler.Method == del.Method)
                            {
                                listWeakDelegates.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// 清理代理列表里面回收完成的无用项
        /// </summary>
        private void ClearUp()
        {
            try
            {
                lock (listWeakDelegates)
                {
                    // Entries whose Refrence is null are never removed here, and Raise skips them.
                    listWeakDelegates.RemoveAll(e => e.Refrence != null && !e.Refrence.IsAlive && !e.Method.IsStatic);
                }
            }
            catch { }
        }


        /// <summary>
        /// Raise the event, invoking the specified method on the listener object.
        /// </summary>
        #region 执行代理
        public void Raise(object sender, EventArgs e)
        {
            // Works on a snapshot taken without the lock, so handlers can subscribe or unsubscribe
            // while being invoked without disturbing this loop.
            WeakDelegate[] listeners = listWeakDelegates.ToArray();
            if (listeners != null
             && listeners.Length > 0)
            {
                object[] param = new object[2] { sender, e };
                bool needClearup = false;
                for (int i = 0; i < listeners.Length; i++)
                {
                    WeakDelegate d = listeners[i];
                    if (d.Refrence != null)
                    {
                        object target = d.Refrence.Target;
                        // A collected target is skipped and flags the list for clearing after the
                        // loop; static methods are invoked with a null target.
                        if (target != null || d.Method.IsStatic)
                        {
                            try
                            {
                                // The two-element param array matches the signature checked in the
                                // static constructor. A handler's exception arrives wrapped in
                                // TargetInvocationException and is logged with the target type and
                                // method name, and the remaining handlers still run.
                                d.Method.Invoke(target, param);
                            }
                            catch (System.Exception te)
                            {
                                string strTargetInfo = string.Format("Invoke Delegate Error! Target is {0}, Method is {1}",
                                    target == null ? string.Empty : target.GetType().ToString(), d.Method.Name);
                                string strDebugInfo = string.Format("{0}:{1}\r\n{2}", te.Source, te.Message, te.StackTrace);
                                Debug.LogError(string.Format("{0}\r\n{1}", strTargetInfo, strDebugInfo));
                            }
                        }
                        else
                        {
                            needClearup = true;
                        }
                    }
                }
                if (needClearup)
                {
                    ClearUp();
                }
            }
        }
        #endregion
    }
}
