using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

namespace SmashPlayer.Src.Pool{

	/// <summary>
	/// Arrays are pooled by exact length; Get(100) only reuses arrays of length 100.
	/// </summary>
	internal class ArrayPool<T> {

		/// <summary>
		/// Method to call when an element is taken from the pool.
		/// </summary>
		private readonly UnityAction<T[]> m_ActionOnGet;

		/// <summary>
		/// Method to call when an element is released to the pool.
		/// </summary>
		private readonly UnityAction<T[]> m_ActionOnRelease;

		/// <summary>
		/// Total length of every array the pool has allocated. Releasing does not lower it.
		/// </summary>
		public int bufferLengthAll{
			get; private set;
		}
		//数组对象池
		//key:数组长度
		//value:该长度的空闲数组栈
		private readonly Dictionary<int, Stack<T[]>> dictBuffers = new Dictionary<int, Stack<T[]>>();
		
		/// <summary>
		/// Initializes a instance of the <see cref="ArrayPool{T}"/> class.
		/// </summary>
		/// <param name="actionOnGet">Action to invoke anytime an element is taken from the pool.</param>
		/// <param name="actionOnRelease">Action to invoke when an element is released to the pool.</param>
		public ArrayPool(UnityAction<T[]> actionOnGet = null, UnityAction<T[]> actionOnRelease = null)
		{
			m_ActionOnGet = actionOnGet;
			m_ActionOnRelease = actionOnRelease;
		}
		
		/// <summary>
		/// Returns an element from the pool.
		/// </summary>
		public T[] Get( int length ) {

			T[] buffer;

			// Get and Release lock the same dictionary, so stack access from several threads is
			// serialized.
			lock ( dictBuffers ) {

				Stack<T[]> stack;
				if ( !dictBuffers.TryGetValue( length, out stack ) ) {
					stack = new Stack<T[]>();
					dictBuffers.Add( length, stack );
				}

				if ( stack.Count == 0 ) {
					// A new array is made only when no array of that length is free. A reused
					// array keeps its old contents unless actionOnGet clears it.
					buffer = new T[length];
					bufferLengthAll += length;
				} else {
					buffer = stack.Pop();
				}
			}

			// Runs outside the lock.
			if ( m_ActionOnGet != null ) {
				m_ActionOnGet( buffer );
			}
				
			return buffer;
		}
		
		/// <summary>
		/// Releases an element back to the pool.
		/// </summary>
		/// <param name="element">Element to release back to the pool.</param>
		public void Release( T[] element ) {
			
			// Runs before the array is back in the pool, outside the lock.
			if ( m_ActionOnRelease != null ) {
				m_ActionOnRelease( element );
			}
			
			lock ( dictBuffers ) {
				int key = element.Length;

				Stack<T[]> stack;
				if ( !dictBuffers.TryGetValue( key, out stack ) ) {
					stack = new Stack<T[]>();
					dictBuffers.Add( key, stack );
				}

				// Only the top of the stack is checked, and the array is pushed either way.
				if ( stack.Count > 0 && stack.Peek() == element ) {
					Debug.LogError( "Internal error. Trying to destroy object that is already released to pool." );
                }

				stack.Push( element );
			}
		}
		
		public override string ToString() {
			return "BufferSize:" + bufferLengthAll;
		}
	}
}
