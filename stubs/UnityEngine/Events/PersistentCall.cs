// Stands in for Unity's UnityEngine.Events.PersistentCall: a call set on an event in a view (a prefab's inspector-made listener),
// copied with its object as a serialized field (its target and object argument pointed at the copies), run before the
// run-time listeners: the target's method gets the given argument, else the event's own arguments, else none.
using System;
using System.Globalization;
using System.Reflection;

namespace UnityEngine.Events
{
    [Serializable]
    internal class PersistentCall
    {
        public Object target;
        public string methodName;
        public bool hasArgument;
        public Object objectArgument;
        public string argument;

        private MethodInfo m_Method;
        private object[] m_Arguments;

        /// <summary>The listener for an event of that type (its Invoke's parameters), or null when the target or method is missing.</summary>
        internal Delegate ToDelegate(Type eventType)
        {
            if (target == null)
            {
                return null;
            }
            Type[] eventArgs = Array.ConvertAll(eventType.GetMethod("Invoke").GetParameters(), p => p.ParameterType);
            m_Method = null;
            foreach (MethodInfo method in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                ParameterInfo[] ps = method.GetParameters();
                if (method.Name != methodName || (hasArgument ? ps.Length != 1 : ps.Length != 0 && (ps.Length != eventArgs.Length
                    || !Array.TrueForAll(ps, p => p.ParameterType == eventArgs[p.Position]))))
                {
                    continue;
                }
                // The event's own arguments are taken over a method without parameters.
                if (m_Method == null || ps.Length > 0)
                {
                    m_Method = method;
                }
            }
            if (m_Method != null && hasArgument)
            {
                Type type = m_Method.GetParameters()[0].ParameterType;
                m_Arguments = new object[] { objectArgument != null ? (object)objectArgument
                    : type.IsEnum ? Enum.Parse(type, argument) : Convert.ChangeType(argument, type, CultureInfo.InvariantCulture) };
            }
            else if (m_Method != null)
            {
                m_Arguments = m_Method.GetParameters().Length == 0 ? new object[0] : null;
            }
            if (m_Method == null || eventArgs.Length > 1)
            {
                Debug.LogError("No method " + methodName + " on " + target.name + " for a persistent call of " + eventType.Name);
                return null;
            }
            if (eventArgs.Length == 0)
            {
                return new UnityAction(Call0);
            }
            MethodInfo call = GetType().GetMethod("Call1", BindingFlags.Instance | BindingFlags.NonPublic).MakeGenericMethod(eventArgs[0]);
            return Delegate.CreateDelegate(typeof(UnityAction<>).MakeGenericType(eventArgs[0]), this, call);
        }

        private void Call0()
        {
            m_Method.Invoke(target, m_Arguments);
        }

        private void Call1<T0>(T0 arg0)
        {
            m_Method.Invoke(target, m_Arguments ?? new object[] { arg0 });
        }
    }
}
