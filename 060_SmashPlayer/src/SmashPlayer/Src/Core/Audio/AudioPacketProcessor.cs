using System.Collections.Generic;

namespace SmashPlayer.Src.Core.Audio
{
    /// <summary>
    /// Keeps the samples of the played packets, in order, for the streamed clip to read.
    /// </summary>
    public class AudioPacketProcessor
    {
        private readonly Queue<float> samples = new Queue<float>();

        public void OnPlayed(AudioPacket packet)
        {
            lock (samples)
            {
                for (int i = 0; i < packet.lengthSamples * packet.channels; i++)
                {
                    samples.Enqueue(packet.samplingData[i]);
                }
            }
        }

        /// <summary>
        /// Fills data with the next samples; silence where none is left.
        /// </summary>
        public void Read(float[] data)
        {
            lock (samples)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = samples.Count > 0 ? samples.Dequeue() : 0f;
                }
            }
        }

        public void Reset()
        {
            lock (samples)
            {
                samples.Clear();
            }
        }
    }
}
