/*
 * Hands out and takes back pooled buffers for audio work. AudioBufferPool wraps one float-array
 * pool. AudioPool keeps three pools side by side, each reached through its own Get/Release pair: a
 * float-array pool, a byte-array BufferPool and an ObjectPool of AudioPacket. An array from a Get
 * goes back through the matching Release of the same instance.
 */
using SmashPlayer.Src.Core;
using SmashPlayer.Src.Core.Audio;
using SmashPlayer.Src.Pool;
using UnityEngine;

namespace SmashPlayer.Src.Core{
	public class AudioBufferPool{
		ArrayPool<float> pool = new ArrayPool<float> ();
		public float[] Get(int length){
			return pool.Get (length);
		}

		public void Release(float [] toRelease){
			pool.Release (toRelease);
		}
		public override string ToString ()
		{
			// Multiplies bufferLengthAll by 4, the byte size of a float.
			return "[AudioBufferPool:" + pool.bufferLengthAll * 4 + "]";
		}
	}

	public class AudioPool {

		ArrayPool<float> audioBufferPool = new ArrayPool<float> ();
		BufferPool bufferPool = new BufferPool ();
		ObjectPool<AudioPacket>audioSamplingDataPool = new ObjectPool<AudioPacket> ();
		public override string ToString ()
		{
			// The float pool is scaled by 4 as in AudioBufferPool, while the byte pool is reported
			// unscaled.
			string str = string.Format ("[audioBuffer]:{0}\n[bufferPool]:{1}\nObject:{2}\n", audioBufferPool.bufferLengthAll * 4,bufferPool.bufferLengthAll,
			                            audioSamplingDataPool.countAll);
			return str;
		}
		public float[] GetAudioBuffer(int length){
			return audioBufferPool.Get (length);
		}

		public void ReleaseAudioBuffer(float [] toRelease){
			audioBufferPool.Release (toRelease);
		}
		public byte[] GetBufferPool(int length){
			return bufferPool.Get (length);
		}

		public void ReleaseBufferPool(byte[] toRelease){
			bufferPool.Release (toRelease);
		}

		public AudioPacket Get(){
			return audioSamplingDataPool.Get ();
		}

		public void Release(AudioPacket toRelease){
			audioSamplingDataPool.Release (toRelease);
		}

	}
}
