using System.Collections.Generic;

using UnityEngine.Events;

namespace SmashPlayer.Src.Pool{

	/// <summary>
	/// Objects kept for reuse: Get takes a free one (or makes one), Release gives it back.
	/// </summary>
	public class ObjectPool<T> where T : new() {

		private readonly Stack<T> m_Stack = new Stack<T>();
		private readonly UnityAction<T> m_ActionOnGet;
		private readonly UnityAction<T> m_ActionOnRelease;

		/// <summary>
		/// Every object the pool has made.
		/// </summary>
		public int countAll { get; private set; }

		public ObjectPool(UnityAction<T> actionOnGet = null, UnityAction<T> actionOnRelease = null)
		{
			m_ActionOnGet = actionOnGet;
			m_ActionOnRelease = actionOnRelease;
		}

		public T Get() {
			T element;
			lock ( m_Stack ) {
				if ( m_Stack.Count == 0 ) {
					element = new T();
					countAll++;
				} else {
					element = m_Stack.Pop();
				}
			}
			if ( m_ActionOnGet != null ) {
				m_ActionOnGet( element );
			}
			return element;
		}

		public void Release( T element ) {
			if ( m_ActionOnRelease != null ) {
				m_ActionOnRelease( element );
			}
			lock ( m_Stack ) {
				m_Stack.Push( element );
			}
		}
	}
}
