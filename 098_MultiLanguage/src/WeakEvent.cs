/*
 * Stores event subscribers as a weak reference to each target plus its MethodInfo, so subscribing
 * does not keep the target object alive. The static constructor accepts only a T that is a void
 * delegate taking (object, EventArgs-derived). Add and Remove edit the list under a lock. Raise
 * invokes a snapshot of the list by reflection. If Raise meets a collected target, it calls
 * ClearUp to drop dead entries. Static methods have a null target and are kept regardless.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace MultiLanguage
{
	/// <summary>
	/// 弱事件
	/// </summary>
	internal class WeakEvent<T> where T : class
	{
		static WeakEvent()
		{
			// This runs once per T; a failure surfaces as a TypeInitializationException at the
			// first use of WeakEvent<T>.
			if (!typeof (T).IsSubclassOf(typeof (Delegate)))
				throw new ArgumentException("T must be a delegate type");

			MethodInfo invoke = typeof (T).GetMethod("Invoke");

			if (invoke == null || invoke.GetParameters().Length != 2)
				throw new ArgumentException("T must be a delegate type taking 2 parameters");

			ParameterInfo senderParam = invoke.GetParameters()[0];
			if (senderParam.ParameterType != typeof (object))
				throw new ArgumentException("The first delegate parameter must be of type 'object'");

			ParameterInfo eParam = invoke.GetParameters()[1];
			if (!typeof (EventArgs).IsAssignableFrom(eParam.ParameterType))
				throw new ArgumentException("The second delegate parameter must be derived from type 'EventArgs'");

			if (invoke.ReturnType != typeof (void))
				throw new ArgumentException("The delegate return type must be void.");
		}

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
				// Only the target is weak and the MethodInfo is held strongly. For static methods
				// the target is null, so IsAlive is false, which is why every cleanup check also
				// tests IsStatic.
				refrence = new WeakReference(target);
				method = methodInfo;
			}
		}

		private List<WeakDelegate> listWeakDelegates = new List<WeakDelegate>();

		public void Add(T eventHandler)
		{
			if (null != eventHandler)
			{
				try
				{
					// The cast goes through object because T is constrained only to class; the
					// static constructor has already ensured T is a delegate.
					Delegate handler = (Delegate) (object) eventHandler;
					lock (listWeakDelegates)
					{
						WeakDelegate weakDelegate = new WeakDelegate(handler.Target, handler.Method);
						listWeakDelegates.Add(weakDelegate);
					}
				}
				catch
				{

				}
			}
		}

		public void Remove(T eventHandler)
		{
			if (null != eventHandler)
			{
				try
				{
					Delegate handler = (Delegate) (object) eventHandler;
					lock (listWeakDelegates)
					{
						// The loop walks backwards so RemoveAt does not shift unvisited entries.
						// Dead non-static entries met on the way are also dropped, and only the
						// most recently added match is removed.
						for (int index = listWeakDelegates.Count - 1; index >= 0; index--)
						{
							var weakDelegate = listWeakDelegates[index];
							object target = weakDelegate.Refrence.Target;

							if (null == target && !weakDelegate.Method.IsStatic)
							{
								listWeakDelegates.RemoveAt(index);
								continue;
							}

							// A subscription matches when its target is the same reference and its
							// MethodInfo is equal.
							if (target == handler.Target && weakDelegate.Method == handler.Method)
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

		private void ClearUp()
		{
			try
			{
				lock (listWeakDelegates)
				{
					listWeakDelegates.RemoveAll(e => ((e.Refrence != null && !e.Refrence.IsAlive && !e.Method.IsStatic)));;
				}
			}
			catch
			{
			}
		}

		public void Raise(object sender, EventArgs e)
		{
			// The copy lets handlers add or remove subscribers during the loop without changing
			// this pass.
			WeakDelegate[] tempDelegates = listWeakDelegates.ToArray();

			if (null != tempDelegates && tempDelegates.Length > 0)
			{
				object[] param = new object[] {sender, e};

				//检查是否需要资源扫描
				bool isNeedCheck = false;

				for (int i = 0; i < tempDelegates.Length; i++)
				{
					WeakDelegate weakDelegate = tempDelegates[i];

					if (weakDelegate.Refrence != null)
					{
						object target = weakDelegate.Refrence.Target;

						if (target != null || weakDelegate.Method.IsStatic)
						{
							try
							{
								// For static methods the target passed here is null. An exception
								// from one handler is logged and the remaining handlers still run.
								weakDelegate.Method.Invoke(target, param);
							}
							catch (Exception ex)
							{
								var message = string.Format("Invoke Delegate Error! Target is {0}, Method is {1}",
								                            target == null ?  string.Empty : target.GetType().ToString(),
								                            weakDelegate.Method.Name);
								var err = string.Format("{0}:{1}\r\n{2}", ex.Source, ex.Message, ex.StackTrace);
								UnityEngine.Debug.LogError(string.Format("{0}\r\n{1}", message, err));
							}
						}
						else
						{
							// The list is purged after the loop rather than edited mid-iteration.
							isNeedCheck = true;
						}
					}
				}


				if (isNeedCheck)
				{
					ClearUp();
				}
			}
		}
	}
}
