/*
 * Pools byte arrays for video frame data through one BufferPool, and ToString reports the pool's
 * bufferLengthAll. Arrays from GetBufferPool go back through ReleaseBufferPool.
 */
using SmashPlayer.Src.Core.Video;
using SmashPlayer.Src.Pool;
using UnityEngine;

namespace SmashPlayer.Src.Core{
	public class VideoPool {

		BufferPool bufferPool = new BufferPool ();
		public override string ToString ()
		{
			string str = string.Format ("[VideoBuffer]:{0}\n", bufferPool.bufferLengthAll);
			return str;
		}
		public byte[] GetBufferPool(int length){
			return bufferPool.Get (length);
		}

		public void ReleaseBufferPool(byte[] toRelease){
			bufferPool.Release (toRelease);
		}

	}
}
