/*
 * Byte-array pool backed by ArrayPool<byte>. Arrays are reused by exact length, and
 * bufferLengthAll totals the bytes of every array newly allocated.
 */
using UnityEngine;

namespace SmashPlayer.Src.Pool {
	public class BufferPool {

		private readonly ArrayPool<byte> pool = new ArrayPool<byte>( null, null );
		
		public byte[] Get( int length ) {
			return pool.Get(length);
        }

		public void Release( byte[] toRelease ) {
			pool.Release( toRelease );
        }

		public int bufferLengthAll{
			get{
				return pool.bufferLengthAll;
			}
		}

	}
}
